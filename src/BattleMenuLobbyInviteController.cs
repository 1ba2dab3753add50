/*
 * Builds a tabbed grid of friends or guild members, one tab at a time, in which each row's toggle
 * adds or removes that user's ID in selectedUserIds. Open caches both lists, clears the selection,
 * initializes the view and reopens whichever tab PlayerPrefs says was last shown. CloseCommon
 * writes the current tab back to PlayerPrefs. Both the back and private buttons call Back,
 * differing only in the isCreateRoom value they leave behind.
 */
using UnityEngine;
using System.Collections.Generic;
using TALDAREN;
using GameServer.Protocol;

public class BattleMenuLobbyInviteController : PageControllerBase<BattleMenuLobbyInviteController>
{
	/// <summary>
	/// Set true only by LobbyPrivateButton; ResetSelectedUsers and LobbyBackButton set it false.
	/// </summary>
	public bool isCreateRoom { get; private set; }
	/// <summary>
	/// Shared by both tabs and cleared only by ResetSelectedUsers, so switching tabs keeps earlier
	/// choices.
	/// </summary>
	public List<string> selectedUserIds { get; private set; }
	/// <summary>
	/// Stored value 1 means the guild tab was shown last and 0 means friends; read in Open, written
	/// in CloseCommon.
	/// </summary>
	private static readonly string PLAYER_PREFS_KEY_BATTLE_MENU_INVITE_SHOW_GUILD = "BattleMenu.Invite.ShowGuild";

	private List<USER_STATUS_BY_LIST_WITH_TYPE> friendsCache { get; set; }
	private List<USER_STATUS_BY_LIST_WITH_TYPE> guildMembersCache { get; set; }
	private BattleLogsList.BATTLE_LOG revengeRoomCache { get; set; }

	/// <summary>
	/// Reuses the existing list rather than reallocating; 20 is only the starting capacity.
	/// </summary>
	public void ResetSelectedUsers() 
	{
		this.isCreateRoom = false;
		if (this.selectedUserIds == null)
			this.selectedUserIds = new List<string>(20);
		else
			this.selectedUserIds.Clear();
	}

	public class PageView : PageViewBase
	{
		/// <summary>
		/// Init runs on every Open, but child lookups and tab setup happen only on the first call
		/// for this PageView instance.
		/// </summary>
		private bool isInitialized = false;
		
		private GameObject emptyLabel;
		private UIButtonsAsTab topTab;
		private UIGrid compGrid;
		private UIScrollView compScrollView;
		
		private GameObject listItemPrefab;
	
		public override void Init(IPageController pageController)
		{
			if (isInitialized == false)
			{
				isInitialized = true;
				
				var pageRoot = pageController.pageContainer;
				
				this.emptyLabel = pageRoot.FindChild("LobbyEmptyLabel");
				
				this.compGrid = pageRoot.FindComponentAll<UIGrid>("LobbyGrid");
				this.compScrollView = pageRoot.FindComponentAll<UIScrollView>("+100_Scroll View");
				
				// The as cast yields null if the loaded asset is not a GameObject.
				if (this.listItemPrefab == null)
					this.listItemPrefab = Resources.Load("Prefabs/UI/BattleMenu/BattleLobbyInviteButton") as GameObject;
				
				// Friend button is tab index 0 and guild button index 1, matching the indices
				// ShowFriends and ShowGuildMembers select.
				this.topTab = new UIButtonsAsTab();
				this.topTab.Setup(
					new List<UIButton>() { pageRoot.FindComponentAll<UIButton>("LobbyPrivateFriendButton"), 
						pageRoot.FindComponentAll<UIButton>("LobbyPrivateGuildButton") },
					null);
				this.topTab.SelectTab(0);
			}
			
			// Hidden on each Init; the Show methods then set it from the list count.
			this.emptyLabel.SetActive(false);
		}
		
		public void ShowEmptyLabel(bool show)
		{
			this.emptyLabel.SetActive(show);
		}
		
		/// <summary>
		/// Returned rows are in the same order as the input list, which OpenFriendsList relies on
		/// to pair row i with user i.
		/// </summary>
		public List<GameObject> ShowFriends(List<USER_STATUS_BY_LIST_WITH_TYPE> friends)
		{
			this.topTab.SelectTab(0);
			this.compGrid.DestroyGridChildren();
			this.ShowEmptyLabel(friends.Count == 0);
			
			var itemList = new List<GameObject>();			
			foreach (var user in friends)
			{
				itemList.Add(MakeMemberItem(user, compGrid));
			}
			
			this.compScrollView.ResetPositionPlus(this.compGrid);
			return itemList;
		}
		
		public List<GameObject> ShowGuildMembers(List<USER_STATUS_BY_LIST_WITH_TYPE> guildMembers)
		{
			this.topTab.SelectTab(1);
			this.compGrid.DestroyGridChildren();
			this.ShowEmptyLabel(guildMembers.Count == 0);
			
			var itemList = new List<GameObject>();
			foreach (var user in guildMembers)
			{
				itemList.Add(MakeMemberItem(user, compGrid));
			}
			
			this.compScrollView.ResetPositionPlus(this.compGrid);
			return itemList;
		}
		

		private GameObject MakeMemberItem(USER_STATUS_BY_LIST_WITH_TYPE user, UIGrid grid)
		{
			var item = NGUITools.AddChild(this.compGrid.gameObject, this.listItemPrefab);
			var status = user.status;

			BattleMenuUtility.SetLeagueIcon(item, "ItemRank1Sprite", status.league_id);
			BattleMenuUtility.ChangeFaceIcon(item, "ItemImage1PlayerFaceSprite", "ItemImage1PlayerHairSprite", status.figure);
			item.ChangeLabel("ItemLvValue1Label", LocalizeManager.Get("Ranking_004_002", status.lv));
			item.ChangeLabel("ItemName1Label", LocalizeManager.Get("Ranking_004_003", status.name));
			if (status.guild != null)
			{
				BattleMenuUtility.SetGuildIcon(item, "Player1GuildSprite", status.guild.symbol_id);
				item.ChangeLabel("Player1GuildNameLabel", LocalizeManager.Get("Friend_List_008", status.guild.name));
			}
			else
			{
				item.ChangeActive("Player1GuildSprite", false);
				item.ChangeLabel("Player1GuildNameLabel", string.Empty);
			}
			// Timestamp labels are hidden on the row whose user_id equals the local
			// UserSetting.userID.
			item.ChangeActive("LoginTimeStampLabel", status.user_id != UserSetting.userID);
			item.ChangeActive("TimeStampLabel", status.user_id != UserSetting.userID);
			item.ChangeLabel("TimeStampLabel", Clock.instance.ConvertPastTimeFormatText(status.login_at));

			return item;
		}
	}

	private void OpenFriendsList()
	{
		// With a null cache, the panel type and grid are left as they were; the parameterless Open
		// passes empty lists instead, which shows the empty label.
		if (this.friendsCache == null)
			return;
		
		// Recorded here so CloseCommon can persist which tab was open.
		this.currentPanelType = PanelType.Friend;
		var dataList = this.friendsCache;
		var itemList = this.view.ShowFriends(dataList);
		for (int i = 0; i < itemList.Count; i++)
			SetMemberListItemButtonEvent(itemList[i], dataList[i]);
	}
	
	private void OpenGuildMembersList()
	{
		if (this.guildMembersCache == null)
			return;

		this.currentPanelType = PanelType.Guild;
		var dataList = this.guildMembersCache;
		var itemList = this.view.ShowGuildMembers(dataList);
		for (int i = 0; i < itemList.Count; i++)
			SetMemberListItemButtonEvent(itemList[i], dataList[i]);
	}

	private void SetMemberListItemButtonEvent(GameObject listItem, USER_STATUS_BY_LIST_WITH_TYPE member)
	{
		// Rows without a UIToggle get no handler.
		var toggleButton = listItem.FindComponentAll<UIToggle>();
		if (toggleButton != null)
		{
			// Initial state mirrors the current selection, so a user checked on one tab still
			// shows checked when rebuilt.
			toggleButton.value = this.selectedUserIds.Exists(userId => userId == member.status.user_id);
			// EventDelegate.Set replaces any existing onChange delegates, so rebuilt rows never
			// stack handlers.
			EventDelegate.Set(toggleButton.onChange, () => 
			{
				if (UIToggle.current.value)
				{
					// Prevents duplicates: a user listed in both friends and guild members and
					// checked in each tab is stored once, so the single Remove on uncheck clears
					// it.
					if (this.selectedUserIds.Exists(userId => userId == member.status.user_id) == false)
						this.selectedUserIds.Add(member.status.user_id);
				}
				else
				{
					this.selectedUserIds.Remove(member.status.user_id);
				}
			});
		}
	}

	
	private enum PanelType
	{
		Friend,
		Guild,
	}
	private PanelType currentPanelType;
	
	private PageView view = new PageView();

	#region Public API

	public BattleMenuLobbyInviteController()
	{
	}

	public override void Open()
	{
		// Shows both tabs empty, with the empty label visible.
		Open(new List<USER_STATUS_BY_LIST_WITH_TYPE>(), new List<USER_STATUS_BY_LIST_WITH_TYPE>());
	}

	public void Open(List<USER_STATUS_BY_LIST_WITH_TYPE> friends, List<USER_STATUS_BY_LIST_WITH_TYPE> guildMembers, BattleLogsList.BATTLE_LOG revengeRoom = null)
	{
		BattleMenuManager.SetActiveBattleMenu(this);

		this.friendsCache = friends;
		this.guildMembersCache = guildMembers;
		this.revengeRoomCache = revengeRoom;

		// Every Open starts from an empty selection and isCreateRoom false.
		this.ResetSelectedUsers();

		base.Open();
		// Init finds children under pageContainer, which the container component assigns in its
		// Awake.
		view.Init(this);

		// Missing key defaults to 0 and opens friends; a stored 1 opens guild members.
		var previousPanelTypeValue = PlayerPrefs.GetInt(PLAYER_PREFS_KEY_BATTLE_MENU_INVITE_SHOW_GUILD, 0);
		var isPreviousPanelTypeGuild = previousPanelTypeValue != 0;
		if (isPreviousPanelTypeGuild)
			this.OpenGuildMembersList();
		else
			this.OpenFriendsList();
	}

	public override void Undo()
	{
		base.Undo();
	}

	protected override void CloseCommon()
	{
		// Persists the tab for the next Open; example: closing while on guild writes 1.
		PlayerPrefs.SetInt(PLAYER_PREFS_KEY_BATTLE_MENU_INVITE_SHOW_GUILD,
		                   this.currentPanelType == PanelType.Guild ? 1 : 0);
		base.CloseCommon();
	}

	public override void OnBackPage()
	{
		BattleMenuManager.SetActiveBattleMenu(this);
		base.OnBackPage();
	}

	public override void ClickButton(UIButton uiButton)
	{
		// Buttons are matched by GameObject name; any other name is ignored.
		switch (uiButton.name)
		{
		case "LobbyPrivateFriendButton":	this.OpenFriendsList(); break;
		case "LobbyPrivateGuildButton":		this.OpenGuildMembersList(); break;
		case "LobbyBackButton":
			this.isCreateRoom = false;
			this.Back();
			break;
		case "LobbyPrivateButton":
			this.isCreateRoom = true;
			this.Back();
			break;
		}
	}

	#endregion
}
