/*
 * Shows a guild-creation notice with the guild's name and symbol icon. OpenInfo opens the page,
 * initializes the view once and starts a coroutine that fills the notice, plays the container's
 * tween and, 0.6 seconds later, a sound effect. Pressing GuildMakeButtonSprite goes back, and Undo
 * does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TALDAREN;
using Brisanix;

//作成お知らせ
public class GuildMakePromotionController : PageControllerBase<GuildMakePromotionController>
{
	private PageView view = new PageView();	

	private IEnumerator WaitOpen(string name, uint symbolId)
	{
		view.OpenCreateEvent (name, symbolId);
		yield return new WaitForSeconds (0.6f);
		BrisanixSoundManager.se.Play (Brisanix.SE.ID_471);
	}
	
	public override void Open()
	{
		// Opening without details uses an empty name and symbol id 0.
		OpenInfo ("", 0);
	}

	public void OpenInfo(string name, uint symbolId)
	{		
		base.Open ();
		view.Init (this);
		StartCoroutine (WaitOpen (name, symbolId));
	}
	
	protected override void CloseCommon()
	{
		base.CloseCommon();
	}
	
	public override void OnBackPage()
	{
		base.OnBackPage();
	}
	
	public override void OnExitFromChildPage()
	{
		base.OnExitFromChildPage();
	}
	
	public override void Undo()
	{
	}
	
	//ボタンクリック時
	public override void ClickButton(UIButton uiButton)
	{
		var buttonName = uiButton.name;
		switch (buttonName)
		{
		case "GuildMakeButtonSprite":
			//終了
			Back();
			break;
		}
	}

	private class PageView : PageViewBase
	{
		private bool isInitialized;
		private GameObject pageContainer;
		
		public override void Init(IPageController pageController)
		{
			if (!isInitialized)
			{
				isInitialized = true;
				pageContainer = pageController.pageContainer;
			}
		}
		
		public void OpenCreateEvent(string name, uint symbolId)
		{
			NGUIBridge.ChangeLabel (pageContainer, "TextBoxLabel", LocalizeManager.Get ("Guild_Dialog_012_003", name));
			BattleMenuUtility.SetGuildIcon(pageContainer, "GuildIconSprite", symbolId);
			// The button is set with false here and with true in onFinishCallback once the tween
			// ends.
			NGUIBridge.ChangeButtonDisabled (pageContainer, "GuildMakeButtonSprite", false);

			UIPlayTween tween = Utility.FindComponentAll<UIPlayTween>(pageContainer);
			if (tween != null)
			{
				// Removing before adding keeps the callback registered only once when the notice
				// is shown again.
				EventDelegate.Remove(tween.onFinished, onFinishCallback);
				EventDelegate.Add(tween.onFinished, onFinishCallback);
				tween.Play(true);
			}
		}

		public void onFinishCallback()
		{
			NGUIBridge.ChangeButtonDisabled (pageContainer, "GuildMakeButtonSprite", true);
		}
	}
}
