/*
 * Builds a friend-list style mini dialog titled with the applicant's name, with four enabled
 * buttons whose labels come from localized text: profile, visit, accept and deny.
 */
using System.Collections.Generic;
using TALDAREN;

/// <summary>
/// ギルドへの加入申請者を押したときのミニダイアログ (プロフィール・訪問・承認・拒否).
/// </summary>
public class GuildApplyDialog : FriendListDialog
{
	public GuildApplyDialog(string userId, string playerName)
		: base(playerName)
	{
		MakeButtons(
			new List<ButtonParam>() {
				new ButtonParam("ProfileButton", LocalizeManager.Get("Chat_002_002"), ButtonParam.Mode.Enable),
				new ButtonParam("VisitButton", LocalizeManager.Get("Chat_002_003"), ButtonParam.Mode.Enable),
				new ButtonParam("AcceptButton", LocalizeManager.Get("Mini_Dialog_Txt_004"), ButtonParam.Mode.Enable),
				new ButtonParam("DenyButton", LocalizeManager.Get("Mini_Dialog_Txt_005"), ButtonParam.Mode.Enable),
			}
		);
	}
}
