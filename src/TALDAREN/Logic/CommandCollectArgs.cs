/*
 * Collect command arguments, sent as a "collect" entry that holds the unit_id through the generic
 * command request.
 */
using GameServer.Protocol;

namespace TALDAREN.Logic
{
	/// <summary>
	/// Collects the resources the unit has generated.
	/// </summary>
	public class CommandCollectArgs : CommandArg
	{
		public CommandCollectArgs()
		{
			this.type = (int)CommandType.Collect;
			this.time = Clock.instance.GetTime();
		}

		protected override Command.Commands CreateRequest()
		{
			Command.Commands request = base.CreateRequest();
			// The request carries this string; the int type field is not written into it.
			request.type = "collect";
			request.command.Add("unit_id", unitID);
			return request;
		}
	}
}
