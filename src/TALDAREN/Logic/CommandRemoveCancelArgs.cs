/*
 * Arguments that cancel a removal begun by CommandRemoveArgs, sent as a "remove_cancel" entry that
 * holds the unit_id.
 */
using GameServer.Protocol;

namespace TALDAREN.Logic
{
	/// <summary>
	/// Cancels the removal of the unit.
	/// </summary>
	public class CommandRemoveCancelArgs : CommandArg
	{
		public CommandRemoveCancelArgs()
		{
			this.type = (int)CommandType.RemoveCancel;
			this.time = Clock.instance.GetTime();
		}

		protected override Command.Commands CreateRequest()
		{
			Command.Commands request = base.CreateRequest();
			request.type = "remove_cancel";
			// unit_id is the only payload, so the unit alone names which removal to cancel.
			request.command.Add("unit_id", unitID);
			return request;
		}
	}
}
