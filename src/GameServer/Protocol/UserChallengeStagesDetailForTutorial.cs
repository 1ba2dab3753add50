/*
 * Tutorial variant with an empty request, whose response carries one MATCHING_USER_INFO named npc.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {

  public class UserChallengeStagesDetailForTutorial {

    public class Request {}

    public class Response {
      public TALDAREN.Network.CommonResponse.MATCHING_USER_INFO npc;
    }
  }
}
