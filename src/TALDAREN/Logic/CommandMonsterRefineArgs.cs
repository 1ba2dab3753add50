/*
 * Wraps each monster refinement action (start, cancel, quick finish, remove one, remove several)
 * as a command object. Every constructor stamps the command kind and the current clock time.
 * SendServer later copies the inherited unitID, the stored time and any monster data into the
 * matching protocol request, then sends it through the shared game-server connection. It reports
 * only the error to the caller; the response payload is never read here.
 */
using System;
using GameServer.Protocol;

namespace TALDAREN.Logic
{
	public class CommandMonsterRefineArgs : CommandArg
	{
		public int monsterID;
		
		public CommandMonsterRefineArgs (int monsterID)
		{
			this.type = Commands.RefineMonster;
			this.time = Clock.instance.GetTime();
			this.monsterID = monsterID;
		}
		public override void SendServer (Action<AsyncRequestError> responseCallback)
		{
			UserMonstersRefine.Request request = new UserMonstersRefine.Request();
			request.unit_id =  this.unitID;
			request.monster_id = this.monsterID;
			// The time comes from construction, so a command sent later still carries the moment
			// it was created.
			request.time = this.time;
	        BrisanixServiceManager.service.gsConnection.UserMonstersRefine(request, new AsyncCallback<UserMonstersRefine.Response>((UserMonstersRefine.Response response, AsyncRequestError err) => 
				{
					responseCallback(err);
				}));			
		}
	}

	public class CommandMonsterCancelArgs : CommandArg
	{
		public int monsterID;
		
		public CommandMonsterCancelArgs (int monsterID)
		{
			this.type = Commands.CancelRefineMonster;
			this.time = Clock.instance.GetTime();
			this.monsterID = monsterID;
		}
		public override void SendServer (Action<AsyncRequestError> responseCallback)
		{
			UserMonstersCancel.Request request = new UserMonstersCancel.Request();
			request.unit_id =  this.unitID;
			request.monster_id = this.monsterID;
			request.time = this.time;
	        BrisanixServiceManager.service.gsConnection.UserMonstersCancel(request, new AsyncCallback<UserMonstersCancel.Response>((UserMonstersCancel.Response response, AsyncRequestError err) => 
				{
					responseCallback(err);
				}));			
		}
	}

	public class CommandMonsterQuickFinishArgs : CommandArg
	{
		/// <summary>
		/// Quick finish carries no monster id; its request names only the unit and the time.
		/// </summary>
		public CommandMonsterQuickFinishArgs ()
		{
			this.type = Commands.FinishRefineMonster;
			this.time = Clock.instance.GetTime();
		}
		public override void SendServer (Action<AsyncRequestError> responseCallback)
		{
			UserMonstersFinish.Request request = new UserMonstersFinish.Request();
			request.unit_id =  this.unitID;
			request.time = this.time;
	        BrisanixServiceManager.service.gsConnection.UserMonstersFinish(request, new AsyncCallback<UserMonstersFinish.Response>((UserMonstersFinish.Response response, AsyncRequestError err) => 
				{
					responseCallback(err);
				}));			
		}
	}

	public class CommandMonsterRemoveArgs : CommandArg
	{
		public int monsterID;
		
		public CommandMonsterRemoveArgs (int monsterID)
		{
			this.type = Commands.MonsterRemove;
			this.time = Clock.instance.GetTime();
			this.monsterID = monsterID;
		}
		public override void SendServer (Action<AsyncRequestError> responseCallback)
		{
			UserMonstersRemove.Request request = new UserMonstersRemove.Request();
			request.unit_id =  this.unitID;
			request.monster_id = this.monsterID;
			request.time = this.time;
	        BrisanixServiceManager.service.gsConnection.UserMonstersRemove(request, new AsyncCallback<UserMonstersRemove.Response>((UserMonstersRemove.Response response, AsyncRequestError err) => 
				{
					responseCallback(err);
				}));			
		}
	}
	
	public class CommandMonstersRemoveArgs : CommandArg
	{
		/// <summary>
		/// Each entry pairs a monster id with a count to remove; the array is held by reference, so
		/// edits before SendServer change what is sent.
		/// </summary>
		public RemoveMonsterInfo[] monsters;
		
		public CommandMonstersRemoveArgs (RemoveMonsterInfo[] monsters)
		{
			this.type = Commands.MonstersRemove;
			this.time = Clock.instance.GetTime();
			this.monsters = monsters;
		}
		public override void SendServer (Action<AsyncRequestError> responseCallback)
		{
			GameServer.Protocol.UserMonstersRemoves.Request request = new GameServer.Protocol.UserMonstersRemoves.Request();
			request.unit_id =  this.unitID;
			request.time = this.time;
			// The request array is sized from the stored array and filled entry by entry, copying
			// monster_id and num into fresh protocol objects. An empty array sends an empty list,
			// and a null array throws here when Length is read.
			request.monsters = new UserMonstersRemoves.Monsters[monsters.Length];
			for(int i=0; i<request.monsters.Length; i++)
			{
				request.monsters[i] = new UserMonstersRemoves.Monsters(); 
				request.monsters[i].monster_id = monsters[i].monster_id;
				request.monsters[i].num = monsters[i].num;
			}
			
	        BrisanixServiceManager.service.gsConnection.UserMonstersRemoves(request, new AsyncCallback<UserMonstersRemoves.Response>((UserMonstersRemoves.Response response, AsyncRequestError err) => 
				{
					// Success and failure both arrive only as err, so the caller decides from it
					// alone.
					responseCallback(err);
				}));			
		}
	}

}
