using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TALDAREN;

/// <summary>
/// Talk window of the tutorial: shows a talker's picture, name and line, plays the talker's tween
/// group and voice, and moves to the next line on a tap of the window or after the line's wait time.
/// </summary>
public class TalkWindowPlayer
{
	public class Talk
	{
		public int talkerId;
		public string spriteName;
		public int? tweenGroup;
		/// <summary>
		/// True when the tween keeps its end pose (appear/disappear); other tweens stop when the line ends.
		/// </summary>
		public bool notPauseAfterTween;
		public string text;
		public int voiceId;
		public float waitSec;

		public Talk()
		{
		}

		public Talk(int talkerId, string spriteName, int? tweenGroup, bool notPauseAfterTween, string text, int voiceId, float waitSec)
		{
			this.talkerId = talkerId;
			this.spriteName = spriteName;
			this.tweenGroup = tweenGroup;
			this.notPauseAfterTween = notPauseAfterTween;
			this.text = text;
			this.voiceId = voiceId;
			this.waitSec = waitSec;
		}
	}

	public class TalkerParam
	{
		public string name;
		public bool isLeftSide;
	}

	public GameObject characterContainer;
	public GameObject textWindow;
	public UIButton textSendButton;
	public UISprite nextArrow;
	public UILabel textLabel;
	public UIPlayTween tweener;
	public GameObject leftNameLabel;
	public GameObject rightNameLabel;
	public GameObject fadeTexture;
	public GameObject infoTexture;

	private Dictionary<int, TalkerParam> talkerParams = new Dictionary<int, TalkerParam>();
	private bool isSent;

	public void SetTalkerParam(int talkerId, TalkerParam param)
	{
		talkerParams[talkerId] = param;
	}

	/// <summary>
	/// Plays the lines in order; each ends on a tap of the window, or after its waitSec when one is given.
	/// </summary>
	public IEnumerator Play(List<Talk> talkList)
	{
		if (talkList == null)
		{
			yield break;
		}
		foreach (Talk talk in talkList)
		{
			Open(talk, talk.waitSec <= 0f);
			if (talk.voiceId > 0)
			{
				BrisanixSoundManager.voice.PlayNo(talk.voiceId, 1f);
			}
			if (talk.waitSec > 0f)
			{
				yield return new WaitForSeconds(talk.waitSec);
			}
			else
			{
				isSent = false;
				if (textSendButton != null)
				{
					EventDelegate.Add(textSendButton.onClick, OnSend, true);
				}
				while (!isSent)
				{
					yield return null;
				}
			}
			if (!talk.notPauseAfterTween)
			{
				StopTween(talk);
			}
		}
	}

	/// <summary>
	/// Shows the window with the talk; showNextArrow marks that a tap moves on.
	/// </summary>
	public void Open(Talk talk, bool showNextArrow)
	{
		if (textWindow != null)
		{
			textWindow.SetActive(true);
		}
		if (textLabel != null)
		{
			textLabel.text = talk.text;
		}
		if (nextArrow != null)
		{
			nextArrow.gameObject.SetActive(showNextArrow);
		}
		TalkerParam param;
		bool hasParam = talkerParams.TryGetValue(talk.talkerId, out param);
		SetName(leftNameLabel, hasParam && param.isLeftSide ? param.name : null);
		SetName(rightNameLabel, hasParam && !param.isLeftSide ? param.name : null);
		if (characterContainer != null && !string.IsNullOrEmpty(talk.spriteName))
		{
			foreach (Transform child in characterContainer.transform)
			{
				child.gameObject.SetActive(child.name == talk.spriteName);
			}
		}
		if (tweener != null && talk.tweenGroup.HasValue)
		{
			tweener.tweenGroup = talk.tweenGroup.Value;
			tweener.Play(true);
		}
	}

	public void Close()
	{
		if (textWindow != null)
		{
			textWindow.SetActive(false);
		}
		SetName(leftNameLabel, null);
		SetName(rightNameLabel, null);
		if (characterContainer != null)
		{
			foreach (Transform child in characterContainer.transform)
			{
				child.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// The fade texture clears, showing the screen behind it.
	/// </summary>
	public void FadeIn(float sec)
	{
		Fade(0f, sec);
	}

	/// <summary>
	/// The fade texture covers the screen.
	/// </summary>
	public void FadeOut(float sec)
	{
		Fade(1f, sec);
	}

	public void SetActiveInfoTexture(bool active)
	{
		if (infoTexture != null)
		{
			infoTexture.SetActive(active);
		}
	}

	private void OnSend()
	{
		isSent = true;
	}

	private void SetName(GameObject label, string name)
	{
		if (label == null)
		{
			return;
		}
		label.SetActive(!string.IsNullOrEmpty(name));
		if (!string.IsNullOrEmpty(name))
		{
			NGUIBridge.ChangeLabel(label, name);
		}
	}

	private void StopTween(Talk talk)
	{
		if (characterContainer == null || !talk.tweenGroup.HasValue)
		{
			return;
		}
		foreach (UITweener tween in characterContainer.GetComponentsInChildren<UITweener>(true))
		{
			if (tween.tweenGroup == talk.tweenGroup.Value)
			{
				tween.enabled = false;
			}
		}
	}

	private void Fade(float alpha, float sec)
	{
		if (fadeTexture == null)
		{
			return;
		}
		fadeTexture.SetActive(true);
		TweenAlpha tween = UITweener.Begin<TweenAlpha>(fadeTexture, sec);
		tween.from = tween.value;
		tween.to = alpha;
		if (sec <= 0f)
		{
			tween.value = alpha;
			tween.enabled = false;
		}
	}
}
