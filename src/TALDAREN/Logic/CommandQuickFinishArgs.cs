using GameServer.Protocol;

namespace TALDAREN.Logic
{
	/// <summary>
	/// Finishes the unit's construction, upgrade or removal at once, paying gems, at the given time.
	/// </summary>
	public class CommandQuickFinishArgs : CommandArg
	{
		public CommandQuickFinishArgs(long time)
		{
			this.type = (int)CommandType.QuickFinish;
			this.time = time;
		}

		protected override Command.Commands CreateRequest()
		{
			Command.Commands request = base.CreateRequest();
			request.type = "quick_finish";
			request.command.Add("unit_id", unitID);
			return request;
		}
	}
}
