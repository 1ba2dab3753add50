/*
 * Holds the detail box on show and the unread counts of the three tabs, which UpdateBadge stores
 * and shows together.
 */
using UnityEngine;
using TALDAREN;

/// <summary>
/// メッセージボックス (お知らせ・プレゼント・メッセージ) の管理。表示中の詳細と、タブごとの未読数バッジを持つ。
/// </summary>
public class BrisanixMessageContainerManager : SingletonMonoBehaviour<BrisanixMessageContainerManager>
{
	public UILabel newsBadgeLabel;
	public UILabel presentBadgeLabel;
	public UILabel messageBadgeLabel;

	/// <summary>いま表示している詳細</summary>
	public GameObject showingDetailBox { get; set; }

	public int newsCount { get; private set; }
	public int presentCount { get; private set; }
	public int messageCount { get; private set; }

	/// <summary>未読数を更新し、タブのバッジに表示する (0 ならバッジを隠す)</summary>
	public void UpdateBadge(int news, int present, int message)
	{
		newsCount = news;
		presentCount = present;
		messageCount = message;
		SetBadge(newsBadgeLabel, news);
		SetBadge(presentBadgeLabel, present);
		SetBadge(messageBadgeLabel, message);
	}

	/// <summary>
	/// A missing label is skipped; a zero count hides the label's whole GameObject, while its text
	/// is still set to "0".
	/// </summary>
	static void SetBadge(UILabel label, int count)
	{
		if (label == null)
		{
			return;
		}
		label.text = count.ToString();
		label.gameObject.SetActive(count > 0);
	}
}
