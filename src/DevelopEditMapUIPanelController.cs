/*
 * Runs the map editor's on-screen panel. Every child button is routed by its GameObject name to
 * OnButtonClicked, which creates, changes, rotates or destroys units and floors, switches between
 * unit and floor editing, saves, loads or deletes maps, and opens the monster summon panel. Start
 * registers the controls and enters floor mode, and Open must run after it to fill the unit,
 * level, floor, skin and save-map dropdowns, whose listeners keep the public index fields current.
 * Coroutines that wait for a controller's state machine to reach Execute set btnSemaphore, so
 * clicks made during that wait are dropped. The summon panel edits whichever unit is held in
 * cacheUnit until it is closed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using TALDAREN;
using Worker;

public class DevelopEditMapUIPanelController : SingletonMonoBehaviour<DevelopEditMapUIPanelController>
{
	// ボタンとドロップダウンを動的に格納
	private Dictionary<string, Button> buttons = new Dictionary<string, Button>();
	/// <summary>
	/// Controls are looked up by their GameObject name, so each key used elsewhere in this class,
	/// such as "SaveMapDropdown" or "MapNameInputField", must match a child object's name exactly.
	/// </summary>
	private Dictionary<string, Dropdown> dropdowns = new Dictionary<string, Dropdown>();
	private Dictionary<string, InputField> inputFields = new Dictionary<string, InputField>();

	// 配置可能ユニットリスト
	private BrisanixUnitTypes[] creatableUnits = new BrisanixUnitTypes[]
	{
		BrisanixUnitTypes.RaidPortal,
		BrisanixUnitTypes.RaidSummoningPortal,
		BrisanixUnitTypes.RaidMiniSummoningPortal,
		BrisanixUnitTypes.AcidCannon,
		BrisanixUnitTypes.FireStatue,
		BrisanixUnitTypes.MagneticTower,
		BrisanixUnitTypes.LightningTower,
		BrisanixUnitTypes.SpikeBallTower,
		BrisanixUnitTypes.GroundSaw,
		BrisanixUnitTypes.SlowMine,
		BrisanixUnitTypes.GrowthSymbol,
		BrisanixUnitTypes.SpyEye,
		BrisanixUnitTypes.SilentChain,
		BrisanixUnitTypes.LightningTrap,
		BrisanixUnitTypes.Flag_USA,
		BrisanixUnitTypes.Flag_CAN,
		BrisanixUnitTypes.Flag_GBR,
		BrisanixUnitTypes.Flag_RUS,
		BrisanixUnitTypes.Flag_ESP,
		BrisanixUnitTypes.Flag_DEU,
		BrisanixUnitTypes.Flag_JPN,
		BrisanixUnitTypes.Flag_BRA,
		BrisanixUnitTypes.ChristmasTree,
	};
	
	// サモン枠に格納したドロップダウンとトグル
	private Dictionary<int, Dropdown> monsterDropdowns = new Dictionary<int, Dropdown>();
	/// <summary>
	/// Both this and the neighbouring dictionaries are keyed by monster_id and filled together,
	/// once, with one entry for each monster whose enemy_category is 1.
	/// </summary>
	private Dictionary<int, Dropdown> monsterNumDropdowns = new Dictionary<int, Dropdown>();
	private Dictionary<int, Toggle> monsterToggles = new Dictionary<int, Toggle>();

	/// <summary>
	/// While true, OnButtonClicked ignores every click; the coroutines set it on entry and clear it
	/// on each exit path.
	/// </summary>
	private bool btnSemaphore;

	private Text modeText;
	private GameObject goSummonPanel;
	private GameObject goFilterPanel;
	private GameObject goUGuiFilter;
	
	/// <summary>
	/// Only set to true here, by the first summon-panel open, so the close button does nothing
	/// until a summon panel has been shown once.
	/// </summary>
	private bool isSummonSetting;
	private bool isSummonPanelInitialized;

	/// <summary>
	/// Unit whose monster table the summon panel edits; when null, the monster callbacks and the
	/// reset do nothing.
	/// </summary>
	private DevelopUnit cacheUnit;
	private ScrollRect monsterScrollRect;


	/// <summary>
	/// Maps a level dropdown index to the real level, e.g. levels 1, 3 and 5 give index 2 the level
	/// 5.
	/// </summary>
	[NonSerialized] public int[] crrentSetLvs;
	/// <summary>
	/// Map ID for each save dropdown entry, with slot 0 always 0 for "new save".
	/// </summary>
	[NonSerialized] public int[] dropdownSaveMapValues;
	[NonSerialized] public FloorItem[] currentFloorItems;
	[NonSerialized] public FloorSkinMaster[] currentFloorSkins;
	/// <summary>
	/// Taken from the input field when editing ends, and also set directly by UpdateMapName,
	/// because setting the field's text in code does not raise onEndEdit.
	/// </summary>
	[NonSerialized] public string inputedMapName;
	[NonSerialized] public int dropdownUnitIndex;
	[NonSerialized] public int dropdownUnitLvIndex;
	[NonSerialized] public int dropdownFloorIndex;
	[NonSerialized] public int dropdownFloorSkinIndex;
	[NonSerialized] public int dropdownSaveMapListIndex;
	
	void Start()
	{
		// ボタン登録
		var buttons = GetComponentsInChildren<Button>(true);
		// Dictionary.Add throws on a duplicate key, so button names must be unique, inactive
		// buttons included, since the search covers them.
		foreach ( var b in buttons ) {
			var b2 = b;
			b2.onClick.AddListener(() => { OnButtonClicked(b2); });
			this.buttons.Add(b2.name, b2);
		}
		
		// ドロップダウン登録
		var dropdowns = GetComponentsInChildren<Dropdown>(true);
		foreach ( var d in dropdowns ) {
			var d2 = d;
			this.dropdowns.Add(d2.name, d2);
		}
		
		// インプットフィールド登録
		var inputFields = GetComponentsInChildren<InputField>(true);
		foreach ( var i in inputFields ) {
			var i2 = i;
			this.inputFields.Add(i2.name, i2);
		}


		// GameObject.Find only returns active objects, so these panels must start active; they are
		// hidden right after they are found.
		modeText = GameObject.Find("ModeText").GetComponent<Text>();

		goSummonPanel = GameObject.Find("SummonPanel");
		goSummonPanel.SetActive(false);
		goFilterPanel = GameObject.Find("FilterPanel");
		goFilterPanel.SetActive(false);
		goUGuiFilter = GameObject.Find("uGuiFilter");
		goUGuiFilter.SetActive(false);
		
		// The editor always starts in floor mode.
		StartCoroutine(SetupFloorMode());
	}

	// Update is called once per frame
	void Update()
	{
	}

	// 各ボタンが押されたときのアクション
	private void OnButtonClicked(Button btn)
	{
		// トグル処理中はスルー
		if ( btnSemaphore ) return;

		switch ( btn.name ) {
		case "ExportButton":
			DevelopEditMapExporter.SeparateExport();
			break;
		case "UnitButton":
			StartCoroutine(SetupUnitMode());
			break;
		case "CreateUnitButton":
			StartCoroutine(OnCreateUnit());
			break;
		case "ChangeUnitButton":
			StartCoroutine(OnChangeUnit());
			break;
		case "DestroyUnitButton":
			StartCoroutine(OnDestroyUnit());
			break;
		case "RotateUnitButton":
			var selectedUnit = DevelopGameController.instance.selected;
			// Rotation acts on the selected unit immediately, without the state-machine wait that
			// changing or destroying uses.
			if ( selectedUnit == null ) break;
			selectedUnit.ChangeDirection();
			break;
		case "SummonButton":
			StartCoroutine(OnSummonButtonClicked());
			break;
		case "FloorButton":
			StartCoroutine(SetupFloorMode());
			break;
		case "CreateFloorButton":
			// The new floor takes the current floor ID counter, the skin last applied through
			// ChangeFloorSkinButton, and the pattern chosen in the floor dropdown.
			var newGrid = DevelopEditMapController.instance.FindNewFloorGrid();
			var newFloor = DevelopFloorCreater.CreateFloor(new FloorDesc()
			{
				id = DevelopFloorCreater.floorIDCounter,
				skin = DevelopEditMapController.instance.currentSkinID,
				patternID = currentFloorItems[dropdownFloorIndex].id,
				gridX = newGrid.x,
				gridZ = newGrid.z
			});
			// The counter only advances when creation succeeded, so a failed attempt does not use
			// up an ID.
			if ( newFloor != null ) DevelopFloorCreater.floorIDCounter++;
			break;
		case "ChangeFloorButton":
			var changeingFloor = DevelopFloorController.instance.selected;
			if ( changeingFloor == null ) return;
			DevelopFloorCreater.ReplaceFloor(changeingFloor.desc, currentFloorItems[dropdownFloorIndex].id);
			break;
		case "DestroyFloorButton":
			var destroyingFloor = DevelopFloorController.instance.selected;
			if ( destroyingFloor == null ) return;
			DevelopFloorCreater.DestroyFloor(destroyingFloor.desc);
			break;
		case "ChangeFloorSkinButton":
			StartCoroutine(OnChangeFloorSkin());
			break;
		case "SaveButton":
			// Map ID 0 in the selected slot means a new save; any other value writes over that
			// saved map.
			Singleton<DevelopEditMapList>.instance.Write(dropdownSaveMapValues[dropdownSaveMapListIndex], inputedMapName);
			UpdateMapName(inputedMapName);
			UpdateDropdownMapList();

			// 新規保存は、最後の要素を自動で選択状態にする
			if ( dropdownSaveMapValues[dropdownSaveMapListIndex] == 0 ) {
				dropdowns["SaveMapDropdown"].value = dropdownSaveMapValues.Length-1;
				dropdownSaveMapListIndex = dropdownSaveMapValues.Length - 1;
			}
			break;
		case "LoadButton":
			Singleton<DevelopEditMapList>.instance.Read(dropdownSaveMapValues[dropdownSaveMapListIndex]);
			UpdateDropdownMapList();
			UpdateMapName();
			break;
		case "DeleteButton":
			// 現在の選択肢を削除
			Singleton<DevelopEditMapList>.instance.Delete(dropdownSaveMapValues[dropdownSaveMapListIndex]);

			// 選択している要素が新規でなければ、1つ前の要素に選択し直して、名前を更新する
			if ( dropdownSaveMapValues[dropdownSaveMapListIndex] != 0 ) {
				// This check reads the array from before the deletion. With values [0, 5, 9] and
				// index 2, map 9 is deleted, the index becomes 1, and the rebuilt list [0, 5]
				// shows map 5 and its title.
				dropdownSaveMapListIndex--; 
				UpdateDropdownMapList();

				dropdowns["SaveMapDropdown"].value = dropdownSaveMapListIndex;
				UpdateMapName();
			}
			break;
		case "SummonResetButton":
			ResetMonsterInfo();
			break;
		case "SummonCloseButton":
			// The panels are only hidden once a summon setting has been opened.
			if ( !isSummonSetting ) break;

			goSummonPanel.SetActive(false);
			goUGuiFilter.SetActive(false);
			goFilterPanel.SetActive(false);
			// Clearing the cached unit makes any later monster control changes go nowhere.
			cacheUnit = null;
			break;
		default:
			break;
		}
	}

	public void Open()
	{
		// ドロップダウンの作成とイベントリスナー登録
		var list_Unit = new List<Dropdown.OptionData>();
		for ( int i = 0; i < creatableUnits.Length; ++i ) {
			var option = new Dropdown.OptionData();
			// The enum value itself is used as the index into buildingMaster.
			option.text = LocalizeManager.Get(WorkerMasterData.instance.buildingMaster[(int)creatableUnits[i]].name);
			list_Unit.Add(option);
		}
		dropdowns["UnitDropdown"].options = list_Unit;
		// Each call to Open adds another listener; the unit listener also rebuilds the level list
		// for the newly chosen unit.
		dropdowns["UnitDropdown"].onValueChanged.AddListener((int value)=> {
			dropdownUnitIndex = value;
			SetupUnitLv(creatableUnits[value]);
		});
		dropdowns["UnitLvDropdown"].onValueChanged.AddListener((int value) => { dropdownUnitLvIndex = value; });
		SetupUnitLv(creatableUnits[0]);

		// 床データのドロップダウン作成
		int idx = 0;
		var floorMaster = WorkerMasterData.instance.floorMaster.items;
		// The array is one shorter than the master so it can leave out the lobby floor (id 2).
		// Dropdown index i then selects currentFloorItems[i].
		currentFloorItems = new FloorItem[floorMaster.Count - 1];
		var list_Floor = new List<Dropdown.OptionData>();
		foreach ( FloorItem item in floorMaster.Values ) {
			// ロビーの床は除外
			if ( item.id == 2 ) continue;

			var option = new Dropdown.OptionData();
			option.text = "Floor " + item.id;
			list_Floor.Add(option);
			currentFloorItems[idx++] = item;
		}
		dropdowns["FloorDropdown"].options = list_Floor;
		dropdowns["FloorDropdown"].onValueChanged.AddListener((int value) => { dropdownFloorIndex = value; });

		// 床スキンのドロップダウン作成
		int idx2 = 0;
		var skinItem = WorkerMasterData.instance.floorMaster.skin;
		// Skins map one to one, so dropdown index i selects currentFloorSkins[i].
		currentFloorSkins = new FloorSkinMaster[skinItem.Count];
		var list_FloorSkin = new List<Dropdown.OptionData>();
		foreach ( var skin in skinItem ) {
			var option = new Dropdown.OptionData();
			option.text = LocalizeManager.Get(skin.name);
			list_FloorSkin.Add(option);
			currentFloorSkins[idx2++] = skin;
		}
		dropdowns["FloorSkinDropdown"].options = list_FloorSkin;
		dropdowns["FloorSkinDropdown"].onValueChanged.AddListener((int value) => { dropdownFloorSkinIndex = value; });
		
		UpdateDropdownMapList();
		// The name is stored when editing ends, not on every keystroke.
		inputFields["MapNameInputField"].onEndEdit.AddListener((string value) => { inputedMapName = value; });
	}

	private void SetupSummonPanel()
	{
		// Monster rows are built only on the first open, and later opens only reload the values.
		if ( !isSummonPanelInitialized ) {
			int mCount = 0;

			var svObj = GameObject.Find("MonsterScroll View");
			monsterScrollRect = svObj.GetComponent<ScrollRect>();
			var stObj = GameObject.Find("SummonPanel/MonsterScroll View/Viewport/Content");
			var prefab = DevelopEditMapPrefabStorage.instance.MonsterCellPanelPrefab;

			foreach ( var m in WorkerMasterData.instance.monsterMaster.Values ) {
				// 敵カテゴリが1でなければスキップ
				if ( m.enemy_category != 1 ) continue;

				var obj = Instantiate<GameObject>(prefab);
				obj.name = LocalizeManager.Get(m.name);
				obj.transform.parent = stObj.transform;

				// モンスタートグル
				var trans = obj.transform.FindChild("MonsterToggle");
				var label = trans.transform.FindChild("Label").GetComponent<Text>();
				label.text = LocalizeManager.Get(m.name);
				var toggle = trans.GetComponent<Toggle>();
				// Passing -1 for the level and count tells SetupMonster to leave them alone; only
				// the toggle state changes.
				toggle.onValueChanged.AddListener((bool value) => {
					OnMonsterInfoChanged(m.monster_id, -1, -1, value);
				});
				this.monsterToggles.Add(m.monster_id, toggle);

				// モンスター出現Lvドロップダウン
				var dropdownLv = obj.transform.FindChild("MonsterLvDropdown").GetComponent<Dropdown>();
				var dropDownListLv = new List<Dropdown.OptionData>();
				foreach ( var lv in m.level_info ) {
					var option = new Dropdown.OptionData();
					option.text = (string.Empty) + lv.lv;
					dropDownListLv.Add(option);
				}
				dropdownLv.options = dropDownListLv;
				dropdownLv.onValueChanged.AddListener((int value) => {
					// The level is read back from the option text, so the label must stay a plain
					// integer.
					OnMonsterInfoChanged(m.monster_id, int.Parse(dropdownLv.options[value].text), -1, null);
				});
				this.monsterDropdowns.Add(m.monster_id, dropdownLv);

				// モンスター出現数ドロップダウン
				var dropdownNum = obj.transform.FindChild("MonsterNumDropdown").GetComponent<Dropdown>();
				var dropDownListNum = new List<Dropdown.OptionData>();
				// Offers counts 1 to 4, so option index = count - 1.
				for ( int i = 1; i < 5; ++i ) {
					var option = new Dropdown.OptionData();
					option.text = (string.Empty) + i;
					dropDownListNum.Add(option);
				}
				dropdownNum.options = dropDownListNum;
				dropdownNum.onValueChanged.AddListener((int value) => {
					OnMonsterInfoChanged(m.monster_id, -1, int.Parse(dropdownNum.options[value].text), null);
				});
				this.monsterNumDropdowns.Add(m.monster_id, dropdownNum);

				mCount++;
			}

			isSummonPanelInitialized = true;
		}
		
		// Runs on every open, so the rows show the currently cached unit's table.
		SetMonsterInfo();
	}

	public void OnMonsterInfoChanged(int monsterID, int lv, int num, bool? isSummonabel)
	{
		// Changes made while no unit is cached are dropped.
		if ( cacheUnit == null ) return;

		cacheUnit.SetupMonster(monsterID, lv, num, isSummonabel);
	}

	public void ResetMonsterInfo()
	{
		if ( cacheUnit == null ) return;

		// Setting these values fires their listeners when a value changes, which pushes "off", the
		// first level and count 1 into the cached unit.
		foreach ( var t in monsterToggles.Values ) {
			t.isOn = false;
		}
		foreach ( var d in monsterDropdowns.Values ) {
			d.value = 0;
		}
		foreach ( var d in monsterNumDropdowns.Values ) {
			d.value = 0;
		}
	}

	public void SetMonsterInfo()
	{
		// A normalized position of 1 scrolls the list to the top.
		monsterScrollRect.verticalNormalizedPosition = 1;
		foreach ( var monster in cacheUnit.monsterTable.Values ) {
			monsterToggles[monster.monster_id].isOn = monster.isSummonable;
			// Assumes the levels start at 1 with no gaps, e.g. lv 3 selects index 2. Each
			// assignment that changes a value fires its listener, which writes the same value back
			// to cacheUnit. A monster that is missing from these dictionaries throws
			// KeyNotFoundException.
			monsterDropdowns[monster.monster_id].value = monster.lv - 1;
			monsterNumDropdowns[monster.monster_id].value = monster.num - 1;
		}
	}

	public void UpdateDropdownMapList()
	{
		int idx = 1;	// 0番は新規保存にしておく
		// One slot more than the saved entries, to hold the "new save" slot.
		dropdownSaveMapValues = new int[Singleton<DevelopEditMapList>.instance.saveData.meta_data_list.Count + 1];
		var list_SaveMap = new List<Dropdown.OptionData>();
		
		// 初期状態追加
		{
			var option = new Dropdown.OptionData();
			option.text = "0000:新規";
			list_SaveMap.Add(option);
			dropdownSaveMapValues[0] = 0;
		}

		// 保存されているもの追加
		foreach ( var meta in Singleton<DevelopEditMapList>.instance.saveData.meta_data_list.Values ) {
			var option = new Dropdown.OptionData();
			// map_id 7 with title "Cave" gives "0007:Cave".
			string str = string.Format("{0:D4}", meta.map_id) + ":" + meta.title;
			// Entries whose verify flag is false are shown in orange rich text with a "not
			// completed" tag.
			if ( !meta.verify ) {
				str = "<color=orange>" + str + "(未完了)</color>";
			}
			option.text = str;
			list_SaveMap.Add(option);
			dropdownSaveMapValues[idx++] = meta.map_id;
		}
		dropdowns["SaveMapDropdown"].options = list_SaveMap;
		// Another listener is added on each rebuild.
		dropdowns["SaveMapDropdown"].onValueChanged.AddListener((int value) => { dropdownSaveMapListIndex = value; });
	}

	public void UpdateMapName(string targetName = null)
	{
		string str = string.Empty;
		if ( targetName == null ) {
			// 新規状態でない場合
			if ( dropdownSaveMapValues[dropdownSaveMapListIndex] != 0 ) {
				str = Singleton<DevelopEditMapList>.instance.saveData.meta_data_list[dropdownSaveMapValues[dropdownSaveMapListIndex]].title;
			}
		} else str = targetName;

		// A null title becomes an empty string.
		if ( String.IsNullOrEmpty(str) ) str = string.Empty;
		inputFields["MapNameInputField"].text = str;
		// Sets both values so that a save without any editing uses the name shown.
		inputedMapName = str;
	}

	IEnumerator SetupUnitMode()
	{
		btnSemaphore = true;

		DevelopFloorController.instance.selected = null;
		// Clearing the floor selection first, then waiting for the floor controller's state
		// machine to return to Execute, makes the mode switch happen only after the deselection
		// has finished.
		while ( DevelopFloorController.instance.fsm.currentState != DevelopFloorController.MainState.Execute ) {
			yield return null;
		}

		// The mode is set before OnModeChanged runs, because that method reads it to dim the
		// buttons.
		DevelopEditMapController.instance.currentMode = DevelopEditMapController.EditTarget.Unit;
		DevelopEditMapController.instance.targetGroup.SetGroup(DevelopEditMapController.EditTarget.Unit);
		DevelopCursor.instance.Clear();
		OnModeChanged();
		btnSemaphore = false;
	}
	
	IEnumerator SetupFloorMode()
	{
		btnSemaphore = true;

		// Mirrors SetupUnitMode: it clears the unit selection and waits for the unit controller's
		// state machine.
		DevelopGameController.instance.selected = null;
		while ( DevelopGameController.instance.fsm.currentState != DevelopGameController.MainState.Execute ) {
			yield return null;
		}

		DevelopEditMapController.instance.currentMode = DevelopEditMapController.EditTarget.Floor;
		DevelopEditMapController.instance.targetGroup.SetGroup(DevelopEditMapController.EditTarget.Floor);
		DevelopCursorFloor.instance.Clear();
		OnModeChanged();
		btnSemaphore = false;
	}

	private void SetupUnitLv(BrisanixUnitTypes unitType)
	{
		var building = WorkerMasterData.instance.buildingMaster[(int)unitType];
		var list_UnitLv = new List<Dropdown.OptionData>();
		
		// Rebuilt for each unit type, and the level index is reset to 0 so it can never point past
		// a shorter list.
		crrentSetLvs = new int[building.level_info.Length];
		for ( int i = 0; i < building.level_info.Length; ++i ) {
			var option = new Dropdown.OptionData();
			option.text = building.level_info[i].lv.ToString();
			list_UnitLv.Add(option);
			crrentSetLvs[i] = building.level_info[i].lv;
		}
		dropdowns["UnitLvDropdown"].options = list_UnitLv;
		dropdowns["UnitLvDropdown"].value = 0;
		dropdownUnitLvIndex = 0;
	}
	
	IEnumerator OnCreateUnit()
	{
		btnSemaphore = true;

		// 初期位置を取得するため、スポーン地点のユニットの座標を取る
		var startFloorDesc = DevelopEditMapController.instance.editFlooMap.Find((FloorDesc desc) => {
			return desc.patternID == 2;
		});
		// The unit is placed 7 cells along x and z from the spawn floor's logic grid origin. ID -1
		// is passed to CreateUnit here.
		var grid = FloorGridUtil.FloorGrid2LogicGrid(startFloorDesc.gridX, startFloorDesc.gridZ);

		var unit = DevelopFloorCreater.CreateUnit(-1, (int)creatableUnits[dropdownUnitIndex], crrentSetLvs[dropdownUnitLvIndex], grid.x + 7, grid.z + 7, 0);
		
		// After a 0.1 s wait, the camera moves to the new unit's position.
		yield return new WaitForSeconds(0.1f);
		
		var cameraCtrl = FindObjectOfType<BrisanixCameraCtrl>();
		cameraCtrl.LookAtInterporate(unit.transform.position);

		btnSemaphore = false;
	}

	IEnumerator OnChangeUnit()
	{
		btnSemaphore = true;

		var selectedUnit = DevelopGameController.instance.selected;
		if ( selectedUnit == null ) {
			btnSemaphore = false;
			yield break;
		}

		// The selection is cleared and the state machine must settle before the unit is replaced.
		DevelopGameController.instance.selected = null;
		while ( DevelopGameController.instance.fsm.currentState != DevelopGameController.MainState.Execute ) {
			yield return null;
		}

		// The selected unit's ID is kept, while its type and level come from the two dropdowns.
		var unit = DevelopFloorCreater.ChangeUnit(selectedUnit.unitID, (int)creatableUnits[dropdownUnitIndex], crrentSetLvs[dropdownUnitLvIndex]);

		yield return new WaitForSeconds(0.1f);
		
		// The replacement unit becomes the selection.
		DevelopGameController.instance.selected = unit;
		var cameraCtrl = FindObjectOfType<BrisanixCameraCtrl>();
		cameraCtrl.LookAtInterporate(unit.transform.position);

		btnSemaphore = false;
	}

	IEnumerator OnDestroyUnit()
	{
		btnSemaphore = true;

		var selectedUnit = DevelopGameController.instance.selected;
		if ( selectedUnit == null ) {
			btnSemaphore = false;
			yield break;
		}

		DevelopGameController.instance.selected = null;
		while ( DevelopGameController.instance.fsm.currentState != DevelopGameController.MainState.Execute ) {
			yield return null;
		}
		
		// Runs only after the deselection has settled, like OnChangeUnit.
		DevelopFloorCreater.DestroyUnit(selectedUnit, false);
		
		btnSemaphore = false;
	}

	IEnumerator OnChangeFloorSkin()
	{
		btnSemaphore = true;

		var skin = currentFloorSkins[dropdownFloorSkinIndex];
		DevelopEditMapController.instance.ChangeFloorSkin(skin.id);
		// The stored skin ID is used by later CreateFloorButton clicks, so new floors match the
		// applied skin.
		DevelopEditMapController.instance.currentSkinID = skin.id;
		
		btnSemaphore = false;
		yield break;
	}

	IEnumerator OnSummonButtonClicked()
	{
		var selectedUnit = DevelopGameController.instance.selected;

		// 選択なし/非対応ユニットが選択されている場合は何もしない
		if ( selectedUnit == null ) yield break;
		// Only these two unit types open the summon panel.
		if ( selectedUnit.unitType != 901001 &&
			 selectedUnit.unitType != 901002 ) yield break;

		// The panel writes its edits into this unit until it is closed.
		cacheUnit = selectedUnit;
		isSummonSetting = true;

		goSummonPanel.SetActive(true);
		goUGuiFilter.SetActive(true);
		goFilterPanel.SetActive(true);
		SetupSummonPanel();
	}

	private void OnModeChanged()
	{
		var unitButton = buttons["UnitButton"].GetComponent<CanvasGroup>();
		var floorButton = buttons["FloorButton"].GetComponent<CanvasGroup>();
		// The active mode's button is dimmed to 0.4 alpha and the other is shown at 1.0. Both
		// buttons need a CanvasGroup.
		unitButton.alpha = DevelopEditMapController.instance.currentMode == DevelopEditMapController.EditTarget.Unit ? 0.4f : 1.0f;
		floorButton.alpha = DevelopEditMapController.instance.currentMode == DevelopEditMapController.EditTarget.Unit ? 1.0f : 0.4f;
		if ( modeText != null )
			modeText.text = (DevelopEditMapController.instance.currentMode == DevelopEditMapController.EditTarget.Floor) ? "モード：フロア" : "モード：ユニット";
	}
}
