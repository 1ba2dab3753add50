/*
 * Pairs an id with the text_label of one preset chat message.
 */
using System;

/// <summary>かんたんチャットのマスターデータ</summary>
[Serializable]
public class SimpleChatMaster
{
	public int id;
	public string text_label;
}
