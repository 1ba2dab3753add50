/*
 * Links a guild symbol id to its sprite name.
 */
using System;

/// <summary>ギルドシンボルのマスターデータ</summary>
[Serializable]
public class GuildSymbolMaster
{
	public uint id;
	public string sprite_name;
}
