/*
 * Present retrieval call. Leaving id null names no single present, and the response inherits the
 * USER_EQUIPMENT_INFO fields unchanged.
 */
using TALDAREN.Network;

namespace GameServer.Protocol {
  public class MessagesPresentGet {

    public class Request {

      // 指定のIDのみ取得したい場合に指定する
      // 指定しない場合はnull
      public string id;

      // time(誕生日一致チェックに必要)
      public uint time;

    }

    //　CommonResponseの"SubDescription"の"USER_EQUIPMENT_INFO"を取得できる
    public class Response : TALDAREN.Network.CommonResponse.SubDescription.USER_EQUIPMENT_INFO {

    }
  }

}
