/*
 * Base behaviour for a networked battle character. It runs a state machine keyed by strings, binds
 * each state's Init and proc methods by reflection into cached delegates, and adds Photon RPC
 * handlers that set up a remote player from a serialized blob, sync position and run resurrection.
 * Awake fills component references before Start reads them. ChangeState only queues a request;
 * each ExecState call commits a pending state, runs its Init once, then runs the current proc.
 * Timed conditions live in per-condition lists on CharacterStatus: the SetCondition family adds
 * entries, UpdateCondition counts them down, and AffectByCondition turns them into walk speed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TALDAREN.Network.CommonResponse.SubDescription;
using Worker;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using TALDAREN;

/// <summary>
/// Derives from Photon.MonoBehaviour so photonView is available for RPCs; punView separately holds
/// a NetworkView component.
/// </summary>
public class ActorCtrl : Photon.MonoBehaviour
{

    public enum PlayerDescFlags
    {
        gender = 1 << 0,
    }

    private const int BindingFlag = 60;
    /// <summary>
    /// Appended to a state name to find its entry method: state Attacking binds Attacking as proc
    /// and AttackingInit as entry.
    /// </summary>
    private const string suffixInitDelegate = "Init";
    /// <summary>
    /// Seconds between outgoing position syncs; SyncPosition() counts it down with Time.deltaTime.
    /// </summary>
    private const float SyncPositionInterval = 10f;
    /// <summary>
    /// Anchored at the start of the renderer's GameObject name: matches names beginning Cha_m_head,
    /// Cha_f_head, Amr_glv, Amr_bda or Amr_bts.
    /// </summary>
    private const string skinTargetRegex = "^(Cha_(m|f)_head|Amr_(glv|bda|bts))";
    /// <summary>
    /// The ^ binds only to the first alternative, so this matches names beginning Cha_m_hair or
    /// Cha_f_hair, or containing Amr_hlm anywhere.
    /// </summary>
    private const string hairTargetRegex = "^Cha_(m|f)_hair|Amr_hlm";
    /// <summary>
    /// A received position must be more than this world-space distance from the current one before
    /// CheckSyncPosition lets it snap the transform.
    /// </summary>
    private const float AdjustThreshold = 2f;

    /// <summary>
    /// Signature of every state entry and proc method; ChangeState binds methods of this shape by
    /// name.
    /// </summary>
    private delegate void StateDelegate();

    /// <summary>
    /// Sent as ints through CreateEffect, where each value picks the effect name handed to
    /// EffectPlay.
    /// </summary>
    public enum EffectType
    {
        Infect = 0,
        DiseaseClock
    }

    /// <summary>
    /// Input source for a player-driven actor; InflictDamage forwards hits to it when one is set.
    /// </summary>
    public interface PlayerInput
    {
        bool GetAttackButtonDown();
        bool GetExciteButtonState();
        bool GetMagicButtonState(int buttonID);
        bool GetSkillButtonState(int buttonID);

        UISprite SetSkillButton(int buttonID, int skillID);
        void ShowMagicButton(int buttonID);
        void HideMagicButton(int buttonID);
        void SetMagicButton(int buttonID,int magicID);
        void FinishCoolTime(int buttonID);
        void FinishCoolTimeCancel(int buttonID);

        void SetCameraMoveMode(bool flag);

        bool isMove();
        Vector3 GetMove();

        bool isControllable();
        bool isTurnOverride();

        void OnInflictDamage(ActorCtrl target, AttackInfo attackInfo, DamageInfo damage);
    }

    /// <summary>
    /// Filled from BattleSceneCtrl.instance in CheckFieldMembers when not already assigned.
    /// </summary>
    protected BattleSceneCtrl sceneCtrl;

    /// <summary>
    /// Compared by reference in AttackTargetIsMine, which caches ownership per target.
    /// </summary>
    public Transform attackTarget { get; protected set; }
    /// <summary>
    /// Name of the running state; empty until ExecState commits the first request.
    /// </summary>
    protected string state = string.Empty;
    /// <summary>
    /// Pending state queued by ChangeState; ExecState clears it once it commits a state different
    /// from the current one.
    /// </summary>
    protected string nextState = string.Empty;
    protected System.Reflection.MethodInfo stateMethod;
    protected System.Reflection.MethodInfo nextStateMethod;
    protected System.Reflection.MethodInfo nextStateInitMethod;
    /// <summary>
    /// Priority of the pending request; ChangeState ignores lower values until ExecState resets it
    /// to Normal.
    /// </summary>
    protected int priority;

    /// <summary>
    /// Ordered so that higher values win in ChangeState: Died overrides Normal, and DiedEnd
    /// overrides both.
    /// </summary>
    protected enum StatePriority
    {
        Normal,
        Died,
        DiedEnd,
    }

    public Arm arm;
    protected CharacterStatus m_status;
    public CharacterStatus status
    {
        get { return m_status; }
        protected set { m_status = value; }
    }
    /// <summary>
    /// One-shot flag read by CheckDied, which clears it after queuing the Died state.
    /// </summary>
    [NonSerialized]
    public bool changeToDied = false;
    /// <summary>
    /// One-shot flag read by CheckDied, which clears it after queuing DiedEnd.
    /// </summary>
    [NonSerialized]
    public bool changeToDiedEnd = false;
    protected CharaAnimation charaAnimation;
    /// <summary>
    /// Playerキャラの情報を与えることで、キャラクターの動きを通常と異なるものにするモジュール
    /// たとえば使用スキルに指定した敵キャラクターへの移動、対象の選択など、PC用の入力以外が行われたい場合にセットする
    /// </summary>
    [NonSerialized]
    public PlayerInput playerInput = null;
    [NonSerialized]
    public bool isBot = false;

    /// <summary>
    /// Holds both proc names and Init names mapped to bound delegates, so each pair is reflected
    /// only once per actor.
    /// </summary>
    private Dictionary<string, StateDelegate> delegateCache = new Dictionary<string, StateDelegate>( 5 );
    /// <summary>
    /// Proc delegate of the committed state, invoked on every ExecState call.
    /// </summary>
    private StateDelegate stateDelegate = null;
    /// <summary>
    /// Delegates pending with nextState; ExecState runs the Init once, promotes the proc delegate,
    /// then clears both.
    /// </summary>
    private StateDelegate nextDelegate = null;
    private StateDelegate nextInitDelegate = null;
    /// <summary>
    /// Reused to build the Init name without allocating a new builder on every ChangeState call.
    /// </summary>
    private StringBuilder delegateNameBuilder = new StringBuilder( 20 );

    /// <summary>
    /// Default name until SetupPlayerEncodedClientSide overwrites it with the decoded name.
    /// </summary>
    [SerializeField]
    string m_characterName = "NANASHI";
    protected CharacterMove characterMove;
    /// <summary>
    /// Loaded from the resource cache on the first colour change if not assigned in the inspector.
    /// </summary>
    public BrisanixColorTable skinColorTable;
    public BrisanixColorTable hairColorTable;

    /// <summary>
    /// Set while a resurrection sequence runs; CheckDied keeps routing to ResurrectState until it
    /// clears.
    /// </summary>
    protected bool resulectionDied = false;
    protected bool bonusParamResulection = false;
    /// <summary>
    /// Prayer seconds, HP fraction restored and magic-immune seconds used by the resurrection
    /// coroutines; this class only reads them.
    /// </summary>
    protected float ressulectionPrayTime;
    protected float ressulectionRecovaryValue;
    protected float ressulectionimmuneTime;

    /// <summary>
    /// Icon height offset; ChangeStatusIconUp overrides it for some weapon categories and keeps
    /// this default for the rest.
    /// </summary>
    public float statusIconUpRate = 150f;

    public GameObject statusIcon;
    /// <summary>
    /// Shared by all actors; Start fills it from CameraSwingCtrl.instance if it is still null.
    /// </summary>
    protected static CameraSwingCtrl cameraSwingCtrl;

    protected StatusIconCtrl statusIconCtrl;

    protected DamageUI damageUI;

    /// <summary>
    /// -1 until the six-argument SetupPlayerEtcClientSide sets it to the max MP.
    /// </summary>
    [NonSerialized]
    public int oldMpValue = -1;
    protected HitFlash hitFlash;
    public Transform statusIconRoot;
    /// <summary>
    /// Inspector list that CheckFieldMembers moves into cameraSwingDict and then drops.
    /// </summary>
    [SerializeField]
    private CameraSwingCtrl.SwingCtrl[] cameraSwingInfo;
    private Dictionary<string, CameraSwingCtrl.SwingCtrl> cameraSwingDict = new Dictionary<string, CameraSwingCtrl.SwingCtrl>();

    protected CharacterController characterController;
    /// <summary>
    /// Last target checked and its ownership, so AttackTargetIsMine calls GetComponent only when
    /// the target changes.
    /// </summary>
    protected Transform attackTargetCache;
    protected bool attackTargetIsMine;

    protected HitEffect hitEffect;

    protected EquipmentChanger2 equipmentChanger;
    AttackAreaActivator attackAreaActivator;

    protected EffectEventReciver effectPlayer;
    #region PropertyMembers
    /// <summary>
    /// When true, ExecState sends this actor's position to other clients on the
    /// SyncPositionInterval timer.
    /// </summary>
    public bool syncPosition
    {
        get;
        set;
    }

    public string characterName
    {
        get { return m_characterName; }
        set { m_characterName = value; }
    }

    /// <summary>
    /// Guards the SetupPlayerEtcClientSide RPCs so that only the first call applies; it is also
    /// passed to CalcParam.
    /// </summary>
    bool _setupedEtc;
    public bool setupedEtc
    {
        get { return _setupedEtc; }
        set { _setupedEtc = value; }
    }
    #endregion

	/// <summary>
	/// Floor reported by GetFloorID unless a subclass overrides that method.
	/// </summary>
	public int startFloorID{ protected set; get; }

	public virtual int GetFloorID(){ return startFloorID; }

    /// <summary>
    /// 0 when no CharacterController is attached.
    /// </summary>
    public float radius
    {
        get {
            return characterController != null ? characterController.radius : 0;
        }
    }

    /// <summary>
    /// Countdown to the next position sync. It starts at 0, so the first send happens on the second
    /// ExecState call.
    /// </summary>
    float syncPositionTime = 0f;

    public int attackTargetViewId = -1;
    /// <summary>
    /// Fetched in Awake; RPCs in this class go through photonView, not this NetworkView.
    /// </summary>
    public NetworkView punView { get; private set; }

#region ステートマシン

    /// <summary>
    /// Queues nextState when priority is at least that of the pending request. For example, with
    /// Died (1) pending, a Walking request at Normal (0) is dropped until ExecState commits Died
    /// and resets priority. Delegate.CreateDelegate throws if this object has no matching void
    /// method for either name, so every state needs both a proc method and an Init method.
    /// </summary>
    protected virtual void ChangeState(string nextState, int priority=(int)StatePriority.Normal)
    {
        if (priority >= this.priority)
        {
            this.priority = priority;
            this.nextState = nextState;

            // Clear the shared builder before composing nextState followed by Init.
            this.delegateNameBuilder.Remove( 0, delegateNameBuilder.Length );
            this.delegateNameBuilder.Append( nextState );
            this.delegateNameBuilder.Append( suffixInitDelegate );

            // This method always adds the proc and Init entries together, so a cached proc name
            // means its Init name is cached as well.
            if ( delegateCache.ContainsKey( nextState ) )
            {
                this.nextInitDelegate = this.delegateCache[ this.delegateNameBuilder.ToString() ];

                this.nextDelegate = this.delegateCache[ nextState ];
            }
            else
            {
                string initName = this.delegateNameBuilder.ToString();

                this.nextInitDelegate = (StateDelegate)Delegate.CreateDelegate( 
                    typeof( StateDelegate ), this, initName );

                this.nextDelegate = (StateDelegate)Delegate.CreateDelegate(
                    typeof( StateDelegate ), this, nextState );

                this.delegateCache.Add( initName, nextInitDelegate );

                this.delegateCache.Add( nextState, nextDelegate );

            }
        }
    }


    /// <summary>
    /// Compares only against the committed state, not against a pending request.
    /// </summary>
    public bool IsState(string isState)
    {
        return state == isState;
    }

    public string GetState()
    {
        return state;
    }


    /// <summary>
    /// Syncs position first, then commits a pending state if it differs from the current one; the
    /// new state's Init runs before its proc within the same call. A request that names the running
    /// state is not committed, so its Init is not rerun and the request stays in nextState.
    /// </summary>
    protected virtual void ExecState()
    {
        if (syncPosition)
        {
            SyncPosition();
        }

        if (nextState.Length > 0 && state != nextState)
        {
            state = nextState;
            // Reset so that the next state can be requested at any priority.
            priority = (int)StatePriority.Normal;
            nextState = string.Empty;
            // Call state init method.
            if ( this.nextInitDelegate != null )
            {
                this.nextInitDelegate.Invoke();
            }

            this.stateDelegate = this.nextDelegate;

            // Clearing these keeps a stale Init from running on a later commit.
            this.nextInitDelegate = null;
            this.nextDelegate = null;
        }
        
        // Call state proc method.
        if ( this.stateDelegate != null )
        {
            this.stateDelegate.Invoke();
        }
    }

    #endregion

    // Use this for initialization
    protected virtual void CheckFieldMembers()
    {
        // Each reference is looked up only while it is null, so values set in the inspector or by
        // a subclass beforehand are kept.
        if (sceneCtrl == null)
        {
            sceneCtrl = BattleSceneCtrl.instance;
        }

        if (status == null)
        {
            status = GetComponent<CharacterStatus>();
        }

        if (charaAnimation == null)
        {
            charaAnimation = GetComponent<CharaAnimation>();
        }

        if (characterMove == null)
        {
            characterMove = GetComponent<CharacterMove>();
        }

        if (characterController == null)
        {
            characterController = GetComponent<CharacterController>();
        }

        // Falls back to children when the receiver is not on the root object.
        if ( effectPlayer == null )
        {
            effectPlayer = GetComponent<EffectEventReciver>();
            if ( effectPlayer == null )
            {
                effectPlayer = GetComponentInChildren<EffectEventReciver>();
            }
        }
        if (equipmentChanger == null)
        {
            equipmentChanger = GetComponent<EquipmentChanger2>();
        }

        // Moving the entries into the dictionary and nulling the array makes a second call add
        // nothing. Duplicate names inside the array would make Dictionary.Add throw.
        if(cameraSwingInfo !=null)
        {
            for(int i = 0; i < cameraSwingInfo.Length; ++i)
            {
                cameraSwingDict.Add(cameraSwingInfo[i].name, cameraSwingInfo[i]);
            }
            cameraSwingInfo = null;
        }
    }

    /// <summary>
    /// Caches the NetworkView and the sibling components before any Start runs.
    /// </summary>
    protected virtual void Awake()
    {
        punView = GetComponent<NetworkView>();
        CheckFieldMembers();
    }

    /// <summary>
    /// Relies on status filled in Awake: when a HitEffect is present it is sized from
    /// status.mySize, so a CharacterStatus must exist as well.
    /// </summary>
    protected virtual void Start()
    {
        hitEffect = GetComponent<HitEffect>();
        if(hitEffect != null)
        {
            hitEffect.SetMySize(status.mySize);
        }

        // Hook for subclasses; empty here.
        NetworkInit();

        if (cameraSwingCtrl == null)
        {
            cameraSwingCtrl = CameraSwingCtrl.instance;
        }

        hitFlash = GetComponent<HitFlash>();
        if (hitFlash == null)
        {
            hitFlash = GetComponentInChildren<HitFlash>();
        }

        attackAreaActivator=GetComponent<AttackAreaActivator>();
    }

    /// <summary>
    /// StateStartCommon clears attacking first, then this state sets it true again, resets
    /// projectile hit status and stops movement while the arm attacks.
    /// </summary>
    protected virtual void AttackingInit()
    {
        StateStartCommon();
        status.attacking = true;
        status.SetProjectileHitStatus(CharacterStatus.ProjectileStatus.None);
        arm.Attack();
        characterMove.StopMove();
    }

    /// <summary>
    /// Returns to Walking once the arm reports that the attack is finished.
    /// </summary>
    protected virtual void Attacking()
    {
        if (arm.IsAttackFinished())
        {
            ChangeState(CharaState.Walking);
        }
    }

    //どのステートからでもAttackingを参照できる。抜けるタイミングでオフにする
    protected virtual void StateStartCommon()
    {
        // Every state entry that calls this clears attacking, disables all attack areas and zeroes
        // skillTrigger, so none of these carries over from the previous state.
        status.attacking = false;
        if(attackAreaActivator!=null)
        {
            attackAreaActivator.DisableAll();
        }
        status.skillTrigger = 0;
    }


    public virtual string GetCharacterName()
    {
        return characterName;
    }

    /// <summary>
    /// Requires the target to carry a PhotonView; a null target counts as not mine.
    /// </summary>
    protected bool AttackTargetIsMine()
    {
        if (attackTarget != attackTargetCache)
        {
            attackTargetCache = attackTarget;
            if (attackTarget!=null)
            {
                attackTargetIsMine = attackTarget.GetComponent<PhotonView>().isMine;
            }
            else
            {
                attackTargetIsMine = false;
            }
        }
        return attackTargetIsMine;
    }

    /// <summary>
    /// Sends once the countdown has gone negative. After a send it restarts at 10, so the next send
    /// follows roughly 10 seconds of frames later.
    /// </summary>
    void SyncPosition()
    {
        if (syncPositionTime < 0f)
        {
            SyncPosition(transform.position, transform.rotation);
        }
        syncPositionTime -= Time.deltaTime;
    }

    /// <summary>
    /// A position with y below 0 is never sent and the timer is not reset, so the check repeats on
    /// the next call. Other clients receive the position only when the attack target is owned by
    /// this client, but the timer resets either way.
    /// </summary>
    protected void SyncPosition(Vector3 target, Quaternion rotation)
    {
        if (target.y < 0)
        {
            return;
        }

        if (AttackTargetIsMine())
        {
            RPCManager.RPC(photonView, "SyncPositionClientSide", PhotonTargets.Others, target, rotation);
        }
        InitSyncPositionTime();
    }

    protected void InitSyncPositionTime()
    {
        syncPositionTime = SyncPositionInterval;
    }

    protected virtual void NetworkInit()
    {
    }

    /// <summary>
    /// Maps a 1-based id to a table index clamped to the table's range: id 0 gives index 0, and id
    /// 12 with 8 colours gives index 7. The table needs at least one colour. Only renderers whose
    /// GameObject name matches pattern, and only materials that use one of targetShaders and have a
    /// _Color property, are tinted.
    /// </summary>
    private void ChangeColorWithTarget(string pattern, BrisanixColorTable table, int id)
    {
        int colorId = id - 1;
        if (colorId < 0)
        {
            colorId = 0;
        }
        if (colorId >= table.colors.Length)
        {
            colorId = table.colors.Length - 1;
        }

        string propName = "_Color";
        Color color = table.colors[colorId];
        Regex regex = new Regex(pattern);


        Renderer[] rends = GetComponentsInChildren<Renderer>();
        foreach (Renderer rend in rends)
        {
            if (regex.IsMatch(rend.gameObject.name))
            {
                // Renderer.materials returns per-renderer material instances, so the tint affects
                // only this actor.
                Material[] materials = rend.materials;
                foreach (Material m in materials)
                {
                    string shaderName = m.shader.name;
                    foreach (string shader in targetShaders)
                    {
                        if (shaderName == shader)
                        {
                            if (m.HasProperty(propName))
                            {
                                m.SetColor(propName, color);
                                // Leaves the shader loop once the colour is set on this material.
                                break;
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Loads the skin table lazily, then tints renderers that match the skin pattern, the same
    /// steps as ChangeSkinColor.
    /// </summary>
    protected void ChangeColor(int id)
    {
        if (skinColorTable == null)
        {
            skinColorTable = AssetsManager.instance.LoadResourceFromCache<BrisanixColorTable>("SkinColorTable");
        }
        ChangeColorWithTarget(skinTargetRegex, skinColorTable, id);
    }

    /// <summary>
    /// Loads the hair table lazily, then tints renderers that match the hair pattern.
    /// </summary>
    protected void ChangeHairColor(int id)
    {
        if (hairColorTable == null)
        {
            hairColorTable = AssetsManager.instance.LoadResourceFromCache<BrisanixColorTable>("HairColorTable");
        }
        ChangeColorWithTarget(hairTargetRegex, hairColorTable, id);
    }

    protected void ChangeSkinColor(int id)
    {
        if (skinColorTable == null)
        {
            skinColorTable = AssetsManager.instance.LoadResourceFromCache<BrisanixColorTable>("SkinColorTable");
        }
        ChangeColorWithTarget(skinTargetRegex, skinColorTable, id);
    }

    /// <summary>
    /// Returns 0 both for armour id 0 and for ids missing from the armour master, so
    /// EquipmentChanger2.Setup receives 0 in either case.
    /// </summary>
    int GetArmorPrefabId(int armorId)
    {
        if (armorId == 0)
        {
            return 0;
        }

        if (!WorkerMasterData.instance.armorMaster.ContainsKey(armorId))
        {
            return 0;
        }

        return WorkerMasterData.instance.armorMaster[armorId].prefab_id;
    }

    /// <summary>
    /// Decodes the blob in a fixed order: name, six EquipInfo records (wpnInfo, hlmInfo, bdaInfo,
    /// glvInfo, btsInfo, acsInfo), a Figure, then exactly four Skills. The sender must write them
    /// in this same order. The controller is disabled first and is re-enabled only through
    /// ChangeActorColor. If the weapon id is missing from the weapon master, the method returns
    /// right after decoding and skips equipment, arm, colours, CalcParam and the status icon.
    /// </summary>
    [PunRPC]
    public void SetupPlayerEncodedClientSide(byte[] data)
    {
        if (characterController == null)
        {
            characterController = GetComponent<CharacterController>();
        }
        characterController.enabled = false;
        status = GetComponent<CharacterStatus>();
        List<TALDAREN.Network.CommonResponse.SubDescription.Skills> skills = new List<TALDAREN.Network.CommonResponse.SubDescription.Skills>(4);
        using (System.IO.MemoryStream m = new System.IO.MemoryStream(data))
        {
            using (System.IO.BinaryReader r = new System.IO.BinaryReader(m))
            {
                status.name = r.ReadString();
                this.characterName = status.name;

                status.wpnInfo = TALDAREN.Network.CommonResponse.SubDescription.EquipInfo.Create(r);
                status.hlmInfo = TALDAREN.Network.CommonResponse.SubDescription.EquipInfo.Create(r);
                status.bdaInfo = TALDAREN.Network.CommonResponse.SubDescription.EquipInfo.Create(r);
                status.glvInfo = TALDAREN.Network.CommonResponse.SubDescription.EquipInfo.Create(r);
                status.btsInfo = TALDAREN.Network.CommonResponse.SubDescription.EquipInfo.Create(r);
                status.acsInfo = TALDAREN.Network.CommonResponse.SubDescription.EquipInfo.Create(r);
                status.figure = TALDAREN.Network.CommonResponse.SubDescription.Figure.Create(r);

                skills.Add(TALDAREN.Network.CommonResponse.SubDescription.Skills.Create(r));
                skills.Add(TALDAREN.Network.CommonResponse.SubDescription.Skills.Create(r));
                skills.Add(TALDAREN.Network.CommonResponse.SubDescription.Skills.Create(r));
                skills.Add(TALDAREN.Network.CommonResponse.SubDescription.Skills.Create(r));

                status.activeSkills = skills.ToArray();

                // The low bit of figure.sex picks the gender: even values give Male, odd values
                // Female, so 3 is Female.
                status.gender = ((status.figure.sex & 1) == 0 ? CommonDefine.Gender.Male : CommonDefine.Gender.Female);
            }
        }


        if (!WorkerMasterData.instance.weaponMaster.ContainsKey(status.wpnInfo.id))
        {
            return;
        }
        WeaponMaster wpn = WorkerMasterData.instance.weaponMaster[status.wpnInfo.id];

        int prefabId = wpn.prefab_id;
        int jobType = wpn.job_type;
        // The weapon's job_type serves both as the weapon category and as the key for the arm
        // prefab path.
        status.weaponCategory = (CommonDefine.WeaponCategory)jobType;

        if (equipmentChanger != null)
        {
            equipmentChanger.Setup(status.gender,
                GetArmorPrefabId(status.hlmInfo.id), GetArmorPrefabId(status.bdaInfo.id), GetArmorPrefabId(status.glvInfo.id)
                , GetArmorPrefabId(status.btsInfo.id), jobType, prefabId,
                                   status.figure.hair_type, status.figure.face_type
                                   );
        }
        // For example, category Sword loads Equipments/Weapons/SwordArm.
        string path = "Equipments/Weapons/" + ((CommonDefine.WeaponCategory)jobType).ToString() + "Arm";

        GameObject armModel = AssetsManager.instance.LoadResourceFromCache<GameObject>(path);
        // A temporary copy of the arm prefab is sent Duplicate with this GameObject and then
        // destroyed. The next lines rely on an Arm component being on this object by that point.
        GameObject tempArmObj = Instantiate(armModel);
        tempArmObj.SendMessage("Duplicate", gameObject, SendMessageOptions.DontRequireReceiver);
        Destroy(tempArmObj);
        arm = GetComponent<Arm>();
        arm.SetMotionSet(0);

        // Colouring runs in a coroutine because ChangeActorColor waits for EquipmentChanger2 to
        // finish its setup.
        StartCoroutine(ChangeActorColor(equipmentChanger, status.figure.skin_color, status.figure.hair_color));

        // The sound receiver's suffix follows the decoded gender.
        SEEventReciver seEventReciver = GetComponent<SEEventReciver>();
        if (seEventReciver != null)
        {
            if (status.gender == CommonDefine.Gender.Male)
            {
                seEventReciver.suffix = "_m";
            }
            else
            {
                seEventReciver.suffix = "_f";
            }
        }

        // Parameters are recalculated only after equipment and skills are in place, with a flag
        // telling whether an Etc setup RPC has already applied.
        status.CalcParam(setupedEtc);

        CreateStatusIcon();

        SetupPlayerClientSideAfterExec();

    }

    /// <summary>
    /// Checks isCompleteSetup once per frame, then tints skin and hair. It re-enables the
    /// controller only on the owning client; this method leaves it disabled on other clients.
    /// </summary>
    IEnumerator ChangeActorColor(EquipmentChanger2 ec, int faceColor, int hairColor)
    {
        while (!ec.isCompleteSetup)
        {
            yield return null;
        }
        ChangeSkinColor(faceColor);
        ChangeHairColor(hairColor);
        if (photonView.isMine)
        {
            characterController.enabled = true;
        }
    }

    /// <summary>
    /// Three-argument variant that sets max HP, fills HP and records the league; ignored once
    /// setupedEtc is set.
    /// </summary>
    [PunRPC]
    public void SetupPlayerEtcClientSide(int maxhp, float dropRate, int leagueID)
    {
        if (setupedEtc)
        {
            return;
        }

        status._MaxHP = maxhp;
        status._HP = status._MaxHP;
        status.leagueID = leagueID;

        setupedEtc = true;
    }

    /// <summary>
    /// Forwards to the six-argument overload with orbNum -1.
    /// </summary>
    [PunRPC]
    public void SetupPlayerEtcClientSide(int level, int maxhp, int maxmp, int leagueID, float dropRate)
    {

        SetupPlayerEtcClientSide(level, maxhp, maxmp, leagueID, dropRate, -1);
    }
    /// <summary>
    /// Fills HP and MP to their maxima and records maxmp in oldMpValue. Only the first Etc RPC to
    /// arrive applies.
    /// </summary>
    [PunRPC]
    public void SetupPlayerEtcClientSide(int level, int maxhp, int maxmp, int leagueID, float dropRate, int orbNum)
    {

        if (setupedEtc)
        {
            return;
        }

        status.level = level;
        status._MaxHP = maxhp;
        status._maxMp = maxmp;
        status._HP = status._MaxHP;
        status._mp = status._maxMp;
        status.leagueID = leagueID;
        status.orbNum = orbNum;

        setupedEtc = true;

        oldMpValue = maxmp;
    }

    /// <summary>
    /// Replaces activeSkills with four new entries built from the id and level pairs.
    /// </summary>
    public void SetupActiveSkillClientSide(int id1, int lv1, int id2, int lv2, int id3, int lv3, int id4, int lv4)
    {
        status.activeSkills = new TALDAREN.Network.CommonResponse.SubDescription.Skills[4];
        status.activeSkills[0] = new TALDAREN.Network.CommonResponse.SubDescription.Skills();
        status.activeSkills[0].id = id1;
        status.activeSkills[0].lv = lv1;

        status.activeSkills[1] = new TALDAREN.Network.CommonResponse.SubDescription.Skills();
        status.activeSkills[1].id = id2;
        status.activeSkills[1].lv = lv2;

        status.activeSkills[2] = new TALDAREN.Network.CommonResponse.SubDescription.Skills();
        status.activeSkills[2].id = id3;
        status.activeSkills[2].lv = lv3;

        status.activeSkills[3] = new TALDAREN.Network.CommonResponse.SubDescription.Skills();
        status.activeSkills[3].id = id4;
        status.activeSkills[3].lv = lv4;
    }

    /// <summary>
    /// Ignores y &lt; 0, as the sender does, then snaps position and rotation only if
    /// CheckSyncPosition agrees. By default that requires a gap of more than 2 units.
    /// </summary>
    [PunRPC]
    public void SyncPositionClientSide(Vector3 position, Quaternion rotation)
    {
        if (position.y < 0)
        {
            return;
        }
        float distance = Vector3.Distance(transform.position, position);

        if (CheckSyncPosition(position, rotation, distance))
        {
            transform.position = position;
            transform.rotation = rotation;
        }

    }

    /// <summary>
    /// Override point for subclasses that need a different rule for accepting a received position.
    /// </summary>
    protected virtual bool CheckSyncPosition(Vector3 position, Quaternion rotation, float distance)
    {
        return distance > AdjustThreshold;
    }

    /// <summary>
    /// Counts down every entry in each per-condition list by Time.deltaTime and drops expired ones.
    /// For example, an entry with time 0.5 and 0.2 s frames goes 0.3, then 0.1, then -0.1, and is
    /// removed on the third frame. A list's index is its condition's enum value, and the flag is
    /// cleared only on the call where the list becomes empty; lists that are already empty are
    /// skipped.
    /// </summary>
    protected void UpdateCondition()
    {
        List<ConditionCtrl>[] conditionCtrls = status.conditionCtrl;
        for (int i = 0; i < conditionCtrls.Length; i++)
        {
            if (conditionCtrls[i] != null)
            {
                if (conditionCtrls[i].Count > 0)
                {
                    conditionCtrls[i].RemoveAll(condition =>
                    {
                        condition.time -= Time.deltaTime;
                        return (condition.time <= 0f);
                    });
                    if (conditionCtrls[i].Count <= 0)
                    {
                        status.SetCondition((CommonDefine.Condition)i, false);
                    }
                }
            }
        }
        // Same countdown for the local condition lists, clearing local flags instead.
        List<ConditionCtrl>[] localConditionCtrls = status.localConditionCtrl;
        for (int i = 0; i < localConditionCtrls.Length; i++)
        {
            if (localConditionCtrls[i] != null)
            {
                if (localConditionCtrls[i].Count > 0)
                {
                    localConditionCtrls[i].RemoveAll(condition =>
                    {
                        condition.time -= Time.deltaTime;
                        return (condition.time <= 0f);
                    });
                    if (localConditionCtrls[i].Count <= 0)
                    {
                        status.SetLocalCondition((CommonDefine.LocalCondition)i, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Refuses a condition when status is missing or dead, when the condition is eternal, or when
    /// it is an ST condition while _stateImmune or _immune is set. For conditions that
    /// CheckOverlapCondition reports, an entry is added only if the condition is not already
    /// active; any other condition always adds another entry.
    /// </summary>
    public void SetCondition(CommonDefine.Condition condition, float time, float effect)
    {
        if (status == null)
        {
            return;
        }
        if (status.died)
        {
            return;
        }

        if (status.CheckEternalCondition(condition))
        {
            return;
        }

        bool overlap = CommonDefine.CheckOverlapCondition(condition);
        bool conditionST = CommonDefine.CheckConditionST(condition);

        if (conditionST)
        {
            if (status._stateImmune || status._immune)
            {
                return;
            }
        }

        if (overlap)
        {
            if (!status.CheckCondition(condition))
            {
                status.SetCondition(condition, new ConditionCtrl { effect = effect, time = time, viewID = 0 });
            }
        }
        else
        {
            status.SetCondition(condition, new ConditionCtrl { effect = effect, time = time, viewID = 0 });
        }
    }

    /// <summary>
    /// Same checks as the three-argument overload, but stores the given viewID instead of 0.
    /// </summary>
    public void SetCondition(CommonDefine.Condition condition, float time, float effect, int viewID)
    {
        if (status == null)
        {
            return;
        }
        if (status.died)
        {
            return;
        }

        if (status.CheckEternalCondition(condition))
        {
            return;
        }

        bool overlap = CommonDefine.CheckOverlapCondition(condition);
        bool conditionST = CommonDefine.CheckConditionST(condition);

        if (conditionST)
        {
            if (status._stateImmune || status._immune)
            {
                return;
            }
        }

        if (overlap)
        {
            if (!status.CheckCondition(condition))
            {
                status.SetCondition(condition, new ConditionCtrl { effect = effect, time = time, viewID = viewID });
            }
        }
        else
        {
            status.SetCondition(condition, new ConditionCtrl { effect = effect, time = time, viewID = viewID });
        }
    }

    /// <summary>
    /// Adds a timed entry and raises the flag with no death or immunity checks; the list for this
    /// condition must already exist.
    /// </summary>
    public void SetLocalCondition(CommonDefine.LocalCondition condition, float time, float effect)
    {
        ConditionCtrl ctrl = new ConditionCtrl();
        ctrl.effect = effect;
        ctrl.time = time;
        ctrl.viewID = 0;
        status.localConditionCtrl[(int)condition].Add(ctrl);
        status.SetLocalCondition(condition, true);
    }

    /// <summary>
    /// The effect arrives as a percentage and is stored as a fraction, so 25 becomes 0.25.
    /// </summary>
    public void SetLocalCondition(CommonDefine.LocalCondition condition, float time, int effect, int viewID)
    {
        ConditionCtrl ctrl = new ConditionCtrl();
        ctrl.effect = (float)effect / 100f;
        ctrl.time = time;
        ctrl.viewID = viewID;
        status.localConditionCtrl[(int)condition].Add(ctrl);
        status.SetLocalCondition(condition, true);
    }

    /// <summary>
    /// Opposing Up and Down conditions cancel: when both are active, both lists are emptied and
    /// both flags cleared.
    /// </summary>
    public void CheckOffsetCondition()
    {
        if (status._attackUp && status._attackDown)
        {
            status.conditionCtrl[(int)CommonDefine.Condition.AttackUp].Clear();
            status.conditionCtrl[(int)CommonDefine.Condition.AttackDown].Clear();
            status.SetCondition(CommonDefine.Condition.AttackUp, false);
            status.SetCondition(CommonDefine.Condition.AttackDown, false);
        }
        if (status._defenceUp && status._defenceDown)
        {
            status.conditionCtrl[(int)CommonDefine.Condition.DefenceUp].Clear();
            status.conditionCtrl[(int)CommonDefine.Condition.DefenceDown].Clear();
            status.SetCondition(CommonDefine.Condition.DefenceUp, false);
            status.SetCondition(CommonDefine.Condition.DefenceDown, false);
        }
        if (status._speedUp && status._speedDown)
        {
            status.conditionCtrl[(int)CommonDefine.Condition.SpeedUp].Clear();
            status.conditionCtrl[(int)CommonDefine.Condition.SpeedDown].Clear();
            status.SetCondition(CommonDefine.Condition.SpeedUp, false);
            status.SetCondition(CommonDefine.Condition.SpeedDown, false);
        }
    }

    /// <summary>
    /// While dying and not yet dead, a positive dyingPower or dyingDefence holds AttackUp or
    /// DefenceUp on without adding entries. Otherwise a flag with no timed entries behind it is
    /// cleared, which removes that boost once dying ends.
    /// </summary>
    protected void CheckDyingCondition()
    {
        if (status.dying && !status.died)
        {
            if (status.dyingPower > 0)
            {
                status.SetCondition(CommonDefine.Condition.AttackUp, true);
            }
            if (status.dyingDefence > 0)
            {
                status.SetCondition(CommonDefine.Condition.DefenceUp, true);
            }
        }
        else
        {
            if (status._attackUp && status.conditionCtrl[(int)CommonDefine.Condition.AttackUp].Count == 0)
            {
                status.SetCondition(CommonDefine.Condition.AttackUp, false);
            }
            if (status._defenceUp && status.conditionCtrl[(int)CommonDefine.Condition.DefenceUp].Count == 0)
            {
                status.SetCondition(CommonDefine.Condition.DefenceUp, false);
            }
        }
    }

    /// <summary>
    /// Paralyze or swoon stops walking; otherwise SpeedDown takes precedence over SpeedUp. A
    /// SpeedDown effect of 0.3 gives a multiplier of 0.7, and a SpeedUp effect of 0.2 gives 1.2.
    /// </summary>
    protected virtual void AffectByCondition()
    {
        if (characterMove != null)
        {
            if (status._paralyze || status._swoon)
            {
                characterMove.ChangeWalkSpeed(0);
            }
            else if (status._speedDown)
            {
                characterMove.ChangeWalkSpeed(1f - status.GetConditionEffect(CommonDefine.Condition.SpeedDown));
            }
            else if (status._speedUp)
            {
                characterMove.ChangeWalkSpeed(1f + status.GetConditionEffect(CommonDefine.Condition.SpeedUp));
            }
            else
            {
                characterMove.ChangeWalkSpeed(1f);
            }
        }
    }

    /// <summary>
    /// Marks the actor dead and resurrecting, so CheckDied routes to ResurrectState. Non-boss
    /// players use the player sequence; bosses and every other character type use the boss
    /// sequence.
    /// </summary>
    [PunRPC]
    protected void ResulectionClientSide(bool isBoss)
    {
        status.died = true;
        SetResulectionDied(true);
        if (!isBoss && (int)status.isType == (int)CommonDefine.CharacterType.PLAYER)
        {
            StartCoroutine(ResulectionCoroutineStart());
        }
        else
        {
            StartCoroutine(ResulectionCoroutineStartBoss());
        }
    }

    /// <summary>
    /// Player sequence: pray through ResurrectionWaitTime and then the prayer time, set magic
    /// immunity, broadcast the effect to all clients, and revive with MaxHP × rate (1000 × 0.3
    /// gives 300, truncated). It then waits the length of the WakeUp clip before clearing praying
    /// and the resurrection flag.
    /// </summary>
    private IEnumerator ResulectionCoroutineStart()
    {
        //死亡判定状態にして一定時間待ちます、そのあと蘇生中にして一定時間まちます

        status.praying = true;
        yield return new WaitForSeconds(BattleParams.instance.ResurrectionWaitTime);
        // Skips the revive if status is gone after the first wait.
        if (status != null)
        {
            yield return new WaitForSeconds(ressulectionPrayTime);
            //続行
            if (ressulectionimmuneTime > 0f)
            {
                status.magicImmune = true;
                StartCoroutine(MagicImmuneCoroutine(ressulectionimmuneTime));
            }
            else
            {
                status.magicImmune = false;
            }
            status.resurrectionRate = ressulectionRecovaryValue;
            RPCManager.RPC(photonView, "ResulectionEffUnitClientSide", PhotonTargets.All);


            status.died = false;
            int recoveryPoint;
            recoveryPoint = (int)(status._MaxHP * status.resurrectionRate);
            status.RecoverHP(recoveryPoint, true);
            ClipChanger clip = GetComponent<ClipChanger>();
            // Needs a ClipChanger with a WakeUp clip, whose length sets how long the actor keeps
            // praying after reviving.
            AnimationClip ac = clip.GetClip("WakeUp");
            yield return new WaitForSeconds(ac.length);
            status.praying = false;
            SetResulectionDied(false);
        }
    }
    /// <summary>
    /// Boss sequence: immunity is set before the prayer wait, the effect plays locally instead of
    /// by RPC, and after reviving the prayer time is waited again in place of the WakeUp clip.
    /// </summary>
    private IEnumerator ResulectionCoroutineStartBoss()
    {
        //死亡判定状態にして一定時間待ちます、そのあと蘇生中にして一定時間まちます

        status.praying = true;
        yield return new WaitForSeconds(BattleParams.instance.ResurrectionWaitTime);
        if (status != null)
        {

            if (ressulectionimmuneTime > 0f)
            {
                status.magicImmune = true;
                StartCoroutine(MagicImmuneCoroutine(ressulectionimmuneTime));
            }
            else
            {
                status.magicImmune = false;
            }
            //続行
            yield return new WaitForSeconds(ressulectionPrayTime);
            //蘇生演出
            ResulectionEffUnitClientSide();
            status.resurrectionRate = ressulectionRecovaryValue;

            status.died = false;
            int recoveryPoint;
            recoveryPoint = (int)(status._MaxHP * status.resurrectionRate);
            status.RecoverHP(recoveryPoint, true);

            yield return new WaitForSeconds(ressulectionPrayTime);
            status.praying = false;
            SetResulectionDied(false);
        }
    }
    /// <summary>
    /// Clears magicImmune after time seconds.
    /// </summary>
    private IEnumerator MagicImmuneCoroutine(float time)
    {
        yield return new WaitForSeconds(time);
        status.magicImmune = false;
    }

    /// <summary>
    /// RPC entry point so the resurrection effect can be broadcast; it plays through UnitEffect.
    /// </summary>
    [PunRPC]
    protected void ResulectionEffUnitClientSide()
    {
        UnitEffect();
    }


    private void UnitEffect()
    {
        // Uses the default SendMessage options, so Unity logs an error if no component handles
        // EffectPlay.
        SendMessage("EffectPlay", "Resurrection_Hit");
    }

    public void SetResulectionDied(bool flag)
    {
        resulectionDied = flag;
    }

    public bool GetResulectionDied()
    {
        return resulectionDied;
    }

    /// <summary>
    /// Clearing the flag lets ResurrectState return to Walking on its next call.
    /// </summary>
    public void Resurrect()
    {
        SetResulectionDied(false);
    }

    /// <summary>
    /// Entry for the resurrect state: resets the common flags and stops movement.
    /// </summary>
    public void ResurrectStateInit()
    {
        StateStartCommon();
        characterMove.StopMove();
    }

    /// <summary>
    /// Stays in this state until the resurrection coroutine or Resurrect clears resulectionDied.
    /// </summary>
    public void ResurrectState()
    {
        if (!resulectionDied)
        {
            ChangeState(CharaState.Walking);
        }
    }

    /// <summary>
    /// Checks Died, then DiedEnd, then resurrection, and returns true for the first one that queues
    /// a state. The two change flags are consumed, but resulectionDied is not, so ResurrectState is
    /// queued again on every call until the flag clears. All of these requests use Normal priority.
    /// </summary>
    public bool CheckDied()
    {
        if (changeToDied)
        {
            ChangeState(CharaState.Died);
            changeToDied = false;
            return true;
        }
        if (changeToDiedEnd)
        {
            ChangeState(CharaState.DiedEnd);
            changeToDiedEnd = false;
            return true;
        }
        if (resulectionDied)
        {
            ChangeState(CharaState.ResurrectState);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Any damage stage other than NONE or BLOCK queues Damaged.
    /// </summary>
    public bool CheckDamaged()
    {
        if (status.damageStage != (int)CommonDefine.DamageStage.NONE && status.damageStage != (int)CommonDefine.DamageStage.BLOCK)
        {
            ChangeState(CharaState.Damaged);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Critical hits flash red first. Otherwise stage DAMAGED_2 or higher flashes white, DAMAGED_1
    /// half white and NONE red; any other stage flashes nothing.
    /// </summary>
    protected void PlayHitFlash()
    {
        if (hitFlash != null && status != null)
        {
            if (status.hitCritical)
            {
                hitFlash.Play((int)HitFlash.FlashType.Red);
            }
            else if (status.damageStage >= (int)CommonDefine.DamageStage.DAMAGED_2)
            {
                hitFlash.Play((int)HitFlash.FlashType.White);
            }
            else if (status.damageStage == (int)CommonDefine.DamageStage.DAMAGED_1)
            {
                hitFlash.Play((int)HitFlash.FlashType.HalfWhite);
            }
            else if (status.damageStage == (int)CommonDefine.DamageStage.NONE)
            {
                hitFlash.Play((int)HitFlash.FlashType.Red);
            }
        }
    }

    /// <summary>
    /// Bow and Staff raise the icon to 180; Sword, TwinBlade, Knuckles and Axe raise it to 160; any
    /// other category keeps the current value.
    /// </summary>
    protected void ChangeStatusIconUp()
    {
        switch (status.weaponCategory)
        {
            case CommonDefine.WeaponCategory.Bow:
                statusIconUpRate = 180f;
                break;
            case CommonDefine.WeaponCategory.Staff:
                statusIconUpRate = 180f;
                break;
            case CommonDefine.WeaponCategory.Sword:
                statusIconUpRate = 160f;
                break;
            case CommonDefine.WeaponCategory.TwinBlade:
                statusIconUpRate = 160f;
                break;
            case CommonDefine.WeaponCategory.Knuckles:
                statusIconUpRate = 160f;
                break;
            case CommonDefine.WeaponCategory.Axe:
                statusIconUpRate = 160f;
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// Moves only this GameObject, not its children, onto the layer named Died.
    /// </summary>
    protected void ChangeLayer()
    {
        gameObject.layer = LayerMask.NameToLayer("Died");
    }

    /// <summary>
    /// Runs StateStartCommon, then disables every child collider except the CharacterController,
    /// which is a Collider subclass in Unity and is left enabled.
    /// </summary>
    protected void RemoveAllColliders()
    {
        StateStartCommon();
        Collider[] cols = GetComponentsInChildren<Collider>();
        foreach (Collider col in cols)
        {
            if (col is CharacterController == false)
            {
                col.enabled = false;
            }
        }
    }

    /// <summary>
    /// Bit i of conditionBit selects condition i, so 0b101 extends conditions 0 and 2 if they are
    /// active. Animation and Change get time divided by RandomConditionDivision; the others get the
    /// full time. Only the first ConditionNum bits are read.
    /// </summary>
    [PunRPC]
    public void AddConditionTime(int conditionBit, float time)
    {
        int mask = 1;//0000 0001
        for (int i = 0; i < CommonDefine.ConditionNum; ++i)
        {
            if ((mask & conditionBit) != 0 && status.CheckCondition((CommonDefine.Condition)i) == true)
            {
                if (i == (int)CommonDefine.Condition.Animation || i == (int)CommonDefine.Condition.Change)
                {
                    status.AddConditionTime((CommonDefine.Condition)i, time / BattleParams.instance.RandomConditionDivision);
                }
                else
                {
                    status.AddConditionTime((CommonDefine.Condition)i, time);
                }
            }

            mask <<= 1;
        }
    }

    /// <summary>
    /// Cancels each active condition whose bit is set. cancelID ends up as the highest cancelled
    /// index, and the effect plays only when that index is at most InfectionTiny.
    /// </summary>
    [PunRPC]
    public void CancelCondition(int conditionBit)
    {
        int mask = 1;//0000 0001
        int cancelID = -1;
        for (int i = 0; i < CommonDefine.ConditionNum; ++i)
        {
            if ((mask & conditionBit) != 0 && status.CheckCondition((CommonDefine.Condition)i) == true)
            {
                status.CancelCondition((CommonDefine.Condition)i);
                cancelID = i;
            }
            mask <<= 1;
        }
        if (cancelID != -1 && cancelID <= (int)CommonDefine.Condition.InfectionTiny)
        {
            SendMessage("EffectPlay", "Axe_S06_Fld", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// 指定状態異常の中から（攻撃型状態異常）と一番マッチする攻撃型状態異常の攻撃力を取得します
    /// </summary>
    /// <returns>The max effect condition.</returns>
    /// <param name="condition">Condition.</param>
    public float GetMaxEffectCondition(int condition)
    {
        // Returns the largest effect among the condition's entries, or 0 if the condition is
        // inactive or no entry's effect exceeds 0.
        float power = 0f;
        if (status.CheckCondition((CommonDefine.Condition)condition))
        {
            foreach (ConditionCtrl ctrl in status.conditionCtrl[condition])
            {
                if (power < ctrl.effect)
                {
                    power = ctrl.effect;
                }
            }
        }
        return power;
    }

    /// <summary>
    /// Does nothing without a damageUI, and skips zero or negative amounts.
    /// </summary>
    public void ShowRecover(int recoveryPoint, DamageUI.RecoverUIType type)
    {
        if (damageUI != null)
        {
            if (recoveryPoint > 0)
            {
                damageUI.SetRecoverPanel(recoveryPoint, type);
            }
        }
    }

    /// <summary>
    /// Shows only positive damage, using fixed red and white colours.
    /// </summary>
    public void ShowDamage(int damage)
    {
        if (damageUI != null)
        {
            if (damage > 0)
            {
                damageUI.SetDamagePanel(damage, false, Color.red, Color.white, Color.red);
            }
        }
    }

    /// <summary>
    /// Empty hooks here; subclasses provide the status icon and damage handling.
    /// </summary>
    protected virtual void CreateStatusIcon()
    {
    }

    public virtual void Damage(AttackInfo attackInfo)
    {
    }

    /// <summary>
    /// First prunes damagedTarget of destroyed, dead or inactive actors, then records target once
    /// and forwards the hit to playerInput when one is set. The list therefore holds each live
    /// target at most once.
    /// </summary>
    public virtual void InflictDamage(ActorCtrl target, AttackInfo attackInfo, DamageInfo damage)
    {

        //切断なんかで吹き飛ばされてたら攻撃しない
        damagedTarget.RemoveAll(c => c == null || c.status == null || c.status.died == true || c.gameObject.activeInHierarchy == false);

        if (!damagedTarget.Contains(target))
        {
            damagedTarget.Add(target);
        }

        if (playerInput != null)
        {
            playerInput.OnInflictDamage(target, attackInfo, damage);
        }
    }

    //種類(種類、対象になる人がシューター自身か、ヒットしたユニットのViewID)
    [PunRPC]
    public void CreateEffect(int type, bool createMine, int hitViewID)
    {
        GameObject child = null;
        // Skips when the effect is meant for others and this actor is the one hit, and also when
        // this actor is dead.
        if (!createMine && hitViewID == photonView.viewID)
        {
            return;
        }
        if (status.died)
        {
            return;
        }

        switch ((ActorCtrl.EffectType)type)
        {
            case ActorCtrl.EffectType.Infect://感染初期
                child = effectPlayer.EffectPlay("Infection");
                break;
            case ActorCtrl.EffectType.DiseaseClock://文字盤
                child = effectPlayer.EffectPlay("DiseaseClock");
                break;
            default:
                break;
        }

        // Scales the spawned effect to the actor's size when it carries a ShurikenScaler.
        if (child != null)
        {
            ShurikenScaler scaler = child.GetComponent<ShurikenScaler>();
            if (scaler != null)
            {
                scaler.SetScale(status.mySize);
            }
        }

    }

    protected struct InfectInfo
    {
        public int condition;
        public float effect;
    }

    /// <summary>
    /// Empty here; subclasses override it to apply conditions sent by other clients.
    /// </summary>
    [PunRPC]
    public virtual void SetConditionClientSide(int viewID, int flags, float time, float effect)
    {

    }

    /// <summary>
    /// Applies only on the local player's object. chainSuccess is set on every call, but
    /// keepChainSkillId is written only while chainSuccessed is false, so the first skill id is
    /// kept.
    /// </summary>
    [PunRPC]
    public void ChainSuccess(int skillID)
    {
        if (BattleSceneCtrl.instance.myPlayer == gameObject)
        {
            status.chainSuccess = true;
            if (!status.chainSuccessed)
            {
                status.chainSuccessed = true;
                status.keepChainSkillId = skillID;
            }
        };
    }

    /// <summary>
    /// Sends the id and payload to the master client only.
    /// </summary>
    protected void SyncRequestMaster(int id, byte[] data)
    {
        RPCManager.RPC(photonView, "SyncRequestMasterSide", PhotonTargets.MasterClient, id, data);

    }


    /// <summary>
    /// Empty here; subclasses handle the reply payload.
    /// </summary>
    [PunRPC]
    protected virtual void SyncResponseClientSide(int id, byte[] data)
    {

    }

    protected virtual void SetupPlayerClientSideAfterExec()
    {
    }

    /// <summary>
    /// Also searches inactive children, and expects statusIcon to contain a LifeMeter.
    /// </summary>
    protected void StartLifeMeterIcon()
    {
        LifeMeter meter = statusIcon.GetComponentInChildren<LifeMeter>(true);
        meter.Complate();
    }
    /// <summary>
    /// Plays only for an actor in the same floor grid cell as the sound listener, or for any actor
    /// when there is no listener. Unknown names and an empty table do nothing; cameraSwingCtrl is
    /// set in Start.
    /// </summary>
    public void CameraSwing(string name)
    {
        if (cameraSwingDict.Count <= 0)
        {
            return;
        }
        if (BattleSceneCtrl.instance.soundListenerTransform != null)
        {
            GridVector2 grid1 = FloorGridUtil.WoldToGrid(BattleSceneCtrl.instance.soundListenerTransform.position);
            GridVector2 grid2 = FloorGridUtil.WoldToGrid(transform.position);
            if (grid1.x != grid2.x || grid1.z != grid2.z)
            {
                return;
            }
        }
        if (cameraSwingDict.ContainsKey(name))
        {
            cameraSwingCtrl.SetCameraSwing(cameraSwingDict[name]);
        }

    }

    /// <summary>
    /// Bit layout of packed hit flags: bits 0–7 condition effect, 8–10 damage SE, 13–20 rotation,
    /// 21–23 damage stage, 24–27 effect type, 28 and 29 SE flags, 30 critical. The fields do not
    /// overlap.
    /// </summary>
    protected readonly static int hitEffectTypeShiftNum = 24;
    protected readonly static int CriticalBit = 1 << 30;//0100 0000 0000 0000 0000 0000 0000 0000 
    protected readonly static int ConditionEffectBit = (1 << 8) - 1;  //00000000 00000000 00000000 11111111
    protected readonly static int SeExplodeBit = 1 << 29;//0010 0000 0000 0000 0000 0000 0000 0000
    protected readonly static int SeExplosionBit = 1 << 28;//0001 0000 0000 0000 0000 0000 0000 0000
    protected readonly static int EffectTypeBit = 15 << 24;//0000 1111 0000 0000 0000 0000 0000 0000


    /// <summary>
    /// Each mask pairs with its shift count: a stage value v from 0 to 7 packs as v &lt;&lt; 21 and
    /// is read back as (flags &amp; DamageStageBit) &gt;&gt; 21, and rotation takes 0 to 255 at
    /// shift 13.
    /// </summary>
    protected readonly static int DamageSEBitNum = 8;
    protected readonly static int DamageSEBit = 7 << 8;
    protected readonly static int DamageStageBit = 7 << 21;
    protected readonly static int DamageStageShiftNum = 21;
    protected readonly static int RotateBit = 255 << 13;
    protected readonly static int RotateShiftNum = 13;
    /// <summary>
    /// ChangeColorWithTarget tints only materials whose shader name is exactly one of these.
    /// </summary>
    private readonly string[] targetShaders = new string[]
    {
		"Custom/AlphafuncCutoutVertexcolorLightonFogoffCullon",
        "Custom/AlphafuncCutoutVertexcolorLightonFogoffCullonDualtex" ,
        "Custom/AlphafuncCutoutVertexcolorLightonFogoffCulloff",
        "Custom/AlphafuncCutoutVertexcolorLightonFogoffCulloffDualtex"
	};

    /// <summary>
    /// Targets hit so far, kept unique and pruned by InflictDamage; this class never clears the
    /// list.
    /// </summary>
    [NonSerialized]
    public List<ActorCtrl> damagedTarget = new List<ActorCtrl>();
}
