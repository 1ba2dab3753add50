/*
 * Runs a building that belongs to the opposing side in a Photon battle: it sets the building's
 * stats, footprint and model, takes hits, and handles its destruction. SetupInstantiationdata
 * reads the spawn data and calls Setup, which loads the server unit info and master data, sets the
 * orientation and grid footprint, and registers a resource entry. Start then uses the floorID and
 * modelObject that Setup assigned. Damage works out a hit on the client that sees it and sends it
 * through DamageBothSide, which every client runs. Only the owning client decides on destruction
 * and broadcasts DestroyRequestClientSide with packed experience data. OnDestroy drops debris,
 * frees the floor grid and removes the unit from the shared battle lists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using ExitGames.Client.Photon;
using System.IO;
using System.Text.RegularExpressions;
using TALDAREN;
using TALDAREN.Network;
using CommonResponse = TALDAREN.Network.CommonResponse;

[RequireComponent(typeof(CharacterStatus))]
[RequireComponent(typeof(PhotonView))]
public class EnemyUnitCtrl : ActorCtrl {
    /// <summary>
    /// Filled with the master's unrotated size_x and size_z in CreateFence; for example, a 2 by 3
    /// building loads "Buildings/Bld_fence_2x3_prefab".
    /// </summary>
    const string fencePathFromat = "Buildings/Bld_fence_{0}x{1}_prefab";

    //Debug
    public string prefabFullPath = null;

    /// <summary>
    /// Taken from the battle controller in Awake; DamageBothSide and GetExp check it for null
    /// before they touch resource data.
    /// </summary>
    protected BattleSceneResources resources = null;
    /// <summary>
    /// Key for this building's entry in the battle resources; it comes from UnitArguments or, if
    /// that is 0, from the digits in the GameObject name.
    /// </summary>
    protected int unitID = 0;
    /// <summary>
    /// Twice the rotated footprint; Setup sets this and sizeZ together, after any 90 degree swap.
    /// </summary>
    protected float sizeX = 0.0f;
    protected float sizeZ = 0.0f;

    protected GameObject effectInstance = null;
    private EffectLoopOnOff effectOnOff = null;
    private Renderer effectRenderer = null;
    private bool effectState = false;
    /// <summary>
    /// The setter changes the renderer only when Start found an EffectLoopOnOff on the target
    /// effect, but it always stores the new state, so the getter reports the requested state even
    /// when there is no effect.
    /// </summary>
    private bool effectSwitch {
        get { return this.effectState; }
        set {
            if( this.effectOnOff != null )
            {
                if( value ) {
                    if( this.effectRenderer.enabled == false ) {
                        this.effectRenderer.enabled = true;
                    }
                } else {
                    if( this.effectRenderer.enabled == true ) {
                        this.effectRenderer.enabled = false;
                    }
                }
            }
            this.effectState = value;
        }
    }

    //Args
    EnemyUnitCtrl.UnitArguments unitArgs;

    /// <summary>
    /// Set from the server's building_id in Setup; DamageBothSide casts it to BrisanixUnitTypes to
    /// choose the resource-gain sound.
    /// </summary>
    public int unitType { get; protected set; }

    bool isReplay = false;

    /// <summary>
    /// Filled from a JSON string at index 0 of the Photon instantiation data.
    /// </summary>
    [System.Serializable]
    public class UnitArguments
    {
        public int unitID = 0;
    }

    /// <summary>
    /// Called with the damage after it is clamped to the remaining HP, not with the raw power.
    /// </summary>
    public delegate void OnGetResource( int damage );

    protected BuildingLevelInfo.Property unitProperty;

    protected GameObject modelObject;

    /// <summary>
    /// Grid origin on the floor; OnDestroy clears the cells from here across the rotated footprint.
    /// </summary>
    protected int floorX;
    protected int floorZ;
    [SerializeField]
    protected int floorID;
    /// <summary>
    /// False means construction is unfinished; CreateFence then adds a fence and sets isFence, and
    /// Start disables this component so Update never runs.
    /// </summary>
    protected bool isBuilt;
    protected bool isFence;
    public BuildingMaster master;
    /// <summary>
    /// Footprint after rotation: equal to the master's size_x and size_z when direction is 0,
    /// swapped otherwise.
    /// </summary>
    private float masterSizeX;
    private float masterSizeZ;
    protected CommonResponse.SubDescription.UnitInfo unitInfo;
    /// <summary>
    /// Seed for localRandom; every client given the same seed in the instantiation data draws the
    /// same sequence from GetRandomRange.
    /// </summary>
    protected int randomSeed;
    protected System.Random localRandom;
    public OnGetResource onGetResource;
    private SEEventReciver seEventReciver;
    private BattleSceneCtrl battleCtrl;
    protected bool isReady;
    /// <summary>
    /// Shared per-floor collider data from the battle controller; keepoutcols are appended to
    /// collist and removed again in OnDestroy.
    /// </summary>
    protected Dictionary<int, BattleSceneCtrl.ColliderInfo> coldic;
    protected List<Collider> collist;
    protected Collider[] keepoutcols;
    protected BattleSceneCtrl.CheckViewObjectInfo checkViewModelInfo;

    public int getBuildingId {
        get { return unitType; }
    }

    /// <summary>
    /// battleCtrl and its resources must exist before any instance wakes, because Awake reads them
    /// with no null check.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        ChangeState( "Waiting" );
        battleCtrl = BattleSceneCtrl.instance;
        resources = battleCtrl.battleResources;

        //EnemyWorker側から位置情報を受け取ることで重くなりたくないため通信しない
        syncPosition = false;

    }

    protected float randomInterval;
    protected override void Start() {
        charaAnimation = GetComponent<CharaAnimation>();
        NetworkInit();

        // Cached once; in replay mode MagicExplosion and Damage send and apply no damage.
        isReplay = GameInfoBrisanix.instance.IsReplay();

        if( status != null ) {
            //人ユニットでなく建物ユニットなのでHITEFFECTは出さない
            status.isType = CommonDefine.UnitType.Institution;
        }

        // A value from 0.1 to 0.2, chosen once per instance.
        randomInterval = UnityEngine.Random.Range( 0.1f, 0.2f );

        //Effect関連
        if( effectPlayer != null )
        {
            // Starts the looping target marker, sizes it to the actor, and keeps its first child's
            // particle renderer, which effectSwitch turns on and off.
            effectInstance = effectPlayer.EffectPlay( "TargetEffect" );
            if( effectInstance != null ) 
            {
                effectOnOff = effectInstance.GetComponent<EffectLoopOnOff>();
                effectOnOff.On();
                var scaler = effectInstance.GetComponentInChildren<ShurikenScaler>();
                scaler.SetScale( status.actorSize );
                effectRenderer = effectInstance.transform.GetChild( 0 ).gameObject.GetComponent<ParticleSystem>().GetComponent<Renderer>();
            }
        }
        // Hides the marker until ToggleTargetEffect flips it on.
        effectSwitch = false;

        hitFlash = this.gameObject.GetComponent<HitFlash>();
        if( hitFlash == null ) {
            hitFlash = gameObject.GetComponentInChildren<HitFlash>();
        }

        //Status Icon
        if( statusIconRoot != null )
        {
            // The status icon and its DamageUI are shared with CharacterStatus, so damage numbers
            // shown by DamageBothSide appear on this icon.
            statusIcon = CanvasManager.instance.CreateStatusIcon( statusIconRoot, status, characterName, CanvasManager.IconType.Institution );
            if( statusIcon != null ) {
                statusIconCtrl = statusIcon.GetComponent<StatusIconCtrl>();
                if( statusIconCtrl != null ) {
                    statusIconCtrl.SetUpRate( statusIconUpRate );
                }
                damageUI = statusIcon.GetComponent<DamageUI>();
                status.damageUI = this.damageUI;
            }
        }
        if( statusIcon != null ) {
            //※ユニットの名前退避
            var texts = statusIcon.GetComponentInChildren<UnityEngine.UI.Text>();
            if( texts != null ) {
                texts.enabled = false;
            }
            StartLifeMeterIcon();
        }

        // Registers the model for floor visibility checks; the callback shows or hides the status
        // icon as the floor object becomes visible or hidden, and it refreshes the icon position
        // before showing it so the icon does not appear at a stale place.
        checkViewModelInfo = battleCtrl.AddCheckViewFloorObject( floorID, this.transform, modelObject,
            this.gameObject, ( BattleSceneCtrl.CheckViewObjectInfo info, bool enable ) => {

                if( statusIcon == null || statusIconCtrl == null ) {
                    return;
                }

                if( enable == true ) {
                    statusIconCtrl.UpdatePos();
                }

                statusIcon.SetActive( enable );

            },
            typeof( RotationFix ),
            typeof( UnityEngine.Animation ),
            typeof( HitFlash ) );

        // Obstacle registration runs only when a NavigationManager exists; otherwise collist and
        // keepoutcols stay null, and OnDestroy skips them.
        if( NavigationManager.instance ) {
            StartCoroutine( this.AddDynamicObstacle() );
        }
        status.SetActorCtrl( this );

        this.seEventReciver = this.GetComponent<SEEventReciver>();
        // Unfinished buildings stop here: with the component disabled, Update and ExecState never
        // run for them.
        if(this.isFence){ base.enabled = false; }
    }

    /// <summary>
    /// AIプランの動的経路生成に使用する障害物情報の構築
    /// </summary>
    IEnumerator AddDynamicObstacle() {

        // Polls once per frame until navigation data is built or the battle times out.
        while( NavigationManager.instance.IsDone == false && battleCtrl.is_timeup == false ) {
            yield return null;
        }

        //リザルトへ
        if( battleCtrl.is_timeup == true ) {
            yield break;
        }

        var keepOutArea = LayerMask.NameToLayer( "KeepOutArea" );
        // Only child colliders on the KeepOutArea layer become dynamic obstacles for the unit's
        // floor.
        this.keepoutcols = System.Array.FindAll( gameObject.GetComponentsInChildren<Collider>(), c => c.gameObject.layer == keepOutArea );
        foreach( var c in keepoutcols ) {
            NavigationManager.instance.AddDynamicObstacle( unitInfo.user_floor_id, c.gameObject, true );
        }

        // Appends to the floor's shared dynamic collider list so collision checks can use one list
        // per floor; buildings without keep-out colliders add nothing.
        if( keepoutcols.Length > 0 ) {

            // 動的障害物コライダーリストを使って高速な衝突判定を行う
            this.coldic = battleCtrl.GetOrAddColliderDictionary( unitInfo.user_floor_id );
            this.collist = battleCtrl.GetOrAddDynamicColliderList( coldic, keepOutArea );
            this.collist.AddRange( keepoutcols );
        }
    }

    /// <summary>
    /// Before the battle starts this does nothing, unless the result screen is already showing, in
    /// which case the building is destroyed.
    /// </summary>
    protected virtual void Update() {
        if( battleCtrl.battleSceneStart == true ) {
            ExecState();
        } else if( battleCtrl.IsResutlVisible == true ) {
            Destroy( this.gameObject );
        }

    }

    /// <summary>
    /// Called from Setup when a prefab path exists. If the model cannot be loaded, a fixed fallback
    /// building prefab is used. A HitArea is added once to a "hit_area" child, searched first under
    /// the model and then under the root, so that hits report to this controller. The fence is
    /// created last.
    /// </summary>
    protected virtual void CreateModel() {

        GameObject modelPrefab = AssetsManager.instance.LoadResourceFromCache<GameObject>( prefabFullPath );
        if( modelPrefab == null ) {
            modelPrefab = AssetsManager.instance.LoadResourceFromCache<GameObject>( "Buildings/Bld_clu_gsw_prefab" );
        }
        modelObject = GameObject.Instantiate( modelPrefab, this.transform.position, this.transform.rotation );
        modelObject.transform.parent = this.gameObject.transform;
        modelObject.transform.localScale = Vector3.one;
        var hit_area = modelObject.transform.FindChild( "hit_area" );
        if( hit_area == null ) {
            hit_area = this.transform.FindChild( "hit_area" );
        }
        if( hit_area != null && hit_area.gameObject.GetComponent<HitArea>() == null ) {
            HitArea hitArea = hit_area.gameObject.AddComponent<HitArea>();
            hitArea.observer = this;
        }
        this.CreateFence();
    }

    /// <summary>
    /// GameObject名に含まれる正規表現で一意に決められたIDを設定する
    /// </summary>
    protected void SetUnitID() {
        // Matches the first "Unit_" in the name; for example, "Unit_42" gives unitID 42. With no
        // match, unitID is left as it was.
        Regex idexp = new Regex( "Unit_(?<id>(\\d+)?)" );
        Match m = idexp.Match( this.gameObject.name );
        if( m.Success ) {
            this.unitID = Int32.Parse( m.Groups[ "id" ].Value );
        }
    }

    public virtual CharacterStatus GetStatus() {
        return status;
    }

    [PunRPC]
    virtual public void DamageBothSide( int viewID, int power, int etc ) {

        //ダメージ量の算出（残HP分以上は減らない
        int damage = power;
        if( status._HP < power ) {
            damage = status._HP;
        }

        //HPをへらす
        status._HP -= damage;

        //時間切れ以降はHPが0になったら時間切れなので壊れないことにしとく
        if( status._HP <= 0 ) {

            if( ( GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.MULTIPLAY
                || GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.REPLAY
                || GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.TUTORIAL_DEFENCE
                ) ) {
                status._HP = 1;
            }

        }

        //ダメージ表示
        bool isCritical;
        Color fontColor;
        // Sound flags packed into etc by Damage, together with the critical bit and the hit effect
        // type.
        int explodeFlag = etc & ActorCtrl.SeExplodeBit;
        int expFlag = etc & ActorCtrl.SeExplosionBit;

        if( (etc & ActorCtrl.CriticalBit) != 0 ) {
            isCritical = true;
            fontColor = Color.yellow;
        } else {
            isCritical = false;
            fontColor = Color.white;
        }
        // The panel shows the requested power, while HP and resources use the clamped damage.
        if( damageUI != null && power != 0 ) {
            damageUI.SetDamagePanel( power, isCritical, fontColor );
        }

        //リソース更新
        CommonResponse.SubDescription.ResourceData resouceStruct = null;
        // Resources are credited only for damage actually dealt, so a hit on a building already at
        // 0 HP gives nothing.
        if( resources != null && damage > 0 ) {
            var result = resources.AddDamage( unitID, damage );

            //UIの更新する。
            var resourceCounter = BattleResourceCounterUIManager.instance;

            resourceCounter.goldCounter.count += result.gold;
            resourceCounter.manaCounter.count += result.mana;
            resourceCounter.darkManaCounter.count += result.darkmana;

            resouceStruct = result;

            onGetResource?.Invoke( damage );
        }

        //被攻撃時エフェクト
        this.HitEffect( resouceStruct );

        //被攻撃時SE
        BattleSEPlayer.instance.SETryPlay( 1169, transform.position );

        //資源獲得SE
        int resourceSE = -1;
        // The gain sound plays only when the building type matches the resource that was actually
        // gained, for example gold from a Mine or GoldVault.
        switch( (BrisanixUnitTypes)unitType ) {
            case BrisanixUnitTypes.Mine:
            case BrisanixUnitTypes.GoldVault:
                if( resouceStruct != null && resouceStruct.gold > 0 ) {
                    resourceSE = 1081;
                }
                break;
            case BrisanixUnitTypes.ManaProcessor:
            case BrisanixUnitTypes.ManaVault:
                if( resouceStruct != null && resouceStruct.mana > 0 ) {
                    resourceSE = 1082;
                }
                break;
            case BrisanixUnitTypes.EqualProcessor:
            case BrisanixUnitTypes.EqualVault:
                if( resouceStruct != null && resouceStruct.darkmana > 0 ) {
                    resourceSE = 1083;
                }
                break;
        }
        if( resourceSE >= 0 ) {
            BattleSEPlayer.instance.SETryPlay( resourceSE, transform.position );
        }

        //破壊された時の処理
        if( status._HP <= 0 ) {
            // Only the owning client resolves the kill and then broadcasts it, so the drop roll
            // happens once.
            if( photonView.isMine ) {
                //被攻撃ユニットが壊された時

                //ユニットを倒してプレイヤー経験値獲得
                PlayerCtrl attacker = null;
                CharacterStatus attackerStatus = null;
                // Finds the attacker's PlayerCtrl by photon view ID; the attacker's status stays
                // null for non-player attackers, and then the base drop rate is used.
                for( int i = 0; i < battleCtrl.GetPlayerListNum(); i++ ) {
                    if( battleCtrl.GetPlayerViewIDFromPlayerList( i ) == viewID ) {
                        attacker = battleCtrl.GetPlayerCtrlFromPlayerList( i );
                        if( attacker != null ) {
                            attackerStatus = attacker.GetComponent<CharacterStatus>();
                            break;
                        }
                    }
                }

                //ユニットを倒してプレイヤー経験値獲得
                MemoryStream mem = new MemoryStream();
                // Writes one record, a user ID string followed by an Int32 of experience; GetExp
                // reads records in this same order.
                using( var bw = new BinaryWriter( mem ) ) {
                    bw.Write( TALDAREN.UserSetting.userID );
                    bw.Write( this.status._exp );
                }
                byte[] data = mem.ToArray();

                //素材ドロップ率
                float dropRate = this.master.drop_rate;
                dropRate = ( attackerStatus != null ) ? attackerStatus.CalcMaterialDropRate( dropRate ) : dropRate;
                float random = UnityEngine.Random.Range( 0f, 1f );
                // A material drops when the rate is at least the roll; for example, a rate of 0.3
                // with a roll of 0.25 drops a material.
                bool mat = ( dropRate >= random );
                if( GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.TESTPLAY
                    || GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.CHALLANGE ) {
                    mat = false;
                }

                // Sent to the other clients, then run locally, so all clients apply the same
                // destruction with the same drop result.
                RPCManager.RPC( photonView, "DestroyRequestClientSide", PhotonTargets.Others, viewID, data, mat );
                this.DestroyRequestClientSide( viewID, data, mat );

                // The network destroy is delayed 0.2 seconds, so the destroy RPC and its effects
                // can play first.
                Invoke( "SelfDestroy", 0.2f );
            }
        }

        if( explodeFlag != 0 ) {
            //爆発ダメージ音
            BattleSEPlayer.instance.SETryPlay( 1255, transform.position );
        } else {
            if( expFlag != 0 ) {
                //拡散ダメージ音
                BattleSEPlayer.instance.SETryPlay( 1256, transform.position );
            }
        }

        //被ダメフラッシュ
        PlayHitFlash();

        //ダメージエフェクト
        int hitEffectType = ( etc & ActorCtrl.EffectTypeBit ) >> ActorCtrl.hitEffectTypeShiftNum;
        if( hitEffect != null ) {
            hitEffect.DamageEffect( viewID, hitEffectType );
        }
    }

    /// <summary>
    /// Skipped for immune units. In replay mode nothing is sent or applied. Otherwise the same
    /// fixed etc value is sent to the other clients and then applied locally.
    /// </summary>
    public void MagicExplosion( int attackerViewID, int power ) {
        //カリスマは魔法爆発無効
        if( status._immune ) {
            return;
        }

        if( this.isReplay == false ) {
            RPCManager.RPC( photonView, "DamageBothSide", PhotonTargets.Others, attackerViewID, power, 131072 );
            this.DamageBothSide( attackerViewID, power, 131072 );
        }

    }

    /// <summary>
    /// Only hits from a controllable player, an Enemy or a RaidBoss are counted. Hate and MP
    /// recovery are applied before the replay and missing photon view checks, so they take effect
    /// even when no damage is sent. The local owner applies damage directly; any other client sends
    /// the RPC to All, so every copy, its own included, runs DamageBothSide once.
    /// </summary>
    public override void Damage( AttackInfo attackInfo ) {

        // 施設と建造物はダメージ無効
        if( idleFlag ) {
            return;
        }

        var pi = attackInfo.attackerStatus.actor?.playerInput;
        var isPlayer = pi != null ? pi.isControllable() : false;

        if( isPlayer
            || attackInfo.attackerStatus.isType == CommonDefine.UnitType.Enemy
            || attackInfo.attackerStatus.isType == CommonDefine.UnitType.RaidBoss ) {

            var result = DamageUtil.CalcDamage( attackInfo, attackInfo.attackerStatus, status );

            status.hitCritical = result.isCritical;
            status.damageStage = result.motion;

            this.seEventReciver.SEPlayStr("damage");
            int hitEffectInfo = 0;
            if( status.hitCritical ) {
                hitEffectInfo |= ActorCtrl.CriticalBit;
                // The camera shakes only when the critical hit came from the local player's own
                // object.
                if( ActorCtrl.cameraSwingCtrl != null
                    && attackInfo.attacker.root.gameObject == sceneCtrl.myPlayer ) {
                    ActorCtrl.cameraSwingCtrl.SetCameraSwing( CameraSwingCtrl.SwingType.Critical );
                }
                attackInfo.hitEffectType = AttackInfo.HitEffectType.Critical;
            }
            if( attackInfo.explodeFlag ) {
                hitEffectInfo |= ActorCtrl.SeExplodeBit;
            }
            attackInfo.attackerStatus.AddHate( attackInfo.hate );
            // MP recovers only on normal attacks, when no skill is executing.
            if( attackInfo.attackerStatus.currentSkillExecuted == null ) {
                attackInfo.attackerStatus.AttackRecoverMP( attackInfo.mpRecoverCorrection );
            }

            if( this.isReplay == false ) {

                var attackerPhotonView = attackInfo.myPhotonView;
                if( attackerPhotonView == null ) {
                    return;
                }

                int viewID = attackerPhotonView.viewID;
                // For enemy attackers, the damage is credited to the enemy's
                // conditionAttackerViewID. This is updated only when exactly one Confusion source
                // is listed; otherwise the earlier value is kept.
                if( attackInfo.attackerStatus.isType == CommonDefine.UnitType.Enemy
                    || attackInfo.attackerStatus.isType == CommonDefine.UnitType.RaidBoss ) {

                    // ヘイト関係のために追加  ダメージ計算計算後
                    EnemyCtrl attackerEnemy = attackInfo.attackerStatus.GetComponent<EnemyCtrl>();
                    if( attackerEnemy != null ) {

                        // 暗示中だったら代入する
                        List<int> conditionAttackerViewIDs = attackInfo.attackerStatus.GetViewIDCondition( CommonDefine.Condition.Confusion );
                        if( conditionAttackerViewIDs != null && conditionAttackerViewIDs.Count == 1 ) {
                            attackerEnemy.conditionAttackerViewID = conditionAttackerViewIDs[ 0 ];
                        }

                        viewID = attackerEnemy.conditionAttackerViewID;

                    }
                }

                //自プレイヤーからのダメージ
                if( viewID == sceneCtrl.myPlayerPhotonView.viewID ) {

                    // MVP加点
                    sceneCtrl.myPlayerStatus.AddMVPPoint( this.status.CalcMVPPointForDamage( result.damage ) );

                    // MVP加点
                    sceneCtrl.myPlayerStatus.MVPUpdateSkillParam( attackInfo.chainInfo.skillKind, attackInfo.chainInfo.skillLevel );

                    if( photonView.isMine == true ) {
                        DamageBothSide( viewID, result.damage, hitEffectInfo );
                    } else {
                        RPCManager.RPC( photonView, "DamageBothSide", PhotonTargets.All, viewID, result.damage, hitEffectInfo );
                    }
                } else {
                    //他プレイヤによるダメージ
                    if( isPlayer == true ) {
                        if( photonView.isMine == true ) {
                            DamageBothSide( viewID, result.damage, hitEffectInfo );
                        } else {
                            RPCManager.RPC( photonView, "DamageBothSide", PhotonTargets.All, viewID, result.damage, hitEffectInfo );
                        }
                    }
                }

                //ダメージを与えた側に、ダメージを与えた時の処理を呼び出す
                if( attackInfo.attackerStatus.actor != null ) {
                    attackInfo.attackerStatus.actor.InflictDamage( this, attackInfo, result );
                }
            }
        }
    }

    /// <summary>
    /// Runs on every client for a destroyed building: it sets HP to 0, plays the break effect and
    /// sound, hands out experience and materials, and makes the local player change target. It then
    /// enters the UnitDestroy state and stops floor visibility tracking; setting the field to null
    /// stops OnDestroy from removing it a second time.
    /// </summary>
    [PunRPC]
    protected void DestroyRequestClientSide( int attackerViewID, byte[] data, bool material )
    {
        status._HP = 0;

        //破壊エフェクト
        BreakEffect();

        //破壊SE
        BattleSEPlayer.instance.SETryPlay( 1170, transform.position );

        //経験値・素材取得
        this.GetExp( data, material );

        //領地の占領ユニットが倒された時のバグ対応
        GameObject my = battleCtrl.myPlayer;
        if( my != null ) {
            PlayerCtrl playerCtrl = my.GetComponent<PlayerCtrl>();
            playerCtrl.ForceTargetChange();
        }

        ChangeState( "UnitDestroy" );

        //check From Anyone
        if( checkViewModelInfo != null ) {
            checkViewModelInfo.Remove();
            checkViewModelInfo = null;
        }
    }

    void UnitDestroyInit() {

    }

    /// <summary>
    /// A building with no resource entry, or with an entry whose resource is null, plays the plain
    /// hit effect. Otherwise gold takes priority over mana, and mana over darkmana. A hit that
    /// gains nothing plays no effect.
    /// </summary>
    private void HitEffect( CommonResponse.SubDescription.ResourceData getResources )
    {
        var effectReciver = GetComponentInChildren<EffectEventReciver>();

        if( effectReciver != null )
        {
            if( !resources.resources.ContainsKey( unitID ) )
            {
                effectReciver.EffectPlay( "HitEffect" );
            }
            else
            {
                var res = resources.resources[ unitID ];

                if( res.resouce == null )
                {
                    effectReciver.EffectPlay( "HitEffect" );
                }
                else if( getResources != null && getResources.gold > 0 )
                {
                    effectReciver.EffectPlay( "GoldEffect" );
                }
                else if( getResources != null && getResources.mana > 0 )
                {
                    effectReciver.EffectPlay( "ManaEffect" );
                }
                else if( getResources != null && getResources.darkmana > 0 )
                {
                    effectReciver.EffectPlay( "EqualEffect" );
                }
            }
        }
    }

    /// <summary>
    /// Flips the target marker; it does nothing when Start created no effect instance.
    /// </summary>
    void ToggleTargetEffect() {

        if( this.effectInstance != null ) {
            if( !this.effectSwitch ) {
                this.effectSwitch = true;
            } else {
                this.effectSwitch = false;
            }
        }
    }

    void BreakEffect() {
        var effectReciver = GetComponentInChildren<EffectEventReciver>();
        if( effectReciver != null ) {
            effectReciver.EffectPlay( "BreakEffect" );
        }
    }

    /// <summary>
    /// Reads (user ID, Int32 experience) records until the end of the stream and keeps the
    /// experience of the local user only. When a material dropped, each listed user with a player
    /// object gets one, up to maxMaterials, plus one after a boss kill. The local user's drop is
    /// stored in droppedMaterial for the debris in OnDestroy. The building is then marked destroyed
    /// in the battle resources, and the experience is added.
    /// </summary>
    void GetExp( byte[] data, bool material ) {

        if( this.resources == null ) {
            return;
        }

        //やられたユニットの取得エリア
        string myUserID = TALDAREN.UserSetting.userID;
        int exp = 0;

        MemoryStream mem = new MemoryStream( data );
        using( var r = new BinaryReader( mem ) ) {
            while( mem.Length > mem.Position ) {
                string userID = r.ReadString();
                if( myUserID == userID ) {
                    exp = r.ReadInt32();
                } else {
                    r.ReadInt32();
                }

                if( material ) {
                    var p = PlayerCtrl.GetPlayerList().Find( c => c.ownerUserId == userID );
                    if( p != null ) {
                        var max = battleCtrl.maxMaterials;

                        //ボス討伐したら素材最大値は＋１つ
                        if( battleCtrl.bossKilled ) {
                            max += 1;
                        }

                        if( p.materials < max ) {
                            p.materials++;
                            if( userID == myUserID ) {
                                droppedMaterial = true;
                            }
                        }

                    }
                }
            }
        }
        var resources = battleCtrl.battleResources;
        resources.UnitDestroy( unitID, true );
        resources.playerExp += exp;
    }

    /// <summary>
    /// The existing comment covers this: it clears the RPCs of interest group 0.
    /// </summary>
    protected virtual void UnitDestroy() {

        //RPC履歴を対象の物だけクリアする
        PhotonNetwork.RemoveRPCsInGroup( 0 );
    }

    /// <summary>
    /// Called by name through Invoke from DamageBothSide.
    /// </summary>
    void SelfDestroy() {
        RPCManager.Destroy( gameObject );
    }

    private bool droppedMaterial = false;

    /// <summary>
    /// Skipped while the application is quitting. If Setup never set master, it is looked up again
    /// from unitInfo.
    /// </summary>
    protected virtual void OnDestroy() {

        // アプリケーション終了時は何もしない
        if( GameInfoBrisanix.instance.applicationQuitProcess ) {
            return;
        }

        if( master == null ) {
            master = Worker.WorkerMasterData.instance.buildingMaster[ unitInfo.building_id ];
        }
        // Debris and grid release happen only when HP is 0 or less, so removal by other paths,
        // such as the result screen, leaves the grid alone.
        if( status._HP <= 0 ) {

            //Add Falling Action
            DebriManagerForBattleScene.DebriDesc desc = new DebriManagerForBattleScene.DebriDesc();
            desc.position = transform.position;
            desc.rotation = transform.rotation;
            desc.scale = transform.localScale;
            desc.droppedMaterial = droppedMaterial;

            desc.sizeX = master.size_x;
            desc.sizeZ = master.size_z;
            desc.floorID = floorID;
            desc.x = floorX;
            desc.z = floorZ;
            desc.rotX = (int)masterSizeX;
            desc.rotZ = (int)masterSizeZ;
            desc.unitName = name;
            DebriManagerForBattleScene.instance.Add( desc );

            ////UnitRoot破壊時にグリッドを開放する
            for( int lx = 0; lx < masterSizeX; lx++ ) {
                for( int lz = 0; lz < masterSizeZ; lz++ ) {
                    battleCtrl.UpdateFloorGrid( floorID, floorX + lx, floorZ + lz, 0 );
                }
            }

        }

        if( battleCtrl.ContainRankingUnit( this ) == true ) {
            battleCtrl.RemoveRankingUnit( this );
            BattleRankWatcher.instance.UpdateRank();
        }
        if( battleCtrl.ContainTargetableUnit( this ) == true ) {
            battleCtrl.RemoveTargetableUnit( this );
        }
        battleCtrl.allUnits.Remove( this );

        if( statusIconCtrl != null ) {
            statusIconCtrl.ResetGameObject();
        }

        //check From Anyone
        if( checkViewModelInfo != null ) {
            checkViewModelInfo.Remove();
            checkViewModelInfo = null;
        }

        // Takes this building's keep-out colliders back out of the floor's shared list.
        if( this.collist != null&& this.keepoutcols!=null) {
            foreach( var c in this.keepoutcols ) {
                this.collist.Remove( c );
            }
        }
    }

    void WaitingInit() {
    }

    void Waiting() {
    }

    /// <summary>
    /// While true, Damage ignores every hit.
    /// </summary>
    protected bool idleFlag = false;
    public void SetIdle( bool idle ) {
        this.idleFlag = idle;
    }

    /// <summary>
    /// Positions in photonView.instantiationData: JSON arguments, random seed, then max HP.
    /// </summary>
    private enum InstantiationEnum {
        STATUS = 0,
        RANDOM,
        MAXHP
    }

    /// <summary>
    /// With no instantiation data nothing is set up, and localRandom stays null. With one element,
    /// the seed falls back to the current millisecond, from 0 to 999. Setup runs only when index 0
    /// holds a JSON string. A third element overrides max HP, and HP is set to full. The unit is
    /// added to allUnits at most once.
    /// </summary>
    protected virtual void SetupInstantiationdata() {

        //プレイヤー以外のときは何もしない
        if( photonView.instantiationData == null ) {
            return;
        }

        if( photonView.instantiationData.Length > 1 ) {
            //ランダムを代入
            randomSeed = Convert.ToInt32( photonView.instantiationData.GetValue( (int)InstantiationEnum.RANDOM ) );
        } else {
            randomSeed = System.DateTime.Now.Millisecond;
        }
        localRandom = new System.Random( randomSeed );

        //通信データから情報を代入
        if( photonView.instantiationData.Length > 0 && photonView.instantiationData[ 0 ].GetType() == typeof( string ) ) {
            //AIからの移植分
            string str = photonView.instantiationData.GetValue( (int)InstantiationEnum.STATUS ) as string;
            this.unitArgs = JsonUtility.FromJson<UnitArguments>( str );
        }

        //HPのパラメータ代入を上書き
        if( photonView.instantiationData.Length > 2 ) {
            status._MaxHP = Convert.ToInt32( photonView.instantiationData.GetValue( 2 ) );
            status._HP = status._MaxHP;
        }

        if( unitArgs != null ) {
            Setup( unitArgs );
            unitArgs = null;
        }

        if( this.battleCtrl.allUnits.Contains( this ) == false ) {
            this.battleCtrl.allUnits.Add( this );
        }
    }

    /// <summary>
    /// Marks the status as a building in every network setup path; Start sets the same type again.
    /// </summary>
    protected override void NetworkInit() {
        base.NetworkInit();

        // 施設として扱う
        status.isType = CommonDefine.UnitType.Institution;
    }

    /// <summary>
    /// Uses args.unitID, or the number in the GameObject name when that is 0, to fetch unitInfo and
    /// the building master. Level info falls back to the first entry when the level is beyond the
    /// table; for example, level 3 with 5 entries uses index 2, and level 7 uses index 0.
    /// </summary>
    protected virtual void Setup( UnitArguments args ) {
        //unitsArgsのunitIDを代入
        if( args.unitID != 0 ) {
            this.unitID = args.unitID;
        } else {
            //unitIDを取得
            SetUnitID();
        }

        this.unitInfo = GameInfoBrisanix.instance.GetUnit( this.unitID );
        //マスター情報
        var masterData = Worker.WorkerMasterData.instance;
        this.master = masterData.buildingMaster[ this.unitInfo.building_id ];
        //ユニット立ち上げ時の施設情報
        status.level = unitInfo.level;
        var levelInfo = ( master.level_info.Length >= status.level ) ?
            this.master.level_info[ status.level - 1 ] :
            this.master.level_info[ 0 ];

        unitProperty = levelInfo.property;
        status._exp = Convert.ToInt32( unitProperty.exp );
        status._Power = Convert.ToInt32( unitProperty.damage );
        // Buildings with no direct damage use their damage-over-time value as power.
        if( status._Power <= 0 ) {
            status._Power = Convert.ToInt32( unitProperty.damage_per_time );
        }
        status._defence = Convert.ToInt32( unitProperty.defence );

        this.isBuilt = unitInfo.is_build_end;
        this.unitType = unitInfo.building_id;
        this.floorX = unitInfo.x;
        this.floorZ = unitInfo.z;
        this.floorID = unitInfo.user_floor_id;
        this.startFloorID = this.floorID;

        // Only breakable buildings become attack targets and are counted in the ranking.
        if( this.master.breakable == 1 ) {
            tag = "TargetableUnit";

            this.battleCtrl.AddTargetableUnit( this, this.status );
            this.battleCtrl.AddRankingUnit( this );
        }

        // 配置済みのユニットの場合は回転後の情報で上書きしておく
        if( this.unitInfo.direction == 0 ) {
            this.masterSizeX = master.size_x;
            this.masterSizeZ = master.size_z;
        } else {
            var baseposition = new Vector3(
                this.transform.position.x - master.size_x, this.transform.position.y, this.transform.position.z - master.size_z );
            this.masterSizeX = master.size_z;
            this.masterSizeZ = master.size_x;
            this.transform.localScale = new Vector3( -this.transform.localScale.x, this.transform.localScale.y, this.transform.localScale.z );
            this.transform.localRotation = Quaternion.Euler( this.transform.localRotation.x, -90f, this.transform.localRotation.z );
            this.transform.position = new Vector3(
                baseposition.x + this.masterSizeX, baseposition.y, baseposition.z + this.masterSizeZ );
        }

        sizeX = this.masterSizeX*2;
        sizeZ = this.masterSizeZ*2;

        // Only objects named with the "Unit_" prefix get a resource entry, which holds HP,
        // resources, garrisoned monsters and a summoned guild enemy.
        if( this.gameObject.name.StartsWith( "Unit_" ) ) {
            BattleSceneResources.ResourceElement resource = new BattleSceneResources.ResourceElement();

            resource.accumlativeDamage = 0;
            resource.maxHp = status._MaxHP;
            resource.hp = status._HP;
            resource.broken = false;
            resource.resouce = this.unitInfo.resources;

            if( this.unitInfo.monsters == null ) {
                resource.monsters = new BattleSceneResources.BattleResourceMonster[ 0 ];
            } else {
                resource.monsters = new BattleSceneResources.BattleResourceMonster[ this.unitInfo.monsters.Length ];
                for( int i = 0; i < this.unitInfo.monsters.Length; i++ ) {
                    resource.monsters[ i ] = new BattleSceneResources.BattleResourceMonster();
                    var monster = resource.monsters[ i ];
                    var info = this.unitInfo.monsters[ i ];
                    monster.lv = info.lv;
                    monster.monster_id = info.monster_id;
                    monster.num = info.num;
                    monster.killed = 0;
                }
            }

            if( this.unitInfo.summon_player_status != null ) {
                resource.guildEnemy = new BattleSceneResources.BattleResourceGuildEnemy();
                var guildEnemy = resource.guildEnemy;
                var info = this.unitInfo.summon_player_status;
                guildEnemy.equipments = info.equipments;
                guildEnemy.figure = info.figure;
                guildEnemy.status = info.status;
                guildEnemy.name = info.name;
                guildEnemy.killed = 0;
            }

            battleCtrl.battleResources.SetResoruces( unitID, resource );
        }

        //各ユニットに対応したプレハブに変更する
        if( !string.IsNullOrEmpty( master.prefabs ) ) {
            // Replaces "[level]" in the master prefab name with a two-digit level; for example,
            // level 3 gives "03".
            prefabFullPath = string.Format( "Buildings/{0}", master.prefabs.Replace( "[level]", string.Format( "{0:00}", this.unitInfo.level ) ) );
        } else {
            prefabFullPath = string.Empty;
        }

        //ユニットを生成する処理
        if( prefabFullPath != string.Empty ) {
            CreateModel();
        }
    }

    //HP、攻撃力、防御力
    public void StatusSetup() {
        float bonusHP = 0f, bonusAttack = 0f;
        float tmpDefence = 0f, tmpCritical = 0;

        var basicId = this.battleCtrl.GetBalanceCoefficientBasicId();
        if( this.status != null && Worker.WorkerMasterData.instance.balanceCoefficientMaster.ContainsKey( basicId ) ) {
            var basicMaster = Worker.WorkerMasterData.instance.balanceCoefficientMaster[ basicId ];

            int balanceId = GameInfoBrisanix.instance.GetBalanceID();
            BalanceCoefficientMaster balanceMaster;
            if( Worker.WorkerMasterData.instance.balanceCoefficientMaster.ContainsKey( balanceId ) ) {
                balanceMaster = Worker.WorkerMasterData.instance.balanceCoefficientMaster[ balanceId ];
            } else {
                balanceMaster = new BalanceCoefficientMaster();
            }

            var total = basicMaster + balanceMaster;

            //ボスボーナスとはタイプで防御力アップ
            tmpDefence += this.battleCtrl.GetBossBonusParameter( CommonDefine.BonusParam.AllUnitDefenseUp );

            if( this.status.strengthenUnit == true ) {
                bonusHP += total.maxhp_strength_building;
                tmpDefence += total.def_strength_building;
                //ボスボーナスとはタイプで防御力アップ
                tmpDefence += this.battleCtrl.GetBossBonusParameter( CommonDefine.BonusParam.StrengthenUnitDefenseUp );
            } else if( this.status.productionUnit == true ) {
                bonusHP += total.maxhp_product_building;
                tmpDefence += total.def_product_building;
                //ボスボーナスとはタイプで防御力アップ
                tmpDefence += this.battleCtrl.GetBossBonusParameter( CommonDefine.BonusParam.ProductionUnitDefenseUp );
            } else if( this.status.defenseUnit == true ) {
                bonusHP = total.maxhp_defence_building;
                bonusAttack += total.pow_defence_building;
                tmpDefence += total.def_defence_building;
                //ボスボーナスとはタイプで防御力アップ
                tmpDefence += this.battleCtrl.GetBossBonusParameter( CommonDefine.BonusParam.DefenseUnitDefenseUp );
                bonusAttack += this.battleCtrl.GetBossBonusParameter( CommonDefine.BonusParam.DefenseUnitAttackUp );

                tmpCritical += total.critical_defence_building;
            }

            if( GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.TESTPLAY
                || GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.CHALLANGE ) {
                status._MaxHP = ( status._MaxHP * ( bonusHP + 1 ) ).ToInt();
            }

            status._Power = ( status._Power * ( bonusAttack + 1 ) ).ToInt();
            status._defence = ( status._defence * ( tmpDefence + 1 ) ).ToInt();
            status.criticalRate = status.criticalRate + tmpCritical;
            status._HP = status._MaxHP;
        }
    }

    /// <summary>
    /// Runs only for unfinished buildings. isFence is set even when no fence prefab exists for the
    /// size, so Start still disables the component.
    /// </summary>
    protected virtual void CreateFence() {
        //アセットが無い場合は作成スキップ
        if( !this.isBuilt ) {
            string fencePath = string.Format( fencePathFromat, master.size_x, master.size_z );
            var fenceRes = AssetsManager.instance.LoadResourceFromCache<GameObject>( fencePath );

            GameObject fencePrefab = null;
            if( fenceRes != null ) {
                fencePrefab = fenceRes;

                var obj = GameObject.Instantiate( fencePrefab, this.transform.position, this.transform.rotation );
                obj.transform.parent = this.transform;
                obj.transform.localScale = new Vector3( 1f, 1f, 1f );
            }

            this.isFence = true;
        }
    }

    /// <summary>
    /// GridMatrix用のフロアIDを参照する
    /// </summary>
    /// <returns>グリッド配置用フロアID</returns>
    public override int GetFloorID() {
        return this.floorID;
    }

    /// <summary>
    /// リザルト表示用ユニットID
    /// </summary>
    /// <returns>ユニットID</returns>
    public int GetUnitID() {
        return this.unitID;
    }

    /// <summary>
    /// Returns min + NextDouble * (max - min); for example, min 2, max 5 and a draw of 0.5 give
    /// 3.5. This needs localRandom from SetupInstantiationdata.
    /// </summary>
    public float GetRandomRange( float min, float max ) {

        //なんかheigtが０になるから長さを足して0から動くようにする
        //０設定ならtransform位置ちょうどになる。負数なら変わる
        float length = max - min;
        return Convert.ToSingle( localRandom.NextDouble() ) * length + min;
    }

    public CommonResponse.SubDescription.UnitInfo GetUnitInfo() {
        return this.unitInfo;
    }

    /// <summary>
    /// 脅威を与えるプレイヤーが一人でもフロアにいるか
    /// </summary>
    protected bool UpdateEnabled() {
        //脅威を与えるユニットもしくはプレイヤーが存在するか
        if( this.battleCtrl.SearchPlayer( this.floorID ) != null ) {
            return true;
        }
        return false;
    }
}
