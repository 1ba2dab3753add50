/*
 * Drives a ranking page that shows league, world and local player, guild and friend rankings in
 * tabbed panels. Open loads the row prefabs, finds the panels and builds one RankingList per
 * ranking, then shows the league panel, or the tutorial panel for a player with no league. Each
 * tab starts a Load coroutine. On first use it waits on a Request coroutine that polls a flag set
 * by the server callback and stores the response in a cache field. The matching RankingList then
 * builds its rows. One static field shared by all lists makes sure only one list's scroll view is
 * active at a time, and Open does not clear the caches or the built lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using TALDAREN;
using TALDAREN.Logic;
using Worker;


/// <summary>
/// Page controller for the rankings. Open does not clear the RankingList objects, caches or prefabs
/// below, so a reopened page reuses data fetched earlier.
/// </summary>
public class RankingController : PageControllerBase<RankingController>
{
	// 最大取得件数
	private static readonly int MAX_FACEBOOK_ACCOUNTS = 100;
	
	// Panel
	private GameObject tutorialPanel = null;
	private GameObject leaguePanel = null;
	private GameObject guildPanel = null;
	private GameObject playerPanel = null;
	private GameObject facebookPanel = null;
	
	/// <summary>
	/// Tab groups are set up in Open from the button names listed here. ClickButton passes every
	/// clicked button to both groups before it matches the name.
	/// </summary>
	private UIButtonsAsTab topTab = new UIButtonsAsTab();
	private List<string> topTabButtons = new List<string>{ "RankingLeagueButton", "RankingPlayerButton", "RankingGuildButton", "RankingFriendButton" };
	
	private UIButtonsAsTab playerRankTab = new UIButtonsAsTab();
	private List<string> playerRankTabButtons = new List<string>{ "PlayerWorldButtonSprite", "PlayerLocalButtonSprite" };
	
	/// <summary>
	/// Selects per-row extras. Only FACEBOOK rows get the last-login display.
	/// </summary>
	private enum RankingType
	{
		LEAGUE,
		WORLD,
		LOCAL,
		GUILD,
		FACEBOOK,
	}
	/// <summary>
	/// Owns one scroll view, one grid and a pair of row prefabs. It builds its rows the first time
	/// it is shown and keeps them as children of the grid.
	/// </summary>
	private class RankingList
	{
		/// <summary>
		/// Shared by every RankingList, so showing one list hides whichever list was shown before
		/// it. This keeps the world and local player lists, which sit in the same panel, from
		/// showing together.
		/// </summary>
		private static RankingList currentRankingList = null;

		private RankingType rankingType;
		private GameObject prefab;
		private GameObject myPrefab;
		private UIGrid grid;
		private UIScrollView scroll;
		private string scrollContainerName = string.Empty;
		
		/// <summary>
		/// Rows in the same order as the array they were built from. The friend image loader reads
		/// a row by the same index as its friend entry.
		/// </summary>
		private List<GameObject> listItems;
		/// <summary>
		/// The scroll position is reset only on the first show, so coming back to a list keeps
		/// where the user had scrolled.
		/// </summary>
		private bool resetted = false;

		public RankingList(RankingType type, GameObject prefab, GameObject myPrefab, UIGrid grid, UIScrollView scroll, string scrollContainerName)
		{
			rankingType = type;
			this.prefab = prefab;
			this.myPrefab = myPrefab;
			this.grid = grid;
			this.scroll = scroll;
			this.scrollContainerName = scrollContainerName;
		}
		
		public List<GameObject> ListItems()
		{
			return listItems;
		}

		// ランキングリスト表示
		public void ShowUsers(GameServer.Protocol.USER_STATUS_BY_LIST_WITH_RANK[] users)
		{
			// If any of the four UI references is null, the call does nothing at all, not even a
			// change of focus.
			if ((prefab != null) && (myPrefab != null) && (grid != null) && (scroll != null)) {
				if (currentRankingList != null) {
					// 現在フォーカスしているランキングを非表示
					currentRankingList.SetActiveScrollView(false);
				}
				// フォーカスを変更
				currentRankingList = this;

				SetActiveScrollView(true);

				// Rows are built only while the grid has no children. A later call with a
				// different array reuses the first rows, so the data shown is fixed by the first
				// call.
				if (grid.transform.childCount == 0) {
					listItems = new List<GameObject>(users.Length);
					foreach (GameServer.Protocol.USER_STATUS_BY_LIST_WITH_RANK user in users) {
						// The player's own row uses myPrefab and every other row uses prefab.
						bool isMyList = (user.status.user_id == TALDAREN.UserSetting.userID);
						GameObject listItem = MakeRankListItem(rankingType, isMyList ? myPrefab : prefab, user.rank, user.status, grid);
						listItems.Add(listItem);
					}
				}
				
				if (!resetted) {
					// スクロール位置の初期化
					scroll.ResetPositionPlus(grid, scrollContainerName, null);
					resetted = true;
				}
			}
		}
		
		// ギルドランキングリスト表示
		public void ShowGuilds(GameServer.Protocol.GuildsRanking.RankInfo[] guilds)
		{
			if ((prefab != null) && (myPrefab != null) && (grid != null) && (scroll != null)) {
				if (currentRankingList != null) {
					// 現在フォーカスしているランキングを非表示
					currentRankingList.SetActiveScrollView(false);
				}
				// フォーカスを変更
				currentRankingList = this;
				
				SetActiveScrollView(true);
				
				// Same build-once rule as ShowUsers. Guild rows always take prefab, and Open
				// creates the guild list with the same prefab in both slots.
				if (grid.transform.childCount == 0) {
					listItems = new List<GameObject>(guilds.Length);
					foreach (GameServer.Protocol.GuildsRanking.RankInfo guild in guilds) {
						bool isMyList = false;
						GameObject listItem = MakeGuildRankListItem(rankingType, isMyList ? myPrefab : prefab, guild, grid);
						listItems.Add(listItem);
					}
				}
				
				if (!resetted) {
					// スクロール位置の初期化
					scroll.ResetPositionPlus(grid, scrollContainerName, null);
					resetted = true;
				}
			}
		}

		// スクロールビューのアクティブ切替
		private void SetActiveScrollView(bool active)
		{
			if (scroll != null) {
				scroll.gameObject.SetActive(active);
				if (scroll.verticalScrollBar != null) {
					scroll.verticalScrollBar.gameObject.SetActive(active);
				}
			}
		}

		// リストアイテム作成
		private GameObject MakeRankListItem(RankingType type, GameObject prefab, uint rank, GameServer.Protocol.USER_STATUS_BY_LIST status, UIGrid grid)
		{
			GameObject obj = grid.gameObject.AddChild(prefab);
			GameObject rankingItem = obj.FindChild("RankingItem");
			
			BattleMenuUtility.SetLeagueIcon(rankingItem, "ItemLeagueSprite", status.league_id);
			BattleMenuUtility.ChangeFaceIcon(rankingItem, "ItemFaceSprite", "ItemHairSprite", (GameServer.Protocol.COMMON.BATTLE.RESULT.FIGURE)status.figure);
			
			// Ranks 1, 2 and 3 get gold, silver and copper sprites with the number label hidden.
			// Rank 4 and up hide the sprite and show the number, so rank 7 shows the
			// Ranking_004_001 text built with 7.
			switch (rank) {
			case 1:
				rankingItem.ChangeSprite("ItemRankSprite", "icon_runk_gold");
				break;
			case 2:
				rankingItem.ChangeSprite("ItemRankSprite", "icon_runk_silver");
				break;
			case 3:
				rankingItem.ChangeSprite("ItemRankSprite", "icon_runk_copper");
				break;
			}
			rankingItem.ChangeActive("ItemRankSprite", rank <= 3);
			
			rankingItem.ChangeLabel("ItemRankLabel", LocalizeManager.Get("Ranking_004_001", rank));
			rankingItem.ChangeActive("ItemRankLabel", rank > 3);
			rankingItem.ChangeLabel("ItemLvLabel", LocalizeManager.Get("Ranking_004_002", status.lv));
			rankingItem.ChangeLabel("ItemNameLabel", LocalizeManager.Get("Ranking_004_003", status.name));
			rankingItem.ChangeLabel("ItemAtkLabel", LocalizeManager.Get("Ranking_004_005", status.attack_win));
			rankingItem.ChangeLabel("ItemDefLabel", LocalizeManager.Get("Ranking_004_006", status.defense_win));
			rankingItem.ChangeLabel("ItemHonorLabel", LocalizeManager.Get("Ranking_004_007", status.honor_point));
			
			// The guild icon and name are shown only when the player belongs to a guild.
			if (status.guild != null) {
				rankingItem.ChangeActive("ItemGuildSprite", true);
				rankingItem.ChangeActive("ItemGuildNameLabel", true);
				BattleMenuUtility.SetGuildIcon(rankingItem, "ItemGuildSprite", status.guild.symbol_id);
				rankingItem.ChangeLabel("ItemGuildNameLabel", LocalizeManager.Get("Ranking_004_010", status.guild.name));
			} else {
				rankingItem.ChangeActive("ItemGuildSprite", false);
				rankingItem.ChangeActive("ItemGuildNameLabel", false);
			}
			// On friend rows, other players show their last login time, and the player's own row
			// hides the base sprite for it.
			if (type == RankingType.FACEBOOK) {
				// 友達リスト専用なら表示
				bool isOtherUser = (status.user_id != TALDAREN.UserSetting.userID);
				if (isOtherUser) {
					rankingItem.ChangeActive("LastLoginBaseSprite", true);
					rankingItem.ChangeLabel("ItemLastloginTimeLabel", Clock.instance.ConvertPastTimeFormatText(status.login_at));
				} else {
					rankingItem.ChangeActive("LastLoginBaseSprite", false);
				}
			}

			// ユーザ情報ダイアログを開く
			if (status.user_id != TALDAREN.UserSetting.userID) {
				var boxCollider = rankingItem.FindComponentAll<BoxCollider>();
				var miniPopup = boxCollider.gameObject.AddComponent<MiniPopupDialogMaker>();
				
				// The values are copied into locals so the lambdas keep this row's ids. guildId is
				// empty for a player without a guild.
				string userId = status.user_id;
				string userName = status.name;
				string guildId = (status.guild != null) ? status.guild.id : string.Empty;

				miniPopup.dialogMaker = () => {
					return new GuildFriendInfoDialog(userId, userName, guildId);
				};
				// Each popup button leads elsewhere. Profile opens the profile page with this page
				// as its back target. Visit loads the view room scene for this user. Message opens
				// the friend message UI and closes this page. Friend sends a friend request
				// through this controller. Guild info opens that guild with this page as its back
				// target.
				miniPopup.dialogCallback = (string buttonName) => {
					switch (buttonName)  {
					case "ProfileButton":
						MyPageProfileController.instance.oneTimeBeforePageController = RankingController.instance;
						MyPageProfileController.instance.Open (userId);
						break;
					case "VisitButton":
						GameInfoBrisanix.instance.viewRoomTargetUserId = userId;
						BrisanixSceneChangeManager.instance.LoadLevel (Scene.ViewRoom);
						break;
					case "MessageButton":
						GameInfoBrisanix.instance.SetFriendMessageTargetUser (userId, userName);
						GlobalChatUITweenController.instance.ForceShowFriendMessageUI ();
						
						// ランキング画面を閉じる
						RankingController.instance.Close ();
						break;
					case "FriendButton":
						RankingController.instance.FriendsApply (userId, userName);
						break;
					case "GuildInfoButton":
						GuildController.instance.oneTimeBeforePageController = RankingController.instance;
						GuildController.instance.OpenInfo (guildId);
						break;
					}
				};
			}

			return obj;
		}
		
		// リストアイテム作成
		private GameObject MakeGuildRankListItem(RankingType type, GameObject prefab, GameServer.Protocol.GuildsRanking.RankInfo guild, UIGrid grid)
		{
			GameObject obj = grid.gameObject.AddChild(prefab);
			GameObject rankingItem = obj.FindChild("RankingItem");

			uint rank = guild.rank;
			switch (rank) {
			case 1:
				rankingItem.ChangeSprite("ItemRankSprite", "icon_runk_gold");
				break;
			case 2:
				rankingItem.ChangeSprite("ItemRankSprite", "icon_runk_silver");
				break;
			case 3:
				rankingItem.ChangeSprite("ItemRankSprite", "icon_runk_copper");
				break;
			}
			rankingItem.ChangeActive("ItemRankSprite", rank <= 3);
			
			rankingItem.ChangeActive("ItemRankLabel", rank > 3);
			rankingItem.ChangeLabel("ItemRankLabel", LocalizeManager.Get("Ranking_004_001", guild.rank));
			BattleMenuUtility.SetGuildIcon(rankingItem, "ItemGuildSprite", guild.symbol_id);
			rankingItem.ChangeLabel("ItemGuildNameLabel", LocalizeManager.Get("Ranking_004_010", guild.name));
			rankingItem.ChangeLabel("ItemGuildMemNumLabel", LocalizeManager.Get("Ranking_004_011", guild.member_num, WorkerMasterData.instance.constants.guild_member_max));
			rankingItem.ChangeLabel("ItemHonorPtLabel", LocalizeManager.Get("Ranking_004_012", guild.honor_point));
			
			var boxCollider = rankingItem.FindComponentAll<BoxCollider>();
			var g = boxCollider.gameObject.AddComponent<OpenGuildInfo>();
			g.guildId = guild.guild_id;
			
			return obj;
		}
		
		/// <summary>
		/// NGUI sends OnClick to the collider's object when the row is tapped. A null or empty
		/// guild id does nothing.
		/// </summary>
		private class OpenGuildInfo : MonoBehaviour
		{
			public string guildId { get; set; }
			
			private void OnClick()
			{
				if (!string.IsNullOrEmpty(guildId)) {
					GuildController.instance.oneTimeBeforePageController = RankingController.instance;
					GuildController.instance.OpenInfo (guildId);
				}
			}
		}
	}

	// プレイヤーランキング表示モード
	private enum PlayerRankingMode
	{
		World,
		Local,
	}

	/// <summary>
	/// One list per ranking, created once in Open and kept for later opens.
	/// </summary>
	private RankingList leagueRanking;
	private RankingList worldRanking;
	private RankingList localRanking;
	private RankingList guildRanking;
	private RankingList facebookRanking;
	/// <summary>
	/// Chooses which of the two player lists LoadPlayersRanking shows. Open resets it to World each
	/// time.
	/// </summary>
	private PlayerRankingMode playerRankingMode = PlayerRankingMode.World;

	// 取得した情報
	private GameServer.Protocol.UserLeaguesRanking.Response leagueRankingCache = null;
	private GameServer.Protocol.PlayersRanking.Response playerRankingCache = null;
	private GameServer.Protocol.GuildsRanking.Response guildRankingCache = null;
	private GameServer.Protocol.FacebookAccountsRanking.Response facebookAccountsRankingCache = null;
	/// <summary>
	/// Friend entries sorted from highest to lowest honor point. The list is built once from the
	/// first successful friend response and is indexed by both the rows and the image loader.
	/// </summary>
	private List<GameServer.Protocol.FacebookAccountsRanking.USER_STATUS_BY_LIST_WITH_FACEBOOK_ID> facebookUserList = null;

	// ランキングリストPrefab（初期化時に1度取得）
	private GameObject listItemPrefab = null;
	/// <summary>
	/// Each prefab is loaded in Open only while its field is still null.
	/// </summary>
	private GameObject myListItemPrefab = null;
	private GameObject guildItemPrefab = null;
	private GameObject facebookListItemPrefab = null;
	
	// リーグ所属しているか
	private bool IsInLeague()
	{
		BrisanixLogicPlayerData playerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
		return playerData.league_id != 0;
	}

	// フレンド申請
	private void FriendsApply (string userId, string userName)
	{
		StartCoroutine(FriendController.instance.WaitRequestFriendsApply (userId, userName));
	}
	
	// リーグ順位表示
	private IEnumerator LoadLeagueRanking()
	{
		if (leagueRankingCache == null) {
			BrisanixGameSystemManager.instance.StartLoadSpinner (true);
			
			// 順位取得
			yield return StartCoroutine(RequestLeagueRanking());
			
			BrisanixGameSystemManager.instance.StopLoadSpinner();
		}
		
		leaguePanel.SetActive(true);
		if (leagueRankingCache != null) {
			// リストアイテム表示
			leagueRanking.ShowUsers(leagueRankingCache.group_users);
		}
		
		BrisanixLogicPlayerData playerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
		Clock clock = Clock.instance;
		ulong now = (ulong)clock.GetTime();
		string periodEnd = string.Empty;
		// Time left is passed as seconds. A period_end_at 1000 seconds ahead gives 1000, and an
		// end 60 seconds in the past gives -60. With no response the label gets an empty string.
		if (leagueRankingCache == null) {
			periodEnd = string.Empty;
		} else if (leagueRankingCache.period_end_at >= now) {
			periodEnd = clock.ConvertShieldFormatText((int)(leagueRankingCache.period_end_at - now));
		} else {
			periodEnd = clock.ConvertShieldFormatText(-(int)(now - leagueRankingCache.period_end_at));
		}

		leaguePanel.ChangeLabel("LeagueTimeLimitLabel", LocalizeManager.Get("Ranking_002_003", periodEnd));
		leaguePanel.ChangeActive("LeagueEventLabel", false);

		leaguePanel.ChangeLabel("LeagueNameLabel", LocalizeManager.Get("Ranking_002_007", LocalizeManager.Get("League_Name_"+playerData.league_id)));
		BattleMenuUtility.SetLeagueIcon(leaguePanel, "LeagueIcon1Sprite", playerData.league_id);
		
		// Finds the master row whose id equals the player's league_id.
		LeagueMaster nowLeague = null;
		foreach (int key in WorkerMasterData.instance.leagueMaster.Keys) {
			LeagueMaster m = WorkerMasterData.instance.leagueMaster[key];
			if (m.id == (long)playerData.league_id) {
				nowLeague = m;
				break;
			}
		}
		
		// The next league is the one with the lowest belong_honor_point above the current
		// league's. With thresholds 500, 1000, 2000 and 3000 and the player in the 1000 league, it
		// picks 2000, and the point label shows 1000 to 1999.
		LeagueMaster nextLeague = null;
		foreach (int key in WorkerMasterData.instance.leagueMaster.Keys) {
			LeagueMaster m = WorkerMasterData.instance.leagueMaster[key];
			if (m.belong_honor_point > nowLeague.belong_honor_point) {
				if ((nextLeague == null) || (nextLeague.belong_honor_point > m.belong_honor_point)) {
					nextLeague = m;
				}
			}
		}
		
		if (nextLeague != null) {
			leaguePanel.ChangeLabel("LeagueNextLeagueNameLabel", LocalizeManager.Get("Ranking_002_007", LocalizeManager.Get("League_Name_"+nextLeague.id)));
			BattleMenuUtility.SetLeagueIcon(leaguePanel, "LeagueIcon2Sprite", (uint)nextLeague.id);
			leaguePanel.ChangeLabel("LeaguePoint_Label", LocalizeManager.Get("Ranking_002_002", nowLeague.belong_honor_point, nextLeague.belong_honor_point - 1));
		} else {
			leaguePanel.ChangeLabel("LeagueNextLeagueNameLabel", LocalizeManager.Get("Ranking_002_008"));
			BattleMenuUtility.SetLeagueIcon(leaguePanel, "LeagueIcon2Sprite", 0);
			leaguePanel.ChangeLabel("LeaguePoint_Label", LocalizeManager.Get("Ranking_002_002", nowLeague.belong_honor_point, string.Empty));
		}
	}
	
	// 個人順位表示
	private IEnumerator LoadPlayersRanking()
	{
		if (playerRankingCache == null) {
			BrisanixGameSystemManager.instance.StartLoadSpinner (true);
			
			// 順位取得
			yield return StartCoroutine(RequestPlayersRanking());
			
			BrisanixGameSystemManager.instance.StopLoadSpinner();
			
			if (playerRankingCache != null) {
				playerPanel.ChangeLabel("PlayerWorldButtonLabel", LocalizeManager.Get("Ranking_006_001"));
				playerPanel.ChangeLabel("PlayerLocalButtonLabel", LocalizeManager.Get("Ranking_006_002", playerRankingCache.country_code));
			}
		}
		
		playerPanel.SetActive(true);
		if (playerRankingCache != null) {
			// Shows the list for the current mode. The World and Local buttons change the mode
			// later in ClickButton.
			if (playerRankingMode == PlayerRankingMode.World) {
				// 全地域リストアイテム表示
				worldRanking.ShowUsers(playerRankingCache.worlds);
			} else if (playerRankingMode == PlayerRankingMode.Local) {
				// 自地域リストアイテム表示
				localRanking.ShowUsers(playerRankingCache.locals);
			}
		}
	}
	
	// ギルド順位表示
	private IEnumerator LoadGuildsRanking()
	{
		if (guildRankingCache == null) {
			BrisanixGameSystemManager.instance.StartLoadSpinner (true);

			// 順位取得
			yield return StartCoroutine(RequestGuildsRanking());
			
			BrisanixGameSystemManager.instance.StopLoadSpinner();
		}
		
		guildPanel.SetActive(true);
		if (guildRankingCache != null) {
			// ギルドランキングリスト表示
			guildRanking.ShowGuilds(guildRankingCache.ranking);
		}
	}
	
	// 友達ランキング表示
	private IEnumerator LoadFacebookRanking()
	{
		bool isFacebookLogin = SocialNetworkSystemnsManager.instance.IsFacebookLogin();

		if ((facebookAccountsRankingCache == null) && isFacebookLogin) {
			BrisanixGameSystemManager.instance.StartLoadSpinner (true);
			
			// FBアカウント取得
			yield return StartCoroutine(RequestFacebookRanking());
			
			BrisanixGameSystemManager.instance.StopLoadSpinner();
		}
		
		facebookPanel.SetActive(true);
		// Friend entries become ranked entries by their sorted position. List index i gets rank i
		// + 1, so the highest honor point gets rank 1.
		if (facebookUserList != null) {
			GameServer.Protocol.USER_STATUS_BY_LIST_WITH_RANK[] users = new GameServer.Protocol.USER_STATUS_BY_LIST_WITH_RANK[facebookUserList.Count];
			for (int i = 0; i < facebookUserList.Count; i++) {
				users[i] = new GameServer.Protocol.USER_STATUS_BY_LIST_WITH_RANK();
				users[i].status = facebookUserList[i].status;
				users[i].rank = (uint)(i + 1);
			}
			// 友達リストアイテム表示
			facebookRanking.ShowUsers(users);

			// Friend pictures start loading from index 0 once the rows exist.
			StartCoroutine(LoadFacebookFacebookImage(0));
		}

		// The substitute background covers the panel only when the player is not logged in.
		facebookPanel.ChangeActive("SubstituteBgSprite", !isFacebookLogin);
		facebookPanel.ChangeLabel("SubstituteLabel", LocalizeManager.Get("Ranking_007_001"));
	}
	
	// 友達ランキング表示(Facebook画像)
	private IEnumerator LoadFacebookFacebookImage(int index)
	{
		if ((facebookUserList == null) || (index >= facebookUserList.Count) || 
		    (facebookRanking.ListItems() == null) || (index >= facebookRanking.ListItems().Count)) {
			yield break;
		}
		
		yield return StartCoroutine(SocialNetworkSystemnsManager.instance.LoadFacebookFrindsImage (facebookUserList[index].facebook_id, (Texture2D tex) => {
			// 画像表示
			GameObject obj = facebookRanking.ListItems()[index];
			// A null texture leaves the no-image sprite visible on that row.
			if ((tex != null) && (obj != null)) {
				var sprite = obj.FindComponentAll<UITexture>("ItemSNSSprite");
				if (sprite != null) {
					sprite.mainTexture = tex;
					obj.ChangeActive("ItemSNSNoimageSprite", false);
				}
			}
		}));
		
		StartCoroutine(LoadFacebookFacebookImage(index + 1));
	}
	
	// リーグ順位取得
	private IEnumerator RequestLeagueRanking()
	{
		bool finish = false;
		
		GameServer.Protocol.UserLeaguesRanking.Request request = new GameServer.Protocol.UserLeaguesRanking.Request();
		BrisanixLogicPlayerData playerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
		request.period_id = playerData.league_period_id;
		
		BrisanixServiceManager.service.gsConnection.UserLeaguesRanking(request, new AsyncCallback<GameServer.Protocol.UserLeaguesRanking.Response> ((GameServer.Protocol.UserLeaguesRanking.Response response, AsyncRequestError err) =>	{
			finish = true;
			if (err == AsyncRequestError.SUCCESS) {
				leagueRankingCache = response;
			} else {
				leagueRankingCache = null;
			}
		}));
		
		while (!finish) {
			yield return null;
		}
	}
	
	// 個人順位取得
	private IEnumerator RequestPlayersRanking()
	{
		bool finish = false;

		GameServer.Protocol.PlayersRanking.Request request = new GameServer.Protocol.PlayersRanking.Request();
		
		BrisanixServiceManager.service.gsConnection.PlayersRanking(request, new AsyncCallback<GameServer.Protocol.PlayersRanking.Response> ((GameServer.Protocol.PlayersRanking.Response response, AsyncRequestError err) =>	{
			finish = true;
			if (err == AsyncRequestError.SUCCESS) {
				playerRankingCache = response;
			} else {
				playerRankingCache = null;
			}
		}));
		
		while (!finish) {
			yield return null;
		}
	}
	
	// ギルド順位取得
	private IEnumerator RequestGuildsRanking()
	{
		bool finish = false;
		GameServer.Protocol.GuildsRanking.Request request = new GameServer.Protocol.GuildsRanking.Request();
		
		BrisanixServiceManager.service.gsConnection.GuildsRanking(request, new AsyncCallback<GameServer.Protocol.GuildsRanking.Response> ((GameServer.Protocol.GuildsRanking.Response response, AsyncRequestError err) =>	{
			finish = true;
			if (err == AsyncRequestError.SUCCESS) {
				guildRankingCache = response;
			} else {
				guildRankingCache = null;
			}
		}));
		
		while (!finish) {
			yield return null;
		}
	}

	// 友達順位取得
	private IEnumerator RequestFacebookRanking()
	{
		// FacebookIDを取得
		List<string> facebookAccountIds = SocialNetworkSystemnsManager.instance.GetFacebookFriendLists();
		if (facebookAccountIds == null || facebookAccountIds.Count == 0) {
			// 友達なし
			yield break;
		}

		bool finish = false;

		GameServer.Protocol.FacebookAccountsRanking.Request request = new GameServer.Protocol.FacebookAccountsRanking.Request();
		request.facebook_ids = new string[Mathf.Min(MAX_FACEBOOK_ACCOUNTS, facebookAccountIds.Count)];
		facebookAccountIds.CopyTo(0, request.facebook_ids, 0, request.facebook_ids.Length);
		
		BrisanixServiceManager.service.gsConnection.FacebookAccountsRanking(request, new AsyncCallback<GameServer.Protocol.FacebookAccountsRanking.Response> ((GameServer.Protocol.FacebookAccountsRanking.Response response, AsyncRequestError err) =>	{
			finish = true;
			if (err == AsyncRequestError.SUCCESS) {
				facebookAccountsRankingCache = response;
			} else {
				facebookAccountsRankingCache = null;
			}
		}));
		
		while (!finish) {
			yield return null;
		}
		
		// リストをソート
		if (facebookAccountsRankingCache != null &&
		    facebookUserList == null) {
			facebookUserList = new List<GameServer.Protocol.FacebookAccountsRanking.USER_STATUS_BY_LIST_WITH_FACEBOOK_ID>(facebookAccountsRankingCache.facebook_friends);
			facebookUserList.Sort (delegate(GameServer.Protocol.FacebookAccountsRanking.USER_STATUS_BY_LIST_WITH_FACEBOOK_ID a, GameServer.Protocol.FacebookAccountsRanking.USER_STATUS_BY_LIST_WITH_FACEBOOK_ID b) {
				// Comparing b to a sorts by honor point from high to low. List.Sort is not stable,
				// so friends with equal points have no set order.
				return b.status.honor_point.CompareTo(a.status.honor_point);
			});
		}
	}	
	
	/// <summary>
	/// Runs on each open. It loads the prefabs once, looks up the panels again and creates each
	/// RankingList once. It then sets up both tab groups, builds the tutorial once and shows the
	/// league panel.
	/// </summary>
	public override void Open()
	{
		base.Open();

		// リストアイテム
		if (listItemPrefab == null) {
			listItemPrefab = AssetsManager.instance.LoadResourceFromCache("Prefabs/UI/Ranking/RankingItemButton1") as GameObject;
		}
		if (myListItemPrefab == null) {
			myListItemPrefab = AssetsManager.instance.LoadResourceFromCache("Prefabs/UI/Ranking/RankingItemButton2") as GameObject;
		}
		if (guildItemPrefab == null) {
			guildItemPrefab = AssetsManager.instance.LoadResourceFromCache("Prefabs/UI/Ranking/RankingItemButton3") as GameObject;
		}
		if (facebookListItemPrefab == null) {
			facebookListItemPrefab = AssetsManager.instance.LoadResourceFromCache("Prefabs/UI/Ranking/RankingItemButton5") as GameObject;
		}
		
		// 初期化
		playerRankingMode = PlayerRankingMode.World;

		// Panel
		guildPanel = pageContainer.FindChild("GuildContainer");
		leaguePanel = pageContainer.FindChild("LeagueContainer");
		playerPanel = pageContainer.FindChild("PlayerContainer");
		facebookPanel = pageContainer.FindChild("FriendContainer");

		// ランキングリスト
		if (leagueRanking == null) {
			// League rows sit in the panel's own grid, while the other lists look for their grid
			// under their scroll view. Only the world and local lists pass ScrollContainer to the
			// scroll reset.
			UIScrollView scroll = leaguePanel.FindComponentAll<UIScrollView>("+100_Scroll View");
			UIGrid grid = leaguePanel.FindComponentAll<UIGrid>("Grid");
			leagueRanking = new RankingList(RankingType.LEAGUE, listItemPrefab, myListItemPrefab, grid, scroll, string.Empty);
		}
		if (worldRanking == null) {
			UIScrollView scroll = playerPanel.FindComponentAll<UIScrollView>("+100_Scroll View_World");
			UIGrid grid = scroll.gameObject.FindComponentAll<UIGrid>("Grid");
			worldRanking = new RankingList(RankingType.WORLD, listItemPrefab, myListItemPrefab, grid, scroll, "ScrollContainer");
		}
		if (localRanking == null) {
			UIScrollView scroll = playerPanel.FindComponentAll<UIScrollView>("+100_Scroll View");
			UIGrid grid = scroll.gameObject.FindComponentAll<UIGrid>("Grid");
			localRanking = new RankingList(RankingType.LOCAL, listItemPrefab, myListItemPrefab, grid, scroll, "ScrollContainer");
		}
		if (guildRanking == null) {
			UIScrollView scroll = guildPanel.FindComponentAll<UIScrollView>("+100_Scroll View");
			UIGrid grid = scroll.gameObject.FindComponentAll<UIGrid>("Grid");
			guildRanking = new RankingList(RankingType.GUILD, guildItemPrefab, guildItemPrefab, grid, scroll, string.Empty);
		}
		if (facebookRanking == null) {
			UIScrollView scroll = facebookPanel.FindComponentAll<UIScrollView>("+100_Scroll View");
			UIGrid grid = scroll.gameObject.FindComponentAll<UIGrid>("Grid");
			facebookRanking = new RankingList(RankingType.FACEBOOK, facebookListItemPrefab, facebookListItemPrefab, grid, scroll, string.Empty);
		}

		topTab.Setup(topTabButtons.ConvertAll<UIButton>(name => {
			return pageContainer.FindComponentAll<UIButton>(name);
		}), null);
		playerRankTab.Setup(playerRankTabButtons.ConvertAll<UIButton>(name => {
			return pageContainer.FindComponentAll<UIButton>(name);
		}), null);
		
		// チュートリアル
		if (tutorialPanel == null) {
			// Each of the six league names takes the lowest belong_honor_point among master rows
			// whose league_class_id is its index plus 1, so Bronze uses class 1 and Chaos uses
			// class 6. A class with no rows shows 0. The honor point label holds the value from
			// the first open.
			tutorialPanel = pageContainer.FindChild("TutorialContainer");
			
			string[] leagueNames = new string[] { "Bronze", "Silver", "Gold", "Emerald", "Crystal", "Chaos" };
			List<LeagueMaster> leagueList = new List<LeagueMaster> (WorkerMasterData.instance.leagueMaster.Values);
			leagueList.Sort (delegate(LeagueMaster a, LeagueMaster b) {
				return a.belong_honor_point.CompareTo(b.belong_honor_point);
			});
			for (int i = 0; i < leagueNames.Length; i++) {
				List<LeagueMaster> trgList = leagueList.FindAll(league => league.league_class_id == i + 1);
				tutorialPanel.ChangeLabel(leagueNames[i]+"PointLabel", LocalizeManager.Get("Ranking_003_008", trgList.Count > 0 ? trgList[0].belong_honor_point : 0));
			}
			
			BrisanixLogicPlayerData playerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
			tutorialPanel.ChangeLabel("HonorPointLabel", LocalizeManager.Get ("Ranking_003_013", playerData.honor_point));
		}
		
		// リーグ順位表示
		OpenLeaguePanel();
	}

	void OpenTutorialPanel()
	{
		// The back button appears only for players in a league, since Undo from the tutorial then
		// goes to the league panel.
		CloseAllPanel();
		tutorialPanel.SetActive(true);
		pageContainer.ChangeActive("BackButton", IsInLeague());
	}
	
	void OpenLeaguePanel()
	{
		// Players without a league get the tutorial panel instead.
		if (IsInLeague()) {
			CloseAllPanel();
			
			// リーグ順位表示
			StartCoroutine(LoadLeagueRanking());
		} else {
			OpenTutorialPanel();
		}
	}
	
	void OpenGuildPanel()
	{
		CloseAllPanel();

		// ギルド順位表示
		StartCoroutine(LoadGuildsRanking());
	}
	
	void OpenPlayerPanel()
	{
		CloseAllPanel();
		
		// 個人順位表示
		StartCoroutine(LoadPlayersRanking());
	}
	
	void OpenFacebookPanel()
	{
		CloseAllPanel();

		// 友達ランキング表示
		StartCoroutine(LoadFacebookRanking());
	}

	void CloseAllPanel()
	{
		// Hides every panel and the back button before the caller shows a single panel.
		tutorialPanel.SetActive(false);
		leaguePanel.SetActive(false);
		guildPanel.SetActive(false);
		playerPanel.SetActive(false);
		facebookPanel.SetActive(false);
		pageContainer.ChangeActive("BackButton", false);
	}
	
	override protected void CloseCommon()
	{
		base.CloseCommon();
	}

	override public void OnBackPage()
	{
		base.OnBackPage();
	}
	public override void Undo()
	{
		// From the tutorial, a player in a league goes back to the league panel. Every other case
		// is left to the base page's undo.
		if (tutorialPanel.activeInHierarchy && IsInLeague()) {
			// リーグ順位表示
			OpenLeaguePanel();
		}
		else
		{
			base.Undo();
		}
	}
	
	override public void ClickButton(UIButton uiButton)
	{
		// Both tab groups receive every click before the name is matched.
		topTab.SelectTab(uiButton);
		playerRankTab.SelectTab(uiButton);
		
		switch (uiButton.name)
		{
		case "RankingCloseButton":
			Close();
			break;

		case "BackButton":
			Undo();
			break;

		case "RankingLeagueButton":
			OpenLeaguePanel();
			break;
		case "RankingGuildButton":
			OpenGuildPanel();
			break;
		case "RankingPlayerButton":
			OpenPlayerPanel();
			break;
		case "RankingFriendButton":
			OpenFacebookPanel();
			break;
		case "RewardButtonSprite":
			RankingRewardController.instance.Open();
			break;
		case "InfomationButtonSprite":
			OpenTutorialPanel();
			break;
		
		case "PlayerWorldButtonSprite":
			// The player sub-tabs act only once the player ranking has been fetched. ShowUsers
			// hides the other player list through the shared focus.
			if (playerRankingCache != null) {
				playerRankingMode = PlayerRankingMode.World;
				// 全地域リストアイテム表示
				worldRanking.ShowUsers(playerRankingCache.worlds);
			}
			break;

		case "PlayerLocalButtonSprite":
			if (playerRankingCache != null) {
				playerRankingMode = PlayerRankingMode.Local;
				// 自地域リストアイテム表示
				localRanking.ShowUsers(playerRankingCache.locals);
			}
			break;
		}
	}
}
