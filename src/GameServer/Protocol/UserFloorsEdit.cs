/*
 * Moves several floors at once. Each Floors entry gives a user floor ID and a two-int place, and
 * the list starts empty, not null.
 */
using System.Collections.Generic;
using TALDAREN.Network;


namespace GameServer.Protocol {
  public class UserFloorsEdit {

    public class Request {
      public long time;

      //床情報
      public List<Floors> floors = new List<Floors>();
      }
    public class Response {}

    public class Floors{
      //ユーザフロアID
      public int user_floor_id;

      //床の配置位置
      public int[] place = new int[2];
    }

  }

}
