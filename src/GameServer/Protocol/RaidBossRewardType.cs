namespace GameServer.Protocol
{
	/// <summary>
	/// レイド報酬タイプ: the defeat reward, any other value another kind of reward.
	/// </summary>
	public enum RaidBossRewardType
	{
		DEFEAT_REWARD = 0,
	}
}
