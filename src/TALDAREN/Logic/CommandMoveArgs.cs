using System.Collections.Generic;
using GameServer.Protocol;

namespace TALDAREN.Logic
{
	/// <summary>
	/// Moves a unit to the logic grid cell (x, z) facing orientation (a UnitDirection value).
	/// </summary>
	public class CommandMoveArgs : CommandArg
	{
		public int x;
		public int z;
		public int orientation;

		public CommandMoveArgs(int x, int z, int orientation)
		{
			this.type = (int)CommandType.Move;
			this.time = Clock.instance.GetTime();
			this.x = x;
			this.z = z;
			this.orientation = orientation;
		}

		protected override Command.Commands CreateRequest()
		{
			Command.Commands request = base.CreateRequest();
			request.type = "move";
			request.command.Add("unit_id", unitID);
			request.command.Add("place", new int[2] { x, z });
			request.command.Add("direction", orientation);
			return request;
		}
	}
}
