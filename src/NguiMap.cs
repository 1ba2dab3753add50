/*
 * Builds and runs an NGUI minimap for the battle scene. Start waits for the battle scene, its
 * floor map and the local player, then lays out one floor sprite for each occupied cell of the
 * floor grid and creates icon watchers for players, target units, portals and raid bosses. Each
 * frame, Update marks the local player's floor as explored, applies any mode switch booked by
 * ChangeMapMode, and reshows floor sprites when the mode or floor changed. It then moves the map
 * through TranslationMap, UpdateTranslation and FinalizeTranslation and refreshes the icon sets.
 * The floor grid is read as [z, x], while the sprite arrays are stored as [x, realZ] with z
 * flipped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using TALDAREN.Network.CommonResponse;

/// <summary>
/// NGUI用ミニマップ。
/// </summary>
public partial class NguiMap : MonoBehaviour
{
    /// <summary>床の画像を格納</summary>
    [SerializeField]
    private GameObject mapSpriteObjPrefab;

    /// <summary>ミニマップにおけるプレイヤー画像を格納</summary>
    [SerializeField]
    private GameObject miniMap2PlayerPrefab;

    /// <summary>ミニマップにおけるエネミー目標物体画像を格納</summary>
    [SerializeField]
    private GameObject miniMap2UnitPrefab;

    /// <summary>ミニマップにおけるレイド目標物体画像を格納</summary>
    [SerializeField]
    private GameObject miniMap2RaidPrefab;

    /// <summary>NGUI用ミニマップ画像</summary>
    [SerializeField]
    private Transform mapPanel;

    /// <summary>NGUI・タブ画像</summary>
    [SerializeField]
    private UISprite tabImage;

    /// <summary>NGUI・タブボタン</summary>
    [SerializeField]
    private UIButton tabButton;

    /// <summary>NGUI・ズームイン</summary>
    [SerializeField]
    private Transform scaleHierarchy;

    /// <summary>NGUI・回転</summary>
    [SerializeField]
    private Transform rotateHierarchy;

    /// <summary>NGUI・スクロール</summary>
    [SerializeField]
    private Transform translateHierarchy;

    /// <summary>NGUI・マップ変換用</summary>
    [SerializeField]
    private Transform realToMapHierarchy;

    /// <summary>NGUI・床用スプライトの親オブジェクト</summary>
    [SerializeField]
    private Transform mapImageParent;

    /// <summary>NGUI・目標用スプライトの親オブジェクト</summary>
    [SerializeField]
    private Transform unitIconParent;

    /// <summary>NGUI・プレイヤー用スプライトの親オブジェクト</summary>
    [SerializeField]
    private Transform playerIconParent;

    /// <summary>NGUI・プレイヤー用スプライトの親オブジェクト</summary>
    [SerializeField]
    public Transform outPlayerIconParent;

    /// <summary>NGUI・レイド用スプライトの親オブジェクト</summary>
    [SerializeField]
    private Transform raidIconParent;

    /// <summary>NGUI・場所測定用</summary>
    [SerializeField]
    private Transform locate;

    /// <summary>
    /// Inspector-serializable string-to-string table used by floorSpriteTank; FindFromMapSpriteTank
    /// reads it through GetTable.
    /// </summary>
    [Serializable]
    public class StringSpriteDictionary : SerializeDictionary.TableBase<string, string, StringSpritePair> { }
    [Serializable]
    public class StringSpritePair : SerializeDictionary.KeyAndValue<string, string>
    {
        public StringSpritePair(string key, string value) : base(key, value) { }
    }

    /// <summary>
    /// Sprite name for each grid cell, indexed [x, realZ]; a cell stays null when it is empty or
    /// when no floor entry matched it in CreateMap.
    /// </summary>
    private string[,] mapSprites;

	/// <summary>
	/// Floor sprites created by CreateMap, indexed [x, realZ]; null entries mark empty grid cells
	/// and are skipped when Update refreshes visibility.
	/// </summary>
	private UISprite[,] mapSpritePastes;
	/// <summary>
	/// Whole-map player icon of each floor cell, taken from its NguiMapFloor, with the same [x,
	/// realZ] indexing.
	/// </summary>
	private UISprite[,] wholeMapPlayersPaste;

    /// <summary>
    /// Explored flag for each cell; only explored cells show in whole-map mode, and Update sets a
    /// flag once the local player's camera floor is that cell.
    /// </summary>
    private bool[,] developed;

    /// <summary>
    /// Pairs of sprite keys ("MAP_&lt;id&gt;", "TAB_1", "TAB_2") and NGUI sprite names.
    /// </summary>
    [SerializeField]
	private StringSpriteDictionary floorSpriteTank;
    [SerializeField]
	private string[] wholeMapPlayersSprites;
    /// <summary>
    /// Building ids that get their own icon key in unitKeyDict; any other id falls back to the
    /// DEFENCE key in GetUnitKey.
    /// </summary>
    private const int BRISANIX_STONE_BUILDING_ID = 100001;
    private const int SUMMON_PORTAL_BUILDING_ID = 300001;
    private const int MINI_SUMMON_PORTAL_BUILDING_ID = 300002;
    private const int LEGENDARY_SUMMON_PORTAL_BUILDING_ID = 300003;
    private const int GUILD_PORTAL_BUILDING_ID = 103001;

    /// <summary>
    /// Mode currently applied: true shows the zoomed detail map centred on the player, false shows
    /// the whole grid scaled to fit the panel.
    /// </summary>
    public bool detailMapMode { get; set;}

    /// <summary>
    /// Stays false until Start has built the map, so Update does nothing before the coroutine
    /// finishes waiting.
    /// </summary>
    private bool initialized;

    /// <summary>
    /// Source list counts from the last rebuild; each cached list is rebuilt only when its count
    /// differs, not when items change with the count unchanged.
    /// </summary>
    private int unitListOldCount;
    private int portalListOldCount;
    private int enemyListOldCount;
    private int raidListOldCount;
    /// <summary>
    /// Filtered lists returned while the counts above still match, so the ComponentListWatchers do
    /// not refilter every frame.
    /// </summary>
    private List<EnemyUnitCtrl> unitListCache;
    private List<EnemyUnitCtrl> portalListCache;
    private List<RaidBossCtrl> raidListCache;

    /// <summary>
    /// True while a group of icons has been hidden for whole-map mode; the Show methods use these
    /// to toggle activation once per mode change instead of every frame.
    /// </summary>
    private bool wholeMapInvisibled;
    private bool detailMapPlayersInvisibled;
    private bool detailMapUnitsInvisibled;
    private bool detailMapPortalsInvisibled;
    private bool detailMapRaidsInvisibled;

    // unitIDから表示させるUIキーへの辞書
    private Dictionary<int, string> unitKeyDict;

    // 自分の操作するPlayer
    private PlayerCtrl _myPlayerCtrl = null;
    /// <summary>
    /// Lazily resolves and caches the local player's PlayerCtrl; UpdateMyPlayer clears
    /// _myPlayerCtrl so the next read fetches the new player.
    /// </summary>
    private PlayerCtrl myPlayerCtrl {
        get {
            if (_myPlayerCtrl == null && BattleSceneCtrl.instance != null && BattleSceneCtrl.instance.myPlayer != null)
            {
                _myPlayerCtrl = BattleSceneCtrl.instance.myPlayer.GetComponent<PlayerCtrl>();
            }
            return _myPlayerCtrl;
        }
    }
    /// <summary>
    /// Last seen BattleSceneCtrl.myPlayer object, compared each frame to detect a change of local
    /// player.
    /// </summary>
    private GameObject oldMyPlayer = null;

    /// <summary>
    /// Start and end points of the detail-map slide; UpdateTranslation lerps translateHierarchy
    /// between them.
    /// </summary>
    private Vector3 oldMapPos = Vector3.zero;
    private Vector3 newMapPos = Vector3.zero;
    /// <summary>
    /// Cached width and height of one floor sprite, filled on first use of floorPicSize.
    /// </summary>
    private Vector2? _floorPicSize = null;

    /// <summary>
    /// Camera floor id of the local player; it reads through myPlayerCtrl, so the player must
    /// already be resolved.
    /// </summary>
    private int myPlayerOnFloorForWholeMap { get{ return myPlayerCtrl.onFloorOfCamera;}} 
    /// <summary>
    /// Floor that was applied at the last map refresh; null until the first Update, which forces
    /// the initial refresh. TranslationMap still sees the previous value, because Update overwrites
    /// it only after that call.
    /// </summary>
    private int? playerOnFloor = null;

    /// <summary>
    /// Mode applied at the last refresh; null at first, so the first Update always refreshes.
    /// </summary>
    private bool? mapMode = null;

    /// <summary>
    /// Player icons keyed by a string id (photon view id, or a fixed id in the tutorial); the
    /// second type argument comes from an id mapping delegate.
    /// </summary>
    private ComponentListWatcher<PlayerCtrl, string, string, NguiMapPlayer> players;
    /// <summary>
    /// Portal and target-unit icons, keyed by unit id; raid icons, keyed by raid id.
    /// </summary>
    private ComponentListWatcher<EnemyUnitCtrl, int, NguiMapUnit> portals;
    private ComponentListWatcher<EnemyUnitCtrl, int, NguiMapUnit> units;
    private ComponentListWatcher<RaidBossCtrl, int, NguiMapRaid> raids;

    /// <summary>
    /// Building ids kept by GetUnitList; seekTargetPortal below holds the ids kept by
    /// GetPortalList.
    /// </summary>
    [SerializeField]
    public int[] seekTargetUnit;
    [SerializeField]
    private int[] seekTargetPortal;

    /// <summary>
    /// Local position given to locate outside replays; uiPosReplay is used in replays.
    /// </summary>
    [SerializeField]
    private Vector2 uiPosBattle;

    [SerializeField]
    private Vector2 uiPosReplay;

    /// <summary>
    /// Slide progress, elapsed / duration; UpdateTranslation finalizes once it reaches 1.
    /// </summary>
    private float mapChangeRate;
    /// <summary>
    /// True while a detail-map slide between floor cells is running.
    /// </summary>
    private bool mapChangeNow;
    /// <summary>
    /// Duration of the current slide in seconds; it is compared with summed Time.deltaTime.
    /// </summary>
    private float mapChangeFrame;
    /// <summary>
    /// Seconds elapsed in the current slide, reset to 0 by FinalizeTranslation; the starting value
    /// of 1 makes the first floor change in TranslationMap pick a 1 second duration.
    /// </summary>
    private float mapChangeFrameCount = 1;
    /// <summary>
    /// Standard slide duration, read from BattleParams in InitTranslation.
    /// </summary>
    private float defaultMapChangeTime;

    /// <summary>
    /// Mode requested by ChangeMapMode; Update copies it into detailMapMode at its next frame, so
    /// the change is applied between refreshes.
    /// </summary>
    private bool bookingChangeMapMode;

    /// <summary>
    /// The two summon portal ids share the SUMMONPORTAL key, so both get the same icon.
    /// </summary>
    void Awake() {
        // unitID→ボタンの名前
        this.unitKeyDict = new Dictionary<int, string>() {
            { BRISANIX_STONE_BUILDING_ID, "OBLIMESTONE" },
            { SUMMON_PORTAL_BUILDING_ID, "SUMMONPORTAL" },
            { MINI_SUMMON_PORTAL_BUILDING_ID, "SUMMONPORTAL" },
            { LEGENDARY_SUMMON_PORTAL_BUILDING_ID, "LEGENDARYPORTAL" },
            { GUILD_PORTAL_BUILDING_ID, "GUILDPORTAL" }
        };
    }

    /// <summary>
    /// Runs as a coroutine, so setup can wait for the battle scene; Update stays inert until
    /// initialized is set at the end.
    /// </summary>
    IEnumerator Start() {
        initialized = false;
        detailMapMode = true;
        // Starts the booked mode equal to the applied mode, so the first Update does not flip it.
        bookingChangeMapMode = detailMapMode;
        // Polls once per frame until every object read below exists; CreateMap and InitTranslation
        // need the floor mapping and the local player.
        while(BattleSceneCtrl.instance == null || BattleSceneCtrl.instance.floorMap == null || BattleSceneCtrl.instance.floorMap.floorMapping == null || BattleSceneCtrl.instance.myPlayer == null){
            yield return null;
        }
        if(!GameInfoBrisanix.instance.IsReplay()) {
            locate.localPosition = uiPosBattle;
        } else {
            locate.localPosition = uiPosReplay;
        }

        // The grid is indexed [z, x]: its second dimension is the x length and its first is the z
        // length.
        System.Nullable<int>[,] mappingCopy = BattleSceneCtrl.instance.floorMap.floorMapping;
        int xLen = mappingCopy.GetLength(1);
        int zLen = mappingCopy.GetLength(0);

        // All per-cell arrays are sized [xLen, zLen], the transpose of the grid.
        developed = new bool[xLen, zLen];

        mapSprites = new string[xLen, zLen];
        mapSpritePastes = new UISprite[xLen, zLen];
		wholeMapPlayersPaste = new UISprite[xLen, zLen];

        // The id delegate returns false for an empty id, which the watcher can use to skip that
        // player; in the tutorial every player maps to one fixed id.
        players = new ComponentListWatcher<PlayerCtrl, string, string, NguiMapPlayer>(GetPlayerList, delegate (PlayerCtrl pCtrl, out string id) {
            if (GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.TUTORIAL_ATTACK)
            {
                id = "tutorial_player";
                return true;
            }
            id = pCtrl.photonView.viewID.ToString();
            return !string.IsNullOrEmpty(id);
        }, delegate (string playerId) {
            return playerId;
        }, delegate (PlayerCtrl pCtrl) {

            // The create delegate instantiates an icon under its parent with identity local
            // transform, then binds it to the local player and the tracked component; the remove
            // delegate destroys the icon and its outPlayer object.
            GameObject iconObj = Instantiate(miniMap2PlayerPrefab) as GameObject;
            iconObj.transform.parent = playerIconParent;
            iconObj.transform.localPosition = Vector3.zero;
            iconObj.transform.localEulerAngles = Vector3.zero;
            iconObj.transform.localScale = Vector3.one;
            NguiMapPlayer data = iconObj.GetComponent<NguiMapPlayer>();
            data.Setup(myPlayerCtrl, pCtrl, this);

            return data;
        }, delegate (NguiMapPlayer data) {
            Destroy(data.outPlayer.gameObject);
            Destroy(data.gameObject);

        });

		// Portals and target units use the same unit prefab and parent; they differ only in the
		// list function that feeds them.
		portals = new ComponentListWatcher<EnemyUnitCtrl, int, NguiMapUnit>(GetPortalList, delegate (EnemyUnitCtrl uCtrl, out int id) {
            id = uCtrl.GetUnitID();
            return true;

        }, delegate (EnemyUnitCtrl uCtrl) {
            
            GameObject iconObj = Instantiate(miniMap2UnitPrefab) as GameObject;
            iconObj.transform.parent = unitIconParent;
            iconObj.transform.localPosition = Vector3.zero;
            iconObj.transform.localEulerAngles = Vector3.zero;
            iconObj.transform.localScale = Vector3.one;
            NguiMapUnit data = iconObj.GetComponent<NguiMapUnit>();
            data.Setup(myPlayerCtrl, uCtrl, this);

            return data;
		}, delegate (NguiMapUnit data) {
			Destroy(data.gameObject);

		});

		units = new ComponentListWatcher<EnemyUnitCtrl, int, NguiMapUnit>(GetUnitList, delegate (EnemyUnitCtrl uCtrl, out int id) {
            id = uCtrl.GetUnitID();
            return true;

		}, delegate (EnemyUnitCtrl uCtrl) {
            
			GameObject iconObj = Instantiate(miniMap2UnitPrefab) as GameObject;
            iconObj.transform.parent = unitIconParent;
            iconObj.transform.localPosition = Vector3.zero;
            iconObj.transform.localEulerAngles = Vector3.zero;
            iconObj.transform.localScale = Vector3.one;
            NguiMapUnit data = iconObj.GetComponent<NguiMapUnit>();
			data.Setup(myPlayerCtrl, uCtrl, this);

            return data;
		}, delegate (NguiMapUnit data) {
			Destroy(data.gameObject);

		});

        // Raid icons follow the same pattern with their own prefab and parent, keyed by GetRaidID.
        raids = new ComponentListWatcher<RaidBossCtrl, int, NguiMapRaid>(GetRaidList, delegate (RaidBossCtrl rCtrl, out int id) {
            id = rCtrl.GetRaidID();
            return true;

        }, delegate (RaidBossCtrl rCtrl) {

            GameObject iconObj = Instantiate(miniMap2RaidPrefab) as GameObject;
            iconObj.transform.parent = raidIconParent;
            iconObj.transform.localPosition = Vector3.zero;
            iconObj.transform.localEulerAngles = Vector3.zero;
            iconObj.transform.localScale = Vector3.one;
            NguiMapRaid data = iconObj.GetComponent<NguiMapRaid>();
            data.Setup(myPlayerCtrl, rCtrl, this);

            return data;
        }, delegate (NguiMapRaid data) {
            Destroy(data.gameObject);

        });

        // Mirrors the map: scale -1 flips both axes, and the offset of floorPicSize.x * (zLen - 1)
        // moves the flipped layout back. For example, with 100 px cells and zLen 4 the offset is
        // 300.
        realToMapHierarchy.localPosition = new Vector3(this.floorPicSize.x * (zLen - 1), 0, 0);
        realToMapHierarchy.localScale = -Vector3.one;

        // CreateMap must come before InitTranslation, and floorPicSize must be readable before
        // both.
        this.CreateMap();
        this.InitTranslation();
        initialized = true;

    }

    /// <summary>
    /// List source for the players watcher, called on each Check.
    /// </summary>
    private List<PlayerCtrl> GetPlayerList() {
        return PlayerCtrl.GetPlayerList();
    }

    /// <summary>
    /// Returns the targetable units whose building id is in seekTargetUnit, reusing the cache while
    /// the targetable count is unchanged.
    /// </summary>
    private List<EnemyUnitCtrl> GetUnitList() {
        List<EnemyUnitCtrl> targetableList = BattleSceneCtrl.instance.targetableUnits;
        if (this.unitListCache == null || targetableList.Count != this.unitListOldCount)
        {
            // Linear scan of seekTargetUnit for each unit; any match keeps the unit.
            this.unitListCache = targetableList.FindAll((EnemyUnitCtrl eu) => {
                for (int j = 0; j < this.seekTargetUnit.Length; j++)
                {
                    if ((int)eu.getBuildingId == this.seekTargetUnit[j])
                        return true;
                }
                return false;
            });
            this.unitListOldCount = targetableList.Count;
        }
        return this.unitListCache;
    }

    /// <summary>
    /// Gathers portals from the summoning manager's groups and from live enemy buildings,
    /// rebuilding only when the enemy count or the created-portal count changes.
    /// </summary>
    private List<EnemyUnitCtrl> GetPortalList() {
        int createdPortal = BattleSceneCtrl.instance.summoningManager.createdPortalAmount;
        List<GameObject> enemyList = EnemyManager.instance.enemyList;
        if (this.portalListCache == null
            || enemyListOldCount != enemyList.Count
            || portalListOldCount != createdPortal)
        {
            // Keying portalDict by unit id removes duplicates: a unit found both as a summoning
            // portal and through an enemy ends up once, and the later entry wins.
            DictionaryList2<int, SummoningPortalCtrl> portalGroupDict = BattleSceneCtrl.instance.summoningManager.getGroup();
            int[] portalGroupShotKeys = portalGroupDict.GetKeys();

            Dictionary<int, EnemyUnitCtrl> portalDict = new Dictionary<int, EnemyUnitCtrl>();

            // 召喚ポータル取得
            for (int i = 0; i < portalGroupShotKeys.Length; i++)
            {
                // Portals of every group are kept when their building id is listed in
                // seekTargetPortal.
                foreach (var sp in portalGroupDict[portalGroupShotKeys[i]])
                {
                    for (int j = 0; j < this.seekTargetPortal.Length; j++)
                    {
                        if ((int)sp.getBuildingId == this.seekTargetPortal[j])
                            portalDict[sp.GetUnitID()] = sp;
                    }
                }
            }

            // ゲートなどの建物を取得
            for (int i = 0; i < enemyList.Count; i++)
            {
                EnemyCtrl ecomp = enemyList[i].GetComponent<EnemyCtrl>();
                // Dead enemies are skipped, so a destroyed gate drops out at the next rebuild.
                if (ecomp.status.died)
                    continue;
                int unitID = ecomp.ownerUnitID;
                // Finds the owning unit by id in allUnits; enemies whose owner is not found add
                // nothing.
                EnemyUnitCtrl uc = BattleSceneCtrl.instance.allUnits.Find((EnemyUnitCtrl unit) => { return unit.GetUnitID() == unitID; });
                if (uc != null)
                {
                    for (int j = 0; j < this.seekTargetPortal.Length; j++)
                    {
                        if ((int)uc.getBuildingId == this.seekTargetPortal[j])
                            portalDict[unitID] = uc;
                    }

                }
            }
            // Copies the dictionary values into a fresh list, so the cache does not share the
            // dictionary's storage.
            EnemyUnitCtrl[] arr = new EnemyUnitCtrl[portalDict.Values.Count];
            portalDict.Values.CopyTo(arr, 0);
            this.portalListCache = new List<EnemyUnitCtrl>(arr);
            this.enemyListOldCount = enemyList.Count;
            this.portalListOldCount = createdPortal;
        }

        return this.portalListCache;
    }

    /// <summary>
    /// Collects the RaidBossCtrl of every raid object, skipping objects without one.
    /// </summary>
    private List<RaidBossCtrl> GetRaidList()
    {
        List<GameObject> raidList = EnemyManager.instance.GetRaidList();
        List<RaidBossCtrl> rcList = new List<RaidBossCtrl>();
        // Rebuilds when the raid object count differs from the stored count.
        if (this.raidListCache == null || raidList.Count != raidListOldCount)
        {
            for (int i = 0; i < raidList.Count; i++)
            {
                RaidBossCtrl r = raidList[i].GetComponent<RaidBossCtrl>();
                if (r != null) rcList.Add(r);
            }
            // The stored count is that of the filtered list, while the check above compares it
            // with the unfiltered count.
            this.raidListOldCount = rcList.Count;
            this.raidListCache = rcList;
        }

        return this.raidListCache;
    }

    ///<summary>
    /// 参照している自分のプレイヤーが変わったら、参照を取り直す
    /// </summary>
    private void UpdateMyPlayer() {
        // When the local player object changes, rebinds every icon to the new player and moves the
        // map to the new player's floor.
        if (BattleSceneCtrl.instance != null && BattleSceneCtrl.instance.myPlayer != null)
        {
            // On the first frame oldMyPlayer is null, so the rebind also runs once after setup.
            if (this.oldMyPlayer == null || this.oldMyPlayer != BattleSceneCtrl.instance.myPlayer)
            {
                // Clearing the cache makes the myPlayerCtrl reads below resolve the new player.
                this._myPlayerCtrl = null;

                if (this.players != null){
                    // Icons whose value or component is gone are skipped; the rest get Setup again
                    // with the new local player.
                    foreach (var pl in this.players.GetData(false)) {
                        if (pl.value != null && pl.component != null)
                            pl.value.Setup(this.myPlayerCtrl, pl.component, this);
                    }
                }

                if (this.units != null){
                    foreach (var un in this.units.GetData(false)) {
                        if (un.value != null && un.component != null)
                            un.value.Setup(this.myPlayerCtrl, un.component, this);
                    }
                }

                if (this.portals != null){
                    foreach (var un in this.portals.GetData(false)) {
                        if (un.value != null && un.component != null)
                            un.value.Setup(this.myPlayerCtrl, un.component, this);
                    }
                }

                if (this.raids != null){
                    foreach (var un in this.raids.GetData(false)) {
                        if (un.value != null && un.component != null)
                            un.value.Setup(this.myPlayerCtrl, un.component, this);
                    }
                }

                // Passing mapModeChanged true makes detail mode snap to the new floor cell instead
                // of sliding.
                this.TranslationMap(true, false);

                // Only on a real change of player, not the first binding, the position is
                // finalized once more a frame later.
                if (this.oldMyPlayer != null)
                    StartCoroutine(this.ChangeMyPlayerCoroutine());

                // Stored last, so the rebind runs once per change of player.
                this.oldMyPlayer = BattleSceneCtrl.instance.myPlayer;
            }
        }
    }

    /// <summary>
    /// プレイヤーが変わる場合、1フレーム後にマップ位置を修正する
    /// </summary>
    private IEnumerator ChangeMyPlayerCoroutine() {
        // Waits one frame before snapping to newMapPos.
        yield return null;
        this.FinalizeTranslation();
    }

    /// <summary>floorPicSizeプロパティ</summary>
    public Vector2 floorPicSize {
        // Computed once from the floor prefab's UISprite size; every cell of the grid uses this
        // step.
        get {
            if (_floorPicSize == null) {
                var w = mapSpriteObjPrefab.GetComponent<UISprite>();
                Vector2 wsize = new Vector2(w.width,w.height);
                _floorPicSize = wsize;
            }
            return (Vector2)_floorPicSize;
        }
    }

    /// <summary>マップの作成</summary>
    private void CreateMap()
    {
        // 小マップに地形画像を生成
        System.Nullable<int>[,] mappingCopy = BattleSceneCtrl.instance.floorMap.floorMapping;
        // Same [z, x] grid reading as in Start.
        int xLen = mappingCopy.GetLength(1);
        int zLen = mappingCopy.GetLength(0);
        for(int x = 0; x < xLen; x++) {
            for (int z = 0; z < zLen; z++) {

                // Empty cells get no sprite, so their entries in mapSpritePastes stay null.
                if (mappingCopy [z, x] == null)
                    continue;

                // Flips z for the stored index. For example, with zLen 3, grid row z 0 is stored
                // at realZ 2.
                int realZ = zLen - z - 1;

                GameObject prefab = (GameObject)UnityEngine.Object.Instantiate (this.mapSpriteObjPrefab);
                prefab.transform.SetParent (this.mapImageParent);
                // The sprite is placed with the raw z; the flip and offset on realToMapHierarchy
                // turn this into the realZ layout.
                prefab.transform.localPosition = new Vector3 (this.floorPicSize.x * z, this.floorPicSize.y * x, 0);
                prefab.transform.localRotation = Quaternion.Euler (Vector3.zero);
                prefab.transform.localScale = Vector3.one;

                var imageScript = prefab.GetComponent<NguiMapFloor>();
                imageScript.Setup(z, x);

                // Every created cell starts unexplored.
                developed [x, realZ] = false;
                this.mapSpritePastes [x, realZ] = prefab.transform.GetComponent<UISprite> ();

                this.wholeMapPlayersPaste [x, realZ] = imageScript.wholeMapPlayersIcon;

                // Looks up the floor whose user id matches this cell and uses "MAP_" plus its
                // master id as the sprite key; with no match the cell's sprite name stays null.
                var floors = GameInfoBrisanix.instance.GetFloors();
                foreach(TALDAREN.Network.CommonResponse.SubDescription.Floor floor in floors) {
                    if (floor.user_floor_id == mappingCopy [z, x].Value) {
                        string floorKey = "MAP_" + floor.mst_floor_id.ToString();
                        this.mapSprites [x, realZ] = this.FindFromMapSpriteTank(floorKey);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>更新</summary>
    private void Update()
    {
        // Skips frames until Start has finished setup.
        if (!initialized) return;

        System.Nullable<int>[,] mappingCopy = BattleSceneCtrl.instance.floorMap.floorMapping;
        int xLen = mappingCopy.GetLength(1);
        int zLen = mappingCopy.GetLength(0);

        // 自分のプレイヤーが存在するフロアを解放する
        if (playerOnFloor == null || playerOnFloor.Value != myPlayerOnFloorForWholeMap)
        {
            // Finds the first grid cell holding the player's camera floor and marks it explored;
            // this only runs when that floor differs from the last applied one.
            for (int x = 0; x < xLen; x++)
            {
                bool isBreak = false;
                for (int z = 0; z < zLen; z++)
                {
                    System.Nullable<int> mapFloor = mappingCopy[z, x];

                    // The null check is needed because GetValueOrDefault turns an empty cell into
                    // 0, which would otherwise match floor id 0.
                    if (mapFloor.GetValueOrDefault() == myPlayerOnFloorForWholeMap && mapFloor != null)
                    {
                        int realZ = zLen - z - 1;

                        developed[x, realZ] = true;
                        isBreak = true;
                        break;
                    }
                }
                if (isBreak)
                {
                    break;
                }
            }
        }

        // Applies the mode booked by ChangeMapMode, so a mode change and its refresh happen in the
        // same frame.
        this.detailMapMode = this.bookingChangeMapMode;

        // ミニマップ
        bool changedMyPlayer = !mapMode.HasValue || mapMode != this.detailMapMode;
        // Despite its name, changedMyPlayer is true when the map mode changed; both flags are also
        // true on the first frame because the stored values are null.
        bool changedFloor = !playerOnFloor.HasValue || playerOnFloor != myPlayerCtrl.onFloorOfCamera;
        if (changedMyPlayer || changedFloor)
        {
            for (int pasteX = 0; pasteX < xLen; pasteX++)
            {
                for (int pasteZ = 0; pasteZ < zLen; pasteZ++)
                {

                    if (this.mapSpritePastes[pasteX, pasteZ] != null)
                    {
                        // A sprite is shown in replays, in detail mode, or in whole-map mode when
                        // its cell is explored; every other cell is hidden with its sprite name
                        // cleared.
                        if (this.IsAlwaysFullMapDisplay() || this.detailMapMode || !detailMapMode && this.developed[pasteX, pasteZ])
                        {
                            this.mapSpritePastes[pasteX, pasteZ].spriteName = this.mapSprites[pasteX, pasteZ];
                            this.mapSpritePastes[pasteX, pasteZ].gameObject.SetActive(true);
                        }
                        else
                        {
                            this.mapSpritePastes[pasteX, pasteZ].spriteName = null;
                            this.mapSpritePastes[pasteX, pasteZ].gameObject.SetActive(false);
                        }
                    }
                }
            }

            // Must run before playerOnFloor is updated, because TranslationMap reads the previous
            // floor.
            this.TranslationMap(changedMyPlayer, changedFloor);

            // Records the applied floor and mode, so the refresh runs again only after one of them
            // changes.
            playerOnFloor = myPlayerCtrl.onFloorOfCamera;
            mapMode = this.detailMapMode;
        }

        // Runs every frame: advances any slide, then refreshes the icon groups, then checks for a
        // change of local player.
        this.UpdateTranslation();
        this.ShowWholeMapPlayers();
        this.ShowDetailMapPlayers();
        this.ShowDetailMapUnits();
        this.ShowDetailMapPortals();
        this.ShowDetailMapRaids();
        this.UpdateMyPlayer();
    }

    /// <summary>リプレイなら常に全マップを表示する</summary>
    private bool IsAlwaysFullMapDisplay()
    {
        // Replays always show the full map, whatever has been explored.
        return GameInfoBrisanix.instance.IsReplay();
    }

    /// <summary>ミニマップ用地形画像の透過とマップ変換</summary>
    private void TranslationMap(bool mapModeChanged, bool mapFloorChanged)
    {
        System.Nullable<int>[,] mappingCopy = BattleSceneCtrl.instance.floorMap.floorMapping;
        int xLen = mappingCopy.GetLength(1);
        int zLen = mappingCopy.GetLength(0);
        // Detail mode sets the target for the player's cell; whole-map mode recentres and rescales
        // at once.
        if (this.detailMapMode)
        {
            // 詳細マップ
            for (int x = 0; x < xLen; x++)
            {
                for (int z = 0; z < zLen; z++)
                {
                    System.Nullable<int> mapFloor = mappingCopy[z, x];
                    // Looks for the cell holding the player's camera floor; the break below only
                    // leaves the inner loop, so if the floor were in several columns the last one
                    // found would win.
                    if (mapFloor.GetValueOrDefault() == myPlayerOnFloorForWholeMap && mapFloor != null)
                    {
                        int realZ = zLen - z - 1;
                        // Target offset of translateHierarchy that brings this cell to the view
                        // centre. For example, with 100 px cells, realZ 2 and x 1 it is (-200,
                        // 100).
                        Vector3 newPos = new Vector3(floorPicSize.x * -realZ, floorPicSize.y * x, 0);
                        this.newMapPos = newPos;

                        // The slide starts from wherever the map is now, so an interrupted slide
                        // continues from its current point.
                        this.oldMapPos = this.translateHierarchy.localPosition;

                        // A floor change starts a slide; a mode change alone snaps through
                        // FinalizeTranslation.
                        if (mapFloorChanged)
                        {

                            this.mapChangeNow = true;
                            // A negative previous floor snaps the map to the new cell instead of
                            // sliding.
                            if (playerOnFloor != null && playerOnFloor.Value < 0)
                            {
                                this.FinalizeTranslation();
                                return;
                            }

                            if (this.mapChangeNow)
                            {
                                // A nonzero elapsed time means a slide was still running; the new
                                // slide lasts as long as the old one had already run. For example,
                                // with a 0.5 s default and 0.2 s elapsed, the new duration is 0.2
                                // s.
                                if (this.mapChangeFrameCount > 0)
                                {
                                    // defaultMapChangeTime * (count / defaultMapChangeTime) equals
                                    // mapChangeFrameCount.
                                    this.mapChangeFrame = this.defaultMapChangeTime * (this.mapChangeFrameCount / this.defaultMapChangeTime);
                                    this.mapChangeFrameCount = 0;
                                }
                                else
                                {
                                    this.mapChangeFrame = this.defaultMapChangeTime;
                                }
                            }
                            else
                            {
                                this.mapChangeFrame = this.defaultMapChangeTime;
                            }
                        } else if(mapModeChanged) {
                            // Mode change without a floor change: jump straight to the player's
                            // cell.
                            this.FinalizeTranslation();
                        }

                        // Detail mode always uses unit scale.
                        this.scaleHierarchy.localScale = new Vector3(1, 1f, 1);

                        break;
                    }
                }
            }
        }
        else
        {
            // 全体マップ
            float fullMapPositionX = floorPicSize.x * (zLen - 1);
            // Whole-map mode centres the grid by offsetting half its extent. For example, a 3 by 3
            // grid of 100 px cells gives extents of 200 and 200, and a position of (-100, 100).
            float fullMapPositionY = floorPicSize.y * (xLen - 1);
            this.translateHierarchy.localPosition = new Vector3 (fullMapPositionX / -2, fullMapPositionY / 2, 0);

            //地図の長さを求める
            float mapLength = Mathf.Sqrt(Mathf.Pow(fullMapPositionX, 2) + Mathf.Pow(fullMapPositionY, 2));

            // Scales both axes by panel size over the grid diagonal, so the diagonal fits the
            // panel. For a 200 by 200 extent (diagonal about 282.8) and a 200 px panel, the scale
            // is about 0.707.
            UIPanel panel = this.mapPanel.GetComponent<UIPanel>();
            Vector2 mapPanelSize = new Vector2(panel.width, panel.height);
            this.scaleHierarchy.localScale = new Vector3 (mapPanelSize.x / mapLength, mapPanelSize.y / mapLength, 1);
        }
    }

    /// <summary>ミニマップのモード変更</summary>
    public void ChangeMapMode()
    {
        // Only books the new mode; Update applies it at its next frame, and two calls within one
        // frame cancel out.
        bookingChangeMapMode = !bookingChangeMapMode;

        // The key is chosen from the mode that is still applied, since detailMapMode changes only
        // at the next Update: "TAB_2" while in detail mode, "TAB_1" otherwise.
        string key = "TAB_" + (this.detailMapMode ? "2" : "1");
        this.tabImage.spriteName = this.FindFromMapSpriteTank(key);
        this.tabButton.normalSprite = this.tabImage.spriteName;
    }

    /// <summary>
    /// Returns the mapped sprite name, or null when the key is absent.
    /// </summary>
    public string FindFromMapSpriteTank(string key) {
        string value = string.Empty;
        if (this.floorSpriteTank.GetTable().TryGetValue(key, out value)) {
            return value;
        }
        return null;
    }
        
    /// <summary>アクター配置場所（ミニマップ上の座標）獲得</summary>
    private SimpleMap.Point GetActorMapPos(int floorIdInActor)
    {
        // Here the names are swapped: xLen is the first grid dimension (z in the other methods)
        // and zLen is the second.
        BattleFloorMap floorMap = BattleSceneCtrl.instance.floorMap;
        System.Nullable<int>[,] mappingCopy = floorMap.floorMapping;
        // Returns the cell of the first grid entry equal to the floor id, as (flipped row,
        // column), matching the (realZ, x) convention of the other methods; returns null when no
        // cell holds that floor.
        int xLen = mappingCopy.GetLength(0);
        int zLen = mappingCopy.GetLength(1);
        for (int x = 0; x < xLen; x++)
        {
            for (int z = 0; z < zLen; z++)
            {
                if (mappingCopy[x, z] == null)
                    continue;

                if (floorIdInActor == mappingCopy[x, z].Value)
                {
                    // Same flip as realZ. For example, with 3 rows, row 0 becomes 2.
                    int posZ = xLen - x - 1;
                    return new SimpleMap.Point(posZ,z);
                }
            }
        }
        return null;
    }

    /// <summary>プレイヤー表示（詳細マップ時有効のみ）</summary>
    private void ShowDetailMapPlayers()
    {
        // In detail mode, icons hidden earlier are shown again once, then the watcher syncs icons
        // with the current player list; in whole-map mode all icons are hidden once and the
        // watcher is not checked.
        if (this.detailMapMode)
        {
            // The flag is cleared before the loop, so reactivation happens only on the first
            // detail-mode frame after whole-map mode.
            if (this.detailMapPlayersInvisibled)
            {
                this.detailMapPlayersInvisibled = false;
                foreach(var c in this.players.data.Values) {
                    if (c != null && !c.gameObject.activeSelf)
                        c.SetActive(true);
                }
            }

            // Check runs only in detail mode, so players that join or leave during whole-map mode
            // are picked up on return.
            this.players.Check();
        }
        else
        {
            // Player icons use the NguiMapPlayer's own SetActive, while the other groups switch
            // their gameObject directly.
            if (!this.detailMapPlayersInvisibled)
            {
                // 非アクティブから戻ってきた時に見えないため、全体マップに戻した直後の一回のみループ回させる
                this.detailMapPlayersInvisibled = true;
                foreach(var c in this.players.data.Values) {
                    if (c != null && c.gameObject.activeSelf)
                        c.SetActive(false);
                }
            }
        }
    }


    /// <summary>ユニット表示（詳細マップ時有効のみ）</summary>
    private void ShowDetailMapUnits()
    {
        // Same show-once, hide-once pattern as the players, for target-unit icons.
        if (this.detailMapMode)
        {
            if (this.detailMapUnitsInvisibled)
            {
                this.detailMapUnitsInvisibled = false;
                foreach(var c in this.units.data.Values) {
                    if (c != null && !c.gameObject.activeSelf)
                        c.gameObject.SetActive(true);
                }

            }

            // Syncs the unit icons with GetUnitList.
            this.units.Check();
        }
        else
        {
            if (!this.detailMapUnitsInvisibled)
            {
                this.detailMapUnitsInvisibled = true;
                foreach(var c in this.units.data.Values) {
                    if (c != null && c.gameObject.activeSelf)
                        c.gameObject.SetActive(false);
                }

            }
        }
    }

    /// <summary>ポータル表示（詳細マップ時有効のみ）</summary>
    private void ShowDetailMapPortals()
    {
        // Same pattern for portal icons, synced with GetPortalList.
        if (this.detailMapMode)
        {
            if (this.detailMapPortalsInvisibled)
            {
                this.detailMapPortalsInvisibled = false;
                foreach(var c in this.portals.data.Values) {
                    if (c != null && !c.gameObject.activeSelf)
                        c.gameObject.SetActive(true);
                }
            }

            this.portals.Check();
        }
        else
        {

            if (!this.detailMapPortalsInvisibled)
            {
                this.detailMapPortalsInvisibled = true;
                foreach(var c in this.portals.data.Values) {
                    if (c != null && c.gameObject.activeSelf)
                        c.gameObject.SetActive(false);
                }

            }
        }
    }

    /// <summary>レイド表示（詳細マップ時有効のみ）</summary>
    private void ShowDetailMapRaids()
    {
        // Same pattern for raid icons, synced with GetRaidList.
        if (this.detailMapMode)
        {
            if (this.detailMapRaidsInvisibled)
            {
                this.detailMapRaidsInvisibled = false;
                foreach (var c in this.raids.data.Values) {
                    if (c != null && !c.gameObject.activeSelf)
                        c.gameObject.SetActive(true);
                }

            }

            this.raids.Check();
        }
        else
        {
            if (!this.detailMapRaidsInvisibled)
            {
                this.detailMapRaidsInvisibled = true;
                foreach (var c in this.raids.data.Values) {
                    if (c != null && c.gameObject.activeSelf)
                        c.gameObject.SetActive(false);
                }

            }
        }
    }

    /// <summary>初期マップ移動先設定</summary>
    private void InitTranslation()
    {
        // Places the map on the player's floor cell without a slide; unlike TranslationMap it
        // never breaks, so the last matching cell wins.
        System.Nullable<int>[,] mappingCopy = BattleSceneCtrl.instance.floorMap.floorMapping;
        int xLen = mappingCopy.GetLength(1);
        int zLen = mappingCopy.GetLength(0);

        for (int x = 0; x < xLen; x++) {
            for (int z = 0; z < zLen; z++) {
                System.Nullable<int> mapFloor = mappingCopy [z, x];
                // The null check keeps empty cells from matching floor id 0.
                if (mapFloor.GetValueOrDefault() == myPlayerOnFloorForWholeMap && mapFloor != null) {

                    int realZ = zLen - z - 1;
                    Vector3 mapPos = new Vector3(floorPicSize.x * -realZ, floorPicSize.y * x, 0);

                    // Starting at the target with oldMapPos equal to it means a slide from here
                    // begins without a jump.
                    this.translateHierarchy.localPosition = mapPos;

                    this.oldMapPos = mapPos;
                }
            }
        }
        // Both the current and the standard slide duration start from BattleParams.
        this.mapChangeFrame = this.defaultMapChangeTime = BattleParams.instance.defaultMapChangeTime;
    }

    /// <summary>マップ移動先更新</summary>
    private void UpdateTranslation()
    {
        // Advances the slide by frame time until progress reaches 1.
        if (this.mapChangeNow)
        {

            // Leaving detail mode mid-slide stops it; FinalizeTranslation does not move the map
            // outside detail mode.
            if (!detailMapMode)
            {
                this.FinalizeTranslation();
                return;
            }

            // Progress is elapsed over duration. For example, 0.1 s into a 0.5 s slide gives 0.2,
            // or 20% of the way to newMapPos.
            this.mapChangeFrameCount += Time.deltaTime;
            this.mapChangeRate = this.mapChangeFrameCount / this.mapChangeFrame;

            // Vector3.Lerp clamps the factor to 0..1, so an overshooting frame lands exactly on
            // newMapPos.
            this.translateHierarchy.localPosition = Vector3.Lerp(this.oldMapPos, this.newMapPos, this.mapChangeRate);

            // The frame that reaches the end also finalizes it, which resets the timers.
            if (this.mapChangeRate >= 1.0f)
            {
                this.FinalizeTranslation();
            }
        }
    }

    /// <summary>マップ移動先更新が終了した場合</summary>
    private void FinalizeTranslation()
    {
        // Snaps to the target only in detail mode, because whole-map mode positions the map
        // itself.
        if (this.detailMapMode)
            this.translateHierarchy.localPosition = this.newMapPos;

        // Clears the slide state; the zero elapsed time tells TranslationMap that no slide is in
        // progress.
        this.mapChangeNow = false;
        this.oldMapPos = this.newMapPos;
        this.mapChangeFrameCount = 0;
    }

    /// <summary>
    /// Builds the icon sprite key for a unit id: "ICON_" plus the mapped name, or "ICON_DEFENCE"
    /// for ids not in unitKeyDict. For example, 300002 gives "ICON_SUMMONPORTAL".
    /// </summary>
    public string GetUnitKey(int id) {
        var key = "ICON_";
        if (this.unitKeyDict.ContainsKey(id)) {
            key += this.unitKeyDict[id];
        } else {
            key += "DEFENCE";
        }
        return key;
    }
}
