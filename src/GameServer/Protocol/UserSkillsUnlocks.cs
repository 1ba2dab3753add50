/*
 * Batch form of the unlock call that takes a uint array of skill IDs.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {
  public class UserSkillsUnlocks {

    public class Request {
      public uint[] skill_ids;
    }

    public class Response { }

  }

}
