/*
 * Drives game start-up loading on a MonoBehaviour. Load clears logic state, downloads asset
 * bundles, fetches or reuses master data, adjusts the clock and finishes setup, and it awaits each
 * step as a nested coroutine in that order. LoadAtSceneLoaded then pulls the user's units and
 * player status from the game server. Server calls report back through callbacks, so each
 * coroutine waits on local flags that its callback sets, and a failure hands over to RebootDialog,
 * which returns to the title scene. The instance registers itself with GameInfoBrisanix on Awake
 * and unregisters on OnDestroy, and battleMode decides whether server units are rebuilt as logic
 * objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using TALDAREN;
using TALDAREN.Logic;

using GameServer.Protocol;
using Worker;

using EnemyAI;

public class BrisanixGameLoad : GameDataLoaderBase
{
  /// <summary>
  /// Serialized so it can be set in the inspector; when true, GetUserUnitList builds the floors but
  /// skips rebuilding units.
  /// </summary>
  [SerializeField]
  bool m_battleMode;
  public bool battleMode{
    get{return m_battleMode;}
    set{m_battleMode = value;}
  }

  static System.Action<float> bml;

  System.Action<float> progressUpdate = (float obj) => {};
  void LoadProgressBaseCallback(float progress) {
  }
  void LoadProgressCallback(float progress) {
    if(GameSystemManager.instance != null) {
    }
  }
  /// <summary>
  /// The base callback stays first in the chain, and the new callback replaces anything added
  /// before rather than stacking on it.
  /// </summary>
  public void SetLoadProgressNotify(System.Action<float> newnotify) {
    progressUpdate = LoadProgressBaseCallback;
    progressUpdate += newnotify;
  }
  /// <summary>
  /// Restores the default chain of the two progress callbacks, which Awake sets up through this
  /// method.
  /// </summary>
  public void ResetLoadProgressNotify() {
    progressUpdate = LoadProgressBaseCallback;
    progressUpdate += LoadProgressCallback;
  }


  /// <summary>
  /// Registration lets other code reach this loader through GameInfoBrisanix; OnDestroy clears it
  /// only when GameInfoBrisanix still exists at teardown.
  /// </summary>
  void Awake()
  {
    isDone = false;
    ResetLoadProgressNotify();

    GameInfoBrisanix.instance.gameLoadInstance = this;
  }
  void OnDestroy() {
    if(GameInfoBrisanix.instance != null) {
      GameInfoBrisanix.instance.gameLoadInstance = null;
    }
  }

  /// <summary>
  /// Run at the start of each full load: clears logic data, rebuilds the logic grid at 95 by 95
  /// cells, empties the UI atlas cache and marks the loader not done.
  /// </summary>
  public void InitializeClear() {
    LogicUtil.ClearAll();
    LogicGrid.instance.InitGrid(95, 95);
    AutoSingletonMonoBehaviour<BrisanixUIAtlasLoader>.instance.Clear();
    isDone = false;
  }

  /// <summary>
  /// Any callback may be null. For each bundle, onDownload fires when its version is new and onLoad
  /// fires otherwise, each receiving the count and bundle name from the manager.
  /// </summary>
  public IEnumerator AssetBundleDownload( System.Action<int,string> onDownload, System.Action<int,string> onLoad, System.Action<float> onProgress )
  {
    bool abResult = false;
    bool abFinished = false;

    yield return StartCoroutine(AssetBundleManager.instance.DownloadAll(
      (count, bundleName)=>{
        if(AssetBundleManager.instance.IsNewVersion(bundleName)) {
          if(onDownload != null) {
            onDownload(count, bundleName);
          }
        } else {
          if(onLoad != null) {
            onLoad(count, bundleName);
          }
        }
      },
      dlProgress=>{
        if(onProgress != null) {
          onProgress(dlProgress);
        }
      },
      result=>{
        abResult = result;
        abFinished = true;
      }
    ));

    while( !abFinished ) yield return null;
    // On failure the reboot dialog is shown and the coroutine ends early, so isDone stays false
    // and the language, sound and bundle-loaded setup below is skipped.
    if( !abResult ) {
      yield return StartCoroutine( RebootDialog() );
      yield break;
    }
    
    // 翻訳データを再読み込み
    LocalizeManager.ReloadLanguage();

    // These steps run only after a successful download, so isDone becomes true only on this path.
    GameInfoBrisanix.instance.isAssetBundleLoaded = true;
    BrisanixSoundManager.instance.SetupAssetBundle();
    isDone = true;

    GameInfoBrisanix.instance.isAssetBundleLoaded = true;
  }

  public IEnumerator LoadMasterData()
  {
    yield return StartCoroutine( GetMasterData() );
  }

  public IEnumerator ClockAdjust()
  {
    yield return StartCoroutine( GameSystemManager.instance.ClockAdjust() );
  }

  public void FinalizeLoad()
  {
    if( GameInfoBrisanix.instance.isFirstLoad ) {
      // 初起動の場合、以前閲覧して表示されていた履歴をファイルより読み込む
      LogicDataBase.instance.FileLoadShopItemViewHistoryList();
    }

    // The JSON is loaded only until the logic pack has been created once; the pack-creation
    // coroutine is started but not awaited, so FinalizeLoad returns before it completes.
    if(EnemyAIJson.logicPackCreateCompleted == false) {
      EnemyAIJson.Load();
    }
    StartCoroutine(EnemyAIJson.CreateLogicPackFromJSONData());

    AssetBundleManager.instance.OverriteAssetBundleInfo();
  }

  /// <summary>
  /// Each step starts only after the previous coroutine has finished; the download step passes
  /// empty callbacks and no progress handler.
  /// </summary>
  public override IEnumerator Load() {
    InitializeClear();

    bool abDownload = true;
    if(abDownload) {
      yield return StartCoroutine( AssetBundleDownload( (int c, string name)=> {
        // 新規ダウンロード時
      }, (int c, string name)=> {
        // 既存ロード時
      }, null )
      );
    }
    yield return StartCoroutine( LoadMasterData() );
    yield return StartCoroutine( ClockAdjust() );
    FinalizeLoad();
  }

  /// <summary>
  /// Units are fetched before player status; if the unit request fails, the reboot dialog is shown
  /// and the status request still runs afterwards.
  /// </summary>
  public override IEnumerator LoadAtSceneLoaded(){
    // ゲームデータ //

    // ユーザーユニット一覧
    yield return StartCoroutine( GetUserUnitList() );
    // ユーザーステータス取得
    yield return StartCoroutine( GetPlayerStatus() );
  }

  /// <summary>
  /// Shows a localized communication error dialog; only a button that belongs to the dialog loads
  /// the title scene, and any other button name does nothing.
  /// </summary>
  IEnumerator RebootDialog(){
    string title = LocalizeManager.Get("CommunicationError_TITLE");
    string message = LocalizeManager.Get("CommunicationError_HAKONIWA");

    DialogManager.DialogBase dialog = new BrisanixRebootDialog(
      title, message, LocalizeManager.Get("Button_Txt_001"), false
    );
    yield return StartCoroutine(
      DialogManager.instance.Exec(dialog, false, (buttonName)=>{
        if(DialogManager.instance.IsButtonNameInDialog(buttonName)) {
          BrisanixSceneChangeManager.instance.LoadLevel(Scene.Title);
        }
      }
      ));
  }

  /// <summary>
  /// Appearance and job values go unchanged to UserLoginProcess. On failure the reboot dialog is
  /// started without being awaited; on success the tutorial-complete event is tracked only when
  /// AdjustOptions exists.
  /// </summary>
  public IEnumerator UserAuthentication(
    string name, 
    int gender, int face, int facecolor, int hair, int hairColor,
    BrisanixJobType jobType, 
    int gesture_id,
    UsersCreater.Floor[] floors
  ) {
    yield return StartCoroutine(
      UserLoginProcess.instance.Exec( (UserLoginProcess.ProcessResult err) => {
        if(err != UserLoginProcess.ProcessResult.Success) {
          StartCoroutine( RebootDialog() );
        } else {
          if (null != AdjustOptions.instance) {
            AdjustOptions.instance.TrackEvent (AdjustOptions.Event.TutorialComplete);
          }
        }
      },
      name,
      gender, 
      face, facecolor, hair, hairColor,
      jobType,
      gesture_id,
      floors
    ));
  }

  //*ローカルにマスターデータが存在するか   Yes -- ローカルよりfileをload         //
  //   　　                                            No -- マスターファイルを決められたURLからdownload//
  //- マスターデータのハッシュ取得                        ↑                     //
  // Yes - DBU使えば前回取得したデータと比較 No - マスターデータのダウンロード ----  //

  public IEnumerator GetMasterData()
  {
    // hash, url, key and vec are filled from the server's master version response; key and vec are
    // base64 strings passed unchanged to SetupMasterdata.
    string hash = string.Empty;
    string url = string.Empty;
    string key = string.Empty;
    string vec = string.Empty;
    bool finished = false;
    bool change = false;
    // This local isDone shadows the loader's member of the same name, so waiting on it leaves the
    // loader's completion flag untouched.
    bool isDone = false;
    bool failed = false;

    GameServer.Protocol.MasterVersion.Request req = new GameServer.Protocol.MasterVersion.Request();
    // The callback sets isDone on success and on failure; a failed request shows the reboot dialog
    // below.
    BrisanixServiceManager.service.gsConnection.MasterVersion(req, (res, err) => {
      if(err == AsyncRequestError.None) {
        hash = res.hash;
        isDone = true;
        url = res.url;
        key = res.key_base64;
        vec = res.iv_base64;
      } else {
        failed = true;
        isDone = true;
      }
    });
    while(isDone == false) {
      yield return null;
    }
    if(failed) {
      yield return StartCoroutine( RebootDialog() );
      yield break;
    }

    //マスターデータ有無
    string path = System.IO.Path.Combine(DataSaveUtil.AppExtPath, CommonDefine.MasterDataFileName);
    string localHash = ComputeHash(path);

    // The local file is reused only when it exists and its SHA-256 hex digest equals the server
    // hash; otherwise it is deleted and downloaded again from url.
    if(localHash == hash && System.IO.File.Exists(path)) {
      // ●ローカルのデータとサーバのハッシュが同じならローカルのデータ使用
      finished = true;
      change = false;
    } else {

      // ●サーバにマスターデータをdownload
      DataSaveUtil.DeletePathComplete(path);

      using (WWW www = new WWW(url)) {
        yield return www;

        bool error = false;

        // 接続時、404エラーを起こしたなら取得した空データを保存して処理を終了する
        if(!string.IsNullOrEmpty(www.error))
        {
          // When the request reports an error and returns no bytes, the empty body is saved. When
          // it reports an error but returns bytes, a connection error dialog leads back to the
          // title and nothing is saved.
          if(www.bytes==null || www.bytes.Length==0)
          {
            error = true;
          }else{
            string title = LocalizeManager.Get("ConnectionError_TITLE");
            string message = LocalizeManager.Get("ConnectionError_MESSAGE");
            DialogManager.DialogBase dialog = new BrisanixConfirmDialog(
              title, message, LocalizeManager.Get("Button_Txt_006"), false
            );
            yield return StartCoroutine(
              DialogManager.instance.Exec(dialog, false, (buttonName)=>{
                BrisanixSceneChangeManager.instance.LoadLevel(Scene.Title);
              }
            ));
          }
        }else{
          // With no error reported, the downloaded bytes go through the same flag to the saving
          // step below.
          error = true;
        }

        if(error)
        {
          byte[] body = www.bytes;
          DataSaveUtil.Save(path, body, true);
        }

        // change is true whenever the download branch was taken, which tells the master data
        // loader that the file was replaced.
        finished = true;
        change = true;
      }
    }

    // Both branches above have already set finished, so this loop does not wait.
    while(!finished) {
      yield return null;
    }
    // Battle parameters are set up only after all master-data managers have been initialized.
    SetupMasterdata(change, key, vec);

    // バトルパラメータの読み込み //
    BattleParams.instance.SetupParam();
  }

  /// <summary>
  /// Sends a unit list request and waits on flags set in its callback; on failure the callback
  /// returns before touching any unit data, and the reboot dialog is shown.
  /// </summary>
  public IEnumerator GetUserUnitList()
  {
    bool finished = false;
    bool failed = false;

    var response = new GameServer.Protocol.UserUnitsList.Request();
    BrisanixServiceManager.service.gsConnection.UserUnitsList(
      response,
      (res,err) => {
        if(err != AsyncRequestError.None) {
          failed = true;
          finished = true;
          return;
        }
        // The unit hash is cleared before the floors and units are rebuilt from the response.
        LogicDataBase.instance.ClearUnitObjectHash();

        TALDAREN.SingletonMonoBehaviour<FloorManager>.instance.InitializeFromServerData(res, battleMode);

        // In battle mode only the floors are built from the response; units are restored as logic
        // objects only outside battle mode.
        if(!battleMode) {
          BrisanixLogicUnitFactory.instance.RestoreUnit(res);
        }

        finished = true;
      }
    );

    while(!finished) {
      yield return null;
    }
    if(failed) {
      yield return StartCoroutine( RebootDialog() );
    }
  }

  /// <summary>
  /// Follows the same flag-waiting pattern as GetUserUnitList and copies the server's player status
  /// into the existing player data object.
  /// </summary>
  public IEnumerator GetPlayerStatus()
  {
    bool finished = false;
    bool failed = false;

    var response = new GameServer.Protocol.PlayersStatus.Request();
    BrisanixServiceManager.service.gsConnection.PlayersStatus(
      response,
      (res,err) => {
        if(err != AsyncRequestError.None) {
          failed = true;
          finished = true;
          return;
        }
        // The player data is cast directly, so it must be an BrisanixLogicPlayerData.
        BrisanixLogicPlayerData player = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
        player.SetPlayerData(res);

        finished = true;
      }
    );

    while(!finished) {
      yield return null;
    }
    if(failed) {
      yield return StartCoroutine( RebootDialog() );
    }
  }

  /// <summary>
  /// Returns the file's SHA-256 digest as lowercase hex, two characters per byte, so a 32-byte
  /// digest gives 64 characters; a missing file yields an empty string.
  /// </summary>
  string ComputeHash(string path) {
    string fileHashStr = string.Empty;
    if(System.IO.File.Exists(path)) {
      System.Security.Cryptography.SHA256 sha2 = System.Security.Cryptography.SHA256.Create();
      sha2.Initialize();
      using (System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Open)) {
        byte[] fileHash = sha2.ComputeHash(fs);
        sha2.Clear();

        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        foreach (byte b in fileHash) {
          sb.Append(b.ToString("x2"));
        }
        fileHashStr = sb.ToString();
      }
    }
    return fileHashStr;
  }


  /// <summary>
  /// change, key and vec come from GetMasterData; the master data worker is initialized first and
  /// the managers follow in this fixed order.
  /// </summary>
  public void SetupMasterdata(bool change, string key, string vec) {
    // マスターデータのロード
    WorkerMasterData.instance.Initialize(change, key, vec);

    // 【リソース】
    LogicResource.instance.Initialize();  // リソースアイコンのセットアップ

    // 【ショップシステム】
    BrisanixShopManager.instance.Initialize();  // ショップゲームアイテムマスター群構築

    // 【モンスター】
    BrisanixMonsterManager.instance.Initialize();  // モンスターの画像ロードと登録

    // 【所持スペル】
    BrisanixSpellManager.instance.Initialize();  // スペル画像ロードと登録

    // 【職業】
    BrisanixJobManager.instance.Initialize(); // 職業ロジック生成

    // 【職業スキル】
    BrisanixSkillManager.instance.Initialize(); // スキルロジック生成

    // 【床システム】
    FloorManager.instance.Initialize(); //　床情報のマスター群構築
  }
}
