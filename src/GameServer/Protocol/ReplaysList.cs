/*
 * Lists replays in defense, attack and guild groups, together with REPLAY_BADGE_INFO counts and a
 * container_url. Guild entries are ReplayList entries with an extra battle_type, and each entry
 * may list its members.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameServer.Protocol
{
	public class ReplaysList
	{
		public class Request
		{
		}

		public class Response
		{
		    public TALDAREN.Network.CommonResponse.REPLAY_BADGE_INFO	counts;
		    public string	container_url;
		    public ReplayList[]	defense_list;
		    public ReplayList[]	attack_list;
		    public GuildList[]	guild_list;
		}

		/// <summary>
		/// Inherits every ReplayList field, so code that reads only the common fields can treat
		/// guild entries as ReplayList.
		/// </summary>
		public class GuildList : ReplaysList.ReplayList
		{
		    public int	battle_type;
		}

		/// <summary>
		/// members is not initialized, so it stays null until assigned; this differs from the
		/// preset collections in Command.
		/// </summary>
		public class ReplayList
		{
		    public string	id;
		    public string	user_id;
		    public string	room_id;
		    public string	matching_user_id;
		    public string	leader_user_id;
		    public int	leader_leagu_id;
		    public int	member_num;
		    public bool	is_new;
		    public int	break_rate;
		    public int	honor_point;
		    public int	resource_damage;
		    public uint	create_at;
		    /// <summary>
		    /// Typed as a list of ReplaysMembers.
		    /// </summary>
		    public List<ReplaysMembers>	members;
		}

		public class ReplaysMembers
		{
		    public string	user_id;
		    public string	name;
		    public int	lv;
		    public int	icon_id;
		    public int	honor_point;
		    public int	guild_id;
		}

	}
}
