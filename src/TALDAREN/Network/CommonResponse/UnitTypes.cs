/*
 * Plain data classes describe a matched opponent: MATCHING_USER_INFO gathers that user's units,
 * floors, player status, honor points and per-user resource ratios. The types nest, with UnitInfo
 * holding Monster entries, ResourceData and its own TARGET_PLAYER_STATUS. Every field is public
 * and every class is marked Serializable, so Unity's serializer can fill and write them.
 */
using System.Collections.Generic;
using TALDAREN.Network.CommonResponse.SubDescription;
using System;

namespace TALDAREN.Network.CommonResponse
{
    [Serializable]
    public class MATCHING_USER_INFO
    {
        // ユニット情報(他人プロフ)
        public List<UnitInfo> unit_list;

        /// <summary>
        /// Qualified through SubDescription because Floor is declared in that namespace further
        /// down; the using at the top imports it as well.
        /// </summary>
        public List<SubDescription.Floor> floor_list;

        // 対象PlayerStatus
        public TARGET_PLAYER_STATUS player_status;

        // 勝利時に貰えるパーティ名誉点
        public int win_honor_point;

        // 敗北時に貰えるパーティ名誉点
        public int lose_honor_point;

        // 対象ユーザがマルチプレイヤーかどうか
        public bool is_multi;

        // 対人先ユーザのID
        public string matching_user_id;

        public int mst_balance_coeff_id;

        public string dbg_matching_user_id;

        /// <summary>
        /// Each entry names a user by user_id and holds float values for gold, mana and darkmana,
        /// unlike the integer amounts in ResourceData.
        /// </summary>
        public List<RESOURCERATIO> users_resource_ratio;
    }

    [System.Serializable]
    public class RESOURCERATIO
    {
        public string user_id;
        public float gold;
        public float mana;
        public float darkmana;
    }

    [Serializable]
    public class TARGET_PLAYER_STATUS
    {
        public string name;                   // : 対象プレイヤーの名前
        public CommonResponse.SubDescription.Equipments equipments;        // : 対象Playerの装備情報
        public CommonResponse.SubDescription.Status status;                // : 対象Playerのステータス
        public CommonResponse.SubDescription.Figure figure;                // : 対象Playerの外見
        public int[] chat_ids;                // : 対象PlayerのチャットID
        public CommonResponse.SubDescription.GuildInfo guild;              // : 対象Playerのギルド情報
        /// <summary>
        /// Declared as uint, while the other ids in these types are int.
        /// </summary>
        public uint mst_floor_skin_id;       // フロアスキンのID
    }
}

namespace TALDAREN.Network.CommonResponse.SubDescription
{
    [Serializable]
    public class ResourceData
    {
        public int gold;    //ゴールドの増減数
        public int mana;    //マナの増減数
        public int darkmana; //ダークマナの増減数
    }

    [Serializable]
    public class UnitInfo
    {
        public int unit_id;                 // :<int>
        public int building_id;             // :<int>
        public int building_type_id;        // :<int>
        public int user_floor_id;           // :<int>
        public int level;                   // :<int>
        public int direction;               // :<int>
        public int x;                       // :<int>
        public int z;                       // :<int>
        public bool is_used;                // :<bool>
        public bool is_build_end;           // :<bool>
        /// <summary>
        /// Each Monster pairs a monster_id with its lv and num.
        /// </summary>
        public Monster[] monsters;
        /// <summary>
        /// Same type as MATCHING_USER_INFO.player_status, so one unit can carry a whole player
        /// profile with equipment, status, figure and guild.
        /// </summary>
        public TARGET_PLAYER_STATUS summon_player_status;        // : 召喚プレイヤーのステータス
        public ResourceData resources; //偶発的獲得資源
    }

    [Serializable]
    public class Monster
    {
        public int monster_id;			// :<int>
        public int lv;                  // :<int>
        public int num;					// :<int>
    }

    [Serializable]
    public class Floor
    {
        public int user_floor_id;
        public int mst_floor_id;
        public int rotation;
        public int x;
        public int z;
    }
}
