/*
 * Drives the guild menu pages through a PageFsm keyed by State. Start registers each page
 * controller's Exec and Initialize, Update ticks the machine every frame, and button handlers only
 * set fsm.nextState. The End state broadcasts Close through rootPageObject and then returns to
 * Hidden. The file also holds plain data types that read server dictionaries into UserGuildInfo
 * and GuildInfo, and static tables of requirement text keys and symbol sprite names.
 */
using System;
using System.Collections.Generic;
using TALDAREN;
using UnityEngine;
using Worker;
using GameServer.Protocol;

/// <summary>
/// Wraps one player data reference for a guild member.
/// </summary>
public class GuildMemberStatus
{
    public BrisanixLogicPlayerData playerStatus;

    public GuildMemberStatus(BrisanixLogicPlayerData status)
    {
        this.playerStatus = status;
    }
}

public class BrisanixGuildManager : SingletonMonoBehaviour<BrisanixGuildManager>
{
    /// <summary>
    /// Entry 0 is empty; entries 1 to 3 hold text keys.
    /// </summary>
    public static string[] GuildEntryRequirementTypeText = {
		"",
		"GuildEntryRequirementType_All",		// 全員が可能
		"GuildEntryRequirementType_Apprpove",	// 申請が可能
		"GuildEntryRequirementType_Deny"		// 不可能
	};

    /// <summary>
    /// Hidden, Start and Wait have empty callbacks; the page states run their controllers; End
    /// closes the pages and goes back to Hidden.
    /// </summary>
    public enum State
    {
        Hidden,

        Start,
        CreateGuildPage,
        RecruitGuildPage,
        SearchGuildPage,
        MyGuildPage,
        JoinRequestPage,

        Wait,
        End,
    }

    public GameObject rootPageObject;
    private PageFsm<State> fsm = new PageFsm<State>();
    public State currentState
    {
        get
        {
            return fsm.currentState;
        }
    }
    public bool isStateChanged
    {
        get
        {
            return fsm.isStateChanged;
        }
    }
    /// <summary>
    /// Filled by SetUserGuildList, which only appends, so repeated calls add duplicates.
    /// </summary>
    private List<UserGuildInfo> userGuildList = new List<UserGuildInfo>();
    public UserGuildInfo activeGuild;

    private void Start()
    {
        fsm.RegisterState(State.Hidden, HiddenCallback);

        fsm.RegisterState(State.Start, StartCallback);
        // Each page controller instance must already exist when this Start runs, or reading
        // instance throws here.
        fsm.RegisterState(State.CreateGuildPage, BrisanixGuild_CreateGuildPageController.instance.Exec, BrisanixGuild_CreateGuildPageController.instance.Initialize);
        fsm.RegisterState(State.RecruitGuildPage, BrisanixGuild_RecruitGuildPageController.instance.Exec, BrisanixGuild_RecruitGuildPageController.instance.Initialize);
        fsm.RegisterState(State.SearchGuildPage, BrisanixGuild_SearchGuildPageController.instance.Exec, BrisanixGuild_SearchGuildPageController.instance.Initialize);
        fsm.RegisterState(State.MyGuildPage, BrisanixGuild_MyGuildPageController.instance.Exec, BrisanixGuild_MyGuildPageController.instance.Initialize);
        fsm.RegisterState(State.JoinRequestPage, BrisanixGuild_JoinRequestPageController.instance.Exec, BrisanixGuild_JoinRequestPageController.instance.Initialize);

        fsm.RegisterState(State.Wait, WaitCallback);
        fsm.RegisterState(State.End, EndCallback);
    }

    private void Update()
    {
        fsm.Update();
    }

    private void HiddenCallback()
    {

    }

    private void StartCallback()
    {

    }

    private void WaitCallback()
    {

    }

    private void EndCallback()
    {
        // Calls Close on every component of rootPageObject and its children; DontRequireReceiver
        // avoids an error when none has one.
        rootPageObject.BroadcastMessage("Close", SendMessageOptions.DontRequireReceiver);
        fsm.nextState = State.Hidden;
    }

    public void Close()
    {
        // Close and OnCloseButtonClicked have the same effect.
        fsm.nextState = State.End;
    }

    public void OnCloseButtonClicked()
    {
        fsm.nextState = State.End;
    }

    /// <summary>
    /// Tab ids other than 0 to 2 leave the state unchanged.
    /// </summary>
    public void OnTabClicked(int id)
    {
        // ここに各ページへの遷移を入れる
        switch (id)
        {
            case 0:
                fsm.nextState = State.RecruitGuildPage;
                break;
            case 1:
                fsm.nextState = State.SearchGuildPage;
                break;
            case 2:
                fsm.nextState = State.CreateGuildPage;
                break;
        }
    }

    /// <summary>
    /// Tab ids other than 0 and 1 leave the state unchanged.
    /// </summary>
    public void OnJoinedBasePageTabClicked(int id)
    {
        // ここに各ページへの遷移を入れる
        switch (id)
        {
            case 0:
                fsm.nextState = State.MyGuildPage;
                break;
            case 1:
                fsm.nextState = State.JoinRequestPage;
                break;
        }
    }

    public void GuildMenuLaunchProcess()
    {
    }

    /// <summary>
    /// Each entry is parsed and appended, and the last entry with Active or Approved status becomes
    /// activeGuild. A null list clears activeGuild but keeps the list. A list with no such entry
    /// leaves activeGuild unchanged.
    /// </summary>
    private void SetUserGuildList(List<System.Object> list)
    {
        if (list != null)
        {
            foreach (System.Object obj in list)
            {
                UserGuildInfo guildInfo = new UserGuildInfo(obj);
                if (guildInfo.status == UserGuildStatus.Active || guildInfo.status == UserGuildStatus.Approved)
                {
                    activeGuild = new UserGuildInfo();
                    activeGuild = guildInfo;
                }
                userGuildList.Add(guildInfo);
            }
        }
        else
        {
            activeGuild = null;
        }
    }

    public void OnActiveMenuGuildButtonClicked()
    {
        GuildMenuLaunchProcess();
    }

    public void GetMyRank()
    {
    }

    public class UserGuildInfo
    {
        public string guildID;
        public UserGuildStatus status;
        public int rank;
        public long joinedAt;

        public UserGuildInfo() { }

        /// <summary>
        /// The cast throws InvalidCastException unless obj is a Dictionary&lt;string, object&gt;.
        /// The status integer is cast to UserGuildStatus, and rank comes from the "position" key.
        /// </summary>
        public UserGuildInfo(System.Object obj)
        {
            var map = (System.Collections.Generic.Dictionary<string, System.Object>)obj;
            this.guildID = Utility.TryGetValueString(map, "guild_id");
            this.status = (UserGuildStatus)Utility.TryGetValueInt(map, "status");
            this.rank = Utility.TryGetValueInt(map, "position");
            this.joinedAt = Utility.TryGetValueLong(map, "joined_at");
        }
    }

    public class GuildInfo
    {
        public string guildID = string.Empty;
        public string guildName = string.Empty;
        public string guildMessage = string.Empty;
        /// <summary>
        /// CreateFromObject assigns every field from the map, so these defaults last only for
        /// instances made with the parameterless constructor.
        /// </summary>
        public int guildSymbolID = 1;
        public int honorPoint;
        public int joinType = 1;

        public GuildInfo()
        {
        }

        public static GuildInfo CreateFromObject(System.Object obj)
        {
            GuildInfo guildInfo = new GuildInfo();
            var map = (System.Collections.Generic.Dictionary<string, System.Object>)obj;
            guildInfo.guildName = Utility.TryGetValueString(map, "guild_name");
            guildInfo.guildMessage = Utility.TryGetValueString(map, "explanation");
            guildInfo.guildID = Utility.TryGetValueString(map, "guild_id");
            guildInfo.joinType = Utility.TryGetValueInt(map, "join_type");
            guildInfo.guildSymbolID = Utility.TryGetValueInt(map, "symbol");
            guildInfo.honorPoint = Utility.TryGetValueInt(map, "honor_point");
            return guildInfo;
        }
    }

    /// <summary>
    /// Thirty entries made of the same five sprite names repeated in six groups, so indexes n and
    /// n+5 give the same sprite.
    /// </summary>
    public static string[] symbolSpriteNames =
    {
        "ibtn_one-s_yes_Button_idle",
         "ibtn_one-s60_no_Button_idle",
         "ibtn_one-s60_off_Button_idle",
         "ibtn_one-s60_on_Button_idle",
         "ibtn_rajio_off_Button_idle",

         "ibtn_one-s_yes_Button_idle",
         "ibtn_one-s60_no_Button_idle",
         "ibtn_one-s60_off_Button_idle",
         "ibtn_one-s60_on_Button_idle",
         "ibtn_rajio_off_Button_idle",

         "ibtn_one-s_yes_Button_idle",
         "ibtn_one-s60_no_Button_idle",
         "ibtn_one-s60_off_Button_idle",
         "ibtn_one-s60_on_Button_idle",
         "ibtn_rajio_off_Button_idle",

         "ibtn_one-s_yes_Button_idle",
         "ibtn_one-s60_no_Button_idle",
         "ibtn_one-s60_off_Button_idle",
         "ibtn_one-s60_on_Button_idle",
         "ibtn_rajio_off_Button_idle",

         "ibtn_one-s_yes_Button_idle",
         "ibtn_one-s60_no_Button_idle",
         "ibtn_one-s60_off_Button_idle",
         "ibtn_one-s60_on_Button_idle",
         "ibtn_rajio_off_Button_idle",

         "ibtn_one-s_yes_Button_idle",
         "ibtn_one-s60_no_Button_idle",
         "ibtn_one-s60_off_Button_idle",
         "ibtn_one-s60_on_Button_idle",
         "ibtn_rajio_off_Button_idle",
    };
}

/// <summary>
/// Plain data holder for one user's id, name, level and experience.
/// </summary>
public class GuildUserInfo
{
    public int userID;
    public string name;
    public int lv;
    public int exp;
}
