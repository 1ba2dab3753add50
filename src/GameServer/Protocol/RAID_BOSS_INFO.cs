namespace GameServer.Protocol {
	/// <summary>
	/// Shared boss shape, reused directly as the create-boss response and nested in room info and
	/// room results.
	/// </summary>
	[System.Serializable]
	public class RAID_BOSS_INFO {
		/// <summary>
		///該当データID
		/// </summary>
		public uint mst_raid_boss_id;
		/// <summary>
		///レイドボスID（誰が戦っても同じ、固有のボスID）
		/// </summary>
		public string raid_boss_id;
		/// <summary>
		///出現～終了日時
		/// </summary>
		public long end_at;
		/// <summary>
		///現在のHP
		/// </summary>
		public uint hp;
		/// <summary>
		///最大HP
		/// </summary>
		public uint max_hp;
		/// <summary>
		///初出現の”ようせいもどき"ユーザーのID
		/// </summary>
		public string owner_user_id;
		/// <summary>
		///初出現の”ようせいもどき"ユーザーの名前
		/// </summary>
		public string owner_user_name;
		/// <summary>
		///レイドボスの状態（出現中、討伐済、失敗、）
		/// </summary>
		public RaidBossStatus status;
		/// <summary>
		///部屋の最大参加者
		/// </summary>
		public uint room_member_num;
	}
}
