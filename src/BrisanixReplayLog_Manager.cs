/*
 * Shows a scrollable replay log list in one of three modes and starts a replay when a row is
 * clicked. Show plays the open tweens and starts UpdateList. That coroutine requests the list from
 * the server, waits for the callback, keeps the response in current, and adds one row per entry
 * for the current mode. Rows are cloned from scrollItem under the scroll area's grid and tracked
 * in items, which ClearItems destroys. ChangeList cycles the mode and reloads. Hide either leaves
 * the detail view or plays the close tweens and then HideComplete.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static GameServer.Protocol.ReplaysList;

public class BrisanixReplayLog_Manager: MonoBehaviour {
	//リストのビュー
	public GameObject backgroundObject;	//背景
	public GameObject boxBaseObject;	//リスト表示の背景
	public UILabel titleObject;		//タイトル
	public GameObject headerObject;		//リストヘッダ
	public UIScrollView scrollArea;		//リストエリアのスクロールビュー
	public UIDragScrollView scrollItem;	//リストの項目
	public UILabel labelNoItem;			//リストが０件の場合のテキストラベル
	//詳細のビュー
	public GameObject detailObject;	//詳細画面

	//アニメーション
	TweenPosition boxTweener;
	TweenAlpha bgTweener;

	/// <summary>
	/// Assigned in Awake, so rows and triggers reach whichever manager woke last.
	/// </summary>
	public static BrisanixReplayLog_Manager instance { get; private set; }
	public LogListMode logListMode { get;  private set; }
	/// <summary>
	/// Holds the latest successful server response. Play reads container_url from it, so Play does
	/// nothing until a list has loaded once.
	/// </summary>
	GameServer.Protocol.ReplaysList.Response current;

	List<GameObject> items = new List<GameObject>();
	public GoBattleButton goBattleButton;

	// define
	public enum LogListMode{
		ATTACK_LOG,
		DEFENCE_LOG,
		GUILD_LOG,
	}

	void Awake(){
		instance = this;

		this.logListMode = LogListMode.ATTACK_LOG;

		// アニメーションコンポーネントを取得
		boxTweener = boxBaseObject.GetComponent<TweenPosition>();
		bgTweener = backgroundObject.GetComponent<TweenAlpha>();
	}
	
	// Use this for initialization
	void Start () {
		scrollArea.ResetPosition();
	}
	
	// Update is called once per frame
	void Update () {
		// Recomputed every frame from the row count. UpdateList separately switches the label's
		// GameObject on and off.
		if (items.Count == 0) {
			labelNoItem.enabled = true;
		} else {
			labelNoItem.enabled = false;
		}
	}

	public void AddItem(){
		AddItem(null);
	}
	
	public void AddItem(GameServer.Protocol.ReplaysList.ReplayList log){
		// This local shadows the static instance property.
		GameObject instance = GameObject.Instantiate(scrollItem.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
		instance.transform.parent = scrollArea.transform;
		instance.transform.localScale = Vector3.one;
		UIGrid grid = scrollArea.GetComponent<UIGrid>();
		// Asks the UIGrid to lay out its children again, now including the new row.
		grid.repositionNow = true;
		
		items.Add(instance);
		
		if(log != null){
			// SendMessage finds the row's Setup by name even though that method is private.
			instance.SendMessage("Setup", log);
		}
		
		// Updating the scrollbars waits one frame so that the grid repositions first. Each added
		// row starts its own coroutine.
		StartCoroutine("UpdateScrollBar");
	}
	
	public void ClearItems(){
		foreach(GameObject instance in items){
			Destroy(instance);
		}
		// Destroy takes effect later, so the rows are also detached now. Note that this detaches
		// every child of the scroll area, not only tracked rows.
		scrollArea.transform.DetachChildren();
		items.Clear();
	}

	IEnumerator UpdateScrollBar(){
		yield return null;
		scrollArea.UpdateScrollbars(true);
	}

	IEnumerator UpdateList(){
		bool isDone = false;
		bool needUpdateNotify = false;
		bool isFailed = false;
		BrisanixGameSystemManager.instance.StartLoadSpinner ();
		GameServer.Protocol.ReplaysList.Request request = new GameServer.Protocol.ReplaysList.Request ();
		// The callback only sets flags and current. The loop below polls once per frame until
		// isDone is set.
		BrisanixServiceManager.service.gsConnection.ReplaysList (request, (response, err) => {
			// A null response marks failure and leaves current at its previous value.
			if(response == null){
				isFailed = true;
				isDone = true;
				return;
			}
			if(current == null){
				needUpdateNotify = true;
			}
			this.current = response;
			isDone = true;
		});
		while(isDone == false){
			yield return null;
		}
		// On failure the no-item label is shown and no rows are added.
		if(isFailed){
			labelNoItem.gameObject.SetActive(true);
			BrisanixGameSystemManager.instance.StopLoadSpinner ();
			yield break;
		}

		// The mode picks both the title and which response list fills the rows.
		switch(logListMode){
		case LogListMode.ATTACK_LOG:
			titleObject.text = "Attack Log";
			foreach(var log in current.attack_list){
				AddItem(log);
			}
			break;
		case LogListMode.DEFENCE_LOG:
			titleObject.text = "Defence Log";
			foreach(var log in current.defense_list){
				AddItem(log);
			}
			break;
		case LogListMode.GUILD_LOG:
			titleObject.text = "Guild Log";
			foreach(var log in current.guild_list){
				AddItem(log);
			}
			break;
		}

		// The label stays hidden for one frame while the scroll view resets. After that, Update
		// decides its visibility from the row count.
		labelNoItem.enabled = false;
		yield return null;
		scrollArea.ResetPosition();
		labelNoItem.gameObject.SetActive(true);
		BrisanixGameSystemManager.instance.StopLoadSpinner ();
	}

	void OnEnable(){
	}

	void OnDisable(){
	}

	public void Show(){
		// Main Boxのアニメーションを開始
		boxTweener.onFinished.Clear();
		boxTweener.PlayForward();
		bgTweener.PlayForward();
		
		backgroundObject.SetActive(true);
		boxBaseObject.SetActive(true);
		headerObject.SetActive(true);

		scrollArea.ResetPosition();

		StartCoroutine(UpdateList());
	}

	public void Hide(){
		// When the detail view is open, Hide steps back to the list instead of closing the whole
		// box.
		if(detailObject.activeSelf){
			//詳細画面からリストへ戻る
			detailObject.SetActive(false);
			headerObject.SetActive(true);
			scrollArea.ResetPosition();
		}
		else{
			// Boxのtweenアニメーションが完了した時に、HideCompleteを呼ぶ
			boxTweener.onFinished.Add(new EventDelegate(HideComplete));
			// アニメーションを開始
			boxTweener.PlayReverse();
			bgTweener.PlayReverse();
		}
	}

	public void Reflesh(){
		labelNoItem.gameObject.SetActive(false);
		// Existing rows are destroyed first, so reloading does not duplicate them.
		ClearItems();
		detailObject.SetActive(false);
		headerObject.SetActive(true);
		StartCoroutine(UpdateList());
	}

	private void HideComplete(){
		boxTweener.onFinished.Clear();
		// 画面を全て非表示にする
		ClearItems();
		labelNoItem.gameObject.SetActive(false);
		backgroundObject.SetActive(false);
		boxBaseObject.SetActive(false);
		detailObject.SetActive(false);
	}

	public void ShowDetail(GameServer.Protocol.ReplaysList.ReplayList log){

	}

	public void Play(string roomid, bool isAttack){
		if (current != null) {
			// The replay room ID and the room ID are both set to the clicked row's room.
			GameInfoBrisanix.instance.replayContainerUrl = current.container_url;
			GameInfoBrisanix.instance.replayRoomID = roomid;
			GameInfoBrisanix.instance.roomID = roomid;
			GameInfoBrisanix.instance.replayType = isAttack ? ReplayController.Type.Attack : ReplayController.Type.Defense;
			goBattleButton.GoReplay ();
		}
	}

	public void ChangeList(){
		// Cycles attack, then defence, then guild, then back to attack. Each change reloads from
		// the server through Reflesh.
		switch (this.logListMode) {
		case LogListMode.ATTACK_LOG:
			this.logListMode = LogListMode.DEFENCE_LOG;
			break;
		case LogListMode.DEFENCE_LOG:
			this.logListMode = LogListMode.GUILD_LOG;
			break;
		case LogListMode.GUILD_LOG:
			this.logListMode = LogListMode.ATTACK_LOG;
			break;
		}
		Reflesh ();
	}

}
