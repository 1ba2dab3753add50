/*
 * Drives one creature tile on the summon portal screen, in one of four modes chosen by Type.
 * Create builds a tile from a prefab (legendary or normal), sets its fields, parents it, and then
 * calls Initialize and Refresh in that order. Initialize looks up the child widgets by name and
 * wires the click handlers for the mode. Refresh finds the creature's data, draws the icon and
 * level stars only while isInitialized is false, and then updates the labels for the mode. Clicks
 * start creation through the page controller, cancel a refining entry through the manager, or mark
 * stocked creatures for removal.
 */
using UnityEngine;
using TALDAREN;
using TALDAREN.Logic;

public class BrisanixSummonPortal_MonsterButton : MonoBehaviour {
	/// <summary>
	/// The mode decides which handlers Initialize wires, which widgets Refresh shows and what
	/// OnClick and OnCancelButtonClicked do.
	/// </summary>
	public enum Type {
		Refining,
		Create,
		Stock,
		Tutorial,
	}

	#region public
	/// <summary>
	/// Set once a refining cancel request is sent and cleared only in the manager's callback, so
	/// repeated cancel taps do nothing in between.
	/// </summary>
	public bool semaphore;
	/// <summary>
	/// While false, the next Refresh redraws the icon, element and level sprites; the page
	/// controller clears it when it hides a refining slot, so the slot redraws when reused.
	/// </summary>
	public bool isInitialized;
	#endregion

	#region private
	/// <summary>
	/// Number of stocked creatures marked for removal; it is subtracted from the shown stock count
	/// and is reset by OnClearDeleteNum.
	/// </summary>
	private int deleteNum;
	public Type type;
	private int monsterID;
	public bool isFrontButton;
	public bool isLegendary;

	private UISprite compMonsterIconSprite;
	private UIButton compTopButton;
	private UIButton compInfoButton;
	private UILabel compManaPointLabel;
	private UISprite compManaIconSprite;
	private UISprite compElementIconSprite;
	private UISprite compLegendIconSprite;
	private UILabel compNumberLabel;
	private UISprite compDisableSprite;
	private UILabel compDisableMessageLabel;

	private UIButton compCancelButton;
	private UISprite[] compLvSprites = new UISprite[5];
	#endregion

	#region selector
	private BrisanixLogicMonsterInfo monsterInfo;
	#endregion

	/// <summary>
	/// Must run before Refresh, which uses these widgets without checks; the top button comes from
	/// this object and the rest are found among its children by name.
	/// </summary>
	public void Initialize() {
		string targetName = string.Empty;

		compTopButton = GetComponent<UIButton>();
		compInfoButton = Utility.GetComponentDeep<UIButton>(this.gameObject, "InfoButton");
		compDisableSprite = Utility.GetComponentDeep<UISprite>(this.gameObject, "DisableSprite");
		compMonsterIconSprite = Utility.GetComponentDeep<UISprite>(this.gameObject, "MonsterIconSprite");
		compElementIconSprite = Utility.GetComponentDeep<UISprite>(this.gameObject, "ElementIconSprite");
		compLegendIconSprite = Utility.GetComponentDeep<UISprite>(this.gameObject, "LegendIconSprite");
		// Looks up "Lv1Sprite" through "Lv5Sprite" into slots 0 to 4.
		for (int i = 0; i < 5; ++i) {
			targetName = "Lv" + (i + 1) + "Sprite";
			compLvSprites[i] = Utility.GetComponentDeep<UISprite>(this.gameObject, targetName);
		}
		compNumberLabel = Utility.GetComponentDeep<UILabel>(this.gameObject, "NumberLabel");
		compManaPointLabel = Utility.GetComponentDeep<UILabel>(this.gameObject, "ManaPointLabel");
		compManaIconSprite = Utility.GetComponentDeep<UISprite>(this.gameObject, "ManaIconSprite");
		compCancelButton = Utility.GetComponentDeep<UIButton>(this.gameObject, "CancelButton");
		compDisableMessageLabel = Utility.GetComponentDeep<UILabel>(this.gameObject, "DisableMessageLabel");
		// Kept hidden until a Create-mode Refresh finds the creature cannot be made.
		if(compDisableMessageLabel != null) {
			compDisableMessageLabel.gameObject.SetActive(false);
		}

		switch(type) {
		case Type.Create:
			// Only Create mode keeps the top UIButton enabled; the other modes switch it off.
			compTopButton.enabled = true;
			if(compInfoButton != null) EventDelegate.Set(compInfoButton.onClick, OnInfoButtonClicked);
			break;
		case Type.Refining:
			compTopButton.enabled = false;
			if(compCancelButton != null) EventDelegate.Set(compCancelButton.onClick, OnCancelButtonClicked);
			break;
		case Type.Stock:
			compTopButton.enabled = false;
			EventDelegate.Set(compCancelButton.onClick, OnCancelButtonClicked);
			break;
		default:
			compTopButton.enabled = false;
			break;
		}
	}

	public void Refresh() {
		Refresh(null);
	}

	/// <summary>
	/// A desc for a different monster_id than the current one clears isInitialized, so a refining
	/// slot that switches from creature 3 to 7 redraws its icons, while the same ID skips the
	/// redraw.
	/// </summary>
	public void Refresh(LogicUnit.MonsterDesc desc) {
		BrisanixLogicMonsterInfo monsterInfo = null;

		if (desc != null && monsterID != desc.monster_id) {
			isInitialized = false;
		}

		switch(type) {
		case Type.Refining:
			// Refining takes the creature from desc when one is given, else keeps the monsterID
			// given at creation.
			if(desc != null) monsterID = desc.monster_id;
			monsterInfo = MonsterDataHelper.GetMonsterInfo(monsterID);
			break;
		case Type.Create:
			compInfoButton.gameObject.SetActive(true);
			monsterInfo = MonsterDataHelper.GetMonsterInfo(monsterID);
			break;
		case Type.Stock:
			monsterInfo = MonsterDataHelper.GetMonsterInfo(monsterID);
			break;
		case Type.Tutorial:
			if(desc != null) {
				monsterInfo = MonsterDataHelper.GetMonsterInfo(desc.monster_id);
				monsterID = desc.monster_id;
			} else {
				monsterInfo = MonsterDataHelper.GetMonsterInfo(monsterID);
			}
			break;
		}

		if(!isInitialized) {
			// Shows the first level stars: level 3 shows i = 0, 1, 2 and hides 3 and 4; a level
			// above 5 shows all five and a level of 0 or below shows none.
			for (int i = 0; i < 5; ++i) {
				if (i <= monsterInfo.level - 1) {
					compLvSprites[i].gameObject.SetActive(true);
				} else {
					compLvSprites[i].gameObject.SetActive(false);
				}
			}
			compMonsterIconSprite.spriteName = monsterInfo.spriteName;
			compElementIconSprite.spriteName = BrisanixAttributeDesc.getSpriteName(monsterInfo.attr);
			if(compLegendIconSprite != null) compLegendIconSprite.gameObject.SetActive(monsterInfo.legend);
		}

		switch(type) {
		case Type.Create:
			compCancelButton.gameObject.SetActive(false);
			compNumberLabel.gameObject.SetActive(false);
			compManaPointLabel.text = monsterInfo.refine_cost.ToString();
			compManaIconSprite.spriteName = Singleton<LogicResource>.instance.GetResourceSpriteName(monsterInfo.refine_cost_type);

			// OK and NotEnoughCost both leave the tile clickable and only change the cost colour
			// (white or red); every other result disables it.
			BrisanixSummonPortalManager.CreateCheckResult result = SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.CheckCreateMonster(monsterID);
			switch(result) {
			case BrisanixSummonPortalManager.CreateCheckResult.OK:
				compManaPointLabel.color = Color.white;
				compTopButton.isEnabled = true;
				break;
			case BrisanixSummonPortalManager.CreateCheckResult.NotEnoughCost:
				compManaPointLabel.color = Color.red;
				compTopButton.isEnabled = true;
				break;
			case BrisanixSummonPortalManager.CreateCheckResult.NotEnoughSummonPortalLevel:
				compTopButton.isEnabled = false;
				// Asks which portal level would allow this creature; the message is filled in only
				// when that level is positive.
				int nextLv = SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.GetRefinablePortalLv(SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.currentUnit.unitType, monsterID);
				if(nextLv >0 && compDisableMessageLabel != null) {
 					compDisableMessageLabel.text = LocalizeManager.Get("Defenses_Summon_001_011", nextLv);
				}
				break;
			case BrisanixSummonPortalManager.CreateCheckResult.NotEnoughCapacity:
				compTopButton.isEnabled = false;
				if(compDisableMessageLabel != null) {
					compDisableMessageLabel.text = LocalizeManager.Get("Defenses_Summon_001_014");
				}
				break;
			default:
				compTopButton.isEnabled = false;
				if(compDisableMessageLabel != null) {
					compDisableMessageLabel.text = string.Empty;
				}
				break;
			}

			// The enabled flag from the switch decides what is shown: the cost label and icon when
			// clickable, the disable sprite and message when not.
			compManaPointLabel.gameObject.SetActive(compTopButton.isEnabled);
			compManaIconSprite.gameObject.SetActive(compTopButton.isEnabled);
			compDisableSprite.gameObject.SetActive(!compTopButton.isEnabled);
			if(compDisableMessageLabel != null) {
				compDisableMessageLabel.gameObject.SetActive(!compTopButton.isEnabled);
			}
			break;
		case Type.Refining:
			compCancelButton.gameObject.SetActive(true);
			compNumberLabel.gameObject.SetActive(true);
			// Shows how many of this creature the current unit is refining.
			compNumberLabel.text = LocalizeManager.Get("Defenses_Info_010_006", SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.currentUnit.GetRifiningNum(monsterInfo.monsterID).ToString());
			break;
		case Type.Stock:
			// The cancel button is shown only while the unit's builder is not working.
			compCancelButton.gameObject.SetActive(SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.currentUnit.isBuilderWorking == false);
			compDisableSprite.gameObject.SetActive(false);
			compNumberLabel.gameObject.SetActive(true);
			if(deleteNum > 0) {
				compNumberLabel.color = Color.red;
			} else {
				compNumberLabel.color = Color.white;
			}
			// The count shown is stocked minus marked: with 4 stocked and 1 marked, 3 appears in
			// red.
			compNumberLabel.text = LocalizeManager.Get("Defenses_Info_010_006", SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.currentUnit.GetStockedNum(monsterInfo.monsterID) - deleteNum);
			compManaPointLabel.gameObject.SetActive(false);
			compManaIconSprite.gameObject.SetActive(false);
			break;
		case Type.Tutorial:
			// Tutorial tiles show a count only when a desc is given, taking desc.num.
			if(desc != null) {
				compNumberLabel.gameObject.SetActive(true);
				compNumberLabel.text = LocalizeManager.Get("Defenses_Info_010_006", desc.num);
			}
			if(compInfoButton != null) {
				compInfoButton.gameObject.SetActive(false);
			} 
			if(compCancelButton != null) { 
				compCancelButton.gameObject.SetActive(false);
			}
			break;
		}

		// Set after the first full pass, so later refreshes skip the icon redraw.
		if(!isInitialized) {
			isInitialized = true;
		}
	}

	public static GameObject Create(int monsterID, GameObject parent, Type type, bool isLegendary) {
		return Create(monsterID, parent, type, isLegendary, 0);
	}
	/// <summary>
	/// The fields are set before Initialize because both it and Refresh switch on type, and Refresh
	/// reads monsterID.
	/// </summary>
	public static GameObject Create(int monsterID, GameObject parent, Type type, bool isLegendary, int deleteNum) {
		string resPath = isLegendary ? "SummonPortalLegendaryButton" : "SummonPortalMonsterButton";
		GameObject obj = UnityEngine.Resources.Load("Prefabs/UI/SummonPortal/" + resPath) as GameObject;
			
		GameObject buttonObj = GameObject.Instantiate(obj) as GameObject;
		BrisanixSummonPortal_MonsterButton monsterButton = buttonObj.AddComponent<BrisanixSummonPortal_MonsterButton>();
		monsterButton.monsterID = monsterID;
		monsterButton.isLegendary = isLegendary;
		monsterButton.type = type;
		monsterButton.deleteNum = deleteNum;

		TALDAREN.NGUIBridge.ChangeParent(parent, buttonObj);

		monsterButton.Initialize();
		monsterButton.Refresh();
		return buttonObj;
	}

	/// <summary>
	/// Only Create tiles act; the creation coroutine runs on this tile, so it stops if the tile is
	/// destroyed, as happens when the page closes.
	/// </summary>
	void OnClick() {
		switch(type) {
		case Type.Create:
			StartCoroutine(SingletonMonoBehaviour<BrisanixSummonPortal_PageController>.instance.OnCreateMonsterButtonClicked(monsterID));
			break;
		case Type.Refining:
			break;
		case Type.Stock:
			break;
		}	
	}

	/// <summary>
	/// Opens the info panel for this creature as a Monster research entry.
	/// </summary>
	private void OnInfoButtonClicked() {
		if(type == Type.Create) {
			EnhancerItem enhancerItemDesc = new EnhancerItem();
			enhancerItemDesc.id = monsterID;
			enhancerItemDesc.researchType = GameServer.Protocol.UserEnhancersResearch.ResearchType.Monster;
			BrisanixMonsterInfo_Container.instanse.Setup(enhancerItemDesc, BrisanixMonsterInfo_Container.Type.Info);
		}
	}

	public void OnCancelButtonClicked() {
		switch(type) {
		case Type.Create:
			break;
		case Type.Refining:
			if(semaphore) {
				return;
			}
			// The semaphore stays set until the manager invokes this callback.
			SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.CancelRefinMonster(monsterID, delegate() {
				semaphore = false;
				return;
			});
			semaphore = true;
			break;
		case Type.Stock:
			// deleteNum is capped at the stocked count: with 2 stocked, taps move it to 1, then 2,
			// then it stays at 2. The info page is still told on every tap before the tile
			// redraws.
			int num = SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.currentUnit.GetStockedNum(monsterID);
			if(deleteNum < num) {
				deleteNum++;
			}
			SingletonMonoBehaviour<BrisanixSummonPortal_InfoPageController>.instance.OnStockMonsterButtonClicked(monsterID);
			Refresh();
			break;
		}	
	}

	/// <summary>
	/// Unmarks every creature and redraws the count in white.
	/// </summary>
	public void OnClearDeleteNum() {
		deleteNum = 0;
		Refresh();
	}
}
