/*
 * Sends a list of chat ids; the reply is empty.
 */
using UnityEngine;

namespace GameServer.Protocol
{
	public class UserDecksSetSimpleChatIds
	{
		public class Request
		{
		    public int[]	chat_ids;
		}

		public class Response
		{
		}

	}
}
