using TALDAREN.Logic;

/// <summary>
/// The magic lab: makes spells (the spell factory of the base).
/// </summary>
public class BrisanixLogicUMagicLab : LogicUSpellFactories
{
}
