/*
 * Defines the request and response for finding a match; the response adds no members to
 * MATCHING_USER_INFO.
 */
using UnityEngine;
using TALDAREN.Network;

namespace GameServer.Protocol
{
	public class AttackFindMatch
	{
		public class Request
		{
		    public string	debug_matching_user_id;
		}

		public class Response : TALDAREN.Network.CommonResponse.MATCHING_USER_INFO
		{
		}

	}
}
