/*
 * Resets skills from an empty request and returns the affected IDs as a uint array.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {
  public class UserSkillsReset {

    public class Request { }

    public class Response {
      //リセットされたユーザースキルIDリスト
      public uint[] skill_ids;
    }

  }

}
