/*
 * Returns battle logs split into attack, defense and guild arrays, together with a container_url.
 * Each BATTLE_LOG names its attackers as an array and its defender as a single BATTLE_LOGS_USER.
 * Per-user rewards sit in BATTLE_LOGS_GETS and appearance sits in BATTLE_LOGS_FIGURE.
 */
using UnityEngine;

namespace GameServer.Protocol
{
	public class BattleLogsList
	{
		/// <summary>
		/// BATTLE_LOG.revenge_status is a uint, so reading it as this enum needs a cast; for
		/// example, (RevengeStatus)2 gives HasRevenged.
		/// </summary>
		public enum RevengeStatus
		{
		    AttackLog		= 0,  //!< アタックログ
		    Enable			= 1,  //!< リベンジOK（まだしてない）
		    HasRevenged		= 2,  //!< してた
		    BeRevenged		= 3,  //!< されてた
		}

		public class Request
		{
		}

		public class Response
		{
		    public string	container_url;
		    public BATTLE_LOG[]	attack_logs;
		    public BATTLE_LOG[]	defense_logs;
		    public BATTLE_LOG[]	guild_logs;
		}

		public class BATTLE_LOG
		{
		    public uint	type;
		    public string	room_id;
		    public uint	proto_ver;
		    public bool	is_attack_win;
		    public float	rate;
		    public uint	star_num;
		    public bool	is_read;
		    public long	battled_at;
		    public uint	revenge_status;
		    /// <summary>
		    /// attack_users is an array and defense_user is a single object, so one log can hold
		    /// several attackers against one defender.
		    /// </summary>
		    public BATTLE_LOGS_USER[]	attack_users;
		    public BATTLE_LOGS_USER	defense_user;
		}

		public class BATTLE_LOGS_USER
		{
		    public string	user_id;
		    public string	name;
		    public int	honor_point;
		    public int	lv;
		    public uint	weapon_id;
		    public BATTLE_LOGS_FIGURE	figure;
		    public BATTLE_LOGS_GETS	gets;
		    public bool	is_mvp;
		    public bool	is_leader;
		    public uint	league_id;
		    public TALDAREN.Network.CommonResponse.SubDescription.GuildInfo	guild;
		}

		/// <summary>
		/// Adds nothing, so a log figure carries the same five uint fields as RESULT.FIGURE.
		/// </summary>
		public class BATTLE_LOGS_FIGURE : GameServer.Protocol.COMMON.BATTLE.RESULT.FIGURE
		{
		}

		public class BATTLE_LOGS_GETS
		{
		    public int	honor_point;
		    public int	gold;
		    public int	mana;
		    public int	darkmana;
		    public BattleMaterial[]	materials;
		}

	}
}
