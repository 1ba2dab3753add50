/*
 * Plain serializable records hold master data for monsters and their per-level stats, shop
 * categories, floors and floor skins, floor prices, facility caps, equipment experience tables,
 * gestures and equipment bonus parameters. Their fields are public so a field-by-field serializer
 * can fill them from data. The only logic is the EquipmentLvTableDesc constructor, which turns a
 * list of per-level experience requirements into running totals kept alongside the original list.
 */
using System;

#region マスター系

/// <summary>モンスターのマスターデータ</summary>
[Serializable]
public class MonsterMaster
{
	public int monster_id;
	public string name;
	public string sprite_name;
	public string description;
	public int housing_cost;
	public long refining_time;
	public int disp_order;
	public bool legend;				// RC-00169
	public float drop_rate;			// RC-00283

	// 生息地ペットの行動パターン
	public float attack_range;				// 攻撃範囲半径
	public bool avoid_enable;				// 回避行動可能
	public float avoid_start_range;			// 回避行動開始範囲半径
	public float avoid_min_dist;			// 回避行動移動距離　最小
	public float avoid_max_dist;			// 回避行動移動距離　最大
	public float avoid_interval;			// 回避行動間隔
	public bool stop_enable;				// 停止行動可能
	public bool stop_in_avoid;				// 停止行動が回避行動の後にも行われるか
	public bool rotate_in_stop;				// 停止行動中にxz平面上で左右に回転するか
	public float stop_time_avg;				// 停止時間 平均
	public float stop_time_range;			// 停止時間 上下幅
	public float stop_interval_avg;			// 停止間隔 平均
	public float stop_interval_range;		// 停止間隔 上下幅
	public bool atr_fly;					// モンスター属性　浮遊
	public bool atr_bone;					// モンスター属性　骨格
	public bool atr_dragon;					// モンスター属性　竜
	public bool atr_fourleg;				// モンスター属性　四足
	public bool atr_twoleg;					// モンスター属性　二足

	/// <summary>
	/// Per-level stat rows for this monster; each row carries its own lv value alongside its stats.
	/// </summary>
	public MonsterLevelInfo[] level_info;
	public RefinableBuildingLv[] refinable_building_lvs;

	public float passive_skill_effective_value;
	public int hate_cool_down;

	// RC-00159
	public UInt32 enemy_category;

}

/// <summary>モンスターレベル情報</summary>
[Serializable]
public class MonsterLevelInfo
{
	public int atk;
	public int attr;								// 属性Id
	public int attribute_value;						// 属性値
	public int attribute_value_def;					// 属性付与率　ベース値
	public int attr_sub;							// 属性攻撃Id
	public int def;
	public float critical_rate;
	public float evasion_rate;
	public int enhancer_lv;
	public int hp;
	public int lv;
	public int refine_cost;
	public int refine_cost_type;
	public int research_cost;
	public int research_cost_type;
	public int research_time;
	public int exp;
	public string prefab;
	public float spd;
	public int skill_1_id;
	public int skill_1_skill_lv;
	public int skill_2_id;
	public int skill_2_skill_lv;
	public string logic_pack_name;
	public int combo1_rate;							// 連撃率１
	public int combo2_rate;							// 連撃率２
	public string atlas;
	public string sprite_name;

	//バッドステータス付与率
	public float condition_confusion_give_rate;		//混乱
	public float condition_paralyze_give_rate;		//麻痺
	public float condition_blind_give_rate;			//暗闇
	public float condition_poison_give_rate;		//毒
	public float condition_hateup_give_rate;		//怒り
	public float condition_attackdown_give_rate;	//攻撃力減少
	public float condition_defencedown_give_rate;	//防御力減少
	public float condition_speeddown_give_rate;		//遅化
	public float condition_skillbind_give_rate;		//技封印
	public float condition_hiv_give_rate;			//HIV
	public float condition_swoon_give_rate;			//気絶
	//バッドステータス耐性率
	public float condition_confusion_tolerance_rate;	//混乱
	public float condition_paralyze_tolerance_rate;		//麻痺
	public float condition_blind_tolerance_rate;		//暗闇
	public float condition_poison_tolerance_rate;		//毒
	public float condition_hateup_tolerance_rate;		//怒り
	public float condition_attackdown_tolerance_rate;	//攻撃力減少
	public float condition_defencedown_tolerance_rate;	//防御力減少
	public float condition_speeddown_tolerance_rate;	//遅化
	public float condition_skillbind_tolerance_rate;	//技封印
	public float condition_hiv_tolerance_rate;			//HIV
	public float condition_swoon_tolerance_rate;		//気絶

	public UInt32 grade_point;                      // RC-00168

}

/// <summary>研究可能施設情報</summary>
[Serializable]
public class RefinableBuildingLv
{
	public int id;		// 施設Id
	public int lv;		// 施設Lv
}

#endregion

#region ショップ
	/// <summary>ショップカテゴリのマスター</summary>
	[Serializable]
public class ShopCategory
{
	public int id;
	public string name;
	public int disp_order;
	public bool shop_display;
	
	public string atlas;
	public string	sprite;

	
}
#endregion

#region 床
/// <summary>
/// Holds an id with an integer x and z position.
/// </summary>
[Serializable]
public class FloorSampleMapDesc
{
	public int id;
	public int x;
	public int z;
}
#endregion

[Serializable]
public class FloorSkinMaster
{
	public int id;              //id
	public bool	is_purchasable;
	public string	model_name;
	public string	prefab_name;		//prefab		
	public string	base_material;
	public string	floor_material_boss;
	public string	floor_material;		//material
	public string	name;
	public string gate_r;
	public string gate_r_boss;
	public string gate_l;
	public string gate_l_boss;


}






[Serializable]
public class FloorPrice
{
	public int num;
	public int cost;
	public int change_cost;
}

#region MAXの施設個数
[Serializable]
public class MaxNum
{
	/// <summary>
	/// Each record pairs a maximum count with a town hall level.
	/// </summary>
	public int maxnum;
	public int townhall_lv;
}
#endregion

#region 装備経験値テーブル

/// <summary>装備経験値テーブル データ</summary>
[Serializable]
public class EquipmentLvTableMaster
{
	public int type;
	/// <summary>
	/// Per-level experience requirements for one equipment type; an int[] of this shape is what the
	/// EquipmentLvTableDesc constructor accepts.
	/// </summary>
	public int[] exp;
};

/// <summary>装備経験値テーブル インゲーム用</summary>
[Serializable]
public class EquipmentLvTableDesc
{
	/// <summary>
	/// stage keeps the very array reference passed to the constructor, so a later change to that
	/// array is seen through stage as well.
	/// </summary>
	public int[] stage;
	public int[] total;

	/// <summary>コンストラクタ</summary>
	public EquipmentLvTableDesc() {}
	/// <summary>
	/// A null exp throws when its Length is read; an empty exp yields stage as that empty array and
	/// total = {0}.
	/// </summary>
	public EquipmentLvTableDesc(int[] exp)
	{
		stage = exp;
		// total is sized exp.Length + 1 so that total[n] holds the sum of the first n entries,
		// e.g. total[2] = exp[0] + exp[1] when neither is negative.
		total = new int[exp.Length + 1];
		total[0] = 0;
		for (int i = 0; i < exp.Length; i++)
		{
			if (exp[i] >= 0){
				// total[i + 1] is still 0 at this point, so += acts as a plain assignment of the
				// running sum. Example: exp {10, 20, -1} gives total {0, 10, 30, -1}.
				total[i + 1] += total[i] + exp[i];
			}else {
				// A negative entry is copied into total as is rather than added, and a following
				// non-negative entry adds onto that copied value. Example: exp {5, -1, 3} gives
				// total {0, 5, -1, 2}.
				total[i + 1] = exp[i];
			}
		}
	}
	
};
#endregion

#region 装備ランクテーブル

/// <summary>武器ランクマスター</summary>
[Serializable]
public class WeaponMaster : EquipmentDescMaster
{
}

/// <summary>装備ランクマスター</summary>
[Serializable]
public class ArmorMaster : EquipmentDescMaster
{
}

/// <summary>アクセサリランクマスター</summary>
[Serializable]
public class AccessoryMaster : EquipmentDescMaster
{
}
#endregion

#region ジェスチャー

[Serializable]
public class GesturesMaster
{
	public int id;
	public string atlas_name;
	public string sprite_name;
};

#endregion

#region ボーナスパラメーターに設定されるデータ

/// <summary>ボーナスパラメーターに設定されるデータ</summary>
[Serializable]
public class EquipmentBonusParameters
{
	/// <summary>
	/// The fields below are read together as one bonus rule: type, priority among bonuses, the unit
	/// used when computing the increase on enhancement, and the upper limit.
	/// </summary>
	public int bonus_type;								/* ステータスボーナスタイプ */
	public int bonus_group_priority;					/* ステータスボーナスの適応優先順位(数値が大きいほど優先順位が高い) */
	public int unit;									/* ステータスボーナスの適応単位(強化時のパラメータ増加量算出に使用する) */
	public int hang;									/* ステータスボーナスの適応上限 */
};

#endregion
