/*
 * Picks a face or hair sprite name from sex and type, and tints the sprite with a color from a
 * cached color table.
 */
using UnityEngine;

/// <summary>
/// プレイヤーの顔と髪のアイコン: 性別と種類でスプライトを選び、肌・髪の色の表で色をつける
/// (スプライト名は "face_m_01" "hair_f_03" の形、色 ID は 1 から)
/// </summary>
public static class BrisanixIconManager
{
	public static void ChangeFaceIcon(UISprite sprite, int sex, int faceType, int skinColor)
	{
		if (sprite == null)
		{
			return;
		}
		// The type is zero-padded to two digits, so female with type 3 gives "face_f_03"; any sex
		// other than female gives "m".
		sprite.spriteName = string.Format("face_{0}_{1:00}", SexPrefix(sex), faceType);
		sprite.color = GetColor("SkinColorTable", skinColor);
	}

	public static void ChangeHairIcon(UISprite sprite, int sex, int hairType, int hairColor)
	{
		if (sprite == null)
		{
			return;
		}
		sprite.spriteName = string.Format("hair_{0}_{1:00}", SexPrefix(sex), hairType);
		sprite.color = GetColor("HairColorTable", hairColor);
	}

	private static string SexPrefix(int sex)
	{
		return (sex == (int)CommonDefine.Gender.FEMALE) ? "f" : "m";
	}

	// 色の表が読めなければ白 (スプライトの色そのまま)
	private static Color GetColor(string tableName, int id)
	{
		BrisanixColorTable table = AssetsManager.instance.LoadResourceFromCache<BrisanixColorTable>(tableName);
		if (table == null || table.colors.Length == 0)
		{
			return Color.white;
		}
		// IDs are clamped into the table, so 0 picks the first color and too large an ID picks the
		// last.
		return table.colors[Mathf.Clamp(id - 1, 0, table.colors.Length - 1)];
	}
}
