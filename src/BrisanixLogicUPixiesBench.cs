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
}
