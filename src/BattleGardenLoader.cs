using System.Collections.Generic;
using TALDAREN.Network.CommonResponse;
using TALDAREN.Network.CommonResponse.SubDescription;

/// <summary>
/// 攻め込んだ相手の拠点の施設一覧を持つ
/// </summary>
public class BattleGardenLoader : TALDAREN.Singleton<BattleGardenLoader>
{
	private List<UnitInfo> storageUnitList = new List<UnitInfo>();

	/// <summary>
	/// マッチした相手の施設を覚える
	/// </summary>
	public void SetStorageUnitList(MATCHING_USER_INFO matching)
	{
		storageUnitList.Clear();
		if (matching != null && matching.unit_list != null)
		{
			storageUnitList.AddRange(matching.unit_list);
		}
	}
}
