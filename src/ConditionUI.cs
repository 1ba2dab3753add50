/*
 * Shows the CommonDefine.Condition name of a numeric condition in a label, and looks for a child
 * UILabel when none is assigned.
 */
using UnityEngine;

/// <summary>
/// かかった状態(CommonDefine.Condition)をダメージ表示の位置に出す
/// </summary>
public class ConditionUI : MonoBehaviour
{
	public UILabel label;
	public int condition;

	public void SetConditionInfo(int condition)
	{
		this.condition = condition;
		if (label == null)
		{
			label = GetComponentInChildren<UILabel>();
		}
		if (label != null)
		{
			label.text = ((CommonDefine.Condition)condition).ToString();
		}
	}
}
