/*
 * Levels up one skill given its int ID, and the response is empty.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {
  public class UserSkillsLevelup {

    public class Request {
      public int skill_id;
    }

    public class Response { }

  }

}
