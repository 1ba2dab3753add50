using TALDAREN.Logic;

/// <summary>
/// A summoning portal: makes and keeps the monsters that defend the floors (the monster camp of
/// the base).
/// </summary>
public class BrisanixLogicUSummonPortal : LogicUMonsterCamp
{
}
