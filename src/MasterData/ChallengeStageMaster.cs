/*
 * Challenge stage row: name, prerequisite stage, gold and mana, two sprites and a colour given as
 * three integer channels.
 */
using System;

/// <summary>チャレンジステージのマスターデータ</summary>
[Serializable]
public class ChallengeStageMaster
{
	public int id;
	public string stage_name;
	/// <summary>先にクリアが要るステージ(0ならなし)</summary>
	public int need_stage_id;
	public int gold;
	public int mana;
	public string sprite_name;
	public string cover_sprite_name;
	public int colorR;
	public int colorG;
	public int colorB;
}
