/*
 * Prepares master data before the editor starts. Load resets the logic grid and atlas cache, then
 * asks the game server for the master data version. If the local file's hash matches and no forced
 * update is set, the existing file is reused; otherwise the file is deleted and downloaded again
 * from the returned URL. Either way, the worker master data is then set up with the server's key
 * and IV, and the change flag tells it whether the file was replaced.
 */
using System.Collections;
using System.Collections.Generic;
using TALDAREN;
using TALDAREN.Logic;
using TALDAREN.Network;
using System.IO;
using UnityEngine;

public class DevelopEditMapGameLoad : SingletonMonoBehaviour<DevelopEditMapGameLoad> {

    /// <summary>
    /// 初期化クリア(初回も起動チェック_Start.csから_Load.csへの遷移もゲーム起動時のみの実装になっている為)
    /// </summary>
    public void InitializeClear() {
        LogicGrid.instance.InitGrid(95,95);
        AutoSingletonMonoBehaviour<BrisanixUIAtlasLoader>.instance.Clear();
    }

    /// <summary>
    /// 初期データ読み込み
    /// </summary>
    public IEnumerator Load() {
        InitializeClear();
        yield return StartCoroutine(GetMasterData());
    }

    public IEnumerator GetMasterData() {
        string hash = string.Empty;
        string url = string.Empty;
        string key = string.Empty;
        string vec = string.Empty;

        //IOを同時に触らないようにフラグ立てて管理
        bool finished = false;
        bool change = false;

        bool isDone = false;
        bool failed = false;

        //バージョンhashのチェック
        var request = new GameServer.Protocol.MasterVersion.Request();
        // The callback sets isDone on success and on failure; a failed request shows the connection
        // error dialog below.
        BrisanixServiceManager.service.gsConnection.MasterVersion(request, (response, err) => {
            if (err == AsyncRequestError.None) {
                hash = response.hash;
                isDone = true;

                //通信して取得したURLをセット#
                url = response.url;
                key = response.key_base64;
                vec = response.iv_base64;
            } else {
                failed = true;
                isDone = true;
            }
        });

        // The callback runs asynchronously, so the coroutine polls every frame until it reports
        // either outcome.
        while (!isDone) {
            yield return null;
        }
        // On a failed version request the dialog is shown and the coroutine ends, so master data
        // is never set up.
        if (failed) {
            DialogManager.DialogBase dialog = new BrisanixConfirmDialog(LocalizeManager.Get("ConnectionError_TITLE"), LocalizeManager.Get("ConnectionError_MESSAGE"), LocalizeManager.Get("Button_Txt_006"), false);
            yield return StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false, (buttonName) => {
            }));
            yield break;
        }

        string path = Path.Combine(DataSaveUtil.AppExtPath, CommonDefine.MasterDataFileName);

        // Yields a lowercase hex SHA-256 of the local file, or an empty string if it is absent,
        // for comparison with the server's hash.
        var localHash = ComputeHash(path);

        // All three conditions are needed to reuse the file; forceUpdateMaster always causes a
        // download.
        if (localHash == hash && File.Exists(path) && TALDAREN.TALDARENConfig.instance.forceUpdateMaster == false) {
            //既存ファイルを使う
            finished = true;
            change = false;
        }
        else {
            //ファイルが無い場合ダウンロード
            //バージョンが違う場合DL

            //DL前に削除を行う
            DataSaveUtil.DeletePathComplete(path);

            //通信
            using(var www = new WWW(url)) {
                yield return www;

                //エラーチェック
                bool error = false;
                if (string.IsNullOrEmpty(www.error) == false) {
                    if (www.bytes == null || www.bytes.Length == 0) {
                        error = true;
                    } else {
                        string title   = LocalizeManager.Get("ConnectionError_TITLE");
                        string message = LocalizeManager.Get("ConnectionError_MESSAGE");

                        DialogManager.DialogBase dialog = new BrisanixConfirmDialog(title, message, LocalizeManager.Get("Button_Txt_006"), false);
                        yield return StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false, (buttonName) => {
                        }));
                    }
                } else {
                    error = true;
                }

                if (error) {
                    //ダウンロードしたデータを保存
                    byte[] body = www.bytes;
                    DataSaveUtil.SavePathComplete(path, body);
                }

                finished = true;
                change = true;
            }
        }

        while (finished == false) {
            yield return null;
        }

        // The key and IV stay empty only if the version request failed, and that path never
        // reaches this line.
        SetupMasterdata(change, key, vec);
    }

    string ComputeHash( string path ) {
        string hash = string.Empty;
        if (File.Exists(path) == true) {

            // The file is hashed as a stream, so it is not loaded into memory at once.
            var sha256 = System.Security.Cryptography.SHA256.Create();
            sha256.Initialize();
            using (var fs = new FileStream(path, FileMode.Open))
            {
                byte[] hashBytes = sha256.ComputeHash(fs);
                sha256.Clear();

                var sb = new System.Text.StringBuilder();
                foreach (byte b in hashBytes)
                {
                    sb.Append(b.ToString("x2"));
                }
                hash = sb.ToString();
            }
        }

        return hash;
    }

    public void SetupMasterdata(bool change, string key, string vec) {
        Worker.WorkerMasterData.instance.Initialize(change, key, vec);
    }
}
