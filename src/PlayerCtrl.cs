/*
 * Drives one networked player character in a Unity battle scene. Each frame, Update works out
 * which floor the character stands on and re-registers it with that floor's collider, navigation
 * and target lists. It then runs the inherited state machine (Walking, Attacking, SkillUsing and
 * the rest, switched by name) only on the owning client, and ticks poison, regen, swoon, cooldowns
 * and skill icons. Hits enter through Damage, which computes a DamageInfo and applies it locally
 * and by Photon RPC through DamagePlayerOwnerSide, where only the owner subtracts HP and chooses
 * between death and resurrection. A static list holds every PlayerCtrl registered in Awake of the
 * two battle scenes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TALDAREN;
using TALDAREN.Network;
using TALDAREN.Logic;
using Apex.WorldGeometry;

[RequireComponent(typeof(PhotonView))]
public class PlayerCtrl : ActorCtrl
{
    /// <summary>
    /// Maximum length of the click raycast used by Walking when no virtual pad exists.
    /// </summary>
    private const float RayCastMaxDistance = 100.0f;

    /// <summary>
    /// Chasing switches to Attacking once the target is strictly closer than this distance.
    /// </summary>
    public float attackRange = 2.5f;
    public float targetRange = float.MaxValue;
    /// <summary>
    /// Number of slots UpdateSkillIcon walks each frame; it matches the length of isUseSkill and
    /// skillSprites.
    /// </summary>
    private readonly int skillSetMax = 4;
    /// <summary>
    /// Seconds SearchNearestTagetCoroutine waits between target re-evaluations, for example 1.0
    /// gives about one search per second while the target lives.
    /// </summary>
    public float targetChangeInterval = 1.0f;
    /// <summary>
    /// When true, holding attack keeps the current target instead of jumping to a nearer one,
    /// provided it is within targetMinDistance and still a candidate.
    /// </summary>
    public bool targetLockButton = true;
    /// <summary>
    /// Squared before use, so 2.0 means the lock holds only while the target is within 2 units,
    /// that is 4 in squared length.
    /// </summary>
    public float targetMinDistance = 2.0f;
    /// <summary>
    /// Squared and multiplied onto the squared distance of each enemy candidate: 0.2 gives a factor
    /// of 0.04, so an enemy 10 units away scores 4 and beats a unit 3 units away scoring 9 at unit
    /// bias 1.0.
    /// </summary>
    public float monsterTargetBias = 0.2f;
    public float unitTargetBias = 1.0f;

    InputManager inputManager = null;

    private float prevTargetTime = 0;

    /// <summary>
    /// Added by AddNavigationComponent for the local player, otherwise taken from the prefab;
    /// OnChangeFloor moves them to the new floor and RemoveColliderInfo disables the obstacle.
    /// </summary>
    protected NavigationObstacle navigationObstacle = null;
    protected NavigationUnit navigationUnit = null;

    /// <summary>
    /// Current auto-target, replaced by SearchNearestTaget and cleared whenever the character
    /// changes floor.
    /// </summary>
    public GameObject nearestEnemy = null;
    private GameInfoBrisanix gameInfo;
    /// <summary>
    /// Seconds since the last poison tick; reset to zero whenever poison is absent, so a fresh
    /// poisoning waits a full interval.
    /// </summary>
    private float poisonTimeCount = 0;
    /// <summary>
    /// Set on every client by the SetOwnerClientSide RPC and passed to SearchMine when colouring
    /// the name plate.
    /// </summary>
    public string ownerUserId { get; private set; }
    /// <summary>
    /// Previous frame's hate-up flag, so CheckHateCondition acts only on the frame the condition
    /// turns on or off.
    /// </summary>
    private bool oldHateUpCondition = false;

    /// <summary>
    /// Per-weapon half-angle in degrees of the forward targeting cone read by GetRangeWeapon; 45
    /// gives a 90-degree wedge, and 180 or more disables the angle test.
    /// </summary>
    public float bowTargetLockRange;
    public float staffTargetLockRange;
    public float twbTargetLockRange;
    public float swordTargetLockRange;
    public float knucklesTargetLockRange;
    public float axeTargetLockRange;

    /// <summary>
    /// Per-weapon maximum targeting distance read by GetLengthWeapon and squared before comparison.
    /// </summary>
    public float bowTargetLockLength;
    public float staffTargetLockLength;
    public float twbTargetLockLength;
    public float swordTargetLockLength;
    public float knucklesTargetLockLength;
    public float axeTargetLockLength;
    /// <summary>
    /// Starts at -1 and only a positive floor ID found by SearchFloorID replaces it, so the
    /// character is on no floor until first detection.
    /// </summary>
    private int floorID = -1;

    /// <summary>
    /// Equipped magic per slot, taken from equipment in Start for non-bots and left null for bots
    /// and in replay; a null array makes MagicUseState and HaveCheckMagicResulection return early.
    /// </summary>
    private TALDAREN.Network.CommonResponse.SubDescription.Magics[] magicSlot;
    /// <summary>
    /// Per-slot flag set by SetMagicSlot and cleared when a magic executes or the resurrection
    /// magic is consumed.
    /// </summary>
    private bool[] setMagicSlot = new bool[4];
    /// <summary>
    /// Per-slot readiness: cleared when a skill fires and set again by UpdateSkillIcon once
    /// cooldown is over and HP and MP allow the skill.
    /// </summary>
    private bool[] isUseSkill = new bool[4];
    /// <summary>
    /// Button sprites returned by SetSkillButton; fillAmount 1 marks a ready slot and 0 a cooling
    /// or unaffordable one.
    /// </summary>
    private UISprite[] skillSprites = new UISprite[4];

    /// <summary>
    /// Other is recorded on lethal damage in DamagePlayerOwnerSide, Self by ForceDie, and None is
    /// set in Start.
    /// </summary>
    public enum CauseOfDeath : int { None = 0, Other, Self }
    /// <summary>
    /// Captured when the component is created; when null, Walking falls back to click-to-move
    /// through inputManager.
    /// </summary>
    private PadInputController virtualPad = PadInputController.instance;

    // ReSharper disable once InconsistentNaming
    private SkillBase skillbase;

    /// <summary>
    /// Regen timers accumulate frame time and tick at the same interval as poison,
    /// ConditionPoisonTime.
    /// </summary>
    private float hpRegenTimer;
    private float mpRegenTimer;

    /// <summary>
    /// Pushed to BattleMaterialCounter.Counter whenever it differs from oldMaterialNum; in replay
    /// it is seeded from the replay log in Awake.
    /// </summary>
    public int materials = 0;
    /// <summary>
    /// Skill id to parameters, filled once per distinct id in Start; the private CheckHpAndMp
    /// treats an id missing here as unusable.
    /// </summary>
    public Dictionary<int, SkillBase.SkillParam> skillParamCashe;

    private int oldMaterialNum;

    public GameObject effAxeSkill06;
    public CauseOfDeath causeOfDeath { get; private set; }
    /// <summary>
    /// Shared by all instances: entries are added in Awake of the battle scenes and removed in
    /// OnDestroy.
    /// </summary>
    private static List<PlayerCtrl> players = new List<PlayerCtrl>();
    public int onFloor { get { return floorID; } }
    /// <summary>
    /// Once a dead audience exists, the camera floor follows that audience object instead of the
    /// fallen character.
    /// </summary>
    public int onFloorOfCamera
    {
        get
        {
            if (deadAudienceCtrl == null)
            {
                return onFloor;
            }
            else
            {
                return deadAudienceCtrl.onFloor;
            }
        }
    }

    public override int GetFloorID()
    {
        return floorID;
    }

    /// <summary>
    /// Runs on every client, because Damage and UpdatePoison call it locally and send it to Others.
    /// Only the owner, outside replay and the defence tutorial, subtracts HP and decides death;
    /// every client shows the damage number, sound, hit effect and flash. The etc argument packs
    /// critical, sound and hit-effect-type bits as built in Damage.
    /// </summary>
    [PunRPC]
    public void DamagePlayerOwnerSide(int viewID, int damageValue, int etc)
    {
        // A character already dead or waiting for a resurrection ignores all further hits,
        // including their visuals.
        if (status.died == true || resulectionDied == true)
        {
            return;
        }

        if (photonView.isMine == true && GameInfoBrisanix.instance.battleMode != GameInfoBrisanix.BattleMode.REPLAY && GameInfoBrisanix.instance.battleMode != GameInfoBrisanix.BattleMode.TUTORIAL_DEFENCE)      // ディフェンスチュートリアルはHP減少しない
        {
            status._HP -= damageValue;

            // The attack tutorial cannot kill: HP is floored at 1, so 30 HP hit for 50 ends at 1
            // instead of -20.
            if (GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.TUTORIAL_ATTACK)
            {
                if (status._HP <= 0)
                {
                    status._HP = 1;
                }
            }
        }

        bool isCritical;
        Color displayColor;
        // The sound flags are only tested for being nonzero, so the masked bit value itself does
        // not matter.
        int seExplodeFlag = etc & ActorCtrl.SeExplodeBit;
        int seExplosionFlag = etc & ActorCtrl.SeExplosionBit;

        // Damage to the local player's own character is always red; other characters show yellow
        // for critical and white otherwise.
        if ((etc & ActorCtrl.CriticalBit) != 0)
        {
            isCritical = true;
            if (sceneCtrl.myPlayer == gameObject)
            {
                displayColor = Color.red;
            }
            else
            {
                displayColor = Color.yellow;
            }

            status.hitCritical = isCritical;
        }
        else
        {
            isCritical = false;
            status.hitCritical = isCritical;

            if (sceneCtrl.myPlayer == gameObject)
            {
                displayColor = Color.red;
            }
            else
            {
                displayColor = Color.white;
            }
        }

        // A zero-damage hit, such as one zeroed by temporary invincibility, shows no number but
        // still plays sound and flash; the local player's panel gets extra colours.
        if (damageUI != null && damageValue != 0)
        {
            if (sceneCtrl.myPlayer == gameObject)
            {
                damageUI.SetDamagePanel(damageValue, isCritical, displayColor, Color.white, Color.red);
            }
            else
            {
                damageUI.SetDamagePanel(damageValue, isCritical, displayColor);
            }
        }

        // Death is decided once, on the owner. An equipped resurrection magic takes priority, then
        // the one-shot bonus resurrection flag, then ordinary death.
        if (photonView.isMine == true && !gameInfo.IsReplay())
        {
            if (status._HP <= 0)
            {
                status._HP = 0;
                int checkResulection = HaveCheckMagicResulection();
                // Marking died and resulectionDied at once makes later hits return early while the
                // coroutine waits to revive.
                if (checkResulection != -1)
                {
                    status.died = true;
                    this.SetResulectionDied(true);

                    StartCoroutine(ResulectionCoroutine(checkResulection));
                }
                else
                {
                    // The flag is set by a successful roll in SetupConditionBonusParam and is
                    // cleared here before reviving, so it works only once.
                    if (status._resurrectionFlag == true)
                    {
                        status._resurrectionFlag = false;
                        status.died = true;
                        ResulectionClientSide(false);
                    }
                    else
                    {
                        status._HP = 0;
                        changeToDied = true;
                        status.died = true;
                        causeOfDeath = CauseOfDeath.Other;
                    }
                }
            }
        }
        else if (this.gameInfo.IsReplay() && this.sceneCtrl.myPlayer != base.gameObject)
        {
            this.status.damageStage = 1;
        }

        if (isCritical)
        {
            BattleSEPlayer.instance.SETryPlay(1078, transform.position);
        }
        else
        {
            BattleSEPlayer.instance.SETryPlay(1077, transform.position);
        }

        if (seExplodeFlag != 0)
        {
            BattleSEPlayer.instance.SETryPlay(1255, transform.position);
        }
        else if (seExplosionFlag != 0)
        {
            BattleSEPlayer.instance.SETryPlay(1256, transform.position);
        }

        // Unpacks the hit effect type as the mirror of Damage, which shifts it left by
        // hitEffectTypeShiftNum into the EffectTypeBit field.
        int hitEffectTypeNum = (etc & ActorCtrl.EffectTypeBit) >> ActorCtrl.hitEffectTypeShiftNum;
        // A viewID of 0 skips the effect; poison passes the character's own viewID, so it still
        // gets one.
        if (hitEffect != null && viewID != 0)
        {
            hitEffect.DamageEffect(viewID, hitEffectTypeNum);
        }

        if (gameObject.activeSelf)
        {
            PlayHitFlash();
        }
    }

    /// <summary>
    /// After ResurrectionWaitTime seconds, fires the MagicResulection component for the slot found
    /// by HaveCheckMagicResulection, then empties that slot and hides its button so it cannot
    /// revive twice.
    /// </summary>
    private IEnumerator ResulectionCoroutine(int checkResulection)
    {       
        yield return new WaitForSeconds(BattleParams.instance.ResurrectionWaitTime);

        if (magicSlot[checkResulection] != null)
        {
            MagicResulection magic = GetMagicInResulection(magicSlot[checkResulection]) as MagicResulection;            
            magic.Use(checkResulection);            
            magicSlot[checkResulection] = null;
            setMagicSlot[checkResulection] = false;
            
            if (playerInput != null)
            {
                playerInput.HideMagicButton(checkResulection);
            }
        }
    }

    /// <summary>
    /// Outside the two battle scenes the method returns after base setup, so the character never
    /// joins the static list, sends its owner id or takes replay materials.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        gameInfo = GameInfoBrisanix.instance;

        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "BattleGame_Hakoniwa"
            && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "DebugBattleCheck")
        {
            return;
        }

        players.Add(this);

        if (photonView.isMine == true)
        {
            // Sent with nameSetup false, so receivers only store the id; NetworkInit later colours
            // the plate or re-sends with true.
            RPCManager.RPC(
                photonView,
                "SetOwnerClientSide",
                PhotonTargets.All,
                UserSetting.userID,
                false
            );
        }

        if (GameInfoBrisanix.instance.IsReplay())
        {
            this.materials = ReplayLogReader.instance.allPlayerMaterial;
        }
    }

    /// <summary>
    /// Also reached through Disabled. It leaves the static list, drops the status icon from
    /// visibility tracking and unregisters floor colliders.
    /// </summary>
    void OnDestroy()
    {
        if (players.Contains(this) == true)
        {
            players.Remove(this);
        }
        if (statusIcon != null && checkViewStatusInfo != null)
        {
            checkViewStatusInfo.Remove();
            checkViewStatusInfo = null;
        }

        RemoveColliderInfo();
    }

    public static List<PlayerCtrl> GetPlayerList()
    {
        return players;
    }

    /// <summary>
    /// Polls every frame until NavigationManager reports IsDone or time runs out, and adds nothing
    /// on timeout. Bots and the attack tutorial get only a navigation unit, not a dynamic obstacle.
    /// </summary>
    private IEnumerator AddNavigationComponent()
    {
        while (!NavigationManager.instance.IsDone && !BattleSceneCtrl.instance.is_timeup)
        {
            yield return null;
        }

        if (BattleSceneCtrl.instance.is_timeup)
        {
            yield break;
        }

        if (GameInfoBrisanix.instance.isPlayerBot == false && GameInfoBrisanix.instance.battleMode != GameInfoBrisanix.BattleMode.TUTORIAL_ATTACK)
        {
            this.navigationObstacle = NavigationManager.instance.AddDynamicObstacle(this.onFloor, base.gameObject, false);
            this.navigationObstacle.enabled = true;
            this.navigationObstacle.updateMode = DynamicObstacleBase.UpdateMode.OnInterval;
        }

        this.navigationUnit = NavigationManager.instance.AddUnit(this.onFloor, base.gameObject);
    }

    /// <summary>
    /// Order matters: base setup and the status link come first, equipment-derived skill and magic
    /// data next, then conditions, input-dependent collider changes, target search and navigation,
    /// and finally the move-notice object that OnChangeFloor registers.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        status.SetActorCtrl(this);
        ChangeState("Walking");

        inputManager = FindObjectOfType<InputManager>();

        if (gameInfo.IsReplay() == false)
        {
            // Bots get no magic slots, which disables every magic path that checks magicSlot for
            // null.
            magicSlot = isBot != true ? BattlePlayerStatus.instance.playerStatus.equipments.mgc : null;

            skillbase = GetComponent<SkillBase>();
            skillParamCashe = new Dictionary<int, SkillBase.SkillParam>();
            var activeSkill = BattlePlayerStatus.instance.playerStatus.equipments.askl;
            // For each equipped active skill this sets the button, caches parameters once per
            // distinct id and marks the slot ready; UpdateSkillIcon corrects readiness on the next
            // frame.
            for (int i = 0; i < activeSkill.Length; ++i)
            {
                if (activeSkill[i] != null)
                {
                    skillSprites[i] = playerInput != null ? playerInput.SetSkillButton(i, activeSkill[i].id) : null;

                    if (activeSkill[i].id != 0 && skillParamCashe.ContainsKey(activeSkill[i].id) == false)
                    {
                        skillParamCashe.Add(activeSkill[i].id, skillbase.GetSkillParam(activeSkill[i].id, activeSkill[i].lv));
                    }
                }

                isUseSkill[i] = true;
            }
        }
        else
        {
            characterMove.StopMove();
        }

        SetupConditionBonusParam();

        ChangeStatusIconUp();

        // Characters not driven by this client's input, outside replay, get the collider on their
        // Root child disabled.
        bool isControllable = playerInput != null ? playerInput.isControllable() : false;
        if (isControllable == false && gameInfo.battleMode != GameInfoBrisanix.BattleMode.REPLAY)
        {
            var rootObject = transform.FindChild("Root");
            if (rootObject != null)
            {
                Collider playerCollider = rootObject.GetComponent<Collider>();

                playerCollider.enabled = false;
            }
        }

        // Executing the heal magic clears its slot flag through OnMagicExecute.
        var healMagic = this.GetComponent<MagicHeal>();

        if (healMagic != null)
        {
            healMagic.onExecute += this.OnMagicExecute;
        }

        // Only the local player's character, outside replay and the defence tutorial, runs the
        // periodic auto-target search.
        if (sceneCtrl.myPlayer == gameObject && gameInfo.battleMode != GameInfoBrisanix.BattleMode.REPLAY && gameInfo.battleMode != GameInfoBrisanix.BattleMode.TUTORIAL_DEFENCE)
        {
            StartCoroutine(SearchNearestTagetCoroutine());
        }

        // Layer indices cached for the SMove and PMove swaps during skills and deaths and for the
        // per-floor collider lists in OnChangeFloor.
        layerSMove = LayerMask.NameToLayer("SMove");
        layerPMove = LayerMask.NameToLayer("PMove");
        layerLOS = LayerMask.NameToLayer("LineOfSight");

        if (NavigationManager.instance && this.sceneCtrl.myPlayer == base.gameObject)
        {
            StartCoroutine(AddNavigationComponent());
        }
        else
        {
            this.navigationUnit = this.GetComponent<NavigationUnit>();
            this.navigationObstacle = this.GetComponent<NavigationObstacle>();
        }
        
        // A child object whose sphere collider copies the character controller radius;
        // OnChangeFloor adds that collider to the floor's line-of-sight list.
        this.moveNoticeObject = Instantiate(AssetsManager.instance.LoadResourceFromCache("AI/NavigationNotice") as GameObject, transform.position, transform.rotation) as GameObject;
        this.moveNoticeObject.transform.parent = gameObject.transform;
        this.moveNoticeCollider = this.moveNoticeObject.GetComponent<SphereCollider>();
        this.moveNoticeCollider.radius = this.characterController.radius;
        causeOfDeath = CauseOfDeath.None;
        // Scale applied to every MVP point deduction in Damage and AddMVPPoint.
        subMVPPointDamageRate = Worker.WorkerMasterData.instance.constants.sub_mvp_damage_rate;
    }


    /// <summary>
    /// Floor detection runs first so the rest of the frame sees the current floorID, and oldFloor
    /// keeps the previous value for wall visibility and room closing.
    /// </summary>
    void Update()
    {
        var oldFloor = floorID;
        int newFloor = floorID;
        // When the stored floor no longer holds, a search runs; for the local player outside
        // replay the magic buttons get false when no floor is found and true otherwise.
        if (gameInfo.IsOnFloor(gameObject, floorID) == false)
        {
            newFloor = gameInfo.SearchFloorID(gameObject);
            if (sceneCtrl.myPlayer == gameObject && gameInfo.battleMode != GameInfoBrisanix.BattleMode.REPLAY)
            {
                if (newFloor < 0)
                {
                    PadInputController.instance.SetGrayOutMagicButton(false);
                }
                else
                {
                    PadInputController.instance.SetGrayOutMagicButton(true);
                }
            }

            // Only a positive, different ID is adopted. On change the target is dropped, with its
            // marker toggled off for a local bow or staff user, and OnChangeFloor moves the
            // registrations.
            if (newFloor > 0 && floorID != newFloor)
            {
                floorID = newFloor;
                prevTargetTime = targetChangeInterval;
                if (nearestEnemy != null)
                {
                    if (sceneCtrl.myPlayer == gameObject)
                    {
                        if (status.weaponCategory == CommonDefine.WeaponCategory.Bow ||
                            status.weaponCategory == CommonDefine.WeaponCategory.Staff
                           )
                        {
                            nearestEnemy.SendMessage("ToggleTargetEffect");
                        }
                    }
                    nearestEnemy = null;
                }
                OnChangeFloor(oldFloor, floorID);
            }
        }

        // Other clients' characters without controllable input stop here, skipping state,
        // conditions, poison, regen and UI updates.
        if(this.sceneCtrl.myPlayer != base.gameObject)
        {
            if (playerInput == null || playerInput.isControllable() == false)
            {
                return;
            }
        }
        
        ChangeFloorWallVisibility(floorID, oldFloor);
        // The state machine runs only on the owning client; remote copies follow network updates.
        if(photonView.isMine == true)
        {
            ExecState();
        }
        UpdateCondition();
        AffectByCondition();

        // Runs whenever the search returned a different value, even one not adopted, and always
        // passes the stored floorID.
        if (oldFloor != newFloor)
        {
            if(GetComponent<Collider>() != null)
            {
                FloorGateCtrl floorGateCtrl = sceneCtrl.floorGateCtrl;
                floorGateCtrl.RoomCloser(floorID, GetComponent<Collider>());
            }
        }

        UpdatePoison();

        UpdateRegen();

        UpdateSwoon();

        status.UpdateCoolTime();
        UpdateSkillIcon();
        status.UpdateComboKeepTime();
        CheckOffsetCondition();
        CheckDyingCondition();
        CheckHateCondition();
        status.UpdateChainSkill();

        // The material counter callback fires only when the count has changed since the last
        // report.
        if (BattleMaterialCounter.Counter != null && oldMaterialNum != materials)
        {
            BattleMaterialCounter.Counter(materials);
            oldMaterialNum = materials;
        }

        // The pad's bot link is filled from this object on the owning client and cleared on other
        // clients.
        if (this.virtualPad != null && this.sceneCtrl.myPlayer == gameObject)
        {
            if (photonView.isMine)
            {
                if (this.virtualPad.bot == null)
                {
                    this.virtualPad.bot = GetComponent<PlayerBotCtrl>();
                }
            }
            else
            {
                this.virtualPad.bot = null;
            }
        }

        // MP recovery popups appear in replay only after setupedEtc, and otherwise only on the
        // owner.
        if (GameInfoBrisanix.instance.IsReplay())
        {
            if (setupedEtc)
            {
                ShowMpValue();
            }
        }
        else if (photonView.isMine == true)
        {
            ShowMpValue();
        }
    }

    /// <summary>
    /// A negative oldMpValue means no baseline yet. Only rises are shown, for example 40 to 55 pops
    /// +15, while drops just move the baseline.
    /// </summary>
    private void ShowMpValue()
    {
        if (oldMpValue < 0)
        {
            return;
        }

        if (status._np_mp != oldMpValue)
        {
            int recoverValue = status._np_mp - oldMpValue;
            if (recoverValue > 0)
            {
                ShowRecover(recoverValue, DamageUI.RecoverUIType.MP);
            }
            oldMpValue = status._np_mp;
        }
    }

    /// <summary>
    /// Builds the floating icon. The local owned character outside replay hides its front HP bar
    /// and first text child; every other case starts the life meter. The icon is re-positioned
    /// whenever the screen-visibility check reports it visible.
    /// </summary>
    protected override void CreateStatusIcon()
    {
        if (statusIconRoot != null)
        {
            if (CanvasManager.instance != null)
            {
                statusIcon = CanvasManager.instance.CreateStatusIcon(statusIconRoot, status, characterName, CanvasManager.IconType.Player);
                if (statusIcon != null)
                {
                    statusIconCtrl = statusIcon.GetComponent<StatusIconCtrl>();
                    if (statusIconCtrl != null)
                    {
                        statusIconCtrl.SetUpRate(statusIconUpRate);
                        statusIconCtrl.SetAddFontRebuild(true);
                        if (photonView.isMine && !gameInfo.IsReplay() && sceneCtrl.myPlayer == gameObject)
                        {
                            Transform foreHPTransform = statusIconCtrl.transform.FindChild("Panel").FindChild("HP_Fore");

                            if (foreHPTransform != null)
                            {
                                foreHPTransform.gameObject.SetActive(false);
                            }

                            var hpTextTransform = statusIconCtrl.GetComponentInChildren<UnityEngine.UI.Text>();

                            if (hpTextTransform != null)
                            {
                                hpTextTransform.gameObject.SetActive(false);
                            }

                        }
                        else
                        {
                            StartLifeMeterIcon();
                        }
                    }
                    damageUI = statusIcon.GetComponent<DamageUI>();
                    status.damageUI = damageUI;

                    checkViewStatusInfo = BattleSceneCtrl.instance.AddCheckViewScreenObject(statusIconRoot, statusIcon, (info, enable) =>
                    {
                        if (enable)
                        {
                            statusIconCtrl.UpdatePos();
                        }
                    });
                }
            }
        }
    }

    /// <summary>
    /// Each finished tap while swooned cuts the remaining swoon time by division_swoon_time,
    /// floored at zero; 3.0 seconds left with 0.5 becomes 2.5.
    /// </summary>
    private void UpdateSwoon()
    {
        if (status._swoon)
        {
            if (CheckClick())
            {
                var time = status.GetConditionTime(CommonDefine.Condition.Swoon);
                var div = Worker.WorkerMasterData.instance.constants.division_swoon_time;
                var newTime = Mathf.Max((time - div), 0.0f);
                status.SetConditionTime(CommonDefine.Condition.Swoon, newTime);           
            }
        }
    }

    /// <summary>
    /// Counts only the first touch ending this frame; mouse clicks are not considered.
    /// </summary>
    private bool CheckClick ()
    {
        if(Input.touchCount > 0)
        {
            if(Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                return true;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// HP regen restores by rate through MaxHPRecoverRate and MP regen adds the effect truncated to
    /// an int; each timer resets when its condition is absent.
    /// </summary>
    private void UpdateRegen()
    {
        if (status._hpRegen)
        {
            hpRegenTimer += Time.deltaTime;
            if (hpRegenTimer > BattleParams.instance.ConditionPoisonTime)
            {
                hpRegenTimer = 0.0f;
                status.MaxHPRecoverRate(status.GetConditionEffect(CommonDefine.Condition.HPRegen));
            }
        }
        else
        {
            hpRegenTimer = 0.0f;
        }

        if (status._mpRegen)
        {
            mpRegenTimer += Time.deltaTime;
            if (mpRegenTimer > BattleParams.instance.ConditionPoisonTime)
            {
                mpRegenTimer = 0.0f;
                status.RecoverMP(status.GetConditionEffect(CommonDefine.Condition.MPRegen).ToInt());
            }
        }
        else
        {
            mpRegenTimer = 0.0f;
        }
    }

    /// <summary>
    /// Each tick deals ceil(MaxHP times poison_damage_rate) but never takes the last point: MaxHP
    /// 1000 at rate 0.05 deals 50, yet at 30 HP it deals 29 and at 1 HP deals 0. Damage is applied
    /// locally, sent to Others and deducted from MVP points; replay skips it.
    /// </summary>
    private void UpdatePoison()
    {
        if (status._poisoning)
        {
            poisonTimeCount += Time.deltaTime;
            if (poisonTimeCount > BattleParams.instance.ConditionPoisonTime)
            {
                poisonTimeCount = 0.0f;

                if (!GameInfoBrisanix.instance.IsReplay())
                {
                    int damage = Mathf.CeilToInt(status._MaxHP * Worker.WorkerMasterData.instance.constants.poison_damage_rate);
                    if(status._HP - damage <= 0)
                    {
                        damage = Mathf.Max(status._HP - 1, 0);
                    }
                    DamagePlayerOwnerSide(photonView.viewID, damage, 0);
                    RPCManager.RPC(this.photonView, "DamagePlayerOwnerSide", PhotonTargets.Others, photonView.viewID, damage, 0);
                    AddMVPPoint(-damage);
                }
            }
        }
        else
        {
            poisonTimeCount = 0.0f;
        }
    }

    /// <summary>
    /// On the frame hate-up begins, the plus value is set and the same amount added; on the frame
    /// it ends, hate is reset.
    /// </summary>
    private void CheckHateCondition()
    {
        if (oldHateUpCondition != status._hateUp)
        {
            if (status._hateUp == false)
            {
                status.ResetHate();
            }
            else
            {
                status.SetHatePlusValue(BattleParams.instance.HateUpValue);
                status.AddHate(BattleParams.instance.HateUpValue);
            }
        }

        this.oldHateUpCondition = status._hateUp;
    }

    /// <summary>
    /// Hidden floor objects are switched only when the floor changed this frame.
    /// </summary>
    private void ChangeFloorWallVisibility(int newid, int previd)
    {
        if (newid != previd)
        {
            sceneCtrl.ChangeFloorHideObject(floorID, previd);
        }
    }

    public string GetPlayerName()
    {
        return this.characterName;
    }

    private void WalkingInit()
    {
        StateStartCommon();
    }

    /// <summary>
    /// With no virtual pad, a click raycast drives movement and attack; with a pad, stick input
    /// moves the character and buttons pick the next state.
    /// </summary>
    private void Walking()
    {
        if (CheckDied() || CheckDamaged())
        {
            return;
        }

        if (virtualPad == null)
        {
            if (inputManager.Click())
            {
                Ray ray = Camera.main.ScreenPointToRay(inputManager.GetCursorPosition());
                RaycastHit hitData;

                // Ground hits set a move destination; hits on the EnemyHit layer become the attack
                // target and switch to Attacking.
                if(Physics.Raycast(ray, out hitData, PlayerCtrl.RayCastMaxDistance, 1<<LayerMask.NameToLayer("Ground") | 1<<LayerMask.NameToLayer("EnemyHit")))
                {
                    if (hitData.collider.gameObject.layer == LayerMask.NameToLayer("Ground"))
                    {
                        characterMove.SetDestination(hitData.point);
                    }
                    if (hitData.collider.gameObject.layer == LayerMask.NameToLayer("EnemyHit"))
                    {
                        Vector3 destination = hitData.point;
                        destination.y = this.transform.position.y;
                        attackTarget = hitData.collider.transform;
                        ChangeState("Attacking");
                    }
                }
            }
            if (inputManager.Moved())
            {
                SendMessage("StopMove");
            }
        }
        else
        {
            // Paralysis, swoon, death, pending resurrection or missing input leave the velocity at
            // zero, which stops movement.
            Vector3 moveVelocity = Vector3.zero;
            if (status._paralyze == false && status._swoon == false && status.died == false && this.resulectionDied == false && playerInput != null)
            {
                moveVelocity = playerInput.GetMove();
            }

            // Confusion mirrors the stick, so pushing right walks left.
            if (status._confusion)
            {
                moveVelocity *= -1;
            }
            if (moveVelocity != Vector3.zero)
            {
                // Speed down takes priority over speed up; an effect of 0.3 gives a walk
                // multiplier of 0.7.
                if (status._speedDown)
                {
                    characterMove.ChangeWalkSpeed(1.0f - status.GetConditionEffect(CommonDefine.Condition.SpeedDown));
                }
                else if (status._speedUp)
                {
                    characterMove.ChangeWalkSpeed(1.0f + status.GetConditionEffect(CommonDefine.Condition.SpeedUp));
                }
                else
                {
                    characterMove.ChangeWalkSpeed(1.0f);
                }
                // The destination is one input offset ahead of the current position with y set to
                // zero, renewed every frame.
                moveVelocity = gameObject.transform.position + moveVelocity;
                moveVelocity.y = 0;
                characterMove.SetDestination(moveVelocity);
            }
            else
            {
                characterMove.StopMove();
            }
            // Action priority: skill, attack unless the interrupt dialog is shown, appeal before
            // time-up, and only then magic.
            if (status._paralyze == false && status._swoon == false && this.resulectionDied == false && status.died == false && playerInput != null)
            {
                if (SkillUseState())
                {
                    ChangeState("SkillUsing");
                }
                else if (playerInput.GetAttackButtonDown() == true && !BattleSceneCtrl.instance.showingBattleInterruptDialog)
                {
                    attackTarget = GetNearestTarget();
                    status.attacking = true;
                    ChangeState("Attacking");
                }
                else if (sceneCtrl.is_timeup == false && playerInput.GetExciteButtonState() == true)
                {
                    ChangeState("Appeal");
                }
                else
                {
                    MagicUseState();
                }
            }
        }
    }

    /// <summary>
    /// Checks slots 0, 1 and 2. A magic whose id maps to no castable component reshows its button
    /// instead of firing.
    /// </summary>
    private void MagicUseState()
    {
        if (magicSlot == null)
        {
            return;
        }
        if (playerInput.GetMagicButtonState(0) == true && magicSlot[0] != null)
        {
            var magic = GetMagic(magicSlot[0]);
            if (magic != null)
            {
                magic.Use(0);
            }
            else
            {
                playerInput.ShowMagicButton(0);
            }
        }
        if (playerInput.GetMagicButtonState(1) == true && magicSlot[1] != null)
        {
            var magic = GetMagic(magicSlot[1]);
            if (magic != null)
            {
                magic.Use(1);
            }
            else
            {
                playerInput.ShowMagicButton(1);
            }
        }
        if (playerInput.GetMagicButtonState(2) == true && magicSlot[2] != null)
        {
            var magic = GetMagic(magicSlot[2]);
            if (magic != null)
            {
                magic.Use(2);
            }
            else
            {
                playerInput.ShowMagicButton(2);
            }
        }
    }

    /// <summary>
    /// The first pressed slot that is ready fires its skill, loses readiness and has its cooldown
    /// display cancelled; skill bind blocks every slot.
    /// </summary>
    private bool SkillUseState()
    {
        if (status._skillBind == false)
        {
            for (int i = 0; i < status.activeSkills.Length; ++i)
            {
                if (playerInput.GetSkillButtonState(i) == true && isUseSkill[i])
                {
                    var skill = status.activeSkills[i];
                    arm.UseSkill(skill.id, skill.lv);
                    isUseSkill[i] = false;
                    playerInput.FinishCoolTimeCancel(i);
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Slots beyond activeSkills or with id 0 are never ready. Unaffordable skills empty their
    /// sprite and lose readiness. Affordable, unready skills become ready once UpdateSkillColor
    /// reports no cooldown, which also calls FinishCoolTime.
    /// </summary>
    private void UpdateSkillIcon()
    {
        for (int i = 0; i < skillSetMax; ++i)
        {
            if (i >= status.activeSkills.Length)
            {
                isUseSkill[i] = false;
                continue;
            }

            var skillId = status.activeSkills[i].id;
            if (skillId != 0)
            {
                if (CheckHpAndMp(skillId, status.activeSkills[i].lv))
                {
                    if (isUseSkill[i] == false && UpdateSkillColor(i, skillId) == false)
                    {
                        isUseSkill[i] = true;
                        if (playerInput != null)
                        {
                            playerInput.FinishCoolTime(i);
                        }
                    }
                }
                else
                {
                    if (skillSprites[i] != null)
                    {
                        skillSprites[i].fillAmount = 0;
                    }
                    isUseSkill[i] = false;
                    if (playerInput != null)
                    {
                        playerInput.FinishCoolTimeCancel(i);
                    }
                }
            }
            else
            {
                isUseSkill[i] = false;
            }
        }
    }

    /// <summary>
    /// When CheckCoolTime reports true, the sprite fill is 0 and true keeps the slot unready;
    /// otherwise the fill is 1 and false lets UpdateSkillIcon mark it ready.
    /// </summary>
    private bool UpdateSkillColor(int slotIndex, int skillId)
    {
        if (status.CheckCoolTime(skillId))
        {
            if (skillSprites[slotIndex] != null)
            {
                skillSprites[slotIndex].fillAmount = 0;
            }
            return true;
        }
        else
        {
            if (skillSprites[slotIndex] != null)
            {
                skillSprites[slotIndex].fillAmount = 1;
            }
            return false;
        }
    }

    /// <summary>
    /// Maps ids 2001 to 2004 to their magic components; any other id, 2005 included, returns null.
    /// </summary>
    private MagicBase GetMagic(TALDAREN.Network.CommonResponse.SubDescription.Magics magic)
    {
        MagicBase m = null;
        switch (magic.id)
        {
            case 2001:
                m = GetComponent<MagicHeal>();
                break;
            case 2002:
                m = GetComponent<MagicExplosion>();
                break;
            case 2003:
                m = GetComponent<MagicSkillBind>();
                break;
            case 2004:
                m = GetComponent<MagicReflection>();
                break;
            default:
                break;
        }

        return m;
    }

    /// <summary>
    /// Same mapping as GetMagic plus 2005 to MagicResulection, used only by the resurrection
    /// coroutine.
    /// </summary>
    private MagicBase GetMagicInResulection(TALDAREN.Network.CommonResponse.SubDescription.Magics magic)
    {
        MagicBase m = null;
        switch (magic.id)
        {
            case 2001:
                m = GetComponent<MagicHeal>();
                break;
            case 2002:
                m = GetComponent<MagicExplosion>();
                break;
            case 2003:
                m = GetComponent<MagicSkillBind>();
                break;
            case 2004:
                m = GetComponent<MagicReflection>();
                break;
            case 2005:
                m = GetComponent<MagicResulection>();
                break;
            default:
                break;
        }

        return m;
    }

    /// <summary>
    /// Returns the index of the first slot holding id 2005, or -1 when there is none or no slot
    /// array.
    /// </summary>
    private int HaveCheckMagicResulection()
    {
        if (magicSlot == null)
        {
            return -1;
        }

        int checkIndex = 0;
        foreach (var magic in magicSlot)
        {
            if (magic != null)
            {
                if (magic.id == 2005)
                {
                    return checkIndex;
                }
            }
            checkIndex++;
        }
        return -1;
    }

    /// <summary>
    /// Paralysis or swoon freezes combo input until the current swing finishes. Otherwise a skill
    /// press cancels into SkillUsing, an attack press advances the combo, and magic stays usable
    /// mid-attack.
    /// </summary>
    protected override void Attacking()
    {
        if (CheckDied() || CheckDamaged())
        {
            return;
        }

        if (status._paralyze || status._swoon)
        {
            if (arm.IsAttackFinished())
            {
                ChangeState("Walking");
            }
            return;
        }

        if (SkillUseState())
        {
            ChangeState("SkillUsing");
        }
        else
        {
            if (playerInput.GetAttackButtonDown() && !BattleSceneCtrl.instance.showingBattleInterruptDialog)
            {
                arm.Combo();
            }
            if (arm.IsAttackFinished())
            {
                ChangeState("Walking");
            }
            MagicUseState();
        }
    }

    private void SwitchPoint()
    {
    }

    /// <summary>
    /// Expects attackTarget to be set before entering this state.
    /// </summary>
    private void ChasingInit()
    {
        StateStartCommon();
        characterMove.SetDestination(attackTarget.position);
    }

    /// <summary>
    /// Re-targets the destination each frame, returns to Walking if the target vanished, and
    /// attacks once within attackRange.
    /// </summary>
    private void Chasing()
    {

        if (CheckDied() || CheckDamaged())
        {
            return;
        }

        if (attackTarget == null)
        {
            ChangeState("Walking");
            return;
        }
        characterMove.SetDestination(attackTarget.position);
        float distance = Vector3.Distance(attackTarget.position, transform.position);
        if (distance < attackRange)
        {
            ChangeState("Attacking");
        }
    }

    /// <summary>
    /// The gesture comes from the player's currently selected deck.
    /// </summary>
    private void AppealInit()
    {
        StateStartCommon();
        BrisanixLogicPlayerData data = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
        status.appealNumber = data.brisanixDecks[LogicPlayerData.GetDeckIndex(data.deck_slot_id)].gesture_id;
        characterMove.StopMove();
    }

    /// <summary>
    /// An appealNumber of 0 ends the appeal at once; otherwise it waits for the animation to
    /// finish.
    /// </summary>
    private void Appeal()
    {
        if (CheckDied() || CheckDamaged())
        {
            return;
        }
        if (status.died == false)
        {
            if (charaAnimation.IsAppealFinished() || status.appealNumber == 0)
            {
                status.appealNumber = 0;
                ChangeState("Walking");
            }
        }
    }

    /// <summary>
    /// Cancels all conditions, stops movement and knockback, plays death sound and effect,
    /// schedules SelfDestroy after 3 seconds, leaves the SMove layer and unregisters floor
    /// colliders.
    /// </summary>
    private void DiedInit()
    {
        status.CanselConditionAll();
        SendMessage("SEPlayStr", "die");

        if (characterMove != null)
        {
            characterMove.StopMove();
            characterMove.CancelKnockBack();
            characterMove.SetCharaRatate(false);
        }

        effectPlayer.DiedEffect();
        Invoke("SelfDestroy", 3.0f);

        if (smove == true)
        {
            gameObject.layer = layerPMove;
        }

        RemoveColliderInfo();
    }

    /// <summary>
    /// Destroys nothing itself. The local player becomes a dead audience and clears its cooldown
    /// displays, and the owner broadcasts the death RPC that matches its bot flag.
    /// </summary>
    private void SelfDestroy()
    {
        if (sceneCtrl.myPlayer == gameObject)
        {
            CreateDeadAudience();
            for (int i = 0; i < status.activeSkills.Length; i++)
            {
                playerInput.FinishCoolTimeCancel(i);                
            }
        }

        if (photonView.isMine == true)
        {
            string rpcMethodName = isBot ? "DiedCompanionBothSide" : "DiedPlayerBothSide";
            RPCManager.RPC(photonView, rpcMethodName, PhotonTargets.All, photonView.owner.ID);
        }
    }

    /// <summary>
    /// Null until CreateDeadAudience runs; onFloorOfCamera switches to it once set.
    /// </summary>
    public DeadAudienceCtrl deadAudienceCtrl
    {
        get;
        private set;
    }

    private void CreateDeadAudience()
    {
        // When every starting human player is still present and none is alive, no audience is
        // made. If someone has left, an audience is made regardless; 3 of 3 present and all dead
        // returns early.
        List<PlayerCtrl> players = PlayerCtrl.players.FindAll(c => c.isBot == false);
        if (players.Count == GameInfoBrisanix.instance.numberOfPlayerInStart)
        {
            List<PlayerCtrl> alive = players.FindAll(c => c.status.died == false);
            if (alive == null || alive.Count == 0)
            {
                return;
            }
        }

        // The fallen player's buttons fade out and the camera is switched to free-move mode, with
        // a new object in the same place and pose taking over as camera look target and sound
        // listener.
        this.HideAttackButton();
        this.playerInput.SetCameraMoveMode(true);
        GameObject dead = new GameObject(GetPlayerName() + "_DeadAudience");
        dead.transform.SetParent(gameObject.transform.parent);
        dead.transform.localPosition = gameObject.transform.localPosition;
        dead.transform.localRotation = gameObject.transform.localRotation;
        dead.transform.localScale = gameObject.transform.localScale;
        deadAudienceCtrl = dead.AddComponent<DeadAudienceCtrl>();
        // Uses a speed of 4 when BattleParams has no instance.
        deadAudienceCtrl.Initialize(BattleParams.instance != null ? BattleParams.instance.DeadAudienceSpeed : 4.0f);
        if (null != Camera.main)
        {
            QuaterViewCamera cam = Camera.main.GetComponent<QuaterViewCamera>();

            if(cam != null)
            {
                cam.lookTarget = dead.transform;
            }
        }
        this.sceneCtrl.soundListenerTransform = dead.transform;
        this.sceneCtrl.floorGateCtrl.EnableAudience();
    }

    /// <summary>
    /// Gathers the attack, skill base, skill and magic button objects, disables their UIButton, and
    /// fades each from alpha 1 to 0 over 0.5 seconds before deactivating it.
    /// </summary>
    private void HideAttackButton()
    {
        if (null == this.virtualPad || this.sceneCtrl.myPlayer != base.gameObject)
        {
            return;
        }
        BattleUIContainer con = this.virtualPad.GetComponent<BattleUIContainer>();
        if (null == con)
        {
            return;
        }
        List<GameObject> list = new List<GameObject>();
        if (null != con.virtualPad.attack)
        {
            list.Add(con.virtualPad.attack.gameObject);
        }
        if (con.skillBaseSprite != null)
        {
            foreach (var sprite in con.skillBaseSprite)
            {
                list.Add(sprite.gameObject);
            }
        }
        if (con.virtualPad.skills != null)
        {
            foreach (var skill in con.virtualPad.skills)
            {
                list.Add(skill.gameObject);
            }
        }
        if (con.virtualPad.magic != null)
        {
            foreach (var magic in con.virtualPad.magic)
            {
                list.Add(magic.gameObject);
            }
        }
        foreach (var obj in list)
        {
            UIButton button = obj.GetComponent<UIButton>();
            if (null != button)
            {
                button.enabled = false;
            }
            TweenAlpha alpha = obj.GetComponent<TweenAlpha>();
            if(null == alpha)
            {
                alpha = obj.AddComponent<TweenAlpha>();
            }
            alpha.from = 1.0f;
            alpha.to = 0.0f;
            alpha.duration = 0.5f;

            // Each finish callback deactivates the object of its own iteration.
            var gameObj = obj;
            alpha.SetOnFinished(() =>
            {
                gameObj.SetActive(false);
            });
            alpha.PlayForward();
        }
    }

    /// <summary>
    /// Runs on all clients: changes layer, strips colliders while active, announces the death in
    /// chat for other players except in the defence tutorial, flags the end of death, resets the
    /// status icon and unregisters from floor lists.
    /// </summary>
    [PunRPC]
    public void DiedPlayerBothSide(int playerId)
    {
        ChangeLayer();
        if (gameObject.activeSelf)
        {
            RemoveAllColliders();
        }
        if (SimpleChat.instance != null && sceneCtrl.myPlayer != gameObject && gameInfo.battleMode != GameInfoBrisanix.BattleMode.TUTORIAL_DEFENCE)
        {
            SimpleChat.instance.ShowDieMessage(GetCharacterName());
        }
        changeToDiedEnd = true;
        if (statusIconCtrl != null)
        {
            statusIconCtrl.ResetGameObject();
        }

        RemoveColliderInfo();
    }

    /// <summary>
    /// Companions share the player death handling.
    /// </summary>
    [PunRPC]
    public void DiedCompanionBothSide(int playerId)
    {
        DiedPlayerBothSide(playerId);
    }

    /// <summary>
    /// Each list and object is nulled after removal, so the repeated calls from DiedInit, the death
    /// RPC and OnDestroy do nothing after the first.
    /// </summary>
    private void RemoveColliderInfo()
    {
        if (collist != null)
        {
            collist.Remove(characterController.GetComponent<Collider>());
            collist = null;
        }
        if (loscollist != null)
        {
            loscollist.Remove(moveNoticeCollider);
            loscollist = null;
        }
        if (moveNoticeObject)
        {
            Destroy(moveNoticeObject);
            moveNoticeObject = null;
        }

        if (navigationObstacle)
        {
            navigationObstacle.enabled = false;
            navigationObstacle = null;
        }
    }

    private void DiedEndInit()
    {
    }

    private void DiedEnd()
    {
    }

    private void Died()
    {
        status.died = true;
        if (CheckDied())
        {
            return;
        }
    }

    private void PrayingInit()
    {
        StateStartCommon();
        characterMove.StopMove();
    }

    private void Praying()
    {
        if (CheckDied())
        {
            return;
        }

        if (status.praying == false)
        {
            ChangeState("Walking");
        }
    }

    /// <summary>
    /// skillTrigger is read before StateStartCommon and written back after it, so its value
    /// survives the state reset. A skill whose parameters have move set switches to the SMove
    /// layer.
    /// </summary>
    private void SkillUsingInit()
    {
        int trigger = status.skillTrigger;

        StateStartCommon();

        status.skillTrigger = trigger;

        attackTarget = GetNearestTarget();
        if (status.currentSkillExecuted != null)
        {
            arm.TurnTowardTargetForSkill();
            var skillParam = status.currentSkillExecuted.skill.GetSkillParamEndKind(status.currentSkillExecuted.skillKind, status.currentSkillExecuted.levelIdx);
            if (skillParam.move)
            {
                smove = true;
                gameObject.layer = layerSMove;
            }
        }
    }

    /// <summary>
    /// When the arm reports no skill running, the PMove layer comes back if smove was set, the
    /// trigger is cleared and Walking resumes; magic stays usable during the skill.
    /// </summary>
    private void SkillUsing()
    {
        if (CheckDied())
        {
            return;
        }

        if (arm.IsSkillUsing() == false)
        {
            if (smove == true)
            {
                gameObject.layer = layerPMove;
            }

            status.skillTrigger = 0;

            ChangeState("Walking");
        }

        MagicUseState();
    }

    /// <summary>
    /// Stops movement and leaves the SMove layer while reacting to a hit.
    /// </summary>
    private void DamagedInit()
    {
        StateStartCommon();
        characterMove.StopMove();

        if (smove == true)
        {
            gameObject.layer = layerPMove;
        }
    }

    /// <summary>
    /// Stays in the hit reaction until damageStage falls back to 0.
    /// </summary>
    private void Damaged()
    {
        if (CheckDied())
        {
            return;
        }

        if (status.damageStage == 0)
        {
            ChangeState("Walking");
        }
    }

    /// <summary>
    /// Entry point for a hit on this player. Gates drop hits on the dead, magic-immune, invincible
    /// skill frames and stages 2 or 3. The hit is then computed, turned into a reaction stage,
    /// packed into effect bits and broadcast, and side effects run only on the controllable
    /// non-replay client.
    /// </summary>
    public override void Damage(AttackInfo attackInfo)
    {
        if (attackInfo == null || status == null)
        {
            return;
        }
        if (status.died || resulectionDied || status.magicImmune == true)
        {
            return;
        }

        // A running skill with invincible set, or with no parameters found, ignores the hit
        // entirely.
        if (status.currentSkillExecuted != null)
        {
            var skillParam = status.currentSkillExecuted.skill.GetSkillParamEndKind(status.currentSkillExecuted.skillKind, status.currentSkillExecuted.levelIdx);

            if (skillParam == null || skillParam.invincible)
            {
                return;
            }
        }

        // Stages 2 and 3 block new hits until the reaction clears.
        if (status.damageStage == 2 || status.damageStage == 3)
        {
            return;
        }

        DamageInfo damageInfo = null;
        CharacterStatus attackerStatus = attackInfo.attackerStatus;
        bool reflectionAtack = false;
        prevTargetTime = targetChangeInterval;

        float damageCancelPencent = 0.0f;

        // The InvalidateDamage passive drops a hit outright with its value as probability; 0.1
        // discards about one hit in ten, with no miss panel.
        if(status.TryGetPassiveSkillValue(CommonDefine.PassiveSkillType.InvalidateDamage, 0, out damageCancelPencent))
        {
            if(Random.value < damageCancelPencent)
            {
                return;
            }
        }

        // With _immune set, damageInfo stays null and the miss path runs; trap and institution
        // immunities instead return silently.
        if (status._immune == false)
        {
            CommonDefine.UnitType unitType = attackerStatus.isType;

            if ((status._trapImmune && unitType == CommonDefine.UnitType.Trap)
                || (status._damageImmune && unitType == CommonDefine.UnitType.Institution)
            ) {
                return;
            }

            // The attacker's combo damage rate is zeroed only for this calculation and restored
            // afterwards, so it does not add to this hit and the attacker's status is left as it
            // was.
            float savedComboDamageRate = attackerStatus.comboDamageRate;
            attackerStatus.comboDamageRate = 0.0f;
            damageInfo = DamageUtil.DamageManager(attackInfo, status);
            attackerStatus.comboDamageRate = savedComboDamageRate;

            if (status._reflection)
            {
                reflectionAtack = true;
            }

            // Temporary invincibility zeroes any hit at or below MaxHP times the rate, motion
            // included; MaxHP 2000 at 0.1 nullifies hits of 200 or less.
            if (status._tempInvincible)
            {
                var invincibleRate = status.GetConditionEffect(CommonDefine.Condition.TempInvincible);
                if (damageInfo.damage <= status._MaxHP * invincibleRate)
                {
                    damageInfo.damage = 0;
                    damageInfo.motion = 0;                    
                }
            }
        }

        // A miss shows the miss panel, and the attack tutorial still reports it to InflictDamage
        // with a null damageInfo.
        if (damageInfo == null)
        {
            if (damageUI != null)
            {
                damageUI.SetMissPanel();
            }

            if (GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.TUTORIAL_ATTACK)
            {
                if (status.actor != null)
                {
                    if (attackInfo.myPhotonView == null)
                    {
                        return;
                    }

                    var attackInActor = attackInfo.myPhotonView.gameObject.GetComponent<ActorCtrl>();

                    if (attackInActor != null)
                    {
                        status.actor.InflictDamage(attackInActor, attackInfo, damageInfo);
                    }
                }
            }

            return;
        }

        int hitEffectType = 0;

        bool isControllable = playerInput != null ? playerInput.isControllable() : false;

        // Replay and uncontrollable copies get no hit reaction; otherwise only non-lethal hits
        // with a motion change the stage.
        if (this.gameInfo.IsReplay() == true || isControllable == false)
        {
        }
        else if (damageInfo.motion != 0 && damageInfo.damage < status._HP)
        {
            // The stage only rises, except that 0 and 4 are always overwritten: current 1 with
            // motion 3 becomes 3, while current 3 with motion 1 stays 3.
            if (status.damageStage == 0 || status.damageStage == 4 || status.damageStage < damageInfo.motion)
            {
                status.damageStage = damageInfo.motion;
            }

            if (arm != null)
            {
                bool bfSkillUse = arm.IsSkillUsing();

                TALDAREN.SingletonMonoBehaviour<SmartBeatOptions>.instance.AddBreadCrumb("arm.IsSkillUsing()=>" + bfSkillUse);

                // A hit during a skill resets the stage to 0, so the skill is not interrupted.
                if (bfSkillUse == true)
                {
                    status.damageStage = 0;
                }
            }

            // Stages above 1 turn the character to face the attacker on the horizontal plane.
            if (status.damageStage > 1)
            {
                Vector3 attackerPos = attackInfo.attacker.position;
                Vector3 myPos = this.transform.position;

                Vector3 lookPos = new Vector3(attackerPos.x, myPos.y, attackerPos.z);
                this.transform.LookAt(lookPos);
            }
            // Stage 4 becomes a knockback along the direction from attacker to character, with
            // distance and time from BattleParams, and then drops to stage 1.
            if (status.damageStage == 4)
            {
                CharacterMove.KnockBackParameter param = new CharacterMove.KnockBackParameter();
                param.length = BattleParams.instance.KnockBackType4Distance * (this.transform.localPosition - attackInfo.attacker.position).normalized;
                param.time = BattleParams.instance.KnockBackType4Time;
                status.damageStage = 1;
                characterMove.KnockBack(param);
            }
        }
        TALDAREN.SingletonMonoBehaviour<SmartBeatOptions>.instance.AddBreadCrumb("Damage() => status.damageStage = " + status.damageStage);

        // Builds the etc bitfield sent to DamagePlayerOwnerSide: a critical bit, an explode sound
        // bit and the hit effect type shifted by hitEffectTypeShiftNum; a critical with no effect
        // type gets the Critical effect.
        status.hitCritical = damageInfo.isCritical;
        if (status.hitCritical)
        {
            hitEffectType |= ActorCtrl.CriticalBit;
            if (attackInfo.hitEffectType == AttackInfo.HitEffectType.None)
            {
                attackInfo.hitEffectType = AttackInfo.HitEffectType.Critical;
            }
            TALDAREN.SingletonMonoBehaviour<SmartBeatOptions>.instance.AddBreadCrumb("Damage() => hitEffectType = " + attackInfo.hitEffectType.ToString());
        }

        // A positive attack hate value is subtracted from this player's hate.
        if (attackInfo.hate > 0)
        {
            status.AddHate(-attackInfo.hate);
            TALDAREN.SingletonMonoBehaviour<SmartBeatOptions>.instance.AddBreadCrumb("Damage() => AddHate");
        }

        if (attackInfo.explodeFlag == true)
        {
            hitEffectType |= ActorCtrl.SeExplodeBit;
            TALDAREN.SingletonMonoBehaviour<SmartBeatOptions>.instance.AddBreadCrumb("Damage() => ExplodeBit");
        }

        int hitEffectTypeNum = (int)attackInfo.hitEffectType;
        hitEffectType |= hitEffectTypeNum << ActorCtrl.hitEffectTypeShiftNum;

        TALDAREN.SingletonMonoBehaviour<SmartBeatOptions>.instance.AddBreadCrumb("Player .Damage () => Replay Only State");
        // Only here is damage applied, locally and to Others. The side effects that follow run on
        // this one client, and a missing attacker view drops all of them.
        if (!GameInfoBrisanix.instance.IsReplay() && isControllable == true)
        {
            PhotonView attackerView = attackInfo.myPhotonView;
            if (attackerView == null)
            {
                return;
            }
            int viewID = attackerView.viewID;

            DamagePlayerOwnerSide(viewID, damageInfo.damage, hitEffectType);
            RPCManager.RPC(this.photonView, "DamagePlayerOwnerSide", PhotonTargets.Others, viewID, damageInfo.damage, hitEffectType);

            TALDAREN.SingletonMonoBehaviour<SmartBeatOptions>.instance.AddBreadCrumb("Player .Damage () => actor State");
            if (GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.TUTORIAL_ATTACK)
            {
                if (status.actor != null)
                {
                    var attackInActor = attackerView.gameObject.GetComponent<ActorCtrl>();

                    if (attackInActor != null)
                    {
                        status.actor.InflictDamage(attackInActor, attackInfo, damageInfo);
                    }
                }
            }

            TALDAREN.SingletonMonoBehaviour<SmartBeatOptions>.instance.AddBreadCrumb("Player .Damage () => conditions State");
            // damageInfo.conditions, time and effect are parallel arrays read at the same index;
            // None entries are skipped and the rest are broadcast to all clients.
            if (damageInfo.conditions != null)
            {
                for (int i = 0; i < damageInfo.conditions.Length; ++i)
                {
                    if (damageInfo.conditions[i] != (int)CommonDefine.Condition.None
                    )
                    {
                        RPCManager.RPC(this.photonView, "SetConditionClientSide", PhotonTargets.All, viewID, damageInfo.conditions[i], damageInfo.time[i], damageInfo.effect[i]);
                    }
                }
            }

            TALDAREN.SingletonMonoBehaviour<SmartBeatOptions>.instance.AddBreadCrumb("Player .Damage () => reflect State");
            // Reflects ceil(damage times reflectionRate) to the attacker; 75 damage at 0.3
            // reflects 23.
            if (reflectionAtack == true)
            {
                int reflectDamage = Mathf.CeilToInt(damageInfo.damage * status.reflectionRate);

                status.isReflectionAttack = true;

                RPCManager.RPC(attackerView, "DamageBothSide", PhotonTargets.All, photonView.viewID, reflectDamage, hitEffectType);
            }

            TALDAREN.SingletonMonoBehaviour<SmartBeatOptions>.instance.AddBreadCrumb("Player .Damage () => counter State");
            // A successful counter builds a fresh attack with the counter damage boost and no
            // conditions, calculates it against the attacker's status and sends it with zero
            // effect bits.
            if (status._counter && Random.value <= status.counterSuccessRate)
            {
                AttackInfo attackInfoInvalid = new AttackInfo();
                attackInfoInvalid.attacker = transform;
                attackInfoInvalid.affectOnlyLocal = false;
                attackInfoInvalid.damageBoost = status.counterDamageRate;
                attackInfoInvalid.conditions = new CommonDefine.Condition[] { CommonDefine.Condition.None };
                attackInfoInvalid.time = 0;
                attackInfoInvalid.knockBackType = 1;
                attackInfoInvalid.mpRecoverCorrection = 0;
                attackInfoInvalid.combo = 1;

                CharacterStatus cstatus = attackerView.gameObject.GetComponent<CharacterStatus>();
                DamageInfo counterDamage = DamageUtil.CalcDamage(attackInfoInvalid, status, cstatus);

                RPCManager.RPC(attackerView, "DamageBothSide", PhotonTargets.All, photonView.viewID, counterDamage.damage, 0);
                BattleSEPlayer.instance.SETryPlay(1315, transform.position);
            }

            TALDAREN.SingletonMonoBehaviour<SmartBeatOptions>.instance.AddBreadCrumb("Player .Damage () => finishBrow State");
            // Checked after the local HP subtraction above: at MaxHP 1000 and rate 0.3, HP at 300
            // or below grants the attacking enemy the attack's AttackUp conditions.
            if (attackInfo.finishBrowHPRate > 0.0f && status._MaxHP * attackInfo.finishBrowHPRate >= status._HP)
            {
                var enemyCtrl = attackInfo.attacker.root.GetComponent<EnemyCtrl>();
                if (enemyCtrl != null)
                {
                    for (int i = 0; i < attackInfo.conditions.Length; ++i)
                    {
                        if (attackInfo.conditions[i] == CommonDefine.Condition.AttackUp)
                        {
                            RPCManager.RPC(enemyCtrl.photonView, "SetConditionClientSide", PhotonTargets.All, photonView.viewID, (int)attackInfo.conditions[i], attackInfo.time, attackInfo.conditionEffect[i]);
                            BattleSEPlayer.instance.SETryPlay(1318, transform.position);
                        }
                    }
                }
            }

            TALDAREN.SingletonMonoBehaviour<SmartBeatOptions>.instance.AddBreadCrumb("Player .Damage () => infect State");
            // On a successful roll, this player's infectable conditions, each at its strongest
            // effect, spread to other players. If they number no more than infectNum, all receive
            // them; otherwise infectNum are drawn at random, so with 4 players and infectNum 2,
            // two of the other three are picked.
            if (attackInfo.infectRate > 0.0f)
            {
                float rand = Random.value;
                if (rand <= attackInfo.infectRate)
                {

                    List<ActorCtrl.InfectInfo> conditions = new List<ActorCtrl.InfectInfo>();
                    foreach (var condition in BattleParams.instance.infectCondition)
                    {
                        if (status.CheckCondition(condition))
                        {
                            var info = new ActorCtrl.InfectInfo();
                            float effect = GetMaxEffectCondition((int)condition);
                            info.effect = effect;
                            info.condition = (int)condition;
                            conditions.Add(info);
                        }
                    }

                    if (conditions.Count > 0)
                    {
                        int playerNum = BattleSceneCtrl.instance.GetPlayerListNum();
                        if (playerNum > 1)
                        {
                            int[] playerIndexes = InfectIndexArray();

                            if ((playerNum - 1) <= attackInfo.infectNum)
                            {
                                for (int i = 0; i < playerIndexes.Length; ++i)
                                {
                                    var playerCtrl = BattleSceneCtrl.instance.GetPlayerCtrlFromPlayerList(playerIndexes[i]);
                                    if (playerCtrl != null)
                                    {
                                        PhotonView pView = playerCtrl.photonView;
                                        foreach (var info in conditions)
                                        {
                                            RPCManager.RPC(pView, "SetConditionClientSide", PhotonTargets.All, viewID, info.condition, attackInfo.time, info.effect);
                                        }
                                        
                                        RPCManager.RPC(pView, "CreateEffect", PhotonTargets.All, 0, false, this.photonView.viewID);
                                    }
                                }
                            }
                            else
                            {
                                playerIndexes = InfectShuffle(playerIndexes);
                                for (int i = 0; i < attackInfo.infectNum; ++i)
                                {
                                    var playerCtrl = BattleSceneCtrl.instance.GetPlayerCtrlFromPlayerList(playerIndexes[i]);
                                    if (playerCtrl != null)
                                    {
                                        PhotonView pView = playerCtrl.photonView;
                                        foreach (var info in conditions)
                                        {
                                            RPCManager.RPC(pView, "SetConditionClientSide", PhotonTargets.All, viewID, info.condition, attackInfo.time, info.effect);
                                        }
                                        
                                        RPCManager.RPC(pView, "CreateEffect", PhotonTargets.All, 0, false, this.photonView.viewID);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            TALDAREN.SingletonMonoBehaviour<SmartBeatOptions>.instance.AddBreadCrumb("Player .Damage () => addCondition State");
            // Only conditions present both on this player and in addConditionBitForEnemy are
            // lengthened, and the effect plays only when at least one matched.
            if (attackInfo.addConditionTime > 0)
            {
                var conField = this.status.GetConditionBitField();
                int needFlag = BattleParams.instance.addConditionBitForEnemy;
                int checkField = needFlag & conField;
                if (checkField > 0)
                {
                    AddConditionTime(checkField, attackInfo.addConditionTime);
                    CreateEffect(1, true, photonView.viewID);
                }
            }

            TALDAREN.SingletonMonoBehaviour<SmartBeatOptions>.instance.AddBreadCrumb("Player .Damage () => resorb State");
            // Heals the attacking enemy by damage times resorbHPRate, truncated, both locally and
            // on Others.
            if (attackInfo.resorbHPRate > 0)
            {
                var enemyCtrl = attackInfo.attacker.root.GetComponent<EnemyCtrl>();
                if (enemyCtrl != null)
                {
                    int recoverHP = (damageInfo.damage * attackInfo.resorbHPRate).ToInt();
                    RPCManager.RPC(enemyCtrl.photonView, "RecoverHPBothSide", PhotonTargets.Others, recoverHP);
                    enemyCtrl.RecoverHPBothSide(recoverHP);
                }
            }

            TALDAREN.SingletonMonoBehaviour<SmartBeatOptions>.instance.AddBreadCrumb("Player .Damage () => cancelCondition State");
            // Collects every active condition with enum value 10 through 28 into one mask and
            // cancels them together; active conditions 12 and 15 give (1 << 12) | (1 << 15).
            if (attackInfo.cancelConditionFlag)
            {
                int flags = 0;

                for (int i = 10; i < 29; i++)
                {
                    if (status.CheckCondition((CommonDefine.Condition)i))
                    {
                        flags |= 1 << i;
                    }
                }

                CancelCondition(flags);
            }

            TALDAREN.SingletonMonoBehaviour<SmartBeatOptions>.instance.AddBreadCrumb("Player .Damage () => damageTaken State");
            // The attack bonus grows with the share of max HP lost: 200 of 1000 HP at value 0.5
            // adds 0.1.
            if (status._damageTakenAttackUp)
            {
                var receiveDamageByPercent = ((float)damageInfo.damage) / ((float)status._MaxHP);

                var attackUpPercent = status.damageTakenAttackUpValue * receiveDamageByPercent;

                status.AddConditionEffect(CommonDefine.Condition.DamageTakenAttackUp, attackUpPercent);
            }

            TALDAREN.SingletonMonoBehaviour<SmartBeatOptions>.instance.AddBreadCrumb("Player .Damage () => damageGiven State");
            // An attacker carrying the drain condition heals by damage times its own condition
            // effect.
            if (attackerStatus._damageGivenHPDrain)
            {
                var enemyCtrl = attackInfo.attacker.GetComponent<EnemyCtrl>();
                if (enemyCtrl != null)
                {
                    var attackerRate = attackerStatus.GetConditionEffect(CommonDefine.Condition.DamageGivenHPDrain);

                    int restoreHP = (damageInfo.damage * attackerRate).ToInt();

                    RPCManager.RPC(enemyCtrl.photonView, "RecoverHPBothSide", PhotonTargets.Others, restoreHP);

                    enemyCtrl.RecoverHPBothSide(restoreHP);
                }
            }

            TALDAREN.SingletonMonoBehaviour<SmartBeatOptions>.instance.AddBreadCrumb("Player .Damage () => mvp State");
            // MVP points drop by damage times subMVPPointDamageRate, truncated.
            status.AddMVPPoint((int)(-damageInfo.damage * subMVPPointDamageRate));
        }
    }

    /// <summary>
    /// Callers pass a negative amount to deduct; the scaled value truncates toward zero, so -50 at
    /// rate 0.5 gives -25.
    /// </summary>
    public void AddMVPPoint(int Damage)
    {
        status.AddMVPPoint((int)(Damage * subMVPPointDamageRate));
    }

    /// <summary>
    /// Broadcast to all clients but applied only on the client whose local player is this object.
    /// </summary>
    [PunRPC]
    public override void SetConditionClientSide(int viewID, int flags, float time, float effect)
    {
        if (sceneCtrl.myPlayer == gameObject)
        {
            CommonDefine.Condition condition = (CommonDefine.Condition)flags;
            SetCondition(condition, time, effect, viewID);
        }
    }

    public bool TargetIsAlive()
    {
        return targetCache != null && targetCache.IsAlive();
    }

    /// <summary>
    /// Enemy and unit lists for the current floor, assigned in OnChangeFloor and null before the
    /// first floor is detected.
    /// </summary>
    public List<BattleSceneCtrl.TargetCacheInfo> TargetEnemyList
    {
        get
        {
            return elist;
        }
    }


    public List<BattleSceneCtrl.TargetCacheInfo> TargetUnitList
    {
        get
        {
            return ulist;
        }
    }

    public List<SummoningPortalCtrl> FloorPortalList
    {
        get
        {
            return BattleSceneCtrl.instance.summoningManager.GetSummoningPortals(onFloor);
        }
    }

    /// <summary>
    /// smove records that a moving skill switched the layer to SMove, so later states know to
    /// restore PMove.
    /// </summary>
    private int layerSMove;
    private int layerPMove;
    private bool smove = false;
    private int layerLOS;

    /// <summary>
    /// Holds the chosen target and its status; a dead or missing cache makes GetNearestTarget
    /// search again at once.
    /// </summary>
    private BattleSceneCtrl.TargetCacheInfo targetCache = null;

    private Dictionary<int, BattleSceneCtrl.ColliderInfo> coldic = null;
    private List<Collider> collist = null;
    private List<BattleSceneCtrl.TargetCacheInfo> elist = null;
    private List<BattleSceneCtrl.TargetCacheInfo> ulist = null;
    private int recoverMPValueFrameCount = 0;

    protected SphereCollider moveNoticeCollider = null;
    protected GameObject moveNoticeObject = null;
    protected List<Collider> loscollist = null;
    protected BattleSceneCtrl.CheckViewObjectInfo checkViewStatusInfo = null;

    private float subMVPPointDamageRate = 0.0f;

    /// <summary>
    /// Removes this player's colliders from the old floor's lists, then joins the new floor's PMove
    /// and line-of-sight lists, moves navigation to the new floor and fetches its enemy and unit
    /// target lists.
    /// </summary>
    private void OnChangeFloor(int oldfloor, int newfloor)
    {
        if (collist != null)
        {
            collist.Remove(characterController.GetComponent<Collider>());
        }
        if (loscollist != null)
        {
            loscollist.Remove(moveNoticeCollider);
        }
        coldic = BattleSceneCtrl.instance.GetOrAddColliderDictionary(newfloor);
        collist = BattleSceneCtrl.instance.GetOrAddDynamicColliderList(coldic, layerPMove);
        if (collist != null)
        {
            collist.Add(characterController.GetComponent<Collider>());
        }

        loscollist = BattleSceneCtrl.instance.GetOrAddDynamicColliderList(coldic, layerLOS);
        loscollist.Add(moveNoticeCollider);

        if (this.navigationUnit != null)
        {
            this.navigationUnit.SetFloor(newfloor);
        }

        if (this.navigationObstacle != null)
        {
            this.navigationObstacle.SetFloor(newfloor);
        }

        elist = BattleSceneCtrl.instance.GetOrAddTargetCacheInfoList(BattleSceneCtrl.instance.enemyList, newfloor);
        ulist = BattleSceneCtrl.instance.GetOrAddTargetCacheInfoList(BattleSceneCtrl.instance.unitList, newfloor);
    }

    /// <summary>
    /// Adds living targets whose HitArea is enabled and that lie within range and inside the cone
    /// to targetList. Each entry's sqrLength is overwritten with its squared distance times the
    /// bias, for ranking.
    /// </summary>
    private void SearchNearestTargetAny(Vector3 src, List<BattleSceneCtrl.TargetCacheInfo> list, float angle, float sqrLength, float bias, Vector3 right, Vector3 left, List<BattleSceneCtrl.TargetCacheInfo> targetList)
    {
        foreach (var targetInfo in list)
        {
            if (targetInfo.IsAlive() == false)
            {
                continue;
            }
            HitArea hitArea = targetInfo.obj.GetComponentInChildren<HitArea>();
            if (hitArea == null || hitArea.enabled == false)
            {
                continue;
            }
            Vector3 pos = targetInfo.obj.transform.position;
            Vector3 toTarget = pos - src;
            float sqr = toTarget.sqrMagnitude;
            if (sqr > sqrLength)
            {
                continue;
            }
            // Half-angles of 180 or more skip the direction test. From 90 up to 180, a target is
            // dropped only when it is behind both edge planes; below 90 it must be in front of
            // both.
            if (angle < 180.0f)
            {
                if (angle >= 90.0f)
                {
                    if (Vector3.Dot(toTarget, right) < 0.0f && Vector3.Dot(toTarget, left) < 0.0f)
                    {
                        continue;
                    }
                }
                else if (Vector3.Dot(toTarget, right) < 0.0f || Vector3.Dot(toTarget, left) < 0.0f)
                {
                    continue;
                }
            }
            targetInfo.sqrLength = sqr * bias;
            targetList.Add(targetInfo);
        }
    }

    /// <summary>
    /// Reuses the cached target while it lives; otherwise it searches at once instead of waiting
    /// for the coroutine.
    /// </summary>
    private Transform GetNearestTarget()
    {
        if (targetCache == null || targetCache.IsAlive() == false)
        {
            nearestEnemy = SearchNearestTaget(nearestEnemy);
        }
        return nearestEnemy != null ? nearestEnemy.transform : null;
    }

    /// <summary>
    /// Ranks enemy and unit candidates in the weapon cone by biased squared distance, optionally
    /// keeps a locked target, toggles the bow and staff target markers on change, and returns the
    /// target to store in nearestEnemy.
    /// </summary>
    private GameObject SearchNearestTaget(GameObject nowTarget)
    {
        float rangeDeg = GetRangeWeapon(status.weaponCategory);
        float length = GetLengthWeapon(status.weaponCategory);
        float lengthSqr = length * length;
        // Rotates the side axes by the half-angle to get the two edge-plane normals of the cone,
        // so a 45-degree half-angle bounds a 90-degree wedge around the facing.
        Quaternion rotation = Quaternion.Euler(0.0f, rangeDeg, 0.0f);
        Vector3 right = rotation * -transform.right; //angle で貰った角度にキャラが正面を向くように反転
        Vector3 left = Quaternion.Inverse(rotation) * transform.right;
        Vector3 src = transform.position;
        GameObject targetEnemy = null;
        CharacterStatus targetStatus = null;
        List<BattleSceneCtrl.TargetCacheInfo> candidates = new List<BattleSceneCtrl.TargetCacheInfo>();
        float unitBias = unitTargetBias * unitTargetBias;
        float enemyBias = monsterTargetBias * monsterTargetBias;
        float sqrMinDistance = targetMinDistance * targetMinDistance;

        if (elist != null && elist.Count > 0)
        {
            SearchNearestTargetAny(src, elist, rangeDeg, lengthSqr, enemyBias, right, left, candidates);
        }
        if (ulist != null && ulist.Count > 0)
        {
            SearchNearestTargetAny(src, ulist, rangeDeg, lengthSqr, unitBias, right, left, candidates);
        }

        // The smallest biased squared distance wins; on a tie the earlier candidate stays, and
        // enemies are added before units.
        float minDistance = float.MaxValue;
        candidates.ForEach(e => {
            if (e.sqrLength < minDistance)
            {
                minDistance = e.sqrLength;
                targetEnemy = e.obj;
                targetStatus = e.status;
            }
        });

        // A target that has died is dropped, with its marker toggled off for a local bow or staff
        // user, before comparison.
        if (nowTarget == null)
        {
            if (targetCache != null)
            {
                targetCache = null;
            }
        }
        else if (targetCache.IsAlive() == false)
        {
            if (sceneCtrl.myPlayer == gameObject)
            {
                if (status.weaponCategory == CommonDefine.WeaponCategory.Bow ||
                    status.weaponCategory == CommonDefine.WeaponCategory.Staff
                   )
                {
                    nowTarget.SendMessage("ToggleTargetEffect");
                }
            }
            nowTarget = null;
            targetCache = null;
        }
        if (nowTarget != targetEnemy)
        {
            // With target lock on and attack held, a still-valid old target within
            // targetMinDistance overrides a nearer new one.
            if (nowTarget != null && targetEnemy != null && targetLockButton && playerInput.GetAttackButtonDown() == true && candidates.FindIndex(c => c.obj == nowTarget) != -1)
            {
                Vector3 toTarget = nowTarget.transform.position - src;
                if (toTarget.sqrMagnitude <= sqrMinDistance)
                {
                    targetEnemy = nowTarget;
                }
            }
            if (nowTarget != targetEnemy)
            {
                if (sceneCtrl.myPlayer == gameObject)
                {
                    if (status.weaponCategory == CommonDefine.WeaponCategory.Bow ||
                        status.weaponCategory == CommonDefine.WeaponCategory.Staff
                       )
                    {
                        if (nowTarget != null)
                        {
                            nowTarget.SendMessage("ToggleTargetEffect");
                        }
                        if (targetEnemy != null)
                        {
                            targetEnemy.SendMessage("ToggleTargetEffect");
                        }
                    }
                }
                nowTarget = targetEnemy;
                // The cache is a new object holding the target and its status rather than the list
                // entry.
                targetCache = (targetEnemy != null) ? new BattleSceneCtrl.TargetCacheInfo() { obj = targetEnemy, status = targetStatus } : null;
            }
        }
        return nowTarget;
    }

    /// <summary>
    /// While a target is alive, waits up to targetChangeInterval seconds frame by frame, so a death
    /// cuts the wait short; with no target it waits the full interval. It then re-searches,
    /// forever.
    /// </summary>
    private IEnumerator SearchNearestTagetCoroutine()
    {
        while (true)
        {
            if (targetCache != null)
            {
                float time = 0.0f;
                while (nearestEnemy != null && targetCache.IsAlive() && time < targetChangeInterval)
                {
                    time += Time.deltaTime;
                    yield return null;
                }
            }
            else
            {
                yield return new WaitForSeconds(targetChangeInterval);
            }
            if (transform == null)
            {
                yield return new WaitForSeconds(targetChangeInterval);
                continue;
            }
            if (status == null)
            {
                yield return new WaitForSeconds(targetChangeInterval);
                continue;
            }
            nearestEnemy = SearchNearestTaget(nearestEnemy);
            yield return null;
        }
    }

    /// <summary>
    /// Unknown weapon categories return 0.
    /// </summary>
    private float GetRangeWeapon(CommonDefine.WeaponCategory weaponCategory)
    {
        float retRange = 0;
        switch (weaponCategory)
        {

            case CommonDefine.WeaponCategory.Bow:
                retRange = bowTargetLockRange;
                break;

            case CommonDefine.WeaponCategory.Staff:
                retRange = staffTargetLockRange;
                break;

            case CommonDefine.WeaponCategory.Sword:
                retRange = swordTargetLockRange;
                break;

            case CommonDefine.WeaponCategory.TwinBlade:
                retRange = twbTargetLockRange;
                break;

            case CommonDefine.WeaponCategory.Knuckles:
                retRange = knucklesTargetLockRange;
                break;

            case CommonDefine.WeaponCategory.Axe:
                retRange = axeTargetLockRange;
                break;

            default:
                retRange = 0.0f;
                break;
        }
        return retRange;
    }

    /// <summary>
    /// Unknown categories return 0, and a zero length rejects every target at positive distance.
    /// </summary>
    private float GetLengthWeapon(CommonDefine.WeaponCategory weaponCategory)
    {
        float retLength = 0.0f;
        switch (weaponCategory)
        {
            case CommonDefine.WeaponCategory.Bow:
                retLength = bowTargetLockLength;
                break;

            case CommonDefine.WeaponCategory.Staff:
                retLength = staffTargetLockLength;
                break;

            case CommonDefine.WeaponCategory.Sword:
                retLength = swordTargetLockLength;
                break;

            case CommonDefine.WeaponCategory.TwinBlade:
                retLength = twbTargetLockLength;
                break;

            case CommonDefine.WeaponCategory.Knuckles:
                retLength = knucklesTargetLockLength;
                break;

            case CommonDefine.WeaponCategory.Axe:
                retLength = axeTargetLockLength;
                break;

            default:
                retLength = 0.0f;
                break;
        }
        return retLength;
    }

    private float slowDownRemain = 0.0f;

    private void SlowDown(float time, int effect)
    {
        SetCondition(CommonDefine.Condition.SpeedDown, time, effect);
    }

    private void UpdatePlayerStatus()
    {
    }

    /// <summary>
    /// Remote copies outside replay lose their attack activator and attack areas, and every remote
    /// copy loses CharacterMove. The player is then registered and typed, and the name plate is
    /// coloured now if the owner id has already arrived; otherwise the owner re-sends it with
    /// nameSetup true.
    /// </summary>
    protected override void NetworkInit()
    {
        if (PhotonNetwork.connected && !photonView.isMine)
        {
            // ネットワーク対戦かつ自プレイヤがローカルでない場合

            // 自プレイヤがローカルでない場合は攻撃判定と移動処理を無効化する
            // 攻撃判定の無効化
            if (GameInfoBrisanix.instance.battleMode != GameInfoBrisanix.BattleMode.REPLAY)
            {
                AttackAreaActivator activator = GetComponent<AttackAreaActivator>();
                activator.enabled = false;

                AttackArea[] areas = GetComponentsInChildren<AttackArea>();
                foreach (var area in areas)
                {
                    Destroy(area);
                }
            }
            
            CharacterMove move = GetComponent<CharacterMove>();
            move.enabled = false;
        }
        sceneCtrl.AddPlayerToPlayerList(photonView.viewID, this);
        this.status.isType = CommonDefine.UnitType.Player;

        if (string.IsNullOrEmpty(ownerUserId) == false)
        {
            ChangeNamePlateColor();
        }
        else if (photonView.isMine == true)
        {
            RPCManager.RPC(photonView, "SetOwnerClientSide", PhotonTargets.All, UserSetting.userID, true);
        }
    }

    /// <summary>
    /// The flag decides whether the plate is coloured now or only the id is stored.
    /// </summary>
    [PunRPC]
    void SetOwnerClientSide(string userId, bool nameSetup)
    {
        ownerUserId = userId;
        if (nameSetup)
        {
            ChangeNamePlateColor();
        }
    }

    /// <summary>
    /// The one-argument form always colours the plate.
    /// </summary>
    [PunRPC]
    void SetOwnerClientSide(string userId)
    {
        this.ownerUserId = userId;
        this.ChangeNamePlateColor();
    }

    /// <summary>
    /// Recolours only characters owned by another client, or any character in replay, using
    /// SearchMine's result for the owner id.
    /// </summary>
    private void ChangeNamePlateColor()
    {
        if (photonView.isMine == false || this.gameInfo.IsReplay())
        {
            NamePlateColor namePlate = this.statusIcon.GetComponent<NamePlateColor>();

            if (namePlate != null)
            {
                namePlate.ChangeNamePlateColor(GameInfoBrisanix.instance.SearchMine(this.ownerUserId));
            }
        }
    }

    /// <summary>
    /// MP after consumption must stay non-negative, HP must exceed MaxHP times consumeHP truncated,
    /// and HP times hpConvertRate must be at least 1. MaxHP 500 with consumeHP 0.2 needs more than
    /// 100 HP, and hpConvertRate 0.1 at 9 HP gives 0 and fails.
    /// </summary>
    public bool CheckHpAndMp(SkillBase.SkillParam skillParam, int id)
    {
        if (status._np_mp - status.CalcConsumeMP(skillParam.mp, id) < 0)
        {
            return false;
        }

        if (skillParam.consumeHP > 0)
        {
            int HpValue = (int)(status._np_MaxHP * skillParam.consumeHP);
            if(status._np_HP <= HpValue)
            {
                return false;
            }
        }

        if (skillParam.hpConvertRate > 0)
        {
            int HpValue = (int)(status._np_HP * skillParam.hpConvertRate);
            if (HpValue <= 0)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Same checks using cached parameters, plus an mpConvertRate test that multiplies current HP;
    /// an uncached id or missing skillbase returns false.
    /// </summary>
    private bool CheckHpAndMp(int id, int lv)
    {
        if (skillbase != null && skillParamCashe.ContainsKey(id) == true)
        {
            var skillParam = skillParamCashe[id];
            if (skillParam != null)
            {
                if (status._np_mp - status.CalcConsumeMP(skillParam.mp, id) < 0)
                {
                    return false;
                }

                if (skillParam.consumeHP > 0)
                {
                    int HpValue = (int)(status._np_MaxHP * skillParam.consumeHP);
                    if (status._np_HP <= HpValue)
                    {
                        return false;
                    }
                }

                if (skillParam.hpConvertRate > 0)
                {
                    int HpValue = (int)(status._np_HP * skillParam.hpConvertRate);
                    if (HpValue <= 0)
                    {
                        return false;
                    }
                }

                if (skillParam.mpConvertRate > 0)
                {
                    int MpValue = (int)(status._np_HP * skillParam.mpConvertRate);
                    if (MpValue <= 0)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Always-on bonuses set their condition flags directly. Each percentage bonus rolls its own
    /// Random.value, so 0.25 succeeds about a quarter of the time. A resurrection win loads level 0
    /// parameters of spell 2005 when present and sets the one-shot flag read in
    /// DamagePlayerOwnerSide.
    /// </summary>
    public void SetupConditionBonusParam()
    {
        if (status.GetBonusParameter(CommonDefine.BonusParam.ConditionSeekAlways) > 0.0f)
        {
            status._seek = true;
        }

        if (status.GetBonusParameter(CommonDefine.BonusParam.DontKnokbackAlways) > 0.0f)
        {
            status._avoidNockback = true;
            status.AddEternalCondition(CommonDefine.Condition.AvoidNockback);
        }

        float seekRate = status.GetBonusParameter(CommonDefine.BonusParam.ConditionSeekPercent);

        float knockbackRate = status.GetBonusParameter(CommonDefine.BonusParam.DontKnokbackPercent);

        float notrapRate = status.GetBonusParameter(CommonDefine.BonusParam.DontTrapPercent);

        float speedupRate = status.GetBonusParameter(CommonDefine.BonusParam.ConditionSpeedUpPercent);

        float reflectionRate = status.GetBonusParameter(CommonDefine.BonusParam.ReflectionPercent);

        float resRate = status.GetBonusParameter(CommonDefine.BonusParam.RessurectionPercent);
        
        if (seekRate > UnityEngine.Random.value)
        {
            SetLocalCondition(CommonDefine.LocalCondition.Seek, BattleParams.instance.bonusParamSeekTime, 0);
        }

        if (knockbackRate > UnityEngine.Random.value)
        {
            SetCondition(CommonDefine.Condition.AvoidNockback, BattleParams.instance.bonusParamDontNockBackTime, 0);
        }

        if (notrapRate > UnityEngine.Random.value)
        {
            SetCondition(CommonDefine.Condition.TrapImmune, BattleParams.instance.bonusParamDontTrapTime, 0);
        }

        if (speedupRate > UnityEngine.Random.value)
        {
            SetCondition(CommonDefine.Condition.SpeedUp, BattleParams.instance.bonusParamSpeedUpTime, BattleParams.instance.bonusParamSpeedUpRate);
        }

        if (reflectionRate > UnityEngine.Random.value)
        {
            status.reflectionRate = BattleParams.instance.bonusParamReflectionDamageRate;
            SetCondition(CommonDefine.Condition.Reflection, BattleParams.instance.bonusParamReflectionTime, 0);
        }

        if (resRate > UnityEngine.Random.value)
        {
            if (Worker.WorkerMasterData.instance.spellMaster.ContainsKey(2005) == true)
            {
                SpellMaster ressulectionLevel = Worker.WorkerMasterData.instance.spellMaster[2005];
                ressulectionRecovaryValue = ressulectionLevel.level_info[0].recovery_rate;
                ressulectionPrayTime = ressulectionLevel.level_info[0].pray_time;
                ressulectionimmuneTime = ressulectionLevel.level_info[0].immune_time;
            }
            status._resurrectionFlag = true;
        }
    }

    /// <summary>
    /// Hooked to arm.onSwitchCombo in SetupPlayerClientSideAfterExec; each new combo step
    /// re-targets and turns toward the target.
    /// </summary>
    private void OnSwitchCombo()
    {
        attackTarget = GetNearestTarget();
        arm.TurnTowardTarget(false);
    }

    /// <summary>
    /// Outside challenge and test play, asks the master client to run KillSelf; in every mode it
    /// flags death locally with cause Self.
    /// </summary>
    public void ForceDie()
    {

        if (GameInfoBrisanix.instance.battleMode != GameInfoBrisanix.BattleMode.CHALLANGE && GameInfoBrisanix.instance.battleMode != GameInfoBrisanix.BattleMode.TESTPLAY)
        {
            RPCManager.RPC(this.photonView, "KillSelf", PhotonTargets.MasterClient, UserSetting.userID);
        }
        changeToDied = true;
        causeOfDeath = CauseOfDeath.Self;
    }

    public void ForceTargetChange()
    {
        prevTargetTime = targetChangeInterval;
    }

    /// <summary>
    /// Only the owner scales hate; a rate of 0.5 halves it.
    /// </summary>
    [PunRPC]
    public void HateDecrease(float rate)
    {
        if (photonView.isMine == true)
        {
            this.status.SetHate((status.hate * rate).ToInt());
        }
    }

    /// <summary>
    /// Runs the same cleanup as destruction without destroying the object.
    /// </summary>
    public void Disabled()
    {
        OnDestroy();
    }

    /// <summary>
    /// Bots, whose magicSlot is null, are ignored. Empty arrays are replaced by length-4 arrays
    /// before the slot is written into both the equipment and the local slots and its button is
    /// shown.
    /// </summary>
    public void SetMagicSlot(int slotID, TALDAREN.Network.CommonResponse.SubDescription.Magics mgc)
    {
        if (magicSlot == null) return;

        if (BattlePlayerStatus.instance.playerStatus.equipments.mgc.Length == 0)
        {
            BattlePlayerStatus.instance.playerStatus.equipments.mgc = new TALDAREN.Network.CommonResponse.SubDescription.Magics[4];
        }
        if (magicSlot.Length == 0)
        {
            magicSlot = new TALDAREN.Network.CommonResponse.SubDescription.Magics[4];
        }

        BattlePlayerStatus.instance.playerStatus.equipments.mgc[slotID] = mgc;
        this.magicSlot[slotID] = mgc;
        this.setMagicSlot[slotID] = true;
        this.playerInput.SetMagicButton(slotID, mgc.id);
    }

    public bool IsSetMagic(int slotID)
    {
        return this.setMagicSlot[slotID];
    }

    /// <summary>
    /// Subscribed to the heal magic's onExecute in Start.
    /// </summary>
    public void OnMagicExecute(MagicBase magic, int useSlotId)
    {
        this.setMagicSlot[useSlotId] = false;
    }

    protected override void SetupPlayerClientSideAfterExec()
    {
        arm.onSwitchCombo += OnSwitchCombo;
    }

    /// <summary>
    /// Collects player-list indices of every player other than the local player's character.
    /// </summary>
    private int[] InfectIndexArray()
    {
        List<int> playerCtrls = new List<int>();
        int playerNum = BattleSceneCtrl.instance.GetPlayerListNum();
        for (int i = 0; i < playerNum; ++i)
        {
            var playerCtrl = BattleSceneCtrl.instance.GetPlayerCtrlFromPlayerList(i);
            if (playerCtrl != null && playerCtrl != sceneCtrl.myPlayerCtrl)
            {
                playerCtrls.Add(i);
            }
        }

        return playerCtrls.ToArray();
    }

    /// <summary>
    /// Fisher–Yates shuffle done in place on the passed array, which is also returned; each call
    /// creates a new System.Random.
    /// </summary>
    private int[] InfectShuffle(int[] indexArray)
    {
        System.Random random = new System.Random();
        int n = indexArray.Length;
        while (n > 1)
        {
            n--;
            int k = random.Next(n + 1);
            int swap = indexArray[k];
            indexArray[k] = indexArray[n];
            indexArray[n] = swap;
        }

        return indexArray;
    }
}
