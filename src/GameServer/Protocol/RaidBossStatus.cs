namespace GameServer.Protocol
{
	/// <summary>
	/// レイドボスの状態（出現中、討伐済、失敗）
	/// </summary>
	public enum RaidBossStatus
	{
		ALIVE = 0,
		DEAD,
		TIMEUP,
	}
}
