/*
 * Both the request and the response are empty, so the call itself is the whole message.
 */
using UnityEngine;

namespace GameServer.Protocol
{
	public class ReplaysChangeLatestTime
	{
		public class Request
		{
		}

		public class Response
		{
		}

	}
}
