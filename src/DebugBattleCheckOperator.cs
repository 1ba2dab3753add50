/*
 * Runs a debug battle-check scene. Start waits for a sibling DebugBattleCheckInitializer, loads
 * the saved face and equipment from PlayerPrefs, fills default skill slots and pushes a built
 * status to BattlePlayerStatus. The spawn methods replace the one current character (player,
 * pixie, monster or raid boss) or the one defensive unit, place it at generatePosition and aim the
 * trace camera at it. They also rewrite BattleSceneCtrl singleton fields so battle code treats the
 * spawned object as the local player. Update maps Escape and Backspace to the GUI and the mouse
 * wheel to camera zoom, and the nested static class persists equipment and figure choices.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameServer.Protocol;
using TALDAREN;
using System.IO;
using TALDAREN.Logic;
using TALDAREN.Network;
using TALDAREN.Network.CommonResponse;
using TALDAREN.Network.CommonResponse.SubDescription;
using Worker;
using UnityEngine.UI;
using Photon;
using Newtonsoft.Json;

/// <summary>
/// デバッグバトルチェック動作制御クラス
/// </summary>
[RequireComponent(typeof(EnemyGen))]
[RequireComponent(typeof(PlayerGen))]
public class DebugBattleCheckOperator : SingletonMonoBehaviour<DebugBattleCheckOperator>
{
    /// <summary>
    /// デバッグ用オブジェクトのユニットID
    /// </summary>
    private const int OBJECT_UNIT_ID = 1;
    /// <summary>
    /// プレイヤー専用カメラ
    /// </summary>
    [SerializeField]
    private QuaterViewCamera m_PlayerTraceCamera;
    /// <summary>
    /// GUI
    /// </summary>
    [SerializeField]
    private DebugBattleCheckGUI m_DebugBattleCheckGUI;
    /// <summary>
    /// ユニット格納フォルダ
    /// </summary>
    [SerializeField]
    private GameObject m_UnitFolder;
    /// <summary>
    /// 3Dの背景となるオブジェクト（マップの雲と床）
    /// </summary>
    [SerializeField]
    private GameObject[] m_3DBackgroundObjects;
    /// <summary>
    /// プレイヤー生成クラス
    /// </summary>
    private PlayerGen m_PlayerGen;
    /// <summary>
    /// エネミー生成クラス
    /// </summary>
    private EnemyGen m_EnemyGen;
    /// <summary>
    /// Taken from the trace camera's object at the very end of Start, so it stays null while Start
    /// waits for the initializer; until then Update skips wheel zoom and the camera property
    /// returns null.
    /// </summary>
    private Camera m_CachedCamera;
    /// <summary>
    /// 出現座標
    /// </summary>
    private Vector3 m_GeneratePosition = new Vector3(192.0f, 0.05f, 192.0f);
    /// <summary>
    /// 装備
    /// </summary>
    private PlayerGen.EquipmentsDesc m_EquipmentsDesc = new PlayerGen.EquipmentsDesc();
    /// <summary>
    /// 顔設定
    /// </summary>
    private Figure m_Figure = new Figure();
    /// <summary>
    /// パッシブスキル
    /// </summary>
    private Skills[] m_PassiveSkills = new Skills[4];
    /// <summary>
    /// アクティブスキル
    /// </summary>
    private Skills[] m_ActiveSkills = new Skills[4];
    /// <summary>
    /// プレイヤー情報を取得
    /// </summary>
    public GameObject targetCharacter { get; private set; }
    /// <summary>
    /// オブジェクト情報を取得
    /// </summary>
    public GameObject targetObject { get; private set; }
    /// <summary>
    /// プレイヤー追跡カメラ取得
    /// </summary>
    public QuaterViewCamera qvc { get { return m_PlayerTraceCamera; } }
    /// <summary>
    /// カメラ取得
    /// </summary>
    public Camera camera { get { return m_CachedCamera; } }
    /// <summary>
    /// GUI取得
    /// </summary>
    public DebugBattleCheckGUI gui { get { return m_DebugBattleCheckGUI; } }
    /// <summary>
    /// 装備取得
    /// </summary>
    public PlayerGen.EquipmentsDesc equipments { get { return m_EquipmentsDesc; } }
    /// <summary>
    /// 顔設定取得
    /// </summary>
    public Figure figure { get { return m_Figure; } }
    /// <summary>
    /// エネミー生成先座標取得
    /// </summary>
    public Vector3 enemyGenPosition { get; private set; }
    /// <summary>
    /// キャ座標取得/座標設定
    /// </summary>
    public Vector3 generatePosition
    {
        // Returns the stored value, which already includes the setter's height lift.
        get { return m_GeneratePosition; }
        // Adds 0.05 to y, matching the default's height, so a value of (100, 0, 50) is stored as
        // (100, 0.05, 50); reading the property and writing it back lifts it by another 0.05 each
        // time.
        set { m_GeneratePosition = value + new Vector3(0.0f, 0.05f, 0.0f); }
    }
    /// <summary>
    /// プレイヤー生成クラスを取得
    /// </summary>
    private PlayerGen playerGen { get { return m_PlayerGen ?? (m_PlayerGen = GetComponent<PlayerGen>()); } }
    /// <summary>
    /// エネミー生成クラスを取得
    /// </summary>
    private EnemyGen enemyGen { get { return m_EnemyGen ?? (m_EnemyGen = GetComponent<EnemyGen>()); } }
    /// <summary>
    /// スタート
    /// </summary>
    private IEnumerator Start()
    {
        //コンポーネント停止
        playerGen.enabled = false;
        // Both generators are disabled so their per-frame Unity callbacks do not run; spawning
        // happens only through the explicit calls in this class.
        enemyGen.enabled = false;

        //Singletonのデータを操作中の物で書き換える
        BattleSceneCtrl.instance.myPlayer = gameObject;
        // Until a character exists this object stands in as player and sound listener;
        // DestroyCharacter restores these same two values after each removal.
        BattleSceneCtrl.instance.soundListenerTransform = transform;

        //初期化
        DebugBattleCheckInitializer initializer = GetComponent<DebugBattleCheckInitializer>();
        // Without an initializer the coroutine ends here, so skills, saved settings, the status,
        // GUI callbacks and m_CachedCamera are not set up.
        if (null == initializer) { yield break; }
        // Polls once per frame until the initializer reports completion, because all the setup
        // below runs only after that.
        while (!initializer.isInitialized) { yield return null; }

        //シーン前の情報に応じて初期化
        m_Figure = PlayerPrefsDebugBattleCheck.LoadFigure();
        {
            // Slot 0 gets id 110101 and the other three get 0, all at level 1; each id is also
            // handed to PadInputController for the button with the same slot index.
            for (int i = 0; i < m_ActiveSkills.Length; i++)
            {
                var skill = m_ActiveSkills[i] = new Skills();
                skill.id = (i == 0) ? 110101 : 0;
                skill.lv = 1;

                PadInputController.instance.SetSkillButton(i, skill.id);
            }
        }
        {
            // All four passive slots get the same id at level 1.
            for (int i = 0; i < m_PassiveSkills.Length; i++)
            {
                var skill = m_PassiveSkills[i] = new Skills();
                skill.id = 210101;
                skill.lv = 1;
            }
        }
        // Equipment is loaded after the skill arrays are filled because SetupPlayerStatus below
        // needs all of them.
        m_EquipmentsDesc = PlayerPrefsDebugBattleCheck.LoadEquipment();

        // The same rebuild is repeated by SetupPlayerEquipments and SetupPlayerFigure, so the
        // status follows each saved change.
        SetupPlayerStatus(m_EquipmentsDesc, m_Figure, m_PassiveSkills, m_ActiveSkills);

        //コールバックを登録
        if (null != m_DebugBattleCheckGUI)
        {
            // Both GUI buttons route to the same actions as the Escape and Backspace keys in
            // Update.
            m_DebugBattleCheckGUI.SetVisibleButtonOnClickEvent(OnClickVisibleButton);
            m_DebugBattleCheckGUI.SetBackButtonOnClickEvent(OnClickBackButton);
        }

        //カメラ
        m_CachedCamera = m_PlayerTraceCamera.GetComponent<Camera>();
    }
    /// <summary>
    /// 更新
    /// </summary>
    private void Update()
    {
        // Without a GUI no input is handled at all, including the wheel zoom further down.
        if (null == m_DebugBattleCheckGUI) { return; }

        //エスケープで表示・非表示切替
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (m_DebugBattleCheckGUI.isVisible)
            {
                m_DebugBattleCheckGUI.Hide();
            }
            else
            {
                m_DebugBattleCheckGUI.Show();
            }
        }

        //BackSpaceで階層移動
        if (Input.GetKeyDown(KeyCode.Backspace)) { m_DebugBattleCheckGUI.BackPage(); }

        //マウスホイール
        if (null != m_CachedCamera)
        {
            // The wheel axis is doubled, so a reading of 0.1 changes size or field of view by 0.2;
            // a positive reading makes them smaller and a negative one larger.
            var axis = Input.GetAxis("Mouse ScrollWheel") * 2.0f;

            // An orthographic camera zooms by orthographicSize; a perspective one changes
            // fieldOfView, and only when a QuaterViewCamera is assigned.
            if (m_CachedCamera.orthographic)
            {
                //平行投影の場合は拡大縮小
                m_CachedCamera.orthographicSize -= axis;
            }
            else
            {
                //QVCがある場合
                if (null != qvc)
                {
                    //QVCの場合はズームアップ、ズームダウン
                    m_CachedCamera.fieldOfView -= axis;
                }
            }
        }
    }
    /// <summary>
    /// プレイヤー生成
    /// </summary>
    /// <returns>成功:true 失敗:false</returns>
    public bool InstantiatePlayer()
    {
        // The previous character is removed first, which deregisters its PlayerCtrl and resets
        // BattleSceneCtrl, so only one target character exists at a time.
        DestroyCharacter(targetCharacter);

        // Clears any position cached by SetEnemyGeneratePosition; each of the three spawn methods
        // does the same.
        enemyGenPosition = Vector3.zero;

        // The player spawns at generatePosition, which already carries the 0.05 height lift.
        playerGen.charaPosition = generatePosition;
        //一般プレイヤーを表示
        try
        {
            // Any exception from SpawnMyPlayer is discarded; success is judged instead by whether
            // playerGen.playerCtrl and its gameObject exist afterwards.
            playerGen.SpawnMyPlayer(OBJECT_UNIT_ID, m_EquipmentsDesc, m_Figure, m_PassiveSkills, false);
        }
        catch { }

        PlayerCtrl playerCtrl = playerGen.playerCtrl;
        // On failure false is returned, but the earlier character has already been destroyed by
        // this point.
        if (null == playerCtrl || null == playerCtrl.gameObject) { return false; }

        // Passes the id and level of all four active slots, so m_ActiveSkills must have been
        // filled by Start.
        playerCtrl.SetupActiveSkillClientSide(m_ActiveSkills[0].id, m_ActiveSkills[0].lv, m_ActiveSkills[1].id, m_ActiveSkills[1].lv, m_ActiveSkills[2].id, m_ActiveSkills[2].lv, m_ActiveSkills[3].id, m_ActiveSkills[3].lv);
        playerCtrl.enabled = true;
        // Input comes from the shared PadInputController singleton, which Start already loaded
        // with the skill button ids.
        playerCtrl.playerInput = PadInputController.instance;

        //移動制御
        var move = playerGen.characterMove;
        if (null != move) { move.enabled = true; }

        // Sets the pad controller's maximum HP to 99999, matching the 99999 MP given in
        // SetupPlayerStatus.
        if (null != PadInputController.instance) { PadInputController.instance.SetMaxHp(99999); }

        //Singletonのデータを書き換える
        BattleSceneCtrl.instance.myPlayer = playerCtrl.gameObject;
        // These assignments make the spawned player the local player for battle code;
        // DestroyCharacter clears them again on the next removal.
        BattleSceneCtrl.instance.myPlayerCtrl = playerCtrl;
        // Status and PhotonView are read from the same object, so either can be null if the
        // spawned player lacks that component.
        BattleSceneCtrl.instance.myPlayerStatus = playerCtrl.GetComponent<CharacterStatus>();
        BattleSceneCtrl.instance.myPlayerPhotonView = playerCtrl.GetComponent<PhotonView>();
        // The sound listener follows the character so audio is heard from its position.
        BattleSceneCtrl.instance.soundListenerTransform = playerCtrl.transform;

        // targetCharacter is what the next DestroyCharacter call removes.
        targetCharacter = playerCtrl.gameObject;
        //ヒットエリア生成
        var hitCollider = targetCharacter.GetComponentInChildren<CapsuleCollider>();
        // Only the first CapsuleCollider found among the object and its children is enabled.
        if (null != hitCollider) { hitCollider.enabled = true; }

        //カメラ追従
        if (null != m_PlayerTraceCamera) { m_PlayerTraceCamera.SetLookTarget(targetCharacter.transform); }

        //ドラッグ回転
        if (null == targetCharacter.GetComponent<DebugBattleDragRotator>())
        {
            // The rotator is added with its own default flags, unlike the monster and boss paths,
            // which set move and rotate flags.
            targetCharacter.AddComponent<DebugBattleDragRotator>();
        }

        //CanvasManagerのリストを空にしておく
        if (null != CanvasManager.instance)
        {
            // Each status icon object is destroyed and the list cleared, so no icons from the
            // previous character remain.
            foreach (var icon in CanvasManager.instance.statusIconList) { Destroy(icon.gameObject); }
            CanvasManager.instance.statusIconList.Clear();
        }

        return true;
    }
    /// <summary>
    /// エネミー生成
    /// </summary>
    /// <param name="initial">イニシャル</param>
    /// <param name="lv">レベル</param>
    /// <returns>成功:true 失敗:false</returns>
    public bool InstantiateEnemy(string initial, int lv)
    {
        // Same reset as InstantiatePlayer: one character at a time, and cached enemy position
        // cleared.
        DestroyCharacter(targetCharacter);

        enemyGenPosition = Vector3.zero;

        var pos = generatePosition;

        // Only the initial "pxi" takes the pixie prefab path; every other initial is passed to
        // EnemyGen.SpawnEnemy.
        bool isPixie = "pxi" == initial;
        if (isPixie)
        {//ピクシー
            const string PREFAB_NAME = "Monsters/Mst_pxi";
            // Loaded through the asset cache and instantiated without a parent, so the local
            // transform values below are world values.
            GameObject newPlayer = GameObject.Instantiate(AssetsManager.instance.LoadResourceFromCache<GameObject>(PREFAB_NAME));
            if (null == newPlayer) return false;

            //親はnull
            newPlayer.name = "pixie";
            // With no parent, setting localPosition places the pixie directly at the world
            // position.
            newPlayer.transform.localPosition = pos;
            newPlayer.transform.localScale = Vector3.one;
            newPlayer.transform.localRotation = Quaternion.identity;

            //PixieConstructorControllerを取得、存在すれば停止する
            var obj = newPlayer.GetComponent<PixieConstructorController>();
            // The constructor controller is disabled if present, leaving the pixie driven by the
            // components added below.
            if (null != obj) { obj.enabled = false; }
            // The pixie then gets a CharacterController centred one unit up and a CharacterMove
            // with walk speed 10, so it can be moved; its drag rotator below is the only one that
            // allows moving.
            targetCharacter = newPlayer;

            //コリジョンをつける
            targetCharacter.AddComponent<CharacterController>().center = new Vector3(0.0f, 1.0f, 0.0f);
            //移動スクリプトもつける
            targetCharacter.AddComponent<CharacterMove>().walkSpeed = 10.0f;
        }
        else
        {//一般モンスター
            // Clearing visibleEnemy first lets the null check after SpawnEnemy detect a failed
            // spawn instead of seeing the previous enemy.
            enemyGen.visibleEnemy = null;

            // EnemyGen decides the prefab from the initial and the level; the result is read back
            // through visibleEnemy.
            enemyGen.SpawnEnemy(initial, lv);
            if (null == enemyGen.visibleEnemy) { return false; }
            // The enemy is moved to generatePosition after spawning.
            enemyGen.visibleEnemy.transform.localPosition = pos;
            // SkillBase and CharacterStatus are read from the root object only.
            SkillBase skill = enemyGen.visibleEnemy.GetComponent<SkillBase>();
            CharacterStatus state = enemyGen.visibleEnemy.GetComponent<CharacterStatus>();

            // includeInactive is true, so inactive attack areas are also bound to the enemy's
            // status.
            var attackAreaScripts = enemyGen.visibleEnemy.GetComponentsInChildren<AttackArea>(true);
            //攻撃エリアスクリプトにキャラクターステータスのセットをする
            foreach (var area in attackAreaScripts)
            {
                // Each attack area gets the same CharacterStatus, which may be null if the root
                // has none.
                area.status = state;
            }

            // Only when a status exists: the current executed skill is set to the enemy's
            // SkillBase with two zero arguments, and the parameters of its first skill are fetched
            // at the requested level, which assumes the SkillBase exists and has at least one
            // entry.
            if (null != state)
            {
                state.currentSkillExecuted = new CharacterStatus.Skill(skill, 0, 0);
                skill.GetSkillParam(skill.skills[0].id, lv);
            }

            // The enemy becomes the local player and sound listener, but InstatiateFireTraget
            // further down replaces the player fields with the dummy target, leaving only the
            // sound listener on the enemy.
            BattleSceneCtrl.instance.myPlayer = enemyGen.visibleEnemy;
            BattleSceneCtrl.instance.soundListenerTransform = enemyGen.visibleEnemy.transform;
            targetCharacter = enemyGen.visibleEnemy;


            //プレイヤー追加
            if (null == targetCharacter.GetComponent<PlayerCtrl>())
            {
                // A PlayerCtrl is added only when missing; if it cannot be set up the catch below
                // removes it again, leaving the enemy without one.
                var ctrl = targetCharacter.AddComponent<PlayerCtrl>();
                try
                {
                    ctrl.SetupActiveSkillClientSide(m_ActiveSkills[0].id, m_ActiveSkills[0].lv, m_ActiveSkills[1].id, m_ActiveSkills[1].lv, m_ActiveSkills[2].id, m_ActiveSkills[2].lv, m_ActiveSkills[3].id, m_ActiveSkills[3].lv);
                    ctrl.arm = targetCharacter.GetComponent<Arm>();
                    // A missing Arm is turned into an exception so the same catch removes the
                    // added controller.
                    if (null == ctrl.arm) { throw new System.NullReferenceException(); }
                    ctrl.enabled = true;
                }
                catch (System.Exception)
                {
                    // Destroy on a component removes it at the end of the frame; the GameObject
                    // itself stays.
                    Destroy(ctrl);
                }
            }
        }

        //レイヤー設定
        DebugBattleCheckUtility.SetLayer(targetCharacter, LayerMask.NameToLayer("Default"));

        //移動制御
        var move = targetCharacter.GetComponent<CharacterMove>();
        // Enables movement only if the object already has, or was given, a CharacterMove.
        if (null != move) { move.enabled = true; }
        //ヒットエリア生成
        var characterController = targetCharacter.GetComponent<CharacterController>();
        // The CharacterController is enabled so the character has a collision shape.
        if (null != characterController) { characterController.enabled = true; }

        //カメラ追従
        if (null != m_PlayerTraceCamera) { m_PlayerTraceCamera.SetLookTarget(targetCharacter.transform); }

        //ドラッグ回転
        if (null == targetCharacter.GetComponent<DebugBattleDragRotator>())
        {
            // The rotator is only added when missing, so these flags are set once per object.
            var dragRotator = targetCharacter.AddComponent<DebugBattleDragRotator>();
            // Moving by drag is allowed only for the pixie, which is the only branch that gets a
            // CharacterMove added here.
            dragRotator.canMoveOperation = isPixie;
            dragRotator.canRotateOperation = true;
        }

        // Creates or reuses the dummy target, then SendMessage calls SetAttackTarget with its
        // PlayerCtrl on every component of targetCharacter that has that method; with Unity's
        // default option an error is logged when none has it.
        var fireTarget = InstatiateFireTraget();
        targetCharacter.SendMessage("SetAttackTarget", fireTarget);

        //CanvasManagerのリストを空にしておく
        if (null != CanvasManager.instance)
        {
            // Same status-icon clearing as after the player spawn.
            foreach (var icon in CanvasManager.instance.statusIconList) { Destroy(icon.gameObject); }
            CanvasManager.instance.statusIconList.Clear();
        }

        return true;
    }
    /// <summary>
    /// ビックボス　生成
    /// </summary>
    /// <param name="prefabName">プレハブ名</param>
    /// <param name="lv">レベル</param>
    /// <returns>成功:true 失敗:false</returns>
    public bool InstantiateRaidBoss(string prefabName, int lv)
    {
        // Same single-character rule and position reset as the other spawn methods.
        DestroyCharacter(targetCharacter);

        enemyGenPosition = Vector3.zero;

        var pos = generatePosition;

        // The prefab name is looked up in the asset cache; a miss returns false after the old
        // character has already been destroyed.
        var prefabObj = AssetsManager.instance.LoadResourceFromCache<GameObject>(prefabName);
        if (null == prefabObj) return false;

        enemyGen.visibleEnemy = null;
        // Spawned at the origin with EnemyGen's initial angle and unit scale, then moved to
        // generatePosition on the next lines.
        enemyGen.SpawnEnemy(prefabObj, Vector3.zero, enemyGen.initEnemyAngle, Vector3.one, lv);
        // visibleEnemy was cleared just above, so null here means the spawn failed.
        if (null == enemyGen.visibleEnemy) { return false; }
        enemyGen.visibleEnemy.transform.localPosition = pos;
        CharacterStatus state = enemyGen.visibleEnemy.GetComponent<CharacterStatus>();

        // Inactive attack areas are included, as in the monster path, but no current skill is set
        // for the boss.
        var attackAreaScripts = enemyGen.visibleEnemy.GetComponentsInChildren<AttackArea>(true);
        //攻撃エリアスクリプトにキャラクターステータスのセットをする
        foreach (var area in attackAreaScripts)
        {
            area.status = state;
        }

        // As in the monster path, InstatiateFireTraget later moves the player fields to the dummy
        // and leaves the sound listener on the boss.
        BattleSceneCtrl.instance.myPlayer = enemyGen.visibleEnemy;
        BattleSceneCtrl.instance.soundListenerTransform = enemyGen.visibleEnemy.transform;
        targetCharacter = enemyGen.visibleEnemy;


        //プレイヤー追加
        if (null == targetCharacter.GetComponent<PlayerCtrl>())
        {
            // Same add-then-remove-on-failure handling of PlayerCtrl as the monster path.
            var ctrl = targetCharacter.AddComponent<PlayerCtrl>();
            try
            {
                ctrl.SetupActiveSkillClientSide(m_ActiveSkills[0].id, m_ActiveSkills[0].lv, m_ActiveSkills[1].id, m_ActiveSkills[1].lv, m_ActiveSkills[2].id, m_ActiveSkills[2].lv, m_ActiveSkills[3].id, m_ActiveSkills[3].lv);
                ctrl.arm = targetCharacter.GetComponent<Arm>();
                // A missing Arm is turned into an exception so the catch removes the added
                // controller.
                if (null == ctrl.arm) { throw new System.NullReferenceException(); }
                ctrl.enabled = true;
            }
            catch (System.Exception)
            {
                Destroy(ctrl);
            }
        }

        //レイヤー設定
        DebugBattleCheckUtility.SetLayer(targetCharacter, LayerMask.NameToLayer("Default"));

        //移動制御
        var move = targetCharacter.GetComponent<CharacterMove>();
        // Movement and collision are enabled only if those components are already on the boss
        // prefab.
        if (null != move) { move.enabled = true; }
        //ヒットエリア生成
        var characterController = targetCharacter.GetComponent<CharacterController>();
        if (null != characterController) { characterController.enabled = true; }

        //カメラ追従
        if (null != m_PlayerTraceCamera) { m_PlayerTraceCamera.SetLookTarget(targetCharacter.transform); }

        //ドラッグ回転
        if (null == targetCharacter.GetComponent<DebugBattleDragRotator>())
        {
            //非移動
            var dragRotator = targetCharacter.AddComponent<DebugBattleDragRotator>();
            // Bosses can only be rotated by drag, never moved.
            dragRotator.canMoveOperation = false;
            dragRotator.canRotateOperation = true;
        }

        // The dummy target is created or reused and passed to the boss through SetAttackTarget.
        var fireTarget = InstatiateFireTraget();
        targetCharacter.SendMessage("SetAttackTarget", fireTarget);

        //CanvasManagerのリストを空にしておく
        if (null != CanvasManager.instance)
        {
            // Same status-icon clearing as the other spawn methods.
            foreach (var icon in CanvasManager.instance.statusIconList) { Destroy(icon.gameObject); }
            CanvasManager.instance.statusIconList.Clear();
        }

        return true;
    }
    /// <summary>
    /// Builds a one-entry unit list for a defensive building of the given type and level and
    /// instantiates it through RPCManager at generatePosition; returns false when the building is
    /// not in master data, has no level info, the level is out of range, or instantiation returns
    /// null.
    /// </summary>
    public bool InstantiateDefensiveObject(BrisanixUnitTypes type, int lv)
    {
        //既存のものを削除
        DestroyObject(targetObject);

        //種類を数値で取得
        int typeInt = (int)type;

        // The whole building master is scanned, and the last entry whose building_id equals the
        // type's integer value is the one used.
        BuildingMaster buildInfo = null;

        //マスターデータから探す
        foreach (var b in WorkerMasterData.instance.buildingMaster)
        {
            // No break after a match, so a later duplicate overrides an earlier one.
            if (b.Value.building_id != typeInt) continue;
            buildInfo = b.Value;
        }

        //そもそも存在しなかった場合
        if (buildInfo == null) return false;

        //レベル情報がなかった場合
        if (buildInfo.level_info == null) return false;

        //指定したレベルが存在しなかった場合
        if (lv <= 0 || buildInfo.level_info.Length < lv) return false;

        //ユニット情報作成
        var unit = new UnitInfo();
        // A valid level runs from 1 to level_info.Length; with five levels, 1 to 5 pass and 0 or 6
        // return false above.
        unit.unit_id = OBJECT_UNIT_ID;
        unit.building_id = typeInt;
        unit.building_type_id = buildInfo.building_type_id;
        unit.level = lv;
        unit.monsters = new Monster[0];
        // The level is 1-based and the array 0-based, so level 3 reads level_info[2].
        BuildingLevelInfo levelInfo = buildInfo.level_info[lv - 1];
        unit.resources = new ResourceData();
        unit.resources.darkmana = 0;
        // Gold equals the level's capacity, cast to int, only for GoldVault and Mine; every other
        // type gets 0.
        unit.resources.gold = (type == BrisanixUnitTypes.GoldVault || type == BrisanixUnitTypes.Mine) ? (int)levelInfo.capacity : 0;
        // Mana equals the capacity only for ManaVault and ManaProcessor; every other type gets 0.
        unit.resources.mana = (type == BrisanixUnitTypes.ManaVault || type == BrisanixUnitTypes.ManaProcessor) ? (int)levelInfo.capacity : 0;
        unit.is_build_end = true;
        unit.is_used = false;

        // World position is converted to logic grid, then floor grid to find the floor id, and the
        // room-relative grid gives x and z.
        var grid = GridUtil.WoldToGrid(generatePosition);
        var floorGrid = FloorGridUtil.LogicGrid2FloorGrid(grid.x, grid.z);
        unit.user_floor_id = FloorGridUtil.GetFloorID(floorGrid.x, floorGrid.z, null);
        var roomGrid = FloorGridUtil.LogicGrid2RelativeFloorGrid(grid.x, grid.z);
        // One is subtracted from the room grid, so a room grid x of 4 becomes unit x 3; z is
        // treated the same way.
        unit.x = roomGrid.roomGridX - 1;
        unit.z = roomGrid.roomGridZ - 1;

        const string BATTLE_SUFFIX = "_Battle";
        const string UNIT_PREFIX = "Unit_";
        // The enum name plus "_Battle" forms the prefab name, so GoldVault gives
        // "GoldVault_Battle" and a spawn name of "Unit_1_GoldVault_Battle", since unit_id is
        // always 1 here.
        var prefab_name = ((BrisanixUnitTypes)unit.building_id) + BATTLE_SUFFIX;
        var spawn_name = UNIT_PREFIX + unit.unit_id + "_" + ((BrisanixUnitTypes)unit.building_id) + BATTLE_SUFFIX;

        //ユニットを生成する
        var newUnit = new LogicUnit();
        newUnit.unitID = OBJECT_UNIT_ID;
        newUnit.unitType = unit.building_id;
        newUnit.level = unit.level;
        newUnit.SetPosition(unit.x, unit.z);

        //マッチング情報のユニットリストを差し替える
        var info = GameInfoBrisanix.instance.matchingInfo;
        // The shared matching info is emptied and given only this unit, so every reader of
        // GameInfoBrisanix.matchingInfo sees just this one entry.
        info.unit_list.Clear();
        info.unit_list.Add(unit);

        //ユニット引数を作成
        var unitArgs = new EnemyUnitCtrl.UnitArguments();
        // The argument carries the same unit id as the unit_list entry above and is serialized to
        // JSON for the instantiation data.
        unitArgs.unitID = unit.unit_id;
        var args = JsonConvert.SerializeObject(unitArgs);

        //グリッド情報から生成
        targetObject = RPCManager.InstantiateUnit(prefab_name, spawn_name, generatePosition, Quaternion.identity, new object[] { args });

        // A null instance returns false; the matching info keeps the new entry either way.
        if (null == targetObject) { return false; }
        // The instance is activated explicitly after creation.
        targetObject.SetActive(true);

        //CanvasManagerのリストを空にしておく
        if (null != CanvasManager.instance)
        {
            // Same status-icon clearing as the character spawns.
            foreach (var icon in CanvasManager.instance.statusIconList) { Destroy(icon.gameObject); }
            CanvasManager.instance.statusIconList.Clear();
        }

        return true;
    }
    /// <summary>
    /// 発射ターゲット生成
    /// </summary>
    /// <returns></returns>
    public PlayerCtrl InstatiateFireTraget()
    {
        // The leading slash limits the search to root objects; an existing TargetTemp is reused,
        // so its position is set only when it is first created.
        GameObject gameObj = GameObject.Find("/TargetTemp");
        if (null == gameObj)
        {
            //ダミーターゲットを生成
            gameObj = new GameObject("TargetTemp");
            // A new target is placed 5 units along z from the current character, e.g. a character
            // at (192, 0.05, 192) puts it at (192, 0.05, 197); this needs targetCharacter to be
            // set.
            gameObj.transform.localPosition = targetCharacter.transform.localPosition + new Vector3(0.0f, 0.0f, 5.0f);
            var targetView = gameObj.AddComponent<PhotonView>();
            // The new target gets a PhotonView with a fixed view id.
            targetView.viewID = 999;
        }

        //プレイヤーコンポーネント追加
        var gameObjCtrl = gameObj.GetComponent<PlayerCtrl>() ?? gameObj.AddComponent<PlayerCtrl>();
        if (null == gameObjCtrl) { gameObjCtrl = gameObj.AddComponent<PlayerCtrl>(); }
        // The PlayerCtrl, CharacterStatus and CharacterController are all left disabled, so none
        // of their Unity callbacks run on the dummy.
        gameObjCtrl.enabled = false;

        //CharacterStatusを追加
        var state = gameObj.GetComponent<CharacterStatus>() ?? gameObj.AddComponent<CharacterStatus>();
        if (null == state) { state = gameObj.AddComponent<CharacterStatus>(); }
        state.enabled = false;

        //CharacterControllerを追加
        var move = gameObj.GetComponent<CharacterController>();
        if (null == move) { move = gameObj.AddComponent<CharacterController>(); }
        move.enabled = false;

        //プレイヤー情報設定
        using (var stream = new MemoryStream())
        using (var writer = new BinaryWriter(stream))
        {
            // The buffer holds the length-prefixed name, then seventeen int32 zeros, then four
            // pairs of int32 zeros: 25 ints, or 100 bytes, plus 11 bytes for the name, 111 in all;
            // changing the count changes the layout given to SetupPlayerEncodedClientSide.
            writer.Write("TargetTemp");
            writer.Write(0);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0);
            // Four pairs of zeros written after the seventeen single values.
            for (int i = 0; i < 4; i++)
            {
                writer.Write(0);
                writer.Write(0);
            }

            // The buffer is copied out with ToArray while the stream is still open.
            gameObjCtrl.SetupPlayerEncodedClientSide(stream.ToArray());
        }
        // All four active slots are set to id 0 at level 1.
        gameObjCtrl.SetupActiveSkillClientSide(0, 1, 0, 1, 0, 1, 0, 1);

        // The dummy becomes the local player in BattleSceneCtrl, replacing the enemy or boss the
        // caller had just set, while soundListenerTransform is left as the caller set it.
        BattleSceneCtrl.instance.myPlayer = gameObj;
        BattleSceneCtrl.instance.myPlayerCtrl = gameObjCtrl;
        BattleSceneCtrl.instance.myPlayerStatus = state;
        BattleSceneCtrl.instance.myPlayerPhotonView = gameObj.GetComponent<PhotonView>();

        return gameObjCtrl;
    }
    /// <summary>
    /// キャラクター削除
    /// </summary>
    /// <param name="obj">キャラクター</param>
    public void DestroyCharacter(GameObject obj)
    {
        // A null argument returns before BattleSceneCtrl is touched.
        if (null == obj) { return; }

        {//ゲームオブジェクトに依存する設定に戻す
            var ctrl = targetCharacter.GetComponent<PlayerCtrl>();
            if (null != BattleSceneCtrl.instance && null != ctrl)
            {
                // The controller is removed from the battle player list while the object still
                // exists and its PlayerCtrl can be read.
                BattleSceneCtrl.instance.RemovePlayerFromPlayerList(ctrl);
            }
        }
        // DestroyImmediate removes the object within this call instead of at the end of the frame,
        // so a spawn in the same call does not coexist with it.
        DestroyImmediate(targetCharacter);

        // Restores the state Start set: this object as player and listener, with controller,
        // status and view cleared.
        BattleSceneCtrl.instance.myPlayer = gameObject;
        BattleSceneCtrl.instance.myPlayerCtrl = null;
        BattleSceneCtrl.instance.myPlayerStatus = null;
        BattleSceneCtrl.instance.myPlayerPhotonView = null;
        BattleSceneCtrl.instance.soundListenerTransform = transform;
    }
    /// <summary>
    /// ユニット削除
    /// </summary>
    /// <param name="obj">ユニット</param>
    public void DestroyObject(GameObject obj)
    {
        // Unit id 1 is removed from LogicDataBase first, matching the id used by
        // InstantiateDefensiveObject.
        LogicDataBase.instance.RemoveUnitObject(OBJECT_UNIT_ID);
        // Without a unit folder the method returns here, before the obj argument is destroyed.
        if (null == m_UnitFolder) { return; }
        // Destroying at once shrinks childCount as it goes, so the loop runs from the last child
        // down to the first and removes every child.
        for (int i = m_UnitFolder.transform.childCount - 1; i >= 0; i--)
        {
            // Each child of the unit folder is destroyed at once, last index first.
            DestroyImmediate(m_UnitFolder.transform.GetChild(i).gameObject);
        }

        // The passed object is destroyed last, after the folder's children.
        if (null == obj) { return; }
        DestroyImmediate(obj);
    }
    /// <summary>
    /// 入力された装備情報の設定
    /// </summary>
    /// <param name="desc">装備情報</param>
    public void SetupPlayerEquipments(PlayerGen.EquipmentsDesc desc)
    {
        // The new equipment is saved to PlayerPrefs immediately, and the status is rebuilt.
        m_EquipmentsDesc = desc;
        // Equipment applies to the next InstantiatePlayer, which reads m_EquipmentsDesc; the
        // current character is not respawned.
        PlayerPrefsDebugBattleCheck.SaveEquipment(m_EquipmentsDesc);

        SetupPlayerStatus(m_EquipmentsDesc, m_Figure, m_PassiveSkills, m_ActiveSkills);
    }
    /// <summary>
    /// 入力された顔設定の設定
    /// </summary>
    /// <param name="fig">顔設定</param>
    public void SetupPlayerFigure(Figure fig)
    {
        // Saved at once, like equipment; the figure reaches a player on the next
        // InstantiatePlayer.
        m_Figure = fig;
        PlayerPrefsDebugBattleCheck.SaveFigure(m_Figure);

        // The rebuild reuses the current equipment and skill arrays alongside the new figure.
        SetupPlayerStatus(m_EquipmentsDesc, m_Figure, m_PassiveSkills, m_ActiveSkills);
    }
    /// <summary>
    /// エネミー生成先座標設定
    /// </summary>
    /// <param name="name">モンスターイニシャル</param>
    /// <returns>エネミー生成先座標</returns>
    public Vector3 SetEnemyGeneratePosition(string name)
    {
        // A null generator returns zero without touching the cached position.
        if (null == enemyGen) { return Vector3.zero; }
        // The result is cached in enemyGenPosition until the next spawn call resets it to zero.
        return enemyGenPosition = enemyGen.SetPos(name);
    }
    /// <summary>
    /// 3Dの背景オブジェクトの表示設定
    /// </summary>
    /// <param name="active">true:表示する false:表示しない</param>
    public void SetActive3DBackfround(bool active)
    {
        // A null array does nothing; null entries are skipped.
        if (m_3DBackgroundObjects == null) { return; }
        foreach (var obj in m_3DBackgroundObjects)
        {
            if (null == obj) { continue; }
            // activeSelf is set directly, so an object stays hidden if one of its parents is
            // inactive.
            obj.SetActive(active);
        }
    }
    /// <summary>
    /// 3Dの背景オブジェクトの表示有無を取得
    /// </summary>
    /// <returns>true:表示中 false:非表示</returns>
    public bool IsActive3DBackfround()
    {
        // A null array counts as visible; null entries are skipped, and any inactive entry makes
        // the result false.
        if (m_3DBackgroundObjects == null) { return true; }
        foreach (var obj in m_3DBackgroundObjects)
        {
            if (null == obj) { continue; }
            // activeSelf ignores parent state, so with Cloud active and Floors inactive the result
            // is false.
            if (!obj.activeSelf) { return false; }
        }
        return true;
    }
    /// <summary>
    /// 「ＧＵＩ表示」ボタンのコールバック
    /// </summary>
    /// <param name="btn">ボタン</param>
    public void OnClickVisibleButton(Button btn)
    {
        if (null == m_DebugBattleCheckGUI) { return; }

        // Same toggle as the Escape key in Update.
        if (m_DebugBattleCheckGUI.isVisible)
        {
            m_DebugBattleCheckGUI.Hide();
        }
        else
        {
            m_DebugBattleCheckGUI.Show();
        }
    }
    /// <summary>
    /// 「戻る」ボタンのコールバック
    /// </summary>
    /// <param name="btn">ボタン</param>
    public void OnClickBackButton(Button btn)
    {
        if (null == m_DebugBattleCheckGUI) { return; }

        // Same action as the Backspace key in Update.
        m_DebugBattleCheckGUI.BackPage();
    }
    /// <summary>
    /// プレイヤーステータスを書き換える
    /// </summary>
    /// <param name="equip">装備情報</param>
    /// <param name="figure">顔設定</param>
    /// <param name="passiveSkills">パッシブスキル情報</param>
    /// <param name="activeSkills">アクティブスキル情報</param>
    private void SetupPlayerStatus(PlayerGen.EquipmentsDesc equip, Figure figure, Skills[] passiveSkills, Skills[] activeSkills)
    {
        // The status uses a fixed name, level 1, MP and maximum MP of 99999, zero experience and
        // honor, accessory id 0 and no magic.
        var status = new PlayersTargetStatus.Response();
        status.name = "nanasi";
        status.equipments = new Equipments();
        status.equipments.wpn_info = new EquipInfo(equip.weaponMasterID);
        status.equipments.hlm_info = new EquipInfo(equip.hlmMasterID);
        status.equipments.bda_info = new EquipInfo(equip.bdaMasterID);
        status.equipments.glv_info = new EquipInfo(equip.glvMasterID);
        status.equipments.bts_info = new EquipInfo(equip.btsMasterID);
        status.equipments.acs_info = new EquipInfo(0);
        status.equipments.mgc = new Magics[0];
        // The skill arrays are stored as the same array instances, so later changes to their
        // elements are visible through this status.
        status.equipments.askl = activeSkills;
        status.equipments.pskl = passiveSkills;
        status.status = new Status();
        status.status.exp = 0;
        status.status.lv = 1;
        status.status.mp = 99999;
        status.status.mp_max = 99999;
        status.status.honor_point = 0;
        status.figure = figure;

        //ステータス再生成
        BattlePlayerStatus.instance.Setup(status);
    }
    /// <summary>
    /// インスペクターをセットアップする
    /// </summary>
    [ContextMenu("Setup Inspector")]
    private void SetupInspector()
    {
        // Editor context-menu wiring: finds the root World, the camera under "Main Camera", the
        // root UnitFolder, and "Cloud" and "Floors" as background objects.
        var world = GameObject.Find("/World");
        m_PlayerTraceCamera = Utility.GetComponentDeep<QuaterViewCamera>(world, "Main Camera");
        // The GUI is expected on this same GameObject.
        m_DebugBattleCheckGUI = GetComponent<DebugBattleCheckGUI>();
        m_UnitFolder = GameObject.Find("/UnitFolder");
        m_3DBackgroundObjects = new GameObject[]{
            Utility.GetComponentDeep<Transform>(world, "Cloud").gameObject,
            Utility.GetComponentDeep<Transform>(world, "Floors").gameObject
        };
    }
    /// <summary>
    /// プレイヤーの編成内容を保存、読み込み
    /// </summary>
    private static class PlayerPrefsDebugBattleCheck
    {
        #region PlayerPrefsKey

        /// <summary>
        /// プレイヤーの編成情報接頭辞
        /// </summary>
        public const string EQUIP_SUFIX = "DebugBattleCheck.Equipment.";
        /// <summary>
        /// プレイヤーの武器装備保存キー
        /// </summary>
        public const string EQUIP_WEAPON_ID = "weaponID";
        /// <summary>
        /// プレイヤーの頭装備保存キー
        /// </summary>
        public const string EQUIP_HELMET_ID = "helmetID";
        /// <summary>
        /// プレイヤーの体装備保存キー
        /// </summary>
        public const string EQUIP_BODY_ARMER_ID = "bodyarmerID";
        /// <summary>
        /// プレイヤーの腕装備保存キー
        /// </summary>
        public const string EQUIP_GLOOVE_ID = "glooveID";
        /// <summary>
        /// プレイヤーの足装備保存キー
        /// </summary>
        public const string EQUIP_BOOTS_ID = "bootsID";


        /// <summary>
        /// プレイヤーの顔設定接頭辞
        /// </summary>
        public const string FIGURE_SUFIX = "DebugBattleCheck.Figure.";
        /// <summary>
        /// 顔のタイプ保存キー
        /// </summary>
        public const string FIGURE_FACE_TYPE = "facetype";
        /// <summary>
        /// 髪のカラー保存キー
        /// </summary>
        public const string FIGURE_HAIR_COLOR = "haircolor";
        /// <summary>
        /// 髪型保存キー
        /// </summary>
        public const string FIGURE_HAIR_TYPE = "hairtype";
        /// <summary>
        /// 性別保存キー
        /// </summary>
        public const string FIGURE_SEX = "sex";
        /// <summary>
        /// 肌色保存キー
        /// </summary>
        public const string FIGURE_SKIN_COLOR = "skincolor";

        #endregion

        /// <summary>
        /// 編成内容を保存
        /// </summary>
        /// <param name="equip">プレイヤーの編成内容</param>
        /// <returns>成功:true 失敗:false</returns>
        public static bool SaveEquipment(PlayerGen.EquipmentsDesc equip)
        {
            // Each key is the prefix plus the field name, e.g.
            // "DebugBattleCheck.Equipment.weaponID".
            PlayerPrefs.SetInt(EQUIP_SUFIX + EQUIP_WEAPON_ID, equip.weaponMasterID);
            PlayerPrefs.SetInt(EQUIP_SUFIX + EQUIP_HELMET_ID, equip.hlmMasterID);
            PlayerPrefs.SetInt(EQUIP_SUFIX + EQUIP_BODY_ARMER_ID, equip.bdaMasterID);
            PlayerPrefs.SetInt(EQUIP_SUFIX + EQUIP_GLOOVE_ID, equip.glvMasterID);
            PlayerPrefs.SetInt(EQUIP_SUFIX + EQUIP_BOOTS_ID, equip.btsMasterID);
            // Save writes the values to storage at once.
            PlayerPrefs.Save();
            return true;
        }
        /// <summary>
        /// 編成内容を読み込む
        /// </summary>
        /// <returns>プレイヤーの編成内容 保存されていない場合は初期状態が返る</returns>
        public static PlayerGen.EquipmentsDesc LoadEquipment()
        {
            // All five keys must exist; if any is missing a fresh default EquipmentsDesc is
            // returned, without the weapon substitution below.
            var equip = new PlayerGen.EquipmentsDesc();
            if (!PlayerPrefs.HasKey(EQUIP_SUFIX + EQUIP_WEAPON_ID)) { return equip; }
            if (!PlayerPrefs.HasKey(EQUIP_SUFIX + EQUIP_HELMET_ID)) { return equip; }
            if (!PlayerPrefs.HasKey(EQUIP_SUFIX + EQUIP_BODY_ARMER_ID)) { return equip; }
            if (!PlayerPrefs.HasKey(EQUIP_SUFIX + EQUIP_GLOOVE_ID)) { return equip; }
            if (!PlayerPrefs.HasKey(EQUIP_SUFIX + EQUIP_BOOTS_ID)) { return equip; }
            // Keys are read in a different order than they are saved, but each field reads its own
            // key.
            equip.weapon = new EquipInfo(PlayerPrefs.GetInt(EQUIP_SUFIX + EQUIP_WEAPON_ID));
            equip.bda = new EquipInfo(PlayerPrefs.GetInt(EQUIP_SUFIX + EQUIP_BODY_ARMER_ID));
            equip.bts = new EquipInfo(PlayerPrefs.GetInt(EQUIP_SUFIX + EQUIP_BOOTS_ID));
            equip.hlm = new EquipInfo(PlayerPrefs.GetInt(EQUIP_SUFIX + EQUIP_HELMET_ID));
            equip.glv = new EquipInfo(PlayerPrefs.GetInt(EQUIP_SUFIX + EQUIP_GLOOVE_ID));
            // The accessory is always set to id 0; it is not saved.
            equip.acs = new EquipInfo(0);

            //初期装備
            if (equip.weaponMasterID == 0) {
                // A stored weapon id of 0 is replaced by 110001.
                equip.weapon = new EquipInfo(110001);
            }

            return equip;
        }
        /// <summary>
        /// 顔設定を保存
        /// </summary>
        /// <param name="figure">顔設定</param>
        /// <returns>成功:true 失敗:false</returns>
        public static bool SaveFigure(Figure figure)
        {
            // Same prefix-plus-name keys as equipment, e.g. "DebugBattleCheck.Figure.facetype".
            PlayerPrefs.SetInt(FIGURE_SUFIX + FIGURE_FACE_TYPE, figure.face_type);
            PlayerPrefs.SetInt(FIGURE_SUFIX + FIGURE_HAIR_COLOR, figure.hair_color);
            PlayerPrefs.SetInt(FIGURE_SUFIX + FIGURE_HAIR_TYPE, figure.hair_type);
            PlayerPrefs.SetInt(FIGURE_SUFIX + FIGURE_SEX, figure.sex);
            PlayerPrefs.SetInt(FIGURE_SUFIX + FIGURE_SKIN_COLOR, figure.skin_color);
            // Save writes the values to storage at once.
            PlayerPrefs.Save();
            return true;
        }
        /// <summary>
        /// 顔設定を読み込む
        /// </summary>
        /// <returns>顔設定</returns>
        public static Figure LoadFigure()
        {
            // Defaults are face, skin, hair type and hair color 1 and sex 0; they are returned
            // whole if any of the five keys is missing.
            var figure = new Figure();
            figure.face_type = 1;
            figure.skin_color = 1;
            figure.hair_type = 1;
            figure.hair_color = 1;
            figure.sex = 0;

            if (!PlayerPrefs.HasKey(FIGURE_SUFIX + FIGURE_FACE_TYPE)) { return figure; }
            if (!PlayerPrefs.HasKey(FIGURE_SUFIX + FIGURE_HAIR_COLOR)) { return figure; }
            if (!PlayerPrefs.HasKey(FIGURE_SUFIX + FIGURE_HAIR_TYPE)) { return figure; }
            if (!PlayerPrefs.HasKey(FIGURE_SUFIX + FIGURE_SEX)) { return figure; }
            if (!PlayerPrefs.HasKey(FIGURE_SUFIX + FIGURE_SKIN_COLOR)) { return figure; }
            // Only when all five keys exist are the saved values loaded, each from its own key.
            figure.face_type = PlayerPrefs.GetInt(FIGURE_SUFIX + FIGURE_FACE_TYPE);
            figure.hair_color = PlayerPrefs.GetInt(FIGURE_SUFIX + FIGURE_HAIR_COLOR);
            figure.hair_type = PlayerPrefs.GetInt(FIGURE_SUFIX + FIGURE_HAIR_TYPE);
            figure.sex = PlayerPrefs.GetInt(FIGURE_SUFIX + FIGURE_SEX);
            figure.skin_color = PlayerPrefs.GetInt(FIGURE_SUFIX + FIGURE_SKIN_COLOR);
            return figure;
        }
    }
}
