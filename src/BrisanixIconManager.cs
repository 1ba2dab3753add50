using UnityEngine;

/// <summary>
/// A player's face and hair icons: the sprite of the figure's sex and type, tinted with the
/// colour of the skin or hair colour table (colour ids from 1).
/// </summary>
public static class BrisanixIconManager
{
	private const string FaceSpriteFormat = "Icon_Face_{0}_{1:D2}";
	private const string HairSpriteFormat = "Icon_Hair_{0}_{1:D2}";

	public static void ChangeFaceIcon(UISprite sprite, int sex, int faceType, int skinColor)
	{
		Change(sprite, string.Format(FaceSpriteFormat, sex, faceType), "SkinColorTable", skinColor);
	}

	public static void ChangeHairIcon(UISprite sprite, int sex, int hairType, int hairColor)
	{
		Change(sprite, string.Format(HairSpriteFormat, sex, hairType), "HairColorTable", hairColor);
	}

	private static void Change(UISprite sprite, string spriteName, string tableName, int colorID)
	{
		if (sprite == null) return;

		sprite.spriteName = spriteName;

		BrisanixColorTable table = AssetsManager.instance.LoadResourceFromCache<BrisanixColorTable>(tableName);
		if (table != null && colorID >= 1 && colorID <= table.colors.Length)
		{
			sprite.color = table.colors[colorID - 1];
		}
	}
}
