/*
 * Drives one spell button in the magic lab UI, in one of three roles chosen by Type. Create
 * instantiates the prefab, attaches this component, parents it and calls Refresh. Refresh binds
 * child widgets through Initialize on first use, then sets the enabled or disabled look from the
 * manager's create check, plus the level pips and cost. RefreshRifining and RefreshEquipment
 * return early unless Type matches, take the spell ID from a SpellDesc and end in Refresh. Clicks
 * go to the page controller singleton, and the info button opens BrisanixForge_MagicInfoDialog.
 */
using UnityEngine;
using System;
using TALDAREN;
using TALDAREN.Logic;

public class BrisanixMagicLab_MagicDrugButton : MonoBehaviour
{
	public enum Type
	{
		Refining,
		Create,
		Equipment
	}
	/// <summary>
	/// Set by Create; the requirement label, disable sprite, info button and cost widgets are only
	/// touched in Refresh when this is Create.
	/// </summary>
	public BrisanixMagicLab_MagicDrugButton.Type type;
	private bool isInitialized = false;
	/// <summary>
	/// Slot position set from outside; in RefreshRifining only index 0 shows the refining time
	/// label and slider.
	/// </summary>
	public int index;
	private int spellID;
	private UISprite compMagicIconSprite;
	private UILabel compManaPointLabel;
	private UISprite compManaIconSprite;
	private UIButton compInfoButton;
	private UIButton compCancelButton;
	private UIButton compTopButton;
	private UILabel compRefiningTimeLabel;
	private UISlider compRefiningTimeSlider;
	private UILabel compRequirementLabel;
	private UISprite compDisableSprite;
	private UISprite[] compLvSprites=new UISprite[5];
	private BrisanixLogicSpellInfo spellInfo;
	private void Awake()
	{
	}
	/// <summary>
	/// Refresh returns at once for a spellID of 0, so such a button stays unbound until a later
	/// RefreshRifining or RefreshEquipment call.
	/// </summary>
	public static BrisanixMagicLab_MagicDrugButton Create(int spellID, GameObject parent, BrisanixMagicLab_MagicDrugButton.Type type)
	{
		GameObject prefab = (Resources.Load("Prefabs/UI/MagicLab/MagicDrugButton") as GameObject);
		GameObject buttonObject = UnityEngine.Object.Instantiate<GameObject>(prefab);
		BrisanixMagicLab_MagicDrugButton brisanixMagicLab_MagicDrugButton = buttonObject.AddComponent<BrisanixMagicLab_MagicDrugButton>();
		brisanixMagicLab_MagicDrugButton.spellID = spellID;
		brisanixMagicLab_MagicDrugButton.type = type;
		NGUIBridge.ChangeParent(parent, buttonObject);
		brisanixMagicLab_MagicDrugButton.Refresh();
		return brisanixMagicLab_MagicDrugButton;
	}
	public void Initialize()
	{
		string name = string.Empty;
		this.compTopButton = base.GetComponent<UIButton>();
		this.compMagicIconSprite = Utility.GetComponentDeep<UISprite>(base.gameObject, "MagicIconSprite");
		// Binds Lv1Sprite through Lv5Sprite into slots 0 to 4; the level loop in Refresh uses all
		// five.
		for (int i=0; i<5; i++)
		{
			name="Lv"+(i+1)+"Sprite";
			compLvSprites[i]=Utility.GetComponentDeep<UISprite>(base.gameObject, name);
		}
		this.compManaPointLabel = Utility.GetComponentDeep<UILabel>(base.gameObject, "ManaPointLabel");
		this.compManaIconSprite = Utility.GetComponentDeep<UISprite>(base.gameObject, "ManaIconSprite");
		this.compInfoButton = Utility.GetComponentDeep<UIButton>(base.gameObject, "InfoButton");
		this.compCancelButton = Utility.GetComponentDeep<UIButton>(base.gameObject, "CancelButton");
		this.compRefiningTimeLabel = Utility.GetComponentDeep<UILabel>(base.gameObject, "RefiningTime");
		// The label and the slider are both searched under the name "RefiningTime".
		this.compRefiningTimeSlider = Utility.GetComponentDeep<UISlider>(base.gameObject, "RefiningTime");
		this.compRequirementLabel = Utility.GetComponentDeep<UILabel>(base.gameObject, "RequirementLabel");
		this.compDisableSprite = Utility.GetComponentDeep<UISprite>(base.gameObject, "DisableSprite");
		// EventDelegate.Set replaces the existing handlers rather than adding, so a second
		// Initialize does not stack callbacks.
		EventDelegate.Set(this.compInfoButton.onClick, new EventDelegate.Callback(OnInfoButtonClicked));
		EventDelegate.Set(this.compCancelButton.onClick, new EventDelegate.Callback(OnCancelButtonClicked));
		this.isInitialized = true;
	}
	public void Refresh()
	{
		// An ID of 0 means no spell; returning here skips Initialize and leaves every widget as it
		// was.
		if (this.spellID == 0)
		{
			return;
		}
		if (!isInitialized)
		{
			this.Initialize();
		}
		BrisanixLogicSpellInfo spellInfo = LogicDataBase.instance.GetSpellInfo(this.spellID);
		BrisanixMagicLabManager.CreateCheckResult createCheckResult = BrisanixMagicLabManager.instance.CheckCreateSpell(this.spellID);
		// Only NotEnoughMagicLabLevel disables the top button. AlreadyCreated and
		// NotEnoughCapacity show the disable sprite for Create and leave the button's enabled
		// state as it was. Any other result re-enables the button and, for Create, hides the
		// requirement label and disable sprite.
		switch (createCheckResult)
		{
		case BrisanixMagicLabManager.CreateCheckResult.NotEnoughMagicLabLevel:
			this.compTopButton.enabled = false;
			if (this.type == BrisanixMagicLab_MagicDrugButton.Type.Create)
			{
				this.compRequirementLabel.gameObject.SetActive(true);
				this.compRequirementLabel.text = LocalizeManager.Get("Defenses_MagicLab_001_008", spellInfo.building_lv);
				this.compDisableSprite.gameObject.SetActive(true);
			}
			break;
		case BrisanixMagicLabManager.CreateCheckResult.AlreadyCreated:
			if (this.type == BrisanixMagicLab_MagicDrugButton.Type.Create)
			{
				this.compDisableSprite.gameObject.SetActive(true);
			}
			break;
		case BrisanixMagicLabManager.CreateCheckResult.NotEnoughCapacity:
			if (this.type == BrisanixMagicLab_MagicDrugButton.Type.Create)
			{
				this.compDisableSprite.gameObject.SetActive(true);
			}
			break;
		default:
			if (this.type == BrisanixMagicLab_MagicDrugButton.Type.Create)
			{
				this.compDisableSprite.gameObject.SetActive(false);
				this.compRequirementLabel.gameObject.SetActive(false);
				this.compRequirementLabel.text = string.Empty;
			}
			this.compTopButton.enabled = true;
			break;
		}
		this.compMagicIconSprite.gameObject.SetActive(true);
		this.compMagicIconSprite.spriteName = spellInfo.sprite_name;
		for (int i=0; i<5; i++)
		{
			// Shows pips 0 through level-1: level 3 shows pips 0, 1 and 2 and hides 3 and 4. Level
			// 0 or below hides all five, and any level above 5 shows all five.
			if (i<=spellInfo.level-1)
			{
				compLvSprites[i].gameObject.SetActive(true);
			}
			else
			{
				compLvSprites[i].gameObject.SetActive(false);
			}
		}
		if (this.type == BrisanixMagicLab_MagicDrugButton.Type.Create)
		{
			this.compInfoButton.gameObject.SetActive(true);
			// UIに反映
			if (BrisanixMagicLabManager.instance.HasCreateSpellCost(this.spellID))
			{
				compManaPointLabel.color=Color.white;
			}
			else
			{
				compManaPointLabel.color=Color.red;
			}

			this.compManaPointLabel.gameObject.SetActive(true);
			this.compManaPointLabel.text = spellInfo.refine_cost.ToString();
			this.compManaIconSprite.gameObject.SetActive(true);
			this.compManaIconSprite.spriteName = Singleton<LogicResource>.instance.GetResourceSpriteName(spellInfo.refine_cost_type);
		}
	}
	public void RefreshRifining(LogicUnit.SpellDesc desc)
	{
		if (!isInitialized)
		{
			this.Initialize();
		}
		if (this.type != BrisanixMagicLab_MagicDrugButton.Type.Refining)
		{
			return;
		}
		// compTopButton sits on this object, so a null desc hides the whole button and skips
		// Refresh.
		if (desc == null)
		{
			this.compTopButton.gameObject.SetActive(false);
			return;
		}
		this.spellID = desc.spell_id;
		this.compTopButton.gameObject.SetActive(true);
		this.compCancelButton.gameObject.SetActive(true);
		if (index == 0)
		{
			this.compRefiningTimeLabel.gameObject.SetActive(true);
			this.compRefiningTimeSlider.gameObject.SetActive(true);
			// Left time and normalized progress come from the manager's current unit, not from
			// desc.
			this.compRefiningTimeLabel.text = Clock.instance.ConvertShieldFormatText(BrisanixMagicLabManager.instance.currentUnit.GetRefiningSpellLeftTime());
			this.compRefiningTimeSlider.gameObject.SetActive(true);
			this.compRefiningTimeSlider.value = BrisanixMagicLabManager.instance.currentUnit.GetNormalizedRefiningTime();
		}
		else
		{
			this.compRefiningTimeLabel.gameObject.SetActive(false);
		}
		// Refresh runs after spellID is replaced, so the icon and pips follow the new spell.
		this.Refresh();
	}
	public void RefreshEquipment(LogicUnit.SpellDesc desc)
	{
		if (!isInitialized)
		{
			this.Initialize();
		}
		if (this.type != BrisanixMagicLab_MagicDrugButton.Type.Equipment)
		{
			return;
		}
		// A null desc only hides the magic icon; spellID, pips and other widgets keep their last
		// state.
		if (desc == null)
		{
			this.compMagicIconSprite.gameObject.SetActive(false);
			return;
		}
		this.spellID = desc.spell_id;
		this.Refresh();
	}
	//ボタンがクリックされた際の処理
	public void OnClick()
	{
		// Only Create buttons forward clicks; Refining and Equipment buttons ignore them.
		if (this.type != BrisanixMagicLab_MagicDrugButton.Type.Create)
		{
			return;
		}
		BrisanixMagicLab_PageController.instance.OnCreateSpellButtonClicked(this.spellID);
	}
	public void OnCancelButtonClicked()
	{
		BrisanixMagicLab_PageController.instance.OnCancelButtonClicked(this.spellID);
	}
	public void OnInfoButtonClicked()
	{
		BrisanixForge_MagicInfoDialog dialog = new BrisanixForge_MagicInfoDialog(this.spellID);
		// The dialog coroutine runs on this component, and the callback ignores which dialog
		// button was pressed.
		base.StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false, delegate(string btn)
		{
		}));
	}
}
