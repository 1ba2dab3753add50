/*
 * Builds the server "build" request for placing a unit. The logic grid position is converted into
 * a floor ID plus a room-relative grid cell, and these are added alongside the unit and building
 * IDs.
 */
namespace Brisanix.Logic
{
    public class CommandBrisanixBuildArgs : TALDAREN.Logic.CommandBuildArgs
    {
        public CommandBrisanixBuildArgs(int buildingId, int unitID, int x, int z)
            : base(buildingId, unitID, x, z)
        {
        }

        protected override GameServer.Protocol.Command.Commands CreateRequest()
        {
            GameServer.Protocol.Command.Commands commands = new GameServer.Protocol.Command.Commands();
            // The request time is read from the clock here, when the request is created, rather
            // than taken from the inherited time field.
            commands.time = TALDAREN.Clock.instance.GetTime();
            commands.type = "build";
            commands.command.Add("unit_id", unitID);
            commands.command.Add("building_id", buildingID);
            RelativeRoomGrid relativeRoom = FloorGridUtil.LogicGrid2RelativeFloorGrid(x, z);
            commands.command.Add("place", new int[2] { relativeRoom.roomGridX, relativeRoom.roomGridZ });
            commands.command.Add("user_floor_id", relativeRoom.floorID);
            return commands;
        }
    }
}
