/*
 * Displays one replay entry as a row in the replay list. The manager passes its data through a
 * Setup message, and a click asks the manager to play that replay.
 */
using UnityEngine;

public class BrisanixReplayLog_Item : MonoBehaviour {
	public UISprite badgeNew;
	public UISprite badgeNavi;
	public UILabel labelTimeStamp;
	public UILabel labelFrom;
	public UILabel labelSubject;

	GameServer.Protocol.ReplaysList.ReplayList item;

	void Awake(){
	}
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// This is reached only through SendMessage("Setup", log) from the manager. If is_new is false,
	/// the new badge keeps the state it has in the prefab.
	/// </summary>
	void Setup(GameServer.Protocol.ReplaysList.ReplayList item){
		this.item = item;
		if(item.is_new){
			this.badgeNew.gameObject.SetActive(true);
		}
		this.badgeNavi.gameObject.SetActive(true);
		// create_at is Unix time. Only month and day are shown.
		var d = UnixDateScript.ToDateTime(item.create_at);
		this.labelTimeStamp.text = d.ToString("MM/dd");
		this.labelFrom.text = item.user_id.ToString();
		this.labelSubject.text = string.Format("LogID: {0}  RoomID: {1}", item.id, item.room_id);
	}

	public void OnClick(){
		// The flag is true when the matched user is the logged-in user. Play turns that into an
		// Attack replay, otherwise a Defense replay.
		BrisanixReplayLog_Manager.instance.Play (item.room_id, item.matching_user_id == TALDAREN.UserSetting.userID);
	}

}
