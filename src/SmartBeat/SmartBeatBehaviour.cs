using UnityEngine;

namespace SmartBeat
{
    /// <summary>
    /// SmartBeatのBehaviour Component
    /// このBehaviourをシーンにアタッチすることで、SmartBeatを有効化できる
    /// </summary>
    public class SmartBeatBehaviour : MonoBehaviour
    {
        /// <summary>
        /// SmartBeatのアプリケーションキー
        /// </summary>
        private const string APP_KEY = "YOUR_SMARTBEAT_APP_KEY";


        // Use this for initialization
        private void Awake()
        {
            // SmartBeat is initialized before init() so any extra settings there act on a started
            // library.
            SmartBeat.init(APP_KEY, this.enabled());
            this.init();
        }

        /// <summary>
        /// 初期化後の追加設定
        /// </summary>
        private void init()
        {
        }

        /// <summary>
        /// SmartBeatを有効化するかどうかの設定
        /// </summary>
        /// <returns>アクティベートとの論理値</returns>
        private bool enabled()
        {
            // Always true as written, so SmartBeat always starts enabled.
            bool enable = true;

            return enable;
        }

        /// <summary>
        /// 一時停止解除時にSmartBeatライブラリに通知
        /// クライアントがデータを送信するかどうか計算を行う
        /// </summary>
        /// <param name="pauseStatus">一時停止ステータス</param>
        private void OnApplicationPause(bool pauseStatus)
        {
            // Forwards both directions: true when the app is paused, false when it resumes.
            SmartBeat.onPause(pauseStatus);
        }
    }
}
