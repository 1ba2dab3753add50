/*
 * Runs the deck-editing page. It shows the character model, stats and bonus parameters for one of
 * four decks, and lists owned equipment by category in a sortable grid. From that grid the user
 * can equip, favorite or break down items. The controller holds the current deck (a live reference
 * into player data), a clone taken when the deck is switched, and dirty flags. The nested
 * PlayerView, PageView and EquipmentView only render, and the controller refreshes them after each
 * change. Edits reach the server only through WaitApplyDeck, which checks cost, sends the deck and
 * pending favorites, then runs a callback; sort choices persist per category in PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TALDAREN;
using TALDAREN.Logic;
using GameServer.Protocol;
using Brisanix;

using Logic = TALDAREN.Logic;
using UnitManager = TALDAREN.UnitManager;
using CommonResponse = TALDAREN.Network.CommonResponse;

using EquipmentSortInfoDic = System.Collections.Generic.Dictionary<BrisanixEquipmentCategoryType, MyPageDeckController.EquipmentSortInfo>;
using EquipmentSortTypeListDic = System.Collections.Generic.Dictionary<BrisanixEquipmentCategoryType, MyPageDeckController.EquipmentSortType[]>;
using EquipmentCategoryToSortIdDic = System.Collections.Generic.Dictionary<BrisanixEquipmentCategoryType, int>;
using EquipmentSortTypeToTextDic = System.Collections.Generic.Dictionary<MyPageDeckController.EquipmentSortType, string>;
using CharacterManipulateButton = CharacterViewHelper.ManipulateAreaButton;
using EquipmentCategoryToNameDic = System.Collections.Generic.Dictionary<string, BrisanixEquipmentCategoryType>;
using UpdateValueLabelAction = System.Action<System.Nullable<EquipmentLvParam>, MyPageDeckController.EquipmentSortType>;

public partial class MyPageDeckController : PageControllerBase<MyPageDeckController>
{
    /// <summary>
    /// Values 0 to 2 are the three attack sets and 3 is the defence deck; the numeric value doubles
    /// as the index into the player's deck array, and GetSlotID turns it into the server slot ID.
    /// </summary>
    public enum DeckLabel
    {
        /// <summary>
        /// Check accepts only values from Attack1 up to but not including Num, so the order of
        /// these members defines the valid range.
        /// </summary>
        Attack1 = 0,
        Attack2 = 1,
        Attack3 = 2,
        Defence = 3,

        /// <summary>
        /// ラベルの数
        /// </summary>
        Num
    }

    /// <summary>
    /// Each sortable category has two keys: one stores the EquipmentSortType as an int, the other
    /// stores 1 for descending and 0 for ascending. GetSortInfoFromPlayerPrefs reads them with -1
    /// as the default, which means nothing is stored yet. SPOOF has no keys.
    /// </summary>
    static readonly string PLAYER_PREFS_KEY_MYPAGE_DECK_SORT_WEAPON_TYPE = "MyPage.Deck.Sort.Weapon.Type";
    static readonly string PLAYER_PREFS_KEY_MYPAGE_DECK_SORT_WEAPON_ISDESC = "MyPage.Deck.Sort.Weapon.IsDesc";
    static readonly string PLAYER_PREFS_KEY_MYPAGE_DECK_SORT_HELMET_TYPE = "MyPage.Deck.Sort.Helmet.Type";
    static readonly string PLAYER_PREFS_KEY_MYPAGE_DECK_SORT_HELMET_ISDESC = "MyPage.Deck.Sort.Helmet.IsDesc";
    static readonly string PLAYER_PREFS_KEY_MYPAGE_DECK_SORT_BODYARMOR_TYPE = "MyPage.Deck.Sort.BodyArmor.Type";
    static readonly string PLAYER_PREFS_KEY_MYPAGE_DECK_SORT_BODYARMOR_ISDESC = "MyPage.Deck.Sort.BodyArmor.IsDesc";
    static readonly string PLAYER_PREFS_KEY_MYPAGE_DECK_SORT_GLOVE_TYPE = "MyPage.Deck.Sort.Glove.Type";
    static readonly string PLAYER_PREFS_KEY_MYPAGE_DECK_SORT_GLOVE_ISDESC = "MyPage.Deck.Sort.Glove.IsDesc";
    static readonly string PLAYER_PREFS_KEY_MYPAGE_DECK_SORT_BOOTS_TYPE = "MyPage.Deck.Sort.Boots.Type";
    static readonly string PLAYER_PREFS_KEY_MYPAGE_DECK_SORT_BOOTS_ISDESC = "MyPage.Deck.Sort.Boots.IsDesc";
    static readonly string PLAYER_PREFS_KEY_MYPAGE_DECK_SORT_ACCESSORY_TYPE = "MyPage.Deck.Sort.Accessory.Type";
    static readonly string PLAYER_PREFS_KEY_MYPAGE_DECK_SORT_ACCESSORY_ISDESC = "MyPage.Deck.Sort.Accessory.IsDesc";


    /// <summary>
    /// Wraps the scene's PlayerGen and the deck camera. It keeps the model's Y rotation across
    /// rebuilds, so re-making the character after an equipment change does not reset how far the
    /// user has turned it.
    /// </summary>
    public class PlayerView
    {
        public PlayerGen playerGen { get; private set; }
        private Camera playerCamera = null;
        private float playerRotateY = 0.0f;
        /// <summary>
        /// Both lookups run only while the cached reference is still null, so repeated calls after
        /// a successful first call cost nothing.
        /// </summary>
        public void Init()
        {
            if (playerGen == null)
            {
                // Takes the first PlayerGen found in the scene; if none exists, Make and Remove
                // return immediately.
                playerGen = GameObject.FindObjectOfType(typeof(PlayerGen)) as PlayerGen;
            }
            if (playerCamera == null)
            {
                // The camera is searched under the "World" object by name; a missing camera is
                // tolerated by the null checks in Make and Remove.
                playerCamera = GameObject.Find("World").FindComponentAll<Camera>("MyPageDeckCamera");
            }
        }
        /// <summary>
        /// Clears the stored angle, but Make overwrites it with the live angle whenever a character
        /// status exists, so the reset only takes effect when no character is present.
        /// </summary>
        public void ResetRotate()
        {
            playerRotateY = 0.0f;
        }
        /// <summary>
        /// Order matters: the current angle is read before MakeCharacterViewMySelf rebuilds the
        /// model, and it is reapplied after the stay motion is set. Example: the user turned the
        /// model to 45 degrees and then equipped a helmet; the rebuilt model comes back at 45.
        /// </summary>
        public void Make(BrisanixLogicPlayerData playerData, LogicPlayerData.TmpBrisanixDecks deck)
        {
            if (playerGen == null)
            {
                return;
            }
            if (playerCamera != null)
            {
                playerCamera.gameObject.SetActive(true);
            }
            if (playerGen.GetCharacterStatus() != null)
            {
                // Only read when a character status exists; before the first build, the previously
                // stored value (or 0 after ResetRotate) is used.
                playerRotateY = playerGen.GetRotateY();
            }
            CharacterViewHelper.MakeCharacterViewMySelf(playerGen, deck);
            playerGen.ChangeStayMotionToStayDeckMotion();
            playerGen.RotateY(playerRotateY);
        }
        /// <summary>
        /// Hides the camera and stores the rotation before removing the model, so the next Make
        /// restores the same facing.
        /// </summary>
        public void Remove()
        {
            if (playerGen == null)
            {
                return;
            }
            if (playerCamera != null)
            {
                playerCamera.gameObject.SetActive(false);
            }
            if(playerGen.GetCharacterStatus() != null)
            {
                playerRotateY = playerGen.GetRotateY();
            }
            playerGen.Remove();
        }
    }

    /// <summary>
    /// Renders the page's static parts: header and deck-set indicators, the right-hand stats panel,
    /// total cost, skill points, skill icons and the bag counter. All lookups are relative to the
    /// page container cached on the first Init.
    /// </summary>
    public class PageView : PageViewBase
    {
        /// <summary>
        /// Guards the container lookups so that later Init calls only redo the badge setup.
        /// </summary>
        private bool isInitialized = false;
        private GameObject pageContainer = null;
        private GameObject playerInfoContainer = null;
        private GameObject totalCostValueContainer = null;
        private GameObject skillContainer = null;

        /// <summary>
        /// One display row made of a name label, a value label and an underline sprite. Every part
        /// is optional, and Enable/Disable skip the ones that were not found, so a layout missing a
        /// part does not throw.
        /// </summary>
        public class ParamComponents
        {
            public UILabel compLabel;
            public UILabel compValueLabel;
            public UISprite compUnderLine;

            public void Enable(string label, string value)
            {
                if (compLabel != null)
                {
                    compLabel.gameObject.SetActive(true);
                    compLabel.text = label;
                }
                if (compValueLabel != null)
                {
                    compValueLabel.gameObject.SetActive(true);
                    compValueLabel.text = value;
                }
                if (compUnderLine != null)
                {
                    compUnderLine.gameObject.SetActive(true);
                }
            }
            public void Disable()
            {
                if (compLabel != null)
                {
                    compLabel.gameObject.SetActive(false);
                }
                if (compValueLabel != null)
                {
                    compValueLabel.gameObject.SetActive(false);
                }
                if (compUnderLine != null)
                {
                    compUnderLine.gameObject.SetActive(false);
                }
            }
        }
        /// <summary>
        /// Built lazily on the first ShowBonusParameters call and reused, so the 21 row lookups are
        /// done once per view.
        /// </summary>
        private List<ParamComponents> playerInfoAllBonusParams = null;
        private Dictionary<string, GameObject> spoofEquipBadgesDic = new Dictionary<string, GameObject>();

        /// <summary>
        /// Maps an accessory's fixed base parameter to the bonus-parameter type used for numeric
        /// display. Entries mapped to None are still recognised but are shown as text rows.
        /// Parameters absent from this table are skipped entirely by ShowBonusParameters.
        /// </summary>
        private readonly Dictionary<AccessoryParameter, CommonDefine.BonusParam> acsParamToBonusParam = new Dictionary<AccessoryParameter, CommonDefine.BonusParam> {
            { AccessoryParameter.Atk,               CommonDefine.BonusParam.AttackUp            },
            { AccessoryParameter.Atk_Attr_Value,    CommonDefine.BonusParam.AttackAttributeUp   },
            { AccessoryParameter.Def,               CommonDefine.BonusParam.DefenseUp           },
            { AccessoryParameter.Def_Attr_Value,    CommonDefine.BonusParam.DefenseAttributeUp  },
            { AccessoryParameter.Critical_Rate,     CommonDefine.BonusParam.CriticalUp          },
            { AccessoryParameter.Evasion_Rate,      CommonDefine.BonusParam.EvasionUp           },
            { AccessoryParameter.Hp,                CommonDefine.BonusParam.MaxHpUp             },
            { AccessoryParameter.Mp,                CommonDefine.BonusParam.MaxMpUp             },
            { AccessoryParameter.Affect_Confusion,  CommonDefine.BonusParam.ConditionConfusionAttack    },
            { AccessoryParameter.Affect_Paralyze,   CommonDefine.BonusParam.ConditionParalyzeAttack     },
            { AccessoryParameter.Affect_Blind,      CommonDefine.BonusParam.ConditionBlindAttack        },
            { AccessoryParameter.Affect_Poison,     CommonDefine.BonusParam.ConditionPoisonAttack       },
            { AccessoryParameter.Affect_AtkDown,    CommonDefine.BonusParam.ConditionAttackDownAttack   },
            { AccessoryParameter.Affect_DefDown,    CommonDefine.BonusParam.ConditionDefenseDownAttack  },
            { AccessoryParameter.Affect_SpdDown,    CommonDefine.BonusParam.ConditionSpeedDownAttack    },
            { AccessoryParameter.Affect_SkillBind,  CommonDefine.BonusParam.None                        },
            { AccessoryParameter.Resistance_Confusion,  CommonDefine.BonusParam.ConditionConfusionDefense   },
            { AccessoryParameter.Resistance_Paralyze,   CommonDefine.BonusParam.ConditionParalyzeDefense    },
            { AccessoryParameter.Resistance_Blind,      CommonDefine.BonusParam.ConditionBlindDefense       },
            { AccessoryParameter.Resistance_Poison,     CommonDefine.BonusParam.ConditionPoisonDefense      },
            { AccessoryParameter.Resistance_AtkDown,    CommonDefine.BonusParam.ConditionAttackDownDefense  },
            { AccessoryParameter.Resistance_DefDown,    CommonDefine.BonusParam.ConditionDefenseDownDefense },
            { AccessoryParameter.Resistance_SpdDown,    CommonDefine.BonusParam.ConditionSpeedDownDefense   },
            { AccessoryParameter.Resistance_SkillBind,  CommonDefine.BonusParam.None                        },
        };

        /// <summary>
        /// The containers are resolved once; SetupSpoofEquipBadge runs on every Init, so its
        /// dictionary is emptied each time the page opens.
        /// </summary>
        public override void Init(IPageController pageController)
        {
            if (isInitialized == false)
            {
                isInitialized = true;

                pageContainer = pageController.pageContainer;
                playerInfoContainer = pageContainer.FindChild("RightContainer");
                skillContainer = pageContainer.FindChild("SkillButton");

                // Only the cost sprite inside the left container is kept; other left-side elements
                // are addressed through the page container.
                GameObject leftContainer = pageContainer.FindChild("LeftContainer");
                totalCostValueContainer = leftContainer.FindChild("CostSprite");
            }

            SetupSpoofEquipBadge(pageContainer);
        }

        private void SetupSpoofEquipBadge(GameObject parentGo)
        {
            spoofEquipBadgesDic.Clear();
        }

        /// <summary>
        /// Loops over the first Num-1 (three) indicators, "SetSprite1" to "SetSprite3", and
        /// activates the one matching the label index. Example: Attack2 is index 1, so SetSprite2
        /// is on and the others are off. Defence has index 3, so no indicator is lit, and the
        /// attack-set sprite is hidden.
        /// </summary>
        public void UpdateDeckLabelInfo(DeckLabel deckLabel)
        {
            int index = MyPageDeckController.GetIndex(deckLabel);
            string deckNameLabel = LocalizeManager.Get(MyPageDeckController.GetDeckNameLabel(index));
            pageContainer.ChangeLabel("HeaderLabel", deckNameLabel);
            pageContainer.ChangeLabel("AttackSetLabel", deckNameLabel);

            for (int i = 0; i < (int)DeckLabel.Num - 1; ++i)
            {
                pageContainer.ChangeActive("SetSprite" + (i + 1), (int)deckLabel == i);
            }

            bool isAttackSetSprite = (deckLabel == DeckLabel.Defence);
            pageContainer.ChangeActive("AttackSetSprite", !isAttackSetSprite);
        }

        public void ShowPlayerInfo(BrisanixLogicPlayerData playerData, CharacterStatus characterStatus, LogicPlayerData.TmpBrisanixDecks deck)
        {
            GameObject target = playerInfoContainer;

            target.ChangeLabel("LvValueLabel", LocalizeManager.Get("AboutUser_003_006", playerData.level));
            int nextExp = playerData.nextExp;
            // A nextExp of 0 is shown as "-" and "-" instead of numbers.
            target.ChangeLabel("ExpLabel", LocalizeManager.Get("AboutUser_003_020",
                (nextExp == 0) ? new ArrayList { "-", "-" } : new ArrayList { playerData.exp, nextExp }));
            var progressBar = target.FindComponentAll<UIProgressBar>("ExpBar");
            if (progressBar != null)
            {
                // Max level fills the bar; otherwise it is the ratio of exp to nextExp. Example:
                // exp 30 with nextExp 120 gives 0.25.
                float expRate = (playerData.isMaxLv ? 1f : (float)playerData.exp / (float)nextExp);
                progressBar.value = expRate;
            }
            // Sums the master cost of every non-zero equipment slot in the deck; the gesture is
            // not included.
            int totalCost = MyPageDeckController.GetDeckEquipCost(playerData, deck);
            totalCostValueContainer.ChangeLabel("CostValueLabel", LocalizeManager.Get("AboutUser_003_029",
    new ArrayList { totalCost, playerData.maxEquipmentCost }));
            // Going over the cost limit turns both cost labels red and starts the child tweens.
            // Being within the limit stops them, so the warning clears as soon as the deck fits
            // again.
            bool isOverTotalCost = totalCost > playerData.maxEquipmentCost;
            totalCostValueContainer.ChangeColor<UILabel>("CostLabel", isOverTotalCost ? Color.red : Color.white);
            totalCostValueContainer.ChangeColor<UILabel>("CostValueLabel", isOverTotalCost ? Color.red : Color.white);
            if (isOverTotalCost)
            {
                totalCostValueContainer.PlayChildUITween();
            }
            else
            {
                totalCostValueContainer.StopChildUITween();
            }

            // Passes remaining and maximum skill points. Example: maxSp 10 with 3 used passes 7
            // and 10.
            pageContainer.ChangeLabel("SpValueLabel", LocalizeManager.Get("AboutUser_003_002",
                new ArrayList { playerData.maxSp - playerData.used_skill_point, playerData.maxSp }));
            // The badge visibility comes from another scene controller's flag and is not computed
            // here.
            pageContainer.ChangeActive("SpValueBadge", SingletonMonoBehaviour<EditRoom_SceneUIController>.instance.isNewSkillPoint);

            // The stat labels are only refreshed when a character status is available; otherwise
            // they keep their previous text.
            if (characterStatus != null)
            {
                target.ChangeLabel("HpValueLabel", LocalizeManager.Get("AboutUser_003_008", new ArrayList { characterStatus._np_MaxHP }));
                target.ChangeLabel("ApValueLabel", LocalizeManager.Get("AboutUser_003_010", new ArrayList { characterStatus._np_maxMp }));
                target.ChangeLabel("AtkValueLabel", LocalizeManager.Get("AboutUser_003_012", characterStatus._np_Power));
                target.ChangeLabel("DefValueLabel", LocalizeManager.Get("AboutUser_003_016", characterStatus._np_defence));
                target.ChangeLabel("CrtValueLabel", LocalizeManager.Get("AboutUser_003_014", Utility.ConvertParcentTextWithoutMark(characterStatus._np_criticalRate)));
                target.ChangeLabel("DexValueLabel", LocalizeManager.Get("AboutUser_003_018", Utility.ConvertParcentTextWithoutMark(characterStatus._np_evasionRate)));

                // DPS is recalculated from the status and its skill component before being read on
                // the next line, so the label reflects the current equipment.
                DamageUtil.UpdateDps(characterStatus, characterStatus.GetComponent<SkillBase>());
                target.ChangeLabel("DpsValueLabel", LocalizeManager.Get("AboutUser_003_022", characterStatus.dps));
                target.ChangeLabel("SkillAtkValueLabel", LocalizeManager.Get("AboutUser_003_024", characterStatus.weaponAttributeValue));
                target.ChangeLabel("SkillDefValueLabel", LocalizeManager.Get("AboutUser_003_026", characterStatus.armorAttributeValue));

                string[] atkAttrSrptiteNames = new string[] {
                "SkillAtkFireSprite",
                "SkillAtkWaterSprite",
                "SkillAtkForestSprite",
                "SkillAtkLightSprite",
                "SkillAtkDarkSprite"
                };
                // ChangeChildrenActive receives attribute minus 1 as an index into the name array.
                // Example: a weapon attribute of 1 selects "SkillAtkFireSprite", and 3 selects
                // "SkillAtkForestSprite".
                target.FindChild("SkillAtkLabel").ChangeChildrenActive(atkAttrSrptiteNames, (int)characterStatus.weaponAttribute - 1);

                string[] defAttrSrptiteNames = new string[] {
                "SkillDefFireSprite",
                "SkillDefWaterSprite",
                "SkillDefForestSprite",
                "SkillDefLightSprite",
                "SkillDefDarkSprite"
                };
                target.FindChild("SkillDefLabel").ChangeChildrenActive(defAttrSrptiteNames, (int)characterStatus.bodyAttribute - 1);
            }
        }

        /// <summary>
        /// Gathers bonus parameters from every equipped item plus the accessory's fixed parameters,
        /// then fills prebuilt rows. Text-only accessory parameters are added to the label list
        /// before the sorted numeric ones, so they always appear first. Rows beyond the number of
        /// collected entries are hidden.
        /// </summary>
        public void ShowBonusParameters(BrisanixLogicPlayerData playerData, LogicPlayerData.TmpBrisanixDecks deck)
        {
            GameObject target = playerInfoContainer;

            // Number of prebuilt rows; the fill loop walks this row list, so any entries past 21
            // are not displayed.
            int bonusParamCount = 21;
            /** 抽出されたBP群まとめ */
            var paramList = new List<CommonResponse.SubDescription.BonusParam>();

            List<string> labels = new List<string>(bonusParamCount);
            List<string> values = new List<string>(bonusParamCount);

            // 装備フォージ上昇BP
            foreach (ulong uniqueID in MyPageDeckController.GetDeckEquippedUniqueIdList(deck))
            {
                // Each equipped unique ID contributes its own bonus parameter list; the deck's
                // zero slots are already filtered out by GetDeckEquippedUniqueIdList.
                paramList.AddRange(playerData.brisanixEquipments.GetBonusParameter(uniqueID));
            }

            // 装備固定BP
            EquipmentDescMaster masterAccessory = null;
            // When the accessory's master ID is not found in the equipment master, the whole
            // fixed-parameter section is skipped.
            if (Worker.WorkerMasterData.instance.equipmentMaster.TryGetValue(playerData.brisanixEquipments.GetMasterID(deck.user_accessory_id), out masterAccessory))
            {
                CommonDefine.BonusParam constParamType = CommonDefine.BonusParam.None;
                foreach (uint baseParameter in masterAccessory.base_parameters)
                {
                    // Base parameters missing from acsParamToBonusParam are ignored.
                    if (acsParamToBonusParam.TryGetValue((AccessoryParameter)baseParameter, out constParamType))
                    {
                        // Parameters mapped to None have no numeric bonus type; they become a
                        // plain localized name and text row instead.
                        if (constParamType == CommonDefine.BonusParam.None)
                        {
                            // テキスト表示のみ
                            var accParamInfo = masterAccessory.GetAccessoryBaseParameterInfo(baseParameter);
                            labels.Add(accParamInfo.localizeName);
                            values.Add(accParamInfo.parameterText);
                        }
                        else
                        {
                            // 数値表示
                            var bonusParam = new CommonResponse.SubDescription.BonusParam();
                            bonusParam.type = (int)constParamType;
                            // The first eight cases copy the matching flat stat from the master.
                            // Every other mapped parameter is a condition attack or resistance,
                            // whose value is the rate from GetConditionInfo.
                            switch ((AccessoryParameter)baseParameter)
                            {
                                case AccessoryParameter.Atk:
                                    bonusParam.value = masterAccessory.atk;
                                    break;
                                case AccessoryParameter.Atk_Attr_Value:
                                    bonusParam.value = masterAccessory.atk_attr_value;
                                    break;
                                case AccessoryParameter.Def:
                                    bonusParam.value = masterAccessory.def;
                                    break;
                                case AccessoryParameter.Def_Attr_Value:
                                    bonusParam.value = masterAccessory.def_attr_value;
                                    break;
                                case AccessoryParameter.Critical_Rate:
                                    bonusParam.value = masterAccessory.critical_rate;
                                    break;
                                case AccessoryParameter.Evasion_Rate:
                                    bonusParam.value = masterAccessory.evasion_rate;
                                    break;
                                case AccessoryParameter.Hp:
                                    bonusParam.value = masterAccessory.hp;
                                    break;
                                case AccessoryParameter.Mp:
                                    bonusParam.value = masterAccessory.mp;
                                    break;
                                default:
                                    var conditionInfo = masterAccessory.GetConditionInfo(baseParameter);
                                    bonusParam.value = conditionInfo.rate;
                                    break;
                            }
                            paramList.Add(bonusParam);
                        }
                    }
                }
            }

            // Only the numeric parameters go through SortBonusParams; the text rows added earlier
            // keep their position ahead of them.
            CommonResponse.SubDescription.BonusParam[] bonusParams = LogicPlayerData.TmpBrisanixEquipments.SortBonusParams(paramList.ToArray(), true);
            for (int i = 0; i < bonusParams.Length; ++i)
            {
                labels.Add(BrisanixBonusParameterManager.instance.GetLocalizeName(bonusParams[i].type));
                values.Add(BrisanixBonusParameterManager.instance.GetValueText(bonusParams[i]));
            }

            var baseObj = target.FindChild("BonusBgSprite");
            if (baseObj != null)
            {
                // Row names use a two-digit suffix for the labels but a plain number for the
                // underline. Example: i = 0 looks up "BonLabel01", "BonValueLabel01" and
                // "BonTextLineSprite1".
                if (playerInfoAllBonusParams == null)
                {
                    playerInfoAllBonusParams = new List<ParamComponents>(bonusParamCount);
                    for (int i = 0; i < bonusParamCount; ++i)
                    {
                        var paramComp = new ParamComponents();
                        string font = (i + 1).ToString("D2");
                        paramComp.compLabel = baseObj.FindComponentAll<UILabel>("BonLabel" + font);
                        paramComp.compValueLabel = baseObj.FindComponentAll<UILabel>("BonValueLabel" + font);
                        paramComp.compUnderLine = baseObj.FindComponentAll<UISprite>("BonTextLineSprite" + (i + 1));
                        playerInfoAllBonusParams.Add(paramComp);
                    }
                }

                // labels and values are always appended in pairs, so indexing values with the
                // label count is consistent.
                for (int i = 0; i < playerInfoAllBonusParams.Count; ++i)
                {
                    if (i < labels.Count)
                    {
                        playerInfoAllBonusParams[i].Enable(labels[i], values[i]);
                    }
                    else
                    {
                        playerInfoAllBonusParams[i].Disable();
                    }
                }

                // Resets the scroll bar so the list starts at the top after its content changes.
                var scrollView = baseObj.FindComponentAll<UIScrollView>();
                if (scrollView != null)
                {
                    scrollView.ResetScrollBar();
                }
            }
        }

        /// <summary>
        /// Shows the item count against the bag size. The extend button is disabled when one more
        /// extension unit would pass the limit. Example: size 100, unit 10 and limit 105 gives 110
        /// &gt; 105, so the button is disabled; with a limit of 110 it stays enabled.
        /// </summary>
        public void UpdateBag(BrisanixLogicPlayerData playerData)
        {
            pageContainer.ChangeLabel("BagLabel", LocalizeManager.Get("AboutUser_003_030", new ArrayList {
                playerData.brisanixEquipments.Count, playerData.max_bag_num}));

            UIButton btn = pageContainer.FindComponentAll<UIButton>("BagSprite");
            // The size is widened to long before adding, so the sum cannot overflow int.
            if ((playerData.max_bag_num + (long)Worker.WorkerMasterData.instance.constants.bag_extend_unit) > Worker.WorkerMasterData.instance.constants.bag_extend_limit)
            {
                btn.isEnabled = false;
            }
            else
            {
                btn.isEnabled = true;
            }
        }

        /// <summary>
        /// Slot i uses "Skill{i+1}Sprite" and "NoSkillSprite{i+1}". An ID with no skill master (for
        /// example 0) hides the icon and shows the empty marker, so the number of slots follows the
        /// array length.
        /// </summary>
        public void UpdateSkillIcon(int[] skillIds)
        {
            if (skillContainer == null)
            {
                return;
            }
            for (int i = 0; i < skillIds.Length; ++i)
            {
                SkillMaster skillMaster = null;
                // The TryGetValue result is ignored; a failed lookup leaves skillMaster null,
                // which is what drives the empty-slot display below.
                Worker.WorkerMasterData.instance.skillMaster.TryGetValue(skillIds[i], out skillMaster);
                var sprite = skillContainer.FindComponentAll<UISprite>("Skill" + (i + 1) + "Sprite");
                if (sprite != null)
                {
                    BattleMenuUtility.SetSkillIcon(sprite, skillMaster);
                    sprite.enabled = (skillMaster != null);
                }
                skillContainer.ChangeActive("NoSkillSprite" + (i + 1), skillMaster == null);
            }
        }
    }

    /// <summary>
    /// These values are stored in PlayerPrefs as ints and read back by cast, so inserting or
    /// reordering members would change the meaning of saved preferences.
    /// </summary>
    public enum EquipmentSortType
    {
        None,
        Kind,
        Atk,
        Def,
        Date,
        Attribute,
        Favorite,
        Rarelity,
        EquipCost,
        HasBonus,
        EquipLV
    }

    /// <summary>
    /// Handles the equipment side of the page: category tabs with icons of the equipped items, the
    /// scrolling grid of owned items, and the detail popup. The controller calls it, and it holds
    /// no deck state of its own.
    /// </summary>
    public class EquipmentView : PageViewBase
    {
        private bool isInitialized = false;
        private GameObject equipInfoContainer = null;
        private UITweener equipInfoTweener = null;
        /// <summary>
        /// Public so the controller can reposition and sort the grid directly.
        /// </summary>
        public UIGrid compGrid = null;
        public UIScrollView compScrollView = null;
        private GameObject equipContainer = null;
        private UIPlayTween equipContainerTweener = null;
        [SerializeField]
        private GameObject iconPrefab = null;
        /// <summary>
        /// Resolves atlases by name under this resource path; it is shared by the category icons,
        /// the grid icons and the info sprite.
        /// </summary>
        private UIAtlasCache atlasCache = new UIAtlasCache("Atlas/Equipments/");

        private List<PageView.ParamComponents> equipInfoEquipBaseParams = null;
        private List<PageView.ParamComponents> equipInfoEquipBonusParams = null;

        private List<UIButton> equipCategoryButtonList = null;
        private UIButtonsAsTab equipCategoryTab = null;

        /// <summary>
        /// Localization keys used both by the sort dialog and by the filter button label. None maps
        /// to an empty key, so UpdateSortButton shows a blank label for it.
        /// </summary>
        public readonly EquipmentSortTypeToTextDic sortTypeToText = new EquipmentSortTypeToTextDic {
            { EquipmentSortType.None,       string.Empty },
            { EquipmentSortType.Kind,       "AboutUser_004_003" },
            { EquipmentSortType.Date,       "AboutUser_004_004" },
            { EquipmentSortType.Atk,        "AboutUser_004_009" },
            { EquipmentSortType.Def,        "AboutUser_004_011" },
            { EquipmentSortType.Attribute,  "AboutUser_004_005" },
            { EquipmentSortType.Favorite,   "AboutUser_004_006" },
            { EquipmentSortType.Rarelity,   "AboutUser_004_007" },
            { EquipmentSortType.EquipCost,  "AboutUser_004_013" },
            { EquipmentSortType.HasBonus,   "AboutUser_004_015" },
            { EquipmentSortType.EquipLV,    "Enhancing_005_002" }, // レベル昇順・降順は強化画面用のラベルを選択
        };
        /// <summary>
        /// Maps category button object names to categories. The names must match the scene objects,
        /// because UpdateEquipCategoryButton indexes this dictionary by button name and
        /// UpdateEquipBadge searches it in reverse.
        /// </summary>
        private EquipmentCategoryToNameDic buttonNameToCategory = new EquipmentCategoryToNameDic {
            { "Equip1Button", BrisanixEquipmentCategoryType.WEAPON },
            { "Equip2Button", BrisanixEquipmentCategoryType.HELMET },
            { "Equip3Button", BrisanixEquipmentCategoryType.BODYARMOR },
            { "Equip4Button", BrisanixEquipmentCategoryType.GLOVE },
            { "Equip5Button", BrisanixEquipmentCategoryType.BOOTS },
            { "Equip6Button", BrisanixEquipmentCategoryType.ACCESSORY },
            { "Equip7Button", BrisanixEquipmentCategoryType.SPOOF },
        };

        public override void Init(IPageController pageController)
        {
            if (isInitialized == false)
            {
                isInitialized = true;

                GameObject pageContainer = pageController.pageContainer;

                equipInfoContainer = pageContainer.FindChild("MyPageEquipInfoContainer");
                if (equipInfoContainer != null)
                {
                    equipInfoTweener = equipInfoContainer.GetComponent<UITweener>();
                }

                equipContainer = pageContainer.FindChild("EquipTweenContainer");
                if (equipContainer != null)
                {
                    // The tweener is searched from the page container rather than from
                    // equipContainer, but it is only searched when the equip container was found.
                    equipContainerTweener = pageContainer.FindComponentAll<UIPlayTween>("ButtonTweenSprite");
                    compGrid = equipContainer.GetComponentInChildrenAll<UIGrid>("EquipGrid");
                    compScrollView = equipContainer.GetComponentInChildrenAll<UIScrollView>("+100_Scroll View");
                }
                if(iconPrefab == null)
                {
                    // Falls back to loading the prefab from Resources when none was assigned in
                    // the inspector.
                    iconPrefab = Resources.Load("Prefabs/UI/MyPageDeck/MyPageDeckEquipItemButton") as GameObject;
                }

                // A null placeholder at index 0 lets list positions equal category values for
                // SelectTab(int). Example: WEAPON at 1 and SPOOF at 7. This alignment holds only
                // when every "Equip{i}Button" is found, because missing buttons are not added.
                if (equipCategoryButtonList == null)
                {
                    equipCategoryButtonList = new List<UIButton>();
                    equipCategoryButtonList.Add(null);
                    for (var i = (int)BrisanixEquipmentCategoryType.WEAPON; i <= (int)BrisanixEquipmentCategoryType.SPOOF; i++)
                    {
                        var uiButton = pageContainer.FindComponentAll<UIButton>("Equip" + i + "Button");
                        if (uiButton != null)
                        {
                            equipCategoryButtonList.Add(uiButton);
                        }
                    }
                }
                if (equipCategoryTab == null)
                {
                    equipCategoryTab = new UIButtonsAsTab();
                    equipCategoryTab.Setup(equipCategoryButtonList, "SelectedSprite");
                }
            }
            // Runs on every Init, so no category tab is highlighted when the page reopens.
            equipCategoryTab.Reset();
        }

        public void ClickButton(UIButton uiButton)
        {
            equipCategoryTab.SelectTab(uiButton);
        }

        /// <summary>
        /// Play(true) runs the open tween and Play(false) the close tween; the triangle sprites
        /// swap to match.
        /// </summary>
        public void ChangeEquipmentContainerActive(bool isOpen)
        {
            if (equipContainerTweener != null)
            {
                equipContainerTweener.Play(isOpen);
            }

            equipContainerTweener.gameObject.ChangeActive("TriangleUpSprite", !isOpen);
            equipContainerTweener.gameObject.ChangeActive("TriangleDownSprite", isOpen);
        }

        /// <summary>
        /// The tween restarts only when opening a window that is currently inactive, so reopening
        /// an already visible window does not replay the animation.
        /// </summary>
        public void ChangeEquipmentInfoActive(bool isOpen)
        {
            if (equipInfoContainer == null)
            {
                return;
            }

            if (isOpen && equipInfoTweener != null && !equipInfoContainer.activeSelf)
            {
                equipInfoTweener.ResetToBeginning();
                equipInfoTweener.enabled = true;
            }
            equipInfoContainer.SetActive(isOpen);
        }

        /// <summary>
        /// Shows the localized name of the sort type, with the Up marker for ascending and the Down
        /// marker for descending.
        /// </summary>
        public void UpdateSortButton(EquipmentSortInfo sortInfo)
        {
            equipContainer.ChangeLabel("EquipFilterLabel", LocalizeManager.Get(sortTypeToText[sortInfo.type]));
            equipContainer.ChangeActive("UpContainer",  false == sortInfo.isDesc);
            equipContainer.ChangeActive("DownContainer", sortInfo.isDesc);
        }

        /// <summary>
        /// Spoof lists hide the sort and direction buttons; the spoof sort info read from
        /// PlayerPrefs is type None, which leaves the grid unsorted.
        /// </summary>
        public void SelectEquipCategory(BrisanixEquipmentCategoryType categoryNo)
        {
            equipCategoryTab.SelectTab((int)categoryNo);

            if (equipContainer != null)
            {
                bool isSpoof = categoryNo == BrisanixEquipmentCategoryType.SPOOF;
                equipContainer.ChangeActive("EquipFilterButton", !isSpoof);
                equipContainer.ChangeActive("UpDownButton", !isSpoof);
                equipContainer.ChangeActive("SpoofBgSprite", isSpoof);
            }
        }

        public void DeselectEquipCategory()
        {
            equipCategoryTab.Reset();
        }

        /// <summary>
        /// For each category button, looks up the item equipped in that deck slot, toggles the type
        /// icons and the "no equipment" label, and shows the item's icon. On first use it creates a
        /// display-only icon child under the button. Spoof is handled separately by swapping the
        /// button sprite to the selected gesture.
        /// </summary>
        public void UpdateEquipCategoryButton(int jobType, LogicPlayerData.TmpBrisanixEquipments playerEquipments, LogicPlayerData.TmpBrisanixDecks deck)
        {
            foreach (var equipButton in equipCategoryButtonList)
            {
                // Skips the index-0 placeholder of equipCategoryButtonList.
                if (equipButton == null)
                {
                    continue;
                }
                var sprite = equipButton.GetComponent<UISprite>();
                if (sprite == null)
                {
                    continue;
                }
                // Throws if a button name is missing from buttonNameToCategory, so new tab buttons
                // must be added there too.
                var category = buttonNameToCategory[equipButton.name];
                var uniqueID = MyPageDeckController.GetDeckUniqueIDByCategoryType(deck, category);
                var inst = playerEquipments.GetEquipment(uniqueID);
                // An empty slot or an unknown unique ID gives 0, which drives every "not equipped"
                // branch below.
                int equipID = (inst != null) ? inst.master_id : 0;

                if (category == BrisanixEquipmentCategoryType.SPOOF)
                {
                    var gesturesMaster = Worker.WorkerMasterData.instance.gesturesMaster;
                    if (gesturesMaster == null)
                    {
                        break;
                    }
                    // Finds the gesture whose id matches the deck's gesture_id and copies its
                    // atlas and sprite onto the button, including the normal sprite so hover and
                    // press states keep the image.
                    foreach (var g in gesturesMaster)
                    {
                        if (g.Value.id == deck.gesture_id)
                        {
                            var spoofButton = equipButton.gameObject.FindComponentAll<UIButton>("Equip7Button");
                            if (spoofButton != null)
                            {
                                var spoofSprite = spoofButton.GetComponent<UISprite>();
                                if (spoofSprite != null)
                                {
                                    spoofSprite.atlas = atlasCache.Search(g.Value.atlas_name);
                                    spoofSprite.spriteName = g.Value.sprite_name;
                                }
                                spoofButton.normalSprite = g.Value.sprite_name;
                            }
                            break;
                        }
                    }
                    continue;
                }

                // The weapon slot shows a sword icon and the four armor slots a shield icon, each
                // only when something is equipped; accessories get neither.
                if (category == BrisanixEquipmentCategoryType.WEAPON)
                {
                    // 素手(ICONなし)と武器(ICONあり)の切り替え
                    equipButton.gameObject.ChangeActive("SwordIconSprite_ele", inst == null ? false : true);
                }
                else if (category != BrisanixEquipmentCategoryType.ACCESSORY)
                {
                    equipButton.gameObject.ChangeActive("ShieldIconSprite", inst == null ? false : true);
                }
                // The icon child is created once per button and found again on later calls.
                EquipButton compEquipButton = equipButton.gameObject.FindComponentAll<EquipButton>();
                if (compEquipButton == null)
                {
                    var template = NGUITools.AddChild(equipButton.gameObject, iconPrefab);
                    var buttonGo = template.FindChild("Button");
                    if (buttonGo != null)
                    {
                        var collider = buttonGo.GetComponent<BoxCollider>();
                        if (collider != null)
                        {
                            // The collider and the EquipButton are disabled so the icon only
                            // displays, and taps reach the category button underneath.
                            collider.enabled = false;
                        }
                        var uiButton = buttonGo.GetComponent<UIButton>();
                        if (uiButton != null)
                        {
                            compEquipButton = uiButton.gameObject.ReplaceComponentAll<UIButton, EquipButton>(uiButton);
                            if(compEquipButton!=null)
                            compEquipButton.enabled = false;
                        }
                        var uiSprite = buttonGo.GetComponent<UISprite>();
                        if (uiSprite != null)
                        {
                            // The icon sprite is resized to the category button's sprite so it
                            // fits the tab.
                            uiSprite.width = sprite.width;
                            uiSprite.height = sprite.height;
                        }
                    }
                }
                compEquipButton.gameObject.SetActive(equipID != 0);

                if (category != BrisanixEquipmentCategoryType.WEAPON)
                {
                    // The weapon slot never shows the "no equipment" label.
                    equipButton.gameObject.ChangeActive("NoEquipLabel", equipID == 0);
                }

                if (equipID != 0)
                {
                    EquipmentDescMaster equipmentMasterData = Worker.WorkerMasterData.instance.GetEquipmentInfo(equipID);
                    if (compEquipButton != null && equipmentMasterData != null)
                    {
                        var go = compEquipButton.gameObject;
                        var eqButton = go.GetComponent<EquipButton>();
                        if (eqButton != null)
                        {
                            eqButton.Setup((BrisanixEquipmentCategoryType)equipmentMasterData.equipment_type, uniqueID, equipID, new EquipmentSortValue(equipmentMasterData, inst));
                            // The accessory category is passed as the badge category for every
                            // slot type.
                            eqButton.SetAttributeBadge(equipmentMasterData.attr, BrisanixEquipmentCategoryType.ACCESSORY);

                            // The value label shows stats recomputed for the item's current level,
                            // in the EquipLV display mode.
                            var baseLvParam = BrisanixGameCalc.CalcEquipmentLvParam(inst.lv, equipID);
                            eqButton.UpdateValueLabel(baseLvParam, EquipmentSortType.EquipLV);
                        }

                        BattleMenuUtility.SetEquipButtonSprite(go, equipID, atlasCache);
                    }
                }

                UpdateEquipBadge(equipButton, category, playerEquipments);
            }
        }

        /// <summary>
        /// Shows the count of new items of this category on the button, with the badge hidden at
        /// zero. Spoof buttons never show a badge.
        /// </summary>
        public void UpdateEquipBadge(UIButton equipButton, BrisanixEquipmentCategoryType category, LogicPlayerData.TmpBrisanixEquipments playerEquipments)
        {
            if (equipButton == null)
            {
                return;
            }

            if (category == BrisanixEquipmentCategoryType.SPOOF)
            {
                return;
            }
            
            int num = StoredNewEquipments.GetCategoryEquipments(category, playerEquipments).Count;

            equipButton.gameObject.ChangeActive("NewBadgeSprite", (num > 0) ? true : false);
            equipButton.gameObject.ChangeLabel("NewNumLabel", num.ToString());
        }

        /// <summary>
        /// Finds the button name mapped to the category and refreshes only that button. An unmapped
        /// category leaves the name empty, and then no button matches.
        /// </summary>
        public void UpdateEquipBadge(BrisanixEquipmentCategoryType category, LogicPlayerData.TmpBrisanixEquipments playerEquipments)
        {
            var buttonName = string.Empty;
            foreach (var c2bn in buttonNameToCategory)
            {
                if (c2bn.Value == category)
                {
                    buttonName = c2bn.Key;
                    break;
                }
            }

            foreach (var equipButton in equipCategoryButtonList)
            {
                if (equipButton == null) continue;

                if (equipButton.name == buttonName)
                {
                    UpdateEquipBadge(equipButton, category, playerEquipments);
                    break;
                }
            }
        }

        /// <summary>
        /// Fills the detail popup for one owned item. It exits early, leaving the previous content,
        /// when the item is null, has zero IDs, or has no master. The base stat rows depend on the
        /// category, and up to three bonus rows follow. The equip, favorite and teardown button
        /// states come next, then a cost preview of swapping the item in and the exp bar.
        /// </summary>
        public void SetupEquipmentInfoWindow(BrisanixLogicPlayerData playerData, LogicPlayerData.TmpBrisanixDecks deck, BrisanixEquipmentCategoryType equipCategoryType,
                                             LogicPlayerData.TmpBrisanixEquipments.Equipment equipment, bool isDisableFavorite = false, bool isDisableApart = false)
        {
            var target = equipInfoContainer;
            target.ChangeActive("MyPage_ButtonObject", true);
            target.ChangeActive("Enhance_ButtonObject", false);

            if (equipment != null && equipment.id != 0 && equipment.master_id != 0)
            {
                bool isEquipped = false;
                bool isFavorite = false;

                EquipmentDescMaster masterData = null;
                if (Worker.WorkerMasterData.instance.equipmentMaster.TryGetValue(equipment.master_id, out masterData) == false)
                {
                    return;
                }

                var baseLvParam = BrisanixGameCalc.CalcEquipmentLvParam(equipment.lv, equipment.master_id);

                // Three rows are created once, named after weapon stats; armor and accessory
                // displays reuse the same rows with other labels.
                if (equipInfoEquipBaseParams == null)
                {
                    equipInfoEquipBaseParams = new List<PageView.ParamComponents>(3);
                    var paramNames = new string[] { "Atk", "Crt", "Eva" };
                    for (int i = 0; i < 3; ++i)
                    {
                        var paramComp = new PageView.ParamComponents();
                        paramComp.compLabel = target.FindComponentAll<UILabel>("InfoWeapon" + paramNames[i] + "Label");
                        paramComp.compValueLabel = target.FindComponentAll<UILabel>("InfoWeapon" + paramNames[i] + "ValueLabel");
                        paramComp.compUnderLine = target.FindComponentAll<UISprite>("TextLineSprite" + paramNames[i]);
                        equipInfoEquipBaseParams.Add(paramComp);
                    }
                }

                // Weapon rows: attack, critical rate and attack attribute value, all computed for
                // the item's current level.
                if (equipCategoryType == BrisanixEquipmentCategoryType.WEAPON)
                {
                    target.ChangeLabel("InfoTierLabel", LocalizeManager.Get("AboutUser_005_002", LocalizeManager.Get(MyPageDeckController.GetTierNameLabel(masterData.tier))));
                    equipInfoEquipBaseParams[0].Enable(LocalizeManager.Get("AboutUser_003_011"), LocalizeManager.Get("AboutUser_003_012", baseLvParam.atk));
                    equipInfoEquipBaseParams[1].Enable(LocalizeManager.Get("AboutUser_003_013"), LocalizeManager.Get("AboutUser_003_014", Utility.ConvertParcentTextWithoutMark(baseLvParam.critical_rate)));
                    equipInfoEquipBaseParams[2].Enable(LocalizeManager.Get("AboutUser_003_023"), LocalizeManager.Get("AboutUser_003_024", baseLvParam.attr_value));
                }
                else if (equipCategoryType == BrisanixEquipmentCategoryType.HELMET
                    || equipCategoryType == BrisanixEquipmentCategoryType.BODYARMOR
                    || equipCategoryType == BrisanixEquipmentCategoryType.GLOVE
                    || equipCategoryType == BrisanixEquipmentCategoryType.BOOTS)
                {
                    target.ChangeLabel("InfoTierLabel", LocalizeManager.Get("AboutUser_005_002", LocalizeManager.Get(MyPageDeckController.GetTierNameLabel(masterData.tier))));
                    equipInfoEquipBaseParams[0].Enable(LocalizeManager.Get("AboutUser_003_015"), LocalizeManager.Get("AboutUser_003_016", baseLvParam.def));
                    // Boots use the second row for evasion and the third for the defence attribute
                    // value; other armor puts the attribute value in the second row and hides the
                    // third.
                    if (equipCategoryType == BrisanixEquipmentCategoryType.BOOTS)
                    {
                        equipInfoEquipBaseParams[1].Enable(LocalizeManager.Get("AboutUser_003_017"), LocalizeManager.Get("AboutUser_003_018", Utility.ConvertParcentTextWithoutMark(baseLvParam.evasion_rate)));
                        equipInfoEquipBaseParams[2].Enable(LocalizeManager.Get("AboutUser_003_025"), LocalizeManager.Get("AboutUser_003_026", baseLvParam.attr_value));
                    }
                    else
                    {
                        equipInfoEquipBaseParams[1].Enable(LocalizeManager.Get("AboutUser_003_025"), LocalizeManager.Get("AboutUser_003_026", baseLvParam.attr_value));
                        equipInfoEquipBaseParams[2].Disable();
                    }
                }
                else if (equipCategoryType == BrisanixEquipmentCategoryType.ACCESSORY)
                {
                    target.ChangeLabel("InfoTierLabel", LocalizeManager.Get("AboutUser_005_002", LocalizeManager.Get(MyPageDeckController.GetTierNameLabel(masterData.tier))));
                    EquipmentDescMaster.AccessoryBaseParameterInfo[] accsPrmInfos = masterData.GetAccessoryBaseParameterInfo();
                    // Accessory rows come from the master's base-parameter list; entries with id
                    // 0, or positions past the list's end, are hidden.
                    for (int i = 0; i < equipInfoEquipBaseParams.Count; ++i)
                    {
                        if (i < accsPrmInfos.Length && (accsPrmInfos[i].id != 0))
                        {
                            equipInfoEquipBaseParams[i].Enable(accsPrmInfos[i].localizeName, accsPrmInfos[i].parameterText);
                        }
                        else
                        {
                            equipInfoEquipBaseParams[i].Disable();
                        }
                    }
                }

                if (equipInfoEquipBonusParams == null)
                {
                    equipInfoEquipBonusParams = new List<PageView.ParamComponents>(3);
                    for (int i = 0; i < 3; ++i)
                    {
                        var paramComp = new PageView.ParamComponents();
                        paramComp.compLabel = target.FindComponentAll<UILabel>("InfoWeaponBonus" + (i + 1) + "Label");
                        paramComp.compValueLabel = target.FindComponentAll<UILabel>("InfoWeaponBonus" + (i + 1) + "ValueLabel");
                        paramComp.compUnderLine = target.FindComponentAll<UISprite>("TextLineSprite" + (i + 1));
                        equipInfoEquipBonusParams.Add(paramComp);
                    }
                }

                var bonusParams = equipment.bonusParam;

                // At most three bonus parameters are shown; a null bonus array hides all three
                // rows.
                for (int i = 0; i < equipInfoEquipBonusParams.Count; ++i)
                {
                    bool isEnable = (bonusParams != null) && (i < bonusParams.Length);
                    if (isEnable)
                    {
                        equipInfoEquipBonusParams[i].Enable(BrisanixBonusParameterManager.instance.GetLocalizeName(bonusParams[i].type),
                                                        BrisanixBonusParameterManager.instance.GetValueText(bonusParams[i]));
                    }
                    else
                    {
                        equipInfoEquipBonusParams[i].Disable();
                    }
                }

                isEquipped = MyPageDeckController.IsEquippedEquipment(playerData, equipment.id);
                isFavorite = MyPageDeckController.IsFavoriteEquipment(playerData, equipment.id);
                // An item that is equipped in any deck, or marked as favorite, cannot be torn
                // down.
                bool isDisableFavoriteOverride = isEquipped || isFavorite;

                GameObject infoSpriteObj = target.FindChild("InfoSprite");
                // The equipped badge checks only the current deck, while the teardown check above
                // covers all decks.
                MakeEquipmentInfoSprite(infoSpriteObj, masterData.atlas_name, masterData.sprite_name,
                    MyPageDeckController.IsEquippedEquipment(deck, equipment.id), isFavorite, equipCategoryType, masterData.attr);
                // For weapons, the equip button state follows whether the weapon is in the current
                // deck, and the "on" label is always shown. For other categories, the button state
                // is fixed and the on/off labels show whether the item is already in this deck.
                bool isEnableWeaponEquipButton = MyPageDeckController.IsEquippedEquipment(deck, equipment.id);
                if (equipCategoryType == BrisanixEquipmentCategoryType.WEAPON)
                {
                    target.ChangeDisabled("InfoEquipButton", !isEnableWeaponEquipButton);
                    target.ChangeActive("InfoEquipOnLabel", true);
                    target.ChangeActive("InfoEquipOffLabel", false);
                }
                else
                {
                    target.ChangeDisabled("InfoEquipButton", true);
                    target.ChangeActive("InfoEquipOnLabel", !isEnableWeaponEquipButton);
                    target.ChangeActive("InfoEquipOffLabel", isEnableWeaponEquipButton);
                }
                target.ChangeDisabled("InfoTearDownButton", !isDisableFavorite);
                target.ChangeActive("InfoFavoriteOnLabel", !isFavorite);
                target.ChangeActive("InfoFavoriteOffLabel", isFavorite);
                // Later ChangeDisabled calls on the same button win, so this line sets the
                // teardown button's final state.
                target.ChangeDisabled("InfoTearDownButton", !isDisableApart && !isDisableFavoriteOverride);
                target.ChangeLabel("InfoTitleLabel", LocalizeManager.Get("AboutUser_005_001", masterData.localizeName));

                var costContainer = target.FindChild("CostSprite");
                // Preview of the total cost after equipping this item: the deck cost, minus the
                // item now in that slot, plus this item. Example: a deck cost of 50, a slot item
                // of 8 and a candidate of 12 gives 54. That is fine under a max of 55 and red
                // under a max of 53.
                int deckCost = MyPageDeckController.GetDeckEquipCost(playerData, deck);
                int excludeCost = MyPageDeckController.GetEquipmentCost(playerData.brisanixEquipments.GetMasterID(MyPageDeckController.GetDeckUniqueIDByCategoryType(deck, equipCategoryType)));
                costContainer.ChangeLabel("CostValueLabel", LocalizeManager.Get("AboutUser_005_009", masterData.equipment_cost));
                bool isOverTotalCost = ((deckCost - excludeCost + masterData.equipment_cost) > playerData.maxEquipmentCost);
                costContainer.ChangeColor<UILabel>("CostLabel", isOverTotalCost ? Color.red : Color.white);
                costContainer.ChangeColor<UILabel>("CostValueLabel", isOverTotalCost ? Color.red : Color.white);
                if (isOverTotalCost)
                {
                    costContainer.PlayChildUITween();
                }
                else
                {
                    costContainer.StopChildUITween();
                }
                BattleMenuUtility.SetEquipLvLabel(target, "EquipItemLvLabel", equipCategoryType, equipment.lv, masterData.max_lv, true);

                // Accessories have no level exp bar.
                bool isAccessory = (equipCategoryType == BrisanixEquipmentCategoryType.ACCESSORY);

                target.ChangeActive("WeaponExpBarObject", false == isAccessory);
                if (false == isAccessory)
                {
                    int needExp = 0;
                    int nextExp = 0;
                    // GetExpBarValue fills both values by reference; nextExp is also the divisor
                    // of the progress ratio below.
                    equipment.GetExpBarValue(ref needExp, ref nextExp);

                    target.ChangeLabel("NextTimeWeaponLvValueLabel", LocalizeManager.Get("AboutUser_003_020", new ArrayList { needExp, nextExp }));
                    var progressBar = target.FindComponentAll<UIProgressBar>("ExpBarSprite");
                    if (progressBar != null)
                    {
                        // Max level shows a full bar; otherwise the bar is exp divided by nextExp.
                        if (equipment.lv == masterData.max_lv)
                        {
                            progressBar.value = 1.0f;
                        }
                        else
                        {
                            progressBar.value = (float)equipment.exp / (float)nextExp;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the item image and hides the three comparison labels, then shows the attribute
        /// sprite (attribute minus 1 as the index) and the category icon. Weapons get a sword,
        /// accessory and spoof no icon, everything else a shield. The equipped and favorite badges
        /// follow. Returns false without changing anything when the root has no UISprite.
        /// </summary>
        private bool MakeEquipmentInfoSprite(GameObject rootSpriteObject, string atlasName, string spriteName,
            bool isEquipped, bool is_favorite, BrisanixEquipmentCategoryType categoryType, int attr)
        {
            UISprite equipSprite = rootSpriteObject.GetComponent<UISprite>();
            if (equipSprite != null)
            {
                UIAtlas atlas = atlasCache.Search(atlasName);
                equipSprite.atlas = atlas;
                equipSprite.spriteName = spriteName;

                string[] targetObjs = new string[] { "InfoItemEqualLabel", "InfoItemPlusLabel", "InfoItemMinusLabel" };
                foreach (var item in targetObjs)
                {
                    GameObject target = rootSpriteObject.FindChild(item);
                    if (target != null)
                    {
                        target.SetActive(false);
                    }
                }

                string[] attrSrptiteNames = new string[] {
                "InfoItemFireSprite",
                "InfoItemWaterSprite",
                "InfoItemForestSprite",
                "InfoItemLightSprite",
                "InfoItemDarkSprite"
                };
                rootSpriteObject.ChangeChildrenActive(attrSrptiteNames, attr - 1);

                switch (categoryType)
                {
                    case BrisanixEquipmentCategoryType.WEAPON:
                        rootSpriteObject.ChangeActive("SwordIconSprite_ele", true);
                        rootSpriteObject.ChangeActive("ShieldIconSprite_ele", false);
                        break;
                    case BrisanixEquipmentCategoryType.ACCESSORY:
                    case BrisanixEquipmentCategoryType.SPOOF:
                        rootSpriteObject.ChangeActive("SwordIconSprite_ele", false);
                        rootSpriteObject.ChangeActive("ShieldIconSprite_ele", false);
                        break;
                    default:
                        rootSpriteObject.ChangeActive("SwordIconSprite_ele", false);
                        rootSpriteObject.ChangeActive("ShieldIconSprite_ele", true);
                        break;
                }

                GameObject equipObject = rootSpriteObject.FindChild("InfoItemEquipSprite");
                if (equipObject != null)
                {
                    equipObject.SetActive(isEquipped);
                }

                GameObject favoriteObject = rootSpriteObject.FindChild("InfoItemFavoriteSprite");
                if (favoriteObject != null)
                {
                    favoriteObject.SetActive(is_favorite);
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// 装備品アイテム一覧用ボタン群を生成
        /// </summary>
        public List<EquipButton> MakeEquipmentButtons(int equipCategoryNo, BrisanixLogicPlayerData playerData, LogicPlayerData.TmpBrisanixDecks deck)
        {
            // Creates one grid button per owned item of a category; categories 2 to 5 share the
            // armor collection and filter by armor type. The empty-list label is shown when the
            // input is rejected or no buttons were made. The caller registers the returned buttons
            // with the manager.
            var equipButtons = new List<EquipButton>();

            // Category values from 1 to one less than the number of enum names are accepted; 0 and
            // anything larger return an empty list.
            int equipmentCategoryMaxCount = System.Enum.GetNames(typeof(BrisanixEquipmentCategoryType)).Length;
            if (equipCategoryNo < 1 || equipCategoryNo >= equipmentCategoryMaxCount)
            {
                equipContainer.ChangeActive("EmptyEquipLabel", true);
                return equipButtons;
            }

            if (deck == null) { equipContainer.ChangeActive("EmptyEquipLabel", true); return equipButtons; }
            if (compGrid == null) { equipContainer.ChangeActive("EmptyEquipLabel", true); return equipButtons; }
            if (iconPrefab == null) { equipContainer.ChangeActive("EmptyEquipLabel", true); return equipButtons; }

            // The current weapon's master supplies the job type used below to enable or disable
            // armor buttons.
            var weaponMaster = Worker.WorkerMasterData.instance.equipmentMaster[playerData.brisanixEquipments.GetWeaponMasterID(deck.user_weapon_id)];

            if (equipCategoryNo == 7)
            {
                if (deck.gesture_id == 0)
                {
                    // 指定なしにする
                    deck.gesture_id = 1;
                }
                var gesturesMaster = Worker.WorkerMasterData.instance.gesturesMaster;
                if (gesturesMaster != null)
                {
                    foreach (var g in gesturesMaster)
                    {
                        var eqm = new EquipmentDescMaster();
                        eqm.atlas_name = g.Value.atlas_name;
                        eqm.sprite_name = g.Value.sprite_name;
                        eqm.id = 0;
                        eqm.attr = 0;
                        var inst = new LogicPlayerData.TmpBrisanixEquipments.Equipment();
                        inst.id = (ulong)g.Value.id;
                        inst.master_id = 0;
                        EquipButton compEquipButton = SetupEquipButton((BrisanixEquipmentCategoryType)equipCategoryNo, eqm, inst, g.Value.id == deck.gesture_id, true, compGrid);
                        equipButtons.Add(compEquipButton);
                    }

                }
            }

            // Weapon buttons are always enabled; changing to a weapon of another job goes through
            // the confirmation dialog in EquipAtCurrentDeck.
            if (equipCategoryNo == 1)
            {
                // weapon
                foreach (var instItem in playerData.brisanixEquipments.weapons.Values)
                {
                    EquipmentDescMaster equipmentMasterData = Worker.WorkerMasterData.instance.equipmentMaster[instItem.mst_weapon_id];
                    EquipButton compEquipButton = SetupEquipButton((BrisanixEquipmentCategoryType)equipCategoryNo, equipmentMasterData, instItem, MyPageDeckController.IsEquippedEquipment(deck, instItem.id), true, compGrid);
                    equipButtons.Add(compEquipButton);
                }
            }

            if (equipCategoryNo >= 2 && equipCategoryNo <= 5)
            {
                // armor
                foreach (var instItem in playerData.brisanixEquipments.armors.Values)
                {
                    EquipmentDescMaster equipmentMasterData = Worker.WorkerMasterData.instance.equipmentMaster[instItem.mst_armor_id];
                    // Armor type is the category minus 1. Example: category 2 (helmet) keeps
                    // armors with armor_type 1, and category 5 (boots) keeps type 4.
                    int armor_type = equipCategoryNo - 1;
                    if (armor_type != equipmentMasterData.armor_type)
                    {
                        continue;
                    }

                    // Armor the current weapon's job cannot wear is listed but disabled.
                    EquipButton compEquipButton = SetupEquipButton((BrisanixEquipmentCategoryType)equipCategoryNo, equipmentMasterData, instItem, MyPageDeckController.IsEquippedEquipment(deck, instItem.id), equipmentMasterData.CheckJobType(weaponMaster.job_type), compGrid);
                    equipButtons.Add(compEquipButton);
                }
            }

            if (equipCategoryNo == 6)
            {
                // accessory
                foreach (var instItem in playerData.brisanixEquipments.accessories.Values)
                {
                    EquipmentDescMaster equipmentMasterData = Worker.WorkerMasterData.instance.equipmentMaster[instItem.mst_accessory_id];
                    EquipButton compEquipButton = SetupEquipButton((BrisanixEquipmentCategoryType)equipCategoryNo, equipmentMasterData, instItem, MyPageDeckController.IsEquippedEquipment(deck, instItem.id), true, compGrid);
                    equipButtons.Add(compEquipButton);
                }
            }

            // Shows the empty label when nothing was created and hides it otherwise, so stale
            // state from the previous category is cleared.
            equipContainer.ChangeActive("EmptyEquipLabel", equipButtons.Count == 0);

            return equipButtons;
        }

        /// <summary>
        /// 装備品アイテム一覧用ボタン群を初期化(クリア)
        /// </summary>
        public void ClearEquipmentButtons()
        {
            // Walks the children from the last to the first because each DestroyImmediate removes
            // a child at once and shifts the later indices. Destroying immediately means the grid
            // is empty before new buttons are added in the same frame.
            if (compGrid != null)
            {
                for (int i = compGrid.transform.childCount - 1; i >= 0; i--)
                {
                    GameObject.DestroyImmediate(compGrid.transform.GetChild(i).gameObject);
                }
            }
        }

        /// <summary>
        /// Replaces the prefab's UIButton with an EquipButton and fills its sort values, badges and
        /// new mark. The default value label is attack for weapons, none for accessories and
        /// defence otherwise. Returns null when the info has no atlas or sprite name, or when the
        /// icon could not be created.
        /// </summary>
        private EquipButton SetupEquipButton(BrisanixEquipmentCategoryType equipCategoryNo, EquipmentDescMaster info, LogicPlayerData.TmpBrisanixEquipments.Equipment eq, bool isEquip, bool isEnable, UIGrid compGrid)
        {
            if (info.atlas_name != null && info.sprite_name != null)
            {
                UIButton uiButton = AddIcon(compGrid, info.atlas_name, info.sprite_name, info.id);
                if (uiButton != null)
                {
                    EquipButton compEquipButton = uiButton.gameObject.ReplaceComponent<UIButton, EquipButton>(uiButton);
                    int masterId = eq.master_id;
                    // Disabled buttons are still created and listed, so items the job cannot use
                    // remain visible.
                    compEquipButton.isEnabled = isEnable;
                    compEquipButton.Setup(equipCategoryNo, eq.id, masterId, new EquipmentSortValue(info, eq));
                    compEquipButton.SetEquipBadge(isEquip);
                    compEquipButton.SetFavoriteBadge(eq.is_favorite);
                    compEquipButton.SetAttributeBadge(info.attr, equipCategoryNo);
                    compEquipButton.SetNewMark(StoredNewEquipments.IsExistEquipment(eq.id));
                    switch (equipCategoryNo)
                    {
                        case BrisanixEquipmentCategoryType.WEAPON:
                            compEquipButton.defaultItemValueType = MyPageDeckController.EquipmentSortType.Atk;
                            break;
                        case BrisanixEquipmentCategoryType.ACCESSORY:
                            compEquipButton.defaultItemValueType = MyPageDeckController.EquipmentSortType.None;
                            break;
                        default:
                            compEquipButton.defaultItemValueType = MyPageDeckController.EquipmentSortType.Def;
                            break;
                    }

                    return compEquipButton;
                }
            }
            return null;
        }

        /// <summary>
        /// Instantiates the item prefab under the grid and treats the object that carries the
        /// BoxCollider as the button. The atlas is assigned only when it contains the named sprite,
        /// but the button is returned either way.
        /// </summary>
        private UIButton AddIcon(UIGrid compGrid, string atlasName, string spriteName, int masterID)
        {
            var go = NGUITools.AddChild(compGrid.gameObject, iconPrefab);
            var collider = go == null ? null : go.FindComponentAll<BoxCollider>();
            var buttonGo = collider == null ? null : collider.gameObject;
            UIButton button = null;
            if (buttonGo != null)
            {
                button = buttonGo.GetComponent<UIButton>();
                UIAtlas atlas = atlasCache.Search(atlasName);
                if (atlas != null)
                {
                    UISprite sprite = buttonGo.GetComponent<UISprite>();
                    if (sprite != null)
                    {
                        UISpriteData spriteData = atlas.GetSprite(spriteName);
                        if (spriteData != null)
                        {
                            sprite.atlas = atlas;
                            if (button != null)
                            {
                                button.normalSprite = spriteName;
                            }
                        }
                    }
                }
            }

            return button;
        }
    }

    /// <summary>
    /// A value-type pair; the default Equals compares both fields, which EquipmentSortInfos.Push
    /// relies on to skip unchanged values.
    /// </summary>
    public struct EquipmentSortInfo
    {
        public EquipmentSortType type;
        public bool isDesc;
        public EquipmentSortInfo(EquipmentSortType type, bool isDesc)
        {
            this.type = type;
            this.isDesc = isDesc;
        }
    }

    /// <summary>
    /// 装備の並び替え情報の直近の値を保持するクラス
    /// </summary>
    public class EquipmentSortInfos
    {
        /// <summary>
        /// The arrays are indexed by category value minus 1 and sized by the number of enum names,
        /// so they have one spare entry. Every entry starts as Kind, descending.
        /// </summary>
        private int categoryTypesLength = System.Enum.GetNames(typeof(BrisanixEquipmentCategoryType)).Length;

        private EquipmentSortInfo[] prev;
        private EquipmentSortInfo[] current;

        public EquipmentSortInfos()
        {
            prev = new EquipmentSortInfo[categoryTypesLength];
            current = new EquipmentSortInfo[categoryTypesLength];
            for (int i = 0; i < categoryTypesLength; ++i)
            {
                prev[i] = new EquipmentSortInfo(EquipmentSortType.Kind, true);
                current[i] = new EquipmentSortInfo(EquipmentSortType.Kind, true);
            }
        }

        public EquipmentSortInfo GetCurrent(BrisanixEquipmentCategoryType type)
        {
            // Category value 1 (weapon) reads index 0, and value 7 (spoof) reads index 6.
            return current[(int)type - 1];
        }

        /// <summary>
        /// Pushing a value equal to the current one changes nothing; otherwise the old current
        /// moves into prev.
        /// </summary>
        public void Push(BrisanixEquipmentCategoryType type, EquipmentSortInfo info)
        {
            if (current[(int)type - 1].Equals(info))
            {
                // 変化なし
                return;
            }
            prev[(int)type - 1] = current[(int)type - 1];
            current[(int)type - 1] = info;
        }
    }

    /// <summary>
    /// An immutable snapshot of the numbers the grid sorts on, stored on each EquipButton. After an
    /// item's favorite flag changes, RegisterFavorites builds a new one because the fields cannot
    /// be updated.
    /// </summary>
    public struct EquipmentSortValue
    {
        public readonly int equipLv;
        public readonly int maxEquipLv;
        public readonly int kind;
        public readonly int atk;
        public readonly int def;
        public readonly int attr;
        public readonly int attr_value;
        public readonly int equipment_cost;
        public readonly int tier;
        public readonly int masterID;
        public readonly ulong uniqueID;
        public readonly bool is_favorite;
        public readonly int bonus_param_count;

        public EquipmentSortValue(EquipmentDescMaster master, LogicPlayerData.TmpBrisanixEquipments.Equipment inst)
        {
            if (master.id <= 0)
            {
                // form <add equipment>
                this.equipLv = this.maxEquipLv = this.kind = this.atk = this.def = this.attr = this.attr_value = this.equipment_cost = this.tier = this.masterID = this.bonus_param_count = 0;
                this.uniqueID = 0ul;
                this.is_favorite = false;
            }
            else
            {
                // Attack, defence and attribute value are computed for the item's current level,
                // not taken from the master's base values.
                var baseLvParam = BrisanixGameCalc.CalcEquipmentLvParam(inst.lv, master.id);
                this.equipLv = inst.lv;
                this.maxEquipLv = master.max_lv;
                // Kind is the job type for weapons, the accessory type for accessories and the
                // armor type otherwise; it feeds the Kind sort and the armor slot choice in
                // EquipRecommendedItems.
                this.kind = (master.largeCategory == BrisanixEquipmentLargeCategory.Weapon) ? master.job_type :
                            (master.largeCategory == BrisanixEquipmentLargeCategory.Accessory) ? master.accessory_type : master.armor_type;
                this.atk = baseLvParam.atk;
                this.def = baseLvParam.def;
                this.attr = master.attr;
                this.attr_value = baseLvParam.attr_value;
                this.equipment_cost = master.equipment_cost;
                this.tier = master.tier;
                this.masterID = inst.master_id;
                this.uniqueID = inst.id;
                this.is_favorite = inst.is_favorite;
                // The bonus count is the length of the item's bonus array and drives the HasBonus
                // sort.
                this.bonus_param_count = inst.bonusParam.Length;
            }
        }

        /// <summary>
        /// Builds sort values from a master alone, as a level-1 item with the master's base stats,
        /// no unique ID and no bonuses.
        /// </summary>
        public EquipmentSortValue(EquipmentDescMaster master)
        {
            if (master.id <= 0)
            {
                // form <add equipment>
                this.equipLv = this.maxEquipLv = this.kind = this.atk = this.def = this.attr = this.attr_value = this.equipment_cost = this.tier = this.masterID = this.bonus_param_count = 0;
                this.uniqueID = 0ul;
                this.is_favorite = false;
            }
            else
            {
                this.equipLv = 1;
                this.maxEquipLv = master.max_lv;
                this.kind = (master.largeCategory == BrisanixEquipmentLargeCategory.Weapon) ? master.job_type :
                            (master.largeCategory == BrisanixEquipmentLargeCategory.Accessory) ? master.accessory_type : master.armor_type;
                this.atk = master.atk;
                this.def = master.def;
                this.attr = master.attr;
                this.attr_value = master.attr_value;
                this.equipment_cost = master.equipment_cost;
                this.tier = master.tier;
                this.masterID = master.id;
                this.uniqueID = 0ul;
                this.is_favorite = false;
                this.bonus_param_count = 0;
            }
        }
    }

    private DeckLabel currentDeckLabel;
    /// <summary>
    /// 0 means no category list is open; 1 to 7 are the category values used by ClickButton and
    /// MakeEquipmentButtons.
    /// </summary>
    private int currentCategoryNo;
    /// <summary>
    /// Unique ID of the item shown in the info window; ChangeEquipmentInfoActive(false) resets it
    /// to 0, which the favorite and teardown handlers treat as "nothing selected".
    /// </summary>
    private ulong currentInfoEquipUniqueID;
    private bool isOpenEquipContainer = false;

    private BrisanixLogicPlayerData brisanixPlayerData = null;
    /// <summary>
    /// A live reference into brisanixPlayerData.brisanixDecks, so edits here change the player data
    /// right away, before anything is sent to the server.
    /// </summary>
    private LogicPlayerData.TmpBrisanixDecks currentDeck = null;
    /// <summary>
    /// Clone of the deck taken when it is switched in, used by CancelDeck to restore the player
    /// data.
    /// </summary>
    LogicPlayerData.TmpBrisanixDecks beforeDeck = null;
    /// <summary>
    /// Set by every local edit; ApplyDeck sends the deck only while it is true and then clears it.
    /// </summary>
    private bool isChangeDeck = false;
    /// <summary>
    /// Polled by WaitApplyDeck; it is false only between sending the deck request and receiving its
    /// callback.
    /// </summary>
    private bool isApiRequestDone = false;
    /// <summary>
    /// Net favorite changes not yet sent. Toggling the same item twice removes its entry, so only
    /// real differences reach the server.
    /// </summary>
    private Dictionary<ulong, bool> changeFavoriteStatusList = new Dictionary<ulong, bool>();

    /// <summary>
    /// The latest computed stats per deck, refreshed by MakePlayer and sent in one request when the
    /// page closes.
    /// </summary>
    private Dictionary<DeckLabel, GameServer.Protocol.UserDecksSetInformations.Information> deckInformationCache = new Dictionary<DeckLabel, GameServer.Protocol.UserDecksSetInformations.Information>();

    private PlayerView playerView = new PlayerView();
    private PageView view = new PageView();

    private EquipButtonManager equipButtonManager = null;
    private EquipmentView equipView = new EquipmentView();

    private EquipmentSortInfos equipmentSortInfos = new EquipmentSortInfos();
    /// <summary>
    /// Per-category sort options, in the order the sort dialog lists them; the first entry is the
    /// default when nothing is stored. SPOOF has no entry and gets type None from
    /// GetSortInfoFromPlayerPrefs instead.
    /// </summary>
    private readonly EquipmentSortTypeListDic categoryToSortTypes = new EquipmentSortTypeListDic {
        { BrisanixEquipmentCategoryType.WEAPON, new EquipmentSortType[] { EquipmentSortType.Kind, EquipmentSortType.Atk, EquipmentSortType.EquipLV, EquipmentSortType.Date, EquipmentSortType.Favorite, EquipmentSortType.Rarelity, EquipmentSortType.EquipCost, EquipmentSortType.HasBonus } },
        { BrisanixEquipmentCategoryType.HELMET, new EquipmentSortType[] { EquipmentSortType.Def, EquipmentSortType.EquipLV, EquipmentSortType.Date, EquipmentSortType.Favorite, EquipmentSortType.Rarelity, EquipmentSortType.EquipCost, EquipmentSortType.HasBonus } },
        { BrisanixEquipmentCategoryType.BODYARMOR, new EquipmentSortType[] { EquipmentSortType.Def, EquipmentSortType.EquipLV, EquipmentSortType.Date, EquipmentSortType.Favorite, EquipmentSortType.Rarelity, EquipmentSortType.EquipCost, EquipmentSortType.HasBonus }},
        { BrisanixEquipmentCategoryType.GLOVE, new EquipmentSortType[] { EquipmentSortType.Def, EquipmentSortType.EquipLV, EquipmentSortType.Date, EquipmentSortType.Favorite, EquipmentSortType.Rarelity, EquipmentSortType.EquipCost, EquipmentSortType.HasBonus } },
        { BrisanixEquipmentCategoryType.BOOTS, new EquipmentSortType[] { EquipmentSortType.Def, EquipmentSortType.EquipLV, EquipmentSortType.Date, EquipmentSortType.Favorite, EquipmentSortType.Rarelity, EquipmentSortType.EquipCost, EquipmentSortType.HasBonus } },
        { BrisanixEquipmentCategoryType.ACCESSORY, new EquipmentSortType[] { EquipmentSortType.Kind, EquipmentSortType.Date, EquipmentSortType.Favorite, EquipmentSortType.Rarelity, EquipmentSortType.EquipCost, EquipmentSortType.HasBonus } },
    };
    /// <summary>
    /// Slot 0 is replaced with the user's chosen sort in SortEquipments. The remaining comparers
    /// follow in this order as fixed secondary keys for MultiKeyCompare, all descending.
    /// </summary>
    private Comparison<Transform>[] sortEquipmentsComparisons = new Comparison<Transform>[] {
        null, // current sort info holder
        MakeCustomComparer(new EquipmentSortInfo(EquipmentSortType.Kind, true)),
        MakeCustomComparer(new EquipmentSortInfo(EquipmentSortType.Rarelity, true)),
        MakeCustomComparer(new EquipmentSortInfo(EquipmentSortType.Atk, true)),
        MakeCustomComparer(new EquipmentSortInfo(EquipmentSortType.Def, true)),
        MakeCustomComparer(new EquipmentSortInfo(EquipmentSortType.HasBonus, true)),
        MakeCustomComparer(new EquipmentSortInfo(EquipmentSortType.Attribute, true)),
        MakeCustomComparer(new EquipmentSortInfo(EquipmentSortType.Date, true))
    };
    private TALDAREN.Utility.MultiKeyCompare<Transform> sortEquipmentsComparer = null;

    public static bool Check(DeckLabel deckLabel)
    {
        // Accepts only the four defined labels, 0 to 3.
        return ((int)deckLabel >= (int)DeckLabel.Attack1) && ((int)deckLabel < (int)DeckLabel.Num);
    }

    public static int GetIndex(DeckLabel deckLabel)
    {
        return (int)deckLabel;
    }

    public static int GetSlotID(DeckLabel deckLabel)
    {
        // Defence maps to slot 99 and the attack sets to index plus 1. Example: Attack1 is slot 1
        // and Attack3 is slot 3.
        return deckLabel == DeckLabel.Defence ? 99 : (int)deckLabel + 1;
    }

    public static DeckLabel GetDeckLabel(int slotID)
    {
        // Inverse of GetSlotID. Example: 99 gives Defence and 2 gives Attack2.
        return (DeckLabel)(slotID == 99 ? 3 : slotID - 1);
    }

    public static string GetDeckNameLabel(int deckIndex)
    {
        string[] labels = new string[] {
            "AboutUser_002_002",
            "AboutUser_002_003",
            "AboutUser_002_004",
            "AboutUser_002_005",
        };
        // An index outside 0 to 3 gives an empty key.
        if (deckIndex < 0 || deckIndex >= labels.Length)
        {
            return string.Empty;
        }
        return labels[deckIndex];
    }

    public static string GetTierNameLabel(int tier)
    {
        // Indexes Rarity.names directly by tier, so the tier must be within that array.
        return Rarity.names[tier];
    }

    private void Start()
    {
        this.useLabelControl = true;

        // The button manager is added once, as a component on this object, and gets a
        // back-reference so item clicks reach this controller.
        if (equipButtonManager == null)
        {
            equipButtonManager = this.gameObject.AddComponent<EquipButtonManager>();
            equipButtonManager.parent = this;
        }
    }

    public override void Undo()
    {
        // Back() runs only after the deck is applied. If the deck is over cost, WaitApplyDeck
        // shows an error and never calls back, so the page stays open.
        this.StartCoroutine(this.WaitApplyDeck(true, () => { Back(); }));
    }

    protected override void CloseCommon()
    {
        // Sends every cached deck stat in one request; the response is ignored and the cache is
        // cleared right away.
        if (this.deckInformationCache.Keys.Count > 0)
        {
            var req = new GameServer.Protocol.UserDecksSetInformations.Request();
            req.informations = new GameServer.Protocol.UserDecksSetInformations.Information[this.deckInformationCache.Keys.Count];
            int idx = 0;
            foreach (var item in this.deckInformationCache.Values)
            {
                req.informations[idx] = item;
                idx++;
            }
            BrisanixServiceManager.service.gsConnection.UserDecksSetInformations(req, (response, err) => { });
            this.deckInformationCache.Clear();
        }

        BrisanixQuestManager questManager = TALDAREN.SingletonMonoBehaviour<BrisanixQuestManager>.instance;
        if(null != questManager)
        {
            // デッキ編成終了クエスト
            questManager.CheckClearQuest(questManager.GetCompleteID_QuestType027(MyPageDeckController.GetSlotID(this.currentDeckLabel)));
        }

        // Removes the model, destroys the grid buttons and closes the info window before the base
        // close runs.
        RemovePlayer();
        TearDownEquipments();
        this.ChangeEquipmentInfoActive(false);
        beforeDeck = null;
        base.CloseCommon();
    }

    public override void OnBackPage()
    {
        // Rebuilds the model on return from a child page, because the skill button path removes it
        // before opening the skill page.
        this.MakePlayer();
        base.OnBackPage();
    }

    public override void OnExitFromChildPage()
    {
        this.CloseCommon();
        base.OnExitFromChildPage();
    }

    /// <summary>
    /// Dispatches by button name. Category buttons only set equipCategoryNo and
    /// isChangeEquipCategory, and the shared block after the switch performs the list change.
    /// Actions that leave the page or change deck set go through WaitApplyDeck first, so the
    /// current deck is saved.
    /// </summary>
    public override void ClickButton(UIButton uiButton)
    {
        if (uiButton == null)
        {
            return;
        }

        int equipCategoryNo = 0;
        var isChangeEquipCategory = false;
        // Every click is forwarded to the category tab helper before dispatch, whatever the
        // button.
        equipView.ClickButton(uiButton);

        switch (uiButton.name)
        {
            // header
            case "CloseButton":
                StartCoroutine(WaitApplyDeck(true, () => { Close(); }));
                break;
            case "BackButton":
                StartCoroutine(WaitApplyDeck(true, () => { Back(); }));
                break;

            // equipment category buttons
            case "Equip1Button":
                isChangeEquipCategory = true;
                equipCategoryNo = 1; // weapon
                break;
            case "Equip2Button":
                isChangeEquipCategory = true;
                equipCategoryNo = 2; // helmet
                break;
            case "Equip3Button":
                isChangeEquipCategory = true;
                equipCategoryNo = 3; // bodyArmor
                break;
            case "Equip4Button":
                isChangeEquipCategory = true;
                equipCategoryNo = 4; // glove
                break;
            case "Equip5Button":
                isChangeEquipCategory = true;
                equipCategoryNo = 5; // boots
                break;
            case "Equip6Button":
                isChangeEquipCategory = true;
                equipCategoryNo = 6; // accessory
                break;

            // skill button
            case "SkillButton":
                StartCoroutine(WaitApplyDeck(true, () =>
                {
                    RemovePlayer();
                    // The skill page is opened with the current deck's slot ID after the deck is
                    // saved and the model removed.
                    SingletonMonoBehaviour<BrisanixEditSkill_EditSkillPage2Controller>.instance.OpenDeck(currentDeck.deck_slot_id);
                }));
                break;

            // spoof button
            case "Equip7Button":
                isChangeEquipCategory = true;
                equipCategoryNo = 7; // spoof
                break;

            case "EquipFilterButton":
                // currentCategoryNo is cast to a category; with no category open (0) there is no
                // sort list, and the single-entry Kind fallback is offered.
                var equipmentSortType = (BrisanixEquipmentCategoryType)currentCategoryNo;
                var sortTypes = categoryToSortTypes.ContainsKey(equipmentSortType) ? categoryToSortTypes[equipmentSortType] : new EquipmentSortType[] { EquipmentSortType.Kind };
                var beforeInfo = equipmentSortInfos.GetCurrent(equipmentSortType);
                StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(
                    new BrisanixMyPageDeckSortDialog(sortTypes, equipView.sortTypeToText), true, (buttonName) =>
                {
                    int sortOdrNo = 0;
                    // The dialog returns the option's index as the button name. Example: "2" on
                    // the weapon list picks EquipLV. Non-numeric names such as a close button are
                    // ignored, and the current direction is kept.
                    if (int.TryParse(buttonName, out sortOdrNo))
                    {
                        EquipmentSortInfo afterInfo = new EquipmentSortInfo(sortTypes[sortOdrNo], beforeInfo.isDesc);
                        equipmentSortInfos.Push(equipmentSortType, afterInfo);
                        SortEquipments(afterInfo);
                        SaveSortInfoToPlayerPrefs(equipmentSortType, afterInfo);
                    }
                }));
                break;

            case "UpDownButton":
                var updownSortType = (BrisanixEquipmentCategoryType)currentCategoryNo;
                var currentInfo = equipmentSortInfos.GetCurrent(updownSortType);
                // Keeps the sort type and flips only the direction, then saves it.
                var nextInfo = new EquipmentSortInfo(currentInfo.type, !currentInfo.isDesc);
                equipmentSortInfos.Push(updownSortType, nextInfo);
                SortEquipments(nextInfo);
                SaveSortInfoToPlayerPrefs(updownSortType, nextInfo);
                break;

            // info
            case "InfoEquipButton":
                this.EquipAtCurrentDeck((BrisanixEquipmentCategoryType)currentCategoryNo, currentInfoEquipUniqueID);
                break;
            case "InfoFavoriteButton":
                this.RegisterFavorites();
                break;
            case "InfoTearDownButton":
                StartCoroutine(EquipApart(uiButton));
                break;

            case "MyPageEquipInfoBgSprite":
            case "InfoButton":
            case "BgButton":
            case "EquipBgDragContainer":
                this.ChangeEquipmentInfoActive(false);
                break;

            case "BagSprite":
                StartCoroutine(SingletonMonoBehaviour<ExtendBagProcess>.instance.Exec((result) =>
                {
                    UpdateBag();
                }));
                break;

            // Cycles the attack sets backwards: 1 goes to 3, 2 to 1, 3 to 2. Defence matches no
            // case and nothing happens. The current deck is saved first without leaving the page.
            case "AttackSetButton_L_Container":
                StartCoroutine(WaitApplyDeck(false, () =>
                {
                    switch (currentDeckLabel)
                    {
                        case DeckLabel.Attack1:
                            SwitchDeck(DeckLabel.Attack3);
                            break;
                        case DeckLabel.Attack2:
                            SwitchDeck(DeckLabel.Attack1);
                            break;
                        case DeckLabel.Attack3:
                            SwitchDeck(DeckLabel.Attack2);
                            break;
                    }
                }));
                break;
            // Cycles forwards: 1 goes to 2, 2 to 3, 3 to 1.
            case "AttackSetButton_R_Container":
                StartCoroutine(WaitApplyDeck(false, () =>
                {
                    switch (currentDeckLabel)
                    {
                        case DeckLabel.Attack1:
                            SwitchDeck(DeckLabel.Attack2);
                            break;
                        case DeckLabel.Attack2:
                            SwitchDeck(DeckLabel.Attack3);
                            break;
                        case DeckLabel.Attack3:
                            SwitchDeck(DeckLabel.Attack1);
                            break;
                    }
                }));
                break;

            case "GoodEquipSprite":
                // Rewrites the current deck in place, marks it changed and rebuilds the model and
                // the value labels.
                EquipRecommendedItems(this.brisanixPlayerData, currentDeck);
                this.isChangeDeck = true;
                MakePlayer();
                this.equipButtonManager.UpdateValueLabel();
                break;

            case "ButtonTweenSprite":
                // With no list open, this button opens the weapon list; otherwise it toggles the
                // list container.
                if (currentCategoryNo == 0)
                {
                    isChangeEquipCategory = true;
                    equipCategoryNo = 1;
                }
                else
                {
                    this.ChangeEquipmentContainerActive(!this.isOpenEquipContainer);
                }
                break;

            case "HelpSprite":
                var dialog = new CostInfoDialog();
                SingletonMonoBehaviour<DialogManager>.instance.StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(
                    dialog, false, (buttonName) => { }));
                break;
        }

        // Any category change closes the info window and opens the container. The grid is rebuilt
        // only when the category differs, so tapping the open category keeps the list and its
        // scroll position.
        if (isChangeEquipCategory)
        {
            this.ChangeEquipmentInfoActive(false);
            this.ChangeEquipmentContainerActive(true);

            if (this.currentCategoryNo != equipCategoryNo)
            {
                if (this.currentCategoryNo > 0)
                {
                    this.TearDownEquipments();
                    this.equipView.DeselectEquipCategory();
                }

                if (equipCategoryNo > 0)
                {
                    this.SetupEquipments(equipCategoryNo);

                    if (this.equipView.compScrollView != null && this.equipView.compGrid != null)
                    {
                        // Scrolls the new list back to its start relative to the drag container.
                        this.equipView.compScrollView.ResetPositionPlus(this.equipView.compGrid, "EquipBgDragContainer");
                    }

                    this.equipView.SelectEquipCategory((BrisanixEquipmentCategoryType)equipCategoryNo);
                }
            }

            this.currentCategoryNo = equipCategoryNo;
        }
    }

    /// <summary>
    /// Order matters: player data is loaded before GetDeck, the views are initialised before any
    /// drawing, and the saved sort preferences are pushed before SwitchDeck builds the player.
    /// </summary>
    public void OpenDeck(DeckLabel deckLabel)
    {
        this.Open();
        BrisanixJobManager.instance.UpdateJobState();

        playerView.Init();
        this.isButtonEnable = true;

        if (this.equipButtonManager != null)
        {
            this.equipButtonManager.isButtonEnable = true;
        }

        this.brisanixPlayerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();

        this.currentDeckLabel = deckLabel;
        this.currentDeck = this.GetDeck(deckLabel);
        this.currentCategoryNo = 0;

        this.view.Init(this);
        this.equipView.Init(this);

        UIButton manipBtn = GetUIButton("CharacterManipulateButton");
        // The plain UIButton is replaced by the manipulate-area subclass only once; later opens
        // find the subclass already in place.
        if (manipBtn != null && (manipBtn as CharacterManipulateButton) == null)
        {
            RemoveButton("CharacterManipulateButton");
            CharacterManipulateButton manipButton = manipBtn.gameObject.ReplaceComponent<UIButton, CharacterManipulateButton>(manipBtn);
            manipButton.Setup(playerView.playerGen);
        }

        this.ChangeEquipmentInfoActive(false);
        this.ChangeEquipmentContainerActive(false);

        // Restores each category's saved sort choice from PlayerPrefs.
        foreach (var categoryNo in new BrisanixEquipmentCategoryType[]{
            BrisanixEquipmentCategoryType.WEAPON,
            BrisanixEquipmentCategoryType.HELMET,
            BrisanixEquipmentCategoryType.BODYARMOR,
            BrisanixEquipmentCategoryType.GLOVE,
            BrisanixEquipmentCategoryType.BOOTS,
            BrisanixEquipmentCategoryType.ACCESSORY,
            BrisanixEquipmentCategoryType.SPOOF}) {
            equipmentSortInfos.Push(categoryNo, GetSortInfoFromPlayerPrefs(categoryNo));
        }

        UIButton uiButton = GetUIButton("Equip7Button");
        if (uiButton != null)
        {
            // The spoof tab is hidden for the defence deck.
            uiButton.gameObject.SetActive(deckLabel != DeckLabel.Defence);
        }

        this.SwitchDeck(deckLabel);
    }

    /// <summary>
    /// Replaces the current deck and resets isChangeDeck without sending anything, so callers apply
    /// pending edits first; the button handlers do this through WaitApplyDeck. Invalid labels are
    /// ignored.
    /// </summary>
    private void SwitchDeck(DeckLabel deckLabal)
    {
        if (Check(deckLabal))
        {
            this.currentDeckLabel = deckLabal;
            this.currentDeck = this.GetDeck(deckLabal);
            isChangeDeck = false;
            beforeDeck = null;
            if (currentDeck != null)
            {
                // The clone keeps the deck as it was on entry, so CancelDeck can restore it later.
                beforeDeck = currentDeck.Clone();
            }
            view.UpdateDeckLabelInfo(deckLabal);

            if (brisanixPlayerData == null)
            {
                return;
            }

            playerView.ResetRotate();
            MakePlayer();
            this.equipButtonManager.UpdateValueLabel();
        }
    }

    /// <summary>
    /// Rebuilds the model from the current deck, refreshes every panel, then caches the resulting
    /// stats under the current label; the cache keeps only the latest stats per deck.
    /// </summary>
    public void MakePlayer()
    {
        playerView.Make(brisanixPlayerData, currentDeck);
        UpdatePlayerInfo();

        if (playerView.playerGen.GetCharacterStatus() != null)
        {
            var information = ConvertUserDecksInformation(GetSlotID(this.currentDeckLabel), playerView.playerGen.GetCharacterStatus());

            this.deckInformationCache[this.currentDeckLabel] = information;
        }
    }

    public void RemovePlayer()
    {
        playerView.Remove();
    }

    /// <summary>
    /// All panels refresh together, and only when both the player data and a character status
    /// exist.
    /// </summary>
    private void UpdatePlayerInfo()
    {
        if (this.brisanixPlayerData == null)
        {
            return;
        }

        if (playerView.playerGen != null)
        {
            CharacterStatus statusData = playerView.playerGen.GetCharacterStatus();
            if (statusData != null)
            {
                view.ShowPlayerInfo(this.brisanixPlayerData, statusData, this.currentDeck);
                view.ShowBonusParameters(this.brisanixPlayerData, this.currentDeck);
                view.UpdateSkillIcon(this.currentDeck.active_skill_ids);
                view.UpdateBag(this.brisanixPlayerData);
                equipView.UpdateEquipCategoryButton(this.brisanixPlayerData.GetJobType(GetSlotID(currentDeckLabel)), this.brisanixPlayerData.brisanixEquipments,
                                                    this.currentDeck);
            }
        }
    }

    private void UpdateBag()
    {
        view.UpdateBag(this.brisanixPlayerData);
    }

    /// <summary>
    /// Returns null for missing player data or an invalid label.
    /// </summary>
    private LogicPlayerData.TmpBrisanixDecks GetDeck(DeckLabel deckLabel)
    {
        if (this.brisanixPlayerData == null)
        {
            return null;
        }

        if (Check(deckLabel) == false)
        {
            return null;
        }

        // brisanixDecks is indexed by DeckLabel: 0 to 2 are attack sets and 3 is Defence.
        return this.brisanixPlayerData.brisanixDecks[GetIndex(deckLabel)];
    }

    private void SetDeck(DeckLabel deckLabel, LogicPlayerData.TmpBrisanixDecks newDeck)
    {
        if (this.brisanixPlayerData == null)
        {
            return;
        }

        if (Check(deckLabel) == false)
        {
            return;
        }

        // Stores a clone, so the saved deck object is not the one passed in.
        this.brisanixPlayerData.brisanixDecks[GetIndex(deckLabel)] = newDeck.Clone();
    }

    private void ApplyDeck()
    {
        var request = new GameServer.Protocol.UserDecksEquip.Request();

        // Setting the flag before the early returns lets WaitApplyDeck's wait loop finish when
        // nothing is sent; it becomes false only once a request is actually made.
        this.isApiRequestDone = true; // 念のためリクエスト送信前に先に済ませる
        if (!this.isChangeDeck)
        {
            return;
        }

        if (this.currentDeck == null)
        {
            return;
        }

        // The request carries every slot of the current deck, not just the changed one.
        request.deck_slot_id = GetSlotID(this.currentDeckLabel);
        request.user_weapon_id = this.currentDeck.user_weapon_id;
        request.hlm_user_armor_id = this.currentDeck.hlm_user_armor_id;
        request.bda_user_armor_id = this.currentDeck.bda_user_armor_id;
        request.glv_user_armor_id = this.currentDeck.glv_user_armor_id;
        request.bts_user_armor_id = this.currentDeck.bts_user_armor_id;
        request.user_accessory_id = this.currentDeck.user_accessory_id;
        request.active_skill_ids = this.currentDeck.active_skill_ids;
        request.gesture_id = this.currentDeck.gesture_id;
        request.time = TALDAREN.Clock.instance.GetTime();

        this.isApiRequestDone = false;
        BrisanixServiceManager.service.gsConnection.UserDecksEquip(request, (response, err) =>
        {
            this.isApiRequestDone = true;
        });
        // The flag is cleared when the request is sent, not when it succeeds.
        this.isChangeDeck = false;
    }

    /// <summary>
    /// Restores the clone only when edits were made since the switch.
    /// </summary>
    void CancelDeck()
    {
        if (isChangeDeck && beforeDeck != null)
        {
            SetDeck(this.currentDeckLabel, beforeDeck);
        }
    }

    /// <summary>
    /// Yields every frame until the callback runs; the local active slot changes only when the
    /// server reports success.
    /// </summary>
    public IEnumerator RequestChangeDeck(int deckSlotID)
    {
        bool finish = false;
        var request = new GameServer.Protocol.UserDecksChangeSlot.Request();
        request.deck_slot_id = deckSlotID;
        BrisanixServiceManager.service.gsConnection.UserDecksChangeSlot(request, (response, err) =>
        {
            if ((int)err == (int)AsyncRequestError.Success)
            {
                this.brisanixPlayerData.deck_slot_id = deckSlotID;
            }
            finish = true;
        });

        while (!finish)
        {
            yield return null;
        }
    }

    private void ChangeEquipmentInfoActive(bool b)
    {
        equipView.ChangeEquipmentInfoActive(b);

        // Closing the window also clears the selected item, so favorite and teardown actions have
        // no target until another item is opened.
        if (b == false)
        {
            this.currentInfoEquipUniqueID = 0;
        }
    }

    private void ChangeEquipmentContainerActive(bool b)
    {
        equipView.ChangeEquipmentContainerActive(b);

        // Keeps the open state so the toggle button can invert it.
        this.isOpenEquipContainer = b;
    }

    /// <summary>
    /// Shows the job-change confirmation. On OK it swaps the weapon, marks the deck changed and
    /// loads the skill set cached for the new job. When the cache has nothing usable, it builds the
    /// recommended set and caches it. Any other button only plays a sound.
    /// </summary>
    public IEnumerator ChangeJobConfirmDialog(ulong beforeID, ulong nextID)
    {
        string title = LocalizeManager.Get("AboutUser_008_001");
        string body = LocalizeManager.Get("AboutUser_008_002");
        var dialog = new BrisanixYesNoDialogS(title, body);
        var okButton = dialog.dialogGameObject.FindComponentAll<UIButton>("OKButton");
        if (okButton != null)
        {
            okButton.enableBrisanixSound = false;
        }

        bool useMaskButton = true;
        yield return StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(
            dialog, useMaskButton, (buttonName) =>
        {
            switch (buttonName)
            {
                case "OKButton":
                    this.isChangeDeck = true;
                    if (this.currentDeck != null)
                    {
                        this.currentDeck.user_weapon_id = nextID;
                        int slotID = MyPageDeckController.GetSlotID(this.currentDeckLabel);
                        int jobType = this.brisanixPlayerData.GetJobType(slotID);
                        int[] recommendedSkills = MyPageSkillSetCache.instance.Resotre(slotID, (BrisanixJobType)jobType);
                        // A cached set counts as empty when it is null or all zeros. Example:
                        // {0,0,0,0} is replaced by the recommended skills.
                        if (recommendedSkills == null || !new List<int>(recommendedSkills).Exists((skillId) => skillId != 0))
                        {
                            recommendedSkills = GetRecommendedSkills((BrisanixJobType)jobType, this.currentDeckLabel);
                            MyPageSkillSetCache.instance.Store(slotID, (BrisanixJobType)jobType, recommendedSkills);
                        }
                        this.currentDeck.active_skill_ids = recommendedSkills;
                    }
                    MakePlayer();
                    this.equipButtonManager.UpdateValueLabel();
                    BrisanixSoundManager.se.Play(Brisanix.SE.ID_186);
                    break;
                default:
                    BrisanixSoundManager.se.Play(Brisanix.SE.ID_001);
                    break;
            }
        }));
    }

    private IEnumerator CantEquipApartNoticeDialog(ulong equipUniqueID)
    {
        string title = LocalizeManager.Get("AboutUser_017_001");
        string body = LocalizeManager.Get("AboutUser_017_002");
        DialogManager.DialogBase dialog = new BrisanixConfirmDialogS(title, body);
        yield return StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, true, (buttonName) =>
        {

        }));
    }

    private IEnumerator EquipApartConfirmDialog(ulong equipUniqueID)
    {
        // Equipped items (in any deck) and favorites are refused without a dialog.
        if (IsEquippedEquipment(this.brisanixPlayerData, equipUniqueID) || IsFavoriteEquipment(this.brisanixPlayerData, equipUniqueID))
        {
            yield break;
        }

        var masterID = this.brisanixPlayerData.brisanixEquipments.GetMasterID(equipUniqueID);
        var materialID = SingletonMonoBehaviour<BrisanixForgeManager>.instance.GetMaterialID(masterID);

        string title = string.Empty;
        string body = string.Empty;

        int materialId = SingletonMonoBehaviour<BrisanixForgeManager>.instance.GetMaterialID(masterID);
        int getNum = 1;
        // The message depends on the stored amount of the material this item gives: below
        // capacity, the dialog says one will be gained; at capacity, a different message is used.
        if (SingletonMonoBehaviour<BrisanixForgeManager>.instance.materials[materialId].num < BrisanixForgeManager.MaterialCapacity)
        {
            title = LocalizeManager.Get("Forging_007_001");
            string sBody1 = "Forging_007_002";
            var args = new System.Collections.ArrayList();
            args.Add(SingletonMonoBehaviour<BrisanixForgeManager>.instance.materials[materialID].localizeNameAndTier);
            args.Add(getNum);
            body = LocalizeManager.Get(sBody1, args);
        }
        else
        {
            title = LocalizeManager.Get("Forging_008_001");
            string sBody = "Forging_008_002";
            var args = new System.Collections.ArrayList();
            args.Add(SingletonMonoBehaviour<BrisanixForgeManager>.instance.materials[materialID].localizeNameAndTier);
            body = LocalizeManager.Get(sBody,args);
        }
        // The gem amount is read before the request, because the item is removed locally
        // afterwards.
        int breakdownGem = BrisanixBonusParameterManager.instance.GetBreakdownBonusGem(equipUniqueID);

        DialogManager.DialogBase dialog = new BrisanixForge_ForgingApartEquipmentDialog(SingletonMonoBehaviour<BrisanixForgeManager>.instance.GetMaterialID(masterID), breakdownGem, title, body);
        bool isOk = false;

        yield return StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, true, (buttonName) =>
        {
            switch (buttonName)
            {
                case "CloseButton":
                    isOk = false;
                    break;
                case "CancelButton":
                    isOk = false;
                    break;
                case "OKButton":
                    isOk = true;
                    break;
            }
        }));

        if (isOk)
        {
            bool didApply = false;
            // The deck is applied before the breakdown is requested; if the cost check blocks the
            // apply, the breakdown is cancelled.
            yield return StartCoroutine(this.WaitApplyDeck(false, () =>
            {
                didApply = true;
            }));
            if (!didApply)
            {
                yield break;
            }

            BrisanixGameSystemManager.instance.StartLoadSpinner(true);
            GameServer.Protocol.UserEquipmentsApart.Response result = null;
            yield return StartCoroutine(RequestEquipApart(equipUniqueID, response => { if (response != null) { result = response; } }));
            if (result != null)
            {
                // The server's material counts overwrite the local ones instead of being added to
                // them.
                foreach (var item in result.user_materials)
                {
                    SingletonMonoBehaviour<BrisanixForgeManager>.instance.materials[item.material_id].SetNum(item.num);
                }

                LogicPlayerData player = LogicDataBase.instance.GetPlayerData();
                player.AddGem(GemType.Free, breakdownGem);

                this.brisanixPlayerData.brisanixEquipments.Remove(equipUniqueID);
            }
            BrisanixGameSystemManager.instance.StopLoadSpinner();

            yield return StartCoroutine(BreakdownGemDialog(breakdownGem));
        }
    }

    private IEnumerator BreakdownGemDialog(int breakdownGem)
    {
        // A zero gem amount shows no dialog.
        if (breakdownGem == 0)
        {
            yield break;
        }
        DialogManager.DialogBase dialog = new BrisanixForge_GemDialog(breakdownGem);
        yield return StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, true, (btn) => { }));
    }

    private static IEnumerator RequestEquipApart(ulong equipUniqueID, System.Action<GameServer.Protocol.UserEquipmentsApart.Response> callback)
    {
        bool finish = false;
        var request = new GameServer.Protocol.UserEquipmentsApart.Request();
        request.user_equipment_ids = new ulong[] { equipUniqueID };
        BrisanixServiceManager.service.gsConnection.UserEquipmentsApart(request, (GameServer.Protocol.UserEquipmentsApart.Response response, AsyncRequestError err) =>
        {
            if (callback != null)
            {
                // Passes null to the callback on any error, so callers only need to check for
                // null.
                callback((err == AsyncRequestError.Success) ? response : null);
            }
            finish = true;
        });

        while (!finish)
        {
            yield return null;
        }
    }

    /// <summary>
    /// An item equipped in any deck only gets a notice. Otherwise the confirmation runs, and then
    /// the list is rebuilt whatever the choice. The yield between destroying and rebuilding gives
    /// one frame before the new buttons are made.
    /// </summary>
    private IEnumerator EquipApart(UIButton button)
    {
        if (IsEquippedEquipment(this.brisanixPlayerData, this.currentInfoEquipUniqueID))
        {
            yield return StartCoroutine(CantEquipApartNoticeDialog(this.currentInfoEquipUniqueID));
            yield break;
        }
        if (this.currentInfoEquipUniqueID != 0)
        {
            yield return StartCoroutine(EquipApartConfirmDialog(this.currentInfoEquipUniqueID));
        }
        BrisanixGameSystemManager.instance.StartLoadSpinner(true);
        TearDownEquipments();
        yield return null;
        SetupEquipments(this.currentCategoryNo);
        ChangeEquipmentInfoActive(false);
        yield return null;
        UpdateBag();
        BrisanixGameSystemManager.instance.StopLoadSpinner();
    }

    static IEnumerator RequestRegisterFavorites(ulong[] favorites, ulong[] unfavorites, System.Action<AsyncRequestError> callback)
    {
        // With both lists empty no request is made, and the callback runs at once with Success.
        if (favorites.Length > 0 || unfavorites.Length > 0)
        {
            bool finish = false;
            GameServer.Protocol.UserEquipmentsSetFavorites.Request request = new GameServer.Protocol.UserEquipmentsSetFavorites.Request();
            request.favorites_user_equipment_ids = favorites;
            request.unfavorites_user_equipment_ids = unfavorites;
            BrisanixServiceManager.service.gsConnection.UserEquipmentsSetFavorites(request,
                (GameServer.Protocol.UserEquipmentsSetFavorites.Response response, AsyncRequestError err) =>
            {
                finish = true;
                if (callback != null)
                {
                    callback(err);
                }
            });

            while (!finish)
            {
                yield return null;
            }
        }
        else
        {
            // コールバックが必ず呼ばれるようにしたいので仕方なく・・・
            if (callback != null)
            {
                callback(AsyncRequestError.Success);
            }
        }
    }

    /// <summary>
    /// Toggles the flag locally, then refreshes the info window and the button's sort value. The
    /// change is recorded for the next WaitApplyDeck instead of being sent now.
    /// </summary>
    private void RegisterFavorites()
    {
        if (this.currentInfoEquipUniqueID != 0)
        {
            bool? newStatus = null;
            LogicPlayerData.TmpBrisanixEquipments.Equipment equipment = this.brisanixPlayerData.brisanixEquipments.GetEquipment(this.currentInfoEquipUniqueID);
            if (equipment != null)
            {
                equipment.is_favorite = !equipment.is_favorite;
                newStatus = equipment.is_favorite;

                this.ShowEquipmentInfo(equipment);

                EquipButton targetButton = this.equipButtonManager.Find(this.currentInfoEquipUniqueID);
                if(targetButton != null){
                    // EquipmentSortValue is immutable, so a new one is built to reflect the
                    // changed favorite flag.
                    targetButton.sortValue = new EquipmentSortValue(Worker.WorkerMasterData.instance.equipmentMaster[equipment.master_id], equipment);
                }
            }

            if (newStatus != null)
            {
                // First toggle adds the new state, and a second toggle cancels it. Example: on
                // then off leaves no entry and sends nothing.
                if (this.changeFavoriteStatusList.ContainsKey(this.currentInfoEquipUniqueID) == false)
                {
                    this.changeFavoriteStatusList.Add(this.currentInfoEquipUniqueID, (System.Boolean)newStatus);
                }
                else
                {
                    this.changeFavoriteStatusList.Remove(this.currentInfoEquipUniqueID);
                }

                var targetButton = this.equipButtonManager.Find(this.currentInfoEquipUniqueID);
                if (targetButton != null)
                {
                    targetButton.SetFavoriteBadge((System.Boolean)newStatus);
                }
            }
        }
    }

    /// <summary>
    /// Steps in order: cost check, saving the stored new-equipment data when leaving, sending the
    /// deck and waiting, sending favorites, then the active-slot change and the callback. An
    /// over-cost deck shows an error and stops before any request, and the callback is not called.
    /// </summary>
    private IEnumerator WaitApplyDeck(bool isLeaveDeckPage, System.Action didChangeCallback)
    {
        if (MyPageDeckController.GetDeckEquipCost(this.brisanixPlayerData, this.currentDeck) > this.brisanixPlayerData.maxEquipmentCost)
        {
            // コストオーバー時はエラー
            string title = LocalizeManager.Get("AboutUser_022_001");
            string body = LocalizeManager.Get("AboutUser_022_002");
            var dialog = new CostInfoDialog(title, body);
            StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(
                dialog, true, (buttonName) => { }));
            yield break;
        }

        BrisanixGameSystemManager.instance.StartLoadSpinner(true);

        if (isLeaveDeckPage)
        {
            StoredNewEquipments.Save();
        }

        // RequestDoneまで待つ
        this.ApplyDeck();
        // Polls every frame until ApplyDeck's callback, or at once when ApplyDeck sent nothing.
        while (this.isApiRequestDone == false) { yield return null; }

        var favorites = new List<ulong>(changeFavoriteStatusList.Count);
        var unfavorites = new List<ulong>(changeFavoriteStatusList.Count);
        foreach (var pair in changeFavoriteStatusList)
        {
            (pair.Value ? favorites : unfavorites).Add(pair.Key);
        }

        yield return StartCoroutine(MyPageDeckController.RequestRegisterFavorites(favorites.ToArray(), unfavorites.ToArray(), (err) =>
        {
            // Pending favorites are cleared whatever the result.
            changeFavoriteStatusList.Clear();
        }));

        // Only attack decks become the active slot. The server is told only when leaving the page,
        // while switching attack sets updates the local value only. Example: slot 1 active,
        // editing Attack2 and closing sends slot 2.
        if ((this.brisanixPlayerData.deck_slot_id != GetSlotID(this.currentDeckLabel))
            && (this.currentDeckLabel != DeckLabel.Defence))
        {
            if (isLeaveDeckPage)
            {
                yield return StartCoroutine(RequestChangeDeck(GetSlotID(this.currentDeckLabel)));
            }
            this.brisanixPlayerData.deck_slot_id = GetSlotID(this.currentDeckLabel);
        }

        BrisanixGameSystemManager.instance.StopLoadSpinner();

        if (didChangeCallback != null)
        {
            didChangeCallback();
        }
    }

    /// <summary>
    /// 装備品を押した時の処理。
    /// - 着せ替え装備 … 即時装着処理を行う
    /// - 装備品 … 詳細ウィンドウ表示 or 詳細ウィンドウ閉じる
    /// </summary>
    /// <param name="eqButton">UIButton.</param>
    public void ClickItem(EquipButton eqButton)
    {
        // Spoof items are applied on tap. For other items, a tap on the open item closes the info
        // window, and a tap on another item opens its details and clears its new mark.
        BrisanixSoundManager.se.Play(Brisanix.SE.ID_001);

        if (eqButton.equipmentCategoryType == BrisanixEquipmentCategoryType.SPOOF)
        {
            // 着せ替え装備はタップしたらすぐ装着して装備画面を閉じる
            equipView.UpdateEquipBadge((BrisanixEquipmentCategoryType)currentCategoryNo, this.brisanixPlayerData.brisanixEquipments);
            EquipAtCurrentDeck(eqButton.equipmentCategoryType, eqButton.uniqueID);
        }
        else
        {
            if (currentInfoEquipUniqueID == eqButton.uniqueID)
            {
                ChangeEquipmentInfoActive(false);
                currentInfoEquipUniqueID = 0;
            }
            else
            {
                ChangeEquipmentInfoActive(true);
                // The unique ID is set after ChangeEquipmentInfoActive(true), since closing the
                // window resets it to 0.
                currentInfoEquipUniqueID = eqButton.uniqueID;
                this.ShowEquipmentInfo(this.brisanixPlayerData.brisanixEquipments.GetEquipment(this.currentInfoEquipUniqueID));

                // 詳細を開くと、NEWアイコンがなくなるようにする
                eqButton.SetNewMark(false);
                // The new mark is removed both on the button and from the stored list, and the
                // category badge count is recomputed.
                StoredNewEquipments.RemoveEquipment(eqButton.uniqueID);

                equipView.UpdateEquipBadge((BrisanixEquipmentCategoryType)currentCategoryNo, this.brisanixPlayerData.brisanixEquipments);
            }
        }
    }

    /// <summary>
    /// 装備品を長押しした時の処理。NEWマークを消して装着する
    /// </summary>
    public void StartLongPressItem(EquipButton eqButton)
    {
        // 長押ししたらNEWアイコンを消す
        eqButton.SetNewMark(false);
        // A long press clears the new mark and equips at once, without opening the info window.
        StoredNewEquipments.RemoveEquipment(eqButton.uniqueID);
        equipView.UpdateEquipBadge((BrisanixEquipmentCategoryType)currentCategoryNo, this.brisanixPlayerData.brisanixEquipments);

        EquipAtCurrentDeck(eqButton.equipmentCategoryType, eqButton.uniqueID);
    }

    /// <summary>
    /// Changes one slot of the current deck and marks it changed. Armor and accessory taps toggle:
    /// tapping the equipped item sets its slot to 0. A weapon cannot be unequipped. A weapon of
    /// another job opens the confirmation dialog, which applies the change itself, and no rebuild
    /// happens here.
    /// </summary>
    public void EquipAtCurrentDeck(BrisanixEquipmentCategoryType equipmentCategoryType, ulong uniqueID)
    {
        if (this.currentDeck == null)
        {
            return;
        }

        this.ChangeEquipmentInfoActive(false);

        ulong? replaceable = null;
        ulong? replacement = null;
        bool isReplace = false;
        bool isJobTypeChangeDialogShow = false;
        switch (equipmentCategoryType)
        {
            case BrisanixEquipmentCategoryType.WEAPON:
                // Tapping the weapon already equipped does nothing.
                if (this.currentDeck.user_weapon_id != uniqueID)
                {
                    // 職種変更チェック
                    var nowJob = this.brisanixPlayerData.GetJobType_(GetIndex(this.currentDeckLabel));
                    var changeJobId = this.brisanixPlayerData.brisanixEquipments.GetWeaponMasterID(uniqueID);
                    var changeMaster = Worker.WorkerMasterData.instance.weaponMaster[changeJobId];
                    var changeJob = changeMaster.job_type;
                    if (nowJob != changeJob)
                    {
                        StartCoroutine(ChangeJobConfirmDialog(this.currentDeck.user_weapon_id, uniqueID));
                        isJobTypeChangeDialogShow = true;
                        break;
                    }
                    else
                    {
                        // replaceable and replacement record the old and new IDs.
                        replaceable = this.currentDeck.user_weapon_id;
                        replacement = uniqueID;

                        this.currentDeck.user_weapon_id = (System.UInt64)replacement;
                        this.isChangeDeck = true;
                        isReplace = true;
                    }
                }
                break;
            case BrisanixEquipmentCategoryType.HELMET:
                replaceable = this.currentDeck.hlm_user_armor_id;
                this.isChangeDeck = true;
                isReplace = true;
                if (this.currentDeck.hlm_user_armor_id != uniqueID)
                {
                    this.currentDeck.hlm_user_armor_id = uniqueID;
                    replacement = uniqueID;
                }
                else
                {
                    this.currentDeck.hlm_user_armor_id = 0;
                    replacement = 0;
                }
                break;
            case BrisanixEquipmentCategoryType.BODYARMOR:
                replaceable = this.currentDeck.bda_user_armor_id;
                this.isChangeDeck = true;
                isReplace = true;
                if (this.currentDeck.bda_user_armor_id != uniqueID)
                {
                    this.currentDeck.bda_user_armor_id = uniqueID;
                    replacement = uniqueID;
                }
                else
                {
                    this.currentDeck.bda_user_armor_id = 0;
                    replacement = 0;
                }
                break;
            case BrisanixEquipmentCategoryType.GLOVE:
                replaceable = this.currentDeck.glv_user_armor_id;
                this.isChangeDeck = true;
                isReplace = true;
                if (this.currentDeck.glv_user_armor_id != uniqueID)
                {
                    this.currentDeck.glv_user_armor_id = uniqueID;
                    replacement = uniqueID;
                }
                else
                {
                    this.currentDeck.glv_user_armor_id = 0;
                    replacement = 0;
                }
                break;
            case BrisanixEquipmentCategoryType.BOOTS:
                replaceable = this.currentDeck.bts_user_armor_id;
                this.isChangeDeck = true;
                isReplace = true;
                if (this.currentDeck.bts_user_armor_id != uniqueID)
                {
                    this.currentDeck.bts_user_armor_id = uniqueID;
                    replacement = uniqueID;
                }
                else
                {
                    this.currentDeck.bts_user_armor_id = 0;
                    replacement = 0;
                }
                break;
            case BrisanixEquipmentCategoryType.ACCESSORY:
                replaceable = this.currentDeck.user_accessory_id;
                this.isChangeDeck = true;
                isReplace = true;
                if (this.currentDeck.user_accessory_id != uniqueID)
                {
                    this.currentDeck.user_accessory_id = uniqueID;
                    replacement = uniqueID;
                }
                else
                {
                    this.currentDeck.user_accessory_id = 0;
                    replacement = 0;
                }
                break;
            case BrisanixEquipmentCategoryType.SPOOF:
                // The unique ID of a spoof button is the gesture id; the panels are refreshed only
                // when it differs.
                if (this.currentDeck.gesture_id != (int)uniqueID)
                {
                    this.isChangeDeck = true;
                    this.currentDeck.gesture_id = (int)uniqueID;
                    this.equipButtonManager.UpdateValueLabel();
                    this.UpdatePlayerInfo();
                }
                // なが押し中も見れるように
                if (this.playerView.playerGen != null)
                {
                    this.playerView.playerGen.SetAppealMotion(this.currentDeck.gesture_id);
                }
                break;
            default:
                break;
        }

        // The sound plays whenever isChangeDeck is set, including edits made before this call,
        // except when the job dialog is pending.
        if (this.isChangeDeck && !isJobTypeChangeDialogShow)
        {
            BrisanixSoundManager.se.Play(Brisanix.SE.ID_186);
        }
        // Spoof changes refreshed the panels above without rebuilding the model; every other
        // applied change rebuilds it.
        if (isReplace)
        {
            this.MakePlayer();
            this.equipButtonManager.UpdateValueLabel();
        }
    }

    private void ShowEquipmentInfo(LogicPlayerData.TmpBrisanixEquipments.Equipment equipment)
    {
        // The category comes from the open list, so it matches the item only while that list is
        // shown.
        this.equipView.SetupEquipmentInfoWindow(this.brisanixPlayerData, this.currentDeck, (BrisanixEquipmentCategoryType)this.currentCategoryNo, equipment);
    }

    private void SetupEquipments(int equipCategoryNo)
    {
        // Buttons are registered and the manager's category is set before sorting, because
        // SortEquipments returns early when the manager has no category.
        var equipButtons = this.equipView.MakeEquipmentButtons(equipCategoryNo, this.brisanixPlayerData, this.currentDeck);
        foreach (var button in equipButtons)
        {
            equipButtonManager.AddButton(button);
        }
        this.equipButtonManager.equipmentCategoryType = (BrisanixEquipmentCategoryType)equipCategoryNo;
        this.equipButtonManager.UpdateValueLabel();

        SortEquipments(equipmentSortInfos.GetCurrent((BrisanixEquipmentCategoryType)equipCategoryNo));
    }

    private void TearDownEquipments()
    {
        // The grid objects are destroyed first, then the manager's references are cleared.
        this.equipView.ClearEquipmentButtons();
        if(equipButtonManager != null)
        {
            equipButtonManager.ClearButton();
        }
    }

    /// <summary>
    /// Adds the master cost of each non-zero slot; the gesture is never counted. Example: a weapon
    /// costing 10 and a helmet costing 5 with the other slots empty gives 15.
    /// </summary>
    public static int GetDeckEquipCost(BrisanixLogicPlayerData playerData, LogicPlayerData.TmpBrisanixDecks deck)
    {
        int totalCost = 0;
        foreach (var uid in GetDeckEquippedUniqueIdList(deck))
        {
            totalCost += GetEquipmentCost(playerData.brisanixEquipments.GetMasterID(uid));
        }
        return totalCost;
    }

    public static int GetEquipmentCost(int masterID)
    {
        int cost = 0;
        // IDs of 0 or below, and IDs missing from the master, cost 0.
        if (masterID > 0)
        {
            Dictionary<int, EquipmentDescMaster> equips = Worker.WorkerMasterData.instance.equipmentMaster;
            if (equips.ContainsKey(masterID))
            {
                cost = equips[masterID].equipment_cost;
            }
        }
        return cost;
    }

    public static ulong GetDeckUniqueIDByCategoryType(LogicPlayerData.TmpBrisanixDecks deck, BrisanixEquipmentCategoryType equipCategoryNo)
        {
        switch (equipCategoryNo)
        {
            case BrisanixEquipmentCategoryType.WEAPON:
                return deck.user_weapon_id;
            case BrisanixEquipmentCategoryType.HELMET:
                return deck.hlm_user_armor_id;
            case BrisanixEquipmentCategoryType.BODYARMOR:
                return deck.bda_user_armor_id;
            case BrisanixEquipmentCategoryType.GLOVE:
                return deck.glv_user_armor_id;
            case BrisanixEquipmentCategoryType.BOOTS:
                return deck.bts_user_armor_id;
            case BrisanixEquipmentCategoryType.ACCESSORY:
                return deck.user_accessory_id;
            case BrisanixEquipmentCategoryType.SPOOF:
                // The spoof category returns the gesture id rather than an equipment unique ID.
                return (ulong)deck.gesture_id;
        }

        return 0ul;
    }

    public static List<ulong> GetDeckEquippedUniqueIdList(LogicPlayerData.TmpBrisanixDecks deck)
    {
        // Zero slots are filtered out, so the list holds only equipped items, from zero to six of
        // them.
        var deckUniqueIdList = new List<ulong> {
                                deck.user_weapon_id,
                                deck.hlm_user_armor_id,
                                deck.bda_user_armor_id,
                                deck.glv_user_armor_id,
                                deck.bts_user_armor_id,
                                deck.user_accessory_id
                            }.FindAll((uniqueId) => uniqueId != 0ul);
        return deckUniqueIdList;
    }

    public static bool IsEquippedEquipment(LogicPlayerData.TmpBrisanixDecks deck, ulong uniqueID)
    {
        // A unique ID of 0 is never treated as equipped.
        if (uniqueID != 0 && GetDeckEquippedUniqueIdList(deck).Exists((id) => id == uniqueID))
        {
            return true;
        }
        return false;
    }

    public static bool IsEquippedEquipment(BrisanixLogicPlayerData brisanixPlayerData, ulong uniqueID)
    {
        if (uniqueID != 0)
        {
            // Checks every deck of the player, including the defence deck.
            foreach (var deck in brisanixPlayerData.brisanixDecks)
            {
                if (IsEquippedEquipment(deck, uniqueID))
                {
                    return true;
                }
            }
        }
        return false;
    }

    public static bool IsFavoriteEquipment(BrisanixLogicPlayerData brisanixPlayerData, ulong uniqueID)
    {
        LogicPlayerData.TmpBrisanixEquipments.Equipment equipment =
            brisanixPlayerData.brisanixEquipments.GetEquipment(uniqueID);
        // An unknown ID counts as not favorite.
        return (equipment != null) ? equipment.is_favorite : false;
    }

    public static List<BrisanixLogicSpellInfo> GetPlayerSpellList()
    {
        List<BrisanixLogicSpellInfo> allSpellList = new List<BrisanixLogicSpellInfo>();

        // Collects stocked spells from every building returned for this type, adding each spell
        // once per stocked unit, then sorts by display order. Example: a spell stocked three times
        // appears three times.
        var lablist = UnitManager.instance.FindBuildingTyps(301);
        foreach (BrisanixLogicUMagicLab lab in lablist)
        {
            foreach (var spell in lab.GetStockedSpells())
            {
                var info = LogicDataBase.instance.GetSpellInfo(spell.spell_id);
                for (int i = 0; i < spell.num; ++i)
                {
                    allSpellList.Add(info);
                }
            }
        }

        allSpellList.Sort((BrisanixLogicSpellInfo a, BrisanixLogicSpellInfo b) =>
        {
            return a.disp_order.CompareTo(b.disp_order);
        });

        return allSpellList;
    }

    public static void EquipRecommendedItems(BrisanixLogicPlayerData playerData, LogicPlayerData.TmpBrisanixDecks deck)
    {
        // Clears every armor slot and the accessory first, while the weapon is kept. The whole
        // budget then starts at the player's maximum equipment cost.
        deck.hlm_user_armor_id = 0;
        deck.bda_user_armor_id = 0;
        deck.glv_user_armor_id = 0;
        deck.bts_user_armor_id = 0;
        deck.user_accessory_id = 0;

        // 残りの装備コスト
        int remainCost = playerData.maxEquipmentCost;

        // 武器選定

        // 今の装備のコスト
        int uniqueIDWeapon = playerData.brisanixEquipments.GetMasterID(deck.user_weapon_id);
        EquipmentDescMaster equipmentMasterData = Worker.WorkerMasterData.instance.GetEquipmentInfo(uniqueIDWeapon);
        
        // 持ってる武器で、なおかつ使えて、コストが最大値より低い武器からDamage最大のものを選択
        if (equipmentMasterData.equipment_cost > remainCost)
        {
            List<EquipmentSortValue> costList = new List<EquipmentSortValue>();
            foreach (var instItem in playerData.brisanixEquipments.weapons.Values)
            {
                EquipmentDescMaster compMasterData = Worker.WorkerMasterData.instance.GetEquipmentInfo(instItem.master_id);
                if (equipmentMasterData.job_type == compMasterData.job_type && compMasterData.equipment_cost <= remainCost)
                {
                    costList.Add(new EquipmentSortValue(compMasterData, instItem));
                }
            }
            if (costList.Count > 0)
            {
                // Sorted by attack, highest first. Example: attacks 40, 55 and 30 put the 55
                // weapon at index 0.
                costList.Sort((EquipmentSortValue a, EquipmentSortValue b) => { return b.atk.CompareTo(a.atk); });
                deck.user_weapon_id = costList[0].uniqueID;
                remainCost -= costList[0].equipment_cost;
            }
            else
            {
                // 条件に合う武器がないので今の武器のまま使用する
                remainCost -= equipmentMasterData.equipment_cost;
            }
        }
        else
        {
            remainCost -= equipmentMasterData.equipment_cost;
        }

        // 防具選定
        List<EquipmentSortValue> armorList = new List<EquipmentSortValue>();
        foreach (var instItem in playerData.brisanixEquipments.armors.Values)
        {
            EquipmentDescMaster compMasterData = Worker.WorkerMasterData.instance.GetEquipmentInfo(instItem.master_id);
            // Armors costing more than the remaining budget are dropped before sorting.
            if (compMasterData.equipment_cost <= remainCost)
            {
                armorList.Add(new EquipmentSortValue(compMasterData, instItem));
            }
        }

        // Armors are ranked by defence per unit of cost, highest first.
        armorList.Sort((EquipmentSortValue a, EquipmentSortValue b) => {
            float aVal = (float)((float)a.def / (float)a.equipment_cost);
            float bVal = (float)((float)b.def / (float)b.equipment_cost);
            return bVal.CompareTo(aVal);
        });

        var armorCostDictionary = new Dictionary<int, EquipmentSortValue>();
        // The first affordable armor of each kind is taken. A later one replaces it when its cost
        // fits after refunding the current pick and its defence is higher. Example: budget 20,
        // helmet A with def 10 and cost 5 is taken, leaving 15. Helmet B with def 15 and cost 10
        // fits within 15 + 5, so it replaces A, leaving 10.
        foreach (var compMasterData in armorList)
        {
            if (!armorCostDictionary.ContainsKey(compMasterData.kind))
            {
                if (compMasterData.equipment_cost <= remainCost)
                {
                    armorCostDictionary[compMasterData.kind] = compMasterData;
                    remainCost -= compMasterData.equipment_cost;
                }
            }
            else
            {
                var exist = armorCostDictionary[compMasterData.kind];
                if (compMasterData.equipment_cost <= (remainCost + exist.equipment_cost) && compMasterData.def > exist.def)
                {
                    armorCostDictionary[compMasterData.kind] = compMasterData;
                    remainCost -= compMasterData.equipment_cost - exist.equipment_cost;
                }
            }
        }
        foreach (var item in armorCostDictionary.Values)
        {
            // Armor kind 1 to 4 go to the helmet, body, glove and boots slots; any other kind is
            // not equipped.
            switch (item.kind)
            {
                case 1:
                    deck.hlm_user_armor_id = item.uniqueID;
                    break;
                case 2:
                    deck.bda_user_armor_id = item.uniqueID;
                    break;
                case 3:
                    deck.glv_user_armor_id = item.uniqueID;
                    break;
                case 4:
                    deck.bts_user_armor_id = item.uniqueID;
                    break;
            }
        }

        // アクセサリ選定
        List<EquipmentSortValue> accessoryList = new List<EquipmentSortValue>();
        foreach (var instItem in playerData.brisanixEquipments.accessories.Values)
        {
            EquipmentDescMaster compMasterData = Worker.WorkerMasterData.instance.GetEquipmentInfo(instItem.master_id);
            if (compMasterData.equipment_cost <= remainCost)
            {
                accessoryList.Add(new EquipmentSortValue(compMasterData, instItem));
            }
        }

        if (accessoryList.Count > 0)
        {
            // The accessory with the highest tier among those within the remaining budget is
            // chosen; its cost is not deducted afterwards.
            accessoryList.Sort((EquipmentSortValue a, EquipmentSortValue b) => { return b.tier.CompareTo(a.tier); });
            deck.user_accessory_id = accessoryList[0].uniqueID;
        }
    }

    static int[] GetRecommendedSkills(BrisanixJobType jobType, DeckLabel deckLabel)
    {
        // Takes the first four unlocked active skills in the order of the class skill list, and
        // leaves unfilled slots at 0. For the defence deck, skills whose level master does not
        // allow boss use are skipped.
        int index = 0;
        int[] retVal = new int[4];
        SkillMaster[] masterSkills = BrisanixSkillManager.instance.GetClassSkillList((int)jobType);
        foreach (var skillMaster in masterSkills)
        {
            BrisanixSkillState state = BrisanixSkillManager.instance.GetSkillState(skillMaster.id);
            if (skillMaster.skill_type == BrisanixSkillType.Active
                && state != null && state.isUnlock)
            {
                if (deckLabel == DeckLabel.Defence)
                {
                    // ボス戦デッキのとき、使用可能か調べる
                    var activeMaster = Worker.WorkerMasterData.instance.GetActiveSkill(skillMaster.id, state.lv);
                    if (!activeMaster.skill_boss_use)
                    {
                        continue;
                    }
                }

                retVal[index] = skillMaster.id;
                index++;

                if (index >= retVal.Length)
                {
                    break;
                }
            }
        }
        return retVal;
    }

    /// <summary>
    /// 指定されたジョブの推奨スキルを習得順から取得する（仕様はGetRecommendedSkillsに準拠）
    /// </summary>
    public static int[] GetRecommendedSkills(int jobType, int lv, BrisanixSkillType type)
    {
        // Same selection as the private overload but from a list filtered by level and type, and
        // without the defence-deck check.
        int index = 0;
        int[] retVal = new int[4];
        SkillMaster[] masterSkills = BrisanixSkillManager.instance.GetClassSkillList(jobType, lv, type);
        foreach (var skillMaster in masterSkills)
        {
            BrisanixSkillState state = BrisanixSkillManager.instance.GetSkillState(skillMaster.id);
            if (skillMaster.skill_type == BrisanixSkillType.Active
                && state != null && state.isUnlock)
            {
                retVal[index] = skillMaster.id;
                index++;

                if (index >= retVal.Length)
                {
                    break;
                }
            }
        }
        return retVal;
    }

    private void SortEquipments(EquipmentSortInfo sortInfo)
    {
        // None turns grid sorting off and returns before the sort button label is updated.
        if(sortInfo.type == EquipmentSortType.None)
        {
            equipView.compGrid.sorting = UIGrid.Sorting.None;
            return;
        }

        BrisanixEquipmentCategoryType currentCategory;
        if (equipButtonManager.equipmentCategoryType.HasValue)
        {
            currentCategory = (BrisanixEquipmentCategoryType)equipButtonManager.equipmentCategoryType;
        }
        else
        {
            return;
        }
        // The chosen sort is recorded for the manager's category and becomes the first key; the
        // other comparisons in the array stay as tie-breakers.
        equipmentSortInfos.Push(currentCategory, sortInfo);
        sortEquipmentsComparisons[0] = MakeCustomComparer(equipmentSortInfos.GetCurrent(currentCategory));

        sortEquipmentsComparer = new TALDAREN.Utility.MultiKeyCompare<Transform>(sortEquipmentsComparisons);

        equipView.compGrid.sorting = UIGrid.Sorting.Custom;
        // The grid calls this delegate during Reposition, so the comparer must be built before it.
        equipView.compGrid.onCustomSort = (a, b) =>
        {
            return sortEquipmentsComparer.Compare(a, b);
        };
        equipView.compGrid.Reposition();
        equipView.UpdateSortButton(sortInfo);
        equipButtonManager.UpdateValueLabel();
    }

    /// <summary>
    /// Builds a comparison of the sort values of the EquipButton on each grid item's first child.
    /// Most keys compare ascending; Kind and Attribute compare b to a. isDesc negates the result.
    /// Example: Atk descending with a = 30 and b = 50 gives -1, negated to 1, so the 50 item comes
    /// first.
    /// </summary>
    private static Comparison<Transform> MakeCustomComparer(EquipmentSortInfo sortInfo)
    {
        Func<EquipmentSortValue, EquipmentSortValue, int> comparer = null;
        Func<int, int> ask = (v) => v;
        Func<int, int> desk = (v) => -v;

        switch (sortInfo.type)
        {
            case EquipmentSortType.EquipLV:
                comparer = (a, b) => a.equipLv.CompareTo(b.equipLv);
                break;
            case EquipmentSortType.Kind:
                comparer = (a, b) => b.kind.CompareTo(a.kind);
                break;
            case EquipmentSortType.Date:
                // The Date key orders by unique ID.
                comparer = (a, b) => a.uniqueID.CompareTo(b.uniqueID);
                break;
            case EquipmentSortType.Rarelity:
                comparer = (a, b) => a.tier.CompareTo(b.tier);
                break;
            case EquipmentSortType.Attribute:
                comparer = (a, b) => b.attr.CompareTo(a.attr);
                break;
            case EquipmentSortType.Favorite:
                comparer = (a, b) => a.is_favorite.CompareTo(b.is_favorite);
                break;
            case EquipmentSortType.Atk:
                comparer = (a, b) => a.atk.CompareTo(b.atk);
                break;
            case EquipmentSortType.Def:
                comparer = (a, b) => a.def.CompareTo(b.def);
                break;
            case EquipmentSortType.EquipCost:
                comparer = (a, b) => a.equipment_cost.CompareTo(b.equipment_cost);
                break;
            case EquipmentSortType.HasBonus:
                comparer = (a, b) => a.bonus_param_count.CompareTo(b.bonus_param_count);
                break;
            default:
                comparer = (a, b) => a.kind.CompareTo(b.kind);
                break;
        }

        return (a, b) =>
        {
            EquipButton aButton = a.transform.GetChild(0).gameObject.GetComponent<EquipButton>();
            EquipButton bButton = b.transform.GetChild(0).gameObject.GetComponent<EquipButton>();
            int res = comparer(aButton.sortValue, bButton.sortValue);
            return (sortInfo.isDesc) ? desk(res) : ask(res);
        };
    }

    private void SaveSortInfoToPlayerPrefs(BrisanixEquipmentCategoryType categoryType, EquipmentSortInfo info)
    {
        // Spoof sort choices are not saved.
        switch (categoryType)
        {
            case BrisanixEquipmentCategoryType.WEAPON:
                PlayerPrefs.SetInt(PLAYER_PREFS_KEY_MYPAGE_DECK_SORT_WEAPON_TYPE, (int)info.type);
                PlayerPrefs.SetInt(PLAYER_PREFS_KEY_MYPAGE_DECK_SORT_WEAPON_ISDESC, info.isDesc ? 1 : 0);
                break;

            case BrisanixEquipmentCategoryType.HELMET:
                PlayerPrefs.SetInt(PLAYER_PREFS_KEY_MYPAGE_DECK_SORT_HELMET_TYPE, (int)info.type);
                PlayerPrefs.SetInt(PLAYER_PREFS_KEY_MYPAGE_DECK_SORT_HELMET_ISDESC, info.isDesc ? 1 : 0);
                break;

            case BrisanixEquipmentCategoryType.BODYARMOR:
                PlayerPrefs.SetInt(PLAYER_PREFS_KEY_MYPAGE_DECK_SORT_BODYARMOR_TYPE, (int)info.type);
                PlayerPrefs.SetInt(PLAYER_PREFS_KEY_MYPAGE_DECK_SORT_BODYARMOR_ISDESC, info.isDesc ? 1 : 0);
                break;

            case BrisanixEquipmentCategoryType.GLOVE:
                PlayerPrefs.SetInt(PLAYER_PREFS_KEY_MYPAGE_DECK_SORT_GLOVE_TYPE, (int)info.type);
                PlayerPrefs.SetInt(PLAYER_PREFS_KEY_MYPAGE_DECK_SORT_GLOVE_ISDESC, info.isDesc ? 1 : 0);
                break;

            case BrisanixEquipmentCategoryType.BOOTS:
                PlayerPrefs.SetInt(PLAYER_PREFS_KEY_MYPAGE_DECK_SORT_BOOTS_TYPE, (int)info.type);
                PlayerPrefs.SetInt(PLAYER_PREFS_KEY_MYPAGE_DECK_SORT_BOOTS_ISDESC, info.isDesc ? 1 : 0);
                break;

            case BrisanixEquipmentCategoryType.ACCESSORY:
                PlayerPrefs.SetInt(PLAYER_PREFS_KEY_MYPAGE_DECK_SORT_ACCESSORY_TYPE, (int)info.type);
                PlayerPrefs.SetInt(PLAYER_PREFS_KEY_MYPAGE_DECK_SORT_ACCESSORY_ISDESC, info.isDesc ? 1 : 0);
                break;
        }
    }

    private EquipmentSortInfo GetSortInfoFromPlayerPrefs(BrisanixEquipmentCategoryType categoryType)
    {
        // -1 marks a value that is not stored. Spoof always gets 0, which casts to None in
        // ascending order. Example: a helmet with nothing saved gets Def, descending. A stored
        // type with a missing direction gives ascending, since only 1 means descending.
        int type = -1;
        int desc = -1;

        switch (categoryType)
        {
            case BrisanixEquipmentCategoryType.WEAPON:
                type = PlayerPrefs.GetInt(PLAYER_PREFS_KEY_MYPAGE_DECK_SORT_WEAPON_TYPE, -1);
                desc = PlayerPrefs.GetInt(PLAYER_PREFS_KEY_MYPAGE_DECK_SORT_WEAPON_ISDESC, -1);
                break;

            case BrisanixEquipmentCategoryType.HELMET:
                type = PlayerPrefs.GetInt(PLAYER_PREFS_KEY_MYPAGE_DECK_SORT_HELMET_TYPE, -1);
                desc = PlayerPrefs.GetInt(PLAYER_PREFS_KEY_MYPAGE_DECK_SORT_HELMET_ISDESC, -1);
                break;

            case BrisanixEquipmentCategoryType.BODYARMOR:
                type = PlayerPrefs.GetInt(PLAYER_PREFS_KEY_MYPAGE_DECK_SORT_BODYARMOR_TYPE, -1);
                desc = PlayerPrefs.GetInt(PLAYER_PREFS_KEY_MYPAGE_DECK_SORT_BODYARMOR_ISDESC, -1);
                break;

            case BrisanixEquipmentCategoryType.GLOVE:
                type = PlayerPrefs.GetInt(PLAYER_PREFS_KEY_MYPAGE_DECK_SORT_GLOVE_TYPE, -1);
                desc = PlayerPrefs.GetInt(PLAYER_PREFS_KEY_MYPAGE_DECK_SORT_GLOVE_ISDESC, -1);
                break;

            case BrisanixEquipmentCategoryType.BOOTS:
                type = PlayerPrefs.GetInt(PLAYER_PREFS_KEY_MYPAGE_DECK_SORT_BOOTS_TYPE, -1);
                desc = PlayerPrefs.GetInt(PLAYER_PREFS_KEY_MYPAGE_DECK_SORT_BOOTS_ISDESC, -1);
                break;

            case BrisanixEquipmentCategoryType.ACCESSORY:
                type = PlayerPrefs.GetInt(PLAYER_PREFS_KEY_MYPAGE_DECK_SORT_ACCESSORY_TYPE, -1);
                desc = PlayerPrefs.GetInt(PLAYER_PREFS_KEY_MYPAGE_DECK_SORT_ACCESSORY_ISDESC, -1);
                break;

            case BrisanixEquipmentCategoryType.SPOOF:
                type = 0;
                desc = 0;
                break;
        }

        if (type < 0)
        {
            return new EquipmentSortInfo(categoryToSortTypes[categoryType][0], true);
        }

        return new EquipmentSortInfo((EquipmentSortType)type, desc == 1);
    }

    public static GameServer.Protocol.UserDecksSetInformations.Information ConvertUserDecksInformation(int deckSlotId, CharacterStatus charaStatus)
    {
        // Copies the character's computed stats into the server's deck information record for the
        // given slot.
        var information = new GameServer.Protocol.UserDecksSetInformations.Information()
        {
            deck_slot_id = deckSlotId,
            dps = charaStatus.dps,
            atk = charaStatus._Power,
            def = charaStatus._defence,
            atk_attr = (int)charaStatus.weaponAttribute,
            def_attr = (int)charaStatus.bodyAttribute,
            hp = charaStatus._MaxHP,
            mp = charaStatus._maxMp,
            atk_attr_value = charaStatus.weaponAttributeValue,
            def_attr_value = charaStatus.armorAttributeValue,
            crt = charaStatus.criticalRate,
            eva = charaStatus._evasionRate,
        };

        return information;
    }

    /// <summary>
    /// The no-argument form shows the container's own text; the second form overwrites the title
    /// and body labels.
    /// </summary>
    public class CostInfoDialog : DialogManager.DialogBase
    {
        public CostInfoDialog()
            : base("MypageDeckCostOverDialogContainer", new string[]{"OKButton"})
        {
        }
        public CostInfoDialog(string title, string message)
            : base("MypageDeckCostOverDialogContainer", new string[]{"OKButton"})
        {
            dialogGameObject.ChangeLabel("TitleLabel", title);
            dialogGameObject.ChangeLabel("TextLabel_01", message);
        }
    }
}
