/*
 * Boost command arguments, sent through the generic command request as a "boost" entry that holds
 * the unit_id.
 */
using GameServer.Protocol;

namespace TALDAREN.Logic
{
	/// <summary>
	/// Boosts the unit's production, paying gems.
	/// </summary>
	public class CommandBoostArgs : CommandArg
	{
		public CommandBoostArgs()
		{
			this.type = (int)CommandType.Boost;
			this.time = Clock.instance.GetTime();
		}

		protected override Command.Commands CreateRequest()
		{
			Command.Commands request = base.CreateRequest();
			request.type = "boost";
			// LogicCommand fills in unitID when it wraps these args.
			request.command.Add("unit_id", unitID);
			return request;
		}
	}
}
