/*
 * Cancel command arguments, sent through the generic command request as a "cancel" entry that
 * holds the unit_id.
 */
using GameServer.Protocol;

namespace TALDAREN.Logic
{
	/// <summary>
	/// Cancels the unit's construction or upgrade.
	/// </summary>
	public class CommandCancelArgs : CommandArg
	{
		public CommandCancelArgs()
		{
			this.type = (int)CommandType.Cancel;
			// Clock time, so the stamp follows the server's clock once Adjust has run.
			this.time = Clock.instance.GetTime();
		}

		protected override Command.Commands CreateRequest()
		{
			Command.Commands request = base.CreateRequest();
			request.type = "cancel";
			request.command.Add("unit_id", unitID);
			return request;
		}
	}
}
