/// <summary>
/// Player jobs; each job's number is that of its weapon (CommonDefine.WeaponCategory).
/// </summary>
public enum BrisanixJobType
{
	Figter = 1,
	Dwarf = 2,
	Assasin = 3,
	Monk = 4,
	Archer = 5,
	Sorcery = 6
}
