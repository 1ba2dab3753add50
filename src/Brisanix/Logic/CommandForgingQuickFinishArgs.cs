/*
 * Asks the server to finish a unit's forging at once, sending the unit ID and the time captured at
 * construction. Unlike the forge command, it changes no local state and only passes the error code
 * to the caller's callback.
 */
using TALDAREN;
using TALDAREN.Logic;
using GameServer.Protocol;
using System;
using UserForgesFinish = GameServer.Protocol.UserForgesFinish;

namespace Brisanix.Logic
{
    public class CommandForgingQuickFinishArgs : CommandArg
    {
        public CommandForgingQuickFinishArgs(int unitID)
        {
            type = (int)CommandType.ForgingQuickFinish;
            this.unitID = unitID;
            time = Clock.instance.GetTime();
        }

        public override void SendServer(Action<AsyncRequestError> responseCallback)
        {
            UserForgesFinish.Request request = new UserForgesFinish.Request();
            request.unit_id = unitID;
            request.time = (uint)time;
            BrisanixServiceManager.service.gsConnection.UserForgesFinish(request, delegate(UserForgesFinish.Response response, AsyncRequestError err)
            {
                responseCallback(err);
            });
        }
    }
}
