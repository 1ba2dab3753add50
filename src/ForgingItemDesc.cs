using TALDAREN.Network.CommonResponse.SubDescription;

/// <summary>
/// What a forge is making: the material used, the equipment it gives (known once the server has
/// answered) and when it is done.
/// </summary>
public class ForgingItemDesc
{
	public int materialID;
	public int equipmentID;
	public BonusParam[] bonusParams;
	/// <summary>鍛造の終わる時刻</summary>
	public long endTime;
	/// <summary>出来た装備をまだ見ていない</summary>
	public bool isNew;
}
