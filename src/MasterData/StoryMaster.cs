/*
 * One story entry: an unsigned id, its title and its chapter count.
 */
using System;

/// <summary>ストーリーのマスターデータ</summary>
[Serializable]
public class StoryMaster
{
	public uint id;
	public string title;
	public int chapter_num;
}
