/*
 * Tower difficulty row: an id, the grade point for that difficulty and its display text.
 */
using System;

/// <summary>塔の難易度のマスターデータ</summary>
[Serializable]
public class CastleDifficulty
{
	public int id;
	/// <summary>この難易度になるグレードポイント</summary>
	public uint grade_point;
	public string text;
}
