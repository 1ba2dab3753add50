/// <summary>
/// バトルの対象一覧の種別
/// </summary>
public class BattleListData
{
	/// <summary>
	/// 施設マスターの breakable の値: REQUIRED は壊す対象 (バトルの達成率に数える)
	/// </summary>
	public enum TYPE_LEVEL
	{
		REQUIRED = 1,
	}
}
