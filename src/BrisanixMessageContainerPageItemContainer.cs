/*
 * Shows the page position and hides the buttons that would go past either end.
 */
using UnityEngine;

/// <summary>
/// メッセージボックスのページ表示 ("いまのページ/全ページ" と前後ボタン)
/// </summary>
public class BrisanixMessageContainerPageItemContainer : MonoBehaviour
{
	public UILabel pageLabel;
	public GameObject prevButton;
	public GameObject nextButton;

	public void UpdatePageInfo(int nowPage, int pageCount)
	{
		if (pageLabel != null)
		{
			pageLabel.text = nowPage + "/" + pageCount;
		}
		if (prevButton != null)
		{
			// On page 1 of 3 only next shows; on page 3 of 3 only previous.
			prevButton.SetActive(nowPage > 1);
		}
		if (nextButton != null)
		{
			nextButton.SetActive(nowPage < pageCount);
		}
	}
}
