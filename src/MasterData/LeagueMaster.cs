using System;

/// <summary>リーグのマスターデータ</summary>
[Serializable]
public class LeagueMaster
{
	public int id;
	/// <summary>このリーグに入る名誉ポイント</summary>
	public uint belong_honor_point;
	public string sprite_name;
	public string class_sprite_name;
	public string division_sprite_name;
}
