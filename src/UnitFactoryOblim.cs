/*
 * Spawns battle buildings from server unit info. CreateOnNetwork looks up the building master,
 * places the unit with CalcWorldPosition and picks level stats for its starting HP. It then asks
 * RPCManager to instantiate the battle prefab asynchronously, placing a dummy building if the
 * callback receives null. GetSuffix builds an underscore-prefixed name suffix from an argument or
 * the config.
 */
using System;
using TALDAREN;
using Brisanix;
using UnityEngine;
using CommonResponse = TALDAREN.Network.CommonResponse;
using Worker;

/// <summary>
/// ブロックのプレハブを作って生成するクラス
/// ユニットの名前は "Unit_" + ユニットID + "_" + プレハブ名 になる
/// </summary>
public class UnitFactoryOblim : SingletonMonoBehaviour<UnitFactoryOblim> {

	private const string defaultUnitContainerTag = "Unit Folder";
	// バトルでのプレハブ名につけるサフィックス。
	private const string suffix = "Battle";

	/// <summary>
	/// ビルド時のユニット名につけるSuffixを、戦場で検索できるようにプレハブ名に付与する文字列を返す。
	/// </summary>
	public string GetSuffix(string desc) {
		// 元となる文字列を取得（引数かコンフィグ）
		string initStr = TALDARENConfig.instance.unitNameSuffix;
		// A non-empty argument wins over the config value; e.g. "abc" gives "_abc".
		if (!string.IsNullOrEmpty (desc)) {
			initStr = desc;
		}

		// 無かったら空文字列を返す
		if (string.IsNullOrEmpty(initStr)) {
			return string.Empty;
		}
		// 追加文字列"_suffix"で検索対象になるようにアンダーバーをつける
		return "_" + initStr;
	}
		
	/// <summary>
	/// サーバーから受け取ったユニット情報から、ユニットを生成する
	/// </summary>
	/// <param name="desc">Desc.</param>
	public void CreateOnNetwork (CommonResponse.SubDescription.UnitInfo desc) {
		// ビルディングマスターを取得する
		var building = WorkerMasterData.instance.buildingMaster[desc.building_id];

		// ユニットの位置計算
		var pos = CalcWorldPosition (desc.building_id, desc.x, desc.z, desc.user_floor_id);

		// ユニット名を生成する
		var unitName = string.Format ("Unit_{0}_{1}", desc.unit_id, building.battle_prefabs);

		// The same JSON with the unit ID is passed to both the real and the dummy prefab.
		var arg = new EnemyUnitCtrl.UnitArguments();
		arg.unitID = desc.unit_id;
		var argsJson = Newtonsoft.Json.JsonConvert.SerializeObject(arg);

		// ビルディングマスターからレベル情報を元に耐久度を取得する(存在しないレベルの場合はレベル1の耐久度を適用する)
		BuildingLevelInfo lvInfo = desc.level > 0 && building.level_info.Length.CompareTo(desc.level) >= 0 ?
			building.level_info[desc.level-1] : building.level_info[0];
		
		// Levels 1 to level_info.Length map to index level - 1; e.g. with 5 entries level 3 uses
		// index 2, while level 7 or 0 uses index 0.
		BuildingLevelInfo.Property lvInfoProperty = lvInfo.property;
		int initHp = 1;
		int hpComp = Convert.ToInt32(lvInfoProperty.hp);
		// Zero or negative HP from the master is replaced by 1.
		if (0 < hpComp) {
			initHp = hpComp;
		}

		RPCManager.InstantiateUnitAsync (
			(obj) => {
				// 生成できなかった時にDummyを配置する処理。
				if(obj == null){
					RPCManager.InstantiateUnitAsync(null, "DummyBuildingBattle", unitName, pos, Quaternion.identity,
						new object[]{
							argsJson,
						}						
					);
				}
			},
			building.battle_prefabs, unitName, pos, Quaternion.identity,
			new object[]{
				argsJson,
				// 初期位相にランダムに開始させるためにランダム値を渡す
				new System.Random ().Next(Int32.MaxValue),
				initHp,
			}
		);
	}

	/// <summary>
	/// 指定したタイプ、ブロック座標、フロアIDから実際の座標を求める 
	/// </summary>
	public Vector3 CalcWorldPosition(int unitType, int x, int z, int floorID) {
		var md = Worker.WorkerMasterData.instance.buildingMaster[unitType];

		// ブロックのサイズ調整
		float offsetX = 0;
		float offsetZ = 0;

		if (md != null) {// ユニットプレハブに座標補正を入れる
			offsetX = md.size_x * 0.5f;
			offsetZ = md.size_z * 0.5f;
		} else {// 見つからない場合は0.5だけずらす
			offsetX = 0.5f;
			offsetZ = 0.5f;
		}

		// フロアの切り替え
		BattleSceneCtrl battle = BattleSceneCtrl.instance;
		BattleFloorMap floorMap = battle.floorMap;
		var pos = floorMap.battleFloorInfo [floorID].pos;

		// ユニット位置の計算
		pos.x += ((float)x + offsetX) * 2;
		pos.z += ((float)z + offsetZ) * 2;

		return pos;
	}

}
