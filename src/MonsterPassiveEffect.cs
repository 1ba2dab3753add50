/// <summary>
/// 召喚ポータルのモンスターのパッシブスキルが、そのポータルから出るモンスター全体に与える常時効果 (倍率の加算分)
/// </summary>
public class MonsterPassiveEffect
{
	/// <summary>
	/// All eleven bonuses default to 0, meaning no bonus, until a portal passive adds to them.
	/// </summary>
	public float eternalEvasion;
	public float eternalCritical;
	public float eternalCriticalDamage;
	public float eternalDefence;
	public float eternalPower;
	public float eternalMaxHp;
	/// <summary>
	/// The five attribute powers match the FIRE, WATER, FOREST, LIGHT and DARK attributes that the
	/// equipment buttons use.
	/// </summary>
	public float eternalForestPower;
	public float eternalFirePower;
	public float eternalWaterPower;
	public float eternalLightPower;
	public float eternalDarkPower;
}
