using TALDAREN.Logic;

/// <summary>
/// A pixies' bench: each one gives the player a builder (BuildersManager registers it by its
/// unit id).
/// </summary>
public class BrisanixLogicUPixiesBench : LogicUnit
{
	public BrisanixLogicUPixiesBench(int unitID)
	{
		this.unitID = unitID;
	}

	/// <summary>ショップでピクシーを1人増やす値段 (次のレベルへの費用)</summary>
	public long GetShopValue()
	{
		return upgradeCost.value;
	}
}
