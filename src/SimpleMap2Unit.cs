/*
 * Shows a map icon for an enemy building only while it is on the floor the player's camera is on.
 * Setup chooses an icon name from the building ID and hands the unit to SimpleMap2InPlayer for
 * positioning; Update toggles that icon every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using TALDAREN;
using TALDAREN.Logic;

/// <summary>
/// 簡易マップ：マップ上に表示するユニットのデータクラス
/// </summary>
public class SimpleMap2Unit : MonoBehaviour
{
	#region Variable: const

	private const int BRISANIX_STONE_BUILDING_ID = 100001;
	private const int SUMMON_PORTAL_BUILDING_ID = 300001;
	private const int MINI_SUMMON_PORTAL_BUILDING_ID = 300002;
	private const int LEGENDARY_SUMMON_PORTAL_BUILDING_ID = 300003;
	private const int GUILD_PORTAL_BUILDING_ID = 103001;

	#endregion

	#region Variable: シリアライズ

	/// <summary>
	/// 箱庭のフロア内でのプレイヤーの位置
	/// </summary>
	[SerializeField]
	protected SimpleMap2InPlayer inUnit;

	#endregion

	#region Variable: 非シリアライズ

	/// <summary>
	/// Actorの操作関数群へのアクセス口
	/// </summary>
	protected PlayerCtrl myCtrl;

	/// <summary>
	/// Unitの操作関数群へのアクセス口
	/// </summary>
	protected EnemyUnitCtrl unitCtrl;

	/// <summary>
	/// 初期化済みか
	/// </summary>
	protected bool initialized;

	#endregion

	#region Function

	/// <summary>
	/// 初期化
	/// </summary>
	public void Setup(PlayerCtrl my, EnemyUnitCtrl unit, SimpleMap2 manager)
	{
		myCtrl = my;
		unitCtrl = unit;

		string id = null;
		// Both regular and mini summon portals share SUMMONPORTAL; any ID not listed falls back to
		// DEFENCE, giving the sprite name ICON_DEFENCE.
		if (unitCtrl.getBuildingId == BRISANIX_STONE_BUILDING_ID) { id = "OBLIMESTONE"; }
		else if (unitCtrl.getBuildingId == SUMMON_PORTAL_BUILDING_ID
			|| unitCtrl.getBuildingId == MINI_SUMMON_PORTAL_BUILDING_ID) { id = "SUMMONPORTAL"; }
		else if (unitCtrl.getBuildingId == LEGENDARY_SUMMON_PORTAL_BUILDING_ID) { id = "LEGENDARYPORTAL"; }
		else if (unitCtrl.getBuildingId == GUILD_PORTAL_BUILDING_ID) { id = "GUILDPORTAL"; }
		else { id = "DEFENCE"; }

		// マップ内プレイヤーの設定
		inUnit.Setup(unit, manager.FindFromMapSpriteTank("ICON_" + id), manager.floorPicSize);

		initialized = true;
	}

	/// <summary>
	/// Function:Update
	/// </summary>
	private void Update()
	{
		if (!initialized) { return; }
		if (myCtrl == null || unitCtrl == null) { return; }

		// Unlike the player marker there is no distance check: only an exact floor match shows the
		// icon.
		if (myCtrl.onFloorOfCamera == unitCtrl.GetFloorID())
		{
			inUnit.gameObject.SetActive(true);
		}
		else
		{
			inUnit.gameObject.SetActive(false);
		}
	}

	#endregion
}
