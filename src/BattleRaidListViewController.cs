/*
 * Shows a raid's member list as a page of rows, each opening a small popup for other players.
 * OpenList stores the server response, resets the sort to login time, opens the page, prepares the
 * view and starts WaitOpen. WaitOpen sorts the stored members, has PageView rebuild every row,
 * then attaches a popup to each row. The sort button flips currentSortType and reruns WaitOpen on
 * the same stored response, so OpenList or Open must run before any click. Popup buttons lead to
 * the profile, room visit, messaging, friend request or guild info.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameServer.Protocol;
using GameServer.Protocol.COMMON;
using TALDAREN;
using TALDAREN.Logic;
using GameServer.Protocol.COMMON.BATTLE;

public class BattleRaidListViewController : PageControllerBase<BattleRaidListViewController>
{
	private PageView view = new PageView();
	private RaidsMembers.Response currentMembers;
	private MemberSortType currentSortType;

	private static Dictionary<string, int> but;

	private static Dictionary<string, int> buu;

	/// <summary>
	/// The login key is the elapsed time since login, so an ascending sort puts recent logins
	/// first: with now 1000, logins at 990 and 900 give keys 10 and 100, and the 990 member comes
	/// first.
	/// </summary>
	private IEnumerator WaitOpen()
	{
		if (currentSortType == MemberSortType.LoginTime)
		{
			long nowTime = Clock.instance.GetTime();

			// 最終ログイン順でソートする
			// lastloginはunsigned intなので引き算するとおかしくなる
			currentMembers.members = currentMembers.members.StableSortBy(member => (int)(nowTime - (long)member.status.login_at));
		}
		else if (currentSortType == MemberSortType.BattleNum)
		{
			// 対戦回数順でソートする
			currentMembers.members = currentMembers.members.StableSortBy(member => -(int)member.battle_num);
		}

		// The view builds one row per member in list order, so list[i] pairs with members[i] only
		// because the sorted list is assigned back before this call.
		var list = view.OpenList(currentMembers.members, currentSortType, currentMembers.member_max);

		for(int i = 0; i < currentMembers.members.Count; i++)
		{
			var listItem = list[i];
			var member = currentMembers.members[i];
			AddMiniDialogComponent(listItem, member.status);
		}

		yield break;
	}

	/// <summary>
	/// Takes the row's collider object and adds a popup maker to it, whose button callback decides
	/// where a tap leads.
	/// </summary>
	private void AddMiniDialogComponent(GameObject container, USER_STATUS_BY_LIST status)
	{
		// 自分だったら出さない
		if (status.user_id == UserSetting.userID)
			return;

		var boxCollider = container.FindComponentAll<BoxCollider>();
		var miniPopup = boxCollider.gameObject.AddComponent<MiniPopupDialogMaker>();

		// miniPopup用の変数束を準備
		string userId = status.user_id;		
		string userName = status.name;
		// A member without a guild gets an empty guild id.
		string guildId = status.guild != null ? status.guild.id : string.Empty;

		// ポップアップを押した時のダイアログ
		miniPopup.dialogMaker = () =>
		{
			return new GuildFriendInfoDialog(userId, userName, guildId);
		};

		// ポップアップが押された時に何をするか
		miniPopup.dialogCallback = buttonName =>
		{
			switch (buttonName)
			{
				case "ProfileButton":
					// Setting this page as the one to return to makes closing the profile or guild
					// page come back here.
					MyPageProfileController.instance.oneTimeBeforePageController = this;
					MyPageProfileController.instance.Open(userId);
					break;

				case "VisitButton":
					GameInfoBrisanix.instance.viewRoomTargetUserId = userId;
					BrisanixSceneChangeManager.instance.LoadLevel(Scene.ViewRoom);
					break;

				case "MessageButton":
					GameInfoBrisanix.instance.SetFriendMessageTargetUser(userId, userName);
					GlobalChatUITweenController.instance.ForceShowFriendMessageUI();
					// The message UI is shown over the game, so this page closes.
					Close();
					break;

				case "FriendButton":
					FriendsApply(userId, userName);
					break;

				case "GuildInfoButton":
					GuildController.instance.oneTimeBeforePageController = this;
					GuildController.instance.OpenInfo(guildId);
					break;
			}
		};
	}

	/// <summary>
	/// The friend request runs as a coroutine on this page's own component.
	/// </summary>
	private void FriendsApply(string userId, string userName)
	{
		var wait = FriendController.instance.WaitRequestFriendsApply(userId, userName);
		StartCoroutine(wait);
	}

	//-------------------------------------------

	public override void Open ()
	{
		// An empty member list rather than null, so the page still opens and shows the empty label.
		OpenList(new RaidsMembers.Response { members = new List<USER_STATUS_BY_LIST_WITH_BATTLE_NUM>() });
	}

	/// <summary>
	/// Every open starts again from login-time order, whatever sort was chosen before.
	/// </summary>
	public void OpenList(RaidsMembers.Response response)
	{
		BattleMenuManager.SetActiveBattleMenu(this);

		currentSortType = MemberSortType.LoginTime;
		currentMembers = response;
		// base.Open runs before view.Init, and view.Init reads the page container from this
		// controller.
		base.Open();

		view.Init(this);

		StartCoroutine(WaitOpen());
	}

	protected override void CloseCommon ()
	{
		base.CloseCommon ();
	}

	public override void OnBackPage ()
	{
		// Returning from a child page marks this page as the active battle menu again, as OpenList
		// does.
		BattleMenuManager.SetActiveBattleMenu(this);
		base.OnBackPage ();
	}

	public override void OnExitFromChildPage (){
		base.OnExitFromChildPage ();
	}

	public override void Undo ()
	{
		base.Undo ();
	}

	public override void ClickButton (UIButton uiButton)
	{
		switch(uiButton.name)
		{
		case "CloseButton":
			Close();
			break;

		case "BackButton":
			Back();
			break;

		// Toggles between the two sort types and rebuilds the whole list from the stored response;
		// no new server request is made.
		case "RaidListButtonSprite":
			{
				// ソートタイプをトグルして再ソートさせる
				switch (currentSortType)
				{
				case MemberSortType.LoginTime:
					currentSortType = MemberSortType.BattleNum;
					StartCoroutine(WaitOpen());
					break;

				case MemberSortType.BattleNum:
					currentSortType = MemberSortType.LoginTime;
					StartCoroutine(WaitOpen());
					break;
				}
			}
			break;
		}
	}

	public enum MemberSortType
	{
		LoginTime,
		BattleNum,
	}

	//-------------------------------------------
	// View
	//-------------------------------------------

	public class PageView : PageViewBase
	{
		/// <summary>
		/// The lookups run only on the first call, so later opens reuse the cached prefab and
		/// components.
		/// </summary>
		public override void Init(IPageController pageController)
		{
			if(!isInitialized)
			{
				isInitialized = true;

				pageContainer = pageController.pageContainer;
				if(itemPrefab==null)
				{
					itemPrefab = AssetsManager.instance.LoadResourceFromCache<GameObject>("Prefabs/UI/BattleMenu/BattleRaidListButton");
				}

				emptyLabel = pageContainer.FindChild("AttSubstituteBgSprite");
				compMemberNumLabel = pageContainer.FindComponentAll<UILabel>("RaidListCountLabel");
				compSortLabel = pageContainer.FindComponentAll<UILabel>("RaidListLoginButtonLabel");
				compScroll   = pageContainer.FindComponentAll<UIScrollView>("+100_Scroll View_login");
				// The grid is found under the login scroll view, so compScroll must be set first.
				compGrid     = compScroll.gameObject.FindComponentAll<UIGrid>();

				// いったんマッチは使わないのでDisable
				pageContainer.ChangeActive("+100_Scroll View_match", false);
				pageContainer.ChangeActive("+100_Scroll Bar_match", false);
			}
		}

		private bool isInitialized = false;

		private GameObject pageContainer;
		private GameObject itemPrefab;

		private GameObject emptyLabel;
		private UILabel compMemberNumLabel;
		private UILabel compSortLabel;
		private UIScrollView compScroll;
		private UIGrid compGrid;

		/// <summary>
		/// Returns the new row objects in the same order as members, which WaitOpen relies on to
		/// attach popups.
		/// </summary>
		public List<GameObject> OpenList(List<USER_STATUS_BY_LIST_WITH_BATTLE_NUM> members, MemberSortType sortType, uint memberMax)
		{
			// リストをクリアする
			compGrid.DestroyGridChildren();

			// メンバーが0だったら空の文字を描画する
			emptyLabel.SetActive(members.Count == 0);

			// The count label gets both the shown member count and the raid's member limit.
			compMemberNumLabel.text = LocalizeManager.Get("Raid_017_002", members.Count, memberMax);

			switch (sortType)
			{
			case MemberSortType.LoginTime:
				compSortLabel.text = LocalizeManager.Get("Raid_018_001");
				break;

			case MemberSortType.BattleNum:
				compSortLabel.text = LocalizeManager.Get("Raid_018_002");
				break;
			}

			var bonusContainerList = new List<GameObject>();

			// メンバー追加
			foreach(var member in members)
			{
				bonusContainerList.Add(MakeMemberItem(member, compGrid));
			}

			// リセット位置
			compScroll.ResetPositionPlus(compGrid, "ScrollContainer");

			return bonusContainerList;
		}

		/// <summary>
		/// Builds one row under the grid from the prefab and fills its icons and labels from the
		/// member's status.
		/// </summary>
		private GameObject MakeMemberItem(USER_STATUS_BY_LIST_WITH_BATTLE_NUM user, UIGrid grid)
		{
			var status = user.status;
			var itemObj = NGUITools.AddChild(grid.gameObject, itemPrefab);
			var listObj = itemObj.FindChild("RaidListItem");
			var logicData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
			// A member counts as a friend when their id is in the local player's friend list.
			bool isFriend = logicData.friend_list.Exists(friend => friend.user_id == status.user_id);
			// Same guild needs a non-empty local guild id, a guild on the member, and equal ids; a
			// player with no guild never matches.
			bool isGuild = !string.IsNullOrEmpty(logicData.guildId) && status.guild != null && logicData.guildId == status.guild.id;

			BattleMenuUtility.SetLeagueIcon(listObj, "ItemLeagueSprite", status.league_id);
			BattleMenuUtility.ChangeFaceIcon(listObj, "ItemFaceSprite", "ItemHairSprite", (GameServer.Protocol.COMMON.BATTLE.RESULT.FIGURE)status.figure);
			listObj.ChangeActive("[NewMarkLabel]", false);

			// ラベル
			listObj.ChangeLabel("ItemLvLabel", LocalizeManager.Get("Raid_014_001", status.lv));
			listObj.ChangeLabel("ItemNameLabel", LocalizeManager.Get("Raid_014_002", status.name));
			listObj.ChangeLabel("ItemHonorLabel", LocalizeManager.Get("Raid_018_005", status.honor_point));
			listObj.ChangeLabel("MatchPlayCountLabel", LocalizeManager.Get("Raid_018_004", user.battle_num));

			if (status.guild != null)
			{
				listObj.ChangeActive("ItemGuildSprite", true);
				listObj.ChangeActive("ItemGuildNameLabel", true);

				// For a member of the local player's guild, the icon uses the locally stored
				// symbol id, not the one in the list response.
				BattleMenuUtility.SetGuildIcon(listObj, "ItemGuildSprite", isGuild ? logicData.guildSymbolId : status.guild.symbol_id);

				listObj.ChangeLabel("ItemGuildNameLabel", LocalizeManager.Get("Raid_014_003", status.guild.name));
			}
			else
			{
				listObj.ChangeActive("ItemGuildSprite", false);
				listObj.ChangeActive("ItemGuildNameLabel", false);
			}

			// Despite the name, this is true for other players; they get a last-login text, while
			// the local player's own row gets an empty label.
			bool isSelf = status.user_id != UserSetting.userID;
			if (isSelf)
			{
				listObj.ChangeLabel ("LastLoginLabel", LocalizeManager.Get ("Raid_018_003", Clock.instance.ConvertPastTimeFormatText (status.login_at)));
			}
			else
			{
				listObj.ChangeLabel ("LastLoginLabel", string.Empty);
			}

			var iconObj = listObj.FindChild("RaidListIconObject");

			// Friend takes priority over guild: a friend in the same guild shows only the friend
			// icon, and when neither applies the whole icon object is hidden.
			if (isFriend)
			{
				// フレンド優先でフレンドアイコンを表示する
				iconObj.ChangeActive("RaidListFriendSprite", true);
				iconObj.ChangeActive("RaidListGuildSprite", false);
			}
			else if (isGuild)
			{
				// 次に所属ギルドかを表示する
				iconObj.ChangeActive("RaidListFriendSprite", false);
				iconObj.ChangeActive("RaidListGuildSprite", true);
				BattleMenuUtility.SetGuildIcon(iconObj, "RaidListGuildSprite", logicData.guildSymbolId);
			}
			else
			{
				iconObj.SetActive(false);
			}

			return itemObj;
		}
	}
}
