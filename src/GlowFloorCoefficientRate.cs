using System.Collections.Generic;

/// <summary>
/// 階層ごとの能力の上げ幅 (名前 → 係数)
/// </summary>
public class GlowFloorCoefficientRate
{
	public Dictionary<string, float> coefficients = new Dictionary<string, float>();
}
