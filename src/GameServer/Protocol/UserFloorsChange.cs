/*
 * Switches one placed floor to another master floor at a given time. It lists the units on it,
 * each with a new floor ID, direction and position, and the units list starts empty rather than
 * null.
 */
using System.Collections.Generic;
using TALDAREN.Network;


namespace GameServer.Protocol {
  public class UserFloorsChange {

    public class Request {
      //変更するユーザフロアID
      public int user_floor_id;

      //変更後のフロアマスタID
      public int mst_floor_id;

      public long time;

      //床を張ったユニット情報
      public List<Units> units = new List<Units>();
    }
    public class Response { }

    /// <summary>
    /// Here place defaults to a zero-filled int array of length 2.
    /// </summary>
    public class Units{
      //ユニットID
      public int unit_id;

      //変更後のユーザフロアID
      public int user_floor_id;

      //向き
      public int direction;

      //床の配置位置
      public int[] place = new int[2];
    }

  }

}
