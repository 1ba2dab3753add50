/// <summary>
/// 召喚ポータルのモンスターのパッシブスキルが足し込む、そのポータルから出るモンスターへの常時効果 (割合: 0.1 で 1 割増し)
/// </summary>
public class MonsterPassiveEffect
{
	public float eternalMaxHp;
	public float eternalPower;
	public float eternalDefence;
	public float eternalEvasion;
	public float eternalCritical;
	public float eternalCriticalDamage;
	public float eternalForestPower;
	public float eternalFirePower;
	public float eternalWaterPower;
	public float eternalLightPower;
	public float eternalDarkPower;
}
