/*
 * Marks one battle log as read, naming it by the same type and room_id pair that BATTLE_LOG
 * carries.
 */
using UnityEngine;

namespace GameServer.Protocol
{
	public class BattleLogsRead
	{
		public class Request : BattleLogsRead.READ_LOG
		{
		}

		public class Response
		{
		}

		public class READ_LOG
		{
		    public uint	type;
		    public string	room_id;
		}

	}
}
