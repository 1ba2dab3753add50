using System;
using GameServer.Protocol;

namespace TALDAREN.Logic
{
	/// <summary>
	/// Base of every command's arguments: the command type (a CommandType value), the target unit
	/// and the time the command was made. By default the command goes to the server through the
	/// generic /command request; commands with their own endpoint override SendServer.
	/// </summary>
	public class CommandArg
	{
		public int type;
		public int unitID;
		public long time;

		protected virtual Command.Commands CreateRequest()
		{
			Command.Commands commands = new Command.Commands();
			commands.time = time;
			return commands;
		}

		public virtual void SendServer(Action<AsyncRequestError> responseCallback)
		{
			Command.Request request = new Command.Request();
			request.commands.Add(CreateRequest());
			BrisanixServiceManager.service.gsConnection.Command(request, new AsyncCallback<Command.Response>((Command.Response response, AsyncRequestError err) =>
				{
					responseCallback(err);
				}));
		}
	}
}
