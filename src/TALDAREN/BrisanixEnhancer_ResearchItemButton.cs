using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameServer;
using Logic;
using GameServer.Protocol;
using TALDAREN.Logic;

namespace TALDAREN
{
    /// <summary>
    /// A research entry in the upgrade facility list. Call Refresh after any change to resources,
    /// enhancer work or the item.
    /// </summary>
    public class BrisanixEnhancer_ResearchItemButton : MonoBehaviour
    {
        private const int LvStartSpriteNumMax = 10;

        public EnhancerItem item;

        private bool isInitialized = false;

        private GameObject disableFilter;
        private UILabel disableMessageLabel;
        private UILabel maxLvLabel;
        private GameObject compCostValue;
        private GameObject resourceIcon;
        private UIButton compButton;
        private UISprite compIcon;
        private UISprite compMagicIconSprite;
        private UISprite[] compLvStarSprites = new UISprite[LvStartSpriteNumMax];
        private UISprite compElementIconSprite;

        private bool isExistsBuilding = true;

        private ResearchState state = new ResearchState(); 


        //=====================================================================
        //	Unity lifecycle
        //=====================================================================
        private void Awake()
        {
            compButton             = GetComponent<UIButton>();
            disableFilter          = Utility.FindChild(gameObject, "DisableBuildSprite");
            disableMessageLabel    = Utility.GetComponentDeep<UILabel>(gameObject, "DisableMessageLabel");
            maxLvLabel             = Utility.GetComponentDeep<UILabel>(gameObject, "MaxLvLabel");
            compCostValue          = Utility.FindChild(gameObject, "CostLabel");
            resourceIcon           = Utility.FindChild(gameObject, "ResourceIcon");
            compIcon               = Utility.GetComponentDeep<UISprite>(gameObject, "Icon");
            compMagicIconSprite    = Utility.GetComponentDeep<UISprite>(gameObject, "MagicIconSprite");

            // Star objects are named Lv1Sprite to Lv10Sprite, which gives one-based names for
            // zero-based slots.
            for (int i = 0; i < LvStartSpriteNumMax; i ++)
            {
                compLvStarSprites[i] = Utility.GetComponentDeep<UISprite>(gameObject, "Lv" + (i + 1) + "Sprite");
            }

            compElementIconSprite  = Utility.GetComponentDeep<UISprite>(gameObject, "ElementIconSprite");
        }


        //=====================================================================
        //	Public method
        //=====================================================================
        public void Refresh(bool isOpenCall)
        {
            // These defaults leave the button enabled-looking with no message and no stars unless
            // a branch below changes them.
            string message      = string.Empty;
            int    level        = 0;
            string costValue    = string.Empty;
            string resourceName = string.Empty;
            bool   isDisable    = false;
            bool   isViewMessage = false;
            
            // Building existence is only sampled when the button is created. Later refreshes with
            // false reuse the stored result, and Equipment cost never changes it from its initial
            // true.
            if(isOpenCall)
            {
                switch(item.researchType)
                {
                    case UserEnhancersResearch.ResearchType.Monster:   isExistsBuilding = SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.existsPortal();  break;
                    case UserEnhancersResearch.ResearchType.Spell:     isExistsBuilding = Singleton<BrisanixSpellManager>.instance.existsUnit();                     break;
                }
            }

            // The returned state is kept in a field because OnClick checks it, so the click gate
            // reflects the most recent refresh.
            state = BrisanixEnhancerManager.instance.CanResearch(item.id, (int)item.researchType);
            // A state not listed here leaves the button, labels and price as the last refresh set
            // them.
            switch(state.state)
            {
                case ResearchState.State.OK:
                {
                    compButton.enabled = true;
                    maxLvLabel.gameObject.SetActive(false);
                    compCostValue.SetActive(true);
                    resourceIcon.SetActive(true);
                    break;
                }
                case ResearchState.State.MaxLv:
                {
                    compButton.enabled = false;
                    maxLvLabel.gameObject.SetActive(true);
                    compCostValue.SetActive(false);
                    resourceIcon.SetActive(false);
                    isDisable          = true;
                    break;
                }
                case ResearchState.State.NotEnoughEnhancerLv:
                {
                    compButton.enabled = false;
                    maxLvLabel.gameObject.SetActive(false);
                    isDisable          = true;
                    isViewMessage      = true;
                    compCostValue.SetActive(false);
                    resourceIcon.SetActive(false);
                    // The localised text takes the required enhancer level as its argument.
                    message = LocalizeManager.Get("Defenses_Enhancer_001_010", state.needEnhancerLv);
                    disableMessageLabel.text = message;
                    break;
                }
                case ResearchState.State.MonsterCreatDisable:
                case ResearchState.State.SpellCreatDisable:
                {
                    compButton.enabled = false;
                    maxLvLabel.gameObject.SetActive(false);
                    isDisable = true;
                    compCostValue.SetActive(false);
                    resourceIcon.SetActive(false);
                    isViewMessage = true;
                    // The chosen localisation key differs by whether monster or spell creation is
                    // blocked; both are passed needEnhancerLv as the argument.
                    message = state.state == ResearchState.State.MonsterCreatDisable ? "Defenses_Enhancer_001_072" : "Defenses_Enhancer_001_075";
                    disableMessageLabel.text = LocalizeManager.Get( message, state.needEnhancerLv );
                    break;
                }
            }
        
            // This runs after the state switch and overrides it: while the enhancer is working,
            // even an OK item is greyed out with its price hidden. The message label keeps
            // whatever visibility the switch chose.
            if(BrisanixEnhancerManager.instance.isEnhancerWorking())
            {
                compButton.enabled = false;
                maxLvLabel.gameObject.SetActive(false);
                isDisable = true;
                compCostValue.SetActive(false);
                resourceIcon.SetActive(false);
            }

            // This uses compButton.isEnabled, while the other branches set compButton.enabled; the
            // two are separate properties, so this branch has a different effect on the button.
            if (isExistsBuilding == false)
            {
                compButton.isEnabled = false;
                maxLvLabel.gameObject.SetActive(false);
                compCostValue.SetActive(false);
                resourceIcon.SetActive(false);
                isDisable = true;
            }

            // This default only stays in place for a research type that none of the cases below
            // handle.
            Cost cost = new Cost();
            switch(item.researchType)
            {
                case UserEnhancersResearch.ResearchType.Monster:
                {
                    BrisanixLogicMonsterInfo monsterInfo = MonsterDataHelper.GetMonsterInfo(item.id);

                    level        = monsterInfo.level;
                    // The icon atlas and sprite are only assigned on the first refresh, so a
                    // change of item after creation would keep the old icon.
                    if(isInitialized == false)
                    {
                        compIcon.gameObject.SetActive(true);
                        compMagicIconSprite.gameObject.SetActive(false);
                        compIcon.atlas      = monsterInfo.atlas;
                        compIcon.spriteName = monsterInfo.spriteName;
                    }
                    costValue    = monsterInfo.research_cost.ToString();
                    resourceName = LogicResource.instance.GetResourceSpriteName(monsterInfo.research_cost_type);
                    cost         = new Cost(monsterInfo.research_cost_type, (long)monsterInfo.research_cost);
                    break;
                }
                case UserEnhancersResearch.ResearchType.Spell:
                {
                    BrisanixLogicSpellInfo spellInfo = LogicDataBase.instance.GetSpellInfo(item.id);
                    level        = spellInfo.level;

                    if(isInitialized == false)
                    {
                        compIcon.gameObject.SetActive(false);
                        compMagicIconSprite.gameObject.SetActive(true);
                        compMagicIconSprite.atlas      = spellInfo.atlas;
                        compMagicIconSprite.spriteName = spellInfo.sprite_name;
                    }
                    costValue    = spellInfo.research_cost.ToString();
                    resourceName = LogicResource.instance.GetResourceSpriteName(spellInfo.research_cost_type);
                    cost         = new Cost(spellInfo.research_cost_type, (long)spellInfo.research_cost);
                    break;
                }
                case UserEnhancersResearch.ResearchType.EquipmentCost:
                {
                    BrisanixLogicPlayerData playerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();

                    // 次の強化情報がないときはフェイルセーフとして現在の情報と同じ
                    EquipmentCostLvs info     = Worker.WorkerMasterData.instance.equipmentCostLvsMaster[playerData.equipmentCostLv];
                    EquipmentCostLvs nextInfo;
                    if (Worker.WorkerMasterData.instance.equipmentCostLvsMaster.ContainsKey(playerData.equipmentCostLv + 1))
                    {
                        nextInfo    = Worker.WorkerMasterData.instance.equipmentCostLvsMaster[playerData.equipmentCostLv + 1];
                    }
                    else
                    {
                        nextInfo = Worker.WorkerMasterData.instance.equipmentCostLvsMaster[playerData.equipmentCostLv];
                    }

                    level        = info.lv;

                    if(isInitialized == false)
                    {
                        compIcon.gameObject.SetActive(true);
                        compMagicIconSprite.gameObject.SetActive(false);
                        // This assigns the GameObject's name, because name here resolves to the
                        // inherited Object.name.
                        name = BrisanixEquipmentCostInfo.localizeName;
                        compIcon.atlas      = BrisanixEquipmentCostInfo.atlas;
                        compIcon.spriteName = BrisanixEquipmentCostInfo.spriteName;
                    }
                    // The price comes from the next level's entry while the level stars come from
                    // the current one; for example, at cost level 4 the stars show 4 and the price
                    // is that of level 5.
                    costValue    = nextInfo.research_cost.ToString();
                    resourceName = LogicResource.instance.GetResourceSpriteName(nextInfo.research_cost_type);
                    cost         = new Cost(nextInfo.research_cost_type, (long)nextInfo.research_cost);
                    break;
                }
            }

            disableFilter.SetActive(isDisable);
            disableMessageLabel.gameObject.SetActive(isViewMessage);

            // Stars are only ever switched on here, never off, so a refresh after a level drop
            // leaves extra stars lit. The level must not exceed LvStartSpriteNumMax (10), or the
            // array index throws; for example, level 3 lights Lv1Sprite to Lv3Sprite.
            for (int i = 0; i < level; i ++)
            {
                compLvStarSprites[i].gameObject.SetActive(true);
            }
            
            // The label is looked up again on every refresh instead of using the cached
            // compCostValue object. If it is missing, the price text and affordability colour are
            // skipped.
            UILabel compCostLabelvalue = Utility.GetComponentDeep<UILabel>(gameObject, "CostLabel");
            if(compCostLabelvalue != null)
            {
                // The colour follows whether the player holds enough of the cost resource, and is
                // applied even when the price is hidden.
                if(LogicResource.instance.HasResource(cost))
                    compCostLabelvalue.color = Color.white;
                else
                    compCostLabelvalue.color = Color.red;
                    
                compCostLabelvalue.text = costValue;
            }

            message = resourceName;
            NGUIBridge.ChangeSprite(gameObject, "ResourceIcon", message);

            // A negative element means the item has none, and the element icon is hidden.
            if(item.element >= 0)
            {
                compElementIconSprite.gameObject.SetActive(true);
                compElementIconSprite.spriteName = BrisanixAttributeDesc.getSpriteName(item.element);
            }
            else
            {
                compElementIconSprite.gameObject.SetActive(false);
            }

            // This is set last, so every first-refresh-only branch above runs exactly once, during
            // Create.
            if(isInitialized  == false)
            {
                isInitialized = true;
            }
        }


        /// <summary>
        /// Create
        /// </summary>
        public static GameObject Create(EnhancerItem item, GameObject parent)
        {
            // The prefab must carry this component, or the next line's result is null and setting
            // item throws.
            GameObject prefab   = Resources.Load("Prefabs/UI/Enhancer/BrisanixEnhancer_ResearchItemButton") as GameObject;
            GameObject instance = Object.Instantiate(prefab) as GameObject;
            BrisanixEnhancer_ResearchItemButton component = instance.GetComponent<BrisanixEnhancer_ResearchItemButton>();
            component.item = item;
            NGUIBridge.ChangeParent(parent, instance);

            // The call passes true so building existence is checked once, at creation.
            component.Refresh(true);

            return instance;
        }

        //=====================================================================
        //	Private method
        //=====================================================================
        private void OnClick()
        {
            // This repeats the working check because the enhancer may have started since the last
            // refresh.
            if(state.state == ResearchState.State.OK)
            {
                if(BrisanixEnhancerManager.instance.isEnhancerWorking() == false)
                {
                    StartCoroutine(ResearchStart());
                }
            }
        }

        /// <summary>
        /// All three research types open the same dialog in Enhance mode. The item itself tells
        /// them apart.
        /// </summary>
        IEnumerator ResearchStart()
        {
            switch(item.researchType)
            {
                case UserEnhancersResearch.ResearchType.Monster:
                {
                    BrisanixMonsterInfo_Container.instanse.Setup(item, BrisanixMonsterInfo_Container.Type.Enhance);
                    break;
                }
                case UserEnhancersResearch.ResearchType.Spell:
                {
                    BrisanixMonsterInfo_Container.instanse.Setup(item, BrisanixMonsterInfo_Container.Type.Enhance);
                    break;
                }
                case UserEnhancersResearch.ResearchType.EquipmentCost:
                {
                    BrisanixMonsterInfo_Container.instanse.Setup(item, BrisanixMonsterInfo_Container.Type.Enhance);
                    break;
                }
            }

            yield break;
        }
    }
}
