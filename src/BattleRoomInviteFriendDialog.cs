/*
 * Builds a friend-invite dialog that lists the given users, most recent login first, with one
 * prefab row each, and reports which rows were checked. The constructor sorts the list, creates a
 * row per user and fills it through SetupFriendListItem. Rows and users are kept in two lists with
 * matching indexes. GetInvitedUsers relies on that index pairing to map each row's toggle back to
 * its user.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameServer.Protocol;

public class BattleRoomInviteFriendDialog : TALDAREN.DialogManager.DialogBase
{
    /// <summary>
    /// Row objects in the same index order as listUsers.
    /// </summary>
    List<GameObject> listItems;
    List<USER_STATUS_BY_LIST_WITH_TYPE> listUsers;

    public BattleRoomInviteFriendDialog(List<USER_STATUS_BY_LIST_WITH_TYPE> users) : base("BattleRoomInviteFriendDialogContainer", new string[] { "OKButton", "CloseButton" })
    {
        GameObject friendItemPrefab = AssetsManager.instance.LoadResourceFromCache<GameObject>("Prefabs/UI/BattleMenu/BattleRoomInviteFriendButton");

        UIScrollView friendListScrollView = dialogGameObject.FindComponentAll<UIScrollView>("Scroll View");
        UIGrid friendListGrid = friendListScrollView.gameObject.FindComponentAll<UIGrid>();

        listItems = new List<GameObject>();
        listUsers = users;
        // Sorts the caller's own list in place, descending by login_at: for login_at values 5 and
        // 9, the user with 9 comes first. Rows are created after the sort so their order matches
        // it.
        listUsers.Sort((a, b) => { return b.status.login_at.CompareTo(a.status.login_at); });
        foreach (USER_STATUS_BY_LIST_WITH_TYPE user in listUsers)
        {
            GameObject friendItem = NGUITools.AddChild(friendListGrid.gameObject, friendItemPrefab);
            SetupFriendListItem(friendItem, user);
            listItems.Add(friendItem);
        }
        friendListScrollView.ResetPositionPlus(friendListGrid, string.Empty, () => { });
        // The empty-list message is shown only when no users were passed in.
        TALDAREN.NGUIBridge.ChangeActive(dialogGameObject, "MessageEmptyLabel", (listUsers.Count == 0));
    }


    public List<USER_STATUS_BY_LIST_WITH_TYPE> GetInvitedUsers()
    {
        List<USER_STATUS_BY_LIST_WITH_TYPE> invitelist = new List<USER_STATUS_BY_LIST_WITH_TYPE>();
        // Row i and user i belong together, so the checked rows pick out users in the same sorted
        // order.
        for (int i = 0; i < listUsers.Count; i++)
        {
            UIToggle checkToggle = listItems[i].FindComponentAll<UIToggle>();
            if (checkToggle.value)
            {
                invitelist.Add(listUsers[i]);
            }
        }
        return invitelist;
    }

    void SetupFriendListItem(GameObject listItem, USER_STATUS_BY_LIST_WITH_TYPE user)
    {
        USER_STATUS_BY_LIST status = user.status;
        GameObject friendListItem = listItem.FindChild ("FriendListItem");

        // リーグアイコン
        BattleMenuUtility.SetLeagueIcon (friendListItem, "FriendLeagueSprite", status.league_id);

        // 顔アイコン
        BattleMenuUtility.ChangeFaceIcon (friendListItem, "ItemFaceSprite", "ItemHairSprite", (GameServer.Protocol.COMMON.BATTLE.RESULT.FIGURE)status.figure);

        // レベル
        friendListItem.ChangeLabel ("ItemLvLabel", TALDAREN.LocalizeManager.Get ("Ranking_004_002", status.lv));

        // 名前
        friendListItem.ChangeLabel ("FriendNameLabel", TALDAREN.LocalizeManager.Get ("Ranking_004_003", status.name));

        // 名誉ポイント
        friendListItem.ChangeLabel ("ItemHonorLabel", TALDAREN.LocalizeManager.Get ("Ranking_004_007", status.honor_point));

        //新着
        friendListItem.ChangeActive ("[NewMarkLabel]", false);//無し

        // Without a guild, the guild sprite is hidden and the guild name is set to empty text, so
        // the row shows no guild.
        if (null != status.guild)
        {
            BattleMenuUtility.SetGuildIcon (friendListItem, "FriendGuildSprite", status.guild.symbol_id);
            friendListItem.ChangeLabel ("FriendGuildNameLabel", TALDAREN.LocalizeManager.Get ("Friend_List_008", status.guild.name));
        }
        else
        {
            friendListItem.ChangeActive ("FriendGuildSprite", false);
            friendListItem.ChangeLabel ("FriendGuildNameLabel", string.Empty);
        }

        //最終ログイン
        friendListItem.ChangeActive ("LoginTimeStampLabel",    status.user_id != TALDAREN.UserSetting.userID);
        friendListItem.ChangeActive ("TimeStampLabel",  status.user_id != TALDAREN.UserSetting.userID);
        friendListItem.ChangeLabel ("TimeStampLabel", TALDAREN.Clock.instance.ConvertPastTimeFormatText(status.login_at));
    }
}
