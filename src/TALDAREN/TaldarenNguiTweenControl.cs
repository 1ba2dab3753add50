/*
 * Drives every UITweener on the same GameObject as one group. StartTween gathers the tweeners
 * once, can override their duration, and plays them forward from the start or backward from the
 * end. Update polls each frame. When no tweener is still enabled, it snaps them to their end
 * values through FinishTween. On the next frame it marks the group done and destroys either the
 * whole GameObject or just the tweener components. isReverse is a one-shot flag: the reverse entry
 * points set it and StartTween clears it.
 */
using UnityEngine;

public class TaldarenNguiTweenControl : MonoBehaviour
{
}

namespace TALDAREN
{
	public class TaldarenNguiTweenController : MonoBehaviour
	{
		/// <summary>
		/// Filled from GetComponents on the first StartTween and then reused. It is set back to
		/// null after the tweeners are destroyed, so a later StartTween queries the components
		/// again.
		/// </summary>
		UITweener[] aTweener;

		/// <summary>
		/// Stays true from StartTween until Update sees isFinished; only while it is true does
		/// Update check the tweeners.
		/// </summary>
		bool isExec = false;	// 処理中.

		// 終了通知.
		public bool isFinished = false;

		/// <summary>
		/// StartTween clears this flag, so StartTweenAndDestroy must set it after that call
		/// returns.
		/// </summary>
		bool isDestroyAfterFinished;

		/// <summary>
		/// Read by the next StartTween and then reset, so each reverse request affects only one
		/// start.
		/// </summary>
		bool isReverse = false;
		// ------------------------
		// property.
		// ------------------------

		bool m_isDestoryTweenerAfterFinished = true;
		/// <summary>
		/// When true (the default) and the GameObject is not being destroyed, the finished tweener
		/// components are removed with DestroyImmediate.
		/// </summary>
		public bool isDestoryTweenerAfterFinished
		{
			get { return m_isDestoryTweenerAfterFinished; }
			set { m_isDestoryTweenerAfterFinished = value; }
		}

		public bool m_isDone = true;
		/// <summary>
		/// Starts true, becomes false in StartTween, and turns true again only in the Update after
		/// every tweener has stopped.
		/// </summary>
		public bool isDone
		{
			get { return m_isDone; }
			private set { m_isDone = value; }
		}

		// ------------------------
		// method.
		// ------------------------
		public void StartTween()
		{
			StartTween(null);
		}

		/// <summary>
		/// A null duration keeps each tweener's own duration. Reverse playback sets tweenFactor to
		/// 1 first, so it runs from the end state back to the start.
		/// </summary>
		public void StartTween(float? duration)
		{
			this.isDestroyAfterFinished = false;

			isExec = true;
			isDone = false;
			isFinished = false;

			if (aTweener == null) aTweener = GetComponents<UITweener>();
			if (aTweener != null)
			{
				foreach (UITweener tweener in aTweener)
				{
					if (duration != null) tweener.duration = (float)duration;

					if (isReverse == false)
					{
						tweener.ResetToBeginning();
						tweener.PlayForward();
					}
					else
					{
						tweener.tweenFactor = 1.0f;
						tweener.PlayReverse();
					}
				}
			}

			// Clearing this here means a plain StartTween after StartReverseTween plays forward
			// again.
			isReverse = false;
		}

		public void StartReverseTween(float? duration)
		{
			this.isReverse = true;
			StartTween(duration);
		}

		public void StartReverseTween()
		{
			this.isReverse = true;
			StartTween();
		}

		public void StartTweenAndDestroy()
		{
			StartTween();
			// The order matters: setting this before StartTween would be undone, because
			// StartTween sets it to false.
			isDestroyAfterFinished = true;
		}

		public void StartReverseTweenAndDestroy()
		{
			// StartTweenAndDestroy calls StartTween, which reads this flag.
			isReverse = true;
			StartTweenAndDestroy();
		}

		/// <summary>
		/// Snaps each tweener to the end of its current direction: forward gives factor 1 and
		/// reverse gives factor 0. Any other direction is left unchanged.
		/// </summary>
		public void FinishTween()
		{
			if (aTweener != null)
			{
				foreach (UITweener tweener in aTweener)
				{
					if (tweener.direction == AnimationOrTween.Direction.Forward)
					{
						tweener.tweenFactor = 1;
					}
					else if (tweener.direction == AnimationOrTween.Direction.Reverse)
					{
						tweener.tweenFactor = 0;
					}
				}
			}
		}

		// ------------------------
		// message.
		// ------------------------
		void Update()
		{
			// Finishing takes two frames: the check below sets isFinished in one Update, and this
			// block acts on it in the next. isFinished stays true until the next StartTween, so
			// this block repeats every frame. After the tweeners are destroyed, aTweener is null
			// and the destroy loop is skipped.
			if (isFinished)
			{
				isExec = false;
				isDone = true;
				if (isDestroyAfterFinished)
				{
					Destroy(this.gameObject);
				}
				else if (isDestoryTweenerAfterFinished && aTweener != null)
				{
					// Walks the array from the last entry to the first, destroying each component
					// and clearing its slot.
					for (int index = aTweener.Length - 1; -1 < index; index--)
					{
						UnityEngine.Object.DestroyImmediate(aTweener[index]);
						aTweener[index] = null;
					}
					aTweener = null;
				}
			}

			if (isExec)
			{
				// Assumes the tweens are finished, then clears the flag if any tweener is still
				// enabled. A null or empty array therefore counts as finished at once.
				isFinished = true;

				// 全てのTweenの処理終了をチェック.
				if (aTweener != null)
				{
					foreach (UITweener tweener in aTweener)
					{
						if (tweener.enabled == true)
						{
							isFinished = false;
							break;
						}
					}
				}

				if (isFinished)
				{
					// Forces the exact end values before the next frame handles completion.
					FinishTween();
				}
			}
		}
	}
}
