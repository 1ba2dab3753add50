using GameServer.Protocol;

namespace TALDAREN.Logic
{
	/// <summary>
	/// Sells the unit (a trap) for its payback.
	/// </summary>
	public class CommandSellArgs : CommandArg
	{
		public CommandSellArgs()
		{
			this.type = (int)CommandType.Sell;
			this.time = Clock.instance.GetTime();
		}

		protected override Command.Commands CreateRequest()
		{
			Command.Commands request = base.CreateRequest();
			request.type = "sell";
			request.command.Add("unit_id", unitID);
			return request;
		}
	}
}
