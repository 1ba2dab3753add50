/*
 * A previous/next row: a click moves the nearest parent tab's page and reloads it.
 */
using UnityEngine;

/// <summary>
/// リスト内の前/次ページの行 (旧式)。押されるとページを進めるか戻して読み直す。
/// </summary>
public class BrisanixMessageContainerPageItem : MonoBehaviour
{
	public UILabel label;
	private bool isNextPage;

	public void Setup(bool isNextPage, int num)
	{
		this.isNextPage = isNextPage;
		if (label != null)
		{
			// num is only shown; a click moves one page either way.
			label.text = num.ToString();
		}
	}

	void OnClick()
	{
		var section = NGUITools.FindInParents<BrisanixMessageContainerSectionLeaderHeader>(gameObject);
		if (section == null)
		{
			return;
		}
		if (isNextPage)
		{
			section.IncrementPage();
		}
		else
		{
			section.DecrementPage();
		}
		section.Reflesh();
	}
}
