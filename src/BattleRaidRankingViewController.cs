/*
 * Controls the raid ranking page. Open marks it as the active battle menu, prepares the view and
 * starts WaitOpenList. WaitOpenList fetches the ranking from the game server through
 * RequestRanking, keeps the response in rankingCache and hands it to the view; later opens reuse
 * the cached response. Each returned row other than the player's own gets a MiniPopupDialogMaker
 * whose callback routes to profile, room visit, message, friend request or guild info. ClickButton
 * handles the page's close, back, reward and help buttons by GameObject name.
 */
using System.Collections;
using System.Collections.Generic;
using TALDAREN;
using GameServer;
using GameServer.Protocol;
using static GameServer.Protocol.COMMON.BATTLE.RESULT;
using UnityEngine;
using Worker;

public partial class BattleRaidRankingViewController : PageControllerBase<BattleRaidRankingViewController>
{
	/// <summary>
	/// Help dialog built on a scrolling confirm container with OK and Close buttons; the
	/// constructor only fills the title and message labels.
	/// </summary>
	public class HelpDialog : DialogManager.DialogBase
	{
		public HelpDialog ( string title , string message )
			: base ( "BrisanixConfirmDialogScrollContainer" , new string [] {
				"OKButton" ,
				"CloseButton"
			} )
		{
			NGUIBridge.ChangeLabel ( dialogGameObject , "TitleLabel" , title ) ;
			NGUIBridge.ChangeLabel ( dialogGameObject , "MessageLabel" , message ) ;
		}
	}

	private BattleRaidRankingViewController.PageView view = new BattleRaidRankingViewController.PageView ( ) ;
	/// <summary>
	/// Holds the last stored server response. While it is non-null, WaitOpenList skips the request
	/// and draws from it.
	/// </summary>
	private GameServer.Protocol.RaidsRanking.Response rankingCache ;

	/// <summary>
	/// Wraps the callback-based RaidsRanking call as a coroutine. It sends the request, then yields
	/// one frame at a time until the response callback sets finish. finish is set before the
	/// caller's callback runs, and a null callback is allowed.
	/// </summary>
	private static IEnumerator RequestRanking ( AsyncCallback<GameServer.Protocol.RaidsRanking.Response> callback )
	{
		bool finish = false ;
		GameServer.Protocol.RaidsRanking.Request request = new GameServer.Protocol.RaidsRanking.Request ( ) ;
		BrisanixServiceManager.service.gsConnection.RaidsRanking ( request , new AsyncCallback<GameServer.Protocol.RaidsRanking.Response> ( ( GameServer.Protocol.RaidsRanking.Response response , AsyncRequestError err ) => {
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

	private IEnumerator WaitOpenList ( )
	{
		// The load spinner starts only when a request is actually made, and it is stopped inside
		// the response callback.
		if ( rankingCache == null ) {
			BrisanixGameSystemManager.instance.StartLoadSpinner ( true ) ;
			yield return StartCoroutine ( RequestRanking ( ( AsyncCallback<GameServer.Protocol.RaidsRanking.Response> ) delegate(GameServer.Protocol.RaidsRanking.Response response , AsyncRequestError err ) {
				BrisanixGameSystemManager.instance.StopLoadSpinner ( ) ;
				// The response is stored without looking at err. A null response leaves
				// rankingCache null, so nothing is drawn and the next Open requests again.
				rankingCache = response ;
			}
			) ) ;
		}
		if ( rankingCache != null ) {
			List<BattleRaidRankingViewController.PageView.ListItemUserHolder> holder = view.OpenList ( WorkerMasterData.instance.GetCurrentRaidEvent ( ) , rankingCache.ranking , rankingCache.user_rank , rankingCache.user_rank_point ) ;
			// Popups are attached only after OpenList returns, since the rows and their holders
			// must exist first.
			for ( int i = 0 ; i < holder.Count ; i ++ ) {
				AddMiniDialogComponent ( holder [ i ] ) ;
			}
		}
	}

	/// <summary>
	/// Makes a row tappable for other players only; the player's own row returns early and gets no
	/// popup.
	/// </summary>
	private void AddMiniDialogComponent ( BattleRaidRankingViewController.PageView.ListItemUserHolder listItemHolder )
	{
		GameObject itemObj = listItemHolder.gameObject ;
		USER_STATUS_BY_LIST status = listItemHolder.data.status ;
		if ( status.user_id == UserSetting.userID ) {
			return ;
		}
		BoxCollider boxCollider = Utility.FindComponentAll<BoxCollider> ( itemObj , "BattleRaidRankingButtonSprite" ) ;
		MiniPopupDialogMaker mini = boxCollider.gameObject.AddComponent<MiniPopupDialogMaker> ( ) ;
		// Copies the needed fields into locals captured by both delegates. guildId is empty when
		// the entry has no guild.
		string userId = status.user_id ;
		string userName = status.name ;
		string guildId = status.guild != null ? status.guild.id : string.Empty ;
		mini.dialogMaker = ( ( System.Func<DialogManager.DialogBase> ) delegate {
			return new GuildFriendInfoDialog ( userId , userName , guildId ) ;
		}
		) ;
		// Button names come from the dialog built by dialogMaker, and unknown names do nothing.
		// Profile and guild info set this page as the one-time previous page before opening. The
		// message button closes this page after showing the chat UI, and the visit button loads
		// the ViewRoom scene.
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
	}

	/// <summary>
	/// Runs the friend controller's friend-request coroutine on this controller's coroutine runner.
	/// </summary>
	private void FriendsApply ( string userId , string userName )
	{
		StartCoroutine ( SingletonMonoBehaviour<FriendController>.instance.WaitRequestFriendsApply ( userId , userName ) ) ;
	}

	/// <summary>
	/// view.Init runs before WaitOpenList starts, because OpenList relies on the components Init
	/// caches.
	/// </summary>
	public override void Open ( )
	{
		BattleMenuManager.SetActiveBattleMenu ( this ) ;
		base.Open ( ) ;
		view.Init ( this ) ;
		StartCoroutine ( WaitOpenList ( ) ) ;
	}

	protected override void CloseCommon ( )
	{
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
	/// Dispatches by the clicked button's GameObject name; names not listed here are ignored.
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
		case "RaidRankingButtonSprite" :
			// The reward dialog opens only when a last raid event exists, and its result callback
			// does nothing.
			RaidEventMaster lastRaidEvent = WorkerMasterData.instance.GetLastRaidEvent ( ) ;
			if ( lastRaidEvent != null ) {
				BattleRaidRewardDialog rewardDialog = new BattleRaidRewardDialog ( lastRaidEvent ) ;
				SingletonMonoBehaviour<TALDAREN.DialogManager>.instance.StartCoroutine ( SingletonMonoBehaviour<TALDAREN.DialogManager>.instance.Exec ( rewardDialog , false , ( System.Action<string> ) delegate {
				}
				) ) ;
			}
			break ;
		case "HelpSprite" :
			HelpDialog helpDialog = new HelpDialog ( LocalizeManager.Get ( "Raid_016_001" ) , LocalizeManager.Get ( "Raid_016_002" ) ) ;
			SingletonMonoBehaviour<TALDAREN.DialogManager>.instance.StartCoroutine ( SingletonMonoBehaviour<TALDAREN.DialogManager>.instance.Exec ( helpDialog , false , ( System.Action<string> ) delegate {
			}
			) ) ;
			break ;
		}
	}
}
