using GameServer.Protocol;

namespace TALDAREN.Logic
{
	/// <summary>
	/// Builds a new unit of buildingID at the logic grid cell (x, z).
	/// </summary>
	public class CommandBuildArgs : CommandArg
	{
		public int buildingID;
		public int x;
		public int z;

		public CommandBuildArgs(int buildingID, int unitID, int x, int z)
		{
			this.type = (int)CommandType.Build;
			this.time = Clock.instance.GetTime();
			this.buildingID = buildingID;
			this.unitID = unitID;
			this.x = x;
			this.z = z;
		}

		protected override Command.Commands CreateRequest()
		{
			Command.Commands request = base.CreateRequest();
			request.type = "build";
			request.command.Add("unit_id", unitID);
			request.command.Add("building_id", buildingID);
			request.command.Add("place", new int[2] { x, z });
			return request;
		}
	}
}
