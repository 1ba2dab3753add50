/*
 * Builds the raid replay log list. Init caches the page's empty-state object, scroll view, grid,
 * recording checkbox and row prefab once, and hides the empty-state object on every call. OpenList
 * clears the grid and creates one row per battle log through MakeLogItem. Each row shows time,
 * inviter, damage, unread mark, clear mark, boss data, boss HP and up to four participant slots.
 * Rows come back in log order so the controller can pair each row with its log by index, and two
 * small accessors expose the recording checkbox to the controller.
 */
using System.Collections;
using System.Collections.Generic;
using TALDAREN;
using GameServer.Protocol;
using static GameServer.Protocol.COMMON.BATTLE.RESULT;
using Worker;

public partial class BattleRaidReplayViewController : PageControllerBase<BattleRaidReplayViewController>
{
	public class PageView : PageViewBase
	{
		/// <summary>
		/// Replays every tween under the clear sprite, including inactive ones, every 3 seconds
		/// starting 3 seconds after Start. With no tweens, nothing is scheduled.
		/// </summary>
		private class ClearTweenPlayBehaviour : UnityEngine.MonoBehaviour
		{
			private List<UITweener> tweens ;

			private void Start ( )
			{
				tweens = new List<UITweener> ( this.gameObject.GetComponentsInChildren<UITweener> ( true ) ) ;
				if ( tweens.Count > 0 ) {
					InvokeRepeating ( "PlayTween" , 3f , 3f ) ;
				}
			}

			/// <summary>
			/// Each tween is rewound before playing, so it restarts from its first frame rather
			/// than continuing.
			/// </summary>
			private void PlayTween ( )
			{
				using ( List<UITweener>.Enumerator enumerator = tweens.GetEnumerator ( ) ) {
					while ( enumerator.MoveNext ( ) ) {
						UITweener current = enumerator.Current ;
						current.ResetToBeginning ( ) ;
						current.PlayForward ( ) ;
					}
				}
			}
		}

		private bool isInitialized ;
		private UnityEngine.GameObject pageContainer ;
		private UnityEngine.GameObject itemPrefab ;
		private UnityEngine.GameObject emptyLabel ;
		private UIScrollView compScroll ;
		private UIGrid compGrid ;
		private UnityEngine.GameObject replayTagContainer ;
		private UIToggle replayRecCheck ;

		public override void Init ( IPageController pageController )
		{
			if ( ! isInitialized ) {
				isInitialized = true ;
				pageContainer = pageController.pageContainer ;
				emptyLabel = Utility.FindChild ( pageContainer , "AttSubstituteBgSprite" ) ;
				compScroll = Utility.FindComponentAll<UIScrollView> ( pageContainer , "+100_Scroll View" ) ;
				compGrid = Utility.FindComponentAll<UIGrid> ( compScroll.gameObject ) ;
				replayTagContainer = Utility.FindChild ( pageContainer , "ReplayTagContainer" ) ;
				replayRecCheck = Utility.FindComponentAll<UIToggle> ( replayTagContainer , "Background" ) ;
				if ( itemPrefab == null ) {
					itemPrefab = AssetsManager.instance.LoadResourceFromCache<UnityEngine.GameObject> ( "Prefabs/UI/BattleMenu/BattleRaidReplayListButton" ) ;
				}
			}
			// Runs on every Init, so a reopened page hides the empty-state object until OpenList
			// decides again.
			emptyLabel.SetActive ( false ) ;
		}

		/// <summary>
		/// The returned rows match the order of logs, one row per log. An empty list shows the
		/// empty-state object and returns an empty list.
		/// </summary>
		public List<UnityEngine.GameObject> OpenList ( List<GameServer.Protocol.RaidRoomsLogs.Log> logs )
		{
			NGUIBridge.DestroyGridChildren ( compGrid ) ;
			emptyLabel.SetActive ( logs.Count == 0 ) ;
			List<UnityEngine.GameObject> logItems = new List<UnityEngine.GameObject> ( ) ;
			using ( List<GameServer.Protocol.RaidRoomsLogs.Log>.Enumerator enumerator = logs.GetEnumerator ( ) ) {
				while ( enumerator.MoveNext ( ) ) {
					GameServer.Protocol.RaidRoomsLogs.Log current = enumerator.Current ;
					logItems.Add ( MakeLogItem ( current , compGrid ) ) ;
				}
			}
			compScroll.ResetPositionPlus ( compGrid , string.Empty , null ) ;
			return logItems ;
		}

		/// <summary>
		/// Does nothing if the checkbox was not found during Init. Otherwise the toggle component
		/// and its GameObject are switched together, and the label picks one of two localized keys
		/// by active.
		/// </summary>
		public void SetActiveReplayCheckBox ( bool active )
		{
			if ( replayTagContainer == null ) {
				return ;
			}
			if ( replayRecCheck == null ) {
				return ;
			}
			replayRecCheck.enabled = active ;
			replayRecCheck.gameObject.SetActive ( active ) ;
			NGUIBridge.ChangeLabel ( replayTagContainer , "CheckBoxLabel" , LocalizeManager.Get ( active ? "Raid_019_002" : "Raid_019_003" ) ) ;
		}

		public UIToggle GetReplayCheckBox ( )
		{
			return replayRecCheck ;
		}

		/// <summary>
		/// Builds the row for one battle log. isMine is true when the player owns the boss room,
		/// and in that case the inviter label is left empty.
		/// </summary>
		private UnityEngine.GameObject MakeLogItem ( GameServer.Protocol.RaidRoomsLogs.Log log , UIGrid grid )
		{
			UnityEngine.GameObject logItem ;
			GameServer.Protocol.RAID_BOSS_INFO info ;
			bool isMine ;
			UnityEngine.GameObject obj ;
			RaidMaster m ;
			RaidBossSkinMaster skin ;
			UISlider slider ;
			int i ;
			UnityEngine.GameObject userline ;
			GameServer.Protocol.RAID_BOSS_ROOM_RESULT.UserResult user ;
			logItem = NGUITools.AddChild ( grid.gameObject , itemPrefab ) ;
			info = log.result.raid_boss ;
			isMine = info.owner_user_id == UserSetting.userID ;
			NGUIBridge.ChangeLabel ( logItem , "CountValueLabel" , LocalizeManager.Get ( "Raid_020_001" , Clock.instance.ConvertPastTimeFormatText ( log.battled_at ) ) ) ;
			NGUIBridge.ChangeLabel ( logItem , "InviteLabel" , isMine ? string.Empty : LocalizeManager.Get ( "Raid_005_003" , info.owner_user_name ) ) ;
			// Total damage is shown as a negative value: 1500 becomes -1500, and it is widened to
			// long first so the sign can be applied.
			NGUIBridge.ChangeLabel ( logItem , "DamageLabel" , LocalizeManager.Get ( "Raid_020_004" , - ( long ) log.result.total_damages ) ) ;
			// The new mark shows while is_read is false; the controller sets is_read on the cached
			// logs when the page closes.
			NGUIBridge.ChangeActive ( logItem , "NewMark" , ! log.is_read ) ;
			obj = Utility.FindChild ( logItem , "ClearSprite" ) ;
			if ( obj != null ) {
				// The clear sprite shows only for a dead boss, but the tween replayer is added
				// either way.
				obj.SetActive ( info.status == RaidBossStatus.DEAD ) ;
				obj.AddComponent<PageView.ClearTweenPlayBehaviour> ( ) ;
			}
			// Boss element, icon and level are filled only when the boss id is found in the raid
			// master. Icon and level also need its skin entry; otherwise the prefab's contents
			// stay.
			if ( WorkerMasterData.instance.raidMaster.TryGetValue ( info.mst_raid_boss_id , out m ) ) {
				NGUIBridge.ChangeSprite ( logItem , "RaidBossElementSprite" , BrisanixAttributeDesc.attributeSpriteNames [ m.attr ] ) ;
				if ( WorkerMasterData.instance.raidSkinMaster.TryGetValue ( m.skin_id , out skin ) ) {
					BattleMenuUtility.SetRaidBossSmallIcon ( logItem , "RaidBossSprite" , skin ) ;
					NGUIBridge.ChangeLabel ( logItem , "LvValueLabel" , LocalizeManager.Get ( "Raid_020_002" , m.lv ) ) ;
				}
			}
			// Current and max HP are passed together as the format arguments for the rate label.
			ArrayList arrayList = new ArrayList ( ) ;
			arrayList.Add ( info.hp ) ;
			arrayList.Add ( info.max_hp ) ;
			NGUIBridge.ChangeLabel ( logItem , "DestroyRateLabel" , LocalizeManager.Get ( "Raid_020_003" , arrayList ) ) ;
			slider = Utility.FindComponentAll<UISlider> ( logItem ) ;
			if ( slider != null ) {
				// Casting to float keeps the fraction: hp 250 of max_hp 1000 sets the slider to
				// 0.25.
				slider.value = ( float ) info.hp / ( float ) info.max_hp ;
			}
			// The row has four participant slots, Player1Sprite to Player4Sprite. Slots past the
			// number of user results have their children hidden, so two participants leave slots 3
			// and 4 empty.
			for ( i = 0 ; i < 4 ; i ++ ) {
				userline = Utility.FindChild ( logItem , "Player" + ( i + 1 ) + "Sprite" ) ;
				if ( userline != null ) {
					if ( i < log.result.user_results.Length ) {
						user = log.result.user_results [ i ] ;
						NGUIBridge.ChangeChildrenActive ( userline , true ) ;
						BattleMenuUtility.ChangeFaceIcon ( userline , "PlayerFaceSprite" , "PlayerHairSprite" , user.figure ) ;
						NGUIBridge.ChangeLabel ( userline , "HonorPointValueLabel" , LocalizeManager.Get ( "Raid_020_002" , user.lv ) ) ;
					} else {
						NGUIBridge.ChangeChildrenActive ( userline , false ) ;
					}
				}
			}
			return logItem ;
		}
	}
}
