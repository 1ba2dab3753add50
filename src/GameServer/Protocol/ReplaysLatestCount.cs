/*
 * Returns one int count each for defense, attack and guild replays.
 */
using UnityEngine;

namespace GameServer.Protocol
{
	public class ReplaysLatestCount
	{
		public class Request
		{
		}

		public class Response
		{
		    public int	defense;
		    public int	attack;
		    public int	guild;
		}

	}
}
