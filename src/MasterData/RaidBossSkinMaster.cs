/*
 * Raid boss skin row per skin and level: name, prefab, icon atlas, large and small icon sprites,
 * and a position stored as three floats.
 */
using System;

/// <summary>レイドボスの見た目のマスターデータ</summary>
[Serializable]
public class RaidBossSkinMaster
{
	public int skin_id;
	public int skin_lv;
	public string name;
	public string prefab_name;
	public string icon_atlas_name;
	public string large_icon_sprite_name;
	public string small_icon_sprite_name;
	public float positionX;
	public float positionY;
	public float positionZ;
}
