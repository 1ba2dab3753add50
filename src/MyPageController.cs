/*
 * Drives the my-page screen: opening it closes the active skill menu, hides 3D icons and the
 * room-edit UI, shows job icons for the selected attack deck and the defense deck, and caches each
 * deck's active skills by slot. Closing, or returning from a child page, restores the room UI and
 * icons and empties that cache. Button clicks route to the deck, battle-chat or profile pages. The
 * level-2 tutorial dialog starts on each open until its callback marks it cleared.
 */
using UnityEngine;
using System.Collections.Generic;
using TALDAREN;
using System.Collections;
using TALDAREN.Logic;

public class MyPageController : PageControllerBase<MyPageController>
{
	static Dictionary<string, int> cbx;
	
	public override void Open ()
	{
		base.Open ();
		
		var button = pageContainer.FindChild("AttackDeck1Button");
		if(button != null)
		{
			button.ChangeLabel("Label", LocalizeManager.Get("AboutUser_002_010"));
		}
		
		// The badge on the attack button follows the edit room's new-skill-point flag.
		pageContainer.ChangeActive("AttackDeck1Badge", EditRoom_SceneUIController.instance.isNewSkillPoint);
		//アクティブスキルメニューが動作してたら終了する！
		BrisanixActiveMenuManager.instance.Close(false);

		//3dアイコンがあったら消す
		if(BrisanixGameSystemManager.instance != null)
		{
			BrisanixGameSystemManager.instance.Hide3DIcons();
		}

		//部屋編集UIがあったら非表示
		if(EditRoomSceneManager.isInstanciated)
		{
			EditRoomSceneManager.instance.ShowRoomEditUI(false);
		}

		SetJobIcon(pageContainer, (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData());

		BrisanixLogicPlayerData brisanixPlayerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
		// Deck index i maps to a slot ID through the DeckLabel enum; the cache keeps each slot's
		// job type and skill IDs until CloseCommon clears it.
		for(int i = 0; i < brisanixPlayerData.brisanixDecks.Length; i++)
		{
			var deckSlotID = MyPageDeckController.GetSlotID((MyPageDeckController.DeckLabel)i);
			Singleton<MyPageSkillSetCache>.instance.Store(deckSlotID, (BrisanixJobType)brisanixPlayerData.GetJobType(deckSlotID), brisanixPlayerData.brisanixDecks[i].active_skill_ids);
		}

		//チュートリアルレベル２
		BrisanixLogicPlayerData brisanixData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
		// The tutorial coroutine starts on every open while tutorial 2 is not cleared.
		if(!brisanixData.IsClearedIndividualTurorial(2))
		{
			StartCoroutine(StartTutorial());
		}
		
		//開発中パネル非表示
		var developPanel = pageContainer.FindChild("+150_DevelopPanel");
		if(developPanel != null)
		{
			developPanel.ChangeChildrenActive(false);
		}
	}

	public override void OnBackPage ()
	{
		// Job icons are redrawn on going back, so they match the current player data.
		SetJobIcon(pageContainer, (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData());
		
		base.OnBackPage ();
	}

	public override void OnExitFromChildPage ()
	{
		// CloseCommon runs before the base handler, so coming back from a child page also restores
		// the room UI and icons and empties the skill cache.
		this.CloseCommon();
		
		//子ページから帰ってきた
		base.OnExitFromChildPage ();
	}

	protected override void CloseCommon ()
	{
		//部屋編集UIがあったら可視化
		if(EditRoomSceneManager.isInstanciated)
		{
			EditRoomSceneManager.instance.ShowRoomEditUI(true);
		}
		
		//3dアイコン再出現
		if(BrisanixGameSystemManager.instance != null)
		{
			BrisanixGameSystemManager.instance.Show3DIcons();
		}

		// Emptied here, so the next Open rebuilds it from player data.
		Singleton<MyPageSkillSetCache>.instance.Clear();
		
		base.CloseCommon();
	}

	/// <summary>
	/// For the selected attack deck and deck index 3, shows only the sprite whose divArray position
	/// equals that deck's job type and hides the rest.
	/// </summary>
	public static void SetJobIcon(GameObject container, BrisanixLogicPlayerData brisanixPlayeData)
	{
		// Indexed by deck index: indices 0 to 2 all use the single attack button, and 3 uses the
		// defense button.
		string[] containerArray = new string[]{
			"AttackDeck1Button",		//滞在してるのが第1攻撃デッキなら使う
			"AttackDeck1Button",		//第2攻撃デッキなら使う……が第１攻撃デッキのコンテナにあるものを呼ぶことにする
			"AttackDeck1Button",		//同上
			"DefenseDeckButton",		//むしろ防衛デッキである
		};

		// Position equals the job type value; the loop starts at 1, so a job type of 0 hides every
		// sprite.
		string[] divArray = new string[]{
			string.Empty,		//invalid
			"/Class_twb_Sprite",//twb
			"/Class_swd_Sprite",//sword
			"/Class_bow_Sprite",//bow
			"/Class_stf_Sprite",//staff
			"/Class_clw_Sprite",//claw
			"/Class_axe_Sprite",//axe
		};

		var showDecks = new int[]{
			LogicPlayerData.GetDeckIndex(brisanixPlayeData.deck_slot_id),
			3	//動的変更することはないと思うので固定で
		};
		foreach(var index in showDecks)
		{
			var jobType = brisanixPlayeData.GetJobType_(index);

			for(int i = 1; i < divArray.Length; i++)
			{
				var curpath = containerArray[index] + divArray[i];
				// For deck index 0 with job type 2, only AttackDeck1Button/Class_swd_Sprite is
				// active and the other five sprites are hidden.
				container.ChangeActive(curpath, i == jobType);
			}
		}
		container.ChangeLabel("DeckNumberLabel", LocalizeManager.Get("AboutUser_002_011", brisanixPlayeData.deck_slot_id));
	}

	public override void ClickButton (UIButton uiButton)
	{
		// Stays null for buttons that open no deck, so the final check skips OpenDeck.
		MyPageDeckController.DeckLabel? deckLabel = null;
		switch (uiButton.name)
		{
		case "CloseButton" : Close (); break;

		//デッキ画面へ
		case "DefenseDeckButton" :		deckLabel = MyPageDeckController.DeckLabel.Defence; break;
		case "AttackDeck1Button" :		
			{
				BrisanixLogicPlayerData brisanixPlayerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
				// Opens whichever attack deck is currently selected, converting its slot ID to a
				// deck index.
				deckLabel = (MyPageDeckController.DeckLabel)LogicPlayerData.GetDeckIndex(brisanixPlayerData.deck_slot_id);
				break;
			}

		case "EditBattleChatButton":
			EditBattleChatController.instance.Open();
			break;
		case "ProfileButton":
			// Tells the profile page which controller to return to before it opens.
			MyPageProfileController.instance.oneTimeBeforePageController = this;
			MyPageProfileController.instance.Open();
			break;
		}

		// OpenDeck is called only once the deck page's container has been registered.
		if(deckLabel.HasValue && MyPageDeckController.instance.pageContainer != null)
		{
			MyPageDeckController.instance.OpenDeck(deckLabel.Value);
		}
	}

	IEnumerator StartTutorial()
	{
		var dialog = new DialogManager.DialogBase("TutorialLevel2_MypageDialogContainer", "OKButton");
		// The callback marks tutorial 2 cleared, so later opens skip the dialog.
		yield return StartCoroutine(DialogManager.instance.Exec(dialog, false, delegate (string btn) {
			BrisanixLogicPlayerData brisanixData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
			brisanixData.ClearIndividualTurorial(2);
		}));
	}
}
