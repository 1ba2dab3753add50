/// <summary>
/// ランキングやログの一覧でプレイヤーを押したときのミニダイアログ (プロフィール・訪問・メッセージかフレンド申請・ギルド情報).
/// 中身は GuildPlayerRemarkDialog と同じ
/// </summary>
public class GuildFriendInfoDialog : GuildPlayerRemarkDialog
{
	public GuildFriendInfoDialog(string userId, string playerName, string guildId)
		: base(userId, playerName, guildId)
	{
	}
}
