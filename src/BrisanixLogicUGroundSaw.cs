using TALDAREN.Logic;

/// <summary>
/// The ground saw, a defence building.
/// </summary>
public class BrisanixLogicUGroundSaw : LogicUnit
{
}
