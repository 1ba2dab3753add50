/// <summary>
/// 装備強化の事前計算結果 (BrisanixGameCalc.EquipmentEnhance)
/// </summary>
public class EquipmentEnhanceCalcResult
{
	/// <summary>素材から得る経験値</summary>
	public int getExp;
	/// <summary>強化に必要なゴールド</summary>
	public int needGold;
	/// <summary>強化後のレベル</summary>
	public int afterLv;
	/// <summary>強化後のレベル内の経験値</summary>
	public int afterExp;
	/// <summary>強化対象の最大レベル</summary>
	public int maxLv;
	/// <summary>レベルごとの必要経験値</summary>
	public int[] needExpStage;

	/// <summary>強化後のレベル内の経験値の割合 (0～1)。最大レベルでは 1。</summary>
	public float GetNormalizedAfterExp()
	{
		// Returns 1 at or above the maximum level, when afterLv has no stage entry, or when the
		// stage is zero or less, which also avoids dividing by zero. needExpStage is indexed by
		// level.
		if (afterLv >= maxLv || needExpStage == null || afterLv >= needExpStage.Length || needExpStage[afterLv] <= 0)
		{
			return 1.0f;
		}
		// For example, afterExp 50 with needExpStage[afterLv] 200 gives 0.25; the checks below
		// clamp the result into 0 to 1.
		float normalized = (float)afterExp / (float)needExpStage[afterLv];
		if (normalized < 0.0f)
		{
			normalized = 0.0f;
		}
		if (normalized > 1.0f)
		{
			normalized = 1.0f;
		}
		return normalized;
	}
}
