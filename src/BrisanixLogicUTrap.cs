using TALDAREN.Logic;

/// <summary>
/// A trap: used up in battle, rearmed for a cost.
/// </summary>
public class BrisanixLogicUTrap : LogicUTrap
{
	public BrisanixLogicUTrap(int unitId)
		: base(unitId)
	{
	}
}
