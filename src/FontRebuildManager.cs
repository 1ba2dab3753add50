/*
 * Subscribes to Font.textureRebuilt while enabled and asks each registered uGUI Text using the
 * rebuilt font to redraw. The instance getter creates a host GameObject on first use if none is
 * set.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// 動的フォントの文字テクスチャが作り直されたとき、登録された uGUI の文字を描き直させる
/// </summary>
public class FontRebuildManager : MonoBehaviour
{
	private static FontRebuildManager _instance;

	public static FontRebuildManager instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GameObject("FontRebuildManager").AddComponent<FontRebuildManager>();
			}
			return _instance;
		}
	}

	private List<Text> texts = new List<Text>();

	void OnEnable()
	{
		Font.textureRebuilt += OnFontTextureRebuilt;
	}

	void OnDisable()
	{
		Font.textureRebuilt -= OnFontTextureRebuilt;
	}

	public void Set(Text text)
	{
		// Null and duplicate registrations are ignored.
		if (text != null && !texts.Contains(text))
		{
			texts.Add(text);
		}
	}

	public void Delete(Text text)
	{
		texts.Remove(text);
	}

	private void OnFontTextureRebuilt(Font font)
	{
		// Destroyed Text objects compare equal to null in Unity, so they are dropped here before
		// the loop.
		texts.RemoveAll(t => t == null);
		foreach (Text text in texts)
		{
			if (text.font == font)
			{
				text.FontTextureChanged();
			}
		}
	}
}
