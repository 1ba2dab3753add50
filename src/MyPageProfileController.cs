using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TALDAREN;
using TALDAREN.Network.CommonResponse;
using GameServer.Protocol;

/// <summary>
/// Profile page of any player: Open(userId) asks the server for the player's status, shows the
/// player's character, parameters, equipment and skills, and the info of the slot tapped.
/// </summary>
public class MyPageProfileController : PageControllerBase<MyPageProfileController>
{
	private PlayerGen playerGen = null;
	private Camera playerCamera = null;
	private PlayerGen.EquipmentsDesc currentEquipmentsDesc = null;
	private BrisanixEquipmentCategoryType currentCategoryType = BrisanixEquipmentCategoryType.Count;
	private int currentSkillIndex = -1;
	private ProfilePageView view = new ProfilePageView();

	public void Open(string userId)
	{
		base.Open();
		view.Init(this);
		currentCategoryType = BrisanixEquipmentCategoryType.Count;
		currentSkillIndex = -1;
		StartCoroutine(LoadPlayerData(userId));
	}

	private IEnumerator LoadPlayerData(string userId)
	{
		bool finish = false;
		PlayersTargetStatus.Response status = null;
		var request = new PlayersTargetStatus.Request();
		request.target_user_id = userId;
		BrisanixGameSystemManager.instance.StartLoadSpinner(true);
		BrisanixServiceManager.service.gsConnection.PlayersTargetStatus(request, (PlayersTargetStatus.Response response, AsyncRequestError err) =>
		{
			finish = true;
			if (err == AsyncRequestError.OK)
			{
				status = response;
			}
		});
		while (!finish)
		{
			yield return null;
		}
		BrisanixGameSystemManager.instance.StopLoadSpinner();
		// Without the player's status there is nothing to show.
		if (status == null || status.equipments == null)
		{
			Undo();
			yield break;
		}
		currentEquipmentsDesc = CharacterViewHelper.GetEquipmentsDesc(status);

		playerGen = FindObjectOfType(typeof(PlayerGen)) as PlayerGen;
		playerCamera = Utility.FindComponentAll<Camera>(GameObject.Find("World"), "MyPageProfileCamera");
		if (playerCamera != null) playerCamera.gameObject.SetActive(true);

		var skillList = new List<TALDAREN.Network.CommonResponse.SubDescription.Skills>();
		for (int i = 0; i < currentEquipmentsDesc.skillInfo.Length; ++i)
		{
			currentEquipmentsDesc.skillInfo[i] = default(PlayerGen.SkillInfo);
			if (status.equipments.askl != null && i < status.equipments.askl.Length && status.equipments.askl[i] != null)
			{
				currentEquipmentsDesc.skillInfo[i].id = status.equipments.askl[i].id;
				currentEquipmentsDesc.skillInfo[i].lv = status.equipments.askl[i].lv;
				skillList.Add(status.equipments.askl[i]);
			}
		}
		if (status.equipments.pskl != null)
		{
			foreach (var skill in status.equipments.pskl)
			{
				if (skill != null) skillList.Add(skill);
			}
		}

		CharacterStatus charaStatus = null;
		if (playerGen != null)
		{
			playerGen.SpawnMyPlayer(status.status.lv, currentEquipmentsDesc, status.figure, skillList.ToArray(), false);
			charaStatus = playerGen.GetCharacterStatus();
		}
		view.ShowPlayerParam(status, charaStatus);
		view.ShowEquipButtons(currentEquipmentsDesc);
		view.ShowSkillButtons(currentEquipmentsDesc);
	}

	public override void ClickButton(UIButton uiButton)
	{
		switch (uiButton.name)
		{
		case "CloseButton":
			Close();
			break;
		case "BackButton":
			Undo();
			break;
		case "EquipSprite1": OpenEquipmentInfo(BrisanixEquipmentCategoryType.WEAPON); break;
		case "EquipSprite2": OpenEquipmentInfo(BrisanixEquipmentCategoryType.HELMET); break;
		case "EquipSprite3": OpenEquipmentInfo(BrisanixEquipmentCategoryType.BODYARMOR); break;
		case "EquipSprite4": OpenEquipmentInfo(BrisanixEquipmentCategoryType.GLOVE); break;
		case "EquipSprite5": OpenEquipmentInfo(BrisanixEquipmentCategoryType.BOOTS); break;
		case "EquipSprite6": OpenEquipmentInfo(BrisanixEquipmentCategoryType.ACCESSORY); break;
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

	private void OpenEquipmentInfo(BrisanixEquipmentCategoryType category)
	{
		if (currentEquipmentsDesc == null || currentCategoryType == category) return;
		CloseSkillInfo();
		currentCategoryType = category;
		var desc = currentEquipmentsDesc;
		switch (category)
		{
		case BrisanixEquipmentCategoryType.WEAPON: view.OpenEquipmentInfo(desc.weaponMasterID, desc.weaponLv, desc.weaponBonus, false); break;
		case BrisanixEquipmentCategoryType.HELMET: view.OpenEquipmentInfo(desc.hlmMasterID, desc.hlmLv, desc.hlmBonus, false); break;
		case BrisanixEquipmentCategoryType.BODYARMOR: view.OpenEquipmentInfo(desc.bdaMasterID, desc.bdaLv, desc.bdaBonus, false); break;
		case BrisanixEquipmentCategoryType.GLOVE: view.OpenEquipmentInfo(desc.glvMasterID, desc.glvLv, desc.glvBonus, false); break;
		case BrisanixEquipmentCategoryType.BOOTS: view.OpenEquipmentInfo(desc.btsMasterID, desc.btsLv, desc.btsBonus, false); break;
		case BrisanixEquipmentCategoryType.ACCESSORY: view.OpenEquipmentInfo(desc.acsMasterID, desc.acsLv, desc.acsBonus, false); break;
		}
	}

	private void CloseEquipmentInfo()
	{
		view.CloseEquipmentInfo();
		currentCategoryType = BrisanixEquipmentCategoryType.Count;
	}

	private void OpenSkillInfo(int index)
	{
		if (currentEquipmentsDesc == null || currentSkillIndex == index) return;
		CloseEquipmentInfo();
		currentSkillIndex = index;
		view.OpenSkillInfo(currentEquipmentsDesc.skillInfo[index].id, currentEquipmentsDesc.skillInfo[index].lv, false);
	}

	private void CloseSkillInfo()
	{
		view.CloseSkillInfo();
		currentSkillIndex = -1;
	}

	protected override void CloseCommon()
	{
		if (playerGen != null) playerGen.Remove();
		if (playerCamera != null) playerCamera.gameObject.SetActive(false);
		currentEquipmentsDesc = null;
		base.CloseCommon();
	}
}
