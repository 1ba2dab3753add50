/*
 * Builds the visible list for the raid ranking page. Init finds and caches the page's labels,
 * scroll view, grid and row prefab once. On every call it blanks the player's own point and rank
 * labels and hides the empty-state object and the Local and World scroll views and bars. OpenList
 * fills the own-score labels, clears the grid and creates one row per ranking entry through
 * MakeUserItem. It returns the attached holder components in list order so the controller can add
 * tap popups. Init must run before OpenList, because OpenList uses the components Init caches.
 */
using System.Collections.Generic;
using TALDAREN;
using GameServer.Protocol;
using static GameServer.Protocol.COMMON.BATTLE.RESULT;

public partial class BattleRaidRankingViewController : PageControllerBase<BattleRaidRankingViewController>
{
	public class PageView : PageViewBase
	{
		/// <summary>
		/// Component attached to each ranking row root. MakeUserItem passes it the row's ranking
		/// record through Setup, and the controller later reads that record back through data to
		/// build the row's popup.
		/// </summary>
		public class ListItemUserHolder : BattleMenuUtility.ListItemHelperComponent<GameServer.Protocol.USER_STATUS_BY_LIST_WITH_RANK_AND_RANK_POINT>
		{
		}

		/// <summary>
		/// Guards the one-time lookups in Init; once true, later Init calls only reset the display.
		/// </summary>
		private bool isInitialized ;
		private UnityEngine.GameObject pageContainer ;
		private UnityEngine.GameObject itemPrefab ;
		private UIScrollView compScroll ;
		private UIGrid compGrid ;
		private UILabel compMyPointLabel ;
		private UILabel compMyRankLabel ;
		private UnityEngine.GameObject emptyLabel ;

		public override void Init ( IPageController pageController )
		{
			if ( ! isInitialized ) {
				isInitialized = true ;
				pageContainer = pageController.pageContainer ;
				// The prefab is loaded from the asset cache only if it is not already held.
				if ( itemPrefab == null ) {
					itemPrefab = AssetsManager.instance.LoadResourceFromCache<UnityEngine.GameObject> ( "Prefabs/UI/BattleMenu/BattleRaidRankingItemButton1" ) ;
				}
				compMyPointLabel = Utility.FindComponentAll<UILabel> ( pageContainer , "BattleRaidMyPointLabel" ) ;
				compMyRankLabel = Utility.FindComponentAll<UILabel> ( pageContainer , "BattleRaidMyRankLabel" ) ;
				compScroll = Utility.FindComponentAll<UIScrollView> ( pageContainer , "+100_Scroll View_Friend" ) ;
				// The grid is searched under the scroll view's own GameObject, so rows added to it
				// are part of the scrolled content.
				compGrid = Utility.FindComponentAll<UIGrid> ( compScroll.gameObject ) ;
				emptyLabel = Utility.FindChild ( pageContainer , "SubstituteBgSprite" ) ;
			}
			// These resets run on every Init, so a reopened page shows blank own-score labels and
			// no empty-state object until OpenList fills them.
			compMyPointLabel.text = string.Empty ;
			compMyRankLabel.text = string.Empty ;
			emptyLabel.SetActive ( false ) ;
			// Only the ranking scroll view found above stays in use; the Local and World views and
			// their bars are switched off each time.
			NGUIBridge.ChangeActive ( pageContainer , "+100_Scroll Bar_Local" , false ) ;
			NGUIBridge.ChangeActive ( pageContainer , "+100_Scroll View_Local" , false ) ;
			NGUIBridge.ChangeActive ( pageContainer , "+100_Scroll View_World" , false ) ;
			NGUIBridge.ChangeActive ( pageContainer , "+100_Scroll Bar_World" , false ) ;
		}

		/// <summary>
		/// Expects Init to have run. An empty users list shows the empty-state object and builds no
		/// rows. A null myRank leaves the rank label blank, while myRankPoint is always shown.
		/// </summary>
		public List<ListItemUserHolder> OpenList ( RaidEventMaster currentEvent , List<GameServer.Protocol.USER_STATUS_BY_LIST_WITH_RANK_AND_RANK_POINT> users , uint? myRank , uint myRankPoint )
		{
			compMyPointLabel.text = LocalizeManager.Get ( "Raid_013_002" , myRankPoint ) ;
			compMyRankLabel.text = ( ! myRank.HasValue ? string.Empty : LocalizeManager.Get ( "Raid_013_006" , myRank.Value ) ) ;
			emptyLabel.SetActive ( users.Count == 0 ) ;
			// Old rows are removed first so that reopening does not append a second copy of the
			// list.
			NGUIBridge.DestroyGridChildren ( compGrid ) ;
			List<ListItemUserHolder> items = new List<ListItemUserHolder> ( ) ;
			using ( List<GameServer.Protocol.USER_STATUS_BY_LIST_WITH_RANK_AND_RANK_POINT>.Enumerator enumerator = users.GetEnumerator ( ) ) {
				while ( enumerator.MoveNext ( ) ) {
					GameServer.Protocol.USER_STATUS_BY_LIST_WITH_RANK_AND_RANK_POINT current = enumerator.Current ;
					items.Add ( MakeUserItem ( current , compGrid ) ) ;
				}
			}
			compScroll.ResetPositionPlus ( compGrid , string.Empty , null ) ;
			return items ;
		}

		/// <summary>
		/// Instantiates one row under the grid and fills it from the record. The player's own row
		/// is marked by activating an extra sprite when its user_id matches the signed-in user.
		/// </summary>
		private ListItemUserHolder MakeUserItem ( GameServer.Protocol.USER_STATUS_BY_LIST_WITH_RANK_AND_RANK_POINT user , UIGrid grid )
		{
			UnityEngine.GameObject itemHolder ;
			UnityEngine.GameObject item ;
			uint rank ;
			USER_STATUS_BY_LIST status ;
			itemHolder = NGUITools.AddChild ( grid.gameObject , itemPrefab ) ;
			item = Utility.FindChild ( itemHolder , "BattleRaidRankingItem" ) ;
			rank = user.rank ;
			status = user.status ;
			NGUIBridge.ChangeActive ( itemHolder , "MyBattleRaidRankingButtonSprite" , status.user_id == UserSetting.userID ) ;
			BattleMenuUtility.SetLeagueIcon ( item , "ItemLeagueSprite" , status.league_id ) ;
			BattleMenuUtility.ChangeFaceIcon ( item , "ItemFaceSprite" , "ItemHairSprite" , ( FIGURE ) status.figure ) ;
			// Ranks 1 to 3 show a medal sprite instead of a number. For example, rank 2 sets the
			// silver sprite, activates it and hides the rank label, while rank 7 leaves the sprite
			// hidden and shows the formatted number.
			switch ( rank )
			{
			case 1 :
				NGUIBridge.ChangeSprite ( item , "ItemRankSprite" , "icon_runk_gold" ) ;
				break ;
			case 2 :
				NGUIBridge.ChangeSprite ( item , "ItemRankSprite" , "icon_runk_silver" ) ;
				break ;
			case 3 :
				NGUIBridge.ChangeSprite ( item , "ItemRankSprite" , "icon_runk_copper" ) ;
				break ;
			}
			NGUIBridge.ChangeActive ( item , "ItemRankSprite" , rank <= 3 ) ;
			NGUIBridge.ChangeLabel ( item , "ItemRankLabel" , LocalizeManager.Get ( "Raid_015_002" , rank ) ) ;
			NGUIBridge.ChangeActive ( item , "ItemRankLabel" , rank > 3 ) ;
			NGUIBridge.ChangeLabel ( item , "ItemLvLabel" , LocalizeManager.Get ( "Raid_014_001" , status.lv ) ) ;
			NGUIBridge.ChangeLabel ( item , "ItemNameLabel" , LocalizeManager.Get ( "Raid_014_002" , status.name ) ) ;
			NGUIBridge.ChangeLabel ( item , "BattleRaidPointLabel" , LocalizeManager.Get ( "Raid_014_004" , user.rank_point ) ) ;
			// Guild widgets are switched both ways: on and filled when status.guild is set, and
			// off when it is null.
			if ( status.guild != null ) {
				NGUIBridge.ChangeActive ( item , "ItemGuildSprite" , true ) ;
				NGUIBridge.ChangeActive ( item , "ItemGuildNameLabel" , true ) ;
				BattleMenuUtility.SetGuildIcon ( item , "ItemGuildSprite" , status.guild.symbol_id ) ;
				NGUIBridge.ChangeLabel ( item , "ItemGuildNameLabel" , LocalizeManager.Get ( "Raid_014_003" , status.guild.name ) ) ;
			} else {
				NGUIBridge.ChangeActive ( item , "ItemGuildSprite" , false ) ;
				NGUIBridge.ChangeActive ( item , "ItemGuildNameLabel" , false ) ;
			}
			// The holder goes on the row root, not the inner item, so the controller reaches the
			// whole row's GameObject through it.
			ListItemUserHolder holder = itemHolder.AddComponent<ListItemUserHolder> ( ) ;
			holder.Setup ( user ) ;
			return holder ;
		}
	}
}
