/*
 * Builds the upgrade dialog for one building unit. DialogStart looks up the unit's unitType in
 * LAYOUT_DIC, creates the mapped layout class by reflection and calls its Set. Set fills a
 * DefenceUpgradeDialogContainerHelper on the dialog's GameObject and prepares the preview.
 * CommonLayout.Set writes the parts every building shares, and each subclass then adds rows
 * comparing current, next and maximum level values. All text comes from LocalizeManager keys built
 * from the layout's LayoutType number and a row number. m_LayoutSetter stays null until
 * DialogStart succeeds, so DialogUpdate and the condition-string query do nothing or return null
 * before then.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TALDAREN;
using TALDAREN.Logic;

public class DefenceUpgradeDialog : TALDAREN.DialogManager.DialogBase {
    
    #region [Messages]
    
    /// <summary>
    /// Key pattern for upgrade rows. The first number is the layout's LayoutType value and the
    /// second is the row number, each padded to three digits. For example, FireStatue (LayoutType
    /// 11) with row 6 gives "Defenses_UpGrade_011_006".
    /// </summary>
    private const string DEFENSES_UPGRADE = "Defenses_UpGrade_{0:000}_{1:000}";
    /// <summary>
    /// CommonLayout.Set reads rows 1 to 5 for every layout. Each subclass's own DefensesInfoParam
    /// numbers its extra rows from 6 upward, so they never reuse these numbers under the same
    /// layout number.
    /// </summary>
    private enum DefensesUpgradeParamCommon {Name = 1, UpgradeTimeText = 2, UpgradeTime = 3, NeedAmount = 4, Condition = 5 }

    /// <summary>
    /// Same padded pattern as DEFENSES_UPGRADE, but in its own key family. Only GrowthSynbolLayout
    /// reads it, through GetLocalizeDefensesInfoText, so a number used here can equal an upgrade
    /// row number without the two keys colliding.
    /// </summary>
    private const string DEFENSES_INFO = "Defenses_Info_{0:000}_{1:000}";
    
    #endregion
    
    /// <summary>
    /// Building names are keyed by the raw unitType with no padding. For example, unitType 400002
    /// gives "Building_Name_400002".
    /// </summary>
    private const string BUILDING_NAME = "Building_Name_{0}";
    /// <summary>
    /// Holds the layout that DialogStart creates. It stays null if DialogStart has not run, if the
    /// unit is null or unmapped, or if the created object is not an ILayout. DialogUpdate and
    /// GetConditionNotEnoughTownhallLvString both check it before use.
    /// </summary>
    private DefenceUpgradeDialog.ILayout m_LayoutSetter;
    private TALDAREN.Logic.LogicUnit m_LogicUnit;
    /// <summary>
    /// Created together with the dialog and passed to the layout's Set, which sets it up for the
    /// next level. StartCloseTweenAfterDestory calls Cleaup on it when the dialog closes.
    /// </summary>
    private DefensiveUnitPreview m_Preview = new DefensiveUnitPreview();
    
    /// <summary>
    /// Maps a unit's unitType to the layout class that DialogStart instantiates. Each class here
    /// has a public parameterless constructor and implements ILayout through CommonLayout, which
    /// Activator.CreateInstance and the as-cast depend on. Several ids can end up with the same
    /// texts, because the three summoning portal ids all report LayoutType.SummoningPortal. A
    /// unitType missing from this table gets a container with an empty title and no layout.
    /// </summary>
    private static readonly Dictionary<int, Type> LAYOUT_DIC = new Dictionary<int, Type>() {
        {100001 , typeof(BrisanixStoneLayout)},
        {302001 , typeof(EnhancerLayout)},// ウイングスリーブ
        {301001 , typeof(MagicLabLayout)},// 魔導研究所
        {104001 , typeof(ForgeLayout)},
        {102001 , typeof(PixiesLayout)},
        {200002 , typeof(ManaProcessorLayout)},
        {201002 , typeof(ManaTankLayout)},
        {200001 , typeof(GoldMineLayout)},
        {201001 , typeof(BankLayout)},
        {300001 , typeof(SummoningPortalLayout)},
        {300002 , typeof(MiniSummoningPortalLayout)},
        {300003 , typeof(LegendarySummoningPortalLayout)},
        {400002 , typeof(FireStatueLayout)},
        {400001 , typeof(AcidCannonLayout)},
        {400003 , typeof(MagneticTowerLayout)},
        {400004 , typeof(LightningTowerLayout)},
        {400005 , typeof(SpikeBallLayout)},
        {400006 , typeof(GroundSawLayout)},
        {500001 , typeof(SlowMineLayout)},
        {500002 , typeof(GrowthSynbolLayout)},
        {500003 , typeof(SpyEyeLayout)},
        {500004 , typeof(SlientChainLayout)},
        {500005 , typeof(LightningTrapLayout)},
        {103001 , typeof(GuildPortalLayout)},

    };
    
    //--------------------------------------------------------------------------
    /// <summary>
    /// コンストラクタ
    /// </summary>
    //--------------------------------------------------------------------------
    public DefenceUpgradeDialog(TALDAREN.Logic.LogicUnit unit) : base("DefenceUpGDialogContainer", new string[] { "CloseButton" })
    {
        // The unit may be null. DialogStart checks for that and builds an empty-titled container
        // instead of a layout. The base constructor receives the container name and the array of
        // close button names.
        m_LogicUnit = unit;
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// 強化条件を満たしていない場合の表示文字列（拠点Lv）
    /// </summary>
    //--------------------------------------------------------------------------
    public string GetConditionNotEnoughTownhallLvString(TALDAREN.Logic.LogicUnit logic) {
        // Until DialogStart has created a layout there is no LayoutType to build a key from, so
        // callers get null.
        if(m_LayoutSetter == null) {
            return null;
        }
        // Delegates to the layout. No layout in this class overrides CommonLayout's version, so
        // the text always comes from row 5 under the layout's own type number.
        return m_LayoutSetter.GetConditionNotEnoughTownhallLvString(logic);
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// ダイアログ開始
    /// </summary>
    //--------------------------------------------------------------------------
    public override void DialogStart()
    {
        // With no unit there is no unitType to look up. The helper is built with an empty title
        // and m_LayoutSetter stays null, so later updates do nothing.
        if(m_LogicUnit == null){
            new DefenceUpgradeDialogContainerHelper(dialogGameObject, string.Empty);
            return;
        }

        Type classType = null;
        // TryGetValue fails for an unmapped unitType and takes the same empty-title path as a null
        // unit. For example, 100002 has no entry while 100001 does.
        if(!LAYOUT_DIC.TryGetValue(m_LogicUnit.unitType, out classType) || classType == null) {
            new DefenceUpgradeDialogContainerHelper(dialogGameObject, string.Empty);
            return;
        }
             
        // Activator.CreateInstance runs the nested class's public parameterless constructor. The
        // as-cast gives null if the type does not implement ILayout, and that case returns without
        // building any container.
        m_LayoutSetter = Activator.CreateInstance(classType) as ILayout;
        if(m_LayoutSetter == null) {
            return;
        }
        
        // The helper that Set returns is not kept. The layout writes into dialogGameObject and
        // prepares m_Preview itself. If Set returns null before creating its helper (a null
        // argument, or no next level because the unit is at maximum), the dialog gets none of the
        // upgrade parts.
        m_LayoutSetter.Set(dialogGameObject, m_Preview, m_LogicUnit);
    }
    
    //--------------------------------------------------------------------------
    /// <summary>
    /// Update関数
    /// </summary>
    //--------------------------------------------------------------------------
    public override void DialogUpdate()
    {
        // Updates do nothing until DialogStart has produced a layout.
        if(m_LayoutSetter == null) {
            return;
        }
        // Forwards each update to the layout. CommonLayout.LayoutUpdate is empty and no layout in
        // this class overrides it.
        m_LayoutSetter.LayoutUpdate(this);
    }

    //--------------------------------------------------------------------------
    //   Dialogを閉じ切る1フレーム前に呼ばれる、終了ダイアログを表示するなどに使う
    //--------------------------------------------------------------------------
    public override void StartCloseTweenAfterDestory()
    {
        // The base close handling runs first, and then Cleaup is called on the preview that the
        // layout's Set prepared.
        base.StartCloseTweenAfterDestory();
        if(m_Preview != null){
            m_Preview.Cleaup();
        }
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// 共通レイアウト
    /// </summary>
    //--------------------------------------------------------------------------
    private abstract class CommonLayout : ILayout {
        
        /// <summary>
        /// Each concrete layout returns its LayoutType. The value becomes the first number of every
        /// localization key the layout reads, so two layouts returning the same value read the same
        /// texts.
        /// </summary>
        public abstract LayoutType GetLayoutType();

        protected CommonLayout() {
        }
        

        /// <summary>
        /// Shared first stage of every layout's Set. It returns null on any null argument, or when
        /// there is no next level. GetNextLevelInfoSafety also turns a throwing nextLevelInfo into
        /// null. Otherwise it creates the helper; fills the title, upgrade time, cost button,
        /// condition row and target icon; and points the preview at the next level. Overrides that
        /// call it receive the helper or null.
        /// </summary>
        public virtual DefenceUpgradeDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, TALDAREN.Logic.LogicUnit unit) {
            if (null == dialog || preview == null || unit == null) {
                return null;
            }

            // All upgrade data here comes from the next level. Its lv, creation_time,
            // creation_cost_type and creation_cost feed the rows below.
            BuildingLevelInfo next = GetNextLevelInfoSafety(unit);
            if(next == null) {
                return null;// 強化不可
            }

            string buildingName = GetLocalizeBuildingNameText(unit.unitType);
            // Row 1 is formatted with the building name, the current level and the next level. For
            // a Forge (LayoutType 4) at level 3 with next.lv 4, the key is
            // "Defenses_UpGrade_004_001" with arguments name, 3 and 4.
            string name = GetLocalizeDefensesUpgradeText((int)DefensesUpgradeParamCommon.Name, buildingName, unit.level, next.lv);
            // Row 2 has no arguments, so GetLocalizeDefensesUpgradeText uses the single-argument
            // LocalizeManager.Get.
            string clocklock = GetLocalizeDefensesUpgradeText((int)DefensesUpgradeParamCommon.UpgradeTimeText);
            // Row 3 wraps the readable duration. For example, creation_time 3660 becomes the hour
            // part followed by the minute part from GetLocalizeUpgradeTimeText.
            string cost = GetLocalizeDefensesUpgradeText((int)DefensesUpgradeParamCommon.UpgradeTime, GetLocalizeUpgradeTimeText(next.creation_time));

            // The helper is constructed against the dialog GameObject with the title, and every
            // later call fills another part of that same container.
            DefenceUpgradeDialogContainerHelper helper = new DefenceUpgradeDialogContainerHelper(dialog, name);
            helper.SetUpgradeTime(clocklock, cost);
            // The cost type integer is cast to ResourceType for display. The raw integer is what
            // LogicResource.GetStock receives to read the current stock of that resource, which
            // the button gets next to the cost.
            helper.SetStartButton((ResourceType)next.creation_cost_type, next.creation_cost, Singleton<LogicResource>.instance.GetStock(next.creation_cost_type), unit);
            // The condition row is found by this layout's type number and row 5, the same pair
            // that GetConditionNotEnoughTownhallLvString formats.
            helper.SetConditionText(unit, (int)this.GetLayoutType() ,(int)DefensesUpgradeParamCommon.Condition);
            helper.SetTargetIconSprite(null);

            // The preview is set up for this unitType at the next level, inside the helper's
            // viewport. The helper must exist first, because the viewport is read from it.
            preview.Setup(unit.unitType, next.lv, helper.GetViewport());
            
            return helper;
        }

        /// <summary>
        /// Per-frame hook called from DialogUpdate. It is empty by default and no layout in this
        /// class overrides it.
        /// </summary>
        public virtual void LayoutUpdate(DefenceUpgradeDialog dialog) {
        }
        
        /// <summary>
        /// Formats the condition row directly, without the helper, for callers that need the text
        /// itself. It reads logic.upgradeTriggerLv, so logic must not be null. A fresh ArrayList is
        /// built on each call.
        /// </summary>
        public string GetConditionNotEnoughTownhallLvString(TALDAREN.Logic.LogicUnit logic) {
            // This uses the same Condition row key as the common layout, for example
            // "Defenses_UpGrade_001_005" for BrisanixStone.
            string key = string.Format(DEFENSES_UPGRADE, (int)this.GetLayoutType(), (int)DefensesUpgradeParamCommon.Condition);
            
            ArrayList paramList = new ArrayList();
            // Format argument 0 is the localized name of unit type 100001, which is the type
            // mapped to BrisanixStoneLayout. Argument 1 is the level the unit requires.
            paramList.Add(BrisanixHelper.GetUnitTypeLocalize(100001));//「オブリメ」の石像を指定で
            paramList.Add(logic.upgradeTriggerLv);
            return LocalizeManager.Get(key, paramList);
        }
        
        #region [utility]
        
        /// <summary>
        /// Builds the upgrade key for this layout and row. Extra values are copied in order into an
        /// ArrayList and passed as format arguments, so {0} is the first value passed (for example
        /// now.hp) and {1} the second (next.hp). With no extra values the params array is empty and
        /// the plain Get overload is used.
        /// </summary>
        protected string GetLocalizeDefensesUpgradeText(int param, params object[] objects)
        {
            string key = string.Format(DEFENSES_UPGRADE, (int)this.GetLayoutType(), param);
            string text = string.Empty;
            if(objects != null && 0 < objects.Length) {
                ArrayList paramList = new ArrayList();
                foreach(object obj in objects) {
                    paramList.Add(obj);
                }
                text = LocalizeManager.Get(key, paramList);
            } else {
                text = LocalizeManager.Get(key);
            }
            return text;
        }

        /// <summary>
        /// Same steps as GetLocalizeDefensesUpgradeText but with the Defenses_Info pattern. Only
        /// GrowthSynbolLayout calls it, for its guide messages.
        /// </summary>
        protected string GetLocalizeDefensesInfoText(int param, params object[] objects)
        {
            string key = string.Format(DEFENSES_INFO, (int)this.GetLayoutType(), param);
            string text = string.Empty;
            if(objects != null && 0 < objects.Length) {
                ArrayList paramList = new ArrayList();
                foreach(object obj in objects) {
                    paramList.Add(obj);
                }
                text = LocalizeManager.Get(key, paramList);
            } else {
                text = LocalizeManager.Get(key);
            }
            return text;
        }
        
       //--------------------------------------------------------------------------
        /// <summary>
        /// 次のLv情報取得（Try付き）
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        //--------------------------------------------------------------------------
        protected BuildingLevelInfo GetNextLevelInfoSafety(TALDAREN.Logic.LogicUnit unit) {
            // Any exception from nextLevelInfo is swallowed and becomes null. Callers treat null
            // as no upgrade available and stop adding rows.
            BuildingLevelInfo info = null;
            try {
                info = unit.nextLevelInfo;
            } catch(Exception) {
            }
            return info;
        }
        

        //--------------------------------------------------------------------------
        /// <summary>
        /// 今のLv情報取得（Try付き）
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        //--------------------------------------------------------------------------
        protected BuildingLevelInfo GetNowLevelInfoSafety(TALDAREN.Logic.LogicUnit unit) {
            // Same pattern for the current level. Every subclass needs now, next and max to be
            // non-null before it adds rows.
            BuildingLevelInfo info = null;
            try {
                info = unit.nowLevelInfo;
            } catch(Exception) {
            }
            return info;
        }
        
        //--------------------------------------------------------------------------
        /// <summary>
        /// 最大Lv情報取得（Try付き）
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        //--------------------------------------------------------------------------
        protected BuildingLevelInfo GetMaxLevelInfoSafety(TALDAREN.Logic.LogicUnit unit) {
            // Same pattern for the maximum level. Its values become the third number in each
            // ParameterDesc.
            BuildingLevelInfo info = null;
            try {
                info = unit.maxLevelInfo;
            } catch(Exception) {
            }
            return info;
        }


        //--------------------------------------------------------------------------
        /// <summary>
        /// 建物名の表示文字列
        /// </summary>
        /// <param name="unitType">建物種別</param>
        /// <returns>表示文字列</returns>
        //--------------------------------------------------------------------------
        protected string GetLocalizeBuildingNameText(int unitType) {
            // The localized name feeds argument 0 of title row 1 in CommonLayout.Set.
            string buildingName = string.Format(BUILDING_NAME, unitType);
            return LocalizeManager.Get(buildingName);
        }

        //--------------------------------------------------------------------------
        /// <summary>
        /// 建設時間の表示文字列
        /// </summary>
        /// <param name="time">時間[秒]</param>
        /// <returns>表示文字列</returns>
        //--------------------------------------------------------------------------
        protected string GetLocalizeUpgradeTimeText(int time) {
            // TimeSpan(0, 0, time) splits the seconds into days, hours, minutes and seconds. For
            // example, 90061 gives 1 day, 1 hour, 1 minute and 1 second.
            try {
                TimeSpan span = new TimeSpan(0, 0, time);
                
                int day = span.Days;
                int hour = span.Hours;
                int minute = span.Minutes;
                int second = span.Seconds;

                string timeString = string.Empty;
                // Each part is appended only when positive, so zero parts are dropped. For
                // example, 3600 gives only "1" followed by the Time_Hours text, and 0 or a
                // negative time gives an empty string.
                if(0 < day) {
                    timeString += day + LocalizeManager.Get("Time_Days");
                }

                if(0 < hour) {
                    timeString += hour + LocalizeManager.Get("Time_Hours");
                }

                if(0 < minute) {
                    timeString += minute + LocalizeManager.Get("Time_Minutes");
                }

                if(0 < second) {
                    timeString += second + LocalizeManager.Get("Time_Seconds");
                }

                return timeString;
                
            } catch(Exception) {
            }
            // Reached only when something inside the try throws. Row 3 in CommonLayout.Set then
            // receives a null argument.
            return null;
        }
        #endregion [utility]
    }   

    //--------------------------------------------------------------------------
    /// <summary>
    /// オブリメ石像レイアウト
    /// </summary>
    //--------------------------------------------------------------------------
    private class BrisanixStoneLayout : CommonLayout {
        
        public BrisanixStoneLayout():base() {
        }

        /// <summary>
        /// Runs the common stage, then centres the icon sprite and reapplies the helper's viewport
        /// to the preview camera. A null from the common stage stops here before the helper is
        /// touched.
        /// </summary>
        public override DefenceUpgradeDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, TALDAREN.Logic.LogicUnit unit) {
            DefenceUpgradeDialogContainerHelper helper = base.Set(dialog, preview, unit);
            if(helper == null) {
                return null;
            }
            helper.CenteringIconSprite();
            preview.SetCameraViewport(helper.GetViewport());
            return helper;
        }
        
        public override LayoutType GetLayoutType()
        {
            // LayoutType 1, so this layout's keys start with "Defenses_UpGrade_001_".
            return LayoutType.BrisanixStone;
        }
    }
    
    //--------------------------------------------------------------------------
    /// <summary>
    /// ウイングスリーブレイアウト
    /// </summary>
    //--------------------------------------------------------------------------
    private class EnhancerLayout : CommonLayout {
        
        public EnhancerLayout():base() {
        }

        /// <summary>
        /// Adds one HP row on top of the common stage. The row needs now, next and max level info.
        /// If any is null it returns null after the common parts have already been written.
        /// </summary>
        public override DefenceUpgradeDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, TALDAREN.Logic.LogicUnit unit) {
            if (null == dialog || preview == null || unit == null) {
                return null;
            }
            DefenceUpgradeDialogContainerHelper helper = base.Set(dialog, preview, unit);
            if(null == dialog || preview == null || unit == null) {
                return null;
            }
            
            BuildingLevelInfo now  = GetNowLevelInfoSafety(unit);
            BuildingLevelInfo next = GetNextLevelInfoSafety(unit);
            BuildingLevelInfo max  = GetMaxLevelInfoSafety(unit);
            if(now == null || next == null || max == null) {
                return null;
            }

            // Row 6 is the HP caption and row 7 the HP text formatted with now.hp and next.hp. For
            // LayoutType 2 the keys are "Defenses_UpGrade_002_006" and "Defenses_UpGrade_002_007".
            string hpN = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.HpName);
            string hp  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.HpLabel,  now.hp, next.hp);
             
            // The descriptor carries the caption and the formatted text, together with the now,
            // next and max hp numbers.
            helper.SetParameters(
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(hpN, hp, now.hp, next.hp, max.hp)
                    );
            
            return helper;
        }
        
        public override LayoutType GetLayoutType()
        {
            return LayoutType.Enhancer;
        }
        
        private enum DefensesInfoParam {
            HpName = 6, HpLabel = 7
        }
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// 魔導学会
    /// </summary>
    //--------------------------------------------------------------------------
    private class MagicLabLayout : CommonLayout {
        
        public MagicLabLayout():base() {
        }

        /// <summary>
        /// Adds the same HP row as EnhancerLayout under LayoutType 3, then icons for the spells
        /// that match the next level.
        /// </summary>
        public override DefenceUpgradeDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, TALDAREN.Logic.LogicUnit unit) {
            if (null == dialog || preview == null || unit == null) {
                return null;
            }
            DefenceUpgradeDialogContainerHelper helper = base.Set(dialog, preview, unit);
            if(null == dialog || preview == null || unit == null) {
                return null;
            }
            
            BuildingLevelInfo now  = GetNowLevelInfoSafety(unit);
            BuildingLevelInfo next = GetNextLevelInfoSafety(unit);
            BuildingLevelInfo max  = GetMaxLevelInfoSafety(unit);
            if(now == null || next == null || max == null) {
                return null;
            }

            string hpN = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.HpName);
            string hp  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.HpLabel,  now.hp, next.hp);
             
            helper.SetParameters(
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(hpN, hp, now.hp, next.hp, max.hp)
                    );

            Vector3 center;
            Vector3 interval;
            // The helper supplies the centre position and the spacing for item icons, and both are
            // passed unchanged to SetItemIcon.
            helper.GetItemIconCoordinate(out center, out interval);
            // Icons depend on next.lv, so the same lab shows different spells at each level.
            RefleshSpellsIcon(center, interval, helper, GetNextSpell(next.lv));
            return helper;
        }

        //--------------------------------------------------------------------------
        /// <summary>
        /// IDLevelの一致するスペルマスターを全て検索する
        /// </summary>
        /// <param name="nextLv"></param>
        /// <returns></returns>
        //--------------------------------------------------------------------------
        private List<SpellMaster> GetNextSpell(int nextLv) {
            // Scans every SpellMaster and keeps those whose first level_info entry has building_lv
            // equal to nextLv. For example, nextLv 4 keeps spells whose first entry says 4. The
            // order follows the dictionary's enumeration, and the list may be empty.
            List<SpellMaster> spells = new List<SpellMaster>();
            
            foreach(KeyValuePair<int, SpellMaster> pair in Worker.WorkerMasterData.instance.spellMaster) {
                if(nextLv != pair.Value.level_info[0].building_lv) {
                    continue;
                }
                spells.Add(pair.Value);
            }
            return spells;
        }

        //--------------------------------------------------------------------------
        /// <summary>
        /// 新しく使えるスペルのアイコンを再描画する
        /// </summary>
        /// <param name="center"></param>
        /// <param name="interval"></param>
        /// <param name="helper"></param>
        /// <param name="spells"></param>
        //--------------------------------------------------------------------------
        private void RefleshSpellsIcon(Vector3 center, Vector3 interval, DefenceUpgradeDialogContainerHelper helper, List<SpellMaster> spells) {
            // A null list or a null helper draws nothing. An empty list still calls SetItemIcon,
            // with an empty array.
            if(null == spells) {
                return;
            }
            if(helper == null) {
                return;
            }
            List<DefenceUpgradeDialogContainerHelper.ItemIconDesc> desc = new List<DefenceUpgradeDialogContainerHelper.ItemIconDesc>();
            foreach(SpellMaster spell in spells) {
                if(spell == null) {
                    continue;
                }
                // The spell name key pads the id to four digits. For example, spell_id 12 gives
                // "Magic_Name_0012".
                string spellName = LocalizeManager.Get(String.Format("Magic_Name_{0:0000}", spell.spell_id));
                
                // Row 8 of LayoutType 3 ("Defenses_UpGrade_003_008") wraps the spell name.
                string locStr = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.NewSpell, spellName);
                // The atlas comes from the spell manager's info for this id, while the sprite name
                // comes from the master record.
                BrisanixLogicSpellInfo spellInfo = Singleton<BrisanixSpellManager>.instance.GetSpellInfo(spell.spell_id);

                desc.Add(new DefenceUpgradeDialogContainerHelper.ItemIconDesc(spellInfo.atlas, spell.sprite_name, locStr));
            }
            helper.SetItemIcon(center, interval, desc.ToArray());
        }

        public override LayoutType GetLayoutType()
        {
            return LayoutType.MagicLab;
        }
        
        /// <summary>
        /// Rows 6 and 7 match EnhancerLayout's HP rows, and row 8 is the new-spell text.
        /// </summary>
        private enum DefensesInfoParam {
            HpName = 6, HpLabel = 7,
            NewSpell = 8
        }
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// 水晶レイアウト
    /// </summary>
    //--------------------------------------------------------------------------
    private class ForgeLayout : CommonLayout {
        
        public ForgeLayout():base() {
        }

        /// <summary>
        /// Adds HP and forge_rate rows under LayoutType 4. Each text is formatted with the now and
        /// next values, and each descriptor gets the now, next and max values.
        /// </summary>
        public override DefenceUpgradeDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, TALDAREN.Logic.LogicUnit unit) {
            if (null == dialog || preview == null || unit == null) {
                return null;
            }
            DefenceUpgradeDialogContainerHelper helper = base.Set(dialog, preview, unit);
            if(null == dialog || preview == null || unit == null) {
                return null;
            }
            
            BuildingLevelInfo now  = GetNowLevelInfoSafety(unit);
            BuildingLevelInfo next = GetNextLevelInfoSafety(unit);
            BuildingLevelInfo max  = GetMaxLevelInfoSafety(unit);
            if(now == null || next == null || max == null) {
                return null;
            }

            string hpN = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.HpName);
            string hp  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.HpLabel,  now.hp, next.hp);
             
            // Rows 8 and 9 give the keys "Defenses_UpGrade_004_008" and
            // "Defenses_UpGrade_004_009".
            string forgeRateN = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.ForgeRateName);
            string forgeRate  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.ForgeRateLabel,  now.forge_rate, next.forge_rate);

            helper.SetParameters(
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(hpN,       hp,       now.hp,         next.hp,         max.hp),
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(forgeRateN,forgeRate,now.forge_rate, next.forge_rate, max.forge_rate)
                    );
            
            return helper;
        }
        
        public override LayoutType GetLayoutType()
        {
            return LayoutType.Forge;
        }
        
        private enum DefensesInfoParam {
            HpName = 6, HpLabel = 7,
            ForgeRateName = 8, ForgeRateLabel = 9,
        }
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// ピクシーレイアウト
    /// </summary>
    //--------------------------------------------------------------------------
    private class PixiesLayout : CommonLayout {
        
        public PixiesLayout():base() {
        }

        /// <summary>
        /// Adds an HP row and a build_count row under LayoutType 5. Rows 8 and 9 hold the
        /// build_count caption and text.
        /// </summary>
        public override DefenceUpgradeDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, TALDAREN.Logic.LogicUnit unit) {
            if (null == dialog || preview == null || unit == null) {
                return null;
            }
            DefenceUpgradeDialogContainerHelper helper = base.Set(dialog, preview, unit);
            if(null == dialog || preview == null || unit == null) {
                return null;
            }
            
            BuildingLevelInfo now  = GetNowLevelInfoSafety(unit);
            BuildingLevelInfo next = GetNextLevelInfoSafety(unit);
            BuildingLevelInfo max  = GetMaxLevelInfoSafety(unit);
            if(now == null || next == null || max == null) {
                return null;
            }

            string hpN = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.HpName);
            string hp  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.HpLabel, now.hp, next.hp);
             
            string buildPowerN = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.PixiesCountName);
            string buildPower  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.PixiesCountLabel, now.build_count, next.build_count);

            helper.SetParameters(
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(hpN, hp, now.hp, next.hp, max.hp),
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(buildPowerN, buildPower, now.build_count, next.build_count, max.build_count)
                    );
            
            return helper;
        }
        
        public override LayoutType GetLayoutType()
        {
            return LayoutType.Pixies;
        }
        
        private enum DefensesInfoParam {
            HpName = 6, HpLabel = 7,
            PixiesCountName = 8, PixiesCountLabel = 9,
        }
    }
    
    //--------------------------------------------------------------------------
    /// <summary>
    /// ギルドポータル
    /// </summary>
    //--------------------------------------------------------------------------
    private class GuildPortalLayout : CommonLayout {
        
        public GuildPortalLayout():base() {
        }

        /// <summary>
        /// Adds a single row under LayoutType 22, with keys "Defenses_UpGrade_022_006" and
        /// "Defenses_UpGrade_022_007". The text is formatted with the now and next
        /// summon_equipment_cost, while the descriptor's numbers are the now, next and max
        /// capacity.
        /// </summary>
        public override DefenceUpgradeDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, TALDAREN.Logic.LogicUnit unit) {
            if (null == dialog || preview == null || unit == null) {
                return null;
            }
            DefenceUpgradeDialogContainerHelper helper = base.Set(dialog, preview, unit);
            if(null == dialog || preview == null || unit == null) {
                return null;
            }
     
            BuildingLevelInfo now  = GetNowLevelInfoSafety(unit);
            BuildingLevelInfo next = GetNextLevelInfoSafety(unit);
            BuildingLevelInfo max  = GetMaxLevelInfoSafety(unit);
            if(now == null || next == null || max == null) {
                return null;
            }

            string forgeRateN = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.SummonCostName);
            string forgeRate  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.SummonCostLabel, now.summon_equipment_cost, next.summon_equipment_cost);

            helper.SetParameters(
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(forgeRateN,forgeRate,now.capacity, next.capacity,max.capacity)
                    );
            
            return helper;
        }
        
        public override LayoutType GetLayoutType()
        {
            return LayoutType.GuildPortalLayout;
        }
        
        private enum DefensesInfoParam {
            SummonCostName = 6, SummonCostLabel = 7,
        }
    }


    //--------------------------------------------------------------------------
    /// <summary>
    /// 生産機レイアウト
    /// </summary>
    //--------------------------------------------------------------------------
    private abstract class ResourceProcessorLayout  : CommonLayout {
        
        /// <summary>
        /// Abstract because ManaProcessorLayout and GoldMineLayout each supply GetLayoutType. Both
        /// share these three rows (hp, production_rate, capacity) and differ only in key prefix.
        /// For example, the production-rate caption is "Defenses_UpGrade_006_008" for ManaProcessor
        /// and "Defenses_UpGrade_008_008" for GoldMine.
        /// </summary>
        protected ResourceProcessorLayout():base() {
        }

        public override DefenceUpgradeDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, TALDAREN.Logic.LogicUnit unit) {
            if (null == dialog || preview == null || unit == null) {
                return null;
            }
            DefenceUpgradeDialogContainerHelper helper = base.Set(dialog, preview, unit);
            if(null == dialog || preview == null || unit == null) {
                return null;
            }
            
            BuildingLevelInfo now  = GetNowLevelInfoSafety(unit);
            BuildingLevelInfo next = GetNextLevelInfoSafety(unit);
            BuildingLevelInfo max  = GetMaxLevelInfoSafety(unit);
            if(now == null || next == null || max == null) {
                return null;
            }

            string hpN = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.HpName);
            string hp  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.HpLabel,  now.hp, next.hp);
             
            string productRateN = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.ProductRateName);
            string productRate  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.ProductRateLabel,  now.production_rate, next.production_rate);
             
            string capacityN = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.CapacityName);
            string capacity  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.CapacityLabel,  now.capacity, next.capacity);
            
            helper.SetParameters(
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(hpN,       hp,       now.hp,             next.hp,            max.hp),
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(productRateN,productRate,now.production_rate, next.production_rate,max.production_rate),
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(capacityN,   capacity,now.capacity,      next.capacity,      max.capacity)
                    );

            return helper;
        }
        
        /// <summary>
        /// Three caption and text pairs in display order: hp (rows 6 and 7), production_rate (rows
        /// 8 and 9) and capacity (rows 10 and 11).
        /// </summary>
        private enum DefensesInfoParam {
            HpName = 6, HpLabel = 7,
            ProductRateName = 8, ProductRateLabel = 9,
            CapacityName = 10, CapacityLabel = 11,
        }
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// 貯蔵庫レイアウト
    /// </summary>
    //--------------------------------------------------------------------------
    private abstract class ResourceTankLayout : CommonLayout {
        
        /// <summary>
        /// Abstract base shared by ManaTankLayout (LayoutType 7) and BankLayout (LayoutType 9),
        /// with hp and capacity rows. For example, the Bank capacity caption key is
        /// "Defenses_UpGrade_009_008".
        /// </summary>
        protected ResourceTankLayout():base() {
        }

        public override DefenceUpgradeDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, TALDAREN.Logic.LogicUnit unit) {
            if (null == dialog || preview == null || unit == null) {
                return null;
            }
            DefenceUpgradeDialogContainerHelper helper = base.Set(dialog, preview, unit);
            if(null == dialog || preview == null || unit == null) {
                return null;
            }
            
            BuildingLevelInfo now  = GetNowLevelInfoSafety(unit);
            BuildingLevelInfo next = GetNextLevelInfoSafety(unit);
            BuildingLevelInfo max  = GetMaxLevelInfoSafety(unit);
            if(now == null || next == null || max == null) {
                return null;
            }

            string hpN = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.HpName);
            string hp  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.HpLabel, now.hp, next.hp);
             
            string capacityN = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.CapacityName);
            string capacity  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.CapacityLabel, now.capacity, next.capacity);
            
            helper.SetParameters(
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(hpN,       hp,       now.hp,      next.hp, max.hp),
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(capacityN, capacity, now.capacity,next.capacity, max.capacity)
                    );
            
            return helper;
        }
        
        private enum DefensesInfoParam {
            HpName = 6, HpLabel = 7,
            CapacityName = 8, CapacityLabel = 9,
        }
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// マナ生産機
    /// </summary>
    //--------------------------------------------------------------------------
    private class ManaProcessorLayout : ResourceProcessorLayout {
        
        public ManaProcessorLayout():base() {
        }
        
        public override LayoutType GetLayoutType()
        {
            // LayoutType 6 selects the ManaProcessor texts for the shared processor rows.
            return LayoutType.ManaProcessor;
        }
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// マナ貯蔵庫
    /// </summary>
    //--------------------------------------------------------------------------
    private class ManaTankLayout : ResourceTankLayout {
        
        public ManaTankLayout():base() {
        }
        
        public override LayoutType GetLayoutType()
        {
            // LayoutType 7 selects the ManaTank texts for the shared tank rows.
            return LayoutType.ManaTank;
        }
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// 金鉱山
    /// </summary>
    //--------------------------------------------------------------------------
    private class GoldMineLayout : ResourceProcessorLayout {
        
        public GoldMineLayout():base() {
        }
        
        public override LayoutType GetLayoutType()
        {
            // LayoutType 8, so GoldMine reads its own "Defenses_UpGrade_008_" texts for the same
            // processor rows.
            return LayoutType.GoldMine;
        }
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// 貯蔵庫
    /// </summary>
    //--------------------------------------------------------------------------
    private class BankLayout : ResourceTankLayout {
        
        public BankLayout():base() {
        }
        
        public override LayoutType GetLayoutType()
        {
            // LayoutType 9, so Bank reads its own "Defenses_UpGrade_009_" texts for the same tank
            // rows.
            return LayoutType.Bank;
        }
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// 同じもの
    /// </summary>
    //--------------------------------------------------------------------------
    private class EqualProcessorLayout : ResourceProcessorLayout {
        
        public EqualProcessorLayout():base() {
        }
        
        public override LayoutType GetLayoutType()
        {
            // Returns the ManaProcessor type, so this layout reads exactly the same keys as
            // ManaProcessorLayout.
            return LayoutType.ManaProcessor;
        }
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// 同じもの
    /// </summary>
    //--------------------------------------------------------------------------
    private class EqualTankLayout : ResourceTankLayout {
        
        public EqualTankLayout():base() {
        }
        
        public override LayoutType GetLayoutType()
        {
            // Returns the ManaTank type, so this layout reads exactly the same keys as
            // ManaTankLayout.
            return LayoutType.ManaTank;
        }
    }


    //--------------------------------------------------------------------------
    /// <summary>
    /// 召還ポータルレイアウト
    /// </summary>
    //--------------------------------------------------------------------------
    private class SummoningPortalBaseLayout : CommonLayout {
        
        public SummoningPortalBaseLayout():base() {
        }

        /// <summary>
        /// Common stage plus icons for monsters tied to this building at the next level. It checks
        /// the helper returned by the common stage, then reads the next level info again to get its
        /// level.
        /// </summary>
        public override DefenceUpgradeDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, TALDAREN.Logic.LogicUnit unit) {
            if (null == dialog || preview == null || unit == null) {
                return null;
            }
            DefenceUpgradeDialogContainerHelper helper = base.Set(dialog, preview, unit);
            if(helper == null) {
                return null;
            }

            // 召還可能モンスターを再描画する
            BuildingLevelInfo next = GetNextLevelInfoSafety(unit);

            Vector3 center;
            Vector3 interval;
            helper.GetItemIconCoordinate(out center, out interval);
            // Monsters are matched on both this unitType and next.lv, so the three portal ids each
            // get their own list even though they share LayoutType 10.
            RefleshMonstersIcon(center, interval, helper, GetNextMonster(unit.unitType, next.lv));
            return helper;
        }

        //--------------------------------------------------------------------------
        /// <summary>
        /// LVの一致するモンスターを全て検索する
        /// </summary>
        /// <param name="unitType"></param>
        /// <param name="nextLv"></param>
        /// <returns></returns>
        //--------------------------------------------------------------------------
        private List<MonsterMaster> GetNextMonster(int unitType, int nextLv) {
            // For each monster, every refinable_building_lvs entry whose id equals unitType and
            // whose lv equals nextLv adds that monster, and monsters with no such list are
            // skipped. For example, unitType 300001 with nextLv 2 keeps monsters listing an entry
            // with id 300001 and lv 2.
            List<MonsterMaster> monsters = new List<MonsterMaster>();
            
            foreach(KeyValuePair<int, MonsterMaster> pair in Worker.WorkerMasterData.instance.monsterMaster) {
                if(pair.Value.refinable_building_lvs == null) {
                    continue;
                }
                // 一致する建物ＩＤを算出する
                foreach(RefinableBuildingLv building in pair.Value.refinable_building_lvs) {
                    if(unitType != building.id) {
                        continue;
                    }
                    if(nextLv != building.lv) {
                        continue;
                    }
                    
                    monsters.Add(pair.Value);
                }
            }
            return monsters;
        }

        //--------------------------------------------------------------------------
        /// <summary>
        /// 召還可能モンスターのアイコンを再描画する
        /// </summary>
        /// <param name="center"></param>
        /// <param name="interval"></param>
        /// <param name="helper"></param>
        /// <param name="monsters"></param>
        //--------------------------------------------------------------------------
        private void RefleshMonstersIcon(Vector3 center, Vector3 interval, DefenceUpgradeDialogContainerHelper helper, List<MonsterMaster> monsters) {
            if(null == monsters) {
                return;
            }
            if(helper == null) {
                return;
            }
            List<DefenceUpgradeDialogContainerHelper.ItemIconDesc> desc = new List<DefenceUpgradeDialogContainerHelper.ItemIconDesc>();
            foreach(MonsterMaster monster in monsters) {
                if(monster == null) {
                    continue;
                }
                
                // BrisanixLogicMonsterInfo is built from the master record to supply the localized
                // name, atlas and sprite name used below.
                BrisanixLogicMonsterInfo monsterInfo = new BrisanixLogicMonsterInfo(monster);
                // Row 8 of LayoutType 10 ("Defenses_UpGrade_010_008") wraps the monster name.
                string locStr = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.NewMonster, monsterInfo.localizeName);
                desc.Add(new DefenceUpgradeDialogContainerHelper.ItemIconDesc(monsterInfo.atlas, monsterInfo.spriteName, locStr));
            }
            helper.SetItemIcon(center, interval, desc.ToArray());
        }

        public override LayoutType GetLayoutType()
        {
            // Every portal layout reports LayoutType 10, so they share all text keys.
            return LayoutType.SummoningPortal;
        }
   
        private enum DefensesInfoParam {
            SummonCostName = 6, SummonCostLabel = 7,
            NewMonster = 8,
        }
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// 召還ポータルレイアウト
    /// </summary>
    //--------------------------------------------------------------------------
    private class SummoningPortalLayout : SummoningPortalBaseLayout {
        
        public SummoningPortalLayout():base() {
        }

        /// <summary>
        /// Here base.Set is SummoningPortalBaseLayout.Set, so the monster icons are added before
        /// this row. The caption and text use rows 6 and 7, formatted with now and next capacity.
        /// </summary>
        public override DefenceUpgradeDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, TALDAREN.Logic.LogicUnit unit) {
            if (null == dialog || preview == null || unit == null) {
                return null;
            }
            DefenceUpgradeDialogContainerHelper helper = base.Set(dialog, preview, unit);
            if(null == dialog || preview == null || unit == null) {
                return null;
            }
            
            BuildingLevelInfo now  = GetNowLevelInfoSafety(unit);
            BuildingLevelInfo next = GetNextLevelInfoSafety(unit);
            BuildingLevelInfo max  = GetMaxLevelInfoSafety(unit);
            if(now == null || next == null || max == null) {
                return null;
            }

            string costN = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.SummonCostName);
            string cost  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.SummonCostLabel, now.capacity, next.capacity);
             
            helper.SetParameters(
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(costN,cost,now.capacity,next.capacity,max.capacity)
                    );
            
            return helper;
        }
        
        public override LayoutType GetLayoutType()
        {
            return LayoutType.SummoningPortal;
        }
        
        private enum DefensesInfoParam {
            SummonCostName = 6, SummonCostLabel = 7,
            NewMonster = 8,
        }
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// 召還ポータル（ミニ）レイアウト
    /// </summary>
    //--------------------------------------------------------------------------
    private class MiniSummoningPortalLayout : SummoningPortalLayout {
        
        /// <summary>
        /// Inherits everything from SummoningPortalLayout: the same row, icons and LayoutType 10.
        /// Only its LAYOUT_DIC id, 300002, differs.
        /// </summary>
        public MiniSummoningPortalLayout():base() {
        }
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// 伝説の召還ポータルレイアウト
    /// </summary>
    //--------------------------------------------------------------------------
    private class LegendarySummoningPortalLayout : SummoningPortalBaseLayout {
        
        /// <summary>
        /// Derives from SummoningPortalBaseLayout directly, so it shows the monster icons but adds
        /// no capacity row.
        /// </summary>
        public LegendarySummoningPortalLayout():base() {
        }
    }


    //--------------------------------------------------------------------------
    /// <summary>
    /// 炎上石像レイアウト
    /// </summary>
    //--------------------------------------------------------------------------
    private class FireStatueLayout : CommonLayout {
        
        public FireStatueLayout():base() {
        }

        /// <summary>
        /// Adds hp, damage_per_sec and fst_fire_num rows under LayoutType 11, as rows 6 and 7, 8
        /// and 9, and 10 and 11.
        /// </summary>
        public override DefenceUpgradeDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, TALDAREN.Logic.LogicUnit unit) {
            if (null == dialog || preview == null || unit == null) {
                return null;
            }
            DefenceUpgradeDialogContainerHelper helper = base.Set(dialog, preview, unit);
            if(null == dialog || preview == null || unit == null) {
                return null;
            }
            
            BuildingLevelInfo now  = GetNowLevelInfoSafety(unit);
            BuildingLevelInfo next = GetNextLevelInfoSafety(unit);
            BuildingLevelInfo max  = GetMaxLevelInfoSafety(unit);
            if(now == null || next == null || max == null) {
                return null;
            }

            string hpN = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.HpName);
            string hp  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.HpLabel,  now.hp, next.hp);
             
            string damageRateN = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.AtkName);
            string damageRate  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.AtkLabel,  now.damage_per_sec, next.damage_per_sec);
             
            string capacityN = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.FireHoleName);
            string capacity  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.FireHoleLabel, now.fst_fire_num, next.fst_fire_num);
            
            helper.SetParameters(
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(hpN,       hp,       now.hp,             next.hp,            max.hp),
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(damageRateN,damageRate,now.damage_per_sec,next.damage_per_sec,max.damage_per_sec),
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(capacityN,  capacity,  now.fst_fire_num,   next.fst_fire_num,  max.fst_fire_num)
                    );
            
            return helper;
        }
        
        public override LayoutType GetLayoutType()
        {
            return LayoutType.FireStatue;
        }
        
        private enum DefensesInfoParam {
            HpName = 6, HpLabel = 7,
            AtkName = 8, AtkLabel = 9,
            FireHoleName = 10, FireHoleLabel = 11,
            FireRange = 12,
        }
    }
    
    //--------------------------------------------------------------------------
    /// <summary>
    /// 酸のCannonレイアウト
    /// </summary>
    //--------------------------------------------------------------------------
    private class AcidCannonLayout : CommonLayout {
        
        public AcidCannonLayout():base() {
        }

        /// <summary>
        /// Adds hp and damage_per_sec rows under LayoutType 12, for example the damage caption key
        /// "Defenses_UpGrade_012_008".
        /// </summary>
        public override DefenceUpgradeDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, TALDAREN.Logic.LogicUnit unit) {
            if (null == dialog || preview == null || unit == null) {
                return null;
            }
            DefenceUpgradeDialogContainerHelper helper = base.Set(dialog, preview, unit);
            if(null == dialog || preview == null || unit == null) {
                return null;
            }
            
            BuildingLevelInfo now  = GetNowLevelInfoSafety(unit);
            BuildingLevelInfo next = GetNextLevelInfoSafety(unit);
            BuildingLevelInfo max  = GetMaxLevelInfoSafety(unit);
            if(now == null || next == null || max == null) {
                return null;
            }

            string hpN = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.HpName);
            string hp  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.HpLabel,  now.hp, next.hp);
             
            string damageN = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.AtkName);
            string damage  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.AtkLabel,  now.damage_per_sec, next.damage_per_sec);
            
            helper.SetParameters(
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(hpN,    hp,     now.hp,             next.hp,            max.hp),
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(damageN,damage, now.damage_per_sec, next.damage_per_sec, max.damage_per_sec)
                    );
            
            return helper;
        }
        
        public override LayoutType GetLayoutType()
        {
            return LayoutType.AcidCannon;
        }
        
        private enum DefensesInfoParam {
            HpName = 6, HpLabel = 7,
            AtkName = 8, AtkLabel = 9,
            BulletRange = 10,
        }
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// 磁力の柱レイアウト
    /// </summary>
    //--------------------------------------------------------------------------
    private class MagneticTowerLayout : CommonLayout {
        
        public MagneticTowerLayout():base() {
        }

        /// <summary>
        /// Adds hp and mt_pull_rate rows under LayoutType 13.
        /// </summary>
        public override DefenceUpgradeDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, TALDAREN.Logic.LogicUnit unit) {
            if (null == dialog || preview == null || unit == null) {
                return null;
            }
            DefenceUpgradeDialogContainerHelper helper = base.Set(dialog, preview, unit);
            if(null == dialog || preview == null || unit == null) {
                return null;
            }
            
            BuildingLevelInfo now  = GetNowLevelInfoSafety(unit);
            BuildingLevelInfo next = GetNextLevelInfoSafety(unit);
            BuildingLevelInfo max  = GetMaxLevelInfoSafety(unit);
            if(now == null || next == null || max == null) {
                return null;
            }

            string hpN = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.HpName);
            string hp  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.HpLabel,  now.hp, next.hp);
             
            string attractionRateN = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.AttractionName);
            // mt_pull_rate is multiplied by 100 for the text and for all three descriptor numbers,
            // so they share one scale. For example, 0.25 shows as 25.
            string attractionRate  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.AttractionLabel,  now.mt_pull_rate * 100f, next.mt_pull_rate * 100f);
            
            helper.SetParameters(
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(hpN, hp, now.hp, next.hp, max.hp),
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(attractionRateN, attractionRate, now.mt_pull_rate * 100f, next.mt_pull_rate * 100f, max.mt_pull_rate * 100f)
                    );
            
            return helper;
        }
        
        public override LayoutType GetLayoutType()
        {
            return LayoutType.MagneticTower;
        }
        
        private enum DefensesInfoParam {
            HpName = 6, HpLabel = 7,
            AttractionName = 8, AttractionLabel = 9,
            BulletRange = 10,
        }
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// 雷の塔レイアウト
    /// </summary>
    //--------------------------------------------------------------------------
    private class LightningTowerLayout : CommonLayout {
        
        public LightningTowerLayout():base() {
        }

        /// <summary>
        /// Adds hp, damage_per_sec and mt_paralysis_time rows under LayoutType 14. The paralysis
        /// time uses rows 10 and 11.
        /// </summary>
        public override DefenceUpgradeDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, TALDAREN.Logic.LogicUnit unit) {
            if (null == dialog || preview == null || unit == null) {
                return null;
            }
            DefenceUpgradeDialogContainerHelper helper = base.Set(dialog, preview, unit);
            if(null == dialog || preview == null || unit == null) {
                return null;
            }
            
            BuildingLevelInfo now  = GetNowLevelInfoSafety(unit);
            BuildingLevelInfo next = GetNextLevelInfoSafety(unit);
            BuildingLevelInfo max  = GetMaxLevelInfoSafety(unit);
            if(now == null || next == null || max == null) {
                return null;
            }

            string hpN = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.HpName);
            string hp  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.HpLabel,  now.hp, next.hp);
             
            string damageRateN = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.AtkName);
            string damageRate  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.AtkLabel,  now.damage_per_sec, next.damage_per_sec);
             
            string capacityN = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.EffectTimeName);
            string capacity  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.EffectTimeLabel, now.mt_paralysis_time, next.mt_paralysis_time);
            
            helper.SetParameters(
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(hpN,       hp,       now.hp,                 next.hp,                max.hp),
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(damageRateN,damageRate,now.damage_per_sec,    next.damage_per_sec,    max.damage_per_sec),
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(capacityN,  capacity,  now.mt_paralysis_time,  next.mt_paralysis_time,  max.mt_paralysis_time)
                    );
            
            return helper;
        }
        
        public override LayoutType GetLayoutType()
        {
            return LayoutType.LightningTower;
        }
        
        private enum DefensesInfoParam {
            HpName = 6, HpLabel = 7,
            AtkName = 8, AtkLabel = 9,
            EffectTimeName = 10, EffectTimeLabel = 11,
            BulletRange = 12,
        }
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// トゲボールレイアウト
    /// </summary>
    //--------------------------------------------------------------------------
    private class SpikeBallLayout : CommonLayout {
        
        public SpikeBallLayout():base() {
        }

        /// <summary>
        /// Adds hp and damage_per_sec rows under LayoutType 15.
        /// </summary>
        public override DefenceUpgradeDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, TALDAREN.Logic.LogicUnit unit) {
            if (null == dialog || preview == null || unit == null) {
                return null;
            }
            DefenceUpgradeDialogContainerHelper helper = base.Set(dialog, preview, unit);
            if(null == dialog || preview == null || unit == null) {
                return null;
            }
            
            BuildingLevelInfo now  = GetNowLevelInfoSafety(unit);
            BuildingLevelInfo next = GetNextLevelInfoSafety(unit);
            BuildingLevelInfo max  = GetMaxLevelInfoSafety(unit);
            if(now == null || next == null || max == null) {
                return null;
            }

            string hpN = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.HpName);
            string hp  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.HpLabel,  now.hp, next.hp);
             
            string damageRateN = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.AtkName);
            string damageRate  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.AtkLabel,  now.damage_per_sec, next.damage_per_sec);
            
            helper.SetParameters(
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(hpN,       hp,       now.hp,             next.hp,            max.hp),
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(damageRateN,damageRate,now.damage_per_sec,next.damage_per_sec,max.damage_per_sec)
                    );
            
            return helper;
        }
        
        public override LayoutType GetLayoutType()
        {
            return LayoutType.SpikeBallTower;
        }
        
        private enum DefensesInfoParam {
            HpName = 6, HpLabel = 7,
            AtkName = 8, AtkLabel = 9,
        }
    }
    
    //--------------------------------------------------------------------------
    /// <summary>
    /// 地中ノコギリレイアウト
    /// </summary>
    //--------------------------------------------------------------------------
    private class GroundSawLayout : CommonLayout {
        
        public GroundSawLayout():base() {
        }

        /// <summary>
        /// Adds hp and damage_per_sec rows under LayoutType 16.
        /// </summary>
        public override DefenceUpgradeDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, TALDAREN.Logic.LogicUnit unit) {
            if (null == dialog || preview == null || unit == null) {
                return null;
            }
            DefenceUpgradeDialogContainerHelper helper = base.Set(dialog, preview, unit);
            if(null == dialog || preview == null || unit == null) {
                return null;
            }
            
            BuildingLevelInfo now  = GetNowLevelInfoSafety(unit);
            BuildingLevelInfo next = GetNextLevelInfoSafety(unit);
            BuildingLevelInfo max  = GetMaxLevelInfoSafety(unit);
            if(now == null || next == null || max == null) {
                return null;
            }

            string hpN = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.HpName);
            string hp  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.HpLabel,  now.hp, next.hp);
             
            string damageRateN = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.AtkName);
            string damageRate  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.AtkLabel,  now.damage_per_sec, next.damage_per_sec);
            
            helper.SetParameters(
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(hpN,       hp,       now.hp,             next.hp,            max.hp),
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(damageRateN,damageRate,now.damage_per_sec,next.damage_per_sec,max.damage_per_sec)
                    );
            
            return helper;
        }
        
        public override LayoutType GetLayoutType()
        {
            return LayoutType.GroundSaw;
        }
        
        private enum DefensesInfoParam {
            HpName = 6, HpLabel = 7,
            AtkName = 8, AtkLabel = 9,
        }
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// スローマインレイアウト
    /// </summary>
    //--------------------------------------------------------------------------
    private class SlowMineLayout : CommonLayout {
        
        public SlowMineLayout():base() {
        }

        /// <summary>
        /// Adds four rows with no HP under LayoutType 17: effect_last_time, radius as grid range,
        /// circle_last_time and reuse_cost.
        /// </summary>
        public override DefenceUpgradeDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, TALDAREN.Logic.LogicUnit unit) {
            if (null == dialog || preview == null || unit == null) {
                return null;
            }
            DefenceUpgradeDialogContainerHelper helper = base.Set(dialog, preview, unit);
            if(null == dialog || preview == null || unit == null) {
                return null;
            }
            
            BuildingLevelInfo now  = GetNowLevelInfoSafety(unit);
            BuildingLevelInfo next = GetNextLevelInfoSafety(unit);
            BuildingLevelInfo max  = GetMaxLevelInfoSafety(unit);
            if(now == null || next == null || max == null) {
                return null;
            }

            // The radius is converted once, so the text and the descriptor show the same rounded
            // value.
            float rangeNow  = CalcRange2Grid(now.radius);
            float rangeNext = CalcRange2Grid(next.radius);
            float rangeMax  = CalcRange2Grid(max.radius);

            string effectTimeN  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.EffectTimeName);
            string effectTime   = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.EffectTimeLabel,  now.effect_last_time, next.effect_last_time);

            string rangeN       = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.RangeName);
            string range        = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.RangeLabel,  rangeNow,rangeNext);

            string lifeN        = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.LifeName);
            string life         = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.LifeLabel,  now.circle_last_time, next.circle_last_time);
                                
            string reusePriceN  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.ReusePriceName);
            string reusePrice   = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.ReusePriceLabel, now.reuse_cost, next.reuse_cost);
            
            helper.SetParameters(
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(effectTimeN,  effectTime,  now.effect_last_time,  next.effect_last_time,  max.effect_last_time),
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(rangeN,       range,       rangeNow               ,rangeNext                ,rangeMax),
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(lifeN,        life,        now.circle_last_time,   next.circle_last_time,  max.circle_last_time),
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(reusePriceN,  reusePrice,  now.reuse_cost,         next.reuse_cost,          max.reuse_cost)
                    );
            
            return helper;
        }

        /// <summary>
        /// Halves the radius and rounds it to one decimal. Radius 5 gives 2.5. Radius 3.14 gives
        /// 1.57, which becomes 15.7, rounds to 16 and ends as 1.6. Multiplying by 0.1f can leave a
        /// small float error in the result.
        /// </summary>
        private float CalcRange2Grid(float range) {
            float gridRange = range * 0.5f;
            return Mathf.Round(gridRange * 10.0f) * 0.1f;
        }
        
        public override LayoutType GetLayoutType()
        {
            return LayoutType.SlowMine;
        }
        
        private enum DefensesInfoParam {
            EffectTimeName = 6, EffectTimeLabel = 7,
            RangeName = 8, RangeLabel = 9,
            LifeName = 10, LifeLabel = 11,
            ReusePriceName = 12, ReusePriceLabel = 13,
        }
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// グロウシンボルレイアウト
    /// </summary>
    //--------------------------------------------------------------------------
    private class GrowthSynbolLayout : CommonLayout {
        
        public GrowthSynbolLayout():base() {
        }

        /// <summary>
        /// Adds durability, effect_coefficient and reuse_cost rows under LayoutType 18, then a list
        /// of guide messages.
        /// </summary>
        public override DefenceUpgradeDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, TALDAREN.Logic.LogicUnit unit) {
            if (null == dialog || preview == null || unit == null) {
                return null;
            }
            DefenceUpgradeDialogContainerHelper helper = base.Set(dialog, preview, unit);
            if(null == dialog || preview == null || unit == null) {
                return null;
            }
            
            BuildingLevelInfo now  = GetNowLevelInfoSafety(unit);
            BuildingLevelInfo next = GetNextLevelInfoSafety(unit);
            BuildingLevelInfo max  = GetMaxLevelInfoSafety(unit);
            if(now == null || next == null || max == null) {
                return null;
            }

            // Durability is shown through the HP caption and text rows, 6 and 7.
            string durabilityN  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.HpName);
            string durability   = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.HpLabel,  now.durability, next.durability);

            string powerUpRateN = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.PowerUpRateName);
            // effect_coefficient is shown as a percentage in both the text and the descriptor. For
            // example, 0.2 shows as 20.
            string powerUpRate  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.PowerUpRateLabel,  now.effect_coefficient * 100, next.effect_coefficient * 100);

            string reusePriceN  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.ReusePriceName);
            string reusePrice   = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.ReusePriceLabel, now.reuse_cost, next.reuse_cost);
                                
            helper.SetParameters(
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(durabilityN,   durability,   now.durability,                       next.durability,                         max.durability),
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(powerUpRateN,  powerUpRate,  now.effect_coefficient * 100,         next.effect_coefficient * 100,           max.effect_coefficient * 100),
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(reusePriceN,   reusePrice,   now.reuse_cost,                        next.reuse_cost,          max.reuse_cost)
                    );

            // 文字ガイドを生成する
            List<string> messages = new List<string>();
            // The first guide line is always present. Each true flag on the next level adds one
            // more line, in the order attack, defence, attribute, giving one to four lines.
            messages.Add(GetLocalizeDefensesInfoText((int)DefensesInfoParam.PowerUp));
            
            if(next.monster_atk_flag) {
                messages.Add(GetLocalizeDefensesInfoText((int)DefensesInfoParam.PowerUpAttack));
            }
            
            if(next.monster_def_flag) {
                messages.Add(GetLocalizeDefensesInfoText((int)DefensesInfoParam.PowerUpDefence));
            }
            
            if(next.monster_attr_flag) {
                messages.Add(GetLocalizeDefensesInfoText((int)DefensesInfoParam.PowerUpAttribute));
            }
            helper.SetMessage(messages.ToArray());

            return helper;
        }
        
        public override LayoutType GetLayoutType()
        {
            return LayoutType.GrowthSymbol;
        }
        
        /// <summary>
        /// PowerUp to PowerUpAttribute reuse the numbers 9 to 12, but they are read through the
        /// Defenses_Info pattern. For example, PowerUp gives "Defenses_Info_018_009", while
        /// PowerUpRateLabel gives "Defenses_UpGrade_018_009".
        /// </summary>
        private enum DefensesInfoParam {
            HpName = 6, HpLabel = 7,
            PowerUpRateName = 8, PowerUpRateLabel = 9,
            ReusePriceName = 10, ReusePriceLabel = 11,
            // 文字ガイド関係
            PowerUp = 9,
            PowerUpAttack = 10,
            PowerUpDefence = 11,
            PowerUpAttribute = 12,
        }
    }
    
    //--------------------------------------------------------------------------
    /// <summary>
    /// スパイの目レイアウト
    /// </summary>
    //--------------------------------------------------------------------------
    private class SpyEyeLayout : CommonLayout {
        
        public SpyEyeLayout():base() {
        }

        /// <summary>
        /// Adds effect_last_time and reuse_cost rows under LayoutType 19, for example the reuse
        /// caption key "Defenses_UpGrade_019_008".
        /// </summary>
        public override DefenceUpgradeDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, TALDAREN.Logic.LogicUnit unit) {
            if (null == dialog || preview == null || unit == null) {
                return null;
            }
            DefenceUpgradeDialogContainerHelper helper = base.Set(dialog, preview, unit);
            if(null == dialog || preview == null || unit == null) {
                return null;
            }
            
            BuildingLevelInfo now  = GetNowLevelInfoSafety(unit);
            BuildingLevelInfo next = GetNextLevelInfoSafety(unit);
            BuildingLevelInfo max  = GetMaxLevelInfoSafety(unit);
            if(now == null || next == null || max == null) {
                return null;
            }

            string effectTimeN  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.EffectTimeName);
            string effectTime   = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.EffectTimeLabel, now.effect_last_time, next.effect_last_time);

            string reusePriceN  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.ReusePriceName);
            string reusePrice   = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.ReusePriceLabel, now.reuse_cost, next.reuse_cost);
                                
            helper.SetParameters(
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(effectTimeN,  effectTime,  now.effect_last_time, next.effect_last_time, max.effect_last_time),
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(reusePriceN,  reusePrice,  now.reuse_cost,        next.reuse_cost,        max.reuse_cost)
                    );
            
            return helper;
        }
        
        public override LayoutType GetLayoutType()
        {
            return LayoutType.SpyEye;
        }
        
        private enum DefensesInfoParam {
            EffectTimeName = 6, EffectTimeLabel = 7,
            ReusePriceName = 8, ReusePriceLabel = 9,
        }
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// サイレントチェインレイアウト
    /// </summary>
    //--------------------------------------------------------------------------
    private class SlientChainLayout : CommonLayout {
        
        public SlientChainLayout():base() {
        }

        /// <summary>
        /// Builds the same four rows as SlowMineLayout, but under LayoutType 20, so the text comes
        /// from "Defenses_UpGrade_020_" keys.
        /// </summary>
        public override DefenceUpgradeDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, TALDAREN.Logic.LogicUnit unit) {
            if (null == dialog || preview == null || unit == null) {
                return null;
            }
            DefenceUpgradeDialogContainerHelper helper = base.Set(dialog, preview, unit);
            if(null == dialog || preview == null || unit == null) {
                return null;
            }
            
            BuildingLevelInfo now  = GetNowLevelInfoSafety(unit);
            BuildingLevelInfo next = GetNextLevelInfoSafety(unit);
            BuildingLevelInfo max  = GetMaxLevelInfoSafety(unit);
            if(now == null || next == null || max == null) {
                return null;
            }

            float rangeNow  = CalcRange2Grid(now.radius);
            float rangeNext = CalcRange2Grid(next.radius);
            float rangeMax  = CalcRange2Grid(max.radius);

            string effectTimeN  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.EffectTimeName);
            string effectTime   = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.EffectTimeLabel,  now.effect_last_time, next.effect_last_time);

            string rangeN       = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.RangeName);
            string range        = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.RangeLabel,  rangeNow,rangeNext);

            string lifeN        = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.LifeName);
            string life         = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.LifeLabel,  now.circle_last_time, next.circle_last_time);
                                
            string reusePriceN  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.ReusePriceName);
            string reusePrice   = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.ReusePriceLabel, now.reuse_cost, next.reuse_cost);
            
            helper.SetParameters(
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(effectTimeN,  effectTime,  now.effect_last_time,  next.effect_last_time,  max.effect_last_time),
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(rangeN,       range,       rangeNow               ,rangeNext                ,rangeMax),
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(lifeN,        life,        now.circle_last_time,   next.circle_last_time,  max.circle_last_time),
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(reusePriceN,  reusePrice,  now.reuse_cost,         next.reuse_cost,          max.reuse_cost)
                    );
            
            return helper;
        }

        /// <summary>
        /// Same conversion as SlowMineLayout.CalcRange2Grid: half the radius, rounded to one
        /// decimal.
        /// </summary>
        private float CalcRange2Grid(float range) {
            float gridRange = range * 0.5f;
            return Mathf.Round(gridRange * 10.0f) * 0.1f;
        }
        
        public override LayoutType GetLayoutType()
        {
            return LayoutType.SilentChain;
        }
        
        private enum DefensesInfoParam {
            EffectTimeName = 6, EffectTimeLabel = 7,
            RangeName = 8, RangeLabel = 9,
            LifeName = 10, LifeLabel = 11,
            ReusePriceName = 12, ReusePriceLabel = 13,
        }
    }
    
    //--------------------------------------------------------------------------
    /// <summary>
    /// 雷鳴罠レイアウト
    /// </summary>
    //--------------------------------------------------------------------------
    private class LightningTrapLayout : CommonLayout {
        
        public LightningTrapLayout():base() {
        }

        /// <summary>
        /// Adds damage, thunder_num and reuse_cost rows under LayoutType 21.
        /// </summary>
        public override DefenceUpgradeDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, TALDAREN.Logic.LogicUnit unit) {
            if (null == dialog || preview == null || unit == null) {
                return null;
            }
            DefenceUpgradeDialogContainerHelper helper = base.Set(dialog, preview, unit);
            if(null == dialog || preview == null || unit == null) {
                return null;
            }
            
            BuildingLevelInfo now  = GetNowLevelInfoSafety(unit);
            BuildingLevelInfo next = GetNextLevelInfoSafety(unit);
            BuildingLevelInfo max  = GetMaxLevelInfoSafety(unit);
            if(now == null || next == null || max == null) {
                return null;
            }
            

            string damageRateN  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.DamageRateName);
            // damage is multiplied by 100 for the text and all three descriptor numbers. For
            // example, 1.5 shows as 150.
            string damageRate   = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.DamageRateLabel,  now.damage * 100, next.damage * 100);
             
            string attackCountN = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.AttackCountName);
            string attackCount  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.AttackCountLabel,  now.thunder_num, next.thunder_num);
            
            string reusePriceN  = GetLocalizeDefensesUpgradeText((int)DefensesInfoParam.ReusePriceName);
            string reusePrice   = GetLocalizeDefensesUpgradeText((int) DefensesInfoParam.ReusePriceLabel, now.reuse_cost, next.reuse_cost);
            
            helper.SetParameters(
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(damageRateN,  damageRate,  now.damage *100,  next.damage * 100, max.damage * 100),
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(attackCountN, attackCount, now.thunder_num,  next.thunder_num, max.thunder_num),
                    new DefenceUpgradeDialogContainerHelper.ParameterDesc(reusePriceN,  reusePrice,  now.reuse_cost,    next.reuse_cost,   max.reuse_cost)
                    );
            
            return helper;
        }
        
        public override LayoutType GetLayoutType()
        {
            return LayoutType.LightningTrap;
        }
        
        private enum DefensesInfoParam {
            DamageRateName = 6, DamageRateLabel = 7,
            AttackCountName = 8, AttackCountLabel = 9,
            ReusePriceName = 10, ReusePriceLabel = 11,
        }
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// レイアウト概略
    /// </summary>
    //--------------------------------------------------------------------------
    private interface ILayout {
        /// <summary>
        /// Fills the dialog for the unit and returns the helper, or null when the unit cannot be
        /// shown. DialogStart ignores the result, while the subclass overrides use it to add rows.
        /// </summary>
        DefenceUpgradeDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, TALDAREN.Logic.LogicUnit unit);
        /// <summary>
        /// Called from DialogUpdate on every update once a layout exists.
        /// </summary>
        void LayoutUpdate(DefenceUpgradeDialog dialog);
        /// <summary>
        /// Supplies the first number of every localization key the layout reads.
        /// </summary>
        LayoutType GetLayoutType();
        /// <summary>
        /// Formats the condition row under this layout's type number. Callers reach it through
        /// DefenceUpgradeDialog's method of the same name.
        /// </summary>
        string GetConditionNotEnoughTownhallLvString(TALDAREN.Logic.LogicUnit logic);
    }
    
    //--------------------------------------------------------------------------
    /// <summary>
    /// レイアウト種別
    /// </summary>
    //--------------------------------------------------------------------------
    private enum LayoutType {
        /// <summary>
        /// Values start at 1 and rise by one, ending with GuildPortalLayout at 22. They are written
        /// into keys padded to three digits, so inserting or reordering members shifts the keys of
        /// every later layout.
        /// </summary>
        BrisanixStone = 1,
        Enhancer,
        MagicLab,
        Forge,
        Pixies,
        ManaProcessor,
        ManaTank,
        GoldMine,
        Bank,
        SummoningPortal,
        FireStatue,
        AcidCannon,
        MagneticTower,
        LightningTower,
        SpikeBallTower,
        GroundSaw,
        SlowMine,
        GrowthSymbol,
        SpyEye,
        SilentChain,
        LightningTrap,
        GuildPortalLayout,
    }
}
