// Stands in for NGUI's UIAtlas: a named list of sprites (UISpriteData), optionally standing for another atlas.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();
	[SerializeField] UIAtlas mReplacement;

	public Material spriteMaterial;

	public UIAtlas replacement
	{
		get { return mReplacement; }
		set { mReplacement = value != this ? value : null; }
	}

	public UISpriteData GetSprite(string name)
	{
		if (mReplacement != null)
		{
			return mReplacement.GetSprite(name);
		}
		if (string.IsNullOrEmpty(name))
		{
			return null;
		}
		foreach (UISpriteData sprite in mSprites)
		{
			if (sprite != null && sprite.name == name)
			{
				return sprite;
			}
		}
		return null;
	}
}
