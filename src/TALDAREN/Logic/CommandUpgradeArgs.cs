using GameServer.Protocol;

namespace TALDAREN.Logic
{
	/// <summary>
	/// Starts the upgrade of the unit to its next level at the given time.
	/// </summary>
	public class CommandUpgradeArgs : CommandArg
	{
		public CommandUpgradeArgs(long time)
		{
			this.type = (int)CommandType.Upgrade;
			this.time = time;
		}

		protected override Command.Commands CreateRequest()
		{
			Command.Commands request = base.CreateRequest();
			request.type = "upgrade";
			request.command.Add("unit_id", unitID);
			return request;
		}
	}
}
