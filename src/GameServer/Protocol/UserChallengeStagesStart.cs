/*
 * Starts a challenge stage by its uint ID, and the response has no fields.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {
  public class UserChallengeStagesStart {
    public class Request {
      //  チャレンジステージID
      public uint stage_id;
    }

    public class Response { }
  }
}
