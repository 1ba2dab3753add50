/*
 * The request is empty; the reply adds nothing to MATCHING_USER_INFO.
 */
using UnityEngine;
using TALDAREN.Network;

namespace GameServer.Protocol
{
	public class RoomsMyself
	{
		public class Request
		{
		}

		public class Response : TALDAREN.Network.CommonResponse.MATCHING_USER_INFO
		{
		}

	}
}
