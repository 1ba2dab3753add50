/*
 * Builds one "move" request covering several units. Each unit's logic grid position is converted
 * to a floor ID and a room-relative cell, and is sent with its direction.
 */
using TALDAREN;
using TALDAREN.Logic;
using Commands = GameServer.Protocol.Command.Commands;
using System.Collections.Generic;

namespace Brisanix.Logic
{
    public class CommandMovesArgs : CommandArg
    {
        public Unit[] units;

        public CommandMovesArgs(Unit[] units)
        {
            type = (int)CommandType.Move;
            time = Clock.instance.GetTime();
            this.units = units;
        }

        protected override Commands CreateRequest()
        {
            Commands commands = new Commands();
            commands.time = time;
            commands.type = "move";
            List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
            // One dictionary is added per unit, in array order. An empty array yields an empty
            // "units" list, and a null array throws here.
            foreach (Unit unit in units)
            {
                // Position and direction are read from each unit when the request is built, not
                // when the command is constructed.
                RelativeRoomGrid relativeRoom = FloorGridUtil.LogicGrid2RelativeFloorGrid(unit.gridX, unit.gridZ);
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                dictionary.Add("unit_id", unit.unitID);
                dictionary.Add("place", new int[2] { relativeRoom.roomGridX, relativeRoom.roomGridZ });
                dictionary.Add("user_floor_id", relativeRoom.floorID);
                dictionary.Add("direction", unit.direction);
                list.Add(dictionary);
            }
            commands.command.Add("units", list);
            return commands;
        }
    }
}
