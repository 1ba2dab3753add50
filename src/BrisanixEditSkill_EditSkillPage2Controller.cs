/*
 * Drives a page for editing one deck's skills: browsing passive and active skills by job type and
 * job level, unlocking or levelling them with skill points, resetting all skills for mana, and
 * placing active skills in four deck slots by drag and drop. OpenDeck builds lookup caches once,
 * copies the deck's saved slots into initialSlot and tmpSlot, finds the UI objects, then calls
 * ShowJobSkillInfo to draw the page for dispJobType. Drag and drop callbacks change only tmpSlot.
 * LeavePage compares tmpSlot with initialSlot and sends it to the server only when they differ.
 * Unlock, level-up and reset run as coroutines around the static Request methods, which wait for
 * the server callback and update local managers on success; the page is then redrawn, quests are
 * checked and new-job dialogs are shown.
 */
using System.Collections;
using System.Collections.Generic;
using Worker;
using TALDAREN;
using TALDAREN.Logic;
using UnityEngine;
using GameServer.Protocol;
using Brisanix;

public class BrisanixEditSkill_EditSkillPage2Controller : PageControllerBase<BrisanixEditSkill_EditSkillPage2Controller>
{
    /// <summary>
    /// Highest level from 1 to MAX_JOB_LEVEL whose "Lv{n}_Sprite" container was found. It is
    /// computed only when lvContainers is first built, and serves as the divisor for the scroll
    /// position.
    /// </summary>
    private int availableJobLevel;
    /// <summary>
    /// Highest job_lv across all jobMaster entries, gathered once in OpenDeck. Level containers
    /// above it are hidden and skipped by every per-level loop.
    /// </summary>
    private int maxJobLevel;

    /// <summary>
    /// Skill lists keyed by job type, job level and skill type, filled once in OpenDeck. Keys exist
    /// only for job types in availableJobTypes and levels 1 to MAX_JOB_LEVEL; indexing any other
    /// combination throws KeyNotFoundException.
    /// </summary>
    private Dictionary<ClassSkillDicKey, SkillMaster[]> classSkillDic;
	/// <summary>
	/// Number of active-skill slots in a deck. SetSkillItems also uses it as the number of passive
	/// and of active buttons each level grid gets, so a freshly built grid has 8 children.
	/// </summary>
	public static readonly int SKILL_SLOT_COUNT = 4;
    /// <summary>
    /// Fixed at 3; it sizes lvContainers and bounds every per-level loop and the classSkillDic
    /// keys.
    /// </summary>
    static readonly int MAX_JOB_LEVEL = 3;
    /// <summary>
    /// Passive comes before Active, so every combined skill list built from this array puts passive
    /// skills first. SetSkillItems creates passive buttons before active ones in the same order.
    /// </summary>
    static readonly BrisanixSkillType[] skillTypes = new BrisanixSkillType[] { BrisanixSkillType.Passive, BrisanixSkillType.Active };

    /// <summary>
    /// Maps a skill id, as a string, to the list button that currently shows it. It is rebuilt on
    /// each SetSkillItems and is used for tweens, drag state and drop failures. Only skills of the
    /// displayed job type are in it.
    /// </summary>
    Dictionary<string, GameObject> skillObjList = new Dictionary<string, GameObject>();
    /// <summary>
    /// Slots as they were when the deck was opened. LeavePage compares tmpSlot against it to decide
    /// whether a save request is needed.
    /// </summary>
    TmpSkillSlot initialSlot = new TmpSkillSlot();
    /// <summary>
    /// Working copy of the deck's active-skill slots. Drag and drop edits it, and LeavePage sends
    /// it to the server.
    /// </summary>
    TmpSkillSlot tmpSlot = new TmpSkillSlot();
    /// <summary>
    /// Distinct job_type values sorted ascending; null until the first OpenDeck. Its order defines
    /// how GetNextJobType and GetPrevJobType cycle.
    /// </summary>
    List<int> availableJobTypes;
    /// <summary>
    /// Weapon sprite per job type for the weapon selector. Types missing here fall back to the
    /// Assasin entry in GetCommonJobSpriteNames.
    /// </summary>
    Dictionary<BrisanixJobType, string> jobTypeToCommonSpriteNames = new Dictionary<BrisanixJobType, string>()
    {
        { BrisanixJobType.Assasin, "weapon_twinsword_1" },
        { BrisanixJobType.Figter, "weapon_longsword_1" },
        { BrisanixJobType.Archer, "weapon_bow_1" },
        { BrisanixJobType.Sorcery, "weapon_staff_1" },
        { BrisanixJobType.Monk, "weapon_claw_1" },
        { BrisanixJobType.Dwarf, "weapon_axe_1" },
    };

    // UI GameObject
    GameObject[] lvContainers;
    /// <summary>
    /// Parent of the slot surfaces and of the icons for equipped skills. It is hidden whenever the
    /// displayed job type is not the deck's job.
    /// </summary>
    GameObject skillSlotContainer;
    /// <summary>
    /// Drop surfaces sorted by slotID in OpenDeck, so a 1-based slot number n addresses element n -
    /// 1.
    /// </summary>
    BrisanixEditSkill_DragSkillSurface[] compSlotSurfaces;
    GameObject weaponPartsContainer;
    GameObject skillPointContainer;
    /// <summary>
    /// The passive, weapon, confirmation, help and mask panels are the set that IsOpenAnyPanel
    /// checks and CloseAllPanel hides.
    /// </summary>
    GameObject skillPassiveDialogPanel;
    GameObject skillWeaponDialogPanel;
    GameObject skillOneMoreDialogPanel;
    GameObject skillHelpPanel;
    /// <summary>
    /// Shown during the unlock tween. Undo does nothing while it is active, and tapping its
    /// background skips the tween.
    /// </summary>
    GameObject skillMaskPanel;
    UIScrollView compScrollView;
    /// <summary>
    /// Button prefabs are loaded from Resources only once, on the first OpenDeck, and reused after
    /// that.
    /// </summary>
    GameObject passiveSkillPrefab;
    GameObject activeSkillPrefab;

    /// <summary>
    /// Icon atlases are looked up under this path when skill icons are set on list buttons and
    /// dialogs.
    /// </summary>
    UIAtlasCache atlasCache = new UIAtlasCache("Atlas/Skill/");
    /// <summary>
    /// Deck being edited. It defaults to 1 and is replaced by each OpenDeck call.
    /// </summary>
    int targetDeckSlotID = 1;
    /// <summary>
    /// Job type whose skills are displayed. It starts as the deck's job and changes with the weapon
    /// selector; while it differs from the deck's job, slots are hidden and dragging is forced off.
    /// </summary>
    int dispJobType = 1;
    /// <summary>
    /// 0 means the shared confirmation dialog confirms a skill reset. Values 1 to 3 mean it
    /// confirms a bulk unlock of that level. CloseAllPanel sets it back to 0.
    /// </summary>
    int currentAllSkillUnlockLv = 0;
    /// <summary>
    /// Skill shown in the open passive or weapon dialog, read by that dialog's confirm button.
    /// CloseAllPanel replaces it with an empty SkillMaster.
    /// </summary>
    SkillMaster currentOpenSkillInfo = new SkillMaster();

    /// <summary>
    /// Set by tapping the mask background. PlayUnlockTween reads it once per frame and clears it
    /// after stopping the tweens.
    /// </summary>
    bool isSkipUnlockTween = false;

    /// <summary>
    /// True while the confirmation dialog was opened by OpenAllSkillUnlockDialogPanel and has not
    /// been closed through CloseAllPanel or confirmed.
    /// </summary>
    bool isAllSkillUnlockMode => currentAllSkillUnlockLv != 0;

    bool IsUnlockSkill(SkillMaster info)
    {
        return IsUnlockSkill(info.id);
    }

    bool IsUnlockSkill(int skillID)
    {
        // A skill with no state entry in the skill manager counts as locked.
        var skillState = TALDAREN.Singleton<BrisanixSkillManager>.instance.GetSkillState(skillID);
        return skillState != null && skillState.isUnlock;
    }

    /// <summary>
    /// スロットの番号を返す、なければ0を返す
    /// </summary>
    /// <returns>>=1 || 0</returns>
    public int GetActiveSkillSlotNo(int skillID)
    {
        // Reads tmpSlot, so the answer reflects unsaved drag edits rather than the saved deck. For
        // example, slots {0, 57, 0, 0} give 2 for skill 57 and 0 for any skill not slotted.
        return this.tmpSlot.GetSlotNo(skillID);
    }

    bool HasEnoughJobLvOf(SkillMaster info)
    {
        // Compares the player's current class level for the skill's job type with the level of the
        // job the skill belongs to. For example, class level 2 against a level-3 job gives false.
        return TALDAREN.Singleton<BrisanixJobManager>.instance.classLv[info.job_type] >= TALDAREN.Singleton<BrisanixJobManager>.instance.GetJobLv(info.job_id);
    }

    TALDAREN.Cost GetSkillResetCost()
    {
        var player = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
        // Cost grows with spent points and is capped. For example, 12 used points at 50 per point
        // gives 600; with a limit of 500 the cost is 500. No spent points gives a cost of 0.
        var spResetCost = Mathf.Min(player.used_skill_point * WorkerMasterData.instance.constants.skill_reset_cost_per_point, WorkerMasterData.instance.constants.skill_reset_cost_limit);
        return new TALDAREN.Cost(TALDAREN.ResourceType.Mana, spResetCost);
    }

    int GetSkillPointForAllUnlock(BrisanixJobType dispJobType, int lv)
    {
        // Collects passive skills and then active skills of one job type and level from the cache.
        // Only skills still locked add their point cost, so the sum is 0 once everything at that
        // level is unlocked.
        var skills = new List<SkillMaster>();
        foreach (var skillType in skillTypes)
        {
            skills.AddRange(classSkillDic[new ClassSkillDicKey() { jobType = dispJobType, jobLv = lv, skillType = skillType }]);
        }
        var sp = 0;
        foreach (var skillInfo in skills)
        {
            if (!IsUnlockSkill(skillInfo))
            {
                sp += TALDAREN.Singleton<BrisanixSkillManager>.instance.GetUseSkillPoint(skillInfo.id);
            }
        }
        return sp;
    }

    public static int GetJobID(int type, int jobLv)
    {
        // The level goes in the hundreds and the type below it. For example, type 3 at level 2
        // gives 203. CheckNewJobLevel splits an id back with % 100 and / 100.
        return jobLv * 100 + type;
    }

    string GetCommonJobSpriteNames(BrisanixJobType type)
    {
        // Unknown job types show the Assasin sprite instead of failing.
        return jobTypeToCommonSpriteNames.ContainsKey(type) ? jobTypeToCommonSpriteNames[type] : jobTypeToCommonSpriteNames[BrisanixJobType.Assasin];
    }

    int GetNextJobType(int jobType)
    {
        // Wraps around the sorted list. For [1, 2, 3], the next type after 3 is 1. A type not in
        // the list gives FindIndex -1, which becomes 0, the first type.
        var idx = availableJobTypes.FindIndex(type => type == jobType);
        idx += 1;
        if (idx >= availableJobTypes.Count) idx = 0;
        return availableJobTypes[idx];
    }

    int GetPrevJobType(int jobType)
    {
        // Wraps the other way. For [1, 2, 3], the type before 1 is 3. A type not in the list gives
        // -2, which becomes the last type.
        var idx = availableJobTypes.FindIndex(type => type == jobType);
        idx -= 1;
        if (idx < 0) idx = availableJobTypes.Count - 1;
        return availableJobTypes[idx];
    }

    public override void Open()
    {
        // Opening without a deck edits deck slot 1.
        OpenDeck(1);
    }

    public void OpenDeck(int deckSlotID)
    {
        // The base Open runs before the finds and redraw below, which read pageContainer.
        base.Open();
        TALDAREN.SingletonMonoBehaviour<EditRoom_SceneUIController>.instance.isNewSkillPoint = false;

        // Prefabs are loaded lazily and only once; later opens reuse the cached references.
        if (passiveSkillPrefab == null) passiveSkillPrefab = Resources.Load("Prefabs/UI/MyPage/EditSkill/PassiveSkillButton") as GameObject;
        if (activeSkillPrefab == null) activeSkillPrefab = Resources.Load("Prefabs/UI/MyPage/EditSkill/ActiveSkillButton") as GameObject;

        // Built only on the first open. Each job_type is added once, and maxJobLevel is raised to
        // the largest job_lv seen along the way.
        if (availableJobTypes == null)
        {
            availableJobTypes = new List<int>();
            foreach (JobMaster jobMaster in WorkerMasterData.instance.jobMaster.Values)
            {
                if (!availableJobTypes.Exists(type => type == jobMaster.job_type)) availableJobTypes.Add(jobMaster.job_type);
                if (jobMaster.job_lv > maxJobLevel) maxJobLevel = jobMaster.job_lv;
            }
            availableJobTypes.Sort();
        }
        // Needs availableJobTypes, so it comes after the block above. It holds one entry per job
        // type, per level 1 to 3 and per skill type.
        if (classSkillDic == null)
        {
            classSkillDic = new Dictionary<ClassSkillDicKey, SkillMaster[]>();
            foreach (var jobType in availableJobTypes)
            {
                for (var jobLv = 1; jobLv <= MAX_JOB_LEVEL; jobLv++)
                {
                    foreach (var skillType in skillTypes)
                    {
                        var key = new ClassSkillDicKey() { jobType = (BrisanixJobType)jobType, jobLv = jobLv, skillType = skillType };
                        classSkillDic[key] = TALDAREN.Singleton<BrisanixSkillManager>.instance.GetClassSkillList(jobType, jobLv, skillType);
                    }
                }
            }
        }

        // Both slot copies start from the deck's saved skills and stay equal until a drop edits
        // tmpSlot, so leaving without changes sends nothing.
        var playerData = (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
        targetDeckSlotID = deckSlotID;
        dispJobType = playerData.GetJobType(targetDeckSlotID);
        initialSlot.Init(targetDeckSlotID);
        tmpSlot.Init(targetDeckSlotID);

        // find 系開始
        skillSlotContainer = TALDAREN.Utility.FindChild(pageContainer, "SkillSlotContainer");
        // Slot glows start hidden; SkillDragStart turns them on and SkillDragFinished turns them
        // off again.
        foreach (var surface in GetActiveSkillSlots())
        {
            var emptySlotSprite = TALDAREN.Utility.FindComponentAll<UISprite>(surface, "SkillEmptyLightSprite");
            if (emptySlotSprite != null) emptySlotSprite.enabled = false;
        }
        // Inactive children are included, and the sort by slotID lets InitSkillItem index a
        // surface by slot number.
        compSlotSurfaces = skillSlotContainer.GetComponentsInChildren<BrisanixEditSkill_DragSkillSurface>(true);
        // Slot番号順に並び替え
        System.Array.Sort(compSlotSurfaces, (BrisanixEditSkill_DragSkillSurface a, BrisanixEditSkill_DragSkillSurface b) =>
        {
            // Ascending order by slotID; the subtraction gives the sign that Array.Sort expects.
            return a.slotID - b.slotID;
        });
        // スロット画像用のコンテナ
        weaponPartsContainer = TALDAREN.Utility.FindChild(pageContainer, "WeaponPartsSprite");

        // スキルポイント
        skillPointContainer = TALDAREN.Utility.FindChild(pageContainer, "SkillPointContainer");

        // スキル説明ダイアログ
        skillPassiveDialogPanel = TALDAREN.Utility.FindChild(pageContainer, "SkillPassiveDialogPanel");
        skillWeaponDialogPanel = TALDAREN.Utility.FindChild(pageContainer, "SkillWeaponDialogPanel");
        skillOneMoreDialogPanel = TALDAREN.Utility.FindChild(pageContainer, "SkillOneMoreDialogPanel");
        skillHelpPanel = TALDAREN.Utility.FindChild(pageContainer, "SkillHelpPanel");

        skillMaskPanel = TALDAREN.Utility.FindChild(pageContainer, "SkillMaskPanel");

        compScrollView = TALDAREN.Utility.FindComponentAll<UIScrollView>(pageContainer, "SkillPageScroll View");

        // Level containers are looked up only on the first open. A missing container leaves a null
        // entry that later loops skip, and containers above maxJobLevel are hidden.
        if (lvContainers == null)
        {
            lvContainers = new GameObject[MAX_JOB_LEVEL];
            for (var i = 0; i < MAX_JOB_LEVEL; i++)
            {
                var level = i + 1;
                lvContainers[i] = TALDAREN.Utility.FindChild(pageContainer, "Lv" + level + "_Sprite");
                if (lvContainers[i] != null && availableJobLevel < level) availableJobLevel = level;
                if (lvContainers[i] != null) lvContainers[i].SetActive(maxJobLevel >= level);
            }
        }
        // find系終了

        // UIの表示を初期設定
        CloseAllPanel();
        // Opening builds the grid buttons and the slot icons; later redraws pass false and reuse
        // the existing buttons.
        ShowJobSkillInfo(true);
        // Scrolls to the deck's job level as a fraction of the level range. For example, class
        // level 2 with availableJobLevel 3 gives (2 - 1) / (3 - 1) = 0.5.
        compScrollView.ResetScrollBar((float)(TALDAREN.Singleton<BrisanixJobManager>.instance.classLv[dispJobType] - 1) / (availableJobLevel - 1), false);

        var p = (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
        // The tutorial coroutine starts only if that tutorial is not yet cleared, and it runs
        // alongside the page.
        if (!p.IsClearedIndividualTurorial(1))
        {
            StartCoroutine(StartTutorial());
        }
    }

    protected override void CloseCommon()
    {
        // Slot icons and drag icons are destroyed while skillObjList is still filled, because
        // DestroyDragIcon reports each icon through OnSkillSlotDropFailed, which looks up list
        // buttons in that map.
        DestroySlotSkillItem();
        skillObjList.Clear();
        base.CloseCommon();
    }

    public override void Undo()
    {
        // Back input is ignored during the unlock tween. Otherwise the first press closes open
        // dialogs and a later press leaves the page through Back, saving slot changes on the way.
        if (skillMaskPanel.activeInHierarchy)
        {
            return;
        }
        if (IsOpenAnyPanel())
        {
            CloseAllPanel();
        }
        else
        {
            StartCoroutine(LeavePage(false));
        }
    }

    /// <summary>
    /// ボタンを押したら呼ばれます
    /// </summary>
    /// <param name="uiButton">どの「UIButton」を押したか判定します</param>
    public override void ClickButton(UIButton uiButton)
    {
        // Buttons are routed by GameObject name, so a renamed button in the prefab silently falls
        // into the default case.
        switch (uiButton.name)
        {
            case "SkillEditCloseButton":
                StartCoroutine(LeavePage(true));
                break;

            case "SkillEditBackButton":
                StartCoroutine(LeavePage(false));
                break;

            case "SkillPassiveDialogCloseButton":
                skillPassiveDialogPanel.SetActive(false);
                break;

            case "SkillWeaponDialogCloseButton":
                skillWeaponDialogPanel.SetActive(false);
                break;

            // スキルリセットボタン
            case "SkillPointButtonSprite":
                OpenSkillResetDialogPanel();
                break;
            // スキルリセットダイアログのキャンセルボタン
            case "SkillOneMoreDialogCloseButton":
                skillOneMoreDialogPanel.SetActive(false);
                break;

            // 操作説明
            case "HelpSprite":
                OpenHelpPanel();
                break;
            case "SkillHelpBgSprite":
                skillHelpPanel.SetActive(false);
                break;

            // 武器選択
            case "ColliderContainerUp":
                // The Up collider steps to the previous job type in sorted order and Down to the
                // next, each wrapping around; both redraw without rebuilding the grids.
                dispJobType = GetPrevJobType(dispJobType);
                ShowJobSkillInfo();
                break;
            case "ColliderContainerDown":
                dispJobType = GetNextJobType(dispJobType);
                ShowJobSkillInfo();
                break;

            // スキル習得
            case "PassiveSkillButtonSprite":
                StartCoroutine(RunUnlockSkill(currentOpenSkillInfo));
                break;
            // スキル習得 or レベルアップ
            case "WeaponSkillButtonSprite":
                // Skill level 0 means not yet learned, so the same dialog button unlocks it;
                // otherwise it raises the level.
                if (TALDAREN.Singleton<BrisanixSkillManager>.instance.GetSkillLv(currentOpenSkillInfo.id) == 0)
                {
                    StartCoroutine(RunUnlockSkill(currentOpenSkillInfo));
                }
                else
                {
                    StartCoroutine(RunLevelupSkill(currentOpenSkillInfo));
                }
                break;

            // スキルポイントリセット or 一括習得
            case "SkillOneMoreButtonSprite":
                // The bulk level is passed to the coroutine as an argument, so clearing the field
                // right after starting it does not change the running unlock.
                if (isAllSkillUnlockMode)
                {
                    StartCoroutine(RunUnlockSkills((BrisanixJobType)dispJobType, currentAllSkillUnlockLv));
                    currentAllSkillUnlockLv = 0;
                }
                else
                {
                    StartCoroutine(RunResetAllSkills());
                }
                break;
            case "SkillPassiveBgSprite2":
                CloseAllPanel();
                break;
            case "SkillWeaponBgSprite2":
                CloseAllPanel();
                break;
            case "SkillOneMoreBgSprite2":
                CloseAllPanel();
                break;

            case "SkillAllButtonSpriteLv1":
                OpenAllSkillUnlockDialogPanel(1);
                break;
            case "SkillAllButtonSpriteLv2":
                OpenAllSkillUnlockDialogPanel(2);
                break;
            case "SkillAllButtonSpriteLv3":
                OpenAllSkillUnlockDialogPanel(3);
                break;

            case "SkillMaskBgSprite":
                // Requests that the running unlock tween stop early. CloseAllPanel also hides the
                // mask at once.
                isSkipUnlockTween = true;
                CloseAllPanel();
                break;

            default:
                break;
        }
    }

    IEnumerator LeavePage(bool isCloseOrBack)
    {
        // On a defence deck, every slot whose skill is marked as not usable against bosses is
        // cleared before saving. Skill level 0 looks up level 1 data.
        if (MyPageDeckController.GetDeckLabel(this.targetDeckSlotID) == MyPageDeckController.DeckLabel.Defence)
        {
            for (var i = 0; i < BrisanixEditSkill_EditSkillPage2Controller.SKILL_SLOT_COUNT; ++i)
            {
                int skillID = this.tmpSlot.GetSlot(i);
                int skillLV = TALDAREN.Singleton<BrisanixSkillManager>.instance.GetSkillLv(skillID);
                var skillBase = Worker.WorkerMasterData.instance.GetActiveSkill(skillID, skillLV == 0 ? 1 : skillLV);
                if (skillBase != null && skillBase.skill_boss_use == false)
                {
                    // Writing 0 empties the slot; the empty callback ignores the fact that the
                    // slot was occupied.
                    this.tmpSlot.SetSlot(0, i, () => { });
                }
            }
        }

        // The server is contacted only when the edited slots differ from those captured at open.
        // The local cache is stored only when the request succeeds; otherwise the page stays open.
        if (!initialSlot.IsEqualSlots(tmpSlot))
        {
            BrisanixGameSystemManager.instance.StartLoadSpinner(true);
            var isSaved = false;
            // isSaved becomes true only for an OK result. On success RequestUpdateEquipSkill has
            // already written the slots into the player data.
            yield return StartCoroutine(BrisanixEditSkill_EditSkillPage2Controller.RequestUpdateEquipSkill(targetDeckSlotID, tmpSlot.GetSlotsCopy(), (response, err) => isSaved = err == AsyncRequestError.OK));
            if (!isSaved)
            {
                BrisanixGameSystemManager.instance.StopLoadSpinner();
                // On failure the spinner stops and the coroutine ends before the slots are reset,
                // so the page stays open with the edits kept.
                yield break;
            }
            var playerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
            // The cache entry uses the deck's own job type taken from player data, not
            // dispJobType.
            TALDAREN.Singleton<MyPageSkillSetCache>.instance.Store(targetDeckSlotID, (BrisanixJobType)playerData.GetJobType(targetDeckSlotID), tmpSlot.GetSlotsCopy());
            BrisanixGameSystemManager.instance.StopLoadSpinner();
        }
        // Both copies are zeroed once leaving is under way; the next OpenDeck loads them again
        // from the deck.
        initialSlot.ResetSlots();
        tmpSlot.ResetSlots();

        // true closes the page; false goes back.
        if (isCloseOrBack)
        {
            Close();
        }
        else
        {
            Back();
        }
    }

    IEnumerator RunUnlockSkills(BrisanixJobType jobType, int lv)
    {
        // Does nothing when the class has not reached the requested level.
        if (TALDAREN.Singleton<BrisanixJobManager>.instance.classLv[(int)jobType] < lv) yield break;

        // Gathers only still-locked skills of that level, passive first, so already-unlocked
        // skills are not sent again.
        var lockedSkills = new List<SkillMaster>();
        foreach (var skillType in skillTypes)
        {
            foreach (var info in classSkillDic[new ClassSkillDicKey() { jobType = jobType, jobLv = lv, skillType = skillType }])
            {
                if (!IsUnlockSkill(info))
                {
                    lockedSkills.Add(info);
                }
            }
        }

        // An empty list reaches RunUnlockSkill(SkillMaster[]), which returns at once without a
        // request.
        yield return StartCoroutine(RunUnlockSkill(lockedSkills.ToArray()));
    }

    IEnumerator RunUnlockSkill(SkillMaster info)
    {
        yield return StartCoroutine(RunUnlockSkill(new SkillMaster[] { info }));
    }

    IEnumerator RunUnlockSkill(SkillMaster[] infos)
    {
        // No spinner, request or tween when there is nothing to unlock.
        if (infos.Length == 0) yield break;

        BrisanixGameSystemManager.instance.StartLoadSpinner(true);
        // The request's outcome is not passed back here; the redraw shows whatever the skill
        // manager now holds, and the manager changes only on success.
        yield return StartCoroutine(RequestUnlockSkill(infos));
        ShowJobSkillInfo();

        // Quest checks run one after another for each skill: active and passive skills trigger
        // different checks, and a skill whose job is mastered triggers one more check for that
        // job.
        foreach (var info in infos)
        {
            if (info.skill_type == BrisanixSkillType.Active)
            {
                yield return StartCoroutine(TALDAREN.SingletonMonoBehaviour<BrisanixQuestManager>.instance.CheckClearQuestCoroutine(TALDAREN.SingletonMonoBehaviour<BrisanixQuestManager>.instance.GetCompleteID_QuestType008()));
                yield return StartCoroutine(TALDAREN.SingletonMonoBehaviour<BrisanixQuestManager>.instance.CheckClearQuestCoroutine(TALDAREN.SingletonMonoBehaviour<BrisanixQuestManager>.instance.GetCompleteID_QuestType011()));
            }
            else if (info.skill_type == BrisanixSkillType.Passive)
            {
                yield return StartCoroutine(TALDAREN.SingletonMonoBehaviour<BrisanixQuestManager>.instance.CheckClearQuestCoroutine(TALDAREN.SingletonMonoBehaviour<BrisanixQuestManager>.instance.GetCompleteID_QuestType009()));
            }
            if (TALDAREN.Singleton<BrisanixJobManager>.instance.IsMaster(info.job_id))
            {
                yield return StartCoroutine(TALDAREN.SingletonMonoBehaviour<BrisanixQuestManager>.instance.CheckClearQuestCoroutine(TALDAREN.SingletonMonoBehaviour<BrisanixQuestManager>.instance.GetCompleteID_QuestType010(info.job_id)));
            }
        }

        // The spinner stops and the dialogs close before the tween plays, and new-job messages
        // come only after the tween ends.
        BrisanixGameSystemManager.instance.StopLoadSpinner();
        CloseAllPanel();
        yield return StartCoroutine(PlayUnlockTween(infos, true));

        yield return StartCoroutine(CheckNewJobLevel());
    }

    IEnumerator RunLevelupSkill(SkillMaster info)
    {
        // No callback is given, so a failed level-up is not reported here; the redraw and tween
        // still run.
        BrisanixGameSystemManager.instance.StartLoadSpinner(true);
        yield return StartCoroutine(RequestLevelupSkill(info, null));
        ShowJobSkillInfo();
        BrisanixGameSystemManager.instance.StopLoadSpinner();
        CloseAllPanel();

        // lockMark false is passed for a level-up, where an unlock passes true.
        yield return StartCoroutine(PlayUnlockTween(new SkillMaster[] { info }, false));

        yield return StartCoroutine(CheckNewJobLevel());
    }

    IEnumerator RunResetAllSkills()
    {
        // The cost is computed before the cost process runs, from points used at this moment.
        var cost = GetSkillResetCost();
        var isOk = false;

        // The cost process reports a result; only OK lets the reset go ahead, and every other
        // result just closes the panels.
        yield return StartCoroutine(BrisanixResourceCostProcess.Create().Exec(cost, (result) =>
        {
            switch (result)
            {
                case BrisanixResourceCostProcess.Result.OK:
                    isOk = true;
                    break;
                default:
                    isOk = false;
                    break;
            }
        }));

        if (isOk)
        {
            // Mana is deducted locally before the reset request is sent.
            Singleton<LogicResource>.instance.Pay(cost);
            BrisanixGameSystemManager.instance.StartLoadSpinner(true);
            yield return StartCoroutine(RequestResetAllSkills((response, err) =>
            {
                // On success the working slots become all zeros and each deck gets its own zeroed
                // copy. The skill-set cache is cleared, and initialSlot is zeroed so LeavePage
                // sees no pending change. The scroll position returns to the class level.
                if (err == AsyncRequestError.OK)
                {
                    this.tmpSlot.ResetSlots();
                    var player = LogicDataBase.instance.GetPlayerData();
                    foreach (var deck in player.brisanixDecks) deck.active_skill_ids = this.tmpSlot.GetSlotsCopy();
                    TALDAREN.Singleton<MyPageSkillSetCache>.instance.Clear();
                    initialSlot.ResetSlots();
                    compScrollView.ResetScrollBar((float)(TALDAREN.Singleton<BrisanixJobManager>.instance.classLv[dispJobType] - 1) / (availableJobLevel - 1), false);
                }
            }));

            // Rebuilds the grids and slot icons after the request whatever its result.
            ShowJobSkillInfo(true);
            BrisanixGameSystemManager.instance.StopLoadSpinner();

            yield return StartCoroutine(CheckNewJobLevel());
        }

        // Runs whether or not the cost was paid, so the confirmation dialog always closes.
        CloseAllPanel();
    }

    IEnumerator CheckNewJobLevel()
    {
        // Shows one message per newly unlocked job and waits for each dialog to finish before the
        // next. For id 203 the class key ends in "003" and the level shown is 2.
        foreach (var jobId in TALDAREN.Singleton<BrisanixJobManager>.instance.GetNewUnlockJobs())
        {
            var className = LocalizeManager.Get("AboutUser_015_" + (jobId % 100).ToString("D3"));
            var jobName = LocalizeManager.Get("Job_Name_" + jobId);
            var message = LocalizeManager.Get("AboutUser_014_001", new System.Collections.ArrayList { className, jobId / 100, jobName });
            var messageDialog = new TALDAREN.DialogManager.MessageDialog("Common/BrisanixMessageDialogContainer", message);
            if (messageDialog != null)
            {
                yield return StartCoroutine(TALDAREN.SingletonMonoBehaviour<TALDAREN.DialogManager>.instance.Exec(messageDialog));
                while (!messageDialog.isDone)
                {
                    yield return null;
                }
            }
        }

        // This quest check runs once after all job messages, even when there were none.
        yield return StartCoroutine(TALDAREN.SingletonMonoBehaviour<BrisanixQuestManager>.instance.CheckClearQuestCoroutine(TALDAREN.SingletonMonoBehaviour<BrisanixQuestManager>.instance.GetCompleteID_QuestType012()));
    }

    // スキル解放演出
    IEnumerator PlayUnlockTween(SkillMaster[] infos, bool lockMark)
    {
        // The mask blocks other input during the tween, and tapping it sets isSkipUnlockTween.
        OpenMaskPanel();

        // Skills without a list button, such as skills of a job type not on screen, or buttons
        // without the info component are left out of the tween.
        List<BrisanixEditSkill_SkillInfo> skillObjInfoList = new List<BrisanixEditSkill_SkillInfo>();
        foreach (var info in infos)
        {
            GameObject skillObj = null;
            if (!skillObjList.TryGetValue(info.id.ToString(), out skillObj)) continue;
            BrisanixEditSkill_SkillInfo skillObjInfo = skillObj.GetComponent<BrisanixEditSkill_SkillInfo>();
            if (skillObjInfo == null) continue;

            skillObjInfoList.Add(skillObjInfo);
        }

        foreach (var skillObjInfo in skillObjInfoList)
        {
            skillObjInfo.PlayUnlockTween(lockMark);
        }

        // The sound depends on infos, not on how many buttons were found, so it can play with no
        // visible tween.
        if (infos.Length > 0) BrisanixSoundManager.se.Play(Brisanix.SE.ID_456);

        // Waits up to 1.5 seconds of frame time; at 60 frames per second that is about 90 frames.
        // A skip request stops every tween, clears the flag and ends the wait early.
        var waitTime = 1.5f;
        while (waitTime > 0f)
        {
            if (isSkipUnlockTween)
            {
                foreach (var skillObjInfo in skillObjInfoList)
                {
                    skillObjInfo.StopUnlockTween();
                }
                isSkipUnlockTween = false;
                break;
            }
            waitTime -= Time.deltaTime;
            yield return null;
        }

        // Hides the mask and every dialog and also resets currentOpenSkillInfo and the bulk-unlock
        // level.
        CloseAllPanel();
    }

    void StopUnlockTween()
    {
        // Stops tweens on every button in skillObjList, not only on those that PlayUnlockTween
        // started.
        foreach (var skillObj in skillObjList.Values)
        {
            BrisanixEditSkill_SkillInfo skillObjInfo = skillObj.GetComponent<BrisanixEditSkill_SkillInfo>();
            if (skillObjInfo != null) skillObjInfo.StopUnlockTween();
        }
    }

    public static int ConvertPercent(float p)
    {
        // Turns a fraction into a whole percent, e.g. 0.25 gives 25. Mathf.RoundToInt rounds an
        // exact half to the even neighbour.
        return Mathf.RoundToInt(p * 100f);
    }

    // スキル詳細パネル　アクティブパッシブ共通
    // 画像など更新
    void ShowJobSkillInfo(bool isOpen = false)
    {
        // A drag in flight is cancelled before the page is redrawn, so its icon does not outlive
        // the button it came from.
        DestroyDragIcon();

        // 共通情報
        var player = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
        var selectedDeckJob = player.GetJob(targetDeckSlotID);
        string[] deckNamesKey = new string[] { "AboutUser_002_002", "AboutUser_002_003", "AboutUser_002_004", "AboutUser_002_005" };
        // deckNamesKey has four entries, so the deck index must be 0 to 3.
        var deckIndex = LogicPlayerData.GetDeckIndex(targetDeckSlotID);
        NGUIBridge.ChangeLabel(pageContainer, "SkillEditLabel", LocalizeManager.Get("AboutUser_007_001", LocalizeManager.Get(deckNamesKey[deckIndex])));
        // Shows remaining points over the maximum. For example, maxSp 20 with 7 used shows 13 of
        // 20.
        NGUIBridge.ChangeLabel(skillPointContainer, "SkillPointLabel", LocalizeManager.Get("AboutUser_007_006", new System.Collections.ArrayList { player.maxSp - player.used_skill_point, player.maxSp }));


        // Skills can be slotted only while the deck's own job type is displayed; for any other
        // type the help text turns red and the slot area is hidden.
        var equipped = dispJobType == selectedDeckJob.job_type;
        if (equipped)
        {
            NGUIBridge.ChangeLabel(pageContainer, "HelpLabel", LocalizeManager.Get("AboutUser_007_007"));
            NGUIBridge.ChangeColor<UILabel>(pageContainer, "HelpLabel", Color.white);
        }
        else
        {
            NGUIBridge.ChangeLabel(pageContainer, "HelpLabel", LocalizeManager.Get("AboutUser_007_011"));
            NGUIBridge.ChangeColor<UILabel>(pageContainer, "HelpLabel", Color.red);
        }
        skillSlotContainer.SetActive(equipped);


        // 武器情報

        // 外側らへんの武器スプライト
        var weaponJobTypes = new Dictionary<string, int>
        {
            {string.Empty, dispJobType},
            {"Down", GetPrevJobType(dispJobType)},
            {"Up", GetNextJobType(dispJobType)},
        };
        // The empty key is the centre weapon, "Down" the previous type and "Up" the next; each key
        // is inserted into object names such as "WeaponUpSprite". The equipped marks appear only
        // on the deck's job type.
        foreach (var key in weaponJobTypes.Keys)
        {
            var jobType = weaponJobTypes[key];
            NGUIBridge.ChangeSprite(weaponPartsContainer, "Weapon" + key + "Sprite", GetCommonJobSpriteNames((BrisanixJobType)jobType));
            NGUIBridge.ChangeActive(weaponPartsContainer, "E_" + key + "Sprite", jobType == selectedDeckJob.job_type);
            NGUIBridge.ChangeActive(weaponPartsContainer, "Selected" + key + "Sprite", jobType == selectedDeckJob.job_type);
            var lv = TALDAREN.Singleton<BrisanixJobManager>.instance.classLv[jobType];
            NGUIBridge.ChangeLabel(weaponPartsContainer, "Weapon" + key + "LvLabel", LocalizeManager.Get("AboutUser_007_002", lv));
        }

        // 武器開放ボタン処理
        var remainSkillPoint = player.maxSp - player.used_skill_point;
        for (var level = 1; level <= MAX_JOB_LEVEL; ++level)
        {
            var lvContainer = lvContainers[level - 1];
            if (lvContainer == null) continue;
            if (maxJobLevel < level) continue;

            var className = LocalizeManager.Get("Job_Name_" + GetJobID(dispJobType, level));
            NGUIBridge.ChangeLabel(lvContainer, "ClassNameLabel", LocalizeManager.Get("AboutUser_007_008", new System.Collections.ArrayList { className }));
            var master = TALDAREN.Singleton<BrisanixJobManager>.instance.IsMaster(GetJobID(dispJobType, level));
            NGUIBridge.ChangeActive(lvContainer, "MasterLabel", master);

            var sp = GetSkillPointForAllUnlock((BrisanixJobType)dispJobType, level);
            // The flag is true only when something is left to unlock, the points fit in what
            // remains and the class has reached this level. For example, remaining 5, cost 4 and
            // class level 2 at level 3 gives false.
            NGUIBridge.ChangeDisabled(lvContainer, "SkillAllButtonSpriteLv" + level, sp != 0 && sp <= remainSkillPoint && TALDAREN.Singleton<BrisanixJobManager>.instance.classLv[dispJobType] >= level);
            NGUIBridge.ChangeLabel(lvContainer, "SkillAllLabel" + level, LocalizeManager.Get("AboutUser_007_013", sp));
        }

        // スキルポイントリセットボタン
        NGUIBridge.ChangeDisabled(pageContainer, "SkillPointButtonSprite", player.used_skill_point != 0);

        // スキルアイテムリスト　表示
        SetSkillItems(isOpen);

        // Slot icons are rebuilt only on open or after a reset; other redraws keep the existing
        // icons.
        if (isOpen) CreateSlotSkillItem();
    }

    // リストに並んでるスキルアイテムの更新
    void SetSkillItems(bool isOpen = false)
    {
        // The map is rebuilt from scratch, so only the displayed job type's buttons can be found
        // through it.
        skillObjList.Clear();
        var player = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
        var equipped = player.GetJobType(targetDeckSlotID) == dispJobType;
        for (int level = 1; level <= MAX_JOB_LEVEL; level++)
        {
            var lvContainer = lvContainers[level - 1];
            if (lvContainer == null) continue;
            if (maxJobLevel < level) continue;
            foreach (Transform child in lvContainer.transform)
            {
                if (child.name == "LockLv" + level + "Sprite")
                {
                    // The lock sprite shows while the class level is below this level.
                    child.gameObject.SetActive(TALDAREN.Singleton<BrisanixJobManager>.instance.classLv[dispJobType] < level);
                    break;
                }
            }
            var grid = TALDAREN.Utility.FindComponentAll<UIGrid>(lvContainer, "SkillsGrid" + level);
            if (grid == null) continue;

            // On open, the grid is emptied and refilled with 4 passive and then 4 active buttons;
            // later redraws reuse the existing children.
            if (isOpen)
            {
                TALDAREN.NGUIBridge.DestroyGridChildren(grid);
                for (int i = 0; i < SKILL_SLOT_COUNT; i++)
                {
                    NGUITools.AddChild(grid.gameObject, passiveSkillPrefab);
                }
                for (int i = 0; i < SKILL_SLOT_COUNT; i++)
                {
                    NGUITools.AddChild(grid.gameObject, activeSkillPrefab);
                }
            }

            // Asks the grid to lay out its children again after they are shown, hidden or
            // replaced.
            grid.repositionNow = true;
            var skills = new List<SkillMaster>();
            foreach (var skillType in skillTypes)
            {
                skills.AddRange(classSkillDic[new ClassSkillDicKey() { jobType = (BrisanixJobType)dispJobType, jobLv = level, skillType = skillType }]);
            }
            // A level with no skills for this class is hidden. This is checked each refresh, so
            // it shows again for a class that has skills there.
            lvContainer.SetActive(skills.Count > 0);

            // Child i shows skill i and extra children are hidden. For example, 6 skills leave
            // children 6 and 7 hidden; skills beyond the child count get no button.
            for (int i = 0; i < grid.transform.childCount; i++)
            {
                GameObject child = grid.transform.GetChild(i).gameObject;
                if (i < skills.Count)
                {
                    child.SetActive(true);
                    var info = skills[i];
                    InitSkillItem(child, info, false, equipped);
                    // Keyed by the id as a string, matching the lookups in drag, drop and tween
                    // code.
                    skillObjList[info.id.ToString()] = child;
                }
                else
                {
                    child.SetActive(false);
                }
            }
        }

        if (compScrollView != null) compScrollView.UpdateScrollbars(true);
    }

    void OpenActiveDialogPanel(SkillMaster info)
    {
        GameObject panel = skillWeaponDialogPanel;
        if (panel == null) return;

        var player = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
        var remainSkillPoint = player.maxSp - player.used_skill_point;  // 振り分け可能なSP

        panel.SetActive(true);

        NGUIBridge.ChangeLabel(panel, "WeaponSkillLabel", LocalizeManager.Get("AboutUser_011_001"));
        BattleMenuUtility.SetSkillIcon(panel, "WeaponSkillSprite", info, atlasCache);
        NGUIBridge.ChangeLabel(panel, "Name1Label", LocalizeManager.Get("AboutUser_011_002", LocalizeManager.Get("Skill_Name_" + info.id)));
        NGUIBridge.ChangeLabel(panel, "Name2Label", LocalizeManager.Get("AboutUser_011_003", LocalizeManager.Get("AboutUser_015_" + info.job_type.ToString("D3"))));

        var skillLv = TALDAREN.Singleton<BrisanixSkillManager>.instance.GetSkillLv(info.id);
        // Next level for the comparison view, or 0 when the skill is locked or at its maximum. For
        // example, level 2 with maximum 5 gives 3.
        var skillLvUp = (skillLv == 0 || skillLv == TALDAREN.Singleton<BrisanixSkillManager>.instance.GetMaxSkillLv(info.id)) ? 0 : skillLv + 1;

        PrintActiveSkillEffectParam(panel,
            new string[] { "AbilityLabel_1", "AbilityLabel_2", "AbilityLabel_3", "AbilityLabel_4", "AbilityLabel_5" },
            new string[] { "AbilityLabelUp_1", "AbilityLabelUp_2", "AbilityLabelUp_3", "AbilityLabelUp_4", "AbilityLabelUp_5" },
            info.id, skillLv, skillLvUp
            );

        NGUIBridge.ChangeLabel(panel, "ExplanationLabel", LocalizeManager.Get("AboutUser_011_004", LocalizeManager.Get("Skill_Info_" + info.id)));

        var hasMaster = TALDAREN.Singleton<BrisanixJobManager>.instance.IsMaster(info.job_id);
        var isMaxLv = TALDAREN.Singleton<BrisanixSkillManager>.instance.IsMaxLv(info.id);
        // レベルの足りてる
        // マスターされているけどスキルがMAXではない(＝上位スキルの可能性がある)
        if (HasEnoughJobLvOf(info) && (!IsUnlockSkill(info) || (hasMaster && !isMaxLv)))
        {
            NGUIBridge.ChangeActive(panel, "WeaponSkillButtonSprite", true);

            var spUsed = TALDAREN.Singleton<BrisanixSkillManager>.instance.GetUseSkillPoint(info.id);
            NGUIBridge.ChangeLabel(panel, "PointLabel", LocalizeManager.Get("AboutUser_011_005", spUsed));
            // Cost text turns red when it exceeds remaining points; the button flag is true only
            // when the cost fits.
            NGUIBridge.ChangeColor<UILabel>(panel, "PointLabel", spUsed > remainSkillPoint ? Color.red : Color.white);
            NGUIBridge.ChangeDisabled(panel, "WeaponSkillButtonSprite", (spUsed <= remainSkillPoint));

            //リソース不足文言を非表示
            NGUIBridge.ChangeActive(panel, "SkillLvLabel", false);
        }
        else
        {
            NGUIBridge.ChangeActive(panel, "WeaponSkillButtonSprite", false);

            var master_info = TALDAREN.Singleton<BrisanixJobManager>.instance.GetJobInfo(info.job_id);
            // The lack message shows only when the job is not mastered and the skill is not at its
            // maximum level. With enough class level it names the job; otherwise it lists required
            // jobs when there are two or more, and with fewer the label keeps its previous text.
            bool showResLack = !hasMaster && !isMaxLv;
            NGUIBridge.ChangeActive(panel, "SkillLvLabel", showResLack);
            // レベル不足の文言はこれまで非表示にしていた
            if (showResLack)
            {
                if (HasEnoughJobLvOf(info))
                {
                    string jobName = LocalizeManager.Get("Job_Name_" + info.job_id);
                    NGUIBridge.ChangeLabel(panel, "SkillLvLabel", LocalizeManager.Get("AboutUser_018_001", jobName));
                }
                else if (master_info.need_job_ids.Length >= 2)
                {
                    var ar = new System.Collections.ArrayList();
                    foreach (var id in master_info.need_job_ids)
                    {
                        ar.Add(LocalizeManager.Get("Job_Name_" + id));
                    }
                    // Exactly two required job names use one text; three or more use another.
                    string translation = ar.Count == 2 ? "AboutUser_018_002" : "AboutUser_018_003";
                    NGUIBridge.ChangeLabel(panel, "SkillLvLabel", LocalizeManager.Get(translation, ar));
                }
            }
        }
    }

    void OpenPassiveDialogPanel(SkillMaster info)
    {
        GameObject panel = skillPassiveDialogPanel;
        if (panel == null) return;

        var player = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
        var remainSkillPoint = player.maxSp - player.used_skill_point;  // 振り分け可能なSP

        panel.SetActive(true);

        NGUIBridge.ChangeLabel(panel, "PassiveSkillLabel", LocalizeManager.Get("AboutUser_010_001"));
        BattleMenuUtility.SetSkillIcon(panel, "PassiveSkillSprite", info, atlasCache);
        NGUIBridge.ChangeLabel(panel, "NameLabel", LocalizeManager.Get("AboutUser_010_002", LocalizeManager.Get("Skill_Name_" + info.id)));

        // The bonus text is built from the passive's value, using its unit and hang fields as
        // display format and value type.
        var upText = TALDAREN.Singleton<BrisanixBonusParameterManager>.instance.GetValueText(info.passive_skill.value, (BrisanixBonusParameterManager.ValueFormat)info.passive_skill.unit, (BrisanixBonusParameterManager.ValueType)info.passive_skill.hang);
        NGUIBridge.ChangeLabel(panel, "UpLabel", upText);
        NGUIBridge.ChangeLabel(panel, "ExplanationLabel", LocalizeManager.Get("AboutUser_010_003", LocalizeManager.Get("Skill_Info_" + info.id)));

        // レベルの足りてる
        if (HasEnoughJobLvOf(info) && !IsUnlockSkill(info))
        {
            NGUIBridge.ChangeActive(panel, "PassiveSkillButtonSprite", true);

            var spUsed = TALDAREN.Singleton<BrisanixSkillManager>.instance.GetUseSkillPoint(info.id);
            NGUIBridge.ChangeLabel(panel, "PointLabel", LocalizeManager.Get("AboutUser_010_004", spUsed));
            NGUIBridge.ChangeColor<UILabel>(panel, "PointLabel", spUsed > remainSkillPoint ? Color.red : Color.white);
            NGUIBridge.ChangeActive(panel, "E_Sprite", false);
            NGUIBridge.ChangeDisabled(panel, "PassiveSkillButtonSprite", (spUsed <= remainSkillPoint));
            NGUIBridge.ChangeActive(panel, "SkillPassiveLvLabel", false);
        }
        else
        {
            // The equipped mark shows once the passive is unlocked.
            NGUIBridge.ChangeActive(panel, "E_Sprite", IsUnlockSkill(info));
            NGUIBridge.ChangeActive(panel, "PassiveSkillButtonSprite", false);

            var master_info = TALDAREN.Singleton<BrisanixJobManager>.instance.GetJobInfo(info.job_id);
            // Unlike the weapon dialog, a passive shows the lack message only when the class level
            // is short and at least two jobs are required.
            bool showResLack = !HasEnoughJobLvOf(info) && master_info.need_job_ids.Length >= 2;
            NGUIBridge.ChangeActive(panel, "SkillPassiveLvLabel", showResLack);
            // レベル不足の文言はこれまで非表示にしていた
            if (showResLack)
            {
                var ar = new System.Collections.ArrayList();
                foreach (var id in master_info.need_job_ids)
                {
                    ar.Add(LocalizeManager.Get("Job_Name_" + id));
                }
                string translation = ar.Count == 2 ? "AboutUser_018_002" : "AboutUser_018_003";
                NGUIBridge.ChangeLabel(panel, "SkillPassiveLvLabel", LocalizeManager.Get(translation, ar));
            }
        }
    }

    // スキルリセットのダイヤログ表示
    void OpenSkillResetDialogPanel()
    {
        GameObject panel = skillOneMoreDialogPanel;
        if (panel == null) return;

        panel.SetActive(true);

        NGUIBridge.ChangeLabel(panel, "PassiveSkillLabel", LocalizeManager.Get("AboutUser_009_001"));
        NGUIBridge.ChangeLabel(panel, "ExplanationLabel_1", LocalizeManager.Get("AboutUser_009_002"));
        NGUIBridge.ChangeLabel(panel, "ExplanationLabel_2", LocalizeManager.Get("AboutUser_009_003"));

        // The cost shown is the capped reset cost; it turns red when it exceeds current mana.
        var cost = GetSkillResetCost().value;
        var player = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
        var text = LocalizeManager.Get("AboutUser_009_004", cost);
        NGUIBridge.ChangeLabel(panel, "PointLabel", text);
        NGUIBridge.ChangeColor<UILabel>(panel, "PointLabel", cost > player.mana ? Color.red : Color.white);
        NGUIBridge.ChangeSprite(panel, "GemSprite", "icon_mana");
    }

    void OpenAllSkillUnlockDialogPanel(int lv)
    {
        GameObject panel = skillOneMoreDialogPanel;
        if (panel == null) return;

        panel.SetActive(true);

        // Puts the shared dialog into bulk-unlock mode for this level, which the confirm button
        // reads.
        currentAllSkillUnlockLv = lv;

        var className = LocalizeManager.Get("Job_Name_" + GetJobID(dispJobType, lv));

        NGUIBridge.ChangeLabel(panel, "PassiveSkillLabel", LocalizeManager.Get("AboutUser_019_001"));
        NGUIBridge.ChangeLabel(panel, "ExplanationLabel_1", LocalizeManager.Get("AboutUser_019_002", className));
        NGUIBridge.ChangeLabel(panel, "ExplanationLabel_2", LocalizeManager.Get("AboutUser_009_003"));

        // The same sum the level's bulk button uses, shown with the skill point icon instead of
        // mana.
        var sp = GetSkillPointForAllUnlock((BrisanixJobType)dispJobType, lv);
        var text = LocalizeManager.Get("AboutUser_019_003", sp);
        NGUIBridge.ChangeLabel(panel, "PointLabel", text);

        NGUIBridge.ChangeSprite(panel, "GemSprite", "skillpoint");
    }

    // 操作説明
    void OpenHelpPanel()
    {
        GameObject panel = skillHelpPanel;
        if (panel == null) return;
        panel.SetActive(true);
        // The help panel's child tweens replay on every opening.
        NGUIBridge.PlayChildUITween(panel);
    }

    void OpenMaskPanel()
    {
        GameObject panel = skillMaskPanel;
        if (panel == null) return;
        panel.SetActive(true);
    }

    bool IsOpenAnyPanel()
    {
        // True while any dialog or the mask is shown; Undo uses it to choose between closing
        // panels and leaving.
        return GameObjectExtensions.GetActive(skillPassiveDialogPanel) || GameObjectExtensions.GetActive(skillWeaponDialogPanel) ||
            GameObjectExtensions.GetActive(skillOneMoreDialogPanel) || GameObjectExtensions.GetActive(skillHelpPanel) || GameObjectExtensions.GetActive(skillMaskPanel);
    }

    // 各ダイアログを隠す
    void CloseAllPanel()
    {
        skillPassiveDialogPanel.SetActive(false);
        skillWeaponDialogPanel.SetActive(false);
        skillOneMoreDialogPanel.SetActive(false);
        skillHelpPanel.SetActive(false);
        skillMaskPanel.SetActive(false);
        // Clearing the open skill and the bulk level here means any later confirm acts only on
        // what is opened next.
        currentOpenSkillInfo = new SkillMaster();
        currentAllSkillUnlockLv = 0;
    }

    public void OnSkillItemSelected(BrisanixEditSkill_SkillInfo selected)
    {
        // Selecting a list item cancels a drag icon that is still attached to the drag root.
        DestroyDragIcon();
    }

    public void OnSkillItemClicked(BrisanixEditSkill_SkillInfo selected)
    {
        // Stored so the dialog's confirm button acts on the tapped skill.
        currentOpenSkillInfo = selected.masterInfo;//タップされたスキルの情報
        if (selected.masterInfo.skill_type == BrisanixSkillType.Active)
        {
            OpenActiveDialogPanel(selected.masterInfo);
        }
        else
        {
            OpenPassiveDialogPanel(selected.masterInfo);
        }

        BrisanixSoundManager.se.Play(Brisanix.SE.ID_001);
    }

    /// <summary>
    /// 単に並び順の入れ替えなら「EquipSkillForSlot」を使ってください。
    /// </summary>
    public void SkillDragStart(int dragSkillID)
    {
        // Slot children receive the start message before the lookup, so they are notified even if
        // the skill has no list button.
        skillSlotContainer.BroadcastMessage("OnSkillDragStart");
        GameObject skillObj = null;
        if (!skillObjList.TryGetValue(dragSkillID.ToString(), out skillObj))
        {
            return;
        }

        // ドラックした場合は表示を更新
        var skillObjInfo = skillObj.GetComponent<BrisanixEditSkill_SkillInfo>();
        // The button is redrawn with its slot and unlock state as of tmpSlot.
        skillObjInfo.UpdateInfo(true, (GetActiveSkillSlotNo(dragSkillID) > 0), IsUnlockSkill(dragSkillID));

        // ドラッグするのでドロップできないように
        var skillObjDrag = skillObj.GetComponent<BrisanixEditSkill_ActiveSkillItem>();
        // The list button cannot be dragged again until the drop ends; OnSkillSlotDropFailed or
        // UnequipSkill turn dragging back on.
        skillObjDrag.changeDragAble(false);

        // スロットのうしろを光らせる
        foreach (var surface in GetActiveSkillSlots())
        {
            var emptySlotSprite = TALDAREN.Utility.FindComponentAll<UISprite>(surface, "SkillEmptyLightSprite");
            if (emptySlotSprite != null)
            {
                emptySlotSprite.enabled = true;
                TALDAREN.NGUIBridge.PlayChildUITween(emptySlotSprite.gameObject);
            };
        }
    }

    public void SkillDragFinished(int dragSkillID)
    {
        skillSlotContainer.BroadcastMessage("OnSkillDragFinished");
        // スロットのうしろの光を消す
        foreach (var surface in GetActiveSkillSlots())
        {
            // Every slot glow is switched off, whether or not the drop succeeded.
            var emptySlotSprite = TALDAREN.Utility.FindComponentAll<UISprite>(surface, "SkillEmptyLightSprite");
            if (emptySlotSprite != null) emptySlotSprite.enabled = false;
        }
    }

    public void OnSkillSlotDropFailed(int skillID)
    {
        // The map indexer throws KeyNotFoundException when no list button shows this skill.
        GameObject skillObj = skillObjList[skillID.ToString()];
        var skillObjDrag = skillObj.GetComponent<BrisanixEditSkill_ActiveSkillItem>();
        skillObjDrag.changeDragAble(true);
    }

    public void UnequipSkill(int slotID)
    {
        // Finds the list button of the skill in that slot, makes it draggable again, empties the
        // slot and redraws the button as not slotted.
        GameObject skillObj = skillObjList[tmpSlot.GetSlot(slotID).ToString()];
        skillObj.GetComponent<BrisanixEditSkill_ActiveSkillItem>().changeDragAble(true);
        tmpSlot.ResetSlot(slotID);
        skillObj.GetComponent<BrisanixEditSkill_SkillInfo>().UpdateInfo(true, false, true);
    }

    public bool EquipSkillForList(GameObject dropObj, int skillID, int slotID)
    {
        var isSkillChanged = false;
        // If the slot was occupied, the callback first unequips the old skill, which empties the
        // slot, and SetSlot then writes the new id. For example, slot 2 holding 57 with 63 dropped
        // re-enables 57's button, stores 63 and returns true.
        this.tmpSlot.SetSlot(skillID, slotID, () =>
        {
            this.UnequipSkill(slotID);
            isSkillChanged = true;
        });
        GameObject skillObj = skillObjList[tmpSlot.GetSlot(slotID).ToString()];
        // The dropped skill's list button is redrawn as slotted and unlocked.
        skillObj.GetComponent<BrisanixEditSkill_SkillInfo>().UpdateInfo(true, true, true);
        BrisanixSoundManager.se.Play(Brisanix.SE.ID_257);
        return isSkillChanged;
    }

    /// <summary>
    /// スロットに登録してるスキルの並び順を変更します
    /// </summary>
    /// <returns>切替不可の場合はfalseを返します</returns>
    public bool EquipSkillForSlot(GameObject dropObj, int skillID, int destSlotID, int srcSlotID)
    {
        var isSkillChanged = false;
        // With slots {10, 20, 0, 0}, moving 10 from slot 0 to slot 1 swaps them to {20, 10, 0, 0}
        // and returns true. Moving it to empty slot 2 gives {0, 20, 10, 0} and returns false.
        this.tmpSlot.SwapSlot(skillID, destSlotID, srcSlotID, () => isSkillChanged = true);
        BrisanixSoundManager.se.Play(Brisanix.SE.ID_257);
        return isSkillChanged;
    }

    IEnumerator StartTutorial()
    {
        // The three dialogs run one after another in the order they are created here. The tutorial
        // is marked cleared in the callback of the second one shown.
        var dialog1 = new TALDAREN.DialogManager.DialogBase("TutorialLevel1_Skill1DialogContainer", new string[] { "OKButton" });
        yield return StartCoroutine(TALDAREN.SingletonMonoBehaviour<TALDAREN.DialogManager>.instance.Exec(dialog1, false, (btn) =>
        {
        }));
        var dialog3 = new TALDAREN.DialogManager.DialogBase("TutorialLevel1_Skill3DialogContainer", new string[] { "OKButton" });
        yield return StartCoroutine(TALDAREN.SingletonMonoBehaviour<TALDAREN.DialogManager>.instance.Exec(dialog3, false, (btn) =>
        {
            var player = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
            player.ClearIndividualTurorial(1);
        }));
        var dialog2 = new TALDAREN.DialogManager.DialogBase("TutorialLevel1_Skill2DialogContainer", new string[] { "OKButton" });
        yield return StartCoroutine(TALDAREN.SingletonMonoBehaviour<TALDAREN.DialogManager>.instance.Exec(dialog2, false, (btn) =>
        {
        }));


    }
    // スロットのスキル説明文を作る
    public static void PrintActiveSkillEffectParam(GameObject container, string[] nameLabels, string[] valueLabels, int skillId, int skillLv, int skillLvUp)
    {
        // Locked, maxed or equal levels show a single-level view; a locked skill shows its level 1
        // data.
        if (skillLv == 0 || skillLvUp == 0 || skillLv == skillLvUp) // SKILL_STATE_LOCKED || SKILL_STATE_MAX_LEVEL
        {
            if (skillLv == 0) skillLv = 1;
            var now = Worker.WorkerMasterData.instance.GetActiveSkill(skillId, skillLv);

            NGUIBridge.ChangeActive(container, nameLabels[0], false);
            NGUIBridge.ChangeLabel(container, nameLabels[1], LocalizeManager.Get("AboutUser_011_007"));
            NGUIBridge.ChangeLabel(container, nameLabels[2], LocalizeManager.Get("AboutUser_011_008"));
            NGUIBridge.ChangeLabel(container, nameLabels[3], string.Empty);
            NGUIBridge.ChangeLabel(container, nameLabels[4], string.Empty);

            NGUIBridge.ChangeActive(container, valueLabels[0], false);
            NGUIBridge.ChangeLabel(container, valueLabels[1], LocalizeManager.Get("AboutUser_011_011", now.consum_mp));
            NGUIBridge.ChangeLabel(container, valueLabels[2], LocalizeManager.Get("AboutUser_011_012", now.cool_time));
            NGUIBridge.ChangeLabel(container, valueLabels[3], string.Empty);
            NGUIBridge.ChangeLabel(container, valueLabels[4], string.Empty);

            // The optional rows fill indices 3 and 4 in order. For example, a skill with no damage
            // boost but a status change puts the status row at index 3.
            var labelIndex = 3;
            if (!Mathf.Approximately(now.damage_boost, 0f))
            {
                NGUIBridge.ChangeLabel(container, nameLabels[labelIndex], LocalizeManager.Get("AboutUser_011_022"));
                NGUIBridge.ChangeLabel(container, valueLabels[labelIndex], LocalizeManager.Get("AboutUser_011_014", ConvertPercent(now.damage_boost)));
                labelIndex += 1;
            }
            if (now.change_status != 0)
            {
                NGUIBridge.ChangeLabel(container, nameLabels[labelIndex], LocalizeManager.Get("AboutUser_011_023"));
                NGUIBridge.ChangeLabel(container, valueLabels[labelIndex], LocalizeManager.Get("AboutUser_011_015", now.change_status_time));
                labelIndex += 1;
            }
        }
        // レベルアップの場合
        else
        {
            var now = Worker.WorkerMasterData.instance.GetActiveSkill(skillId, skillLv);
            var next = Worker.WorkerMasterData.instance.GetActiveSkill(skillId, skillLv + 1);
            // With no data for the next level, the method calls itself with equal levels and shows
            // the single-level view instead.
            if (next == null)
            {
                PrintActiveSkillEffectParam(container, nameLabels, valueLabels, skillId, skillLv, skillLv);
                return;
            }

            NGUIBridge.ChangeActive(container, nameLabels[0], false);
            NGUIBridge.ChangeLabel(container, nameLabels[1], LocalizeManager.Get("AboutUser_011_007"));
            NGUIBridge.ChangeLabel(container, nameLabels[2], LocalizeManager.Get("AboutUser_011_008"));
            NGUIBridge.ChangeLabel(container, nameLabels[3], string.Empty);
            NGUIBridge.ChangeLabel(container, nameLabels[4], string.Empty);

            NGUIBridge.ChangeActive(container, valueLabels[0], false);
            // Each row shows the current and next values side by side.
            NGUIBridge.ChangeLabel(container, valueLabels[1], LocalizeManager.Get("AboutUser_011_017", new System.Collections.ArrayList { now.consum_mp, next.consum_mp }));
            NGUIBridge.ChangeLabel(container, valueLabels[2], LocalizeManager.Get("AboutUser_011_018", new System.Collections.ArrayList { now.cool_time, next.cool_time }));
            NGUIBridge.ChangeLabel(container, valueLabels[3], string.Empty);
            NGUIBridge.ChangeLabel(container, valueLabels[4], string.Empty);

            var labelIndex = 3;
            if (!Mathf.Approximately(now.damage_boost, 0f))
            {
                NGUIBridge.ChangeLabel(container, nameLabels[labelIndex], LocalizeManager.Get("AboutUser_011_022"));
                NGUIBridge.ChangeLabel(container, valueLabels[labelIndex], LocalizeManager.Get("AboutUser_011_020", new System.Collections.ArrayList { ConvertPercent(now.damage_boost), ConvertPercent(next.damage_boost) }));
                labelIndex += 1;
            }
            if (now.change_status != 0)
            {
                NGUIBridge.ChangeLabel(container, nameLabels[labelIndex], LocalizeManager.Get("AboutUser_011_023"));
                NGUIBridge.ChangeLabel(container, valueLabels[labelIndex], LocalizeManager.Get("AboutUser_011_021", new System.Collections.ArrayList { now.change_status_time, next.change_status_time }));
                labelIndex += 1;
            }
        }
    }

    /// <summary>
    /// スキルのスロットを更新する
    /// </summary>
    /// <param name="deckSlotID">デッキのスロット番号</param>
    /// <param name="slots">更新するスロット情報</param>
    /// <param name="callback">通信のコールバック</param>
    public static IEnumerator RequestUpdateEquipSkill(int deckSlotID, int[] slots, System.Action<GameServer.Protocol.UserDecksEquip.Response, AsyncRequestError> callback)
    {
        bool isDone = false;

        var request = new GameServer.Protocol.UserDecksEquip.Request();
        var player = TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
        // The deck's current equipment is copied unchanged into the request, so only the skill ids
        // differ from the saved deck.
        var deck = player.brisanixDecks[TALDAREN.Logic.LogicPlayerData.GetDeckIndex(deckSlotID)];
        request.deck_slot_id = deckSlotID;
        request.user_weapon_id = deck.user_weapon_id;
        request.hlm_user_armor_id = deck.hlm_user_armor_id;
        request.bda_user_armor_id = deck.bda_user_armor_id;
        request.glv_user_armor_id = deck.glv_user_armor_id;
        request.bts_user_armor_id = deck.bts_user_armor_id;
        request.user_accessory_id = deck.user_accessory_id;
        request.gesture_id = deck.gesture_id;
        request.time = TALDAREN.Clock.instance.GetTime();
        request.active_skill_ids = slots;

        BrisanixServiceManager.service.gsConnection.UserDecksEquip(request, (response, err) =>
        {
            if (err == AsyncRequestError.OK)
            {
                var p = (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
                // Local deck slots change only on OK, before the caller's callback runs.
                p.SetSkillSlot(slots, deckSlotID);
            }
            if (callback != null)
            {
                callback(response, err);
            }
            isDone = true;
        });

        // The coroutine finishes only after the connection has called back, whatever the result.
        while (isDone == false)
        {
            yield return null;
        }
    }


    //=============================================
    // スキルレベルアップ
    public static IEnumerator RequestLevelupSkill(SkillMaster skillInfo, System.Action<GameServer.Protocol.UserSkillsLevelup.Response, AsyncRequestError> callback)
    {
        bool isDone = false;

        var request = new GameServer.Protocol.UserSkillsLevelup.Request();
        request.skill_id = skillInfo.id;

        BrisanixServiceManager.service.gsConnection.UserSkillsLevelup(request, (response, err) =>
        {
            if (err == AsyncRequestError.OK)
            {
                // The local skill level rises only on a successful response.
                TALDAREN.Singleton<BrisanixSkillManager>.instance.LvupSkill(skillInfo.id);
            }
            if (callback != null)
            {
                callback(response, err);
            }
            isDone = true;
        });

        while (isDone == false)
        {
            yield return null;
        }

        // Job state is refreshed after the wait whatever the result.
        TALDAREN.Singleton<BrisanixJobManager>.instance.UpdateJobState();
    }

    public static IEnumerator RequestUnlockSkill(SkillMaster[] skillInfos)
    {
        bool isDone = false;

        // One skill uses the single-unlock request; more than one uses the batch request with ids
        // converted to uint. Failures leave the skill manager unchanged and are not reported to
        // the caller.
        if (skillInfos.Length == 1)
        {
            var request = new GameServer.Protocol.UserSkillsUnlock.Request();
            request.skill_id = skillInfos[0].id;
            BrisanixServiceManager.service.gsConnection.UserSkillsUnlock(request, (response, err) =>
            {
                if (err == AsyncRequestError.OK)
                {
                    TALDAREN.Singleton<BrisanixSkillManager>.instance.UnlockSkill(skillInfos[0].id);
                }
                isDone = true;
            });
        }
        else
        {
            var request = new GameServer.Protocol.UserSkillsUnlocks.Request();
            request.skill_ids = new List<SkillMaster>(skillInfos).ConvertAll(info => (uint)info.id).ToArray();
            BrisanixServiceManager.service.gsConnection.UserSkillsUnlocks(request, (response, err) =>
            {
                if (err == AsyncRequestError.OK)
                {
                    foreach (var info in skillInfos)
                    {
                        TALDAREN.Singleton<BrisanixSkillManager>.instance.UnlockSkill(info.id);
                    }
                }
                isDone = true;
            });
        }

        while (isDone == false)
        {
            yield return null;
        }
    }

    public static IEnumerator RequestResetAllSkills(System.Action<GameServer.Protocol.UserSkillsReset.Response, AsyncRequestError> callback)
    {
        bool isDone = false;

        var request = new GameServer.Protocol.UserSkillsReset.Request();
        BrisanixServiceManager.service.gsConnection.UserSkillsReset(request, (response, err) =>
        {
            if (err == AsyncRequestError.OK)
            {
                // On success all skills are reset and each id listed in the response is set to
                // level 1. Skill points and job state are then reset before the caller's callback
                // runs.
                TALDAREN.Singleton<BrisanixSkillManager>.instance.ResetAllSkills();
                var skills = new List<uint>(response.skill_ids).ConvertAll(skillId =>
                {
                    return new GameServer.Protocol.PlayersStatus.Response.Skill() { lv = 1, skill_id = (int)skillId };
                });
                TALDAREN.Singleton<BrisanixSkillManager>.instance.SetPlayerSkillState(skills.ToArray());

                var l_player = (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
                l_player.ResetSkillPoint();

                TALDAREN.Singleton<BrisanixJobManager>.instance.UpdateJobState();
            }
            if (callback != null)
            {
                callback(response, err);
            }
            isDone = true;
        });

        while (isDone == false)
        {
            yield return null;
        }
    }

    public class TmpSkillSlot
    {
        /// <summary>
        /// Skill ids by slot index 0 to 3, where 0 marks an empty slot.
        /// </summary>
        private int[] tmpSlots = new int[BrisanixEditSkill_EditSkillPage2Controller.SKILL_SLOT_COUNT];

        private int this[int i]
        {
            get { return this.tmpSlots[i]; }
            set { this.tmpSlots[i] = value; }
        }

        public void Init(int deckSlotID)
        {
            var playerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
            var slots = playerData.GetSkillSlot(deckSlotID);
            // Copies as many entries as the saved array holds; positions beyond it keep their
            // previous values.
            for (var i = 0; i < slots.Length; ++i) this.tmpSlots[i] = slots[i];
        }

        public void SetSlot(int skillID, int slotID, System.Action changeCallback)
        {
            // The callback fires only when the slot already holds a skill, and it runs before the
            // new id is written.
            if (this.tmpSlots[slotID] > 0 && changeCallback != null) changeCallback();
            this.tmpSlots[slotID] = skillID;
        }

        public void SwapSlot(int skillID, int destSlotID, int srcSlotID, System.Action switchCallback)
        {
            // An occupied destination swaps with the source before the moved id is written there;
            // an empty destination clears the source instead.
            if (this.tmpSlots[destSlotID] > 0)
            {
                if (switchCallback != null) switchCallback();
                int tmp = this.tmpSlots[destSlotID];
                this.tmpSlots[destSlotID] = this.tmpSlots[srcSlotID];
                this.tmpSlots[srcSlotID] = tmp;
            }
            else
            {
                this.tmpSlots[srcSlotID] = 0;
            }
            this.tmpSlots[destSlotID] = skillID;
        }

        public int GetSlot(int idx)
        {
            return this.tmpSlots[idx];
        }

        public int[] GetSlotsCopy()
        {
            // Callers get a clone, so changing the returned array does not change these slots.
            return (int[])this.tmpSlots.Clone();
        }

        public void ResetSlot(int idx)
        {
            this.tmpSlots[idx] = 0;
        }

        public void ResetSlots()
        {
            // A new zero array replaces the old one, so arrays already returned by GetSlotsCopy
            // are not touched.
            this.tmpSlots = new int[BrisanixEditSkill_EditSkillPage2Controller.SKILL_SLOT_COUNT];
        }

        /// <summary>
        /// スロットの番号を返す、なければ0を返す
        /// BrisanixEditSkill_EditSkillPage2Controller#GetActiveSkillSlotNo(skillID)と同じ意味になるはず
        /// </summary>
        /// <returns>>=1 || 0</returns>
        public int GetSlotNo(int skillID)
        {
            int ret = 0;
            // Returns the first match as a 1-based number. Searching for 0 finds the first empty
            // slot, e.g. {5, 0, 0, 0} gives 2.
            for (var i = 0; i < this.tmpSlots.Length; ++i)
            {
                if (this.tmpSlots[i] == skillID)
                {
                    ret = i + 1;
                    break;
                }
            }
            return ret;
        }

        public bool IsEqualSlots(BrisanixEditSkill_EditSkillPage2Controller.TmpSkillSlot o)
        {
            // Compares slot by slot; a single differing id makes the copies unequal.
            if (this.tmpSlots.Length != o.tmpSlots.Length) return false;
            for (int i = 0; i < this.tmpSlots.Length; ++i)
            {
                if (this.tmpSlots[i] != o.tmpSlots[i]) return false;
            }
            return true;
        }
    }

    /// <summary>
    /// As a struct without overrides, it gets value equality from ValueType, so keys built
    /// separately with the same three fields find the same entry.
    /// </summary>
    private struct ClassSkillDicKey
    {
        public BrisanixJobType jobType;
        public int jobLv;
        public BrisanixSkillType skillType;
    }

    // スロットのスキル生成
    void CreateSlotSkillItem()
    {
        // Old slot icons are destroyed first; new ones are created only while the deck's own job
        // type is displayed, skipping empty slots.
        DestroySlotSkillItem();
        var player = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
        var equipped = player.GetJobType(targetDeckSlotID) == dispJobType;
        if (equipped)
        {
            foreach (var slotSkillID in tmpSlot.GetSlotsCopy())
            {
                if (slotSkillID <= 0) continue;
                // The clone is created at the origin; InitSkillItem then moves it under its slot
                // surface.
                var skillClone = Instantiate(activeSkillPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                InitSkillItem(skillClone, slotSkillID, true, equipped);
            }
        }
    }

    // 削除
    void DestroySlotSkillItem()
    {
        // Inactive icons are included, so no slot icon survives a rebuild.
        var items = skillSlotContainer.GetComponentsInChildren<BrisanixEditSkill_ActiveSkillItem>(true);
        foreach (var item in items)
        {
            Destroy(item.gameObject);
        }
        DestroyDragIcon();
    }

    void DestroyDragIcon()
    {
        // ドラッグ&ドロップ中のアイコンはここにくっつくため直接削除
        var dragDropRoot = GameObject.Find("1900_Drag and Drop Root");
        if (dragDropRoot != null)
        {
            var items = dragDropRoot.GetComponentsInChildren<BrisanixEditSkill_ActiveSkillItem>(true);
            foreach (var item in items)
            {
                Destroy(item.gameObject);
                SingletonMonoBehaviour<BrisanixEditSkill_EditSkillPage2Controller>.instance.OnSkillSlotDropFailed(item.skillID);
            }
        }
    }

    private List<GameObject> GetActiveSkillSlots()
    {
        var ret = new List<GameObject>();
        // Before the first OpenDeck has found the container, an empty list is returned.
        if (this.skillSlotContainer == null) return ret;
        for (int i = 0; i < this.skillSlotContainer.transform.childCount; i++)
        {
            Transform child = this.skillSlotContainer.transform.GetChild(i);
            // Only direct children with exactly this name count as slots.
            if (child.name == "ActiveSkillSlotContainer") ret.Add(child.gameObject);
        }
        return ret;
    }

    void InitSkillItem(GameObject go, int skillID, bool isInSlot, bool isPlayerJob)
    {
        SkillMaster info = null;
        // An unknown id leaves info null.
        WorkerMasterData.instance.skillMaster.TryGetValue(skillID, out info);
        InitSkillItem(go, info, isInSlot, isPlayerJob);
    }

    // スキルアイコンを初期化
    void InitSkillItem(GameObject go, SkillMaster skillInfo, bool isInSlot, bool isPlayerJob)
    {
        InitSkillItemContainer(go, skillInfo, isInSlot, isPlayerJob);
        if (skillInfo.skill_type == BrisanixSkillType.Passive)
        {

        }
        else if (skillInfo.skill_type == BrisanixSkillType.Active)
        {
            if (isInSlot)
            {
                int slotNo = GetActiveSkillSlotNo(skillInfo.id);
                // Depends on the skill being in tmpSlot: slot number n selects surface n - 1. The
                // icon is placed at the surface's origin at unit scale.
                go.transform.parent = compSlotSurfaces[slotNo - 1].gameObject.transform;
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = new Vector3(1f, 1f, 1f);

                // 深度変更
                var sprite = go.GetComponent<UISprite>();
                // Drawn one depth above the slot widget so it appears on top of it.
                sprite.depth = go.transform.parent.GetComponent<UIWidget>().depth + 1;
            }
        }
    }

    public void InitSkillItemContainer(GameObject go, SkillMaster skillInfo, bool isInSlot, bool isPlayerJob)
    {
        // Both states are read fresh on every call, slot position from tmpSlot and unlock state
        // from the skill manager.
        bool isSetSlot = GetActiveSkillSlotNo(skillInfo.id) > 0;
        bool isUnlockSkill = IsUnlockSkill(skillInfo);

        var comp = go.GetComponent<BrisanixEditSkill_SkillInfo>();
        if (comp != null)
        {
            comp.masterInfo = skillInfo;
            comp.SetSkillIcon(atlasCache);
            // The first argument is true for list buttons and false for slot icons.
            comp.UpdateInfo(!isInSlot, isSetSlot, isUnlockSkill);
        }

        if (skillInfo.skill_type == BrisanixSkillType.Passive)
        {

        }
        else if (skillInfo.skill_type == BrisanixSkillType.Active)
        {
            var dragComp = go.GetComponent<BrisanixEditSkill_ActiveSkillItem>();
            if (dragComp != null)
            {
                dragComp.skillID = skillInfo.id;
                dragComp.deckID = MyPageDeckController.GetDeckLabel(targetDeckSlotID);
                var skillLv = TALDAREN.Singleton<BrisanixSkillManager>.instance.GetSkillLv(skillInfo.id);
                // A locked skill reads level 1 data to decide whether it is usable against bosses.
                var skillBase = Worker.WorkerMasterData.instance.GetActiveSkill(skillInfo.id, skillLv == 0 ? 1 : skillLv);
                if (skillBase != null)
                {
                    dragComp.isBossUsable = skillBase.skill_boss_use;
                }
                // Dragging is forced off for every button while the displayed job type is not the
                // deck's job.
                dragComp.ForceIsDisableDrag(!isPlayerJob);

                // Because && binds tighter than ||, slot icons are always draggable, while list
                // buttons are draggable only when unlocked and not already slotted.
                if (isInSlot || isUnlockSkill && !isSetSlot)
                {
                    dragComp.changeDragAble(true);
                }
                else
                {
                    dragComp.changeDragAble(false);
                }

                // Slot icons move themselves and are marked as equipped; list buttons leave a
                // clone behind when dragged.
                if (isInSlot)
                {
                    dragComp.cloneOnDrag = false;
                    dragComp.restriction = UIDragDropItem.Restriction.None;
                    dragComp.isEquip = true;
                }
                else
                {
                    dragComp.cloneOnDrag = true;
                    dragComp.restriction = UIDragDropItem.Restriction.None;
                }
            }
        }
    }
}
