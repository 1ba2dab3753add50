using TALDAREN.Logic;

/// <summary>
/// A building with no rules of its own beyond those every unit has.
/// </summary>
public class BrisanixLogicUDummy : LogicUnit
{
}
