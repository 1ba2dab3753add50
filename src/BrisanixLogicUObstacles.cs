using TALDAREN.Logic;

/// <summary>
/// An obstacle on a floor (plants...): only removed, never built or upgraded.
/// </summary>
public class BrisanixLogicUObstacles : LogicUObstacles
{
}
