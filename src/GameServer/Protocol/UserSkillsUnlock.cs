/*
 * Unlocks a single skill by its int ID, and the response is empty.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {
  public class UserSkillsUnlock {

    public class Request {
      public int skill_id;
    }

    public class Response { }

  }

}
