using System;

namespace TALDAREN.Logic
{
	/// <summary>
	/// One command on one unit: the unit it acts on and its arguments. The command type is the one
	/// its arguments carry.
	/// </summary>
	public class LogicCommand
	{
		public int unitID;
		public CommandArg arg;

		public LogicCommand(int unitID, CommandArg arg)
		{
			this.unitID = unitID;
			this.arg = arg;
			arg.unitID = unitID;
		}

		public CommandType type
		{
			get { return (CommandType)arg.type; }
		}

		public void SendServer(Action<AsyncRequestError> responseCallback)
		{
			arg.SendServer(responseCallback);
		}

		/// <summary>
		/// Sends the command without waiting for its result.
		/// </summary>
		public void SendPacket()
		{
			arg.SendServer((AsyncRequestError err) => { });
		}
	}
}
