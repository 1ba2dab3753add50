/*
 * Holds top and bottom colours for the Graphic on the same object. Refresh marks that Graphic's
 * vertices dirty, so its mesh is rebuilt with the current colours on the next update.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// uGUI の文字に上下のグラデーション色をかける. color を変えたら Refresh で描き直させる
/// </summary>
[RequireComponent(typeof(Graphic))]
public class uGUIGradationColor : MonoBehaviour
{
	[System.Serializable]
	public class GradationColor
	{
		public Color top = Color.white;
		public Color bottom = Color.white;

		public void ChangeColor(Color top, Color bottom)
		{
			this.top = top;
			this.bottom = bottom;
		}
	}

	public GradationColor color = new GradationColor();

	/// <summary>
	/// 色を変えたあと頂点を作り直させる
	/// </summary>
	public void Refresh()
	{
		Graphic graphic = GetComponent<Graphic>();
		if (graphic != null)
		{
			graphic.SetVerticesDirty();
		}
	}
}
