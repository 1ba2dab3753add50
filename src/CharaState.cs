/// <summary>
/// キャラクターの状態名 (ChangeState に渡す. 状態ごとのメソッド名と同じ)
/// </summary>
public static class CharaState
{
	public const string Walking = "Walking";
	public const string Damaged = "Damaged";
	public const string Died = "Died";
	public const string DiedEnd = "DiedEnd";
	public const string ResurrectState = "ResurrectState";
}
