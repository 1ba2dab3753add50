// Stands in for NGUI's UISprite: a widget showing a named sprite of an atlas; it keeps the atlas and sprite name it is given.
using UnityEngine;

public class UISprite : UIBasicSprite
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}

	public UISpriteData GetAtlasSprite()
	{
		return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
	}

	// Sizes the sprite to its atlas data (simple and filled sprites only), as NGUI does.
	public override void MakePixelPerfect()
	{
		UISpriteData sp = GetAtlasSprite();
		if (sp == null || (mType != Type.Simple && mType != Type.Filled))
		{
			return;
		}
		int w = sp.width + sp.paddingLeft + sp.paddingRight;
		int h = sp.height + sp.paddingTop + sp.paddingBottom;
		if (w > 0 && h > 0)
		{
			width = w;
			height = h;
		}
	}
}
