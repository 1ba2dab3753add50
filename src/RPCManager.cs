using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System.Reflection;
using System.Linq;
using System.Text;
using ExitGames.Client.Photon;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using System;
using TALDAREN;
using GameServer.Protocol;
using UnityEngine.SceneManagement;

/// <summary>
/// 最終的な通信部
/// </summary>
[RequireComponent(typeof(PhotonView))]
public class RPCManager : Photon.MonoBehaviour {
  private float silentTime;
  public bool enableKeepAlive = true;
  public bool enableOutgoingRPC = true;

  public bool forceAssstBundleLoad;
  public bool fastCallMode;

  /// <summary>
  /// ユーザ間で通信が行われるまでの時間
  /// </summary>
  private float forceCommunicationTime = 10.0f;

  public LogMode logMode;

  public string unitFolderTag;

  /// <summary>
  /// 資産管理クラス
  /// </summary>
  private AssetsManager assetsMgr;

  /// <summary>
  /// モンスターストック管理
  /// </summary>
  private MonsterPrefabCtrl monsterContainer;

  /// <summary>
  /// プレイヤー毎のオブジェクト一覧
  /// </summary>
  protected Dictionary<PhotonPlayer, List<PhotonView>> playerObjectList = new Dictionary<PhotonPlayer, List<PhotonView>>();

  /// <summary>
  /// 全体送信タイミング
  /// </summary>
  private float nextSendTiming;

  /// <summary>
  /// 送信バッファ
  /// </summary>
  private List<object> otherStock = new List<object>();

  /// <summary>
  /// 全体送信間隔
  /// </summary>
  private float _margedRPCsSendRate = 1.0f / 15;

  /// <summary>
  /// マージしたRPC送信レート
  /// </summary>
  private float margedRPCsSendRate {
    get {
      return _margedRPCsSendRate;
    }
    set {
      _margedRPCsSendRate = 1.0f / value;
    }
  }

  /// <summary>
  /// CRC32計算テーブル
  /// </summary>
  private uint[] factorTable = new uint[256];

  /// <summary>
  /// RPCデータをだまし化するよーバッファ
  /// </summary>
  private int[] dataBuffer;

  // ----------------------------------------------------
  //
  // インスタンシエート
  //
  // ----------------------------------------------------

  /// <summary>
  /// インスタンス生成用の情報をまとめたクラス
  /// </summary>
  public class InstantiateDesc {
    public PhotonTargets target;
    public string prefabName;
    public string objectName;
    public Vector3 position;
    public Quaternion rotation;
    public bool isUnit;
  }

  /// <summary>
  /// 通信ログの形式
  /// </summary>
  public class LogFormat {
    public string room;
    public int sourceID;
    public int senderID;
    public string target;
    public string method;
    public float gametime;
    public List<object> parametrs;
  }

  /// <summary>
  /// ログ出力の対象
  /// </summary>
  [Serializable]
  public enum LogMode : int {
    None = 0,
    AllUsers = 1,
    MasterClientOnly = 2,
  }


  /// <summary>
  /// オブジェクト生成
  /// </summary>
  /// <param name="prefabName"></param>
  /// <param name="position"></param>
  /// <param name="rotation"></param>
  /// <param name="optdata"></param>
  /// <returns></returns>
  public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, params object[] optdata) {
    InstantiateDesc desc = new InstantiateDesc();
    desc.target = PhotonTargets.OthersBuffered;
    desc.prefabName = prefabName;
    desc.objectName = string.Empty;
    desc.isUnit = false;
    desc.position = position;
    desc.rotation = rotation;
    return instance.Instantiate(desc, optdata);
  }

  /// <summary>
  /// オブジェクトを非同期で生成
  /// </summary>
  /// <param name="callback"></param>
  /// <param name="prefabName"></param>
  /// <param name="position"></param>
  /// <param name="rotation"></param>
  /// <param name="optdata"></param>
  public static void InstantiateAsync(Action<GameObject> callback, string prefabName, Vector3 position, Quaternion rotation, params object[] optdata) {
    InstantiateDesc desc = new InstantiateDesc();
    desc.target = PhotonTargets.OthersBuffered;
    desc.prefabName = prefabName;
    desc.objectName = string.Empty;
    desc.isUnit = false;
    desc.position = position;
    desc.rotation = rotation;
    instance.InstantiateAsync(callback, desc, optdata);
  }

  /// <summary>
  /// オブジェクト生成デバッグ用　遅いのは見ないものとする
  /// </summary>
  /// <param name="prefabName"></param>
  /// <param name="position"></param>
  /// <param name="rotation"></param>
  /// <param name="optdata"></param>
  /// <returns></returns>
  public static GameObject InstantiateNonBuffered(string prefabName, Vector3 position, Quaternion rotation, params object[] optdata) {
    InstantiateDesc desc = new InstantiateDesc();
    desc.target = PhotonTargets.Others;
    desc.prefabName = prefabName;
    desc.objectName = string.Empty;
    desc.isUnit = false;
    desc.position = position;
    desc.rotation = rotation;
    return instance.Instantiate(desc, optdata);
  }

  public static GameObject InstantiateUnit(string prefabName, string objectName, Vector3 position, Quaternion rotation, params object[] optdata) {
    InstantiateDesc desc = new InstantiateDesc();
    desc.target = PhotonTargets.OthersBuffered;
    desc.prefabName = prefabName;
    if (objectName == null) {
      desc.objectName = string.Empty;
    }
    else {
      desc.objectName = objectName;
    }
    desc.isUnit = true;
    desc.position = position;
    desc.rotation = rotation;
    return instance.Instantiate(desc, optdata);
  }

  public static void InstantiateUnitAsync(Action<GameObject> callback, string prefabName, string objectName, Vector3 position, Quaternion rotation, params object[] optdata) {
    InstantiateDesc desc = new InstantiateDesc();
    desc.target = PhotonTargets.OthersBuffered;
    desc.prefabName = prefabName;
    if (objectName == null) {
      desc.objectName = string.Empty;
    }
    else {
      desc.objectName = objectName;
    }
    desc.isUnit = true;
    desc.position = position;
    desc.rotation = rotation;
    instance.InstantiateAsync(callback, desc, optdata);
  }

  /// <summary>
  /// オブジェクト生成
  /// </summary>
  /// <param name="desc"></param>
  /// <param name="optdata"></param>
  /// <returns></returns>
  public GameObject Instantiate(InstantiateDesc desc, params object[] optdata) {
    if (string.IsNullOrEmpty(desc.prefabName)) {
      throw new System.ArgumentNullException("prefabName");
    } 
    int viewID = PhotonNetwork.AllocateViewID();
    GameObject obj = InstantiateInternal(desc, viewID, optdata);
    if (obj != null) {
      RPC(photonView, "InstantiateClient", desc.target, desc.prefabName, desc.objectName, desc.isUnit, desc.position, desc.rotation, viewID, optdata);
    }
    return obj;
  }

  /// <summary>
  /// オブジェクトを非同期で生成
  /// </summary>
  /// <param name="callback"></param>
  /// <param name="desc"></param>
  /// <param name="optdata"></param>
  public void InstantiateAsync(Action<GameObject> callback, InstantiateDesc desc, params object[] optdata) {
    if(string.IsNullOrEmpty(desc.prefabName)) {
      throw new System.ArgumentNullException("prefabName");
    }
    int viewID = PhotonNetwork.AllocateViewID();
    StartCoroutine(InstantiateInternalAsync(callback, desc, viewID, optdata));
    RPC(photonView, "InstantiateClient", desc.target, desc.prefabName, desc.objectName, desc.isUnit, desc.position, desc.rotation, viewID, optdata);
  }

  /// <summary>
  /// 共有用RPCメソッド オブジェクト生成
  /// </summary>
  /// <param name="prefabName"></param>
  /// <param name="objectName"></param>
  /// <param name="position"></param>
  /// <param name="rotation"></param>
  /// <param name="viewID"></param>
  /// <param name="optdata"></param>
  [PunRPC]
  protected virtual void InstantiateClient(string prefabName, string objectName, bool isUnit, Vector3 position, Quaternion rotation, int viewID, object[] optdata) {
    InstantiateDesc desc = new InstantiateDesc();
    desc.prefabName = prefabName;
    desc.objectName = objectName;
    desc.isUnit = isUnit;
    desc.position = position;
    desc.rotation = rotation;
    InstantiateInternal(desc, viewID, optdata);
  }

  /// <summary>
  /// X回転角度付き
  /// </summary>
  /// <param name="prefabName"></param>
  /// <param name="objectName"></param>
  /// <param name="isUnit"></param>
  /// <param name="position"></param>
  /// <param name="rotation"></param>
  /// <param name="viewID"></param>
  /// <param name="optdata"></param>
  [PunRPC]
  protected virtual void InstantiateClientDegree(string prefabName, string objectName, bool isUnit, Vector3 position, float rotation, int viewID, object[] optdata) {
    InstantiateDesc desc = new InstantiateDesc();
    desc.prefabName = prefabName;
    desc.objectName = objectName;
    desc.isUnit = isUnit;
    desc.position = position;
    desc.rotation = Quaternion.AngleAxis(rotation, Vector3.up);
    InstantiateInternal(desc, viewID, optdata);
  }

  /// <summary>
  /// 共有用RPCメソッド オブジェクト生成
  /// </summary>
  /// <param name="desc"></param>
  /// <param name="viewID"></param>
  /// <param name="optdata"></param>
  protected virtual GameObject InstantiateInternal(InstantiateDesc desc, int viewID, object[] optdata) {
    // リソースフォルダからモンスターを探す
    GameObject obj = null;

    //キャッシュ済で抜けられたら抜ける
    obj = SearchCache(desc.prefabName, desc, viewID, optdata);
    if (obj != null) {
      return obj;
    }

    {
      // キャッシュを確認
      PhotonView pv = PhotonView.Find(viewID);
      if (pv == null) {
        if (!this.forceAssstBundleLoad) {
          obj = AssetsManager.instance.LoadResourceFromCache<GameObject>("Prefabs/" + desc.prefabName);
        }

        if (obj == null) {
          obj = AssetsManager.instance.LoadResourceFromCache<GameObject>(desc.prefabName);
        }
        if (obj == null) {
          return null;
        }

        obj = InstantiateFirstSetting(obj, desc, viewID, optdata);
      }
      else {
      }
    }
    return obj;
  }

  /// <summary>
  /// 非同期版:共有用RPCメソッド オブジェクト生成
  /// </summary>
  /// <param name="callback"></param>
  /// <param name="desc"></param>
  /// <param name="viewID"></param>
  /// <param name="optdata"></param>
  /// <returns></returns>
  protected IEnumerator InstantiateInternalAsync(Action<GameObject> callback, InstantiateDesc desc, int viewID, object[] optdata) {
    // リソースフォルダからモンスターを探す
    GameObject obj = null;
    if (callback == null) {
      callback = delegate (GameObject created) { };
    }

    PhotonView pv = PhotonView.Find(viewID);
    if (pv != null) {
      callback(pv.gameObject);
      yield break;
    }

    //キャッシュ済で抜けられたら抜ける
    obj = SearchCache(desc.prefabName, desc, viewID, optdata);
    if (obj != null) {
      callback(obj);
      yield break;
    }

    if (!this.forceAssstBundleLoad) {
      yield return StartCoroutine(AssetsManager.instance.LoadResourceFromCacheAsync<GameObject>("Prefabs/" + desc.prefabName, delegate (GameObject resp) {
        obj = resp;
      }));
    }
    if (obj == null) {
      yield return StartCoroutine(AssetsManager.instance.LoadResourceFromCacheAsync<GameObject>(desc.prefabName, delegate (GameObject resp) {
        obj = resp;
      }));
    }
    if (obj == null) {
      callback(null);
      yield break;
    }

    callback(InstantiateFirstSetting(obj, desc, viewID, optdata));
  }

  /// <summary>
  /// 該当オブジェクトの検索
  /// </summary>
  /// <param name="path"></param>
  /// <param name="desc"></param>
  /// <param name="viewID"></param>
  /// <param name="optdata"></param>
  /// <returns></returns>
  private GameObject SearchCache(string path, InstantiateDesc desc, int viewID, object[] optdata) {
    // ストックされているかなー
    if (monsterContainer == null) {
      return null;
    }
    if (!monsterContainer.IsStock(path)) {
      return null;
    }

    GameObject monsterObj = monsterContainer.Pull(path);
    if (monsterObj == null) {
      return null;
    }

    // Prefabsではないよﾟ
    Transform trans = monsterObj.transform;
    trans.position = desc.position;
    trans.rotation = desc.rotation;

    monsterObj = InstantiateFirstSettingNext(monsterObj, desc, viewID, optdata);
    return monsterObj;
  }

  /// <summary>
  /// 最初の設定
  /// </summary>
  /// <param name="res"></param>
  /// <param name="desc"></param>
  /// <param name="viewID"></param>
  /// <param name="optdata"></param>
  /// <returns></returns>
  protected GameObject InstantiateFirstSetting(GameObject res, InstantiateDesc desc, int viewID, object[] optdata) {
    GameObject obj = Instantiate(res, desc.position, desc.rotation) as GameObject;
    obj = InstantiateFirstSettingNext(obj, desc, viewID, optdata);
    return obj;
  }

  private GameObject InstantiateFirstSettingNext(GameObject obj, InstantiateDesc desc, int viewId, object[] optdata) {
    PhotonView[] pvList = obj.GetComponentsInChildren<PhotonView>();
    if (pvList == null || pvList.Length == 0) {
      pvList = obj.GetComponents<PhotonView>();
      if (pvList == null || pvList.Length == 0) {
        pvList = null;
      }
    }

    if (pvList != null) {
      pvList[0].viewID = viewId;
      pvList[0].instantiationData = optdata;

      if (!GameInfoBrisanix.instance.IsReplay()) {
        //オブジェクト一覧の更新
        PhotonPlayer p = pvList[0].owner;
        // 無い場合は追加
        if (!playerObjectList.ContainsKey(p)) {
          playerObjectList.Add(p, new List<PhotonView>());
        }
        // 格納
        playerObjectList[p].Add(pvList[0]);
      }

    }
    else {
    }

    // 名前を変える
    if (!string.IsNullOrEmpty(desc.objectName)) {
      obj.name = desc.objectName;
    }

    // ユニットは特別処理
    if (desc.isUnit) {
      GameObject go = GameObject.FindWithTag(this.unitFolderTag);
      obj.transform.parent = go.transform;
    }

    obj.SendMessage("SetupInstantiationdata", SendMessageOptions.DontRequireReceiver);

    return obj;
  }

  /// <summary>
  /// シーン遷移時の削除時処理
  /// </summary>
  private void OnDestroy() {
  }

  // ----------------------------------------------------
  //
  // 削除
  //
  // ----------------------------------------------------

  /// <summary>
  /// オブジェクト削除
  /// </summary>
  /// <param name="obj"></param>
  public static void Destroy(GameObject obj) {
    PhotonView pv = obj.GetComponent<PhotonView>();
    if (pv.isMine) {
      RPC(instance.photonView, "DestroyClient", PhotonTargets.AllBuffered, pv.viewID);
    }
  }

  /// <summary>
  /// オブジェクト削除 デバッグ用；遅いのは気にしない
  /// </summary>
  /// <param name="obj"></param>
  public static void DestroyNonBuffered(GameObject obj) {
    PhotonView pv = obj.GetComponent<PhotonView>();
    if (pv.isMine) {
      RPC(instance.photonView, "DestroyClient", PhotonTargets.All, pv.viewID);
    }
  }

  /// <summary>
  /// オブジェクト削除
  /// </summary>
  /// <param name="viewID"></param>
  public static void Destroy(int viewID) {
    PhotonView pv = PhotonView.Find(viewID);
    if (pv.isMine) {
      RPC(instance.photonView, "DestroyClient", PhotonTargets.AllBuffered, viewID);
    }
  }

  /// <summary>
  /// オブジェクト削除キューのみ削除
  /// </summary>
  /// <param name="viewID"></param>
  public static void DestroyNonBuffered(int viewID) {
    PhotonView pv = PhotonView.Find(viewID);
    if (pv.isMine) {
      RPC(instance.photonView, "DestroyClient", PhotonTargets.All, viewID);
    }
  }

  /// <summary>
  /// ローカルのみで破棄させる
  /// </summary>
  /// <param name="viewID"></param>
  public void DestroyLocal(int viewID) {
    DestroyClient(viewID);
  }

  /// <summary>
  /// 共有用RPCメソッド オブジェクト削除
  /// </summary>
  /// <param name="viewID"></param>
  [PunRPC]
  protected virtual void DestroyClient(int viewID) {
    PhotonView view = PhotonView.Find(viewID);
    if (view != null) {
      if (!GameInfoBrisanix.instance.IsReplay()) {
        //オブジェクト一覧の更新
        if (view.owner != null && playerObjectList.ContainsKey(view.owner)) {
          playerObjectList[view.owner].Remove(view);
        }
      }

      //見えなくしてPhotonを使わないものを使って
      PlayerCtrl player = view.gameObject.GetComponent<PlayerCtrl>();
      if (player != null) {
        player.Disabled();
        view.gameObject.SetActive(false);
      }
      else {
        GameObject.Destroy(view.gameObject);
      }
    }
  }

  // ----------------------------------------------------
  //
  // RPC
  //
  // ----------------------------------------------------

  /// <summary>
  /// 特定のプレイヤーにRPCを送りたい時だけ
  /// 凄い時間がかかる
  /// </summary>
  /// <param name="host"></param>
  /// <param name="methodName"></param>
  /// <param name="player"></param>
  /// <param name="parameters"></param>
  public static void RPC(PhotonView host, string methodName, PhotonPlayer player, params object[] parameters) {
    instance.RPCInternal(host, methodName, player, parameters);
  }

  /// <summary>
  /// 特定のプレイヤーにRPCを送りたい時だけ
  /// 凄い時間がかかる
  /// </summary>
  /// <param name="host"></param>
  /// <param name="methodName"></param>
  /// <param name="player"></param>
  /// <param name="parameters"></param>
  private void RPCInternal(PhotonView host, string methodName, PhotonPlayer player, params object[] parameters) {
    if (!enableOutgoingRPC) {
      if (methodName != "KeepAliveRPC") {
        return;
      }
    }

    silentTime = 0;
    for (int i = 0; i < parameters.Length; i++) {
      parameters[i] = parameters[i].ConvertBeforRPC();
    }
    this.photonView.RPC("OnRPC", player, host.viewID, PhotonNetwork.player.ID, methodName, player.ID.ToString(), parameters);
  }

  /// <summary>
  /// RPCを送る
  /// </summary>
  /// <param name="host"></param>
  /// <param name="methodName"></param>
  /// <param name="targets"></param>
  /// <param name="parameters"></param>
  public static void RPC(PhotonView host, string methodName, PhotonTargets targets, params object[] parameters) {
    if (GameInfoBrisanix.instance.IsReplay()) {
      return;
    }
    instance.RPCInternal(host, methodName, targets, true, parameters);
  }

  /// <summary>
  /// Unreliable型RPCを送る
  /// </summary>
  /// <param name="host"></param>
  /// <param name="methodName"></param>
  /// <param name="targets"></param>
  /// <param name="parameters"></param>
  public static void RPCUnreliable(PhotonView host, string methodName, PhotonTargets targets, params object[] parameters) {
    if (GameInfoBrisanix.instance.IsReplay()) {
      return;
    }
    instance.RPCInternal(host, methodName, targets, false, parameters);
  }

  /// <summary>
  /// RPCを送る
  /// </summary>
  /// <param name="host">ベースとなるPhotonView</param>
  /// <param name="methodName">エンドポイントのメソッド名</param>
  /// <param name="targets">送信のターゲットグループ</param>
  /// <param name="parameters">メソッドへ対して送るパラメータ</param>
  protected void RPCInternal (PhotonView host, string methodName, PhotonTargets targets, bool reliable, params object[] parameters) {
    if (!enableOutgoingRPC) {
      if (methodName != "KeepAliveRPC") {
        return;
      }
    }

    if (reliable) {
      silentTime = 0;
    }
    for (int i = 0; i < parameters.Length; i++) {
      parameters[i] = parameters[i].ConvertBeforRPC();
    }

    if (reliable) {
      // RPCキューに格納
      object[] rpcStock = new object[]
      {host.viewID, PhotonNetwork.player.ID, methodName, targets.ToString(), parameters};
      if (targets == PhotonTargets.AllBuffered || targets == PhotonTargets.OthersBuffered) {
        PhotonNetwork.RPC(photonView, "OnRPC", PhotonTargets.OthersBuffered, false, host.viewID, PhotonNetwork.player.ID, methodName, targets.ToString(), parameters);
      }
      else {
        otherStock.Add(rpcStock);
      }

      // 自分自身も対象なら即時実行
      if (targets == PhotonTargets.All || targets == PhotonTargets.AllBuffered || (targets == PhotonTargets.MasterClient && PhotonNetwork.isMasterClient)) {
        ExitGames.Client.Photon.Hashtable rpcEvent = new ExitGames.Client.Photon.Hashtable();
        rpcEvent[(byte)0] = host.viewID; // target view id
        if (host.prefix > 0) {
          rpcEvent[(byte)1] = (short)host.prefix; // prefix (if set)
        }
        rpcEvent[(byte)3] = methodName; // method name
        if (parameters != null && parameters.Length > 0) {
          rpcEvent[(byte)4] = parameters; // parameters
        }
        PhotonNetwork.ExecRPC(rpcEvent);
      }

    }
    else {
      PhotonNetwork.RPCUnreliable(photonView, "OnRPC", targets, false, host.viewID, PhotonNetwork.player.ID, methodName, targets.ToString(), parameters);
    }
  }

	/// <summary>
	/// まとめた全体送信をまとめたもの
	/// </summary>
	private void LateUpdate() {
		if (PhotonNetwork.connected == false) {
			return;
		}

		//15fpsで送信
		float time = Time.timeSinceLevelLoad;
		if (time > nextSendTiming) {
			nextSendTiming = time + _margedRPCsSendRate;
			if (otherStock.Count > 0) {
				byte[] bytes = ObjectsToByteArray(otherStock);
				PhotonNetwork.RPC(photonView, "OnMargedRPCByte", PhotonTargets.Others, false, bytes);

				otherStock.Clear();
			}
		}
	}

	/// <summary>
	/// まとめた全体送信の受取
	/// </summary>
	/// <param name="rpcs"></param>
	[PunRPC]
  public void OnMargedRPC(object[] rpcs) {
    foreach (object[] rpc in rpcs) {
      int id = (int)rpc[0];
      int senderID = (int)rpc[1];
      string methodName = (string)rpc[2];
      string target = (string)rpc[3];
      object[] param = (object[])rpc[4];

      if (target == PhotonTargets.MasterClient.ToString()) {
        if (PhotonNetwork.isMasterClient) {
          OnRPC(id, senderID, methodName, target, param);
        }
      }
      else {
        OnRPC(id, senderID, methodName, target, param);
      }

    }
  }

  [PunRPC]
  public void OnMargedRPCByte(byte[] buffer) {
    object[] req = BytesToObjects(buffer);
    if (req == null) {
      return;
    }
    OnMargedRPC(req);
  }

  /// <summary>
  /// CRC32計算のためのテーブル作成
  /// </summary>
  private void CreateFactorTable() {
    for (uint i = 0; i < 256; i++) {
      uint _uiValue = i;
      for (int j = 0; j < 8; j++) {
        _uiValue = (((_uiValue & 1) != 0) ? (0xEDB88320 ^ (_uiValue >> 1)) : (_uiValue >> 1));
      }
      factorTable[i] = _uiValue;
    }
  }

  /// <summary>
  /// CRC32計算
  /// </summary>
  /// <param name="buf"></param>
  /// <returns></returns>
  private uint CaluculationUInt(byte[] buf) {
    //CRC32型で初期化
    int len = buf.Length;
    UInt32 _uiValue = 0xFFFFFFFF;
    for (int i = 0; i < len; i++) {
      _uiValue = factorTable[(_uiValue ^ buf[i]) & 0xFF] ^ (_uiValue >> 8);
    }
    return _uiValue ^ 0xFFFFFFFF;
  }

  /// <summary>
  /// リストを暗号化バイト配列に変換
  /// </summary>
  /// <param name="objects"></param>
  /// <returns></returns>
  public byte[] ObjectsToByteArray(List<object> objects) {
    byte[] buffer = Protocol.Serialize(objects.ToArray());
    
    //CRC
    UInt32 uiValue = CaluculationUInt(buffer);
    int st = ((int)(uiValue >> 17)) & 1023;
    int sc = (((int)uiValue) >> 2) & 1023;

    byte[] badBuffer = new byte[buffer.Length + 4];
    
    //二重暗号化
    if (st != sc) {
      for (int i = 0; i < buffer.Length; i++) {
        badBuffer[i] = (byte)(buffer[i] ^ dataBuffer[st] ^ dataBuffer[sc]);
        st = (st + 1) & 1023;
        sc = (sc + 1) & 1023;
      }
    }
    //単発暗号化
    else {
      for (int i = 0; i < buffer.Length; i++) {
        badBuffer[i] = (byte)(buffer[i] ^ dataBuffer[st]);
        st = (st + 1) & 1023;
      }
    }
    
    //CRCの値を末尾に差し込んで
    Array.Copy(BitConverter.GetBytes(uiValue),0, badBuffer, buffer.Length, 4);
    return badBuffer;
  }

  /// <summary>
  /// バイト配列をオブジェクト配列に変換
  /// </summary>
  /// <param name="buffer"></param>
  /// <returns></returns>
  public object[] BytesToObjects(byte[] buffer) {
    
    //CRC末尾取得
    UInt32 checkCode = BitConverter.ToUInt32(buffer, buffer.Length - 4);
    //CRCの値から開始位置決定
    int st = ((int)(checkCode >> 17)) & 1023;
    int sc = (((int)checkCode) >> 2) & 1023;

    byte[] realBuffer = new byte[buffer.Length - 4];

    //二重暗号化ビット列はデコード
    if (st != sc) {
      for (int i = 0; i < realBuffer.Length; i++) {
        realBuffer[i] = (byte)(buffer[i] ^ dataBuffer[sc] ^ dataBuffer[st]);
        st = (st + 1) & 1023;
        sc = (sc + 1) & 1023;
      }
    }
    //単発暗号化はビット列をデコード
    else {
      for (int i = 0; i < realBuffer.Length; i++) {
        realBuffer[i] = (byte)(buffer[i] ^ dataBuffer[st]);
        st = (st + 1) & 1023;
      }
    }
    
    //CRCが異なってたら破棄
    if (checkCode != CaluculationUInt(realBuffer)) {
      return null;
    }

    return (object[])Protocol.Deserialize(realBuffer);
  }

  // ----------------------------------------------------
  //
  // RPC受取
  //
  // ----------------------------------------------------

  /// <summary>
  /// シーン遷移したら送信ポーズを解除してあげる
  /// 多分大丈夫だろ
  /// </summary>
  /// <param name="level"></param>
  void OnLevelWasLoaded(int level) {
    enableOutgoingRPC = true;
    nextSendTiming = 0;

    if (SceneManager.GetActiveScene().name == "MainGame" && PhotonNetwork.connected) {
      PhotonNetwork.Disconnect();
    }
  }

  /// <summary>
  /// RPC受信
  /// </summary>
  /// <param name="viewID"></param>
  /// <param name="senderID"></param>
  /// <param name="methodName"></param>
  /// <param name="targets"></param>
  /// <param name="parameters"></param>
  [PunRPC]
  public void OnRPC(int viewID, int senderID, string methodName, string targets, params object[] parameters) {
    silentTime = 0;
    for (int i = 0; i < parameters.Length; i++) {
      parameters[i] = parameters[i].ConvertAfterRPC();
    }

    // 特殊処理
    if (OnRPCSpecialMethod (viewID, senderID, methodName, targets, parameters)) {
      return;
    }

    if (logMode != LogMode.None) {
      if (senderID != PhotonNetwork.player.ID) {
        if (logMode == LogMode.AllUsers || (logMode == LogMode.MasterClientOnly && PhotonNetwork.isMasterClient)) {
          Logging(viewID, senderID, methodName, targets, parameters);
        }
      }

    }

    // 送信対象を取得
    PhotonView view = PhotonView.Find(viewID);
    if (view == null) {
      return;
    }

    // IFにパラメータを渡す
    List<Type> types = new List<Type>();
    if (!fastCallMode) {
      if (parameters != null && parameters.Length > 0) {
        foreach (var param in parameters) {
          types.Add(param == null ? null : param.GetType());
        }
      }
    }

    // オブジェクトからメソッド一覧取得
    bool isCalled = false;
    var methods = view.gameObject.GetComponents<Photon.MonoBehaviour>();
    foreach (var m in methods) {
      Type t = m.GetType();

      // RPCとしてマークしたものを探す
      var objMethods = SupportClass.GetMethods(t, typeof(PunRPC));
      if (objMethods != null) {

        // マッチした時点でInvoke
        foreach (MethodInfo methodInfo in objMethods) {
          if (methodInfo.Name == methodName) {

            if (!fastCallMode) {
              //パラメータの数がマッチしてる
              if (IsValidMethod(types.ToArray(), methodInfo.GetParameters())) {
                var ret = methodInfo.Invoke(m, parameters);
                if (ret != null && ret is IEnumerator) {
                  StartCoroutine((IEnumerator)ret);
                }

                isCalled = true;
                break;
              }
              else {
                //パラメータの数が合わない
                string typesText = "";
                foreach (Type param in types) {
                  typesText += param + " ";
                }

                var parametes = methodInfo.GetParameters();
                string parametesText = "";
                foreach (var arg in parametes) {
                  parametesText += arg.ParameterType + " ";
                }
              }
            }
            else {
              //if訳するとIF構文のオーバーヘッドが大きいので例外補足で強引にやる
              try {
                var ret = methodInfo.Invoke(m, parameters);
                if (ret != null && ret is IEnumerator) {
                  StartCoroutine((IEnumerator)ret);
                }
                isCalled = true;
                return;
              }
              catch (ArgumentException) {
              }
              catch (MethodAccessException) {
              }
              catch (TargetParameterCountException) {
              }
              catch (Exception) {
              }
            }
          }
        }
      }
    }

    //ヒットしなかった場合は限りメソッド発見ログ
    if (!isCalled) {
      string typesText = "";
      foreach (Type param in types) {
        typesText += param + " ";
      }
    }

  }

  /// <summary>
  /// 特殊なメソッド
  /// </summary>
  /// <param name="viewID"></param>
  /// <param name="senderID"></param>
  /// <param name="methodName"></param>
  /// <param name="targets"></param>
  /// <param name="param"></param>
  /// <returns></returns>
  private bool OnRPCSpecialMethod(int viewID, int senderID, string methodName, string targets, object[] param) {
    // ハードコーディングー
    if (methodName == "InstantiateClient") {
      InstantiateClient(Convert.ToString(param[0]),
        Convert.ToString(param[1]),
        Convert.ToBoolean(param[2]),
        (Vector3)param[3],
        (Quaternion)param[4],
        Convert.ToInt32(param[5]),
        (object[])param[6]);
      return true;
    }
    else if (methodName == "InstantiateClientDegree") {
      InstantiateClientDegree(Convert.ToString(param[0]),
        Convert.ToString(param[1]),
        Convert.ToBoolean(param[2]),
        (Vector3)param[3],
        Convert.ToSingle(param[4]),
        Convert.ToInt32(param[5]),
        (object[])param[6]);
      return true;
    }
    else if (methodName == "DestroyClient") {
      DestroyClient((int)param[0]);
      return true;
    }
    else if (methodName == "OnNetSyncClientSide") {
      PhotonView view = PhotonView.Find(viewID);
      if (view != null) {
        NetMoveRPC netmove = view.GetComponent<NetMoveRPC>();
        if (netmove != null) {
          netmove.OnNetSyncClientSide((byte[])param[0]);
          return true;
        }
      }

    }
    // ダメージ同期
    else if(methodName == "DamageBothSide") {
      PhotonView view = PhotonView.Find(viewID);
      if (view != null) {
        EnemyCtrl enemy = view.GetComponent<EnemyCtrl>();
        if (enemy != null) {
          enemy.DamageBothSide(Convert.ToInt32(param[0]), Convert.ToInt32(param[1]), Convert.ToInt32(param[2]));
          return true;
        }
        else {
          var unit = view.GetComponent<EnemyUnitCtrl>();
          if (unit != null) {
            unit.DamageBothSide(Convert.ToInt32(param[0]), Convert.ToInt32(param[1]), Convert.ToInt32(param[2]));
            return true;
          }
        }
      }
    }
    // 敵の攻撃対象取得
    else if (methodName == "SetAttackTargetClientSide") {
      PhotonView view = PhotonView.Find(viewID);
      if (view != null) {
        EnemyCtrl enemy = view.GetComponent<EnemyCtrl>();
        if (enemy != null) {
          enemy.SetAttackTargetClientSide(Convert.ToInt32(param[0]));
          return true;
        }
      }
    }
    else if (methodName == "RecievedRoomChatMessage") {
#if UNITY_EDITOR
      Debug.Log(senderID);
#endif
      if (RoomChat.instance != null) {
        PhotonView view = PhotonView.Find(viewID);
        if (view != null) {
          RoomChat.instance.RecievedChatMessage(Convert.ToString(param[0]),
                                                Convert.ToString(param[1]),
                                                Convert.ToUInt32(param[2]),
                                                Convert.ToString(param[3]),
                                                Convert.ToString(param[4]),
                                                Convert.ToUInt32(param[5]),
                                                Convert.ToUInt32(param[6]),
                                                Convert.ToString(param[7])
          );
          return true;
        }
      }
    }
    return false;
  }

	/// <summary>
	/// キープアライブ
	/// </summary>
	/// <param name="userID"></param>
	[PunRPC]
  private void KeepAliveRPC(string userID) {
  }

  [PunRPC]
  private void SetupMemberCount(string userID, int memberCount) {
    GameInfoBrisanix.instance.AddMemberList(userID, memberCount);
  }

	/// <summary>
	/// 有効かどうかーしらべるのだ
	/// </summary>
	/// <param name="param"></param>
	/// <param name="args"></param>
	/// <returns></returns>
	private bool IsValidMethod(Type[] param, ParameterInfo[] args) {
    if (param.Length != args.Length) {
      return false;
    }
    for (int i = 0; i < param.Length; i++) {
      if (param[i] != args[i].ParameterType && (param[i] != null || args[i].ParameterType.IsValueType)) {
        return false;
      }
    }
    return true;
  }

  /// <summary>
  /// JSONとして通信ログを残す
  /// </summary>
  /// <param name="viewID"></param>
  /// <param name="senderID"></param>
  /// <param name="methodName"></param>
  /// <param name="parameters"></param>
  private void Logging(int viewID, int senderID, string methodName, string target, params object[] parameters) {
    LogFormat format = new LogFormat();
    format.gametime = Time.time;
    format.room = PhotonNetwork.room.name;
    format.sourceID = viewID;
    format.senderID = senderID;
    format.method = methodName;
    format.target = target;

    if (parameters.Length > 0) {
      List<object> list = new List<object>();
      foreach (object param in parameters)  {
        if (param == null) {
          list.Add(new object[]{ "object", "null" });
        } else if (typeof(Vector3) == param.GetType()) {
          Vector3 v = (Vector3)param;
          float[] objv = new float[]{v.x, v.y, v.z};
          list.Add( new object[]{ param.GetType().ToString(), objv } );
        } else if (typeof(Vector2) == param.GetType()) {
          Vector2 v = (Vector2)param;
          float[] objv = new float[] { v.x, v.y};
          list.Add( new object[]{ param.GetType().ToString(), objv });
        }
        else if (typeof(Vector4) == param.GetType()) {
          Vector4 v = (Vector4)param;
          float[] objv = new float[] { v.x, v.y, v.z, v.w };
          list.Add(new object[]{ param.GetType().ToString(), objv });
        }
        else if (typeof(Quaternion) == param.GetType()) {
          Quaternion v = (Quaternion)param;
          float[] objv = new float[]{v.x, v.y, v.z, v.w};
          list.Add( new object[]{ param.GetType().ToString(), objv } );
        } else if (typeof(object[]) == param.GetType()) {
        } else { 
          list.Add(new object[]{param.GetType().ToString(), param});
        }
      }
      format.parametrs = list;
    }

    string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(format);
  }

  /// <summary>
  /// ユーザー切断された場合に呼ばれる
  /// </summary>
  /// <param name="disconnectedPlayer"></param>
  private void OnPhotonPlayerDisconnected(PhotonPlayer disconnectedPlayer) {
    if (disconnectedPlayer == null) {
      return;
    }

    // 切断したユーザの資産の削除
    if (playerObjectList.ContainsKey(disconnectedPlayer)) {
      foreach (PhotonView obj in playerObjectList[disconnectedPlayer]) {
        if (obj != null && obj.gameObject != null) {
          RPCManager.Destroy(obj.gameObject);
        }
      }
      playerObjectList.Remove(disconnectedPlayer);
    }

    if (BattleSceneCtrl.instance != null && BattleSceneCtrl.instance.IsResutlVisible == true) {
      return;
    }

    // 自分が切断された時の処理
    if (disconnectedPlayer.ID == PhotonNetwork.player.ID) {
      if (BattleSceneCtrl.instance != null) {
        BattleSceneCtrl.instance.ShowDialog_CommunicationErrorBattle();
      }
      else if (PhotonNetwork.room.customProperties.ContainsKey("decided_boss") && (int)PhotonNetwork.room.customProperties["decided_boss"] == 1) {
        ShowDialog_ConnectionErrorGiveup();
      }
      else {
        ShowDialog_ConnectionError();
      }
    }

    if (disconnectedPlayer.isMasterClient || string.IsNullOrEmpty(disconnectedPlayer.name)) {
      if (SceneManager.GetActiveScene().name == "BattleGame_Hakoniwa") {

        if (BattleSceneCtrl.instance != null) {
          if (BattleSceneCtrl.instance.IsResutlVisible == false) {
            ShowDialog_WorkerConnectionError();
          }
        }

      } else if(PhotonNetwork.room != null) {
        if (PhotonNetwork.room.customProperties.ContainsKey("decided_boss") && (int)PhotonNetwork.room.customProperties["decided_boss"] == 1) {
          ShowDialog_ConnectionErrorGiveup();
        }
      }
    }
  }

  private void OnConnectionFail(DisconnectCause cause) {
    if (BattleSceneCtrl.instance != null) {
      BattleSceneCtrl.instance.ShowDialog_CommunicationErrorBattle();
    } else if (PhotonNetwork.room != null && PhotonNetwork.room.customProperties.ContainsKey("decided_boss") && (int)PhotonNetwork.room.customProperties["decided_boss"] == 1) {
      ShowDialog_ConnectionErrorGiveup();
    }
    else {
      ShowDialog_ConnectionError();
    }
  }

  private void OnFailedToConnectToPhoton(DisconnectCause cause) {
    if (BattleSceneCtrl.instance != null && BattleSceneCtrl.instance.IsResutlVisible == false) {
      BattleSceneCtrl.instance.ShowDialog_ConnectionError();
    }
    else {
      ShowDialog_ConnectionError();
    }
  }

  /// <summary>
  /// ルームから切断された時呼ばれる
  /// </summary>
  private void OnDisconnectedFromPhoton() {
    if (PhotonNetwork.offlineMode == false) {
      if(BattleSceneCtrl.instance != null && BattleSceneCtrl.instance.IsResutlVisible == false) {
        BattleSceneCtrl.instance.ShowDialog_ConnectionError();
      }
    }
  }

  // ここから下は参考情報

  /// <summary>
  /// ロビー接続時に呼ばれる
  /// </summary>
  private void OnJoinedLobby() {
  }

  /// <summary>
  /// サーバ接続時に呼ばれる
  /// </summary>
  private void OnConnectedToMaster() {
  }

  /// <summary>
  /// サーバ接続時に呼ばれる
  /// </summary>
  private void OnConnectedToPhoton() {
  }

  /// <summary>
  /// ポーズされたら
  /// </summary>
  /// <param name="pause"></param>
  void OnApplicationPause(bool pause) {
    if (pause && PhotonNetwork.connected && !PhotonNetwork.offlineMode) {
      PhotonNetwork.Disconnect();
    }
  }

  /// <summary>
  /// 通信エラーダイアログ表示
  /// </summary>
  public void ShowDialog_ConnectionError() {
    StartCoroutine(ConnectionErrorProcess());
  }

  public static void RPCShowDialog_ConnectionError() {
    instance.ShowDialog_ConnectionError();
  }

  public IEnumerator ConnectionErrorProcess() {
    string title = LocalizeManager.Get("CommunicationError_TITLE");
    string message = LocalizeManager.Get("CommunicationError_HAKONIWA");
    DialogManager.DialogBase dialog = new BrisanixRebootDialog(title, message, LocalizeManager.Get("Button_Txt_001"), false);
    BrisanixGameSystemManager.PauseCtrl.Pause();
    yield return StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false, delegate (string buttonName) {
      if (SingletonMonoBehaviour<DialogManager>.instance.IsButtonNameInDialog(buttonName)) {
        if (PhotonNetwork.connected) {
          PhotonNetwork.Disconnect();
        }
        SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.LoadLevel(Scene.Title);
      }
      BrisanixGameSystemManager.PauseCtrl.Play();
    }));
  }

  /// <summary>
  /// 通信エラーダイアログ表示（ギブアップ）
  /// </summary>
  public void ShowDialog_ConnectionErrorGiveup() {
    StartCoroutine(ConnectionErrorProcessGiveup());
  }

  public static void RPCShowDialog_ConnectionErrorGiveup() {
    instance.ShowDialog_ConnectionErrorGiveup();
  }

  public IEnumerator ConnectionErrorProcessGiveup() {
    string title = LocalizeManager.Get("CommunicationError_TITLE");
    string message = LocalizeManager.Get("CommunicationError_BATTLE");
    DialogManager.DialogBase dialog = new BrisanixRebootDialog(title, message, LocalizeManager.Get("Button_Txt_001"), false);
    BrisanixGameSystemManager.PauseCtrl.Pause();
    yield return StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false, delegate (string buttonName) {
      if (SingletonMonoBehaviour<DialogManager>.instance.IsButtonNameInDialog(buttonName)) {
        if (PhotonNetwork.connected) {
          PhotonNetwork.Disconnect();
        }
        SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.LoadLevel(Scene.Title);
      }
      BrisanixGameSystemManager.PauseCtrl.Play();
    }));
  }

  /// <summary>
  /// ワーカー切断時のエラーダイアログ表示
  /// </summary>
  public void ShowDialog_WorkerConnectionError() {
    StartCoroutine(WorkerConnectionErrorProcess());
  }

  public IEnumerator WorkerConnectionErrorProcess() {
    string title = string.Empty;
    string message = string.Empty;
    if (!GameInfoBrisanix.instance.isRaid) {
      title = LocalizeManager.Get("Battle_Error__001_001");
      message = LocalizeManager.Get("Battle_Error__001_002");
    }
    else {
      title = LocalizeManager.Get("Raid_Error_099_001");
      message = LocalizeManager.Get("Raid_Error_099_002");
    }
    DialogManager.DialogBase dialog = new BrisanixRebootDialog(title, message, LocalizeManager.Get("Button_Txt_001"), false);
    BrisanixGameSystemManager.PauseCtrl.Pause();
    yield return StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false, delegate (string buttonName) {
      if (SingletonMonoBehaviour<DialogManager>.instance.IsButtonNameInDialog(buttonName)) {
        SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.LoadLevel(Scene.Title);
      }
      BrisanixGameSystemManager.PauseCtrl.Play();
    }));
  }

  /// <summary>
  /// マッチング失敗ダイアログ表示
  /// </summary>
  /// <param name="callback"></param>
  public void ShowDialog_MatchingFailedErrorDialog(Action callback) {
    StartCoroutine(MatchingFailedErrorDialog(callback));
  }

  public static void RPCShowDialog_MatchingFailedErrorDialog(Action callback) {
    instance.ShowDialog_MatchingFailedErrorDialog(callback);
  }

  public IEnumerator MatchingFailedErrorDialog(Action callback) {
    string title = LocalizeManager.Get("BattleMenu_Dialog_010_001");
    string message = LocalizeManager.Get("BattleMenu_Dialog_010_002");
    DialogManager.DialogBase dialog = new BrisanixRebootDialog(title, message, LocalizeManager.Get("Button_Txt_006"), false);
    BrisanixGameSystemManager.PauseCtrl.Pause();
    yield return StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false, delegate (string buttonName) {
      callback();
      BrisanixGameSystemManager.PauseCtrl.Play();
    }));
  }

  [PunRPC]
  private void WorkerMessage(string message) {
  }

  [PunRPC]
  public void UseSkill(int viewID, int skillID, int lv) {
  }

  /// <summary>
  /// レイドの召喚を止める
  /// </summary>
  /// <param name="floorID"></param>
  /// <param name="workerKey"></param>
  [PunRPC]
  private void RaidSummoningStop(int floorID, string workerKey) {
    GameInfoBrisanix info = GameInfoBrisanix.instance;
    if (!info.CheckWorkerUnique(workerKey)) {
      return;
    }
    BattleSceneCtrl battle = BattleSceneCtrl.instance;
    List<SummoningPortalCtrl> portals = battle.summoningManager.GetSummoningPortals(floorID);
    foreach (SummoningPortalCtrl portal in portals) {
      if (portal is RaidMonsterPortalCtrl) {
        RaidMonsterPortalCtrl raidPortal = (RaidMonsterPortalCtrl)portal;
        raidPortal.endless = false;
      }
    }
  }

  /// <summary>
  /// インスタンス
  /// </summary>
  static public RPCManager instance { get; protected set; }

  void Awake() {
		if (instance == null) {
			instance = this;
		}

		//送信量を増やす
		PhotonNetwork.unreliableCommandsLimit = 20;
		PhotonNetwork.sendRate = 20;
		PhotonNetwork.sendRateOnSerialize = 1;

		System.Net.ServicePointManager.DefaultConnectionLimit = 4;
    PhotonNetwork.logLevel = PhotonLogLevel.ErrorsOnly;
    PhotonNetwork.CrcCheckEnabled = true;

    //処理に関して
    assetsMgr = AssetsManager.instance;
    monsterContainer = assetsMgr.monsterContainer;
  }

  // Use this for initialization
  void Start() {
    otherStock.Clear();
    CreateFactorTable();
    dataBuffer = new int[1024];
    OnRoomJoined();
  }

  public void OnRoomJoined() {
    StartCoroutine(InitDataBuffer());
  }

  private IEnumerator InitDataBuffer() {
    byte[] rndSeed = Encoding.Unicode.GetBytes(GameInfoBrisanix.instance.roomID);
    UInt32 uiRndSeed = CaluculationUInt(rndSeed);

    MyRandom rnd = new MyRandom(uiRndSeed);

    for (int i = 0; i < dataBuffer.Length; i++) {
      dataBuffer[i] = (int)(rnd.RndI() / 0xFFFFFFU) & 0xff;
    }

    yield return null;
  }

  // Update is called once per frame
  void Update() {
		if (PhotonNetwork.connected == false) {
			return;
		}

		{
      // 10秒間放置したら通信する
      silentTime += Time.deltaTime;
      if (silentTime > forceCommunicationTime) {
        // これつけないともれなくルーム切られる
        if (PhotonNetwork.room != null && !PhotonNetwork.offlineMode) {
          RPCUnreliable(photonView, "KeepAliveRPC", PhotonTargets.MasterClient, new object[] { UserSetting.userID });
        }

        if (enableKeepAlive && Application.internetReachability != NetworkReachability.NotReachable && !PhotonNetwork.offlineMode) {
          GameServer.Protocol.RoomsKeepAlive.Request request = new GameServer.Protocol.RoomsKeepAlive.Request();
          BrisanixServiceManager.service.gsConnection.RoomsKeepAlive(request, delegate (GameServer.Protocol.RoomsKeepAlive.Response response, AsyncRequestError err) {
          });
        }
        silentTime = 0;
      }
    }

  }
}
