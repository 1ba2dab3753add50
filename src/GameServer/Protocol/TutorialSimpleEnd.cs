/*
 * Both the request and the response are empty, so the call carries no data.
 */
using UnityEngine;

namespace GameServer.Protocol
{
	public class TutorialSimpleEnd
	{
		public class Request
		{
		}

		public class Response
		{
		}

	}
}
