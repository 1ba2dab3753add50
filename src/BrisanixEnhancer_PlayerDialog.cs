/*
 * Sets up the dialog for raising the player's equipment cost limit, reusing a 3D character dialog
 * container. The constructor switches off the container's monster info component and fills header,
 * time, condition, cost and price labels from the chosen cost level entry. It then hides the
 * monster-only widgets, binds a rotation handler, spawns the player's character in the current
 * deck's equipment, and enables the enhancer camera. PlayerDestroy reverses the camera activation
 * and the spawn.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using TALDAREN;
using static TALDAREN.DialogManager;
using TALDAREN.Logic;

public class BrisanixEnhancer_PlayerDialog : DialogBase
{
	/// <summary>
	/// Child whose UIButton is replaced by CharacterViewHelper.ManipulateAreaButton.
	/// </summary>
	const string charaAreaButtonName 	= "ManipulateButton";

	/// <summary>
	/// Set only when a PlayerGen exists in the scene. It guards both the spawn and PlayerDestroy.
	/// </summary>
	PlayerGen playerGen;
	Camera playerCamera;
	CharacterViewHelper.ManipulateAreaButton charaRotateButton;


	public BrisanixEnhancer_PlayerDialog(EnhancerItem item) : base("Common/Brisanix3DCharacterDialogContainer", new string[]{"StartButton", "CloseButton"})
	{
		string text = string.Empty;
		
		string[] hideRecipeParamNames = {
											"CostValueLabel",
											"SummonLabel",
											"SummonTimeLabel",
											"MonsterSprite",
											"Parameter2barSprite",
											"Parameter2PointLabel",
											"Parameter2Label",
											"Parameter3barSprite",
											"Parameter3PointLabel",
											"Parameter3Label",
											"Parameter4barSprite",
											"Parameter4PointLabel",
											"Parameter4Label",
											"SkillContainer",
											"LIconSprite"
												};
		
		Transform dialogTransform = this.dialogGameObject.transform;
		
		// BrisanixMonsterInfo_Container 無効化
		BrisanixMonsterInfo_Container monsterContainer = this.dialogGameObject.GetComponent<BrisanixMonsterInfo_Container>();
		// Switched off before any label is filled; the monster-specific widgets of this container
		// are hidden further down.
		monsterContainer.enabled = false;
		
		//↓パラメーターの表示
		BrisanixLogicPlayerData playerData = LogicDataBase.instance.GetPlayerData() as BrisanixLogicPlayerData;

		// 次のレベルユニットコスト上限
		EquipmentCostLvs costLvInfo = null;
		
		// Shows the next cost level when the current level is below the master's count, otherwise
		// the current one. For example, level 3 with a count of 10 reads entry 4.
		if ( ( playerData.equipmentCostLv ) < Worker.WorkerMasterData.instance.equipmentCostLvsMaster.Count)
			costLvInfo = Worker.WorkerMasterData.instance.equipmentCostLvsMaster[playerData.equipmentCostLv+1];
		// 最大レベルの場合は現在のレベル
		else
			costLvInfo = Worker.WorkerMasterData.instance.equipmentCostLvsMaster[playerData.equipmentCostLv];
		
		text = LocalizeManager.Get("Defenses_Enhancer_001_012", costLvInfo.lv );
		NGUIBridge.ChangeLabelInChildren(dialogGameObject, "HeaderLabel", text);
		
		// レベルアップにかかる時間
		text = LocalizeManager.Get( "Defenses_Enhancer_001_021", Clock.instance.ConvertShieldFormatText(costLvInfo.research_time ));
		NGUIBridge.ChangeLabelInChildren(dialogGameObject, "UpgradeCountLabel", text);
		
		// コスト条件
		text = LocalizeManager.Get( "Defenses_Enhancer_001_022",
									LocalizeManager.Get("Building_Name_302001")
									,costLvInfo.enhancer_lv );
		NGUIBridge.ChangeLabelInChildren(dialogGameObject, "ConditionLabel", text);
		
		// 現コストと増加コスト
		text = LocalizeManager.Get("Defenses_Enhancer_001_017");
		NGUIBridge.ChangeLabelInChildren(dialogGameObject, "Parameter1Label", text);
		text = LocalizeManager.Get("Defenses_Enhancer_001_018" ,playerData.maxEquipmentCost, costLvInfo.equipment_cost);
		NGUIBridge.ChangeLabelInChildren(dialogGameObject, "Parameter1PointLabel", text);

		// 研究必要金額
		text = LocalizeManager.Get( "Defenses_Enhancer_001_040", costLvInfo.research_cost );
		NGUIBridge.ChangeLabelInChildren(dialogGameObject, "StartItemValueLabel", text);

		string iconName = string.Empty;
		// Maps the research cost's resource type to an icon suffix. Any type not listed gets no
		// suffix.
		switch( (ResourceType)costLvInfo.research_cost_type )
		{
		case ResourceType.Gem:
			iconName = "GEM";
			break;
		case ResourceType.Gold:
			iconName = "gold";
			break;
		case ResourceType.Mana:
			iconName = "mana";
			break;
		case ResourceType.DarkMana:
			iconName = "darkmana";
			break;
		}
		
		string iconSpriteName = "icon_"+iconName;
		NGUIBridge.ChangeSprite(dialogGameObject, "StartItemSprite", iconSpriteName);
		
		//↑パラメーターの表示

		
		//↓キャラクター表示の位置調整
		// 必要パラメータの非表示
		foreach (string paramName in hideRecipeParamNames)
		{
			NGUIBridge.ChangeActive(dialogGameObject, paramName, false);
		}
		
		Transform charaAreaButton = dialogTransform.FindChild(charaAreaButtonName);
		if (charaAreaButton != null) {
			UIButton button = charaAreaButton.GetComponent<UIButton>();
			// The plain UIButton is swapped for a ManipulateAreaButton, which is bound to the
			// player only after PlayerGen is found below.
			charaRotateButton = button.gameObject.ReplaceComponent<UIButton, CharacterViewHelper.ManipulateAreaButton>(button);
		}
		
		playerGen = GameObject.FindObjectOfType( typeof(PlayerGen) ) as PlayerGen;
		
		//  回転クラスにプレイヤーを渡す
		if (charaRotateButton != null) {
			charaRotateButton.Setup( playerGen );
		}
		
		PlayerGen.EquipmentsDesc ed = new PlayerGen.EquipmentsDesc();
		
		// Every equipment slot is read from the player's active deck, selected by deck_slot_id.
		ed.weapon = playerData.brisanixEquipments.GetEquipInfo( playerData.brisanixDecks[playerData.deck_slot_id].user_weapon_id );
		ed.hlm = playerData.brisanixEquipments.GetEquipInfo( playerData.brisanixDecks[playerData.deck_slot_id].hlm_user_armor_id );
		ed.bda = playerData.brisanixEquipments.GetEquipInfo( playerData.brisanixDecks[playerData.deck_slot_id].bda_user_armor_id );
		ed.bts = playerData.brisanixEquipments.GetEquipInfo( playerData.brisanixDecks[playerData.deck_slot_id].bts_user_armor_id );
		ed.glv = playerData.brisanixEquipments.GetEquipInfo( playerData.brisanixDecks[playerData.deck_slot_id].glv_user_armor_id );
		ed.acs = playerData.brisanixEquipments.GetEquipInfo( playerData.brisanixDecks[playerData.deck_slot_id].user_accessory_id );
		
		if( playerGen != null ) {
			playerGen.SpawnMyPlayer( playerData.level,ed,playerData.figure );
			
			// The camera is looked up by name under the World object and enabled only after the
			// player is spawned.
			playerCamera = Utility.FindComponentAll<Camera>( GameObject.Find( "World" ), "EnhancerCamera" );
			
			if( playerCamera != null ) {
				playerCamera.gameObject.SetActive( true );
			}
		}
		//↑キャラクター表示の位置調整
	
	}
	
	public void PlayerDestroy()
	{
		// Mirrors the constructor: when no PlayerGen was found, nothing is disabled or removed.
		if( playerGen != null ) {
			if( playerCamera != null ) {
				playerCamera.gameObject.SetActive( false );
			}
			playerGen.Remove();
		}
	}	
}
