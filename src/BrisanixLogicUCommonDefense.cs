using TALDAREN.Logic;

/// <summary>
/// A defence building (towers, cannons).
/// </summary>
public class BrisanixLogicUCommonDefense : LogicUnit
{
}
