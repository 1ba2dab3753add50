/// <summary>
/// Two skill kinds with fixed numbers: Active is 0, Passive is 1.
/// </summary>
public enum BrisanixSkillType
{
	Active = 0,
	Passive = 1
}
