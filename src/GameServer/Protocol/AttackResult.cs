/*
 * Defines the shapes for reporting an attack's outcome: the request sends per-user exp,
 * DEPRIVE_UNIT entries and the win, star and rate values, and the reply is a RESULT holding
 * per-user results.
 */
using UnityEngine;

namespace GameServer.Protocol
{
	public class AttackResult
	{
		public class Request
		{
		    public UserResult[]	user_results;
		    public TALDAREN.Network.CommonResponse.DEPRIVE_UNIT[]	deprive_units;
		    public bool	is_win;
		    public int	star_num;
		    public float	rate;
		    public bool	defeated_boss;
		}

		public class Response : GameServer.Protocol.COMMON.BATTLE.RESULT
		{
		}

		public class UserResult
		{
		    public string	user_id;
		    public int	exp;
		}

	}
}
