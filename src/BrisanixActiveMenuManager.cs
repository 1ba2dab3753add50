/*
 * Shows the action-menu buttons for the unit selected in GameController and animates them open and
 * closed. Each frame Update compares GameController.selected with currentUnit and requests fsm
 * states; the cycle runs Start, OpenAnimation, Show, then Close, CloseAnimation, End and back to
 * Hidden. Start parks every button in the TmpMenuContainer pool, then pulls one back per menu id,
 * centres it and attaches the component chosen by Create. Both animation states wait until every
 * created button reports isFinishedAnimation.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using TALDAREN;
using TALDAREN.Logic;
using Worker;

public class BrisanixActiveMenuManager : SingletonMonoBehaviour<BrisanixActiveMenuManager>
{
	public enum MenuMode
	{
		DEFAULT = 0, 
		INVENTORY, 
		VIEW
	}
	
	/// <summary>
	/// Cast to int and passed to Unit.GetActiveMenu, so the mode selects which set of menu ids the
	/// unit returns.
	/// </summary>
	public BrisanixActiveMenuManager.MenuMode currentMode;
	
	/// <summary>
	/// Filled in Awake and keyed by the enum member's name as text, such as "Info"; Dictionary.Add
	/// throws on a repeated key, so each type may appear only once in Awake's list.
	/// </summary>
	public Dictionary<string, ActiveMenuData> activeMenuDataDic;
	
	/// <summary>
	/// The unit whose menu is built; Update reopens or closes the menu whenever
	/// GameController.selected stops matching it.
	/// </summary>
	[HideInInspector]
	public Unit currentUnit;
	
	/// <summary>
	/// Awake searches beneath this object for the label and both widgets, so it must be assigned
	/// before Awake runs.
	/// </summary>
	public GameObject activeMenuTopContainer;
	
	private UILabel compUnitNameLabel;
	
	private UIWidget compMenuWidget;
	
	/// <summary>
	/// Pool of idle buttons: every rebuild moves all buttons here first, then takes them back by
	/// child index.
	/// </summary>
	private UIWidget compTmpMenuWidget;

	private static readonly Dictionary<int, Type> MENU_DIC = new Dictionary<int, Type>(){
			{ (int)BrisanixActiveMenuType.Info, typeof(BrisanixActiveMenuInfo) },
			{ (int)BrisanixActiveMenuType.Upgrade, typeof(BrisanixActiveMenuUpgrade) },
			{ (int)BrisanixActiveMenuType.Cancel, typeof(BrisanixActiveMenuCancel) },
			{ (int)BrisanixActiveMenuType.Remove, typeof(BrisanixActiveMenuRemove) },
			{ (int)BrisanixActiveMenuType.RemoveCancel, typeof(BrisanixActiveMenuRemoveCancel) },
			{ (int)BrisanixActiveMenuType.QuickBuild, typeof(BrisanixActiveMenuQuickBuild) },
			{ (int)BrisanixActiveMenuType.Sell, typeof(BrisanixActiveMenuSell) },
			{ (int)BrisanixActiveMenuType.Boost, typeof(BrisanixActiveMenuBoost) },
			{ (int)BrisanixActiveMenuType.Summon, typeof(BrisanixActiveMenuSummon) },
			{ (int)BrisanixActiveMenuType.IntoInventory, typeof(BrisanixActiveMenuIntoInventory) },
			{ (int)BrisanixActiveMenuType.MagicCreate, typeof(BrisanixActiveMenuMagicCreate) },
			{ (int)BrisanixActiveMenuType.Enhance, typeof(BrisanixActiveMenuEnhance) },
			{ (int)BrisanixActiveMenuType.Rearm, typeof(BrisanixActiveMenuRearm) },
			{ (int)BrisanixActiveMenuType.AllRearm, typeof(BrisanixActiveMenuAllRearm) },
			{ (int)BrisanixActiveMenuType.UnitEditMode, typeof(BrisanixActiveMenuUnitEditMode) },
			{ (int)BrisanixActiveMenuType.EditFloor, typeof(BrisanixActiveMenuEditFloor) },
			{ (int)BrisanixActiveMenuType.GuildMenu, typeof(BrisanixActiveMenuGuildMenu) } ,
			{ (int)BrisanixActiveMenuType.Forging, typeof(BrisanixActiveMenuForging) },
			{ (int)BrisanixActiveMenuType.Orientaion, typeof(BrisanixActiveMenuOrientaion) },
			{ (int)BrisanixActiveMenuType.AllResummon, typeof(BrisanixActiveMenuResummon) },
			{ (int)BrisanixActiveMenuType.PixieShop, typeof(BrisanixActiveMenuPixieShop) },
			{ (int)BrisanixActiveMenuType.ForgingEnhance, typeof(BrisanixActiveMenuForgingEnhance) },
		};
	
	/// <summary>
	/// When true, EndCallback leaves GameController.selected unchanged; set only through
	/// Close(keepSelect) and reset by StartCallback and EndCallback.
	/// </summary>
	protected bool isContinueSelected = false;
	
	public bool isClosing = false;
	
	/// <summary>
	/// While true, Close(bool) is ignored; cleared when the close animation finishes and on level
	/// load.
	/// </summary>
	public bool semaphore = false;
	
	public int menuButtonWidth = 109;

	/// <summary>
	/// Every state change in this class is made by assigning fsm.nextState; the callbacks
	/// registered in Awake are driven by fsm.Update in Update.
	/// </summary>
	protected YmFsm<BrisanixActiveMenuManager.State> fsm = new YmFsm<BrisanixActiveMenuManager.State>();
	
	/// <summary>
	/// Button components created for currentUnit, in menu order; only these are shown, animated and
	/// counted by the state callbacks.
	/// </summary>
	private List<BrisanixActiveMenuButtonBase> currentActiveMenus = new List<BrisanixActiveMenuButtonBase>();
	
	/// <summary>
	/// Bound to BRIDGE.UI.ACTIVEMENU_SET_VISIBLE in Start; does nothing when no container is
	/// assigned.
	/// </summary>
	public void SetMenuVisible(bool b)
	{
		if (activeMenuTopContainer != null) {
			activeMenuTopContainer.SetActive (b);
		}
	}

	public bool isMenuVisible {
		get {
			if(activeMenuTopContainer != null){
				return activeMenuTopContainer.activeSelf;
			}
			return true;
		}
	}
	
	/// <summary>
	/// Registers a callback for each of the eight states, then builds activeMenuDataDic and caches
	/// the UI parts found under activeMenuTopContainer.
	/// </summary>
	private void Awake()
	{
		fsm.RegisterState(State.Hidden, HiddenCallback);
		fsm.RegisterState(State.Start, StartCallback);
		fsm.RegisterState(State.OpenAnimation, OpenAnimationCallback);
		fsm.RegisterState(State.Show, ShowCallback);
		fsm.RegisterState(State.Close, CloseCallback);
		fsm.RegisterState(State.CloseAnimation, CloseAnimationCallback);
		fsm.RegisterState(State.Wait, WaitCallback);
		fsm.RegisterState(State.End, EndCallback);
		ActiveMenuData[] menuData = new ActiveMenuData[]{
			new ActiveMenuData(BrisanixActiveMenuType.Info, "Defenses_001_001", "room_info"),
			new ActiveMenuData(BrisanixActiveMenuType.Upgrade, "Defenses_001_005", "room_Up"),
			new ActiveMenuData(BrisanixActiveMenuType.Cancel, "Defenses_001_008", "room_UpCancel"),
			new ActiveMenuData(BrisanixActiveMenuType.QuickBuild, "Defenses_001_002", "room_gem"),
			new ActiveMenuData(BrisanixActiveMenuType.UnitEditMode, "@インベントリ", "room_Inventory"),
			new ActiveMenuData(BrisanixActiveMenuType.IntoInventory, "Defenses_001_033", "room_IntoInventory"),
			new ActiveMenuData(BrisanixActiveMenuType.EditFloor, "Defenses_001_029", "room_flooredit"),
			new ActiveMenuData(BrisanixActiveMenuType.Collect, "Defenses_001_006", "room_coin"),
			new ActiveMenuData(BrisanixActiveMenuType.Boost, "Defenses_001_003", "room_boost"),
			new ActiveMenuData(BrisanixActiveMenuType.Summon, "Defenses_001_021", "room_call"),
			new ActiveMenuData(BrisanixActiveMenuType.MagicCreate, "Defenses_001_018", "room_Magic"),
			new ActiveMenuData(BrisanixActiveMenuType.Enhance, "Defenses_001_007", "room_buildup"),
			new ActiveMenuData(BrisanixActiveMenuType.Forging, "Defenses_001_019", "room_forging"),
			new ActiveMenuData(BrisanixActiveMenuType.ForgingPicBook, "Defenses_001_039", "room_Book"),
			new ActiveMenuData(BrisanixActiveMenuType.ForgingEnhance, "Defenses_001_040", "room_forging_enh"),
			new ActiveMenuData(BrisanixActiveMenuType.Remove, "Defenses_001_027", "room_coin"),
			new ActiveMenuData(BrisanixActiveMenuType.RemoveCancel, "Defenses_001_008", "room_UpCancel"),
			new ActiveMenuData(BrisanixActiveMenuType.Sell, "Defenses_001_026", "room_Sell"),
			new ActiveMenuData(BrisanixActiveMenuType.Rearm, "Defenses_001_022", "room_recycle"),
			new ActiveMenuData(BrisanixActiveMenuType.AllRearm, "Defenses_001_024", "room_recycle_all"),
			new ActiveMenuData(BrisanixActiveMenuType.Orientaion, "Defenses_001_034", "room_rotation"),
			new ActiveMenuData(BrisanixActiveMenuType.AllResummon, "Defenses_001_035", "room_Allcall"),
			new ActiveMenuData(BrisanixActiveMenuType.PixieShop, "Defenses_001_036", "room_pixie"),
			new ActiveMenuData(BrisanixActiveMenuType.GuildMenu, "Defenses_001_037", "room_Guildmenu"),
			new ActiveMenuData(BrisanixActiveMenuType.GuildSummon, "Defenses_001_038", "room_Guildcall01"),
		};
		activeMenuDataDic = new Dictionary<string, ActiveMenuData>();

		for (int i = 0; i < menuData.Length; i++)
		{
			activeMenuDataDic.Add(menuData[i].type.ToString(), menuData[i]);
		}

		compUnitNameLabel = Utility.GetComponentDeep<UILabel>(activeMenuTopContainer, "UnitName");
		compMenuWidget = Utility.GetComponentDeep<UIWidget>(activeMenuTopContainer, "MenuContainer");
		compTmpMenuWidget = Utility.GetComponentDeep<UIWidget>(activeMenuTopContainer, "TmpMenuContainer");
	}

	private void Start() {
		BRIDGE.Bind<System.Action<bool>> (BRIDGE.UI.ACTIVEMENU_SET_VISIBLE, SetMenuVisible);
	}

	/// <summary>
	/// Clears semaphore so a value left over from the previous scene cannot keep Close(bool)
	/// ignored.
	/// </summary>
	private void OnLevelWasLoaded()
	{
		this.semaphore = false;
	}

	private void Update() {
		fsm.Update();
		// Reacts when the shop is hidden and the selection has changed, or whenever
		// isManualReselected is set, which rebuilds the menu even for the same unit.
		if ((SingletonMonoBehaviour<BrisanixShopManager>.instance.currentState == BrisanixShopManager.ShopState.Hidden && this.currentUnit != SingletonMonoBehaviour<GameController>.instance.selected) || SingletonMonoBehaviour<GameController>.instance.isManualReselected)
		{
			// currentUnit is updated even when no state is requested below, so a Broken or
			// model-changing unit does not retrigger this branch until the selection changes or a
			// manual reselect occurs.
			this.currentUnit = SingletonMonoBehaviour<GameController>.instance.selected;
			if (SingletonMonoBehaviour<GameController>.instance.selected == null)
			{
				// Also runs when nothing is open: with no buttons the close animation's check 0 >=
				// 0 passes at once, and End clears the selection.
				this.fsm.nextState = BrisanixActiveMenuManager.State.Close;
			}
			else
			{
				if (this.currentUnit.status != LogicUnitStatus.Broken && !this.currentUnit.isModelChanging)
				{
					this.fsm.nextState = BrisanixActiveMenuManager.State.Start;
				}
			}
		}
	}
	
	private void HiddenCallback()
	{
	}
	
	/// <summary>
	/// Update can request Start from any state, including Show, so selecting another unit rebuilds
	/// the buttons without playing the close animation first.
	/// </summary>
	private void StartCallback()
	{
		this.isClosing = false;
		this.isContinueSelected = false;
		CreateUnitMenuUI();
		this.activeMenuTopContainer.SetActive(true);

		foreach (BrisanixActiveMenuButtonBase menu in this.currentActiveMenus)
		{
			menu.Show();
		}

		this.fsm.nextState = BrisanixActiveMenuManager.State.OpenAnimation;
	}
	
	/// <summary>
	/// Calls UpdateMenu on every button each frame while waiting; once the finished count reaches
	/// the button count, for example 3 of 3, colliders are enabled so clicks are accepted only
	/// after opening. An empty list passes at once.
	/// </summary>
	private void OpenAnimationCallback()
	{
		int finishedCount = 0;
		foreach (BrisanixActiveMenuButtonBase menu in this.currentActiveMenus)
		{
			finishedCount += (menu.isFinishedAnimation ? 1 : 0);
			menu.UpdateMenu();
		}
		if (finishedCount >= this.currentActiveMenus.Count)
		{
			foreach (BrisanixActiveMenuButtonBase menu in this.currentActiveMenus)
			{
				menu.GetComponent<Collider>().enabled = true;
			}
			this.fsm.nextState = BrisanixActiveMenuManager.State.Show;
		}
	}
	
	private void ShowCallback()
	{
		foreach (BrisanixActiveMenuButtonBase menu in this.currentActiveMenus)
		{
			menu.UpdateMenu();
		}
	}
	
	/// <summary>
	/// Colliders are disabled before Close is called so no button can be clicked while it animates
	/// out.
	/// </summary>
	private void CloseCallback()
	{
		this.isClosing = true;
		this.compUnitNameLabel.gameObject.SetActive(false);
		foreach (BrisanixActiveMenuButtonBase menu in this.currentActiveMenus)
		{
			menu.GetComponent<Collider>().enabled = false;
			menu.Close();
		}
		this.fsm.nextState = BrisanixActiveMenuManager.State.CloseAnimation;
	}
	
	private void CloseAnimationCallback()
	{
		int finishedCount = 0;
		foreach (BrisanixActiveMenuButtonBase menu in this.currentActiveMenus)
		{
			finishedCount += (menu.isFinishedAnimation ? 1 : 0);
		}
		if (finishedCount >= this.currentActiveMenus.Count)
		{
			// Releases semaphore only after every button has finished closing.
			BrisanixActiveMenuManager.instance.semaphore = false;
			this.fsm.nextState = BrisanixActiveMenuManager.State.End;
		}
	}
	
	private void WaitCallback()
	{
	}
	
	/// <summary>
	/// Destroy removes only the button components; the GameObjects stay under MenuContainer and are
	/// moved back to the pool on the next rebuild.
	/// </summary>
	private void EndCallback()
	{
		this.activeMenuTopContainer.SetActive(false);
		// Resetting to null matters after Close(true): the selection is kept, so on the next
		// Update currentUnit differs from GameController.selected and the menu reopens for the
		// same unit, provided the shop is hidden.
		this.currentUnit = null;
		if (!this.isContinueSelected)
		{
			SingletonMonoBehaviour<GameController>.instance.selected = null;
		}
		this.isContinueSelected = false;
		foreach (BrisanixActiveMenuButtonBase menu in this.currentActiveMenus)
		{
			UnityEngine.Object.Destroy(menu);
		}
		this.currentActiveMenus.Clear();
		this.fsm.nextState = BrisanixActiveMenuManager.State.Hidden;
	}
	
	/// <summary>
	/// Requests the animated close, unlike Close(bool), which jumps straight to End.
	/// </summary>
	public void OnActionMenuClicked()
	{
		this.fsm.nextState = BrisanixActiveMenuManager.State.Close;
	}
	
	/// <summary>
	/// Fills TmpMenuContainer under the UI root with five button instances, only while it has no
	/// children, so repeat calls add nothing. A unit's menu list must not be longer than this pool.
	/// </summary>
	public void CreateButtons()
	{
		GameObject container = Utility.FindChild(GameInfoBrisanix.instance.uiRoot.gameObject, "TmpMenuContainer");
		if (container != null && container.transform.childCount == 0)
		{
			GameObject prefab = AssetsManager.instance.LoadResourceFromCache<GameObject>("Prefabs/UI/ActiveMenu/BrisanixActiveMenuButton");
			for (int i = 0; i < 5; i++)
			{
				GameObject button = UnityEngine.Object.Instantiate(prefab) as GameObject;
				button.name = "Btn";
				NGUIBridge.ChangeParent(container, button);
			}
		}
	}
	
	/// <summary>
	/// Skips the Close and CloseAnimation states, so buttons vanish without animating; keepSelect
	/// decides whether EndCallback clears GameController.selected. Ignored while semaphore is true.
	/// </summary>
	public void Close(bool keepSelect = false)
	{
		if (!this.semaphore)
		{
			this.isContinueSelected = keepSelect;
			this.fsm.nextState = BrisanixActiveMenuManager.State.End;
			this.isClosing = true;
		}
	}
	
	/// <summary>
	/// Parks every current button in the pool, then takes the first N pooled buttons for the N menu
	/// ids and spaces them evenly around x = 0.
	/// </summary>
	private void CreateUnitMenuUI()
	{
		// Children are copied into an array first because reparenting changes childCount and child
		// indices during the loop.
		int childCount = this.compMenuWidget.transform.childCount;
		Transform[] buttons = new Transform[childCount];
		for (int i = 0; i < childCount; i++)
		{
			buttons[i] = this.compMenuWidget.transform.GetChild(i);
		}
		Transform[] oldButtons = buttons;
		for (int j = 0; j < oldButtons.Length; j++)
		{
			Transform button = oldButtons[j];
			button.parent = this.compTmpMenuWidget.transform;
		}
		this.currentActiveMenus.Clear();
		int[] unitMenus = GetUnitMenus();
		if (unitMenus != null)
		{
			buttons = new Transform[unitMenus.Length];
			for (int k = 0; k < unitMenus.Length; k++)
			{
				buttons[k] = this.compTmpMenuWidget.transform.GetChild(k);
			}
			int totalWidth = this.menuButtonWidth * unitMenus.Length;
			for (int l = 0; l < buttons.Length; l++)
			{
				// Worked example with width 109 and three ids: totalWidth 327, startX = -163 + 54
				// = -109 with integer division, giving x = -109, 0 and 109.
				int startX = -totalWidth / 2 + this.menuButtonWidth / 2;
				int x = startX + this.menuButtonWidth * l;
				buttons[l].parent = this.compMenuWidget.transform;
				buttons[l].localPosition = new Vector3((float)x, buttons[l].localPosition.y, buttons[l].localPosition.z);
				buttons[l].gameObject.SetActive(true);
				// When Create returns null for an unknown id the button stays active but is left
				// out of currentActiveMenus, so it is not shown, animated or counted.
				BrisanixActiveMenuButtonBase created = this.Create(buttons[l].gameObject, unitMenus[l], l);
				if (created != null)
				{
					this.currentActiveMenus.Add(created);
				}
			}
			BuildingMaster buildingMaster = WorkerMasterData.instance.buildingMaster[this.currentUnit.unitType];
			this.compUnitNameLabel.gameObject.SetActive(true);
			int level = this.currentUnit.level;
			if (this.currentUnit.logic.status == LogicUnitStatus.UnderConstruction)
			{
				level = 1;
			}
			string nameText;
			// Types 600 and 700 use a text without a level; every other type passes name and level
			// to the format.
			if (buildingMaster.building_type_id == 600 || buildingMaster.building_type_id == 700)
			{
				nameText = LocalizeManager.Get("Defenses_001_030", new object[]
				{
					buildingMaster.localizeName
				});
			}
			else
			{
				nameText = LocalizeManager.Get("Defenses_001_031", new object[]
				{
					buildingMaster.localizeName,
					level
				});
			}
			this.compUnitNameLabel.text = nameText;
			return;
		}
		// No menu ids: the label is emptied and currentActiveMenus stays empty, so OpenAnimation
		// finishes on its first frame.
		this.compUnitNameLabel.text = string.Empty;
	}
	
	/// <summary>
	/// Returns a new array, leaving the unit's own untouched, with the first entry equal to 1
	/// dropped when the unit's logic is at max level; for example [0, 1, 5] at max level gives [0,
	/// 5].
	/// </summary>
	private int[] GetUnitMenus()
	{
		int[] activeMenu = this.currentUnit.GetActiveMenu((int)this.currentMode);
		if (activeMenu == null)
		{
			return null;
		}
		List<int> removedIndices = new List<int>();
		int upgradeIndex = Array.IndexOf<int>(activeMenu, 1);
		if (upgradeIndex != -1 && this.currentUnit.logic.isMaxLv)
		{
			removedIndices.Add(upgradeIndex);
		}
		int count = activeMenu.Length - removedIndices.Count;
		if (count >= 0)
		{
			int[] menus = new int[count];
			int n = 0;
			for (int i = 0; i < activeMenu.Length; i++)
			{
				if (!removedIndices.Contains(i))
				{
					menus[n++] = activeMenu[i];
				}
			}
			return menus;
		}
		return null;
	}
	
	/// <summary>
	/// Replaces any button component already on the reused GameObject, then adds the one matching
	/// type and initializes it with the type and its slot index. Unknown ids return null without
	/// adding anything.
	/// </summary>
	public BrisanixActiveMenuButtonBase Create(GameObject go, int type, int index)
	{
		BrisanixActiveMenuButtonBase existing = go.GetComponent<BrisanixActiveMenuButtonBase>();
		if (existing != null)
		{
			UnityEngine.Object.Destroy(existing);
		}
		BrisanixActiveMenuButtonBase b = null;
		switch (type)
		{
		case (int)BrisanixActiveMenuType.Info:
			b = go.AddComponent<BrisanixActiveMenuInfo>();
			break;
		case (int)BrisanixActiveMenuType.Upgrade:
			b = go.AddComponent<BrisanixActiveMenuUpgrade>();
			break;
		case (int)BrisanixActiveMenuType.Cancel:
			b = go.AddComponent<BrisanixActiveMenuCancel>();
			break;
		case (int)BrisanixActiveMenuType.Remove:
			b = go.AddComponent<BrisanixActiveMenuRemove>();
			break;
		case (int)BrisanixActiveMenuType.RemoveCancel:
			b = go.AddComponent<BrisanixActiveMenuRemoveCancel>();
			break;
		case (int)BrisanixActiveMenuType.QuickBuild:
			b = go.AddComponent<BrisanixActiveMenuQuickBuild>();
			break;
		case (int)BrisanixActiveMenuType.Sell:
			b = go.AddComponent<BrisanixActiveMenuSell>();
			break;
		case (int)BrisanixActiveMenuType.Boost:
			b = go.AddComponent<BrisanixActiveMenuBoost>();
			break;
		case (int)BrisanixActiveMenuType.Summon:
			b = go.AddComponent<BrisanixActiveMenuSummon>();
			break;
		case (int)BrisanixActiveMenuType.IntoInventory:
			b = go.AddComponent<BrisanixActiveMenuIntoInventory>();
			break;
		case (int)BrisanixActiveMenuType.MagicCreate:
			b = go.AddComponent<BrisanixActiveMenuMagicCreate>();
			break;
		case (int)BrisanixActiveMenuType.Enhance:
			b = go.AddComponent<BrisanixActiveMenuEnhance>();
			break;
		case (int)BrisanixActiveMenuType.Rearm:
			b = go.AddComponent<BrisanixActiveMenuRearm>();
			break;
		case (int)BrisanixActiveMenuType.AllRearm:
			b = go.AddComponent<BrisanixActiveMenuAllRearm>();
			break;
		case (int)BrisanixActiveMenuType.UnitEditMode:
			b = go.AddComponent<BrisanixActiveMenuUnitEditMode>();
			break;
		case (int)BrisanixActiveMenuType.EditFloor:
			b = go.AddComponent<BrisanixActiveMenuEditFloor>();
			break;
		case (int)BrisanixActiveMenuType.GuildMenu:
			b = go.AddComponent<BrisanixActiveMenuGuildMenu>();
			break;
		case (int)BrisanixActiveMenuType.GuildSummon:
			b = go.AddComponent<BrisanixActiveMenuGuildSummon>();
			break;
		case (int)BrisanixActiveMenuType.Forging:
			b = go.AddComponent<BrisanixActiveMenuForging>();
			break;
		case (int)BrisanixActiveMenuType.ForgingEnhance:
			b = go.AddComponent<BrisanixActiveMenuForgingEnhance>();
			break;
		case (int)BrisanixActiveMenuType.Orientaion:
			b = go.AddComponent<BrisanixActiveMenuOrientaion>();
			break;
		case (int)BrisanixActiveMenuType.AllResummon:
			b = go.AddComponent<BrisanixActiveMenuResummon>();
			break;
		case (int)BrisanixActiveMenuType.PixieShop:
			b = go.AddComponent<BrisanixActiveMenuPixieShop>();
			break;
		default:
			return null;
		}
		b.Initialize ((BrisanixActiveMenuType)type, index);
		return b;
	}
	
	/// <summary>
	/// Pairs a position tween with an alpha tween for one button; both must be assigned before any
	/// method is called.
	/// </summary>
	public class ButtonTween
	{
		public TweenPosition position;

		public TweenAlpha alpha;

		public Vector3 from;

		public Vector3 to;

		/// <summary>
		/// Moves both ends of the position tween to column x, keeping their y and z, and stores
		/// those ends for StartFromPosition.
		/// </summary>
		public void Init(int x, float delay)
		{
			this.position.delay = delay;
			this.position.from.x = (float)x;
			this.position.to.x = (float)x;
			this.from = this.position.from;
			this.to = this.position.to;
		}
		
		/// <summary>
		/// Snaps the position to the stored start, forces the alpha to start at 0, and plays both
		/// tweens forward from their beginning.
		/// </summary>
		public void StartFromPosition()
		{
			this.position.value = this.from;
			this.position.tweenFactor = 0f;
			this.position.PlayForward();
			this.position.ResetToBeginning();
			this.alpha.from = 0f;
			this.alpha.tweenFactor = 0f;
			this.alpha.PlayForward();
			this.alpha.ResetToBeginning();
		}
		
		public void StartReverse()
		{
			this.position.PlayReverse();
			this.position.ResetToBeginning();
			this.alpha.PlayReverse();
			this.alpha.ResetToBeginning();
		}
	}
	
	public enum State
	{
		Hidden,
		Start,
		OpenAnimation,
		Show,
		Close,
		CloseAnimation,
		Wait,
		End
	}
}
