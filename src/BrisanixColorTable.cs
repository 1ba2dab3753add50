using UnityEngine;

/// <summary>
/// 肌・髪の色の表 (色 ID は 1 から)
/// </summary>
public class BrisanixColorTable : ScriptableObject
{
	public Color[] colors = new Color[0];
}
