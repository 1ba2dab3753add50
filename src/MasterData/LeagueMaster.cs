using System;

/// <summary>リーグのマスターデータ</summary>
[Serializable]
public class LeagueMaster
{
	public int id;
	/// <summary>このリーグに入る名誉ポイント</summary>
	public uint belong_honor_point;
	/// <summary>リーグの階級(1から)</summary>
	public int league_class_id;
	public string sprite_name;
	public string class_sprite_name;
	public string division_sprite_name;
}
