/*
 * Remove command arguments, sent as a "remove" entry that holds the unit_id;
 * CommandRemoveCancelArgs cancels the removal.
 */
using GameServer.Protocol;

namespace TALDAREN.Logic
{
	/// <summary>
	/// Starts removing the unit (an obstacle).
	/// </summary>
	public class CommandRemoveArgs : CommandArg
	{
		public CommandRemoveArgs()
		{
			this.type = (int)CommandType.Remove;
			// The time at construction becomes the request's time through the base CreateRequest.
			this.time = Clock.instance.GetTime();
		}

		protected override Command.Commands CreateRequest()
		{
			Command.Commands request = base.CreateRequest();
			request.type = "remove";
			request.command.Add("unit_id", unitID);
			return request;
		}
	}
}
