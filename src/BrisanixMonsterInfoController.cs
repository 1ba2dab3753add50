/*
 * Fills a shared UI container with the details of one enhancer research item (a monster, a spell
 * or the equipment-cost level) and, for monsters and equipment, shows a 3D model. Setup stores the
 * item and display type, reactivates everything under creationContainer, then dispatches on
 * research type to one of three setup methods. Each setup method writes labels and bar fills, then
 * hides the objects its layout does not use. Monster setup spawns through EnemyGen and equipment
 * setup through PlayerGen, each enabling a camera under "World" and binding a manipulate-area
 * button, and CloseCommon switches those cameras off and removes the models.
 * SetCharacterEditPrefab must run before Setup, because every lookup starts from
 * creationContainer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class BrisanixMonsterInfoController : PageControllerBase<BrisanixMonsterInfoController> {
	/// <summary>
	/// Name of the direct child of creationContainer whose UIButton is swapped for a
	/// manipulate-area button on the monster layout; the equipment layout hides it.
	/// </summary>
	const string charaAreaButtonName = "ManipulateButton";
	/// <summary>
	/// Name of the matching child for the player model; the monster layout hides it, and the
	/// equipment layout binds it.
	/// </summary>
	const string charaAreaButtonNamePlayer= "ManipulateButtonPlayer";
	
	/// <summary>
	/// Runs on every open, so the message area always starts on the monster description rather than
	/// keeping the toggle state from the last time the page was shown.
	/// </summary>
	public override void Open ()
	{
		base.Open ();
		viewMonsterHelp= true;
		// Both components are searched under pageContainer, not creationContainer, so they must
		// exist in the page itself; SetMessage and the toggle handler depend on them.
		compMessageLabel	= TALDAREN.Utility.GetComponentDeep<UILabel>(pageContainer, "MessageLabel");
		compInfoChangeButton= TALDAREN.Utility.GetComponentDeep<UIButton>(pageContainer, "InfoChangeSprite");
		// EventDelegate.Set replaces the onClick list instead of adding to it, so opening the page
		// repeatedly does not stack duplicate toggle handlers.
		EventDelegate.Set(compInfoChangeButton.onClick, OnInfoChangeButtonClicked);
	}
	
	/// <summary>
	/// Undoes what MonsterSetup and EquipmentSetup started: each generator found during setup is
	/// shut down and its camera hidden before the base close logic runs.
	/// </summary>
	protected override void CloseCommon ()
	{
		if (enemyGen != null) {
			if (enemyCamera != null) {
				enemyCamera.gameObject.SetActive (false);
			}
			// Pairs with the StartEnemyGen call in MonsterSetup.
			enemyGen.EndEnemyGen ();
		}
		if (playerGen != null) {
			if (playerCamera != null) {
				playerCamera.gameObject.SetActive (false);
			}
			playerGen.Remove();
		}
		base.CloseCommon ();
	}
	
	/// <summary>
	/// Sets the container that every setup method reads from and writes to; without it, ShowAll and
	/// every label lookup have nothing to search.
	/// </summary>
	public void SetCharacterEditPrefab (GameObject container)
	{
		creationContainer = container;
	}
	
	/// <summary>
	/// The type stored here is the one SpellSetup, SkillInfo and the bar loops read later, so it
	/// must be assigned before the dispatch below. The item is kept for the Start button and the
	/// skill dialog.
	/// </summary>
	public void Setup (EnhancerItem item, BrisanixMonsterInfo_Container.Type type)
	{
		itemBackup = item;
		this.type = type;
		//表示状況のリセット
		ShowAll ();
		// A research type not listed here leaves the container fully active, with its previous
		// label contents, because nothing is populated or hidden.
		switch (item.researchType) {
		case GameServer.Protocol.UserEnhancersResearch.ResearchType.Monster:
			MonsterSetup (item, type);
			break;
		case GameServer.Protocol.UserEnhancersResearch.ResearchType.Spell:
			SpellSetup (item);
			break;
		case GameServer.Protocol.UserEnhancersResearch.ResearchType.EquipmentCost:
			//Type.Summonは無い想定
			EquipmentSetup (item);
			break;
		}
	}
	
	/// <summary>
	/// Each setup method hides a different set of objects, and hidden objects stay hidden. Passing
	/// true includes inactive descendants, so everything a previous setup switched off becomes
	/// visible again before the next layout hides its own set.
	/// </summary>
	private void ShowAll ()
	{
		Transform[] tfs = creationContainer.GetComponentsInChildren<Transform> (true);
		foreach (Transform tf in tfs) {
			tf.gameObject.SetActive (true);
		}
	}
	
	/// <summary>
	/// Builds the monster view. Bars compare the current level, and in Enhance mode the next level,
	/// against the maximum-level stats. Labels come from localization keys, the cost label is
	/// coloured by affordability, skills are filled by SetSkillInfo, and the enemy model is spawned
	/// for the preview.
	/// </summary>
	public void MonsterSetup (EnhancerItem item, BrisanixMonsterInfo_Container.Type type)
	{
		/* 一度アクティブにしたものないし、非アクティブにしたものはアクティブ状態が保存される */
		string text = string.Empty;
		string[] removeObjectName =
		{
			"SpellSprite",
			"RefineCostPointLabel",
			"RefineCostLabel",
			charaAreaButtonNamePlayer,
		};
		Transform targetTransform = creationContainer.transform;
		BrisanixLogicMonsterInfo workmonsterinfo = MonsterDataHelper.GetMonsterInfo (item.id);
		BrisanixLogicMonsterInfo nowlevelinfo = null;
		// Stored so the message toggle can redraw the text later without the item.
		currentMonsterInfo = workmonsterinfo;
		// The next level is previewed only in Enhance mode and only below the cap. At the cap, or
		// in Summon mode, the "next" info is simply the current level, so both bars and both
		// header levels show the same value.
		if (workmonsterinfo.level < workmonsterinfo.maxLv && type == BrisanixMonsterInfo_Container.Type.Enhance) {
			nowlevelinfo = new BrisanixLogicMonsterInfo (Worker.WorkerMasterData.instance.monsterMaster [workmonsterinfo.monsterID]);
			nowlevelinfo.level = workmonsterinfo.level + 1;
		} else {
			nowlevelinfo = new BrisanixLogicMonsterInfo (Worker.WorkerMasterData.instance.monsterMaster [workmonsterinfo.monsterID]);
			nowlevelinfo.level = workmonsterinfo.level;
		}
		// Built from master data at maxLv; every bar is a ratio against this.
		BrisanixLogicMonsterInfo MaxLevelInfo = new BrisanixLogicMonsterInfo (Worker.WorkerMasterData.instance.monsterMaster [workmonsterinfo.monsterID]);
		MaxLevelInfo.level = workmonsterinfo.maxLv;
		
		float[] nowbarlevel = new float[4];
		float[] nextbarlevel = new float[4];
		// Example: hp 300 now, 360 at the next level and 1200 at the maximum gives a current bar
		// of 0.25 and a next bar of 0.3.
		nowbarlevel [0] = (float)workmonsterinfo.hp / (float)MaxLevelInfo.hp;
		nextbarlevel [0] = (float)nowlevelinfo.hp / (float)MaxLevelInfo.hp;
		nowbarlevel [1] = (float)workmonsterinfo.atk / (float)MaxLevelInfo.atk;
		nextbarlevel [1] = (float)nowlevelinfo.atk / (float)MaxLevelInfo.atk;
		nowbarlevel [2] =(float)workmonsterinfo.def / (float)MaxLevelInfo.def;
		nextbarlevel [2] = (float)nowlevelinfo.def / (float)MaxLevelInfo.def;
		nowbarlevel [3] = (float)workmonsterinfo.refine_cost / (float)MaxLevelInfo.refine_cost;
		nextbarlevel [3] = (float)nowlevelinfo.refine_cost / (float)MaxLevelInfo.refine_cost;
		string refine_cost_type_resource = string.Empty;
		string refine_cost_type_sprite = string.Empty;
		// A resource type outside these four leaves both the resource name and the icon name
		// empty.
		switch ((TALDAREN.ResourceType)workmonsterinfo.refine_cost_type) {
		case TALDAREN.ResourceType.Gem:
			refine_cost_type_resource = TALDAREN.LocalizeManager.Get ("Resources_004");
			refine_cost_type_sprite = "icon_GEM";
			break;
		case TALDAREN.ResourceType.Gold:
			refine_cost_type_resource = TALDAREN.LocalizeManager.Get ("Resources_001");
			refine_cost_type_sprite = "icon_gold";
			break;
		case TALDAREN.ResourceType.Mana:
			refine_cost_type_resource = TALDAREN.LocalizeManager.Get ("Resources_002");
			refine_cost_type_sprite = "icon_mana";
			break;
		case TALDAREN.ResourceType.DarkMana:
			refine_cost_type_resource = TALDAREN.LocalizeManager.Get ("Resources_003");
			refine_cost_type_sprite = "icon_darkmana";
			break;
		}
		
		//表示文字列
		if (type == BrisanixMonsterInfo_Container.Type.Enhance) {
			// Enhance mode shows name, current level and target level; Summon mode shows only name
			// and level.
			text = TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_036", new ArrayList { workmonsterinfo.localizeName, workmonsterinfo.level, nowlevelinfo.level });
		} else {
			text = TALDAREN.LocalizeManager.Get ("Defenses_Summon_002_001", new ArrayList { workmonsterinfo.localizeName, workmonsterinfo.level });
		}
		TALDAREN.NGUIBridge.ChangeLabelInChildren (creationContainer, "HeaderLabel", text);
		if (type == BrisanixMonsterInfo_Container.Type.Enhance) {
			text = TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_021", TALDAREN.Clock.instance.ConvertShieldFormatText (workmonsterinfo.research_time));
		} else {
			text = string.Empty;
		}
		TALDAREN.NGUIBridge.ChangeLabelInChildren (creationContainer, "UpgradeCountLabel", text);
		text = TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_022", new ArrayList { TALDAREN.LocalizeManager.Get ("Building_Name_302001"), workmonsterinfo.enhancer_lv });
		TALDAREN.NGUIBridge.ChangeLabelInChildren (creationContainer, "ConditionLabel", text);
		string[] statusName = new string[4];
		string[] statusPoint = new string[4];
		// Both modes fill four rows in the same order: hp, atk, def and refine cost, matching the
		// bar arrays above. The fourth name in Enhance mode also embeds the resource name chosen
		// by the switch above.
		if (type == BrisanixMonsterInfo_Container.Type.Enhance) {
			
			statusName = new string[] { 
				TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_044"), 
				TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_046"),
				TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_048"),
				TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_050",refine_cost_type_resource) 
			};
			
			string[] statusPointtemp = new string[4];
			statusPointtemp [0] = TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_045", new ArrayList { workmonsterinfo.hp, nowlevelinfo.hp });
			statusPointtemp [1] = TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_047", new ArrayList { workmonsterinfo.atk, nowlevelinfo.atk });
			statusPointtemp [2] = TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_049", new ArrayList { workmonsterinfo.def, nowlevelinfo.def });
			statusPointtemp [3] = TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_051", new ArrayList { workmonsterinfo.refine_cost, nowlevelinfo.refine_cost });
			statusPoint = statusPointtemp;
		} else {
			statusName = new string[] { 
				TALDAREN.LocalizeManager.Get ("Defenses_Summon_002_005"), 
				TALDAREN.LocalizeManager.Get ("Defenses_Summon_002_007"),
				TALDAREN.LocalizeManager.Get ("Defenses_Summon_002_009"),
				TALDAREN.LocalizeManager.Get ("Defenses_Summon_002_011")
			};
			string[] statusPointtemp = new string[4];
			statusPointtemp [0] = TALDAREN.LocalizeManager.Get ("Defenses_Summon_002_006", new ArrayList { workmonsterinfo.hp });
			statusPointtemp [1] = TALDAREN.LocalizeManager.Get ("Defenses_Summon_002_008", new ArrayList { workmonsterinfo.atk });
			statusPointtemp [2] = TALDAREN.LocalizeManager.Get ("Defenses_Summon_002_010", new ArrayList { workmonsterinfo.def });
			statusPointtemp [3] = TALDAREN.LocalizeManager.Get ("Defenses_Summon_002_012", new ArrayList { workmonsterinfo.refine_cost });
			statusPoint = statusPointtemp;
		}
		// Row i drives the objects named Parameter(i+1)…, so rows 1 to 4 must exist in the
		// container. Only elements 1 and 2 of the sprite array are used: the foreground shows the
		// current value and the middleground shows the next one.
		for (int i = 0; i < statusName.Length; i++) {
			UISprite[] sprites = new UISprite[3];
			sprites [1] = TALDAREN.Utility.GetComponentDeep<UISprite> (targetTransform.gameObject, "Parameter" + (i + 1).ToString () + "Foreground");
			sprites [2] = TALDAREN.Utility.GetComponentDeep<UISprite> (targetTransform.gameObject, "Parameter" + (i + 1).ToString () + "Middleground");
			
			sprites [1].fillAmount = nowbarlevel [i];
			
			// In Summon mode the middleground is hidden, so only the current value bar is visible.
			if (type == BrisanixMonsterInfo_Container.Type.Enhance) {
				sprites [2].fillAmount = nextbarlevel [i];
				sprites [2].gameObject.SetActive (true);
			} else {
				sprites [2].gameObject.SetActive (false);	
			}
			
			text = statusName [i];
			TALDAREN.NGUIBridge.ChangeLabelInChildren (creationContainer, "Parameter" + (i + 1).ToString () + "Label", text);
			text = statusPoint [i];
			TALDAREN.NGUIBridge.ChangeLabelInChildren (creationContainer, "Parameter" + (i + 1).ToString () + "PointLabel", text);
		}
		UILabel startItemLabel = TALDAREN.Utility.GetComponentDeep<UILabel> (creationContainer, "StartItemValueLabel");
		text = TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_040", workmonsterinfo.research_cost);
		startItemLabel.text = text;
		// Affordability is tested with the refine cost type paired with the research cost amount;
		// the label turns white when the resource is held and red otherwise.
		if (TALDAREN.Singleton<TALDAREN.Logic.LogicResource>.instance.HasResource (new TALDAREN.Cost (workmonsterinfo.refine_cost_type, workmonsterinfo.research_cost))) {
			startItemLabel.color = Color.white;
		} else {
			startItemLabel.color = Color.red;
		}
		TALDAREN.NGUIBridge.ChangeSprite (creationContainer, "StartItemSprite", refine_cost_type_sprite);
		string element = string.Empty;
		// An attribute outside these five leaves element empty, so the sprite name becomes just
		// "badge_".
		switch ((CommonDefine.EquipAttribute)nowlevelinfo.attr) {
		case CommonDefine.EquipAttribute.Fire:
			element = "fire";
			break;
		case CommonDefine.EquipAttribute.Water:
			element = "water";
			break;
		case CommonDefine.EquipAttribute.Forest:
			element = "forest";
			break;
		case CommonDefine.EquipAttribute.Light:
			element = "light";
			break;
		case CommonDefine.EquipAttribute.Dark:
			element = "dark";
			break;
		}
		TALDAREN.NGUIBridge.ChangeSprite (creationContainer, "ElementSprite", "badge_" + element);
		bool isLegend = false;
		// Falls back to not legendary when the monster ID is missing from master data.
		if (Worker.WorkerMasterData.instance.monsterMaster.ContainsKey (nowlevelinfo.monsterID)) {
			isLegend = Worker.WorkerMasterData.instance.monsterMaster [nowlevelinfo.monsterID].legend;
		}
		TALDAREN.NGUIBridge.ChangeActive (creationContainer, "LIconSprite", isLegend);
		text = TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_041");
		TALDAREN.NGUIBridge.ChangeLabelInChildren (creationContainer, "SummonLabel", text);
		text = TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_042", TALDAREN.Clock.instance.ConvertShieldFormatText (nowlevelinfo.refiningTime));
		TALDAREN.NGUIBridge.ChangeLabelInChildren (creationContainer, "SummonTimeLabel", text);
		text = TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_043", nowlevelinfo.housingCost);
		TALDAREN.NGUIBridge.ChangeLabelInChildren (creationContainer, "CostValueLabel", text);
		// Passes the current info and the previewed-level info; SetSkillInfo chooses which one to
		// show by type.
		SetSkillInfo (workmonsterinfo, nowlevelinfo, type);
		// Drops the first four characters of the prefab path and lowercases the rest for
		// SpawnEnemy; the prefab string must be at least four characters long or Remove throws.
		string assetName = nowlevelinfo.prefab.Remove (0, 4);
		// Takes whichever active EnemyGen is in the scene, or null. In that case no model, camera
		// or button binding is done, and CloseCommon skips it as well.
		enemyGen = FindObjectOfType (typeof(EnemyGen)) as EnemyGen;
		if (enemyGen != null) {
			enemyGen.StartEnemyGen ();
			enemyGen.SpawnEnemy (assetName.ToLower (), nowlevelinfo.level);
			// Searches under the GameObject named "World"; a missing camera is tolerated and
			// simply left alone.
			enemyCamera = TALDAREN.Utility.FindComponentAll<Camera> (GameObject.Find ("World"), "EnemyCamera");//3d描画用のカメラを指定
			if (enemyCamera != null) {
				enemyCamera.gameObject.SetActive (true);
			}
		}
		// Hiding runs after all labels are written, so the spell-only and player-only objects end
		// up hidden on this layout.
		foreach (string removeName in removeObjectName) {
			TALDAREN.NGUIBridge.ChangeActive (creationContainer, removeName, false);
		}
		//メッセージと装備説明
		UIWidget infomationsprite = TALDAREN.Utility.GetComponentDeep<UIWidget> (creationContainer, "InfoContainer");
		UIWidget enhancesprite = TALDAREN.Utility.GetComponentDeep<UIWidget> (creationContainer, "EnhanceContainer");
		// Enhance mode shows the message area and fills it; Summon mode shows the other container
		// and leaves the message untouched.
		if (type == BrisanixMonsterInfo_Container.Type.Enhance) {
			infomationsprite.gameObject.SetActive (true);
			enhancesprite.gameObject.SetActive (false);
			SetMessage (workmonsterinfo);
		} else {
			infomationsprite.gameObject.SetActive (false);
			enhancesprite.gameObject.SetActive (true);
		}
		
		// FindChild looks only at direct children, so the button must sit directly under
		// creationContainer.
		Transform charaAreaButton = creationContainer.transform.FindChild (charaAreaButtonName);
		if (charaAreaButton != null) {
			UIButton taldarenButton = charaAreaButton.GetComponent<UIButton> ();
			// Swaps the plain UIButton for a ManipulateAreaButton on the same GameObject; the
			// result is kept in charaRotateButton and bound to the enemy generator.
			charaRotateButton = TALDAREN.TaldarenExtensionMethods.ReplaceComponent<UIButton, CharacterViewHelper.ManipulateAreaButton> (taldarenButton.gameObject, taldarenButton);
		}
		if (charaRotateButton != null) {
			charaRotateButton.Setup (enemyGen);
		}
	}
	
	/// <summary>
	/// Builds the equipment-cost view. It shows one parameter row comparing the player's current
	/// maximum equipment cost with the next level's value, plus research time, requirement and
	/// cost, then spawns the player model wearing the active deck's gear.
	/// </summary>
	public void EquipmentSetup (EnhancerItem item)
	{
		string text = string.Empty;
		string[] removeObjectNames =
		{
			"CostValueLabel",
			"SummonLabel",
			"SummonTimeLabel",
			"SpellSprite",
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
			"LIconSprite",
			"MessageSprite",
			"RefineCostPointLabel",
			"RefineCostLabel",
			"ElementSprite",
			charaAreaButtonName,
		};
		Transform targetTransform = creationContainer.transform;
		BrisanixLogicPlayerData playerData = TALDAREN.Logic.LogicDataBase.instance.GetPlayerData () as BrisanixLogicPlayerData;
		EquipmentCostLvs equipmentCostLvs = null;
		// The master is indexed by level. Example: with 10 entries, level 3 reads entry 4 to
		// preview the next step, while level 10 reads its own entry, so current and next are the
		// same at the cap.
		if (playerData.equipmentCostLv < Worker.WorkerMasterData.instance.equipmentCostLvsMaster.Count) {
			equipmentCostLvs = Worker.WorkerMasterData.instance.equipmentCostLvsMaster [playerData.equipmentCostLv + 1];
		} else {
			//最大値
			equipmentCostLvs = Worker.WorkerMasterData.instance.equipmentCostLvsMaster [playerData.equipmentCostLv];
		}
		//以下表示処理
		text = TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_012", new ArrayList { playerData.equipmentCostLv, equipmentCostLvs.lv });
		TALDAREN.NGUIBridge.ChangeLabelInChildren (creationContainer, "HeaderLabel", text);
		text = TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_021", TALDAREN.Clock.instance.ConvertShieldFormatText (equipmentCostLvs.research_time));
		TALDAREN.NGUIBridge.ChangeLabelInChildren (creationContainer, "UpgradeCountLabel", text);
		text = TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_022", new ArrayList { TALDAREN.LocalizeManager.Get ("Building_Name_302001"), equipmentCostLvs.enhancer_lv });
		TALDAREN.NGUIBridge.ChangeLabelInChildren (creationContainer, "ConditionLabel", text);
		text = TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_017");
		TALDAREN.NGUIBridge.ChangeLabelInChildren (creationContainer, "Parameter1Label", text);
		// Left value is the player's current maximum cost and right value is the target level's
		// cost.
		text = TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_018", new ArrayList { playerData.maxEquipmentCost, equipmentCostLvs.equipment_cost });
		TALDAREN.NGUIBridge.ChangeLabelInChildren (creationContainer, "Parameter1PointLabel", text);
		//以下コスト部分
		text = TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_040", equipmentCostLvs.research_cost);
		UILabel startItemLabel = TALDAREN.Utility.GetComponentDeep<UILabel> (creationContainer, "StartItemValueLabel");
		startItemLabel.text = text;
		// Unlike the monster view, the affordability test and the icon both use the research cost
		// type.
		if (TALDAREN.Singleton<TALDAREN.Logic.LogicResource>.instance.HasResource (new TALDAREN.Cost (equipmentCostLvs.research_cost_type, equipmentCostLvs.research_cost))) {
			startItemLabel.color = Color.white;
		} else {
			startItemLabel.color = Color.red;
		}
		string resourceString = string.Empty;
		// A type outside these four yields the icon name "icon_" with nothing after it.
		switch ((TALDAREN.ResourceType)equipmentCostLvs.research_cost_type) {
		case TALDAREN.ResourceType.Gem:
			resourceString = "GEM";
			break;
		case TALDAREN.ResourceType.Gold:
			resourceString = "gold";
			break;
		case TALDAREN.ResourceType.Mana:
			resourceString = "mana";
			break;
		case TALDAREN.ResourceType.DarkMana:
			resourceString = "darkmana";
			break;
		}
		string resoureceName = "icon_" + resourceString;
		TALDAREN.NGUIBridge.ChangeSprite (creationContainer, "StartItemSprite", resoureceName);
		//最大装備コストの値は配列の最後のlvを参照して可変にしておく。
		int maxCostValue = Worker.WorkerMasterData.instance.equipmentCostLvsMaster [Worker.WorkerMasterData.instance.equipmentCostLvsMaster.Count].equipment_cost;
		// Example: a current maximum of 40, a next value of 50 and a top value of 100 give fills
		// of 0.4 and 0.5.
		float nowbarlevel = (float)playerData.maxEquipmentCost / (float)maxCostValue;
		float nextbarlevel = (float)equipmentCostLvs.equipment_cost / (float)maxCostValue;
		Transform tfItem1 = targetTransform.FindChild ("Parameter1barSprite");
		if (tfItem1 != null) {
			// Relies on the order GetComponentsInChildren returns: element 1 gets the current fill
			// and element 2 the next fill. A missing bar object skips both.
			UISprite[] sprites = tfItem1.GetComponentsInChildren<UISprite> ();
			sprites [1].fillAmount = nowbarlevel;
			sprites [2].fillAmount = nextbarlevel;
		}
		// Hides rows 2 to 4, the monster-only parts and the monster manipulate button, leaving the
		// single equipment row.
		foreach (string removeName in removeObjectNames) {
			TALDAREN.NGUIBridge.ChangeActive (creationContainer, removeName, false);
		}
		playerGen = FindObjectOfType (typeof(PlayerGen)) as PlayerGen;
		// Filled with the six equipped items of the chosen deck below, then passed to
		// SpawnMyPlayer.
		PlayerGen.EquipmentsDesc equipments = new PlayerGen.EquipmentsDesc ();
		// deck_slot_id starts at 1 while brisanixDecks starts at 0. An out-of-range slot falls back
		// to index 1, the second deck.
		int deckSlot = playerData.deck_slot_id - 1;
		//もし不正な値だったら普段使いの想定スロット２を指定
		if (deckSlot < 0 || deckSlot >= playerData.brisanixDecks.Length) {
			deckSlot = 1;
		}
		// Each slot ID from the deck is resolved through the player's equipment collection.
		equipments.weapon = playerData.brisanixEquipments.GetEquipInfo (playerData.brisanixDecks [deckSlot].user_weapon_id);
		equipments.hlm = playerData.brisanixEquipments.GetEquipInfo (playerData.brisanixDecks [deckSlot].hlm_user_armor_id);
		equipments.bda = playerData.brisanixEquipments.GetEquipInfo (playerData.brisanixDecks [deckSlot].bda_user_armor_id);
		equipments.bts = playerData.brisanixEquipments.GetEquipInfo (playerData.brisanixDecks [deckSlot].bts_user_armor_id);
		equipments.glv = playerData.brisanixEquipments.GetEquipInfo (playerData.brisanixDecks [deckSlot].glv_user_armor_id);
		equipments.acs = playerData.brisanixEquipments.GetEquipInfo (playerData.brisanixDecks [deckSlot].user_accessory_id);
		
		// Without a PlayerGen in the scene, no model, camera or player button is set up, and
		// CloseCommon skips the removal.
		if (playerGen != null) {
			//プレイ中の装備を生成
			playerGen.SpawnMyPlayer (playerData.level, equipments, playerData.figure);
			// The player preview uses a different camera from the monster preview, also found
			// under "World".
			playerCamera = TALDAREN.Utility.FindComponentAll<Camera>(GameObject.Find("World"), "MonsterInfoCamera");//3d描画用のカメラを指定
			if (playerCamera != null) {
				playerCamera.gameObject.SetActive (true);
			}
			Transform charaAreaButtonPlayer = targetTransform.FindChild (charaAreaButtonNamePlayer);
			if (charaAreaButtonPlayer != null) {
				UIButton taldarenButton = charaAreaButtonPlayer.GetComponent<UIButton> ();
				// Same component swap as the monster layout, but on the player-side button; the
				// resulting button is then bound to playerGen.
				charaRotateButton = TALDAREN.TaldarenExtensionMethods.ReplaceComponent<UIButton, CharacterViewHelper.ManipulateAreaButton> (taldarenButton.gameObject, taldarenButton);
			}
			if (charaRotateButton != null) {
				charaRotateButton.Setup (playerGen);
			}
		}
	}
	
	// public 関数
	public void SpellSetup (EnhancerItem item)
	{
		string text = string.Empty;
		string[] removeObjectNames =
		{
			"CostValueLabel",
			"SummonLabel",
			"SummonTimeLabel",
			"Parameter3barSprite",
			"Parameter3PointLabel",
			"Parameter3Label",
			"Parameter4barSprite",
			"Parameter4PointLabel",
			"Parameter4Label",
			"SkillContainer",
			"LIconSprite",
			"MessageSprite",
			"ElementSprite",
		};
		Transform targetTransform = creationContainer.transform;
		
		BrisanixLogicSpellInfo workspellinfo = TALDAREN.Logic.LogicDataBase.instance.GetSpellInfo (item.id);
		// Header, time, requirement and cost all come from the next level info, so the next level
		// must exist for the spell.
		SpellLevelInfo nowlevelinfo = workspellinfo.nowLevelInfo;
		SpellLevelInfo nextlevelinfo = workspellinfo.nextLevelInfo;
		SpellMaster info = Worker.WorkerMasterData.instance.spellMaster [item.id];
		// level_info is zero-based while maxLv is one-based, so a spell with maxLv 10 reads index
		// 9 as the bar maximum.
		SpellLevelInfo maxlevelinfo = Worker.WorkerMasterData.instance.spellMaster [item.id].level_info [workspellinfo.maxLv - 1];
		//ヘッダー
		text = TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_036", new ArrayList { workspellinfo.localizeName, nowlevelinfo.lv, nextlevelinfo.lv });
		TALDAREN.NGUIBridge.ChangeLabelInChildren (creationContainer, "HeaderLabel", text);
		//levelUp時間
		text = TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_021", TALDAREN.Clock.instance.ConvertShieldFormatText (nextlevelinfo.research_time));
		TALDAREN.NGUIBridge.ChangeLabelInChildren (creationContainer, "UpgradeCountLabel", text);
		//条件
		text = TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_022", new ArrayList { TALDAREN.LocalizeManager.Get ("Building_Name_302001"), nextlevelinfo.enhancer_lv });
		TALDAREN.NGUIBridge.ChangeLabelInChildren (creationContainer, "ConditionLabel", text);
		//Cost処理
		text = TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_040", nextlevelinfo.research_cost);
		UILabel startItemLabel = TALDAREN.Utility.GetComponentDeep<UILabel> (creationContainer, "StartItemValueLabel");
		startItemLabel.text = text;
		// Coloured white when the next level's research cost is affordable, red otherwise.
		if (TALDAREN.Singleton<TALDAREN.Logic.LogicResource>.instance.HasResource (new TALDAREN.Cost (nextlevelinfo.research_cost_type, nextlevelinfo.research_cost))) {
			startItemLabel.color = Color.white;
		} else {
			startItemLabel.color = Color.red;
		}
		//変数
		string[] statusName = new string[2];
		string[] statusPoint = new string[2];
		
		//強化項目
		switch (workspellinfo.spell_id.ToString ()) {
		case "2001":
			statusName = new string[] { 
				TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_028"), 
				TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_026")
			};
			// Declared in the first case and reused by the others, since all cases share one
			// switch scope.
			string[] statusPointtemp = new string[2];
			statusPointtemp [0] = TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_029", new ArrayList { nowlevelinfo.recovery, nextlevelinfo.recovery });
			statusPointtemp [1] = TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_027", new ArrayList { nowlevelinfo.refine_cost, nextlevelinfo.refine_cost });
			statusPoint = statusPointtemp;
			break;
		case "2002":
			statusName = new string[] { 
				TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_030"), 
				TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_026")
			};
			statusPointtemp = new string[2];
			statusPointtemp [0] = TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_031", new ArrayList { nowlevelinfo.damage, nextlevelinfo.damage });
			statusPointtemp [1] = TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_027", new ArrayList { nowlevelinfo.refine_cost, nextlevelinfo.refine_cost });
			statusPoint = statusPointtemp;
			break;
		case "2003":
			statusName = new string[] { 
				TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_034"), 
				TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_026")
			};
			statusPointtemp = new string[2];
			statusPointtemp [0] = TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_035", new ArrayList { nowlevelinfo.effect_time, nextlevelinfo.effect_time });
			statusPointtemp [1] = TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_027", new ArrayList { nowlevelinfo.refine_cost, nextlevelinfo.refine_cost });
			statusPoint = statusPointtemp;
			break;
		case "2004":
			statusName = new string[] { 
				TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_034"),  
				TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_032"), 
				TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_026")
			};
			// Spell 2004 is the only case with three rows, so the bar arrays below take length 3.
			statusPointtemp = new string[3];
			statusPointtemp [0] = TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_035", new ArrayList { nowlevelinfo.effect_time, nextlevelinfo.effect_time });
			// Reflex damage is multiplied by 100 for display; the bar below uses the raw ratio,
			// where the scale cancels out.
			statusPointtemp [1] = TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_033", new ArrayList { nowlevelinfo.reflex_damage * 100, nextlevelinfo.reflex_damage * 100 });
			statusPointtemp [2] = TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_027", new ArrayList { nowlevelinfo.refine_cost, nextlevelinfo.refine_cost });
			statusPoint = statusPointtemp;
			break;
		case "2005":
			statusName = new string[] { 
				TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_073"), 
				TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_026")
			};
			statusPointtemp = new string[2];
			// Recovery rate is also shown multiplied by 100, while its bar uses the raw ratio.
			statusPointtemp [0] = TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_074", new ArrayList { nowlevelinfo.recovery_rate * 100, nextlevelinfo.recovery_rate * 100 });
			statusPointtemp [1] = TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_027", new ArrayList { nowlevelinfo.refine_cost, nextlevelinfo.refine_cost });
			statusPoint = statusPointtemp;
			break;
		}
		
		//バーの数は必ずstatusNameの長さと同値
		float[] nowbarlevel = new float[statusName.Length];
		float[] nextbarlevel = new float[statusName.Length];
		// Must list the same IDs, in the same row order, as the text switch above; otherwise a bar
		// would describe a different stat than its label.
		switch (workspellinfo.spell_id.ToString ()) {
		case "2001":
			nowbarlevel [0] = (float)nowlevelinfo.recovery / (float)maxlevelinfo.recovery;
			nextbarlevel [0] = (float)nextlevelinfo.recovery / (float)maxlevelinfo.recovery;
			nowbarlevel [1] = (float)nowlevelinfo.refine_cost / (float)maxlevelinfo.refine_cost;
			nextbarlevel [1] = (float)nextlevelinfo.refine_cost / (float)maxlevelinfo.refine_cost;
			break;
		case "2002":
			nowbarlevel [0] = (float)nowlevelinfo.damage / (float)maxlevelinfo.damage;
			nextbarlevel [0] = (float)nextlevelinfo.damage / (float)maxlevelinfo.damage;
			nowbarlevel [1] = (float)nowlevelinfo.refine_cost / (float)maxlevelinfo.refine_cost;
			nextbarlevel [1] = (float)nextlevelinfo.refine_cost / (float)maxlevelinfo.refine_cost;
			break;
		case "2003":
			nowbarlevel [0] = (float)nowlevelinfo.effect_time / (float)maxlevelinfo.effect_time;
			nextbarlevel [0] = (float)nextlevelinfo.effect_time / (float)maxlevelinfo.effect_time;
			nowbarlevel [1] = (float)nowlevelinfo.refine_cost / (float)maxlevelinfo.refine_cost;
			nextbarlevel [1] = (float)nextlevelinfo.refine_cost / (float)maxlevelinfo.refine_cost;
			break;
		case "2004":
			nowbarlevel [0] = (float)nowlevelinfo.effect_time / (float)maxlevelinfo.effect_time;
			nextbarlevel [0] = (float)nextlevelinfo.effect_time / (float)maxlevelinfo.effect_time;
			nowbarlevel [1] = (float)nowlevelinfo.reflex_damage / (float)maxlevelinfo.reflex_damage;
			nextbarlevel [1] = (float)nextlevelinfo.reflex_damage / (float)maxlevelinfo.reflex_damage;
			nowbarlevel [2] = (float)nowlevelinfo.refine_cost / (float)maxlevelinfo.refine_cost;
			nextbarlevel [2] = (float)nextlevelinfo.refine_cost / (float)maxlevelinfo.refine_cost;
			break;
		case "2005":
			nowbarlevel [0] = (float)nowlevelinfo.recovery_rate / (float)maxlevelinfo.recovery_rate;
			nextbarlevel [0] = (float)nextlevelinfo.recovery_rate / (float)maxlevelinfo.recovery_rate;
			nowbarlevel [1] = (float)nowlevelinfo.refine_cost / (float)maxlevelinfo.refine_cost;
			nextbarlevel [1] = (float)nextlevelinfo.refine_cost / (float)maxlevelinfo.refine_cost;
			break;
		}
		
		
		
		// Same row filling as the monster view, using the type stored by Setup. Summon mode hides
		// the next-level middleground.
		for (int i = 0; i < statusName.Length; i++) {
			UISprite[] sprites = new UISprite[3];
			sprites [1] = TALDAREN.Utility.GetComponentDeep<UISprite> (targetTransform.gameObject, "Parameter" + (i + 1) + "Foreground");
			sprites [2] = TALDAREN.Utility.GetComponentDeep<UISprite> (targetTransform.gameObject, "Parameter" + (i + 1) + "Middleground");
			
			sprites [1].fillAmount = nowbarlevel [i];
			if (type == BrisanixMonsterInfo_Container.Type.Enhance) {
				sprites [2].fillAmount = nextbarlevel [i];
				sprites [2].gameObject.SetActive (true);
			} else {
				sprites [2].gameObject.SetActive (false);	
			}
			text = statusName [i];
			TALDAREN.NGUIBridge.ChangeLabelInChildren (creationContainer, "Parameter" + (i + 1) + "Label", text);
			text = statusPoint [i];
			TALDAREN.NGUIBridge.ChangeLabelInChildren (creationContainer, "Parameter" + (i + 1) + "PointLabel", text);
		}
		//錬成コストラベル
		text = TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_024");
		TALDAREN.NGUIBridge.ChangeLabelInChildren (creationContainer, "RefineCostLabel", text);
		// The refining time comes from the spell master, not from a level entry, and is cast to
		// int for the time formatter.
		text = TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_025", TALDAREN.Clock.instance.ConvertShieldFormatText ((int)info.refining_time));
		TALDAREN.NGUIBridge.ChangeLabelInChildren (creationContainer, "RefineCostPointLabel", text);
		//LevelUpコスト
		string resourceString = string.Empty;
		switch ((TALDAREN.ResourceType)nextlevelinfo.research_cost_type) {
		case TALDAREN.ResourceType.Gem:
			resourceString = "GEM";
			break;
		case TALDAREN.ResourceType.Gold:
			resourceString = "gold";
			break;
		case TALDAREN.ResourceType.Mana:
			resourceString = "mana";
			break;
		case TALDAREN.ResourceType.DarkMana:
			resourceString = "darkmana";
			break;
		}
		string resoureceName = "icon_" + resourceString;
		TALDAREN.NGUIBridge.ChangeSprite (creationContainer, "StartItemSprite", resoureceName);
		//画像
		//スペルアイコン
		TALDAREN.NGUIBridge.ChangeSprite (creationContainer, "SpellSprite", info.sprite_name);
		// Runs last so the unused rows, summon labels and monster-only parts are hidden after
		// population.
		foreach (string removeName in removeObjectNames) {
			TALDAREN.NGUIBridge.ChangeActive (creationContainer, removeName, false);
		}
	}
	
	// public 関数
	public override void ClickButton (UIButton uiButton)
	{
		if (uiButton == null) {
			return;
		}
		switch (uiButton.name) {
		case "CloseButton":
			Close ();
			break;
		case "StartButton":
			//アップデート処理の呼び出し
			BrisanixEnhancer_PageController.instance.OnUpgradeItemClicked (itemBackup);
			Close ();
			break;
		case "InfomationButton":
			StartCoroutine (SkillInfo ());
			break;
		}
	}

	//機能説明ボタン
	IEnumerator SkillInfo ()
	{
		BrisanixEnhancer_MonsterSkillDialog dialog = new BrisanixEnhancer_MonsterSkillDialog (itemBackup, enemyGen, type);

		//スキルダイアログ表示時にカメラを非アクティブする。
		if (enemyCamera != null) {
			enemyCamera.gameObject.SetActive(false);		
		}
		// The result callback ignores the pressed button; only completion matters here.
		yield return StartCoroutine (
			TALDAREN.SingletonMonoBehaviour<TALDAREN.DialogManager>.instance.Exec (
			dialog, false
			, (string btn) => {
				}));
		//戻った場合は再表示。
		if (enemyCamera != null) {
			enemyCamera.gameObject.SetActive(true);		
		}
	}
	
	/// <summary>
	/// Fills the two skill slots from master level data, where level_info is zero-based (level 1 is
	/// index 0). A skill ID of 0 means the slot is empty, so its labels are hidden. Enhance mode
	/// names the next level's skill and shows the current and next skill levels; Summon mode shows
	/// the current skill only.
	/// </summary>
	private void SetSkillInfo (BrisanixLogicMonsterInfo info, BrisanixLogicMonsterInfo nextlevelinfo, BrisanixMonsterInfo_Container.Type type)
	{
		int listNumber = info.level - 1;
		int nextlistNunber = nextlevelinfo.level - 1;
		// When the monster is missing from master data, the skill labels keep whatever state they
		// already had.
		if (Worker.WorkerMasterData.instance.monsterMaster.ContainsKey (info.monsterID)) {
			int[] skillId = new int[2];
			int[] skillLv = new int[2];
			int[] nextskillId = new int[2];
			int[] nextskillLv = new int[2];
			skillId [0] = Worker.WorkerMasterData.instance.monsterMaster [info.monsterID].level_info [listNumber].skill_1_id;
			skillId [1] = Worker.WorkerMasterData.instance.monsterMaster [info.monsterID].level_info [listNumber].skill_2_id;
			skillLv [0] = Worker.WorkerMasterData.instance.monsterMaster [info.monsterID].level_info [listNumber].skill_1_skill_lv;
			skillLv [1] = Worker.WorkerMasterData.instance.monsterMaster [info.monsterID].level_info [listNumber].skill_2_skill_lv;
			nextskillId [0] = Worker.WorkerMasterData.instance.monsterMaster [info.monsterID].level_info [nextlistNunber].skill_1_id;
			nextskillId [1] = Worker.WorkerMasterData.instance.monsterMaster [info.monsterID].level_info [nextlistNunber].skill_2_id;
			nextskillLv [0] = Worker.WorkerMasterData.instance.monsterMaster [info.monsterID].level_info [nextlistNunber].skill_1_skill_lv;
			nextskillLv [1] = Worker.WorkerMasterData.instance.monsterMaster [info.monsterID].level_info [nextlistNunber].skill_2_skill_lv;
			for (int i = 0; i < 2; i++) {
				string keyStr = (i + 1).ToString ();
				string text = string.Empty;
				int setId = nextskillId [i];
				if (type == BrisanixMonsterInfo_Container.Type.Enhance) {
					setId = nextskillId [i];
				} else {
					setId = skillId [i];
				}
				if (setId != 0) {
					TALDAREN.NGUIBridge.ChangeActive (creationContainer, "Skill" + keyStr + "NameLabel", true);
					TALDAREN.NGUIBridge.ChangeActive (creationContainer, "Skill" + keyStr + "LvValueLabel", true);
					text = TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_055", TALDAREN.LocalizeManager.Get ("Skill_Name_" + setId));
					TALDAREN.NGUIBridge.ChangeLabelInChildren (creationContainer, "Skill" + keyStr + "NameLabel", text);
					if (type == BrisanixMonsterInfo_Container.Type.Enhance) {
						text = TALDAREN.LocalizeManager.Get ("Defenses_Enhancer_001_059", new ArrayList { skillLv [i], nextskillLv [i] });
					} else {
						text = TALDAREN.LocalizeManager.Get ("Defenses_Summon_002_017", new ArrayList { skillLv [i] });
					}
					TALDAREN.NGUIBridge.ChangeLabelInChildren (creationContainer, "Skill" + keyStr + "LvValueLabel", text);
				} else {
					TALDAREN.NGUIBridge.ChangeActive (creationContainer, "Skill" + keyStr + "NameLabel", false);
					TALDAREN.NGUIBridge.ChangeActive (creationContainer, "Skill" + keyStr + "LvValueLabel", false);
				}
				// A skill that is absent now but unlocks at the next level is shown in red with an
				// empty level label. Every other case resets both labels to white, so red from an
				// earlier item does not carry over.
				if (skillId [i] == 0 && nextskillId [i] != 0 && type == BrisanixMonsterInfo_Container.Type.Enhance) {
					text = string.Empty;
					TALDAREN.NGUIBridge.ChangeLabelInChildren (creationContainer, "Skill" + keyStr + "LvValueLabel", text);
					TALDAREN.NGUIBridge.ChangeColor<UILabel> (creationContainer, "Skill" + keyStr + "NameLabel", Color.red);
					TALDAREN.NGUIBridge.ChangeColor<UILabel> (creationContainer, "Skill" + keyStr + "LvValueLabel", Color.red);
				} else {
					TALDAREN.NGUIBridge.ChangeColor<UILabel> (creationContainer, "Skill" + keyStr + "NameLabel", Color.white);
					TALDAREN.NGUIBridge.ChangeColor<UILabel> (creationContainer, "Skill" + keyStr + "LvValueLabel", Color.white);
				}
			}
		}
	}
	
	//切り替えボタン押下
	private void OnInfoChangeButtonClicked ()
	{
		viewMonsterHelp = !viewMonsterHelp;
		SetMessage (currentMonsterInfo);
	}
	
	//メッセージ欄の表示
	private void SetMessage (BrisanixLogicMonsterInfo info)
	{
		string text = string.Empty;
		if (viewMonsterHelp) {
			text = info.localizeDescription;
		} else {
			text = info.effectHelpTextinInfoPage;
		}
		compMessageLabel.text = text;
	}
	
	
	//メンバ変数
	private BrisanixMonsterInfo_Container.Type type;
	/// <summary>
	/// The monster last shown by MonsterSetup; the message toggle redraws from it.
	/// </summary>
	private BrisanixLogicMonsterInfo currentMonsterInfo;
	//切り替えボタン
	private UIButton compInfoChangeButton;
	//メッセージ欄
	private UILabel compMessageLabel;
	//モンスター
	private EnemyGen enemyGen;
	/// <summary>
	/// The camera enabled for the enemy preview; hidden while the skill dialog is open and when the
	/// page closes.
	/// </summary>
	private Camera enemyCamera;
	/// <summary>
	/// The manipulate button most recently bound, to either the enemy or the player generator,
	/// depending on which setup ran last.
	/// </summary>
	private CharacterViewHelper.ManipulateAreaButton charaRotateButton;
	/// <summary>
	/// The item passed to Setup, reused by the Start button and the skill dialog.
	/// </summary>
	private EnhancerItem itemBackup;
	/// <summary>
	/// Chooses which monster text SetMessage shows; Open resets it to true.
	/// </summary>
	private bool viewMonsterHelp= true;
	//機能説明ボタン
	private UIButton skillInfoButton;
	/// <summary>
	/// The shared container every setup method searches and modifies; it is assigned through
	/// SetCharacterEditPrefab.
	/// </summary>
	public GameObject creationContainer;
	//プレイヤー
	private PlayerGen playerGen;	//プレイヤー生成
	private Camera playerCamera;	//プレイヤー撮影用カメラ

}
