/// <summary>
/// ユーザーとギルドの関係 (ユーザーのギルド一覧の "status")。Approved (承認済み) と Active (所属中) が所属ギルドになる。
/// </summary>
public enum UserGuildStatus
{
	None = 0,
	Applying = 1,
	Approved = 2,
	Active = 3,
}
