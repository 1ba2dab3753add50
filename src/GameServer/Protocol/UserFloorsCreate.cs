/*
 * Places a floor using a user floor ID, a master floor ID, a long time and a place array pre-sized
 * to two ints.
 */
using TALDAREN.Network;


namespace GameServer.Protocol {
  public class UserFloorsCreate {

    public class Request {
      //配置する床データのID
      public int user_floor_id;

      //床のマスターID
      public int mst_floor_id;

      public long time;

      //床の配置位置
      public int[] place = new int[2];
    }

    public class Response { }

  }

}
