/*
 * Defines the shared battle-result shape: user_results holds one ELEMENTS per user, each with its
 * level, league, rewards in GETS and appearance in FIGURE. AttackResult.Response derives from
 * RESULT, and BATTLE_LOGS_FIGURE derives from FIGURE, so both reuse these fields unchanged.
 */
using UnityEngine;

namespace GameServer.Protocol
{
namespace COMMON.BATTLE
{
[System.Serializable]
public class RESULT
{
	[System.Serializable]
	public class ELEMENTS
	{
		public string		user_id;
		public string		name;
		public uint			lv;
		public bool			level_up;
		public uint			league_id;
		public uint			orb;
		public uint			weapon_id;
		public bool			is_mvp;
		public GETS			gets;
		public FIGURE		figure;
		public TALDAREN.Network.CommonResponse.SubDescription.GuildInfo		guild;
		public uint			pouch_num;
	}
	
	[System.Serializable]
	public class GETS
	{
		public uint			exp;
		/// <summary>
		/// Signed, while the other reward amounts here are uint, so this is the one reward that can
		/// carry a negative value.
		/// </summary>
		public int			honor_point;
		public uint			gold;
		public uint			mana;
		public uint			darkmana;
		public float		exp_ratio;
		public BattleMaterial[]	materials;
	}

	[System.Serializable]
	public class FIGURE
	{
		public uint	face_type;
		public uint	hair_color;
		public uint	hair_type;
		public uint	sex;
		public uint	skin_color;
	}
	
	
	public ELEMENTS[]			user_results;
}
}
}
