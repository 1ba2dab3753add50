/*
 * Keeps one callback for each swing event. The animation event handlers call whichever callbacks
 * were last set, and a new SetCallback replaces both at once.
 */
using System;
using UnityEngine;

/// <summary>
/// 鍛冶の妖精のアニメーションイベントを受ける. タテ振りとヨコ振りのタイミングで登録されたコールバックを呼ぶ
/// </summary>
public class ForgingPixieEventReceiver : MonoBehaviour
{
	private Action onVerticalSwing;
	private Action onHorizontalSwing;

	/// <summary>null のタイミングでは何も呼ばない</summary>
	public void SetCallback(Action verticalSwing, Action horizontalSwing)
	{
		onVerticalSwing = verticalSwing;
		onHorizontalSwing = horizontalSwing;
	}

	/// <summary>タテ振りのアニメーションイベント</summary>
	public void OnVerticalSwing()
	{
		// Null callbacks are skipped, so events fired before SetCallback do nothing.
		if (onVerticalSwing != null)
		{
			onVerticalSwing();
		}
	}

	/// <summary>ヨコ振りのアニメーションイベント</summary>
	public void OnHorizontalSwing()
	{
		if (onHorizontalSwing != null)
		{
			onHorizontalSwing();
		}
	}
}
