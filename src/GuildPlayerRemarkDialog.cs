/*
 * Builds a dialog titled with another player's name that offers five buttons, chosen from the
 * local player's friend list and the player's guild.
 */
using System.Collections.Generic;
using TALDAREN.Logic;
using Brisanix;

public class GuildPlayerRemarkDialog : FriendListDialog
{
	public GuildPlayerRemarkDialog (
		string userId,
		string playerName,
		string guildId
	) : base(playerName)
	{
		var pd = LogicDataBase.instance.GetPlayerData() as BrisanixLogicPlayerData;
		// Decides whether the third button is MessageButton (userId is already a friend) or
		// FriendButton.
		bool isFriend = pd.friend_list.Exists(friend => friend.user_id == userId);

		// GuildInfoButton is disabled when guildId is null or empty.
		MakeButtons(
			new List<ButtonParam>() {
				new ButtonParam("ProfileButton", TALDAREN.LocalizeManager.Get("Chat_002_002"), ButtonParam.Mode.Enable),
				new ButtonParam("VisitButton", TALDAREN.LocalizeManager.Get("Chat_002_003"), ButtonParam.Mode.Enable),
				new ButtonParam(isFriend ? "MessageButton" : "FriendButton",
					TALDAREN.LocalizeManager.Get(isFriend ? "Mini_Dialog_Txt_001" : "Mini_Dialog_Txt_006"), ButtonParam.Mode.Enable),
				new ButtonParam("GuildInfoButton",
					TALDAREN.LocalizeManager.Get("Chat_002_004"), string.IsNullOrEmpty(guildId) ? ButtonParam.Mode.Disable : ButtonParam.Mode.Enable),
				new ButtonParam("ReportButton", TALDAREN.LocalizeManager.Get("Chat_002_005"), ButtonParam.Mode.Enable),
			}
		);
	}
}
