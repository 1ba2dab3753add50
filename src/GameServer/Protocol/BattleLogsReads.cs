/*
 * Marks several battle logs as read in one request, each given as a READ_LOG.
 */
using UnityEngine;

namespace GameServer.Protocol
{
	public class BattleLogsReads
	{
		public class Request
		{
		    public BattleLogsRead.READ_LOG[]	list;
		}

		public class Response
		{
		}

	}
}
