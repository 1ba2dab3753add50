/*
 * Sends a ulong array of equipment ids; the reply is empty.
 */
using UnityEngine;

namespace GameServer.Protocol
{
	public class UserEquipmentsRegisterFavorites
	{
		public class Request
		{
		    public ulong[]	user_equipment_ids;
		}

		public class Response
		{
		}

	}
}
