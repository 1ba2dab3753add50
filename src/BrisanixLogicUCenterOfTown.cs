using TALDAREN.Logic;

/// <summary>
/// The Brisanix stone (center of the town): its level limits what else can be built.
/// </summary>
public class BrisanixLogicUCenterOfTown : LogicUnit
{
}
