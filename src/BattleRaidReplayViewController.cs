/*
 * Controls the raid replay log page. Open attaches a GoBattleButton once, prepares the view and
 * the recording checkbox, then starts WaitOpen. WaitOpen fetches room logs through
 * RequestRaidRoomsLogs only while logCache is empty, and caches a response only when the call
 * reports no error. Each row then gets a replay button handler and participant popups. Closing
 * marks every cached log as read, so the next open from the cache shows no new marks.
 */
using System.Collections;
using System.Collections.Generic;
using TALDAREN;
using GameServer;
using GameServer.Protocol;
using UnityEngine;
using Worker;

public partial class BattleRaidReplayViewController : PageControllerBase<BattleRaidReplayViewController>
{
	private BattleRaidReplayViewController.PageView view = new BattleRaidReplayViewController.PageView ( ) ;
	/// <summary>
	/// Kept across opens; while it is set, WaitOpen draws from it without a server request.
	/// </summary>
	private GameServer.Protocol.RaidRoomsLogs.Response logCache ;
	/// <summary>
	/// Added to this GameObject on the first Open; replay buttons call GoReplay on it.
	/// </summary>
	private GoBattleButton goBattleButton ;

	/// <summary>
	/// Sends the request, then yields a frame at a time until the callback has run; finish is set
	/// before the caller's callback, and a null callback is allowed.
	/// </summary>
	private static IEnumerator RequestRaidRoomsLogs ( AsyncCallback<GameServer.Protocol.RaidRoomsLogs.Response> callback )
	{
		bool finish = false ;
		GameServer.Protocol.RaidRoomsLogs.Request request = new GameServer.Protocol.RaidRoomsLogs.Request ( ) ;
		BrisanixServiceManager.service.gsConnection.RaidRoomsLogs ( request , new AsyncCallback<GameServer.Protocol.RaidRoomsLogs.Response> ( ( GameServer.Protocol.RaidRoomsLogs.Response response , AsyncRequestError err ) => {
			finish = true ;
			if ( callback != null ) {
				callback ( response , err ) ;
			}
		}
		) ) ;
		while ( ! finish ) {
			yield return null ;
		}
	}

	private IEnumerator WaitOpen ( )
	{
		if ( logCache == null ) {
			BrisanixGameSystemManager.instance.StartLoadSpinner ( true ) ;
			yield return StartCoroutine ( RequestRaidRoomsLogs ( ( AsyncCallback<GameServer.Protocol.RaidRoomsLogs.Response> ) delegate(GameServer.Protocol.RaidRoomsLogs.Response response , AsyncRequestError err ) {
				BrisanixGameSystemManager.instance.StopLoadSpinner ( ) ;
				// An errored response is not cached, so logCache stays null, the list is not built
				// and the next Open retries.
				if ( err == AsyncRequestError.NoError ) {
					logCache = response ;
				}
			}
			) ) ;
		}
		if ( logCache == null ) {
			yield break ;
		}
		// OpenList gets a copy of the log array as a list. Rows come back in the same order, so
		// index num matches both the row and the log.
		List<GameObject> list = view.OpenList ( new List<GameServer.Protocol.RaidRoomsLogs.Log> ( logCache.logs ) ) ;
		int num = 0 ;
		while ( num < list.Count ) {
			GameServer.Protocol.RaidRoomsLogs.Log log = logCache.logs [ num ] ;
			GameObject listItem = list [ num ] ;
			SetRewardListItemButtonEvent ( listItem , logCache.container_url , log.room_id ) ;
			int i = 0 ;
			// Popups are attached for every participant in the result.
			while ( i < log.result.user_results.Length ) {
				AddGuildPlayerRemarkPopup ( Utility.FindChild ( listItem , "Player" + ( i + 1 ) + "Sprite" ) , log.result.user_results [ i ] ) ;
				i ++ ;
			}
			num ++ ;
		}
	}

	/// <summary>
	/// EventDelegate.Set replaces any handlers already on the button. On click, the handler stores
	/// the container URL, uses the room id as both replay and room id, and marks the replay as an
	/// attack replay of a raid. It then starts the replay through goBattleButton.
	/// </summary>
	private void SetRewardListItemButtonEvent ( GameObject listItem , string url , string roomId )
	{
		UIButton replayButton = Utility.FindComponentAll<UIButton> ( listItem , "ReplayButton" ) ;
		if ( replayButton != null ) {
			EventDelegate.Set ( replayButton.onClick , ( EventDelegate.Callback ) delegate {
				GameInfoBrisanix.instance.replayContainerUrl = url ;
				GameInfoBrisanix.instance.replayRoomID = roomId ;
				GameInfoBrisanix.instance.roomID = roomId ;
				GameInfoBrisanix.instance.replayType = ReplayController.Type.Attack ;
				GameInfoBrisanix.instance.isRaid = true ;
				goBattleButton.GoReplay ( ) ;
			}
			) ;
		}
	}

	/// <summary>
	/// Other players' slots get a popup, reusing an existing MiniPopupDialogMaker if present. The
	/// player's own slot has any maker destroyed and its collider disabled, so tapping it does
	/// nothing.
	/// </summary>
	private void AddGuildPlayerRemarkPopup ( GameObject container , GameServer.Protocol.RAID_BOSS_ROOM_RESULT.UserResult user )
	{
		bool isEnableFriendMenu = user.user_id != UserSetting.userID ;
		if ( isEnableFriendMenu ) {
			MiniPopupDialogMaker mini = container.GetComponent<MiniPopupDialogMaker> ( ) ?? container.AddComponent<MiniPopupDialogMaker> ( ) ;
			string userId = user.user_id ;
			string userName = user.name ;
			// guildId is empty when the participant has no guild.
			string guildId = user.guild != null ? user.guild.id : string.Empty ;
			mini.dialogMaker = ( ( System.Func<DialogManager.DialogBase> ) delegate {
				return new GuildFriendInfoDialog ( userId , userName , guildId ) ;
			}
			) ;
			// Profile and guild info set this page as the one-time previous page before opening.
			// The message button closes this page after showing the chat UI, and unknown names do
			// nothing.
			mini.dialogCallback = ( ( System.Action<string> ) delegate(string buttonName ) {
				switch ( buttonName )
				{
				case "ProfileButton" :
					SingletonMonoBehaviour<MyPageProfileController>.instance.oneTimeBeforePageController = this ;
					SingletonMonoBehaviour<MyPageProfileController>.instance.Open ( userId ) ;
					break ;
				case "VisitButton" :
					GameInfoBrisanix.instance.viewRoomTargetUserId = userId ;
					SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.LoadLevel ( Scene.ViewRoom ) ;
					break ;
				case "MessageButton" :
					GameInfoBrisanix.instance.SetFriendMessageTargetUser ( userId , userName ) ;
					GlobalChatUITweenController.instance.ForceShowFriendMessageUI ( ) ;
					Close ( ) ;
					break ;
				case "FriendButton" :
					FriendsApply ( userId , userName ) ;
					break ;
				case "GuildInfoButton" :
					SingletonMonoBehaviour<GuildController>.instance.oneTimeBeforePageController = this ;
					SingletonMonoBehaviour<GuildController>.instance.OpenInfo ( guildId ) ;
					break ;
				}
			}
			) ;
		} else {
			Object.Destroy ( container.GetComponent<MiniPopupDialogMaker> ( ) ) ;
		}
		BoxCollider boxCollider = container.GetComponent<BoxCollider> ( ) ;
		if ( boxCollider != null ) {
			boxCollider.enabled = isEnableFriendMenu ;
		}
	}

	private void FriendsApply ( string userId , string userName )
	{
		StartCoroutine ( SingletonMonoBehaviour<FriendController>.instance.WaitRequestFriendsApply ( userId , userName ) ) ;
	}

	public override void Open ( )
	{
		BattleMenuManager.SetActiveBattleMenu ( this ) ;
		base.Open ( ) ;
		// Added only once, since Open can run again on the same controller.
		if ( goBattleButton == null ) {
			goBattleButton = this.gameObject.AddComponent<GoBattleButton> ( ) ;
		}
		view.Init ( this ) ;
		// Without recording support, the checkbox is hidden and recording is forced off; otherwise
		// the checkbox mirrors the stored setting.
		if ( ! BrisanixEveryPlayController.IsRecordingSupported ) {
			view.SetActiveReplayCheckBox ( false ) ;
			GameInfoBrisanix.instance.SetReplayRecording ( false ) ;
		} else {
			view.SetActiveReplayCheckBox ( true ) ;
			UIToggle replayRecCheck = view.GetReplayCheckBox ( ) ;
			if ( replayRecCheck != null ) {
				replayRecCheck.value = GameInfoBrisanix.instance.replayRecording ;
				// Support is checked again when the toggle changes, and the setting is written
				// only while recording is supported.
				EventDelegate.Set ( replayRecCheck.onChange , ( EventDelegate.Callback ) delegate {
					bool value = replayRecCheck.value ;
					if ( BrisanixEveryPlayController.IsRecordingSupported ) {
						GameInfoBrisanix.instance.SetReplayRecording ( value ) ;
					}
				}
				) ;
			}
		}
		StartCoroutine ( WaitOpen ( ) ) ;
	}

	protected override void CloseCommon ( )
	{
		// Marks every cached log as read, so rows rebuilt from the cache on the next open keep
		// their new mark hidden.
		if ( logCache != null ) {
			for ( int i = 0 ; i < logCache.logs.Length ; i ++ ) {
				logCache.logs [ i ].is_read = true ;
			}
		}
		base.CloseCommon ( ) ;
	}

	public override void OnBackPage ( )
	{
		BattleMenuManager.SetActiveBattleMenu ( this ) ;
		base.OnBackPage ( ) ;
	}

	public override void OnExitFromChildPage ( )
	{
		base.OnExitFromChildPage ( ) ;
	}

	public override void Undo ( )
	{
		base.Undo ( ) ;
	}

	/// <summary>
	/// Only the close and back buttons are handled here; other names are ignored.
	/// </summary>
	public override void ClickButton ( UIButton uiButton )
	{
		switch ( uiButton.name )
		{
		case "CloseButton" :
			Close ( ) ;
			break ;
		case "BackButton" :
			Back ( ) ;
			break ;
		}
	}
}
