namespace GameServer.Protocol {

	/// <summary>
	/// A player summary with a battle count.
	/// </summary>
	public class USER_STATUS_BY_LIST_WITH_BATTLE_NUM {

		// ユーザー情報
		public USER_STATUS_BY_LIST status;
    /// <summary>
    /// 戦闘回数
    /// </summary>
    public uint battle_num;
  }

}
