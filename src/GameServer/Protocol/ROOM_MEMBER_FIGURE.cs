/*
 * The static import makes the nested FIGURE type reachable unqualified, and the subclass adds no
 * members.
 */
using static GameServer.Protocol.COMMON.BATTLE.RESULT;

namespace GameServer.Protocol {

  public class ROOM_MEMBER_FIGURE : FIGURE { }

}
