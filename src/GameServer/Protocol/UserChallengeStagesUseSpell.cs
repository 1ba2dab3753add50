/*
 * Sends a stage ID and a spell ID, both uint, and the response is empty.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {

  public class UserChallengeStagesUseSpell {

    public class Request {
      public uint stage_id;
      public uint spell_id;
    }

    public class Response { }

  }

}
