/*
 * Command objects for spell refinement: start, cancel and quick finish. Each constructor fixes the
 * command kind and captures the clock time. SendServer turns the stored fields and the inherited
 * unitID into the matching protocol request, sends it over the game-server connection and passes
 * only the error on to responseCallback.
 */
using System;
using GameServer.Protocol;

namespace TALDAREN.Logic
{
	public class CommandSpellRefineArgs : CommandArg
	{
		public int spellID;
		
		public CommandSpellRefineArgs (int spellID)
		{
			this.type = Commands.RefineSpell;
			this.time = Clock.instance.GetTime();
			this.spellID = spellID;
		}
		public override void SendServer (Action<AsyncRequestError> responseCallback)
		{
			UserSpellRefine.Request request = new UserSpellRefine.Request();
			request.unit_id =  this.unitID;
			// Start and cancel both send the spell id; quick finish, below, sends none and names
			// only the unit.
			request.spell_id = this.spellID;
			request.time = this.time;
	        BrisanixServiceManager.service.gsConnection.UserSpellRefine(request, new AsyncCallback<UserSpellRefine.Response>((UserSpellRefine.Response response, AsyncRequestError err) => 
				{
					responseCallback(err);
				}));			
		}
	}

	public class CommandSpellCancelArgs : CommandArg
	{
		public int spellID;
		
		public CommandSpellCancelArgs (int spellID)
		{
			this.type = Commands.CancelRefineSpell;
			this.time = Clock.instance.GetTime();
			this.spellID = spellID;
		}
		public override void SendServer (Action<AsyncRequestError> responseCallback)
		{
			UserSpellCancel.Request request = new UserSpellCancel.Request();
			request.unit_id =  this.unitID;
			request.spell_id = this.spellID;
			request.time = this.time;
	        BrisanixServiceManager.service.gsConnection.UserSpellCancel(request, new AsyncCallback<UserSpellCancel.Response>((UserSpellCancel.Response response, AsyncRequestError err) => 
				{
					responseCallback(err);
				}));			
		}
	}
	
	public class CommandSpellQuickFinishArgs : CommandArg
	{
		public CommandSpellQuickFinishArgs ()
		{
			this.type = Commands.FinishRefineSpell;
			this.time = Clock.instance.GetTime();
		}
		public override void SendServer (Action<AsyncRequestError> responseCallback)
		{
			UserSpellFinish.Request request = new UserSpellFinish.Request();
			request.unit_id =  this.unitID;
			request.time = this.time;
	        BrisanixServiceManager.service.gsConnection.UserSpellFinish(request, new AsyncCallback<UserSpellFinish.Response>((UserSpellFinish.Response response, AsyncRequestError err) => 
				{
					// The callback receives err alone, so no response data reaches it.
					responseCallback(err);
				}));			
		}
	}
}
