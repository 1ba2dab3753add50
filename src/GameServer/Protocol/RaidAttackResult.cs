/*
 * Reports a raid attack by room_id with each user's int damage. The reply returns raid_boss, a
 * uint total_damages and per-user details that include name, level, figure, guild, rank_point and
 * damage.
 */
using UnityEngine;

namespace GameServer.Protocol
{
	public class RaidAttackResult
	{
		public class Request
		{
		    public string	room_id;
		    public UserResultRequest[]	user_results;
		}

		/// <summary>
		/// Only the response types carry Serializable; the two request types do not.
		/// </summary>
		[System.Serializable]
		public class Response
		{
		    public RAID_BOSS_INFO	raid_boss;
		    public uint	total_damages;
		    public UserResultResponse[]	user_results;
		}

		public class UserResultRequest
		{
		    public string	user_id;
		    public int	damage;
		}

		[System.Serializable]
		public class UserResultResponse
		{
		    public string	user_id;
		    public string	name;
		    public uint	lv;
		    public TALDAREN.Network.CommonResponse.SubDescription.Figure	figure;
		    public uint	weapon_id;
		    public uint	league_id;
		    public TALDAREN.Network.CommonResponse.SubDescription.GuildInfo	guild;
		    public int	rank_point;
		    public int	damage;
		}

	}
}
