/*
 * Creates a facility through UnitFactoryOblim for each unit of the matched opponent. A null
 * matching or a null unit list does nothing.
 */
using TALDAREN.Network.CommonResponse;
using TALDAREN.Network.CommonResponse.SubDescription;

/// <summary>
/// 攻め込んだ相手の拠点の施設を並べる
/// </summary>
public class BattleGardenLoader : TALDAREN.Singleton<BattleGardenLoader>
{
	/// <summary>
	/// マッチした相手の施設を、それぞれのグリッド位置に生成する
	/// </summary>
	public void SetStorageUnitList(MATCHING_USER_INFO matching)
	{
		if (matching != null && matching.unit_list != null)
		{
			foreach (UnitInfo unit in matching.unit_list)
			{
				UnitFactoryOblim.instance.CreateOnNetwork(unit);
			}
		}
	}
}
