/*
 * Sets every equipment slot, the active skills and the gesture for one deck_slot_id. The ids are
 * ulong, as in PlayersStatus.Response.Deck, though the armor fields are listed in a different
 * order.
 */
using UnityEngine;

namespace GameServer.Protocol
{
	public class UserDecksEquip
	{
		public class Request
		{
		    public int	deck_slot_id;
		    public ulong	user_weapon_id;
		    public ulong	hlm_user_armor_id;
		    public ulong	bda_user_armor_id;
		    public ulong	glv_user_armor_id;
		    public ulong	bts_user_armor_id;
		    public ulong	user_accessory_id;
		    public int[]	active_skill_ids;
		    public int	gesture_id;
		    public long	time;
		}

		public class Response
		{
		}

	}
}
