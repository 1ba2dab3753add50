/*
 * Tints every renderer under this object, inactive ones included, with the colour listed for a
 * weapon attribute.
 */
using UnityEngine;

/// <summary>
/// 武器の属性に合わせて飛び道具などの色を変える
/// </summary>
public class AttributeColorChanger : MonoBehaviour
{
	/// <summary>属性(CommonDefine.EquipAttribute)ごとの色</summary>
	public Color[] attributeColors = new Color[] {
		Color.white,
		Color.red,
		Color.blue,
		Color.green,
		Color.yellow,
		new Color(0.5f, 0f, 0.5f, 1f)
	};

	public void SetColor(CommonDefine.EquipAttribute attribute)
	{
		int index = (int)attribute;
		if (index < 0 || index >= attributeColors.Length)
		{
			return;
		}
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
		{
			// Setting material gives each renderer its own material copy, so other objects that
			// share the asset keep their colour.
			r.material.color = attributeColors[index];
		}
	}
}
