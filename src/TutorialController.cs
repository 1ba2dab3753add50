/*
 * Runs a linear tutorial of up to ten pages, found under pageContainer as Step_01Container to
 * Step_10Container. Open disables input, collects the pages, shows the first one and finds the
 * summoning portal. A click advances only if the button name matches the current page and at least
 * one second has passed since that page appeared. After the last page, the controller sends
 * TutorialSimpleEnd to the server. Once the response arrives it closes itself, sets tutorialPhase
 * to 999 and launches the portal. CloseCommon re-enables input with the handle saved in Open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameServer.Protocol;


public class TutorialController : PageControllerBase<TutorialController>
{
	private static readonly int PAGE_COUNT = 10;
	private static readonly float pageWaitSec = 1f;
	/// <summary>
	/// One expected button name per page index. Pages 0 to 7 advance on "BgSprite", page 8 on
	/// "SummonContainer" and page 9 on "CallContainer".
	/// </summary>
	private static readonly string[] buttonNames =
	{
		"BgSprite", "BgSprite", "BgSprite", "BgSprite", "BgSprite", "BgSprite", "BgSprite", "BgSprite", "SummonContainer", "CallContainer",
	};
	private List<GameObject> pages = new List<GameObject>(PAGE_COUNT);
	/// <summary>
	/// -1 means no page is shown yet, and GoToNextPage increments it to 0 before showing the first
	/// page.
	/// </summary>
	private int currentPageIndex = -1;
	private float currentpageWaitSec = 0;

	// 召喚を行う際にカメラを寄せるオブジェクト
	private TALDAREN.Unit summonPortal = null;

	/// <summary>
	/// The handle returned by DisableInput in Open, passed back to EnableInput in CloseCommon.
	/// </summary>
	private int enableInputHandle = 0;

	/// <summary>
	/// Set by the container when parts of the pages are changed at run time.
	/// </summary>
	public bool isDynamicControl;

	void Update()
	{
		// Grows every frame and is reset to 0 in OnPageChange, so it measures time on the current
		// page.
		this.currentpageWaitSec += Time.deltaTime;
	}

	/// <summary>
	/// ページ情報を初期化します
	/// </summary>
	void InitPages()
	{
		pages.Clear();
		currentPageIndex = -1;

		// 全てのページの登録
		for (int i = 0; i < PAGE_COUNT; i++)
		{
			// "D2" pads the number, so i = 0 looks for "Step_01Container". A missing page is
			// skipped, which shortens the list and makes later pages take lower indexes.
			GameObject page = TALDAREN.Utility.FindChild(pageContainer, "Step_" + (i + 1).ToString("D2") + "Container");
			if (page != null)
			{
				pages.Add(page);
				page.SetActive(false);
			}
		}
	}

	/// <summary>
	/// 次のページへ進むように遷移します
	/// 最後のページの場合はチュートリアル終了を促します
	/// </summary>
	void GoToNextPage()
	{
		// 現在のページの無効化
		if (currentPageIndex >= 0 && currentPageIndex < pages.Count)
		{
			pages[currentPageIndex].SetActive(false);
		}

		// 次ページへ遷移
		currentPageIndex++;

		// Moving past the last registered page starts the end sequence instead of showing a page.
		if (currentPageIndex >= 0 && currentPageIndex < pages.Count)
		{
			pages[currentPageIndex].SetActive(true);

			// ステップラベルの更新
			TALDAREN.NGUIBridge.ChangeLabel(pageContainer, "StepLabel", TALDAREN.LocalizeManager.Get("Tutorial_099_001", (currentPageIndex + 1)));

			OnPageChange(currentPageIndex);
			
		}
		else
		{
			StartCoroutine(RunTutorialEnd());
		}
	}

	IEnumerator RunTutorialEnd()
	{
		// GameControllerを元に戻す
		TALDAREN.GameController.instance.ResetState();

		// スピナーの呼び出し
		BrisanixGameSystemManager.instance.StartLoadSpinner(true);

		// チュートリアル終了リクエスト
		yield return StartCoroutine(this.RequestTutorialSimpleEnd((response, err) =>
		{
			// The callback runs whether or not err is set, so the tutorial closes and the phase
			// changes in either case.
			BrisanixGameSystemManager.instance.StopLoadSpinner();
		
			// とりあえずページを閉じる
			this.Close();

			TALDAREN.UserSetting.tutorialPhase = 999;

			// 召喚したゴブリンがいる場合はそれを召喚する
			if (this.summonPortal != null)
			{
				TALDAREN.Singleton<BrisanixSummonPortalManager>.instance.OnLaunchButtonClicked(this.summonPortal.GetUnitID());
			}
		}));
	}

	IEnumerator RequestTutorialSimpleEnd(System.Action<GameServer.Protocol.TutorialSimpleEnd.Response, AsyncRequestError> callback)
	{
		bool finished = false;
		
		var request = new GameServer.Protocol.TutorialSimpleEnd.Request();
		BrisanixServiceManager.service.gsConnection.TutorialSimpleEnd(request, (response, err) =>
		{
			if (callback != null)
			{
				callback(response, err);
			}
		
			finished = true;
		});
		
		// Waits one frame at a time until the server callback sets finished, so RunTutorialEnd
		// resumes only after the response has been handled.
		while (!finished)
		{
			yield return null;
		}
	}

	/// <summary>
	/// ページ上のボタンを押した時の処理です
	/// </summary>
	/// <param name="buttonName">Button name.</param>
	void OnClickPageButton(string buttonName)
	{
		// For example, on page 8 only a "SummonContainer" click made one second or more after the
		// page appeared advances. Earlier clicks and other buttons are ignored. The length check
		// keeps the index from going past buttonNames.
		if (currentPageIndex < buttonNames.Length
			&& buttonName == buttonNames[currentPageIndex]
			&& this.currentpageWaitSec >= TutorialController.pageWaitSec)
		{
			// 該当ページのクリックの場合はページを進める
			GoToNextPage();
		}
	}

	/// <summary>
	/// ページが遷移した時に呼びされます
	/// </summary>
	/// <param name="pageIndex">Page index.</param>
	void OnPageChange(int pageIndex)
	{
		var playerData = (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();

		this.currentpageWaitSec = 0;

		// Pages 2 and 5 show the player's face and hair from the player figure. Page 7 moves the
		// camera to a point one unit above the portal. Page 9 selects the portal. Pages 7 and 9 do
		// nothing when no portal was found.
		if (pageIndex == 2 || pageIndex == 5)
		{
			var face = TALDAREN.Utility.FindComponentAll<UISprite>(this.pages[pageIndex], "PlayerFaceSprite");
			var hair = TALDAREN.Utility.FindComponentAll<UISprite>(this.pages[pageIndex], "PlayerHairSprite");

			if (face != null && hair != null)
			{
				BrisanixIconManager.ChangeFaceIcon(face, playerData.figure.sex, playerData.figure.face_type, playerData.figure.skin_color);
				BrisanixIconManager.ChangeHairIcon(hair, playerData.figure.sex, playerData.figure.hair_type, playerData.figure.hair_color);
			}
		}
		else if (pageIndex == 7)
		{
			if (this.summonPortal != null)
			{
				var cameraCtrl = GameObject.FindObjectOfType<BrisanixCameraCtrl>();
				cameraCtrl.LookAtInterporate((this.summonPortal.gameObject.transform.position + Vector3.up), 10f);
			}
		}
		else if (pageIndex == 9)
		{
			if (this.summonPortal != null)
			{
				// かざされている画像がモンスターに切り替わる
				TALDAREN.GameController.instance.ChangeSelectAndDrag(this.summonPortal);
			}
		}
	}

	public override void Open()
	{
		base.Open();

		// すべての入力を無効化
		this.enableInputHandle = BrisanixGameSystemManager.instance.DisableInput();

		InitPages();
		// This shows page 0 before the portal is searched for, which works because only pages 7
		// and 9 and the end sequence read summonPortal.
		GoToNextPage();

		// ページ中に必要になるゴブリンのポータルを検索して保存
		var folder = TALDAREN.UnitManager.instance.GetDefaultUnitFolder();
		var units = folder.GetComponentsInChildren<TALDAREN.Unit>();
		foreach (var iter in units)
		{
			// The first unit of type SummoningPortal is kept. If there is none, summonPortal stays
			// null.
			if (iter.unitType == (int)BrisanixUnitTypes.SummoningPortal)
			{
				this.summonPortal = iter;
				break;
			}
		}
	}

	protected override void CloseCommon()
	{
		// 入力の無効化を解除
		BrisanixGameSystemManager.instance.EnableInput(this.enableInputHandle);

		base.CloseCommon();
	}
	public override void Undo()
	{
	}

	/// <summary>
	/// UIボタンをクリックしたときの処理
	/// </summary>
	/// <param name="uiButton">UIButtonコンポーネント</param>
	public override void ClickButton(UIButton uiButton)
	{
		// The clicked button's GameObject name is what OnClickPageButton compares against
		// buttonNames.
		this.OnClickPageButton(uiButton.name);
	}
}
