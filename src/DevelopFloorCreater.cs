/*
 * Builds and tears down the editor's floor and building objects and keeps
 * DevelopEditMapController's tables in step: editFlooMap, goFloorTable by floor id, units, and
 * logicGrid cell contents. Floors are instantiated from a prefab and given DevelopFloor, a trigger
 * collider and their skin. Replacing a floor's pattern or skin destroys the object and rebuilds it
 * under the same id. Buildings live inside a unit box prefab whose model child is swapped in place
 * when the type changes.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using TALDAREN;

/// <summary>
/// ユニットクリエイター
/// </summary>
public class DevelopFloorCreater
{
	/// <summary>
	/// Upper limit on floors in editFlooMap; CreateFloor refuses a new floor once this count is
	/// reached.
	/// </summary>
	public const int FloorMaxNum = 25;
	/// <summary>
	/// Floors with this pattern id cannot be replaced or destroyed.
	/// </summary>
	private const int FixedPatternID = 2;
	/// <summary>
	/// Offset added to the floor's base logic cell to get the end cell handed to CopyFloorCell.
	/// </summary>
	private const int FloorGridSize = 19;
	private const int RaidPortalUnitType = 900001;
	//ユニットに付番するId用のカウンタ.
	public static int unitIDCounter = 1;
	public static int floorIDCounter = 1;

	public static DevelopFloor CreateFloorGameObject(FloorDesc desc)
	{
		GameObject floorPrefab = AssetsManager.instance.LoadResourceFromCache<GameObject>(desc.prefabName);
		if (floorPrefab == null)
		{
			floorPrefab = AssetsManager.instance.LoadResourceFromCache<GameObject>(desc.defaultPrefabName);
		}
		GameObject go = GameObject.Instantiate(floorPrefab);
		go.transform.parent = GameObject.Find("World/Floor").transform;
		GameObject.Destroy(go.GetComponent<Floor>());
		DevelopFloor developFloor = go.AddComponent<DevelopFloor>();
        var blinker = go.AddComponent<UnitBlinker>();

		//選択時に光らせるモデルを取得
        foreach (Transform t in go.transform)
        {
            // If several children match, the last one wins; if none match, goFloorModel stays
            // unset.
            if (t.name.Contains("Ftr_floor_"))
            {
                developFloor.goFloorModel = t.gameObject;
            }
        }
		
		//レイヤー
		go.layer = FloorMaxNum;

		//============================================================
		{
			float g = GridUtil.gridSize;
			BoxCollider collider = go.AddComponent<BoxCollider>();
			// The trigger box spans 19 grid cells in X and Z and a quarter cell in height, centred
			// an eighth of a cell below the pivot; with gridSize 1 the centre is at -0.125 and the
			// height 0.25, so the top face sits at the pivot's height.
			collider.center = new Vector3(0, g * -0.125f, 0);
			collider.size = new Vector3(g * (20 - 1), g * 0.25f, g * (20 - 1));
			collider.isTrigger = true;
		}
		//============================================================

		//ロックのオンオフ一応.
		GameObject go2 = Utility.FindChild(go, "hit");
		go2.SetActive(false);
        
		developFloor.desc = desc;

		// callOnMovedMethod is false because the floor is being built, not moved, so the
		// controller gets no OnFloorMoved here.
		developFloor.SetPosition(desc.gridX, desc.gridZ, false);

		//箱庭減らしましょう
		Transform[] children = go.GetComponentsInChildren<Transform>();
		foreach (var v in children)
		{
			if (v.name.Contains("_hide_hakoniwa"))
			{
				v.gameObject.SetActive(false);
			}
		}
		FloorSkinUtility.SetupFloorMaterial(go, desc.skin, desc.patternID);

		return developFloor;
	}


	public static void DestoryFloorGameObject(FloorDesc desc)
	{
		DevelopFloor developFloor = DevelopEditMapController.instance.goFloorTable[desc.id];
		DevelopEditMapController.instance.goFloorTable.Remove(desc.id);
		if (developFloor != null)
		{
			GameObject.Destroy(developFloor.gameObject);
		}
	}

	public static DevelopFloor CreateFloor(FloorDesc desc)
	{
		// This is checked before anything is instantiated, so a full map returns null with no side
		// effects.
		if (DevelopEditMapController.instance.editFlooMap.Count >= FloorMaxNum)
		{
			//最大数ですわ
			return null;
		}

		DevelopFloor goFloor = CreateFloorGameObject(desc);
		DevelopEditMapController.instance.editFlooMap.Add(desc);
		DevelopEditMapController.instance.goFloorTable.Add(desc.id, goFloor);

		{
			GridVector2 v = FloorGridUtil.FloorGrid2LogicGrid(desc.gridX, desc.gridZ);
			// Stamps the floor's pattern onto the logic grid from the floor's base logic cell;
			// here the end offset is the literal 19, equal to FloorGridSize.
			DevelopEditMapController.instance.logicGrid.CopyFloorCell(desc.patternID, v.x, v.z, v.x + 19, v.z + 19);
		}
		return goFloor;
	}

	public static DevelopFloor ReplaceFloor(FloorDesc desc, int replaceFloorPattern)
	{
		if (desc.patternID == FixedPatternID)
		{
			//固定エリアは変えられないよー
			return null;
		}
		if (desc.patternID == replaceFloorPattern)
		{
			//同じやんけー
			return null;
		}
		// Destroying the old object also removes its goFloorTable entry, so the new one can be
		// added under the same id; editFlooMap keeps the same desc object.
		DestoryFloorGameObject(desc);
		desc.patternID = replaceFloorPattern;
		DevelopFloor goFloor = CreateFloorGameObject(desc);
		DevelopEditMapController.instance.goFloorTable.Add(desc.id, goFloor);

		{
			GridVector2 v = FloorGridUtil.FloorGrid2LogicGrid(desc.gridX, desc.gridZ);
			DevelopEditMapController.instance.logicGrid.CopyFloorCell(desc.patternID, v.x, v.z, v.x + FloorGridSize, v.z + FloorGridSize);
		}

		DevelopEditMapController.instance.OnFloorReplaced(desc.id);

		return goFloor;
	}

	public static DevelopFloor ChangeFloorSkin(FloorDesc desc, int skinID)
	{
		if (desc.skin == skinID)
		{
			//同じやんけー
			return null;
		}

		DestoryFloorGameObject(desc);
		desc.skin = skinID;
		DevelopFloor goFloor = CreateFloorGameObject(desc);
		DevelopEditMapController.instance.goFloorTable.Add(desc.id, goFloor);
		return goFloor;
	}
	//----------------------------------------

	public static void DestroyFloor(FloorDesc desc)
	{
		if (desc.patternID == FixedPatternID)
		{
			//固定制度はこわせないのじゃ！
			return;
		}
		int floorID = desc.id;

		GridVector2 baseLogicGrid = FloorGridUtil.FloorGrid2LogicGrid(desc.gridX, desc.gridZ);

		DestoryFloorGameObject(desc);
		DevelopEditMapController.instance.editFlooMap.Remove(desc);

		desc = null;

		// Pattern -1 fills the floor's whole area on the logic grid, from its base logic cell
		// across FloorGridSize cells on each axis.
		DevelopEditMapController.instance.logicGrid.CopyFloorCell(-1, baseLogicGrid.x, baseLogicGrid.z, baseLogicGrid.x + FloorGridSize, baseLogicGrid.z + FloorGridSize);

		DevelopEditMapController.instance.OnFloorDestroyed(floorID);
	}

	private static GameObject CreateUnitMode(GameObject unitBox, int unitType, int lv)
	{
		// The building master is indexed by unit type, and the prefab name depends on the level; a
		// fixed building prefab is used when that name is not cached.
		BuildingMaster building = Worker.WorkerMasterData.instance.buildingMaster[unitType];
		string prefabName = building.GetPrefabName(lv);
		GameObject prefab = AssetsManager.instance.LoadResourceFromCache<GameObject>(prefabName);
		if (prefab == null)
		{
			prefab = AssetsManager.instance.LoadResourceFromCache<GameObject>("Buildings/Bld_clu_gsw_prefab");
		}
		//建物ロード
		GameObject go = GameObject.Instantiate(prefab);
		go.transform.parent = unitBox.transform;

		Transform t = unitBox.transform;
		for (int i = 0; i < t.childCount; ++i)
		{
			t.GetChild(i).gameObject.layer = 9;
		}

		//============================================================

		GameObject unit = GameObject.Find("Unit");
		if (unit != null)
		{
			//建物箱を整理でございます
			unitBox.transform.parent = unit.transform;
		}

		return go;
	}

	/// <summary>
	/// ユニットモデルの作成
	/// </summary>
	public static DevelopUnit CreateUnit(int unitID, int unitType, int lv, int x, int z, int direction)
	{
		GameObject defaultPrefab = SingletonMonoBehaviour<DevelopEditMapPrefabStorage>.instance.developUnitBoxPrefab;
		GameObject _unit = GameObject.Instantiate(defaultPrefab);

		GameObject go = CreateUnitMode(_unit, unitType, lv);
        
		//ユニット
		DevelopUnit du = _unit.GetComponent<DevelopUnit>();
		// Passing -1 as unitID takes the next value of unitIDCounter; for example, a counter of 7
		// gives id 7 and leaves the counter at 8.
		du.Initialize(unitID == -1 ? unitIDCounter++ : unitID, unitType, lv, x, z, direction);

		du.SetGridPosition(du.viewPosition.grid.x, du.viewPosition.grid.z);
		du.goModel = go;

		DevelopEditMapController.instance.units.Add(du);
		return du;
	}

	public static DevelopUnit ChangeUnit(int unitID, int newUnitType, int newLv)
	{
		DevelopUnit unit = DevelopEditMapController.instance.FindUnit(unitID);
		unit.OnChangeStart();
		// With isChange set, DestroyUnit keeps the box and the units entry and destroys only the
		// model, after reverting the unit's logic grid cells if its position was applied.
		DestroyUnit(unit, true);
		// The portal is removed here, as DestroyUnit leaves it alone when isChange is set; a unit
		// that stays a watch tower gets a new portal order in ChangeInitialize.
		if (unit.unitType == RaidPortalUnitType)
		{
			//レイドポータルを削除して始末
			DevelopEditMapController.instance.OnRaidPortalDestroyed(unit.raidPortalOrder);
		}

		GameObject go = CreateUnitMode(unit.gameObject, newUnitType, newLv);

		unit.ChangeInitialize(newUnitType, newLv, unit.fixedPosition.grid.x, unit.fixedPosition.grid.z, 0);

		unit.goModel = go;

		unit.SetGridPosition(unit.viewPosition.grid.x, unit.viewPosition.grid.z);

		unit.OnChanged();

		return unit;
	}
	public static void DestroyUnit(DevelopUnit unit, bool isChange = false)
	{
		//リバート抜けてたでごじゃる！こわい！
		if (unit.appliedPosition)
		{
			FloorDesc floorInfo = DevelopEditMapController.instance.FindFloor(unit.fixedPosition.floorID);
			DevelopEditMapController.instance.logicGrid.Revert(floorInfo.patternID, unit.fixedPosition.grid.x, unit.fixedPosition.grid.z, unit.fixedPosition.sizeX, unit.fixedPosition.sizeZ);
		}

		if (unit.unitType == RaidPortalUnitType && !isChange)
		{
			//レイドポータルを削除して始末
			DevelopEditMapController.instance.OnRaidPortalDestroyed(unit.raidPortalOrder);
		}

		if (!isChange)
		{
			DevelopEditMapController.instance.units.Remove(unit);
			GameObject.Destroy(unit.gameObject);
		}
		else
		{
			GameObject.Destroy(unit.goModel);
		}

	}
}
