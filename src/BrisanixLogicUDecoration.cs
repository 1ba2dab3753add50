using TALDAREN.Logic;

/// <summary>
/// A decoration (flags...).
/// </summary>
public class BrisanixLogicUDecoration : LogicUnit
{
}
