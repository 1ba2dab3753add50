/*
 * Builds a "move" request for a single unit. Its placement is wrapped in a one-element "units"
 * list, so the payload has the same shape as the multi-unit move built by CommandMovesArgs.
 */
using System.Collections.Generic;

namespace Brisanix.Logic
{
    public class CommandBrisanixMoveArgs : TALDAREN.Logic.CommandMoveArgs
    {
        public CommandBrisanixMoveArgs(int x, int z, int orientation)
            : base(x, z, orientation)
        {
        }

        protected override GameServer.Protocol.Command.Commands CreateRequest()
        {
            GameServer.Protocol.Command.Commands commands = new GameServer.Protocol.Command.Commands();
            // Uses the inherited time field, unlike the build command, which reads the clock when
            // the request is created.
            commands.time = time;
            commands.type = "move";
            RelativeRoomGrid relativeRoom = FloorGridUtil.LogicGrid2RelativeFloorGrid(x, z);
            // The "units" value is kept as a list even for one unit, so the dictionary below is
            // its only element.
            List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add("unit_id", unitID);
            dictionary.Add("place", new int[2] { relativeRoom.roomGridX, relativeRoom.roomGridZ });
            dictionary.Add("user_floor_id", relativeRoom.floorID);
            dictionary.Add("direction", orientation);
            list.Add(dictionary);
            commands.command.Add("units", list);
            return commands;
        }
    }
}
