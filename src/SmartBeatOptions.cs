using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TALDAREN;
using SmartBeat;
using UnityEngine;
using Worker;

public class SmartBeatOptions : SingletonMonoBehaviour<SmartBeatOptions>
{
    #region Define

    private abstract class Preset
    {
        public abstract uint APP_KEY_NUM { get; }
        public abstract LogType[] LOG_LEVELS { get; }
    }
    private class PresetOtherPlatform : Preset
    {
        public override uint APP_KEY_NUM { get { return 0; } }
        public override LogType[] LOG_LEVELS { get { return CACHED_LOG_LEVELS; } }
        private readonly LogType[] CACHED_LOG_LEVELS = new LogType[] {
            LogType.Exception,
            LogType.Error
        };
    }
    private class PresetIOSDevelop : Preset
    {
        public override uint APP_KEY_NUM { get { return 1; } }
        public override LogType[] LOG_LEVELS { get { return CACHED_LOG_LEVELS; } }
        private readonly LogType[] CACHED_LOG_LEVELS = new LogType[] {
            LogType.Exception,
            LogType.Error
        };
    }
    private class PresetIOSRelease : Preset
    {
        public override uint APP_KEY_NUM { get { return 2; } }
        public override LogType[] LOG_LEVELS { get { return CACHED_LOG_LEVELS; } }
        private readonly LogType[] CACHED_LOG_LEVELS = new LogType[] {
            LogType.Exception,
            LogType.Error
        };
    }
    private class PresetAndroidDevelop : Preset
    {
        public override uint APP_KEY_NUM { get { return 3; } }
        public override LogType[] LOG_LEVELS { get { return CACHED_LOG_LEVELS; } }
        private readonly LogType[] CACHED_LOG_LEVELS = new LogType[] {
            LogType.Exception,
            LogType.Error
        };
    }
    private class PresetAndroidRelease : Preset
    {
        public override uint APP_KEY_NUM { get { return 4; } }
        public override LogType[] LOG_LEVELS { get { return CACHED_LOG_LEVELS; } }
        private readonly LogType[] CACHED_LOG_LEVELS = new LogType[] {
            LogType.Exception,
            LogType.Error
        };
    }

    // 送信対象から除外するログの正規表現
    // リリース時は不要な記録を行わないためにも、絞った設定でLOG出力を行うこと
    private static readonly string[] LOG_OUTPUT_EXCLUSION_LIST = new string[]{
        "^PhotonView with ID",
        // "Received event Leave for unknown player ID: #" を除外。Byte型でユーザと紐付いているためInt.MaxValueで上限越えが起きる。
        "^Received event Leave for unknown player ID:",
        "^System\\.Net\\.WebException:",
        // (ちょっと広めの除外)
        // "System.ObjectDisposedException: Cannot access a disposed object.\r\nObject name: 'System.Net.HttpWebRequest'"
        "^System\\.ObjectDisposedException.*?HttpWebRequest",
        // Cannot send messages when not connected. Used state: [Uninitialized / Disconnecting / Disconnected]
        // ↑2016/02/15現在のPUNライブラリ実装では、switch文のdefaultブロックで、
        // 強制切断ではなく、通信が正常に終了した後の場合に発生するので仕様上発生しても問題ない。
        // 外部ないのにPhoton Serverと切断しているので新たにPing/Pongはしないの致し方ない。
        "^Cannot send messages when not connected",
    };

    #endregion


    #region Static Member

    private static readonly Preset PRESET =
#if UNITY_ANDROID
#if DEBUG
        new PresetAndroidDevelop()
#else
        new PresetAndroidRelease()
#endif
#elif UNITY_IPHONE
#if DEBUG
        new PresetIOSDevelop()
#else
        new PresetIOSRelease()
#endif
#else
        new PresetOtherPlatform()
#endif
    ;

    #endregion


    #region MonoBehaviour


    private static bool m_IsRunning = false;


    [SerializeField]
    private string[] m_Keys;

    [SerializeField]
    private bool m_EnableSmartBeat = true;
    [SerializeField]
    private bool m_EnableScreenShot = true;


    public bool enableSmartBeat
    {
        get { return m_EnableSmartBeat; }
        set { this.SetEnable(value); }
    }


    /// <summary>
    /// SmartBeatの設定を行う
    /// </summary>
    /// Warning: ユーザを捕捉可能なプロパティ（メールアドレスなど）を設定しないように注意する
    private void SetSmartBeat()
    {
        // SmartBeatの有効化処理
        this.SetEnable(m_EnableSmartBeat);

        // CPUが4core未満だとトレードから抜けられない状態で固まるので
        // パフォーマンスステータスにかかる負荷を鑑みて
        // ScreenShotをとらないことにする
        if (SystemInfo.processorCount < 4)
        {
            m_EnableScreenShot = false;
        }
        this.SetSendScreenShot(m_EnableScreenShot);

        // パフォーマンスステータスにかかる負荷を鑑みて、Systemログの
        // 取得はCPUコアが2個より多い環境のみで行うことにする
        if (SystemInfo.processorCount > 2)
        {
            this.SendSystemLog();
        }
    }

    private void Awake()
    {
        DontDestroyOnLoad(this);

        if (PRESET == null)
        {
            return;
        }

        // 初期化済みの場合
        if (m_IsRunning)
        {
            return;
        }

        var num = PRESET.APP_KEY_NUM;

        if (m_Keys == null || m_Keys.Length <= num)
        {
            return;
        }

        var key = m_Keys[num];

        if (string.IsNullOrEmpty(key))
        {
            return;
        }

        SmartBeat.SmartBeat.init(key, m_EnableSmartBeat);
        m_IsRunning = true;

        this.SetSmartBeat();
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        SmartBeat.SmartBeat.onPause(pauseStatus);
    }

    public void SetEnable(bool enable)
    {
        if (enable)
        {
            SmartBeat.SmartBeat.enable();
        }
        else
        {
            SmartBeat.SmartBeat.disable();
        }
        m_EnableSmartBeat = enable;
    }

    /// <summary>
    /// ErrorLogを送信する際に利用するユーザIDの設定
    /// ユーザIDの入った変数を引数で渡す
    /// </summary>
    /// <param name="userID">ユーザID</param>
    /// Warning: ユーザを捕捉可能なプロパティ（メールアドレスなど）を設定しないように注意する
    public void SetSendUserID(int userID)
    {
        try
        {
            this.SetSendUserID(userID.ToString());
        }
        catch
        {
            // NOP
        }
    }

    /// <summary>
    /// ErrorLogを送信する際に利用するユーザIDの設定
    /// ユーザIDを文字列で渡す
    /// </summary>
    /// <param name="userID">ユーザID</param>
    /// Warning: ユーザを捕捉可能なプロパティ（メールアドレスなど）を設定しないように注意する
    public void SetSendUserID(string userID)
    {
        SmartBeat.SmartBeat.setUserId(userID);
    }



    /// <summary>
    /// デバイスのシステムログを送信するように設定
    /// </summary>
    public void SendSystemLog()
    {
        SmartBeat.SmartBeat.enableLog();
    }

    /// <summary>
    /// SmartBeatでスクリーンショットを送信する機能を設定する
    /// </summary>
    /// <param name="enable">スクリーンショット機能利用設定</param>
    public void SetSendScreenShot(bool enable)
    {
        if (enable)
        {
            SmartBeat.SmartBeat.enableScreenshot();
        }
        else
        {
            SmartBeat.SmartBeat.disableScreenshot();
        }
        m_EnableScreenShot = enable;
    }

    /// <summary>
    /// 送信データに追加情報を設定する
    /// </summary>
    /// <param name="key">追加データのキー</param>
    /// <param name="value">追加データの値</param>
    /// Warning: ユーザを捕捉可能なプロパティ（メールアドレスなど）を設定しないように注意する
    public void AddExtraData(string key, string value)
    {
        SmartBeat.SmartBeat.addExtraData(key, value);
    }

    /// <summary>
    /// 追加のBreadCrumb情報を送信する
    /// </summary>
    /// <param name="breadCrumb">BreadCrumb情報</param>
    /// 末尾に改行を付けて区切る
    /// Warning: ユーザを捕捉可能なプロパティ（メールアドレスなど）を設定しないように注意する
    public void AddBreadCrumb(string breadCrumb)
    {
        SmartBeat.SmartBeat.leaveBreadcrumb(breadCrumb + "\n");
    }

    /// <summary>
    /// 出力から除外するログか
    /// </summary>
    /// <param name="log">除外するかどうかを判定する文字列</param>
    /// <returns>出力の除外対象か</returns>
    public static bool IsExclusionLog(string log)
    {
        string[] exclusionLogs = LOG_OUTPUT_EXCLUSION_LIST;

        var worker = WorkerMasterData.instance;
        if (null != worker)
        {
            var setting = worker.errorReportMaster;
            if (setting != null)
            {
                if (!setting.is_enable)
                {
                    return true;
                }

                exclusionLogs = setting.exclusing_logs;
            }
        }

        if (exclusionLogs == null)
        {
            return false;
        }

        foreach (var pattern in exclusionLogs)
        {
            if (Regex.IsMatch(log, pattern))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// ログ出力するべきだ、と判定するログレベルか
    /// </summary>
    /// <param name="type">ログレベル</param>
    /// <returns>出力対象のログレベルか</returns>
    public static bool IsLoggingErrorLevel(LogType type)
    {
        if (PRESET == null)
        {
            return true;
        }

        var logLevels = PRESET.LOG_LEVELS;

        if (logLevels == null)
        {
            return true;
        }

        if (logLevels.Length <= 0)
        {
            return true;
        }

        foreach (var level in logLevels)
        {
            if (type == level)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 手動でレポートを送る
    /// </summary>
    /// <param name="logString">ログ</param>
    public static void SendReport(string logString)
    {
        SendReport(logString, null);
    }



    /// <summary>
    /// 手動でレポートを送る
    /// </summary>
    /// <param name="logString">ログ</param>
    /// <param name="extention">送る拡張データ</param>
    /// Warning: ユーザを捕捉可能なプロパティ（メールアドレスなど）を設定しないように注意する
    public static void SendReport(string logString, Dictionary<string, string> extention)
    {
        if (extention != null)
        {
            foreach (var pair in extention)
            {
                SmartBeat.SmartBeat.addExtraData(pair.Key, pair.Value);
            }
        }
        SmartBeat.SmartBeat.HandleLog(logString, new string(' ', 10), LogType.Error);
    }

    #endregion
}
