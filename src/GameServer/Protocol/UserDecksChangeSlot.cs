/*
 * Switches to the deck slot given by deck_slot_id; the reply is empty.
 */
using UnityEngine;

namespace GameServer.Protocol
{
	public class UserDecksChangeSlot
	{
		public class Request
		{
		    public int	deck_slot_id;
		}

		public class Response
		{
		}

	}
}
