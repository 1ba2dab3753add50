/*
 * Sends a forge request for a unit with a chosen material straight over the game server
 * connection, instead of through a generic command request. On success, the response's equipment
 * ID and bonus parameters are written into the forge unit's current forging item. The caller's
 * callback then runs with the error code, whether or not the call succeeded.
 */
using TALDAREN;
using TALDAREN.Logic;
using GameServer.Protocol;
using System;
using UserForgesForge = GameServer.Protocol.UserForgesForge;

namespace Brisanix.Logic
{
    public class CommandForgingArgs : CommandArg
    {
        public int materialID;

        public CommandForgingArgs(int unitID, int materialID)
        {
            type = (int)CommandType.Forging;
            this.unitID = unitID;
            this.materialID = materialID;
            time = (uint)Clock.instance.GetTime();
        }

        public override void SendServer(Action<AsyncRequestError> responseCallback)
        {
            UserForgesForge.Request request = new UserForgesForge.Request();
            request.unit_id = unitID;
            request.material_id = materialID;
            request.time = (uint)time;
            BrisanixServiceManager.service.gsConnection.UserForgesForge(request, delegate(UserForgesForge.Response response, AsyncRequestError err)
            {
                if (err == AsyncRequestError.Success)
                {
                    // The unit found under unitID must be a BrisanixLogicUForge, or this cast
                    // throws.
                    BrisanixLogicUForge brisanixLogicUForge = (BrisanixLogicUForge)LogicDataBase.instance.GetUnitObject(unitID);
                    brisanixLogicUForge.currentForgingItem.equipmentID = response.mst_equipment_id;
                    brisanixLogicUForge.currentForgingItem.bonusParams = response.bonus_params;
                }
                responseCallback(err);
            });
        }
    }
}
