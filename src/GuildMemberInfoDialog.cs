/*
 * Builds the mini dialog for a tapped guild member from both the viewer's role and the member's
 * role. Profile and visit are always shown. The third button is message when the member is in the
 * player's friend list, and friend request otherwise. A leader also gets transfer-leadership, plus
 * demote for a sub-leader or promote-to-sub-leader for anyone else. Kick-out is added last, for a
 * leader or for a sub-leader looking at a plain member.
 */
using System.Collections.Generic;
using TALDAREN;
using TALDAREN.Logic;

/// <summary>
/// ギルドメンバーを押したときのミニダイアログ. プロフィール・訪問・メッセージかフレンド申請に加え、
/// 自分の役職で出来る操作 (マスター移譲・副マスター任命/解任・追放) のボタンを並べる.
/// </summary>
public class GuildMemberInfoDialog : FriendListDialog
{
	public GuildMemberInfoDialog(string userId, string playerName, GuildMemberType memberType, GuildMemberType myMemberType)
		: base(playerName)
	{
		var pd = LogicDataBase.instance.GetPlayerData() as BrisanixLogicPlayerData;
		// Friendship is decided by matching user_id against the friend list held in local player
		// data.
		bool isFriend = pd.friend_list.Exists(friend => friend.user_id == userId);
		bool isLeader = myMemberType == GuildMemberType.Leader;
		// 副マスターが追放できるのは一般メンバーだけ
		bool canKickout = isLeader || (myMemberType == GuildMemberType.SubLeader && memberType == GuildMemberType.Member);

		var buttons = new List<ButtonParam>() {
			new ButtonParam("ProfileButton", LocalizeManager.Get("Chat_002_002"), ButtonParam.Mode.Enable),
			new ButtonParam("VisitButton", LocalizeManager.Get("Chat_002_003"), ButtonParam.Mode.Enable),
			new ButtonParam(isFriend ? "MessageButton" : "FriendButton",
				LocalizeManager.Get(isFriend ? "Mini_Dialog_Txt_001" : "Mini_Dialog_Txt_006"), ButtonParam.Mode.Enable),
		};
		if (isLeader)
		{
			buttons.Add(new ButtonParam("GuildPromoteToLeaderButton", LocalizeManager.Get("Guild_Dialog_007_001"), ButtonParam.Mode.Enable));
			if (memberType == GuildMemberType.SubLeader)
			{
				buttons.Add(new ButtonParam("GuildDemoteButton", LocalizeManager.Get("Guild_Dialog_009_001"), ButtonParam.Mode.Enable));
			}
			else
			{
				buttons.Add(new ButtonParam("GuildPromoteToSubLeaderButton", LocalizeManager.Get("Guild_Dialog_008_001"), ButtonParam.Mode.Enable));
			}
		}
		if (canKickout)
		{
			buttons.Add(new ButtonParam("GuildKickoutButton", LocalizeManager.Get("Guild_Dialog_013_001"), ButtonParam.Mode.Enable));
		}
		MakeButtons(buttons);
	}
}
