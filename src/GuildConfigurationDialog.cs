/*
 * Fills the own-guild settings menu with the guild name. It sets the settings and applications
 * buttons from whether the player is a leader or sub-leader, and shows the new-application badge
 * only to those roles when the count is above zero.
 */
using GameServer.Protocol;
using TALDAREN;

/// <summary>
/// 自分のギルドの設定メニュー. 設定変更と申請一覧はマスターと副マスターだけが押せる;
/// 申請一覧のボタンには新しい申請の数をバッジで出す.
/// </summary>
public class GuildConfigurationDialog : DialogManager.DialogBase
{
	public GuildConfigurationDialog(GuildMemberType myMemberType, COMMON_GUILD_INFO guild, int newAppliesCount)
		: base("GuildConfigurationDialogContainer", "GuildConfigurationButton", "GuildMessageButton", "GuildAppliedButton", "GuildLeaveButton", "CloseButton")
	{
		// With no dialog object there is nothing to fill, so the name, buttons and badge are left
		// untouched.
		if (dialogGameObject == null)
		{
			return;
		}
		bool isManager = myMemberType == GuildMemberType.Leader || myMemberType == GuildMemberType.SubLeader;
		NGUIBridge.ChangeLabelInChildren(dialogGameObject, "NameLabel", guild.name);
		NGUIBridge.ChangeButtonDisabled(dialogGameObject, "GuildConfigurationButton", isManager);
		NGUIBridge.ChangeButtonDisabled(dialogGameObject, "GuildAppliedButton", isManager);
		NGUIBridge.ChangeActive(dialogGameObject, "BadgeSprite", isManager && newAppliesCount > 0);
		NGUIBridge.ChangeLabelInChildren(dialogGameObject, "BadgeSprite", newAppliesCount.ToString());
	}
}
