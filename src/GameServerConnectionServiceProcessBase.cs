/*
 * Queues network requests as workers and lets Update run them one at a time in order. Each worker
 * carries a closure that resends its packet. When a response fails, HandleRequestError uses the
 * error code to pick one path: resend at once, resend after a delay, ask the user through a retry
 * dialog, report the error to the caller, or show a dialog that drops all queued work and returns
 * to the title scene. The aborting flag is set by Abort and cleared on each level load, and while
 * it is set later failures are dropped. A tampering hook installed in Start reports the user when
 * possible and quits the application.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameServer.Protocol;
using TALDAREN;
using TALDAREN.Network;
using UnityEngine;

/// <summary>
/// T is the concrete subclass type handed to the singleton base.
/// </summary>
public class GameServerConnectionServiceProcessBase<T> : TALDAREN.SingletonMonoBehaviour<T> where T : MonoBehaviour
{
    /// <summary>
    /// Automatic resends allowed for HTTP-level failures. With 2, such a request is resent twice,
    /// and the third failure goes to the retry dialog or the caller.
    /// </summary>
    public const int AutoRetry = 2;
    /// <summary>
    /// Resends allowed when the server answers Retry. Each waits up to one second, measured from
    /// recordCurrentTime, so at most ten delayed resends happen before the retry dialog.
    /// </summary>
    public const int ServerRequestRetry = 10;

    /// <summary>
    /// One queued request, holding two retry counters and isDone. The queue treats isDone as the
    /// signal to drop this worker and start the next one.
    /// </summary>
    public class Worker
    {
        public enum RetryType
        {
            Auto,
            ServerRequest,
            UserRequest,
        }

        public enum TargetType
        {
            GameServer,
            InGameStore,
        }

        public Worker()
        {
            isDone = false;
        }

        public bool isDone { set; get; }

        public TargetType target;
        public int autoRetryCount = 0;
        public int serverRequestRetryCount = 0;
        /// <summary>
        /// Sends or resends the request. OpenSendPacket sets it before queuing, and it must be
        /// non-null when Start or Retry run.
        /// </summary>
        public Action retrySendPacket;

        public void Start()
        {
            retrySendPacket();
        }

        /// <summary>
        /// Auto and ServerRequest each bump their own counter, which HandleRequestError compares to
        /// AutoRetry and ServerRequestRetry. UserRequest zeroes both, so a user-approved retry gets
        /// the full automatic budget again.
        /// </summary>
        public void Retry(RetryType type)
        {
            switch (type)
            {
                case RetryType.Auto:
                    ++autoRetryCount;
                    break;
                case RetryType.ServerRequest:
                    ++serverRequestRetryCount;
                    break;
                case RetryType.UserRequest:
                    autoRetryCount = 0;
                    serverRequestRetryCount = 0;
                    break;
            }

            retrySendPacket();
        }

        /// <summary>
        /// Marks the worker done so Update advances the queue on its next frame, and releases the
        /// send closure together with the request and callback it captured.
        /// </summary>
        public void Close()
        {
            isDone = true;
            retrySendPacket = null;
        }
    }

    // ワーカ
    private List<Worker> requestExecList = new List<Worker>();

    // 現在実行中のワーカ
    private Worker currentWorker = null;

    // 以降の通信を破棄するか
    private bool aborting = false;

    // 初期化
    private void Awake()
    {
        currentWorker = null;
    }

    // 開始
    private void Start()
    {
        // Routes tamper detection from the network connector to OnDetectedTampering, so the
        // connector singleton must exist by this object's Start.
        SingletonMonoBehaviour<NetworkConnector>.instance.OnDetectedTampering = OnDetectedTampering;
    }

    public bool test = false;

    // 更新
    private void Update()
    {
        // 通信タスクがあれば開始
        if (currentWorker != null)
        {
            // ワーカが完了したかチェック
            if (currentWorker.isDone == true)
            {
                // The finished worker is still at the head of the list, so it is removed before
                // the next head starts. After Abort has cleared the list, this Remove finds
                // nothing and the queue stays empty.
                requestExecList.Remove(currentWorker);
                currentWorker = null;

                // 次のワーカを登録
                if (requestExecList.Count > 0)
                {
                    currentWorker = requestExecList[0];
                    currentWorker.Start();
                }
            }
        }
        else  // currentWorker == nullの場合は、次のワーカを登録
        {
            if (requestExecList.Count > 0)
            {
                // This path starts the first request, and any request added after the queue had
                // drained.
                currentWorker = requestExecList[0];
                currentWorker.Start();
            }
        }
    }

    /// <summary>
    /// Drops every queued worker but leaves currentWorker alone; callers close it first so Update
    /// clears it. While aborting is set, HandleRequestError ignores every failure.
    /// </summary>
    private void Abort()
    {
        // 通信タスクを全破棄
        requestExecList.Clear();

        // 新規リクエストは送れないようにする
        aborting = true;
    }

    private void OnLevelWasLoaded(int level)
    {
        // Each scene load lifts the abort, so failures are handled again in the new scene, such as
        // the title scene that the abort paths load.
        aborting = false;
    }

    /// <summary>
    /// Only builds and queues a worker; the send happens once Update starts it. The closure
    /// captures req, url and callback, so every resend repeats the same request. The callback also
    /// receives whatever response value arrived with an error.
    /// </summary>
    public void OpenSendPacket<RequestType, ResponseType>(RequestType req, string url, AsyncCallback<ResponseType> callback, params RequestErrorHandlerOptions[] options)
    {
        var worker = new Worker();
        worker.target = Worker.TargetType.GameServer;
        worker.retrySendPacket = () =>
        {
            SingletonMonoBehaviour<NetworkConnector>.instance.JsonRequest(
                req, 
                url,
                (ResponseType response, ResponsePacket<Dictionary<string, object>> packet, AsyncRequestError err) =>
                {
                    if (err == AsyncRequestError.HttpProtocolOK)
                    {
                        // Success closes the worker so that Update starts the next queued request
                        // on its next frame.
                        worker.Close();

                        callback(response, err);
                    }
                    else
                    {
                        // HandleRequestError may resend through the same closure. The caller's
                        // callback runs only when the handler gives up, and it gets the error code
                        // the handler chooses to report.
                        HandleRequestError(err, packet, worker, (error) =>
                        {
                            callback(response, error);
                        }, new RequestErrorHandlerOption(options));
                    }
                });;
        };

        requestExecList.Add(worker);
    }

    public enum RequestErrorHandlerOptions
    {
        DontUseRetryDialog
    }

    public class RequestErrorHandlerOption
    {
        public bool useRetryDialog = true;

        /// <summary>
        /// Empty options leave useRetryDialog true; DontUseRetryDialog anywhere in the array turns
        /// it off.
        /// </summary>
        public RequestErrorHandlerOption(params RequestErrorHandlerOptions[] options)
        {
            if (options.Length <= 0)
            {
                return;

            }

            int index = 0;             
            
            index = Array.IndexOf(options, RequestErrorHandlerOptions.DontUseRetryDialog);             
            if (index != -1)             
            {                 
                useRetryDialog = false;             
            }    
        }
    }

    /// <summary>
    /// Branches are tested in order. Unauthorized wins over every other check, and an HTTP-level
    /// failure still under the auto budget is resent before any dialog. Branches ending in a title
    /// dialog close the worker and abort all queued work; the rest either resend, or close the
    /// worker and call back.
    /// </summary>
    public void HandleRequestError(AsyncRequestError err, ResponsePacket<Dictionary<string, object>> packet, Worker worker, Action<AsyncRequestError> callback, RequestErrorHandlerOption options)
    {
        // 中断フラグが下がるまで、全部捨てる。
        if (aborting)
        {
            // The worker is neither closed nor reported here, and the caller's callback never runs
            // for this failure.
            return;
        }

        if (err == AsyncRequestError.HttpProtocolUnauthorized)
        {
            StartCoroutine(ShowUnauthorizedDialog(err, (btn) =>
            {
                worker.Close();
                Abort();

                SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.LoadLevel(Scene.Title);
            }));
            return;
        }

        // HTTPプロトコルレベルの問題か判定
        bool result = isHttpRequestError(err);

        // 自動リトライ
        if (result && worker.autoRetryCount < AutoRetry)
        {
            // Example: the first HTTP failure has count 0 < 2 and resends, the second has 1 < 2
            // and resends, and the third has 2, which falls through to the retry dialog branch.
            worker.Retry(Worker.RetryType.Auto);
        }
        // ゲームサーバ処理呼び出しの再試行
        else if (err == AsyncRequestError.Retry && worker.serverRequestRetryCount < ServerRequestRetry)
        {
            // The one-second delay is reduced by the time since recordCurrentTime, so once a
            // second or more has passed the request is resent at once.
            startRecordDelayExec(1.0f, () =>
            {
                worker.Retry(Worker.RetryType.ServerRequest);
            });
        }
        // BANユーザはガチャ、ショップ含めどの画面にいても強制的にタイトルに戻す
        else if (err == AsyncRequestError.BanUser && SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.currentScene != Scene.SyncProcess)
        {
            // In the SyncProcess scene a ban gets no dialog here, and the error falls through to
            // the later branches.
            StartCoroutine(ShowBANDialog(err, (btn) =>
            {
                worker.Close();
                Abort();

                SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.LoadLevel(Scene.Title);
            }));
        }
        // メンテナンスの場合.
        else if(isMaintenance(err))
        {
            StartCoroutine(ShowMaintenanceDialog(err, (btn) =>
            {
                worker.Close();
                Abort();

                SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.LoadLevel(Scene.Title);
            }));
        }
        // ユーザーが存在しない場合は通信ができないので、タイトルに戻すようにする.
        else if(err == AsyncRequestError.InvalidId)
        {

            StartCoroutine(ShowUnauthorizedDialog(err, (btn) =>
                {
                    worker.Close();
                    Abort();
                    
                    SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.LoadLevel(Scene.Title);
                }));

        }
        // 別端末でのログインエラーの場合
        else if(err == AsyncRequestError.SessionInvalid)
        {
            StartCoroutine(ShowAnotherTerminalLoginDialog(err, (btn) =>
                {
                    worker.Close();
                    Abort();
                    
                    SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.LoadLevel(Scene.Title);
                }));
        }
        // versionが取得できないエラーが出た場合
        else if(err == AsyncRequestError.InvalidBinaryVersion)
        {
            uint unlockSecond = 0;
            // タイトル時.
            if(SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.currentScene == Scene.SyncProcess)
            {
                // The isTitle flag only picks the dialog text; both paths close the worker, abort
                // and load the title.
                StartCoroutine(ShowContinuePlayDialog(err, (btn) =>
                    {
                        worker.Close();
                        Abort();

                        SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.LoadLevel(Scene.Title);
                    }, true,unlockSecond));

            }
            // タイトル以外.
            else
            {
                StartCoroutine(ShowContinuePlayDialog(err, (btn) =>
                    {
                        worker.Close();
                        Abort();
                        
                        SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.LoadLevel(Scene.Title);
                    }, false,unlockSecond));
            }
        }
        // 専用エラー.
        else if(err == AsyncRequestError.LowCompatibleVersion)
        {

            // The packet's message must hold a type entry that converts to uint; it is passed to
            // the restriction dialog.
            uint type = Convert.ToUInt32(packet.message["type"]);

            // ダイアログ表示.
            StartCoroutine(RestrictionDialog(err, type,
                (btn) =>
                {
                    // This path neither aborts nor changes scene. The request is closed and the
                    // caller gets the LowCompatibleVersion error.
                    CloseBaseProcess(err, worker, callback);
                }));

        }
        // その他エラー.
        else if (err == AsyncRequestError.Unknown || err == AsyncRequestError.InternalError)
        {
            
            StartCoroutine(ShowUnknownErrorDialog(err, (btn) =>
                {
                    worker.Close();
                    Abort();
                    
                    SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.LoadLevel(Scene.Title);
                }));
        }
        // HTTP再試行できないので、リトライダイアログを表示する
        else if (result || err == AsyncRequestError.Retry)
        {
            // Reached once the automatic or server-request retry budget is spent, or for an HTTP
            // failure that skipped the earlier branches.
            if (options.useRetryDialog)
            {
                StartCoroutine(ShowRetryDialog(err, (btn) =>
                {
                    // Only the button named OKButton resends, with both counters reset; any other
                    // button closes the request and reports a timeout.
                    if (btn == "OKButton")
                    {
                        worker.Retry(Worker.RetryType.UserRequest);

                    }
                    else
                    {
                        // A timeout code replaces the original err, so callers see the same error
                        // whether HTTP retries or server Retry attempts ran out.
                        CloseBaseProcess(AsyncRequestError.HttpWebRequestServiceRequestTimeout, worker, callback);
                    }
                }));
            }
            else
            {
                // With DontUseRetryDialog, exhausted retries report the timeout right away with no
                // user prompt.
                CloseBaseProcess(AsyncRequestError.HttpWebRequestServiceRequestTimeout, worker, callback);
            }
        }
        // その他のエラー
        else
        {
            // Any remaining error code closes the worker and passes err through unchanged.
            CloseBaseProcess(err, worker, callback);
        }
    }

    /// <summary>
    /// Shared exit that frees the queue before informing the caller; with a null callback it only
    /// closes the worker.
    /// </summary>
    private void CloseBaseProcess(AsyncRequestError err, Worker worker, Action<AsyncRequestError> callback)
    {
        worker.Close();
        if (callback != null)
        {
            callback(err);
        }
    }

    public static bool isMaintenance(AsyncRequestError err)
    {
        return err == AsyncRequestError.Maintenance;
     }

    private bool isHttpRequestError(AsyncRequestError err)
    {
        // Relies on enum order: any value from HttpError to HttpPlatformFail inclusive counts,
        // with HttpProtocolOK excluded in case it falls inside that range.
        if (err >= AsyncRequestError.HttpError && err <= AsyncRequestError.HttpPlatformFail)
        {
            if (err != AsyncRequestError.HttpProtocolOK)
            {
                return true;
            }
        }

        return false;
    }

    protected void startDelayExec(float sec, Action action)
    {
        StartCoroutine(waitSeconds(sec, action));
    }

    /// <summary>
    /// WaitForSeconds counts scaled game time, and the action runs on the frame after the wait
    /// ends.
    /// </summary>
    private IEnumerator waitSeconds(float sec, Action action)
    {
        yield return new WaitForSeconds(sec);
        action();
    }

    /// <summary>
    /// Tick stamp set by recordCurrentTime, from which startRecordDelayExec measures its delay. If
    /// it was never set it stays 0, the elapsed time is huge, and the action runs at once.
    /// </summary>
    private long ticksRecord;

    protected void recordCurrentTime()
    {
        ticksRecord = DateTime.Now.Ticks;
    }

    protected void startRecordDelayExec(float sec, Action action)
    {
        // Example: with sec 1.0 and the stamp taken 0.3 s ago, the wait is 0.7 s; with the stamp
        // taken 1.5 s ago, delay is -0.5 and the action runs synchronously inside this call.
        TimeSpan diff = new TimeSpan(DateTime.Now.Ticks - ticksRecord);
        float delay = sec - (float)diff.TotalSeconds;
        if (delay <= 0f)
        {
            action();
        }
        else
        {
            startDelayExec(delay, action);
        }
    }

    #region タンパリング関連
    /// <summary>
    /// Only a registered, logged-in user is reported. The current worker is closed and the queue
    /// aborted before the report is sent, and the app quits when any response arrives, success or
    /// failure.
    /// </summary>
    private void OnDetectedTampering()
    {
        if (UserSetting.isUserRegister() && UserSetting.isLogin() )
        {
            if (currentWorker != null)
            {
                currentWorker.Close();
            }
            Abort();

            var req = new TamperingUsersReport.Request();

            SingletonMonoBehaviour<NetworkConnector>.instance.JsonRequest
            (
                req,
                "/tampering_users/report",
                (TamperingUsersReport.Response response, ResponsePacket<Dictionary<string, object>> packet, AsyncRequestError err) =>
                {
                    Utility.ApplicationQuit();
                }
            );
        }
        else
        {
            // 取得出来ていない場合は、そのまま終了させる。
            Utility.ApplicationQuit();
        }
    }
    #endregion

    #region エラー処理

    /// <summary>
    /// Empty request and response types for the report call, so no fields are sent or read.
    /// </summary>
    private class TamperingUsersReport
    {
        public class Request
        {
        }
        public class Response
        {
        }
    }

    // 再試行. ワーカ、再試行オーバーのときに使用します
    private IEnumerator ShowRetryDialog(AsyncRequestError err, Action<string> callback)
    {
        var title = LocalizeManager.Get("ConnectionError_TITLE");
        var message = LocalizeManager.Get("ConnectionError_MESSAGE");
        // HandleRequestError treats only the button name OKButton from this dialog as a request to
        // retry.
        DialogManager.DialogBase dialog = new BrisanixRetryDialog(title, message, LocalizeManager.Get("Button_Txt_006"), false);
        // Waiting on DialogManager.Exec keeps this coroutine running until the dialog returns a
        // button name, which is forwarded unchanged.
        yield return StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false, (buttonName) =>
        {
            callback(buttonName);
        }));
    }

    // 権限なし。表示しているページを破棄しタイトルへ遷移
    private IEnumerator ShowUnauthorizedDialog(AsyncRequestError err, Action<string> callback)
    {
        var title = LocalizeManager.Get("ConnectionError_TITLE");
        var message = LocalizeManager.Get("CommunicationError_HAKONIWA");
        // Shared by the Unauthorized and InvalidId branches, and both ignore the button name.
        DialogManager.DialogBase dialog = new BrisanixRebootDialog(title, message, LocalizeManager.Get("Button_Txt_001"), false);
        yield return StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false, (buttonName) =>
        {
            callback(buttonName);
        }));
    }

    // メンテナンス。表示しているページを破棄しタイトルへ遷移
    private IEnumerator ShowMaintenanceDialog(AsyncRequestError err, Action<string> callback)
    {
        var title = LocalizeManager.Get("Open_003_001");
        var message = LocalizeManager.Get("Open_003_002");
        DialogManager.DialogBase dialog = new BrisanixRebootDialog(title, message, LocalizeManager.Get("Button_Txt_006"), false);
        yield return StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false, (buttonName) =>
        {
            callback(buttonName);
        }));
    }

    // ゲームの続きから遊べないエラー.
    private IEnumerator ShowContinuePlayDialog(AsyncRequestError err, Action<string> callback,bool isTitle,uint unlockSecond)
    {

        string title = string.Empty;
        string message = string.Empty;

        // タイトル時.
        if(isTitle)
        {
            title = LocalizeManager.Get("StartError_TITLE");
            message = LocalizeManager.Get("StartError_BODY");

        }
        // タイトル以外.
        else
        {
            title = LocalizeManager.Get("Unknown_Error_TITLE");
            message = LocalizeManager.Get("Unknown_Error_MESSAGE");

        }
        // Both contexts use the same reboot dialog; only the title and message text differ.
        DialogManager.DialogBase dialog = new BrisanixRebootDialog(title, message, LocalizeManager.Get("Button_Txt_006"), false);
        yield return StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false, (buttonName) =>
        {
            callback(buttonName);
        }));
    }

    // BANユーザ。表示しているページを破棄しタイトルへ遷移
    private IEnumerator ShowBANDialog(AsyncRequestError err, Action<string> callback)
    {
        var title = LocalizeManager.Get("Account_Block_001");
        var message = LocalizeManager.Get("Account_Block_002");
        DialogManager.DialogBase dialog = new BrisanixRebootDialog(title, message, LocalizeManager.Get("Button_Txt_006"), false);
        yield return StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false, (buttonName) =>
            {
                callback(buttonName);
            }));
    }

    /// <summary>
    /// 別端末でのログインが発生した場合.
    /// </summary>
    /// <returns>The old login terminal dialog.</returns>
    /// <param name="err">Error.</param>
    /// <param name="callback">Callback.</param>
    private IEnumerator ShowAnotherTerminalLoginDialog(AsyncRequestError err, Action<string> callback)
    {
        var title = LocalizeManager.Get("Another_Terminal_Login_Error_001");
        var message = LocalizeManager.Get("Another_Terminal_Login_Error_002");
        DialogManager.DialogBase dialog = new BrisanixRebootDialog(title, message, LocalizeManager.Get("Button_Txt_001"), false);
        yield return StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false, (buttonName) =>
            {
                callback(buttonName);
            }));

    }

    // アプリケーションの制限に関わるエラー.
    // 端末を再起動させない.
    private IEnumerator RestrictionDialog(AsyncRequestError err, uint type, Action<string> callback)
    {
        // Built from the server's type value instead of from localized title and message strings.
        var dialog = new BrisanixBlackUserWarningDialog(type);
        yield return StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false, (buttonName) =>
        {
            callback(buttonName);
        }));
    }

    // その他のエラー。表示しているページを破棄しタイトルへ遷移
    private IEnumerator ShowUnknownErrorDialog(AsyncRequestError err, Action<string> callback)
    {
        var title = LocalizeManager.Get("Unknown_Error_TITLE");
        var message = LocalizeManager.Get("Unknown_Error_MESSAGE");
        DialogManager.DialogBase dialog = new BrisanixRebootDialog(title, message, LocalizeManager.Get("Button_Txt_006"), false);
        yield return StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false, (buttonName) =>
        {
            callback(buttonName);
        }));
    }
    #endregion

}
