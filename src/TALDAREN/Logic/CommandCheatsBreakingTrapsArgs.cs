/*
 * Debug command arguments, sent through the generic command request as a "cheats_breaking_traps"
 * entry that holds the unit_id.
 */
using GameServer.Protocol;

namespace TALDAREN.Logic
{
	/// <summary>
	/// Debug: brings the broken traps back.
	/// </summary>
	public class CommandCheatsBreakingTrapsArgs : CommandArg
	{
		public CommandCheatsBreakingTrapsArgs()
		{
			this.type = (int)CommandType.CheatsBreakingTraps;
			// The server-synced Clock time, which the base CreateRequest copies into
			// commands.time.
			this.time = Clock.instance.GetTime();
		}

		protected override Command.Commands CreateRequest()
		{
			Command.Commands request = base.CreateRequest();
			request.type = "cheats_breaking_traps";
			request.command.Add("unit_id", unitID);
			return request;
		}
	}
}
