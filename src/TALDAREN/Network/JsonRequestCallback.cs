using System.Collections.Generic;
using GameServer.Protocol;

namespace TALDAREN.Network
{
	/// <summary>
	/// Answer of NetworkConnector.JsonRequest: the response body, the packet read as a loose header
	/// (null when it could not be read) and the error.
	/// </summary>
	public delegate void JsonRequestCallback<T>(T response, ResponsePacket<Dictionary<string, object>> packet, AsyncRequestError err);
}
