/*
 * Same pattern as ROOM_MEMBER_FIGURE: an empty subclass of the statically imported FIGURE.
 */
using static GameServer.Protocol.COMMON.BATTLE.RESULT;

namespace GameServer.Protocol {

  public class USER_STATUS_BY_LIST_FIGURE : FIGURE { }

}
