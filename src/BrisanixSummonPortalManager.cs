/*
 * Tracks the summoning portal the player last opened and runs portal actions against it. The
 * launch and info handlers set currentUnit and open the matching page, and later checks, cancels,
 * removals and quick finishes all act on that unit. Server commands run as coroutines on the
 * command manager, and their callbacks refresh the open page. Quick finish and resummon pay
 * through a resource cost process first and continue only on SUCCESS, while existsPortal, the
 * enhancer check and the resummon total scan all units rather than the selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TALDAREN;
using TALDAREN.Logic;
using GameServer.Protocol;
using UnityEngine;

/// <summary>
/// 召喚ポータルを管理するクラス
/// </summary>
public class BrisanixSummonPortalManager : SingletonMonoBehaviour<BrisanixSummonPortalManager>
{
    /// <summary>
    /// 召喚ポータル生成処理の実行結果
    /// </summary>
    public enum CreateCheckResult
    {
        /// <summary>
        /// 召喚処理開始okな状態
        /// </summary>
        OK = 0,
        /// <summary>
        /// 召喚ポータルのレベルが足りない
        /// </summary>
        NotEnoughSummonPortalLevel,
        /// <summary>
        /// 生成コストが足りない
        /// </summary>
        NotEnoughCost,
        /// <summary>
        /// キャパシティが足りない
        /// </summary>
        NotEnoughCapacity,
        /// <summary>
        /// 伝説のモンスター精錬数の上限初過
        /// </summary>
        LegendaryMonsterCapacityOver
    }

    /// <summary>
    /// 現在選択中のユニット
    /// </summary>
    public BrisanixLogicUSummonPortal currentUnit;

    /// <summary>
    /// 現在選択中のユニットのID
    /// </summary>
    public int currentUnitID
    {
        get
        {
            return currentUnit.unitID;
        }
    }

    /// <summary>
    /// 現在選択中のユニットが伝説ポータルかどうか
    /// </summary>
    public bool isLegendaryPortal
    {
        get
        {
            // A null selection counts as not legendary, so this getter can be read before any
            // portal has been opened.
            if (currentUnit == null)
                return false;

            if (currentUnit.unitType == (int)BrisanixUnitTypes.LegendarySummoningPortal)
                return true;

            return false;
        }
    }

    /// <summary>
    /// 建物の起動ボタンが押された時の処理
    /// </summary>
    /// <param name="unitID">選択された建物のユニットID</param>
    public void OnLaunchButtonClicked(int unitID)
    {
        // The unit is selected before the page opens, so every later call on this manager targets
        // the clicked building; the ID must belong to a BrisanixLogicUSummonPortal or the cast
        // throws.
        currentUnit = (BrisanixLogicUSummonPortal)LogicDataBase.instance.GetUnitObject(unitID);
        SingletonMonoBehaviour<BrisanixSummonPortal_PageController>.instance.Open();
    }

    /// <summary>
    /// 情報ボタンから開いた場合は、ページ2から開きます
    /// </summary>
    /// <param name="unitID">選択された建物のユニットID</param>
    public void OnSummoningPortalInfoOpened(int unitID)
    {
        currentUnit = (BrisanixLogicUSummonPortal)LogicDataBase.instance.GetUnitObject(unitID);
        SingletonMonoBehaviour<BrisanixSummonPortal_InfoPageController>.instance.Open();
    }
    
    /// <summary>
    /// モンスターが召喚ポータルで生成可能かどうかのチェック
    /// 条件: ポータルのレベル、生産ポータルのキャパシティ、コスト
    /// </summary>
    /// <param name="monsterID">チェック対象のモンスター</param>
    public CreateCheckResult CheckCreateMonster(int monsterID)
    {
        // Checks run in a fixed order and the first failure wins: a legendary monster on a portal
        // that already holds one reports LegendaryMonsterCapacityOver even if cost is also short,
        // and a monster passing level and capacity with refine_cost 500 against a stock of 300
        // yields NotEnoughCost.
        var monsterInfo = MonsterDataHelper.GetMonsterInfo(monsterID);

        // 既に伝説のモンスターがポータルに精錬されている場合はこれ以上精錬できない
        if (monsterInfo.legend && currentUnit.ExistsLegendaryMonster())
            return CreateCheckResult.LegendaryMonsterCapacityOver;

        if (!monsterInfo.CanCreate(currentUnit))
            return CreateCheckResult.NotEnoughSummonPortalLevel;
        
        if (!currentUnit.HasCapacityForRefineMonster(monsterID))
            return CreateCheckResult.NotEnoughCapacity;

        // A cost equal to the stock of the named resource type passes.
        if (monsterInfo.refine_cost > LogicResource.instance.GetStock(monsterInfo.refine_cost_type))
            return CreateCheckResult.NotEnoughCost;

        return CreateCheckResult.OK;
    }

    public bool existsPortal()
    {
        List<LogicUnit> portals = LogicDataBase.instance.GetAllUnit();
        // Only regular or mini summoning portals with level above zero count; the search stops at
        // the first match.
        LogicUnit unit = portals.Find((LogicUnit _unit)=> 
            {
                return (_unit.unitType == (int)BrisanixUnitTypes.SummoningPortal || _unit.unitType == (int)BrisanixUnitTypes.MiniSummoningPortal) && _unit.level > 0;
            });

        if (unit != null)
            return true;

        return false;
    }

    /// <summary>
    /// 精錬キャンセル処理
    /// </summary>
    public void CancelRefinMonster(int monsterID, Action endCallback)
    {
        // The page is refreshed and endCallback invoked whatever isSuccess reports, so endCallback
        // must not be null.
        StartCoroutine(SingletonMonoBehaviour<BrisanixCommandManager>.instance.RefineCancelMonster(currentUnit, monsterID, (bool isSuccess) => {
            SingletonMonoBehaviour<BrisanixSummonPortal_PageController>.instance.RefreshView();
            endCallback();
        }));
    }

    public void RemoveStockedMonsters(RemoveMonsterInfo[] monsters)
    {
        // The info page refreshes whether or not the removal succeeded.
        StartCoroutine(SingletonMonoBehaviour<BrisanixCommandManager>.instance.RemoveMonsters(currentUnit, monsters, (bool isSuccess) => {
            SingletonMonoBehaviour<BrisanixSummonPortal_InfoPageController>.instance.Refresh();
        }));
    }

    /// <summary>
    /// 精錬の早送り
    /// </summary>
    public IEnumerator QuickFinish()
    {
        // isDone turns true only when payment of the cost, computed for the current clock time,
        // reports SUCCESS; otherwise no command is sent.
        bool isDone = false;
        yield return StartCoroutine( BrisanixResourceCostProcess.Create().Exec(currentUnit.GetQuickFinishCost(Clock.instance.GetTime()), (result) =>
        {
            if (result == BrisanixResourceCostProcess.Result.SUCCESS)
                isDone = true;
        }));

        if (!isDone)
            yield break;

        // 精錬の早送り
        StartCoroutine(SingletonMonoBehaviour<BrisanixCommandManager>.instance.QuickFinishRefiningMonster(currentUnit, (isSuccess, monsterIDs) => {
            // This command coroutine is started but not awaited, so QuickFinish ends before these
            // quest checks, the sound and the refresh run.
            for (int i = 0; i < monsterIDs.Length; i++)
            {
                CallQuest03(monsterIDs[i].monster_id);
            }
            BrisanixSoundManager.se.Play(Brisanix.SE.ID_202);
            SingletonMonoBehaviour<BrisanixSummonPortal_PageController>.instance.RefreshView();
        }));
    }

    /// <summary>
    /// 精錬早送りが可能かどうかのチェック
    /// </summary>
    public bool CheckQuickFinish(out Cost cost)
    {
        return currentUnit.CheckQuickFinish(out cost);
    }

    /// <summary>
    /// 現在選択中のユニットのキャパシティを取得 
    /// </summary>
    public void GetCurrentUnitCapacity(out int used, out int max)
    {
        var unit = this.currentUnit;
        used = unit.usedCapacity;
        max = unit.monsterCapacity;
    }

    /// <summary>
    /// 生成可能な召喚ポータルがあるかを調べる
    /// </summary>
    public bool CanCreateMonsterForEnhancer(int monsterID)
    {
        // Returns false when the lookup for type value 300 gives null, otherwise true at the first
        // found portal that can create the monster.
        var portals = TALDAREN.UnitManager.instance.FindBuildingTyps(300);
        if (portals == null)
            return false;

        var monsterInfo = MonsterDataHelper.GetMonsterInfo(monsterID);
        foreach (var obj in portals)
        {
            var can = monsterInfo.CanCreate((BrisanixLogicUSummonPortal)obj);
            if (can)
                return true;
        }

        return false;
    }

    /// <summary>
    /// モンスターを生成するために必要なポータルレベルを取得する
    /// </summary>
    /// <param name="monsterID">取得対象のモンスター</param>
    /// <returns>-1の場合は設定が見つからなかった場合</returns>
    public int GetRefinablePortalLv(int unitType, int monsterID)
    {
        var monsterInfo = MonsterDataHelper.GetMonsterInfo(monsterID);
        // Returns -1 both when the monster has no refinable level list and when no entry's id
        // equals unitType; with entries for ids 10 and 20, unitType 20 returns the second entry's
        // lv.
        if (monsterInfo.master.refinable_building_lvs == null)
            return -1;

        var info = Array.Find(monsterInfo.master.refinable_building_lvs, (RefinableBuildingLv _info) => { return _info.id == unitType; });
        if (info == null)
            return -1;

        return info.lv;
    }


    /// <summary>
    /// 再召喚にかかるコストの合計
    /// </summary>
    public int GetAllResummonCost()
    {
        // Sums rerefineCost over units of type 300003; two portals costing 100 and 250 give 350,
        // and none gives 0.
        var legendaryPortals = LogicDataBase.instance.FindAllLogicUnitsByUnitType(300003);

        int cost = 0;
        foreach (BrisanixLogicUSummonPortal portal in legendaryPortals)
        {
            cost += portal.rerefineCost;
        }

        return cost;
    }

    /// <summary>
    /// 再召喚
    /// </summary>
    public IEnumerator AllResummon()
    {
        // Stops before any payment prompt when no legendary portal exists or the total cost is 0.
        var legendaryPortal = LogicDataBase.instance.FindAllLogicUnitsByUnitType((int)BrisanixUnitTypes.LegendarySummoningPortal);
        if (legendaryPortal.Count <= 0)
            yield break;

        var refineCost = GetAllResummonCost();
        if (refineCost == 0)
            yield break;

        bool isSuccess = false;
        // The whole mana total is paid before any portal is rerefined.
        yield return StartCoroutine(BrisanixResourceCostProcess.Create().Exec(new Cost(ResourceType.Mana, refineCost), true, (result) =>
        {
            if (result == BrisanixResourceCostProcess.Result.SUCCESS)
                isSuccess = true;
        }));

        if (!isSuccess)
            yield break;

        var reqUMs = new List<UserMonstersRerefine.UnitMonsters>();
        foreach (BrisanixLogicUSummonPortal portal in legendaryPortal)
        {
            // Only positive monster IDs go into the request, so portals returning 0 or less are
            // left out.
            int monsterId = portal.MonsterRerefine();

            if (monsterId > 0)
            {
                var unitMonst = new UserMonstersRerefine.UnitMonsters();
                unitMonst.monster_id = monsterId;
                unitMonst.unit_id = portal.unitID;
                reqUMs.Add(unitMonst);
            }
        }

        if (reqUMs.Count > 0)
        {
            var reqParam = new UserMonstersRerefine.Request();
            // One request carries the client time and a monster_id and unit_id pair for each
            // rerefined portal.
            reqParam.time = Clock.instance.GetTime();
            reqParam.unit_monsters = reqUMs.ToArray();
            // The mana is already spent when the request is sent. An error shows the reboot dialog
            // and returns to the title, as a failed portal command does.
            BrisanixServiceManager.service.gsConnection.UserMonstersRerefine(reqParam, (UserMonstersRerefine.Response response, AsyncRequestError err) =>
             {
                 if (err != AsyncRequestError.None)
                 {
                     DialogManager.DialogBase dialog = new BrisanixRebootDialog(LocalizeManager.Get("CommunicationError_TITLE"), LocalizeManager.Get("CommunicationError_HAKONIWA"), LocalizeManager.Get("Button_Txt_001"), false);
                     StartCoroutine(DialogManager.instance.Exec(dialog, false, (string buttonName) =>
                     {
                         BrisanixSceneChangeManager.instance.LoadLevel(Scene.Title);
                     }));
                 }
             });
        }
    }

    /// <summary>
    /// モンスター生成時のクエスト達成チェック
    /// </summary>
    public void CallQuest03(int monsterID)
    {
        // When no quest manager is present the check is skipped; otherwise the quest-type-003
        // complete ID for this monster is checked for clearing.
        BrisanixQuestManager questManager = SingletonMonoBehaviour<BrisanixQuestManager>.instance;
        if (null != questManager)
        {
            questManager.CheckClearQuest(questManager.GetCompleteID_QuestType003(monsterID));
        }
    }
}
