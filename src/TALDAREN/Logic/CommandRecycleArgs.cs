/*
 * Recycle commands that customise the base CreateRequest instead of overriding SendServer. Each
 * takes the request built by CommandArg, sets a wire type string ("reuse" for one building,
 * "reuse_all" for all) and adds the unit id to the command map.
 */
using UnityEngine;
using GameServer.Protocol;

namespace TALDAREN.Logic
{
	public class CommandRecycleArgs : CommandArg
	{		
		public CommandRecycleArgs (long time)
		{
			this.type = Commands.RecycleBuilding;
			this.time = Clock.instance.GetTime();
		}
		
		protected override GameServer.Protocol.Command.Commands CreateRequest ()
		{
			GameServer.Protocol.Command.Commands request = base.CreateRequest();
			request.type   = "reuse";
			request.command.Add("unit_id", unitID);
			
			return request;
		}
	}
	
	public class CommandAllRecycleArgs : CommandArg
	{
		public CommandAllRecycleArgs ()
		{
			this.type = Commands.AllRecycleBuilding;
			this.time = Clock.instance.GetTime();
		}
		
		protected override GameServer.Protocol.Command.Commands CreateRequest ()
		{
			GameServer.Protocol.Command.Commands request = base.CreateRequest();
			request.type   = "reuse_all";
			request.command.Add("unit_id", unitID);
			
			return request;
		}		
	}
}
