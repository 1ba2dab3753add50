/*
 * Tutorial setup: a story id, a forge equipment id, and two player states kept as strings that
 * must be parsed before use.
 */
using System;

/// <summary>チュートリアルのマスターデータ</summary>
[Serializable]
public class TutorialMaster
{
	public int story_id;
	public int forge_equipment_master_id;
	/// <summary>チュートリアルで使うプレイヤー情報(JSON)</summary>
	public string player_status;
	/// <summary>チュートリアルで攻める相手のプレイヤー情報(JSON)</summary>
	public string tilki_target_player_status;
}
