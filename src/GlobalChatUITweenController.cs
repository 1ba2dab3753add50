/*
 * Keeps the most recently awakened chat panel reachable through a static instance and shows it on
 * the friend message tab. The tab label gets the current partner's name from GameInfoBrisanix,
 * with empty text for a null name. The tab is then selected and the show tween plays forward.
 */
using UnityEngine;

/// <summary>
/// 画面端から出し入れするチャット欄: 相手を決めたフレンドメッセージのタブを開いて出す、タブに相手の名前を書く
/// </summary>
public class GlobalChatUITweenController : MonoBehaviour
{
	public static GlobalChatUITweenController instance { get; private set; }

	// 出し入れの Tween (Forward で出る)
	public UITweener showTween;
	// フレンドメッセージのタブとその文字
	public UIToggle friendMessageTab;
	public UILabel friendMessageTabLabel;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		// Clears the static reference only while it still points here, so a panel that awoke later
		// keeps its place.
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// フレンドメッセージのタブを選んでチャット欄を出す
	/// </summary>
	public void ForceShowFriendMessageUI()
	{
		SetFriendMessageTabText();
		if (friendMessageTab != null)
		{
			friendMessageTab.value = true;
		}
		if (showTween != null)
		{
			showTween.PlayForward();
		}
	}

	/// <summary>
	/// フレンドメッセージのタブに今の相手の名前を書く
	/// </summary>
	public void SetFriendMessageTabText()
	{
		if (friendMessageTabLabel != null)
		{
			string name = GameInfoBrisanix.instance.friendMessageTargetUserName;
			friendMessageTabLabel.text = name ?? string.Empty;
		}
	}
}
