/*
 * Requests the collection of graves. The constructor fills in the command type, a zero unit ID and
 * the current clock time. The request reuses the base request and replaces only its type string.
 */
using Commands = GameServer.Protocol.Command.Commands;

namespace Brisanix.Logic
{
    public class CommandCollectGravesArgs : TALDAREN.Logic.CommandArg
    {
        public CommandCollectGravesArgs()
        {
            type = (int)TALDAREN.Logic.CommandType.ColletGraves;
            unitID = 0;
            time = TALDAREN.Clock.instance.GetTime();
        }

        protected override Commands CreateRequest()
        {
            Commands commands = base.CreateRequest();
            commands.type = "collect_graves";
            return commands;
        }
    }
}
