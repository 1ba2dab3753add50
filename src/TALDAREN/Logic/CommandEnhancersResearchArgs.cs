/*
 * Two command objects for the enhancers feature. Each constructor records its command kind and the
 * current clock time. SendServer copies those fields and the inherited unitID into a protocol
 * request and sends it over the game-server connection. It hands only the error back to the caller
 * and drops the response body.
 */
using System;
using GameServer.Protocol;

namespace TALDAREN.Logic
{
	public class CommandEnhancersResearchArgs : CommandArg
	{
		public int researchType;
		public int researchId;
		
		public CommandEnhancersResearchArgs (int researchType, int researchId)
		{
			this.type = Commands.ResearchEnhancers;
			this.time = Clock.instance.GetTime();
			this.researchType = researchType;
			this.researchId = researchId;
		}
		public override void SendServer (Action<AsyncRequestError> responseCallback)
		{
			UserEnhancersResearch.Request request = new UserEnhancersResearch.Request();
			request.unit_id =  this.unitID;
			request.research_id = this.researchId;
			request.research_type = this.researchType;
			// The time sent is the one captured at construction, not the send time, so a queued
			// command keeps its original timestamp.
			request.time = this.time;
	        BrisanixServiceManager.service.gsConnection.UserEnhancersResearch(request, new AsyncCallback<UserEnhancersResearch.Response>((UserEnhancersResearch.Response response, AsyncRequestError err) => 
				{
					responseCallback(err);
				}));			
		}
	}

	public class CommandEnhancersFinishArgs : CommandArg
	{
		public CommandEnhancersFinishArgs (int unitID)
		{
			this.type = Commands.FinishEnhancers;
			this.unitID = unitID;
			this.time = Clock.instance.GetTime();
		}
		public override void SendServer (Action<AsyncRequestError> responseCallback)
		{
			UserEnhancersFinish.Request request = new UserEnhancersFinish.Request();
			request.unit_id =  this.unitID;
			request.time = this.time;
	        BrisanixServiceManager.service.gsConnection.UserEnhancersFinish(request, new AsyncCallback<UserEnhancersFinish.Response>((UserEnhancersFinish.Response response, AsyncRequestError err) => 
				{
					responseCallback(err);
				}));			
		}
	}
}
