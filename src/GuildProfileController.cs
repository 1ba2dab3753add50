using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using TALDAREN;
using TALDAREN.Network;
using TALDAREN.Logic;
using GameServer.Protocol;


/**
 * ギルドのプロフィール画面を制御するコントローラ
 */
public class GuildProfileController : PageControllerBase<GuildProfileController>
{
	//--------
	#region Member variable
	private PlayerGen playerGen = null;
	private Camera playerCamera = null;

	private GuildSummonsList.USER_STATUS_BY_LIST_WITH_SUMMON currentMemberInfo = null;
	private GuildSummonsDetail.Response currentMemberDetail = null;
	private PlayerGen.EquipmentsDesc currentEquipmentsDesc = default(PlayerGen.EquipmentsDesc);

	private string summoningUserId = string.Empty;
	[HideInInspector]public bool needToRefreshList { get; set; }
	[HideInInspector]public GameObject summonEffectPrefabA { get; set; }
	[HideInInspector]public GameObject summonEffectPrefabB { get; set; }

	private BrisanixEquipmentCategoryType currentCategoryType = BrisanixEquipmentCategoryType.Count;
	private int currentSkillIndex = -1;
	private PageView view = new PageView();
	#endregion


	//--------
	#region Property
	private bool isSummoningOtherUser
	{
		get { return ! string.IsNullOrEmpty(summoningUserId) && currentMemberInfo.status.user_id != summoningUserId; }
	}
    #endregion


    //--------
    #region Web request
    // ギルドメンバーを召喚
    private static IEnumerator RequestGuildSummonsSummon(string userId, GuildSummonsDetail.Response playerDetail, AsyncCallback<GuildSummonsSummon.Response> callback)
	{
		bool finish = false;
		GuildSummonsSummon.Request request = new GuildSummonsSummon.Request();
		request.target_user_id = userId;
		request.check_sum = playerDetail.check_sum;
		request.time = Clock.instance.GetTime();

		BrisanixServiceManager.service.gsConnection.GuildSummonsSummon(request,
				new AsyncCallback<GuildSummonsSummon.Response>((GuildSummonsSummon.Response response, AsyncRequestError err) =>
				{
					finish = true;
					if (callback != null) callback(response, err);
				}));
		while(!finish) yield return null;
	}

	// ギルドメンバーの召喚をコール
	private static IEnumerator RequestGuildSummonsCall(string userId, AsyncCallback<GuildSummonsCall.Response> callback)
	{
		bool finish = false;
		GuildSummonsCall.Request request = new GuildSummonsCall.Request();
		request.target_user_id = userId;
		request.time = Clock.instance.GetTime();
		
		BrisanixServiceManager.service.gsConnection.GuildSummonsCall(request,
				new AsyncCallback<GuildSummonsCall.Response>((GuildSummonsCall.Response response, AsyncRequestError err) =>
					{
						finish = true;
						if (callback != null) callback(response, err);
					}));
		while(!finish) yield return null;
	}

	// ギルドメンバーの召喚をキャンセル
	private static IEnumerator RequestGuildSummonsCancel(string userId, AsyncCallback<GuildSummonsCancel.Response> callback)
	{
		bool finish = false;
		GuildSummonsCancel.Request request = new GuildSummonsCancel.Request();
		request.target_user_id = userId;
		request.time = Clock.instance.GetTime();
		
		BrisanixServiceManager.service.gsConnection.GuildSummonsCancel(request,
				new AsyncCallback<GuildSummonsCancel.Response>((GuildSummonsCancel.Response response, AsyncRequestError err) =>
					{
						finish = true;
						if (callback != null) callback(response, err);
					}));
		while(!finish) yield return null;
	}

	// ギルドメンバーの歓迎不可時間を消化
	private static IEnumerator RequestGuildSummonsFinishCooltime(string userId, AsyncCallback<GuildSummonsFinishCooltime.Response> callback)
	{
		bool finish = false;
		GuildSummonsFinishCooltime.Request request = new GuildSummonsFinishCooltime.Request();
		request.target_user_id = userId;
		request.time = Clock.instance.GetTime();
		
		BrisanixServiceManager.service.gsConnection.GuildSummonsFinishCooltime(request,
				new AsyncCallback<GuildSummonsFinishCooltime.Response>((GuildSummonsFinishCooltime.Response response, AsyncRequestError err) =>
				{
					finish = true;
					if (callback != null) callback(response, err);
				}));
		while(!finish) yield return null;
	}
	#endregion


	//--------
	#region Action coroutine
	private IEnumerator WaitSummon()
	{
		// 討伐リミットチェック
		if (Clock.instance.GetTime() - currentMemberInfo.battle_at >= 24 * 3600)
		{
			string title = LocalizeManager.Get("Guild_Error_Dialog_099_001");	// エラー
			string message = LocalizeManager.Get("Guild_Error_Dialog_099_002");	// ここまでにしておこう…。
			BrisanixConfirmDialogS errorDialog = new BrisanixConfirmDialogS(title, message, null);
			DialogManager.instance.StartCoroutine(DialogManager.instance.Exec((DialogManager.DialogBase)errorDialog, false, (string buttonName) => { }));
			needToRefreshList = true;
			Back();
			yield break;
		}

		// マナのチェック
		Cost cost = new Cost(ResourceType.Mana, currentMemberDetail.need_mana);
		bool isOk = false;
		yield return this.StartCoroutine(BrisanixResourceCostProcess.Create().Exec(cost, false,
																				 (BrisanixResourceCostProcess.Result result) =>
			{
				isOk = (result == BrisanixResourceCostProcess.Result.OK);
			}));
		if (!isOk) yield break;

		// 実行
		uint error_status = 0;
		bool requestOk = false;
		BrisanixGameSystemManager.instance.StartLoadSpinner(true);
		yield return this.StartCoroutine(RequestGuildSummonsSummon(currentMemberInfo.status.user_id, currentMemberDetail,
				(GuildSummonsSummon.Response response, AsyncRequestError err) =>
				{
					BrisanixGameSystemManager.instance.StopLoadSpinner();
					if (err == AsyncRequestError.OK)
					{
						needToRefreshList = true;
						error_status = response.error_status;
						requestOk = true;
					}
				}));
		if (!requestOk) yield break;
		if (error_status != 0)
		{
			GuildController.OpenErrorDialog(error_status, currentMemberInfo.status.name, 0);
			Back();
			yield break;
		}

		CloseEquipmentInfo();
		CloseSkillInfo();

		UIButton[] buttons = pageContainer.GetComponentsInChildren<UIButton>(true);
		foreach(UIButton button in buttons) button.isEnabled = false;

		LogicCost.Pay(cost);

		currentMemberInfo.is_summoning = currentMemberDetail.is_summoning = true;
		summoningUserId = currentMemberInfo.status.user_id;
		GuildController.FindGuildPortal().SetGuildBoss(currentMemberDetail.player_status);	// 自分のポータルを更新
		UpdateButtonState();

		// 召喚演出
#if (!UNITY_NOWEB)
		playerGen.SetAppealMotion(3);
#endif
		if (summonEffectPrefabA != null)
		{
			yield return new WaitForSeconds(0.5f);
			Vector3 effectPos = playerGen.GetPosition();
			effectPos.y += 2.5f;	// 腰あたりから
			GameObject.Instantiate(summonEffectPrefabA, effectPos, Quaternion.identity);
			BrisanixSoundManager.se.Play(Brisanix.SE.ID_242);	// 地面から上に伸びる光
			yield return new WaitForSeconds(0.5f);
			WipeCtrl.instance.SetColor(Color.white);
			WipeCtrl.instance.FadeOut(0.5f, 1);
			yield return new WaitForSeconds(0.3f);
			BrisanixSoundManager.se.Play(Brisanix.SE.ID_246);	// 光が点滅するシャキーンってやつ
			yield return new WaitForSeconds(1.7f);
		}

		foreach(UIButton button in buttons) button.isEnabled = true;
		Close();

		BrisanixGameSystemManager.instance.Hide3DIcons();
		int handle = BrisanixGameSystemManager.instance.DisableInput(-1);
		int ghandle = BrisanixGameSystemManager.instance.DisableGUIInteraction(-1);
		GameObject portal = UnitManager.instance.FindUnit(GuildController.FindGuildPortal().unitID);
		CameraCtrl.instance.LookAtInterporate(portal.transform.position, CameraCtrl.instance.minAngle);
		WipeCtrl.instance.FadeIn(1f, 1);
		yield return new WaitForSeconds(1f);
		WipeCtrl.instance.SetColor(Color.black);

		// 出現演出
		if (summonEffectPrefabB != null)
		{
			GameObject.Instantiate(summonEffectPrefabB, portal.transform.position, Quaternion.identity);	// 飛ぶエフェクト
			yield return new WaitForSeconds(1.0f);
			BrisanixSoundManager.se.Play(Brisanix.SE.ID_472);	// 花火
		}

		GameObject dialogPrefab = AssetsManager.instance.LoadResourceFromCache<GameObject>("Prefabs/Dialog/GuildSummonDialogContainer");
		GameObject dialog = NGUITools.AddChild(NGUIBridge.FrontPanel, dialogPrefab);
		if (dialog != null)
		{
			NGUIBridge.ChangeLabel(dialog, "TextBoxLabel", LocalizeManager.Get("Guild_Summon_003_001", currentMemberDetail.player_status.name));	// XXXさんが音もなく現れた
			foreach(UITweener tween in dialog.GetComponentsInChildren<UITweener>(true))
			{
				tween.ResetToBeginning();
				tween.PlayForward();
			}
			yield return new WaitForSeconds(3f);
			GameObject.Destroy(dialog);
		}

		BrisanixGameSystemManager.instance.EnableInput(handle);
		BrisanixGameSystemManager.instance.EnableGUIInteraction(ghandle);
		BrisanixGameSystemManager.instance.Show3DIcons();
	}

	private IEnumerator WaitFinishCooltime()
	{
		// ジェムのチェック
		long gem = GemCostCalculator.Get(GemCostCalculator.TableType.Time, currentMemberInfo.cooltime_end_at - Clock.instance.GetTime());
		Cost cost = new Cost(ResourceType.Gem, gem);
		bool isOk = false;
		yield return this.StartCoroutine(BrisanixResourceCostProcess.Create().Exec(cost, false,
																				 (BrisanixResourceCostProcess.Result result) =>
			{
				isOk = (result == BrisanixResourceCostProcess.Result.OK);
			}));
		if (!isOk) yield break;

		BrisanixGameSystemManager.instance.StartLoadSpinner(true);
		yield return this.StartCoroutine(RequestGuildSummonsFinishCooltime(currentMemberInfo.status.user_id,
				(GuildSummonsFinishCooltime.Response response, AsyncRequestError err) =>
				{
					BrisanixGameSystemManager.instance.StopLoadSpinner();
					if (err == AsyncRequestError.OK)
					{
						needToRefreshList = true;
						if (response.error_status == 0)
						{
							LogicCost.Pay(cost);
							currentMemberInfo.cooltime_end_at = currentMemberDetail.cooltime_end_at = Clock.instance.GetTime();
							UpdateButtonState();
						}
						else
						{
							GuildController.OpenErrorDialog(response.error_status, currentMemberInfo.status.name, 0);
							Back();
						}
					}
				}));
	}
	
	private IEnumerator WaitCall()
	{
		BrisanixGameSystemManager.instance.StartLoadSpinner(true);
		yield return this.StartCoroutine(RequestGuildSummonsCall(currentMemberInfo.status.user_id,
				(GuildSummonsCall.Response response, AsyncRequestError err) =>
				{
					BrisanixGameSystemManager.instance.StopLoadSpinner();
					if (err == AsyncRequestError.OK)
					{
						needToRefreshList = true;
						if (response.error_status == 0)
						{
							string message = LocalizeManager.Get("Guild_Summon_002_015", currentMemberInfo.status.name);	// XXさんから呼びかけの言葉があるぜ。
							GuildController.OpenMessageDialog(message, 2f);
							Back();
						}
						else
						{
							GuildController.OpenErrorDialog(response.error_status, currentMemberInfo.status.name, 0);
							Back();
						}
					}
				}));
	}
	
	private IEnumerator WaitCancel()
	{
		string title = LocalizeManager.Get("Guild_Summon_002_013");	// 交渉の撤回
		string message = LocalizeManager.Get("Guild_Summon_002_014");	// 「この方を復帰させるという交渉を撤回します。よろしいですか…？」
		string yesButton = LocalizeManager.Get("Button_Txt_004");	// OK
		bool ok = false;
		yield return this.StartCoroutine(GuildController.WaitConfirmDialog(title, message, yesButton, () => { ok = true; }));
		if (!ok) yield break;

		BrisanixGameSystemManager.instance.StartLoadSpinner(true);
		yield return this.StartCoroutine(RequestGuildSummonsCancel(currentMemberInfo.status.user_id,
				(GuildSummonsCancel.Response response, AsyncRequestError err) =>
				{
					BrisanixGameSystemManager.instance.StopLoadSpinner();
					if (err == AsyncRequestError.OK)
					{
						needToRefreshList = true;
						if (response.error_status == 0)
						{
							GuildController.FindGuildPortal().RemoveGuildBoss();	// 自分がポータルにいる場合があるから戻す
							summoningUserId = string.Empty;
							Back();
						}
						else
						{
							GuildController.OpenErrorDialog(response.error_status, currentMemberInfo.status.name, 0);
							Back();
						}
					}
				}));
	}
	#endregion


	//--------
	#region Logic
	private IEnumerator LoadPlayerData()
	{
		playerGen = FindObjectOfType(typeof(PlayerGen)) as PlayerGen;
		playerCamera = Utility.FindComponentAll<Camera>(GameObject.Find("World"), "MyPageProfileCamera");
		if (playerCamera != null) playerCamera.gameObject.SetActive(true);

		// スキルデータを用意
		for(int i = 0; i < currentEquipmentsDesc.skillInfo.Length; ++i)
		{
			currentEquipmentsDesc.skillInfo[i] = default(PlayerGen.SkillInfo);

			if (currentMemberDetail.player_status.equipments.askl[i] != null)
			{
				currentEquipmentsDesc.skillInfo[i].id = currentMemberDetail.player_status.equipments.askl[i].id;
				currentEquipmentsDesc.skillInfo[i].lv = currentMemberDetail.player_status.equipments.askl[i].lv;
			}
		}
		var skillList = new System.Collections.Generic.List<TALDAREN.Network.CommonResponse.SubDescription.Skills>();
		foreach(TALDAREN.Network.CommonResponse.SubDescription.Skills skill in currentMemberDetail.player_status.equipments.askl)
		{
			if (skill != null) skillList.Add(skill);
		}
		foreach(TALDAREN.Network.CommonResponse.SubDescription.Skills skill in currentMemberDetail.player_status.equipments.pskl)
		{
			if (skill != null) skillList.Add(skill);
		}

		playerGen.SpawnMyPlayer(currentMemberDetail.player_status.status.lv, currentEquipmentsDesc, currentMemberDetail.player_status.figure, skillList.ToArray(), false);
#if (!UNITY_NOWEB)
		playerGen.ChangeStayMotionToStayDeckMotion();
#endif

		CharacterStatus charaStatus = playerGen.GetCharacterStatus();
		if (charaStatus == null) yield break;

		view.ShowPlayerParam(currentMemberDetail.player_status, charaStatus);
		view.ShowEquipButtons(currentEquipmentsDesc);
		view.ShowSkillButtons(currentEquipmentsDesc);
		view.ResetOpenTween();

		while(! playerGen.isCompleteSetup) yield return null;
		view.PlayOpenTween();
	}


	private void UpdateButtonState()
	{
		view.SetupButton(currentMemberInfo, isSummoningOtherUser);
	}
	#endregion


	//--------
	#region 装備情報
	private void OpenEquipmentInfo(BrisanixEquipmentCategoryType category)
	{
		if (currentCategoryType == category) return;
		CloseSkillInfo();
		currentCategoryType = category;

		bool isJewel = false;
		var desc = currentEquipmentsDesc;

		switch(category)
		{
		case BrisanixEquipmentCategoryType.WEAPON:
			view.OpenEquipmentInfo(desc.weaponMasterID, desc.weaponLv, desc.weaponBonus, isJewel);
			break;
		case BrisanixEquipmentCategoryType.HELMET:
			view.OpenEquipmentInfo(desc.hlmMasterID, desc.hlmLv, desc.hlmBonus, isJewel);
			break;
		case BrisanixEquipmentCategoryType.BODYARMOR:
			view.OpenEquipmentInfo(desc.bdaMasterID, desc.bdaLv, desc.bdaBonus, isJewel);
			break;
		case BrisanixEquipmentCategoryType.GLOVE:
			view.OpenEquipmentInfo(desc.glvMasterID, desc.glvLv, desc.glvBonus, isJewel);
			break;
		case BrisanixEquipmentCategoryType.BOOTS:
			view.OpenEquipmentInfo(desc.btsMasterID, desc.btsLv, desc.btsBonus, isJewel);
			break;
		case BrisanixEquipmentCategoryType.ACCESSORY:
			view.OpenEquipmentInfo(desc.acsMasterID, desc.acsLv, desc.acsBonus, isJewel);
			break;
		}
	}

	private void CloseEquipmentInfo()
	{
		view.CloseEquipmentInfo();
		currentCategoryType = BrisanixEquipmentCategoryType.Count;
	}
	#endregion


	//--------
	#region スキル情報
	private void OpenSkillInfo(int index)
	{
		if (currentSkillIndex == index) return;
		CloseEquipmentInfo();
		currentSkillIndex = index;

		bool isPassive = false;
		var desc = currentEquipmentsDesc;

		view.OpenSkillInfo(desc.skillInfo[index].id, desc.skillInfo[index].lv, isPassive);
	}

	private void CloseSkillInfo()
	{
		view.CloseSkillInfo();
		currentSkillIndex = -1;
	}
	#endregion


	//--------
	#region Page control
	// GuildController側から呼ばれる
	public void Open(GuildSummonsList.USER_STATUS_BY_LIST_WITH_SUMMON member, GuildSummonsDetail.Response detail, string summonedUserId)
	{
		base.Open();

		BrisanixActiveMenuManager.instance.Close(false);
		BrisanixGameSystemManager.instance.Hide3DIcons();
		EditRoomSceneManager.instance.ShowRoomEditUI(false);
		currentMemberInfo = member;
		currentMemberDetail = detail;
		summoningUserId = summonedUserId;
		currentEquipmentsDesc = CharacterViewHelper.GetEquipmentsDesc(currentMemberDetail.player_status);
		view.Init(this);
		view.SetupButton(member, isSummoningOtherUser);
		view.SetupEquipCost(member);
		StartCoroutine(LoadPlayerData());

#if (!UNITY_NOWEB)
		// 操作用コンポーネントを差し替え
		var manipButton = GetUIButton("ProfileManipulateButton");
		if (manipButton != null && manipButton as CharacterViewHelper.ManipulateAreaButton == null)
		{
			RemoveButton("ProfileManipulateButton");
			var manip = manipButton.gameObject.ReplaceComponent<UIButton, CharacterViewHelper.ManipulateAreaButton>(manipButton);
			manip.Setup(playerGen);
		}
#endif
	}

	public override void Open()
	{
		Open(null, null, string.Empty);
	}

	protected override void CloseCommon()
	{
		PlayerGen playerGen = FindObjectOfType(typeof(PlayerGen)) as PlayerGen;
		if (playerGen != null) playerGen.Remove();
		if (playerCamera != null) playerCamera.gameObject.SetActive(false);

		BrisanixGameSystemManager.instance.Show3DIcons();
		EditRoomSceneManager.instance.ShowRoomEditUI(true);
		base.CloseCommon();
	}

	public override void Undo()
	{
		base.Undo();
	}

	public override void ClickButton(UIButton uiButton)
	{
		switch(uiButton.name)
		{
		case "GuildCloseButton":
			Close();
			break;
			
		case "BackButton":
			Back();
			break;

		case "SummonButton_1":
		case "NotEnoughButton_5":
		case "NoResourceButton_6":
			StartCoroutine(WaitSummon());
			break;
			
		case "CoolTimeButton_3":
			StartCoroutine(WaitFinishCooltime());
			break;
			
		case "CollingButton_4":
			StartCoroutine(WaitCall());
			break;
			
		case "SummonCancelButton_8":
			StartCoroutine(WaitCancel());
			break;
			
		case "EquipSprite1": OpenEquipmentInfo(BrisanixEquipmentCategoryType.WEAPON);   break;
		case "EquipSprite2": OpenEquipmentInfo(BrisanixEquipmentCategoryType.HELMET);   break;
		case "EquipSprite3": OpenEquipmentInfo(BrisanixEquipmentCategoryType.BODYARMOR);break;
		case "EquipSprite4": OpenEquipmentInfo(BrisanixEquipmentCategoryType.GLOVE);    break;
		case "EquipSprite5": OpenEquipmentInfo(BrisanixEquipmentCategoryType.BOOTS);    break;
		case "EquipSprite6": OpenEquipmentInfo(BrisanixEquipmentCategoryType.ACCESSORY);break;

		case "ProfileEquipInfoBgSprite":
			CloseEquipmentInfo();
			break;

		case "SkillSprite1": OpenSkillInfo(0); break;
		case "SkillSprite2": OpenSkillInfo(1); break;
		case "SkillSprite3": OpenSkillInfo(2); break;
		case "SkillSprite4": OpenSkillInfo(3); break;

		case "ProfileSkillInfoBgSprite":
			CloseSkillInfo();
			break;
		}
	}
	#endregion


	#region PageView
	private class PageView : ProfilePageView
	{
		private bool isInitialized = false;
		private List<GameObject> mainButtonObjects = new List<GameObject>();
		private List<UILabel> mainLabels = new List<UILabel>();
		private GameObject costBarContainer = null;
		private List<UITweener> openTweens = null;
		private List<UITweener> summonTweens = null;


		public override void Init(IPageController pageController)
		{
			base.Init(pageController);
			if (isInitialized) return;
			isInitialized = true;

			costBarContainer = Utility.FindChild(pageContainer, "GuildMenProfileContainer_C");
			NGUIBridge.ChangeActive(pageContainer, "MYGuildHeaderContainer", false);

			// 召喚メインボタンボタンを用意
			string[] searchButtonObjName = { string.Empty,												// index 0
											 "SummonButton_1", "CostOverButton_2", "CoolTimeButton_3",	// index 1 ~ 3
											 "CollingButton_4", "NotEnoughButton_5", "NoResourceButton_6",	// index 4 ~ 6
											 "CollingGrayButton_7", "SummonCancelButton_8"};				// index 7 ~ 8
			GameObject buttonRootObj = Utility.FindChild(pageContainer, "GuildSummonButtonObject");
			foreach(string name in searchButtonObjName) mainButtonObjects.Add(string.IsNullOrEmpty(name) ? null : Utility.FindChild(buttonRootObj, name));

			//  説得文言ラベルを用意
			string[] searchLabelObjName = { string.Empty,			// index 0
											"MenberChangeLabel_1", "CostOverLabel_2", "CoolTimeLabel_3",	// index 1 ~ 3
											"LastTimeButtleLabel_4", "MenberChangeLabel_1", "NoResourceLabel_6",	// index 4 ~ 6
											"LastTimeButtleLabel_7", string.Empty};	// index 7 ~ 8
			GameObject labelRootObj = Utility.FindChild(pageContainer, "GuildeMenberErrorObject");
			foreach(string name in searchLabelObjName) mainLabels.Add(string.IsNullOrEmpty(name) ? null : Utility.FindComponentAll<UILabel>(labelRootObj, name));

			openTweens = new List<UITweener>();
			summonTweens = new List<UITweener>();
			foreach(UITweener tween in pageContainer.GetComponentsInChildren<UITweener>(true))
			{
				if (tween.tweenGroup == 0)
				{
					openTweens.Add(tween);
				}
				else if (tween.tweenGroup == 3)
				{
					summonTweens.Add(tween);
				}
				tween.ResetToBeginning();
				tween.enabled = false;
			}
		}

		private GameObject ActivateButton(int index, string labelText = "")
		{
			GameObject activeObject = null;
			for(int i = 0; i < mainButtonObjects.Count; ++i)
			{
				GameObject buttonObject = mainButtonObjects[i];
				if (buttonObject == null || activeObject == buttonObject) continue;

				if (i == index)
				{
					buttonObject.SetActive(true);
					activeObject = buttonObject;
				}
				else
				{
					buttonObject.SetActive(false);
				}
			}

			UILabel activeLabel = null;
			for(int i = 0; i < mainLabels.Count; ++i)
			{
				UILabel label = mainLabels[i];
				if (label == null || activeLabel == label) continue;

				if (! string.IsNullOrEmpty(labelText) && i == index)
				{
					label.gameObject.SetActive(true);
					label.text = labelText;
					activeLabel = label;
				}
				else
				{
					label.gameObject.SetActive(false);
				}
			}

			return activeObject;
		}

		public void SetupButton(GuildSummonsList.USER_STATUS_BY_LIST_WITH_SUMMON summary, bool isSummoningOtherUser)
		{
			long now = Clock.instance.GetTime();
			uint maxCost = GuildController.GetMaxEquipmentCost();
			long maxMana = LogicResource.instance.GetCapacity(ResourceType.Mana);
			var status = GuildController.GetSummonMemberStatus(summary, maxCost, maxMana, now);

			switch(status)
			{
			case GuildController.SummonMemberStatus.SUMMONING:
				ActivateButton(8);
				break;
				
			case GuildController.SummonMemberStatus.LACK_OF_COST:
				GameObject reinforceInfo = ActivateButton(2, LocalizeManager.Get("Guild_Summon_002_016"));
				NGUIBridge.ChangeLabel(reinforceInfo, "CostOverValueLabel", LocalizeManager.Get("Guild_Summon_002_005", summary.need_mana));
				break;
				
			case GuildController.SummonMemberStatus.LACK_OF_MANA:
				GameObject resourceInfo = ActivateButton(6, LocalizeManager.Get("Guild_Summon_002_011"));
				NGUIBridge.ChangeLabel(resourceInfo, "NoResourceValueLabel", LocalizeManager.Get("Guild_Summon_002_005", summary.need_mana));
				break;
				
			case GuildController.SummonMemberStatus.SUMMON_COOLTIME:
				long remainTime = summary.cooltime_end_at - now;
				GameObject cooltimeInfo = ActivateButton(3, LocalizeManager.Get("Guild_Summon_002_010", Clock.instance.ConvertShieldFormatText(remainTime)));
				long gem = GemCostCalculator.Get(GemCostCalculator.TableType.Time, summary.cooltime_end_at - now);
				NGUIBridge.ChangeLabel(cooltimeInfo, "CoolTimeValueLabel", LocalizeManager.Get("Guild_Summon_002_007", gem));
				break;
				
			case GuildController.SummonMemberStatus.CALL_COOLTIME:
				long remainCallTime = summary.call_available_at - now;
				ActivateButton(7, LocalizeManager.Get("Guild_Summon_002_012", Clock.instance.ConvertShieldFormatText(remainCallTime)));
				break;
				
			case GuildController.SummonMemberStatus.CALLABLE:
				ActivateButton(4, LocalizeManager.Get("Guild_Summon_002_017"));
				break;
				
			case GuildController.SummonMemberStatus.SUMMONABLE:
				var playerData = LogicDataBase.instance.GetPlayerData() as BrisanixLogicPlayerData;
				if (summary.need_mana > playerData.mana)
				{
					// 説得費用不足
					GameObject notEnoughInfo = ActivateButton(5, isSummoningOtherUser ? LocalizeManager.Get("Guild_Summon_002_018") : string.Empty);
					NGUIBridge.ChangeLabel(notEnoughInfo, "NotEnoughValueLabel", LocalizeManager.Get("Guild_Summon_002_005", summary.need_mana));
				}
				else
				{
					// 居場所あり
					GameObject summonableInfo = ActivateButton(1, isSummoningOtherUser ? LocalizeManager.Get("Guild_Summon_002_018") : string.Empty);
					NGUIBridge.ChangeLabel(summonableInfo, "SummonValueLabel", LocalizeManager.Get("Guild_Summon_002_005", summary.need_mana));
				}
				break;
			}
		}

		public void SetupEquipCost(GuildSummonsList.USER_STATUS_BY_LIST_WITH_SUMMON summary)
		{
			var maxCost = GuildController.GetMaxEquipmentCost();
			NGUIBridge.ChangeActive(costBarContainer, "GuildMenProfileSprite_1", true);
			NGUIBridge.ChangeActive(costBarContainer, "GuildMenProfileSprite_34567", false);
			NGUIBridge.ChangeLabel(costBarContainer, "CostLabel", LocalizeManager.Get("Guild_Summon_002_003", summary.equipment_cost));

			// 強化推奨
			NGUIBridge.ChangeColor<UILabel>(costBarContainer, "CostLabel", summary.equipment_cost > maxCost ? Color.red : Color.white);
			NGUIBridge.ChangeLabel(costBarContainer, "MaxCostLabel", LocalizeManager.Get("Guild_Summon_002_019", maxCost));
		}

		public void PlayOpenTween()
		{
			ResetTween(summonTweens);
			PlayTween(openTweens);
		}
		
		public void ResetOpenTween()
		{
			ResetTween(summonTweens);
			ResetTween(openTweens);
		}

		private void PlayTween(List<UITweener> tweens)
		{
			foreach(UITweener tween in tweens)
			{
				tween.ResetToBeginning();
				tween.PlayForward();
			}
		}

		private void ResetTween(List<UITweener> tweens)
		{
			foreach(UITweener tween in tweens)
			{
				tween.ResetToBeginning();
				tween.enabled = false;
			}
		}
	}
	#endregion
}
