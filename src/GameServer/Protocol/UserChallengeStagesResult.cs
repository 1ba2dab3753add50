/*
 * Extends AttackResult's request with a stage ID and reuses its response shape unchanged.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {

  public class UserChallengeStagesResult {

    public class Request : AttackResult.Request {
      //  チャレンジステージID
      public uint stage_id;
    }

    public class Response : AttackResult.Response { }
  }
}
