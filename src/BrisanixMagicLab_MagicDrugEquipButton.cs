/*
 * Shows one equipment slot of the magic lab. Create instantiates the prefab, attaches this
 * component and stores the slot index and spell ID without drawing anything. Refresh binds widgets
 * on first use, then shows one of three looks: locked when the current unit's level is below the
 * slot's unlock level, empty when desc is null or its ID is 0, and otherwise the spell icon with
 * one pip per level.
 */
using UnityEngine;
using System;
using TALDAREN;
using TALDAREN.Logic;
public class BrisanixMagicLab_MagicDrugEquipButton : MonoBehaviour
{
	private bool isInitialized = false;
	public int index;
	private int spellID;
	private UISprite compMagicIconSprite;
	private UISprite compDisableSprite;
	private UILabel compDisableMessageLabel;
	private UISprite[] compLvSprites=new UISprite[5];
	private BrisanixLogicSpellInfo spellInfo;
	private void Awake()
	{
	}
	public static BrisanixMagicLab_MagicDrugEquipButton Create(int index, int spellID, GameObject parent)
	{
		GameObject prefab = (Resources.Load("Prefabs/UI/MagicLab/MagicDrugEquipButton") as GameObject);
		GameObject buttonObject = UnityEngine.Object.Instantiate<GameObject>(prefab);
		BrisanixMagicLab_MagicDrugEquipButton equipButton = buttonObject.AddComponent<BrisanixMagicLab_MagicDrugEquipButton>();
		equipButton.index=index;
		equipButton.spellID = spellID;
		NGUIBridge.ChangeParent(parent, buttonObject);
		// No Refresh here; the slot keeps the prefab's look until Refresh is called with a desc.
		return equipButton;
	}
	public void Initialize()
	{
		string name = string.Empty;

		this.compMagicIconSprite = Utility.GetComponentDeep<UISprite>(base.gameObject, "MagicIconSprite");
		for (int i=0; i<5; i++)
		{
			name="Lv"+(i+1)+"Sprite";
			compLvSprites[i]=Utility.GetComponentDeep<UISprite>(base.gameObject, name);
		}
		this.compDisableSprite = Utility.GetComponentDeep<UISprite>(base.gameObject, "DisableSprite");
		this.compDisableMessageLabel = Utility.GetComponentDeep<UILabel>(base.gameObject, "DisableMessageLabel");

		this.isInitialized = true;
	}
	public void Refresh(LogicUnit.SpellDesc desc)
	{
		if (!isInitialized)
		{
			this.Initialize();
		}
		//解放条件を満たしているかどうか
		int unlckLv = BrisanixMagicLabManager.instance.GetCapacityUnlockLv(index);
		// Example: unlock level 5 with unit level 4 shows the lock message with 5 and hides icon
		// and pips. This check runs before desc is read, so a locked slot ignores desc.
		if (BrisanixMagicLabManager.instance.currentUnit.level < unlckLv)
		{
			//解放条件を満たしていない
			compDisableSprite.gameObject.SetActive(true);
			compDisableMessageLabel.gameObject.SetActive(true);
			compDisableMessageLabel.text = LocalizeManager.Get("Defenses_MagicLab_001_034", unlckLv);

			compMagicIconSprite.gameObject.SetActive(false);
			for (int i=0; i<5; i++)
			{
				compLvSprites[i].gameObject.SetActive(false);
			}
			return;
		}
		//解放条件を満たしている
		compDisableSprite.gameObject.SetActive(false);
		compDisableMessageLabel.gameObject.SetActive(false);
		// A null desc is treated the same as spell ID 0.
		this.spellID = (desc == null ? 0 : desc.spell_id);
		if (this.spellID == 0)
		{
			// 非表示
			this.compMagicIconSprite.gameObject.SetActive(false);
			for (int i=0; i<5; i++)
			{
				compLvSprites[i].gameObject.SetActive(false);
			}
			return;
		}
		//装備スペルあり
		BrisanixLogicSpellInfo spellInfo = LogicDataBase.instance.GetSpellInfo(this.spellID);
		this.compMagicIconSprite.gameObject.SetActive(true);
		this.compMagicIconSprite.spriteName = spellInfo.sprite_name;
		for (int i=0; i<5; i++)
		{
			// Same rule as the drug button: pips 0 through level-1 are visible, so level 2 shows
			// two pips.
			if (i<=spellInfo.level-1)
			{
				compLvSprites[i].gameObject.SetActive(true);
			}
			else
			{
				compLvSprites[i].gameObject.SetActive(false);
			}
		}
	}
}
