using System.Collections.Generic;
using UnityEngine;

namespace TALDAREN.Network.CommonResponse.SubDescription
{
    public class DepriveMonster
    {
        /// <summary> 奪われたモンスター </summary> 
        public int monster_id;		// <int>
        /// <summary> 減少数</summary>
        public int num;				// <int>
    }
}

namespace TALDAREN.Network.CommonResponse
{
    using System.Collections.Generic;
    using TALDAREN.Network.CommonResponse.SubDescription;
    public class DEPRIVE_UNIT
    {
        /// <summary> 奪われたユニットID </summary>
        public int unit_id;				// :<int>
        /// <summary> 建物を破壊したかどうか</summary>
        public bool is_destroyed;		// :<bool>
        /// <summary> 減少したゴールド </summary>
        public int gold;				// :<int>
        /// <summary> 減少したマナ </summary>
        public int mana;				// :<int>
        /// <summary> 減少したダークマナ </summary>
        public int darkmana;			// :<int>
        /// <summary> 減少したモンスター </summary>
        public List<DepriveMonster> monsters;		// :<List<DepriveMonster>>
    }
}
