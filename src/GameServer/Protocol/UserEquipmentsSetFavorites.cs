/*
 * Updates favorites in one call with one ulong array of IDs to set and another to unset, and the
 * response is empty.
 */
using TALDAREN.Network;


namespace GameServer.Protocol {
  public class UserEquipmentsSetFavorites {

    public class Request {
      // お気に入り設定する装備ID郡
      public ulong[] favorites_user_equipment_ids;
      // アンお気に入り設定する装備ID郡
      public ulong[] unfavorites_user_equipment_ids;
    }

    public class Response { }

  }

}
