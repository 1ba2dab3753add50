/*
 * Fills a profile page inside the page controller's container. Init stores the container and hides
 * both info windows. The Show methods fill labels and slot icons from the player status and
 * equipment data. The Open and Close pairs show and hide the equipment and skill windows. Every
 * public method does nothing while the container is null. Equipment ids are looked up in the
 * worker master data, and id 0 counts as no equipment.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using TALDAREN;
using TALDAREN.Network.CommonResponse;
using TALDAREN.Network.CommonResponse.SubDescription;

/// <summary>
/// View of a player's profile page: name, level and battle parameters, the six equipment slots
/// (EquipSprite1..6) and four skill slots (SkillSprite1..4), and the info window of the slot tapped.
/// </summary>
public class ProfilePageView : PageViewBase
{
	private const int EQUIP_SLOT_NUM = 6;
	private const int SKILL_SLOT_NUM = 4;

	protected GameObject pageContainer;

	public override void Init(IPageController pageController)
	{
		base.Init(pageController);
		// Every other method tests this field first, so a view used before Init changes nothing.
		pageContainer = pageController.pageContainer;
		CloseEquipmentInfo();
		CloseSkillInfo();
	}

	public void ShowPlayerParam(TARGET_PLAYER_STATUS status, CharacterStatus charaStatus)
	{
		if (pageContainer == null || status == null)
		{
			return;
		}
		NGUIBridge.ChangeLabel(pageContainer, "PlayerNameLabel", status.name);
		// When the nested status is missing, the level label keeps its old text, but a missing
		// guild blanks the guild label.
		if (status.status != null)
		{
			NGUIBridge.ChangeLabel(pageContainer, "LvLabel", status.status.lv.ToString());
		}
		NGUIBridge.ChangeLabel(pageContainer, "GuildNameLabel", status.guild != null ? status.guild.name : string.Empty);
		if (charaStatus != null)
		{
			NGUIBridge.ChangeLabel(pageContainer, "HPLabel", charaStatus._MaxHP.ToString());
			NGUIBridge.ChangeLabel(pageContainer, "MPLabel", charaStatus._maxMp.ToString());
			NGUIBridge.ChangeLabel(pageContainer, "PowerLabel", charaStatus._Power.ToString());
			NGUIBridge.ChangeLabel(pageContainer, "DefenceLabel", charaStatus._defence.ToString());
		}
	}

	/// <summary>
	/// An empty slot (master id 0) is hidden; the others show the equipment's icon.
	/// </summary>
	public void ShowEquipButtons(PlayerGen.EquipmentsDesc desc)
	{
		if (pageContainer == null || desc == null)
		{
			return;
		}
		// The array order sets the slot: index 0, the weapon, goes to EquipSprite1, and index 5
		// goes to EquipSprite6. Reordering moves the icons.
		int[] masterIDs = { desc.weaponMasterID, desc.hlmMasterID, desc.bdaMasterID, desc.glvMasterID, desc.btsMasterID, desc.acsMasterID };
		for (int i = 0; i < EQUIP_SLOT_NUM; i++)
		{
			string name = "EquipSprite" + (i + 1);
			EquipmentDescMaster master = FindEquipment(masterIDs[i]);
			// An id of 0, or one not in the master, hides the slot and leaves its sprite name
			// untouched.
			NGUIBridge.ChangeActive(pageContainer, name, master != null);
			UISprite sprite = Utility.GetComponentDeep<UISprite>(pageContainer, name);
			if (sprite != null && master != null)
			{
				sprite.spriteName = master.sprite_name;
			}
		}
	}

	/// <summary>
	/// A slot without a skill (id 0) is hidden.
	/// </summary>
	public void ShowSkillButtons(PlayerGen.EquipmentsDesc desc)
	{
		if (pageContainer == null || desc == null)
		{
			return;
		}
		for (int i = 0; i < SKILL_SLOT_NUM; i++)
		{
			// Slots past the end of skillInfo, or every slot when it is null, are hidden. With 2
			// entries, SkillSprite3 and SkillSprite4 are off.
			bool hasSkill = desc.skillInfo != null && i < desc.skillInfo.Length && desc.skillInfo[i].id != 0;
			NGUIBridge.ChangeActive(pageContainer, "SkillSprite" + (i + 1), hasSkill);
		}
	}

	public void OpenEquipmentInfo(int masterID, int lv, BonusParam[] bonus, bool isJewel)
	{
		if (pageContainer == null)
		{
			return;
		}
		EquipmentDescMaster master = FindEquipment(masterID);
		// The window shows only for a known equipment id. An unknown id hides it and leaves the
		// labels as they were.
		NGUIBridge.ChangeActive(pageContainer, "ProfileEquipInfoContainer", master != null);
		if (master == null)
		{
			return;
		}
		NGUIBridge.ChangeLabel(pageContainer, "EquipNameLabel", LocalizeManager.Get(master.name));
		NGUIBridge.ChangeLabel(pageContainer, "EquipLvLabel", lv.ToString());
		StringBuilder text = new StringBuilder();
		if (bonus != null)
		{
			foreach (BonusParam param in bonus)
			{
				if (param == null)
				{
					continue;
				}
				// Each non-null bonus adds one line with the localized type name, a space and the
				// value. Null entries are skipped, and no bonuses gives an empty label.
				text.AppendLine(Singleton<BrisanixBonusParameterManager>.instance.GetLocalizeName(param.type) + " " + param.value);
			}
		}
		NGUIBridge.ChangeLabel(pageContainer, "EquipBonusLabel", text.ToString());
		NGUIBridge.ChangeActive(pageContainer, "JewelSprite", isJewel);
	}

	public void CloseEquipmentInfo()
	{
		if (pageContainer != null)
		{
			NGUIBridge.ChangeActive(pageContainer, "ProfileEquipInfoContainer", false);
		}
	}

	public void OpenSkillInfo(int skillID, int lv, bool isPassive)
	{
		if (pageContainer == null)
		{
			return;
		}
		// Skill id 0 hides the window. Any other id is shown without a master check, and its name
		// comes from the key "Skill_Name_" plus the id.
		NGUIBridge.ChangeActive(pageContainer, "ProfileSkillInfoContainer", skillID != 0);
		if (skillID == 0)
		{
			return;
		}
		NGUIBridge.ChangeLabel(pageContainer, "SkillNameLabel", LocalizeManager.Get("Skill_Name_" + skillID));
		NGUIBridge.ChangeLabel(pageContainer, "SkillLvLabel", lv.ToString());
		NGUIBridge.ChangeActive(pageContainer, "PassiveSkillSprite", isPassive);
	}

	public void CloseSkillInfo()
	{
		if (pageContainer != null)
		{
			NGUIBridge.ChangeActive(pageContainer, "ProfileSkillInfoContainer", false);
		}
	}

	private static EquipmentDescMaster FindEquipment(int masterID)
	{
		EquipmentDescMaster master;
		// Returns null both for id 0 and for an id missing from the equipment master, so callers
		// treat both as no equipment.
		if (masterID == 0 || !Worker.WorkerMasterData.instance.equipmentMaster.TryGetValue(masterID, out master))
		{
			return null;
		}
		return master;
	}
}
