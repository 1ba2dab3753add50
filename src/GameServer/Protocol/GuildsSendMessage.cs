using TALDAREN.Network;

namespace GameServer.Protocol {

  /// <summary>
  /// Sends a guild-wide message, limited to the leader and subleaders.
  /// </summary>
  public class GuildsSendMessage {

    public class Request {
      // ギルドID
      public string guild_id;
      // メッセージ
      public string message;
    }
    public class Response {
      // メッセージ送信から 6時間+α の間に新たなメッセージ送信ができない
      // また、1/1970からのミリ秒を戻しているが、メッセージ送信できない場合は null で帰ってくる
      public long? next_message_at;

      // error_status
      /// <summary>
      ///  1 : ギルドがない
      ///  2 : ギルド所属メンバーではない
      ///  3 : ギルドリーダーでもサブリーダーでもない
      ///  4 : ギルドリーダー / サブリーダー / ソーシャルがいない
      ///  5 : 金プレストック不足
      ///  6 : メッセージ送信が既にできない状態
      /// </summary>
      public uint error_status;
    }
  }
}
