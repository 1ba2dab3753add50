using TALDAREN.Logic;
using TALDAREN.Network.CommonResponse;

/// <summary>
/// The guild portal: a guild member's figure can be summoned into it as the guild boss that
/// defends the base.
/// </summary>
public class BrisanixLogicUGuildPortal : LogicUnit
{
	private TARGET_PLAYER_STATUS summonPlayerStatus;

	public override void RestoreSummonPlayerStatus(TARGET_PLAYER_STATUS summon_player_status)
	{
		this.summonPlayerStatus = summon_player_status;
	}

	public override TARGET_PLAYER_STATUS GetSummonPlayerStatus()
	{
		return this.summonPlayerStatus;
	}

	/// <summary>ギルドボスが呼ばれている</summary>
	public bool isExistGuildBoss
	{
		get { return this.summonPlayerStatus != null; }
	}

	/// <summary>ギルドボスとしてメンバーを呼ぶ</summary>
	public void SetGuildBoss(TARGET_PLAYER_STATUS status)
	{
		this.summonPlayerStatus = status;
	}

	/// <summary>ギルドを抜けた時などにギルドボスを帰す</summary>
	public void RemoveGuildBoss()
	{
		this.summonPlayerStatus = null;
	}

	/// <summary>召喚に使う装備コスト</summary>
	public int GuildSummonEquipmentCost
	{
		get { return unitInfoCache.guildSummonEquipmentCost; }
	}
}
