/*
 * Builds a battle minimap UI from the scene's floor grid and keeps it in step with the battle
 * every frame. Start waits for the battle scene, allocates per-cell arrays, creates three list
 * watchers for players, portals and target units, lays out one tile per occupied grid cell, then
 * places the map on the viewer's floor. Update applies any queued mode toggle and marks the
 * viewer's floor as visited. It then refreshes tile sprites, moves or rescales the map when the
 * mode or floor changed, advances the pan animation, and shows or hides each icon layer for the
 * active mode. The grid's second index becomes the first index of the local arrays, and the grid's
 * first index is stored mirrored (count - index - 1).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// シンプルマップver2
/// <para>: unity王国対応</para>
/// </summary>
public class SimpleMap2 : MonoBehaviour
{
    [SerializeField]
    GameObject mapSpriteObjPrefab;
    [SerializeField]
    GameObject miniMap2PlayerPrefab;
    [SerializeField]
    GameObject miniMap2UnitPrefab;
    /// <summary>
    /// Its sizeDelta is the target size when the whole grid is scaled to fit in whole-map mode.
    /// </summary>
    [SerializeField]
    RectTransform mapPanel;
    /// <summary>
    /// Receives the tab sprite chosen by ChangeMapMode.
    /// </summary>
    [SerializeField]
    Image tabImage;

    [SerializeField]
    Transform scaleHierarchy;
    [SerializeField]
    Transform rotateHierarchy;
    [SerializeField]
    Transform translateHierarchy;
    [SerializeField]
    Transform realToMapHierarchy;
    [SerializeField]
    Transform mapImageParent;
    [SerializeField]
    Transform unitIconParent;
    [SerializeField]
    Transform playerIconParent;
    [SerializeField]
    public Transform outPlayerIconParent;

    /// <summary>
    /// One sprite per tile, indexed [grid second index, mirrored grid first index]. CreateMap fills
    /// it once, and Update copies an entry to its tile image only while that tile is shown.
    /// </summary>
    Sprite[,] mapSprites;
    Image[,] mapSpritePastes;
    Image[,] wholeMapPlayersPaste;
    /// <summary>
    /// Whether the viewer has reached a tile. Update sets entries and never clears them; outside
    /// replays, whole-map mode uses them to reveal tiles.
    /// </summary>
    bool[,] developed;

    /// <summary>
    /// Lookup for map tile sprites ("MAP_" keys) and tab sprites ("TAB_" keys).
    /// </summary>
    [SerializeField]
    StringSpriteDictionary floorSpriteTank;

    [SerializeField]
    Sprite[] wholeMapPlayersSprites;

    public bool detailMapMode { get; set; }

    bool initialized;

    /// <summary>
    /// Counts taken at the last cache rebuild; a change in one of these counts is the only trigger
    /// for rebuilding the cached unit and portal lists.
    /// </summary>
    int unitListOldCount;
    int portalListOldCount;
    int enemyListOldCount;
    List<EnemyUnitCtrl> unitListCache;
    List<EnemyUnitCtrl> portalListCache;

    /// <summary>
    /// These flags make each show or hide pass run once per switch of mode instead of every frame.
    /// </summary>
    bool wholeMapInvisibled;
    bool detailMapPlayersInvisibled;
    bool detailMapUnitsInvisibled;
    bool detailMapPortalsInvisibled;

    PlayerCtrl _myPlayerCtrl;
    /// <summary>
    /// Fetches the viewer's PlayerCtrl from the scene's myPlayer on first read and caches it.
    /// UpdateMyPlayer clears the cache when myPlayer changes, so the next read fetches again.
    /// </summary>
    PlayerCtrl myPlayerCtrl
    {
        get
        {
            if (_myPlayerCtrl == null && BattleSceneCtrl.instance != null && BattleSceneCtrl.instance.myPlayer != null)
            {
                _myPlayerCtrl = BattleSceneCtrl.instance.myPlayer.GetComponent<PlayerCtrl>();
            }
            return _myPlayerCtrl;
        }
    }

    List<PlayerCtrl> GetPlayerList()
    {
        return PlayerCtrl.GetPlayerList();
    }

    /// <summary>
    /// Returns the targetable units whose building id appears in seekTargetUnit. The filtered list
    /// is rebuilt only when the targetable list's count differs from the count at the last rebuild,
    /// so swapping one unit for another at the same count returns the cached list.
    /// </summary>
    List<EnemyUnitCtrl> GetUnitList()
    {
        var targetableUnits = BattleSceneCtrl.instance.targetableUnits;
        if (unitListCache == null || targetableUnits.Count != unitListOldCount)
        {
            unitListCache = targetableUnits.FindAll(eu =>
            {
                for (int index = 0; index < seekTargetUnit.Length; ++index)
                {
                    if (eu.getBuildingId == seekTargetUnit[index])
                    {
                        return true;
                    }
                }
                return false;
            });
            unitListOldCount = targetableUnits.Count;
        }
        return unitListCache;
    }

    /// <summary>
    /// Each watcher is built in Start from delegates that list the components, extract an id,
    /// create an icon and destroy it; its Check is called only while detail mode is on.
    /// </summary>
    ComponentListWatcher<PlayerCtrl, string, string, SimpleMap2Player> players;
    ComponentListWatcher<EnemyUnitCtrl, int, SimpleMap2Unit> portals;
    ComponentListWatcher<EnemyUnitCtrl, int, SimpleMap2Unit> units;

    /// <summary>
    /// Building ids accepted by GetUnitList; an empty array yields no unit icons.
    /// </summary>
    [SerializeField]
    public int[] seekTargetUnit;

    /// <summary>
    /// マップ拡大時位置
    /// </summary>
    [SerializeField]
    Vector2 uiPosBattle;
    /// <summary>
    /// マップ縮小時位置
    /// </summary>
    [SerializeField]
    Vector2 uiPosReplay;

    UnityEngine.GameObject oldMyPlayer;
    /// <summary>
    /// Detects a change of the scene's myPlayer object. On a change it drops the cached PlayerCtrl
    /// and re-runs Setup on every player, unit and portal icon with the new viewer. It then
    /// repositions the map as though the mode had changed.
    /// </summary>
    void UpdateMyPlayer()
    {
        if (BattleSceneCtrl.instance != null && BattleSceneCtrl.instance.myPlayer != null)
        {
            if (oldMyPlayer == null || oldMyPlayer != BattleSceneCtrl.instance.myPlayer)
            {
                // Clearing the cache makes the myPlayerCtrl getter fetch the new player's
                // component on its next read, and the Setup calls below rely on that.
                _myPlayerCtrl = null;
                if (players != null)
                {
                    foreach (var data in players.GetData(false))
                    {
                        if (data.value != null && data.component != null)
                        {
                            data.value.Setup(myPlayerCtrl, data.component, this);
                        }
                    }
                }
                if (units != null)
                {
                    foreach (var data in units.GetData(false))
                    {
                        if (data.value != null && data.component != null)
                        {
                            data.value.Setup(myPlayerCtrl, data.component, this);
                        }
                    }
                }
                if (portals != null)
                {
                    foreach (var data in portals.GetData(false))
                    {
                        if (data.value != null && data.component != null)
                        {
                            data.value.Setup(myPlayerCtrl, data.component, this);
                        }
                    }
                }
                // With mapModeChanged true and mapFloorChanged false, detail mode snaps to the new
                // viewer's floor without animating, and whole-map mode recomputes its centre and
                // scale.
                TranslationMap(true, false);
                // Only a switch between two players schedules the extra snap; on the first
                // detection there is no previous player.
                if (oldMyPlayer != null)
                {
                    StartCoroutine(ChangeMyPlayerCoroutine());
                }
                oldMyPlayer = BattleSceneCtrl.instance.myPlayer;
            }
        }
    }
    /// <summary>
    /// Waits one frame and then commits the pan target. Any pan that the next Update starts toward
    /// the new player's floor is cut short, and the map ends at its target.
    /// </summary>
    IEnumerator ChangeMyPlayerCoroutine()
    {
        yield return null;
        FinalizeTranslation();
    }

    
    /// <summary>
    /// Size of one tile, read from the prefab's RectTransform sizeDelta on first use; every tile
    /// position and map extent is a multiple of it.
    /// </summary>
    Vector2? _floorPicSize;
    public Vector2 floorPicSize
    {
        get
        {
            if (_floorPicSize == null)
            {
                _floorPicSize = mapSpriteObjPrefab.GetComponent<RectTransform>().sizeDelta;
            }
            return _floorPicSize.Value;
        }
    }

    /// <summary>
    /// Floor and mode that the tiles were last refreshed for. Both are null until the first
    /// refresh, so the first initialized frame always refreshes.
    /// </summary>
    int? playerOnFloor;
    bool? mapMode;

    /// <summary>
    /// Runs as a coroutine. initialized stays false, so Update does nothing until all of the setup
    /// below has finished.
    /// </summary>
    IEnumerator Start()
    {
        initialized = false;
        detailMapMode = true;
        bookingChangeMapMode = detailMapMode;
        // Polls once per frame until the scene controller, its floor map, the grid and the local
        // player all exist.
        while (BattleSceneCtrl.instance == null || BattleSceneCtrl.instance.floorMap == null || 
            BattleSceneCtrl.instance.floorMap.floorMapping == null || BattleSceneCtrl.instance.myPlayer == null)
        {
            yield return null;
        }

        if (GameInfoBrisanix.instance.IsReplay() == false)
        {
            var rectTransForm = GetComponent<RectTransform>();
            rectTransForm.anchoredPosition = uiPosBattle;
        }
        else
        {
            var rectTransForm = GetComponent<RectTransform>();
            rectTransForm.anchoredPosition = uiPosReplay;
        }
        var map = BattleSceneCtrl.instance.floorMap.floorMapping;
        // Grid dimension 1 sizes the first index of the local arrays and dimension 0 their second;
        // for example, a grid of [3,4] gives local arrays of [4,3].
        int maxFloor = map.GetLength(1);
        int maxFloorSouth = map.GetLength(0);

        developed = new bool[maxFloor, maxFloorSouth];
        mapSprites = new Sprite[maxFloor, maxFloorSouth];
        mapSpritePastes = new Image[maxFloor, maxFloorSouth];
        wholeMapPlayersPaste = new Image[maxFloor, maxFloorSouth];
        players = new ComponentListWatcher<PlayerCtrl, string, string, SimpleMap2Player>
            (
                () => { return GetPlayerList(); },
                (PlayerCtrl pCtrl, out string id) =>
                {
                    // In tutorial attack mode every player yields the same id, so the watcher keys
                    // them all under one entry. Otherwise the PhotonView viewID string is the id,
                    // and an empty string rejects the player.
                    if (GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.TUTORIAL_ATTACK)
                    {
                        var playerId = "tutorial_player";
                        id = playerId;
                        return true;
                    }
                    else
                    {
                        id = pCtrl.photonView.viewID.ToString();
                        return !string.IsNullOrEmpty(id);
                    }
                },
                (string playerId) => { return playerId; },
                (PlayerCtrl pCtrl) =>
                {
                    // The new icon is parented under playerIconParent with an identity local
                    // transform, then bound to the viewer and to its target player.
                    var go = Instantiate<GameObject>(miniMap2PlayerPrefab);
                    {
                        var t = go.transform;
                        t.parent = playerIconParent;
                        t.localPosition = Vector3.zero;
                        t.localEulerAngles = Vector3.zero;
                        t.localScale = Vector3.one;
                    }
                    var miniMapPlayer = go.GetComponent<SimpleMap2Player>();
                    miniMapPlayer.Setup(myPlayerCtrl, pCtrl, this);

                    return miniMapPlayer;
                },
                (SimpleMap2Player data) =>
                {
                    // A player icon owns a second object, outPlayer, which is destroyed with it.
                    Destroy(data.outPlayer.gameObject);
                    Destroy(data.gameObject);
                }
            );
        // The portal and unit watchers differ only in their source list: both key by unit id and
        // use the same icon prefab under unitIconParent.
        portals = new ComponentListWatcher<EnemyUnitCtrl, int, SimpleMap2Unit>
            (
                () => { return GetPortalList(); },
                (EnemyUnitCtrl uCtrl, out int id) =>
                {
                    id = uCtrl.GetUnitID();
                    return true;
                },
                (EnemyUnitCtrl uCtrl) =>
                {
                    var go = Instantiate<GameObject>(miniMap2UnitPrefab);
                    {
                        var t = go.transform;
                        t.parent = unitIconParent;
                        t.localPosition = Vector3.zero;
                        t.localEulerAngles = Vector3.zero;
                        t.localScale = Vector3.one;
                    }
                    var miniMapPlayer = go.GetComponent<SimpleMap2Unit>();
                    miniMapPlayer.Setup(myPlayerCtrl, uCtrl, this);

                    return miniMapPlayer;
                },
                (SimpleMap2Unit data) =>
                {
                    Destroy(data.gameObject);
                }
            );
        units = new ComponentListWatcher<EnemyUnitCtrl, int, SimpleMap2Unit>
            (
                () => { return GetUnitList(); },
                (EnemyUnitCtrl uCtrl, out int id) =>
                {
                    id = uCtrl.GetUnitID();
                    return true;
                },
                (EnemyUnitCtrl uCtrl) =>
                {
                    var go = Instantiate<GameObject>(miniMap2UnitPrefab);
                    {
                        var t = go.transform;
                        t.parent = unitIconParent;
                        t.localPosition = Vector3.zero;
                        t.localEulerAngles = Vector3.zero;
                        t.localScale = Vector3.one;
                    }
                    var miniMapPlayer = go.GetComponent<SimpleMap2Unit>();
                    miniMapPlayer.Setup(myPlayerCtrl, uCtrl, this);

                    return miniMapPlayer;
                },
                (SimpleMap2Unit data) =>
                {
                    Destroy(data.gameObject);
                }
            );
        
        var coordSize = floorPicSize;
        // Shifts the layer by the grid's full width along x and scales every axis by -1, which
        // mirrors its children. For example, a tile width of 100 and 3 grid rows on dimension 0
        // give an offset of 200, so local x 0 lands at 200 and local x 200 lands at 0.
        realToMapHierarchy.localPosition = new Vector3(coordSize.x * (maxFloorSouth - 1), 0, 0);
        realToMapHierarchy.localScale = -Vector3.one;
        // Update reads the arrays that CreateMap fills, so tiles must exist before initialized is
        // set.
        CreateMap();

        // Places the map on the viewer's floor without animation and loads the pan duration.
        InitTranslation();

        initialized = true;
    }

    /// <summary>
    /// Instantiates one tile for each grid cell that holds a floor id. Empty cells get no tile, so
    /// their array slots stay null and later loops skip them.
    /// </summary>
    void CreateMap()
    {
        var floorMap = BattleSceneCtrl.instance.floorMap.floorMapping;

        int maxFloor = floorMap.GetLength(1);
        int maxFloorSouth = floorMap.GetLength(0);

        for (int belowFloor = 0; belowFloor < maxFloor; ++belowFloor)
        {
            for (int belowFloorSouth = 0; belowFloorSouth < maxFloorSouth; ++belowFloorSouth)
            {
                if (floorMap[belowFloorSouth, belowFloor].HasValue == false)
                {
                    continue;
                }

                // Mirrored index: with 3 rows, grid index 0 is stored at 2 and grid index 2 at 0.
                int floorSouth = maxFloorSouth - belowFloorSouth - 1;
                GameObject prefab = Instantiate<GameObject>(mapSpriteObjPrefab);
                prefab.transform.SetParent(mapImageParent);
                // The position uses the unmirrored grid index; only the stored array index is
                // mirrored.
                prefab.transform.localPosition = new Vector3(floorPicSize.x * (belowFloorSouth), floorPicSize.y * belowFloor, 0);

                prefab.transform.localRotation = Quaternion.Euler(Vector3.zero);
                prefab.transform.localScale = Vector3.one;
                var floor = prefab.GetComponent<SimpleMap2Floor>();

                // Setup receives the raw grid indices.
                floor.Setup(belowFloorSouth, belowFloor);

                developed[belowFloor, floorSouth] = false;

                mapSpritePastes[belowFloor, floorSouth] = prefab.transform.GetComponent<Image>();
                wholeMapPlayersPaste[belowFloor, floorSouth] = floor.wholeMapPlayersIcon;
                // Finds the floor record whose user_floor_id equals the cell's value and takes the
                // sprite keyed "MAP_" plus its mst_floor_id. No matching record, or no such key,
                // leaves the sprite null.
                foreach (var floorMstUserId in GameInfoBrisanix.instance.GetFloors())
                {
                    if (floorMstUserId.user_floor_id == floorMap[belowFloorSouth, belowFloor].Value)
                    {
                        string name = "MAP_" + floorMstUserId.mst_floor_id.ToString();
                        mapSprites[belowFloor, floorSouth] = FindFromMapSpriteTank(name);

                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Drives the map each frame. The queued mode and the visited mark must be applied before the
    /// tile refresh, and the pan target must be set before UpdateTranslation moves toward it.
    /// </summary>
    void Update()
    {
        if (initialized == false)
        {
            return;
        }

        var floorMap = BattleSceneCtrl.instance.floorMap.floorMapping;

        int maxFloor = floorMap.GetLength(1);
        int maxFloorSouth = floorMap.GetLength(0);

        //ワールドマップ上で、自分のいるフロアにたどり着いたことを判定
        if (playerOnFloor == null || playerOnFloor.Value != myPlayerOnFloorForWholeMap)
        {
            // Marks the first cell that holds the viewer's current floor as visited; a floor
            // absent from the grid marks nothing. This runs whenever the floor differs from the
            // last refreshed floor, which includes the first frame.
            for (int belowFloor = 0; belowFloor < maxFloor; ++belowFloor)
            {
                bool isFloorFound = false;
                for (int belowFloorSouth = 0; belowFloorSouth < maxFloorSouth; ++belowFloorSouth)
                {
                    if (floorMap[belowFloorSouth, belowFloor] == myPlayerOnFloorForWholeMap && floorMap[belowFloorSouth, belowFloor].HasValue)
                    {
                        int floorSouth = maxFloorSouth - belowFloorSouth -1;
                        developed[belowFloor, floorSouth] = true;
                        isFloorFound = true;
                        break;
                    }
                }
                if (isFloorFound)
                {
                    break;
                }
            }
        }

        //マップモードが変更しているかどうかをチェック
        detailMapMode = bookingChangeMapMode;
        // Both checks compare against values saved at the end of the refresh below, so one change
        // of floor or mode triggers one refresh.
        bool mapModeChanged = (mapMode == null || mapMode.Value != detailMapMode);
        bool mapFloorChanged = (playerOnFloor == null || playerOnFloor.Value != myPlayerCtrl.onFloorOfCamera);
        if (mapModeChanged || mapFloorChanged)
        {
            for (int belowFloor = 0; belowFloor < maxFloor; ++belowFloor)
            {
                for (int belowFloorSouth = 0; belowFloorSouth < maxFloorSouth; ++belowFloorSouth)
                {
                    if (mapSpritePastes[belowFloor, belowFloorSouth] != null)
                    {
                        // A tile shows its sprite in replays, in detail mode, or in whole-map mode
                        // once it has been visited; otherwise its sprite is cleared and it is
                        // hidden. The loop covers the full ranges of the local arrays, so mirrored
                        // slots are included.
                        if (IsAlwaysFullMapDisplay() || 
                            detailMapMode || (detailMapMode == false && developed[belowFloor, belowFloorSouth]))
                        {
                            mapSpritePastes[belowFloor, belowFloorSouth].sprite = mapSprites[belowFloor, belowFloorSouth];
                            mapSpritePastes[belowFloor, belowFloorSouth].gameObject.SetActive(true);
                        }
                        else
                        {
                            mapSpritePastes[belowFloor, belowFloorSouth].sprite = null;
                            mapSpritePastes[belowFloor, belowFloorSouth].gameObject.SetActive(false);
                        }
                    }
                }
            }
             
            // Must run before playerOnFloor is updated, because TranslationMap reads the previous
            // floor to decide whether to snap.
            TranslationMap(mapModeChanged, mapFloorChanged);

            // Saving these values ends the refresh until the floor or mode changes again.
            playerOnFloor = myPlayerCtrl.onFloorOfCamera;
            mapMode = detailMapMode;
        }

        // Advances any running pan every frame, including frames with no change.
        UpdateTranslation();

        ShowWholeMapPlayers();
        ShowDetailMapPlayers();
        ShowDetailMapUnits();
        ShowDetailMapPortals();

        // Runs last, so a new local player is detected only after this frame's refresh has used
        // the previous one.
        UpdateMyPlayer();
    }

    /// <summary>
    /// Whole-map and detail lookups both use the camera's floor of the viewer.
    /// </summary>
    int myPlayerOnFloorForWholeMap { get { return myPlayerCtrl.onFloorOfCamera; } }
    bool IsAlwaysFullMapDisplay()
    {
        return GameInfoBrisanix.instance.IsReplay();
    }

    /// <summary>
    /// In detail mode, sets the pan target to the tile that holds the viewer's floor and chooses
    /// between animating and snapping. In whole-map mode, centres the full grid and scales it to
    /// fit the panel. The flags report what changed since the last refresh.
    /// </summary>
    void TranslationMap(bool mapModeChanged, bool mapFloorChanged)
    {
        var floorMap = BattleSceneCtrl.instance.floorMap.floorMapping;

        int maxFloor = floorMap.GetLength(1);
        int maxFloorSouth = floorMap.GetLength(0);

        if (detailMapMode)
        {
            for (int belowFloor = 0; belowFloor < maxFloor; ++belowFloor)
            {
                for (int belowFloorSouth = 0; belowFloorSouth < maxFloorSouth; ++belowFloorSouth)
                {
                    if (floorMap[belowFloorSouth, belowFloor] == myPlayerOnFloorForWholeMap && floorMap[belowFloorSouth, belowFloor].HasValue)
                    {
                        int floorSouth = maxFloorSouth - belowFloorSouth - 1;
                        // The target is the negated mirrored tile offset. For example, with 100x80
                        // tiles and 3 rows, grid index 0 on belowFloor 1 gives floorSouth 2 and a
                        // target of (-200, 80, 0).
                        newMapPos = new Vector3(floorPicSize.x * (-floorSouth), floorPicSize.y * belowFloor, 0);
                        oldMapPos = translateHierarchy.localPosition;

                        if (mapFloorChanged)
                        {
                            mapChangeNow = true;

                            // When the previous floor was negative, the map snaps to the target
                            // instead of panning.
                            if (playerOnFloor != null && playerOnFloor.Value < 0)
                            {
                                FinalizeTranslation();
                                return;
                            }
                            if (mapChangeNow)
                            {
                                //移動中なら、動きとしては時間をあわせて遷移させた感じで
                                if (mapChangeFrameCount > 0)
                                {
                                    // The expression equals the elapsed time, so a pan that
                                    // interrupts another lasts as long as the old one had run; for
                                    // example, a default of 0.5 with 0.2 elapsed gives 0.2, and
                                    // the clock restarts. On the first floor change the clock
                                    // still holds its initial 1, giving a duration of 1 while
                                    // start and target already coincide.
                                    mapChangeFrame = defaultMapChangeTime * (mapChangeFrameCount / defaultMapChangeTime);
                                    mapChangeFrameCount = 0;
                                }
                                else
                                {
                                    mapChangeFrame = defaultMapChangeTime;
                                }
                            }
                            else
                            {
                                mapChangeFrame = defaultMapChangeTime;
                            }
                        }
                        else if (mapModeChanged)
                        {
                            // A mode change alone, including a change of viewer, jumps straight to
                            // the target.
                            FinalizeTranslation();
                        }

                        // Detail mode always shows tiles at unit scale.
                        scaleHierarchy.localScale = new Vector3(1, 1, 1);

                        break;
                    }
                }
            }
        }
        else
        {
            // Span between the first and last tile positions; translating by half of it centres
            // the grid. For example, 100x100 tiles on a 3 by 4 grid give a width of 200, a height
            // of 300 and a position of (-100, 150).
            float width = floorPicSize.x * (maxFloorSouth - 1);
            float height = floorPicSize.y * (maxFloor - 1);
            translateHierarchy.localPosition = new Vector3(width / -2, height / 2, 0);

            // Each axis is scaled by the panel size divided by the span's diagonal. For example, a
            // diagonal of √130000 ≈ 360.6 and a 200x200 panel give a scale of about 0.555.
            float diagonal = Mathf.Sqrt(Mathf.Pow(width, 2) + Mathf.Pow(height, 2));
            Vector2 panelSize = mapPanel.sizeDelta;
            scaleHierarchy.localScale = new Vector3(panelSize.x / diagonal, panelSize.y / diagonal, 1);
        }
    }

    /// <summary>
    /// Mode requested through ChangeMapMode; Update copies it into detailMapMode at the start of
    /// its next run.
    /// </summary>
    bool bookingChangeMapMode;
    /// <summary>
    /// Only books the switch. The tab sprite is chosen from the mode still applied at call time, so
    /// toggling out of detail mode loads "TAB_2" and out of whole-map mode loads "TAB_1". Two calls
    /// in one frame cancel the switch but pick the same tab both times.
    /// </summary>
    public void ChangeMapMode()
    {
        bookingChangeMapMode = !bookingChangeMapMode;
        var name = "TAB_" + (detailMapMode ? "2" : "1");
        tabImage.sprite = FindFromMapSpriteTank(name);
    }

    /// <summary>
    /// Returns null for a key that is not in the table.
    /// </summary>
    public Sprite FindFromMapSpriteTank(string key)
    {
        if (floorSpriteTank.GetTable().ContainsKey(key))
        {
            return floorSpriteTank.GetTable()[key];
        }
        else
        {
            return null;
        }
    }


    /// <summary>
    /// Start and target of the detail-mode pan; FinalizeTranslation makes them equal when a pan
    /// ends.
    /// </summary>
    Vector3 oldMapPos = Vector3.zero;
    Vector3 newMapPos = Vector3.zero;

    /// <summary>
    /// Converts a floor id to a grid position, with grid dimension 0 as the outer loop. The point
    /// is built from the mirrored dimension-0 index and then the raw dimension-1 index; a floor id
    /// not in the grid returns null.
    /// </summary>
    SimpleMap.Point GetActorMapPos(int floorIdInActor)
    {
        var battleScene = BattleSceneCtrl.instance;
        var floorMap = battleScene.floorMap;
        var floorMapping = floorMap.floorMapping;

        int maxFloor = floorMapping.GetLength(0);
        int maxFloorSouth = floorMapping.GetLength(1);

        for (int belowFloor = 0; belowFloor < maxFloor; ++belowFloor)
        {
            for (int belowFloorSouth = 0; belowFloorSouth < maxFloorSouth; ++belowFloorSouth)
            {
                if (floorMapping[belowFloor, belowFloorSouth].HasValue == false)
                {
                    continue;
                }

                if (floorIdInActor == floorMapping[belowFloor,belowFloorSouth].Value)
                {
                    int floorSouth = maxFloor - belowFloor - 1;
                    return new SimpleMap.Point(floorSouth, belowFloorSouth);
                }
            }
        }

        return null;
    }

    /// <summary>
    /// In whole-map mode, builds a per-cell bitmask of the players standing there and picks each
    /// cell's marker sprite by that mask. In detail mode, hides all markers once per switch.
    /// </summary>
    void ShowWholeMapPlayers()
    {
        if (detailMapMode == false)
        {
            wholeMapInvisibled = false;
            var floorMap = BattleSceneCtrl.instance.floorMap.floorMapping;

            int maxFloor = floorMap.GetLength(1);
            int maxFloorSouth = floorMap.GetLength(0);

            int[,] showFloorPlayers = new int[maxFloor, maxFloorSouth];

            List<PlayerCtrl> playerList = PlayerCtrl.GetPlayerList();
            foreach (var pCtrl in playerList)
            {
                var floor = pCtrl.onFloor;
                var playerFloorPos = GetActorMapPos(floor);

                if (playerFloorPos != null)
                {
                    // The player number is one less than SearchMine's result, so the first player
                    // sets bit 1, the second bit 2 and the third bit 4. For example, players one
                    // and three on the same floor give mask 5, which selects
                    // wholeMapPlayersSprites[5].
                    int playerNumber = GameInfoBrisanix.instance.SearchMine(pCtrl.ownerUserId) - 1;
                    int signal = CommonMathExtendMethods.ToInt(Mathf.Pow(2, playerNumber));
                    // Players whose floor is not in the grid were skipped by the null check above.
                    showFloorPlayers[playerFloorPos.y, playerFloorPos.x] |= signal;
                }
            }

            int pasteYLength = wholeMapPlayersPaste.GetLength(0);
            int pasteZLength = wholeMapPlayersPaste.GetLength(1);
            for (int paY = 0; paY < pasteYLength; paY++)
            {
                for (int paZ = 0; paZ < pasteZLength; paZ++)
                {
                    if (wholeMapPlayersPaste[paY, paZ] != null)
                    {
                        if (showFloorPlayers[paY, paZ] != 0)
                        {
                            if (wholeMapPlayersPaste[paY, paZ].gameObject.activeSelf == false)
                            {
                                wholeMapPlayersPaste[paY, paZ].gameObject.SetActive(true);
                            }
                            // The sprite array is indexed by the mask, so it needs an entry for
                            // each combination of player bits that can occur.
                            wholeMapPlayersPaste[paY, paZ].sprite = wholeMapPlayersSprites[showFloorPlayers[paY, paZ]];
                        }
                        else
                        {
                            if (wholeMapPlayersPaste[paY, paZ].gameObject.activeSelf)
                            {
                                wholeMapPlayersPaste[paY, paZ].gameObject.SetActive(false);
                            }
                            // Empty cells still receive entry 0 while they are hidden.
                            wholeMapPlayersPaste[paY, paZ].sprite = wholeMapPlayersSprites[showFloorPlayers[paY, paZ]];
                        }
                    }
                }
            }
        }
        else
        {
            if (wholeMapInvisibled == false)
            {
                wholeMapInvisibled = true;
                int pasteYLength = wholeMapPlayersPaste.GetLength(0);
                int pasteZLength = wholeMapPlayersPaste.GetLength(1);
                for (int paY = 0; paY < pasteYLength; paY++)
                {
                    for (int paZ = 0; paZ < pasteZLength; paZ++)
                    {
                        if (wholeMapPlayersPaste[paY, paZ] != null)
                        {
                            if (wholeMapPlayersPaste[paY, paZ].gameObject.activeSelf)
                            {
                                wholeMapPlayersPaste[paY, paZ].gameObject.SetActive(false);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// In detail mode, shows player icons again after a switch back and lets the watcher Check its
    /// list. In whole-map mode, hides them once. Player icons are toggled through their own
    /// SetActive, while unit and portal icons are toggled through their GameObject.
    /// </summary>
    void ShowDetailMapPlayers()
    {
        if (detailMapMode)
        {
            if (detailMapPlayersInvisibled)
            {
                detailMapPlayersInvisibled = false;
                foreach (var data in players.data.Values)
                {
                    if (data != null && data.gameObject.activeSelf == false)
                    {
                        data.SetActive(true);
                    }
                }
            }
            // Check runs only here, so the set of player icons is not refreshed while the whole
            // map is shown.
            players.Check();
        }
        else
        {
            if (detailMapPlayersInvisibled == false)
            {
                detailMapPlayersInvisibled = true;
                foreach (var data in players.data.Values)
                {
                    if (data != null && data.gameObject.activeSelf)
                    {
                        data.SetActive(false);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Follows the pattern of ShowDetailMapPlayers for target-unit icons.
    /// </summary>
    void ShowDetailMapUnits()
    {
        if (detailMapMode)
        {
            if (detailMapUnitsInvisibled)
            {
                detailMapUnitsInvisibled = false;
                foreach (var data in units.data.Values)
                {
                    if (data != null && data.gameObject.activeSelf == false)
                    {
                        data.gameObject.SetActive(true);
                    }
                }
            }
            units.Check();
        }
        else
        {
            if (detailMapUnitsInvisibled == false)
            {
                detailMapUnitsInvisibled = true;
                foreach (var data in units.data.Values)
                {
                    if (data != null && data.gameObject.activeSelf)
                    {
                        data.gameObject.SetActive(false);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Follows the same pattern for portal icons.
    /// </summary>
    void ShowDetailMapPortals()
    {
        if (detailMapMode)
        {
            if (detailMapPortalsInvisibled)
            {
                detailMapPortalsInvisibled = false;
                foreach (var data in portals.data.Values)
                {
                    if (data != null && data.gameObject.activeSelf == false)
                    {
                        data.gameObject.SetActive(true);
                    }
                }
            }
            portals.Check();
        }
        else
        {
            if (detailMapPortalsInvisibled == false)
            {
                detailMapPortalsInvisibled = true;
                foreach (var data in portals.data.Values)
                {
                    if (data != null && data.gameObject.activeSelf)
                    {
                        data.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds the portal icon source from every unit in the summoning groups plus the owner unit of
    /// each living enemy, deduplicated by unit id. The list is rebuilt only when the enemy count or
    /// the created portal count has changed since the last build.
    /// </summary>
    List<EnemyUnitCtrl> GetPortalList()
    {
		int portalCount = BattleSceneCtrl.instance.summoningManager.createdPortalAmount;
        var enemyList = EnemyManager.instance.enemyList;

        if (portalListCache == null || enemyListOldCount != enemyList.Count || portalListOldCount != portalCount)
        {
            var portalMap = BattleSceneCtrl.instance.summoningManager.getGroup();

            var portalMapKeys = portalMap.GetKeys();
            // Keying by unit id merges a unit that is both a group member and an enemy owner into
            // one entry; the later write replaces the earlier one.
            Dictionary<int, EnemyUnitCtrl> unitDic = new Dictionary<int, EnemyUnitCtrl>();

            for (int index = 0; index < portalMapKeys.Length; ++index)
            {
                foreach (var portal in portalMap[portalMapKeys[index]])
                {
                    unitDic[portal.GetUnitID()] = portal;
                }
            }

            for (int index = 0; index < enemyList.Count; ++index)
            {
                EnemyCtrl ec = enemyList[index].GetComponent<EnemyCtrl>();
                // Dead enemies add nothing, and owner ids not found in allUnits are dropped.
                if (!ec.status.died)
                {
                    int key = ec.ownerUnitID;
                    var unit = BattleSceneCtrl.instance.allUnits.Find(eu => eu.GetUnitID() == key);
                    if (unit != null)
                    {
                        unitDic[key] = unit;
                    }
                }
            }
            
            // The cache is a copied list, separate from the dictionary.
            EnemyUnitCtrl[] eUnitCtrls = new EnemyUnitCtrl[unitDic.Values.Count];
            unitDic.Values.CopyTo(eUnitCtrls, 0);
            portalListCache = new List<EnemyUnitCtrl>(eUnitCtrls);
            enemyListOldCount = enemyList.Count;
            portalListOldCount = portalCount;
        }

        return portalListCache;
    }


    /// <summary>
    /// Places the map on the viewer's floor at startup so that the first frame shows no pan, then
    /// loads the pan duration and its default from BattleParams. If several cells hold the floor,
    /// the last one scanned sets the position; if none do, the position is left unchanged.
    /// </summary>
    private void InitTranslation()
    {
        var floorMap = BattleSceneCtrl.instance.floorMap.floorMapping;

        int maxFloor = floorMap.GetLength(1);
        int maxFloorSouth = floorMap.GetLength(0);

        for (int belowFloor = 0; belowFloor < maxFloor; ++belowFloor)
        {
            for (int belowFloorSouth = 0; belowFloorSouth < maxFloorSouth; ++belowFloorSouth)
            {
                if (floorMap[belowFloorSouth, belowFloor] == myPlayerOnFloorForWholeMap && floorMap[belowFloorSouth, belowFloor].HasValue)
                {
                    int floorSouth = maxFloorSouth - belowFloorSouth - 1;
                    var pos = new Vector3(floorPicSize.x * (-floorSouth), floorPicSize.y * belowFloor, 0);
                    translateHierarchy.localPosition = pos;
                    oldMapPos = pos;
                }
            }
        }

        mapChangeFrame = defaultMapChangeTime = BattleParams.instance.defaultMapChangeTime;    // カメラ移動にかかる時間
    }

    /// <summary>
    /// Pan state: the rate is elapsed time over duration, and the count is elapsed seconds,
    /// starting at 1 and reset to 0 when a pan ends.
    /// </summary>
    float mapChangeRate;
    bool mapChangeNow = false;
    float mapChangeFrame;     // カメラ移動にかかる時間
    float mapChangeFrameCount = 1f;
    float defaultMapChangeTime;
    /// <summary>
    /// Moves the map from oldMapPos toward newMapPos with Lerp at elapsed over duration, and ends
    /// the pan once that ratio reaches 1. Leaving detail mode during a pan stops it without moving
    /// the map.
    /// </summary>
    void UpdateTranslation()
    {
        if (mapChangeNow)
        {
            if (!detailMapMode)
            {
                FinalizeTranslation();
                return;
            }
            mapChangeFrameCount += Time.deltaTime;
            mapChangeRate = mapChangeFrameCount / mapChangeFrame;
            translateHierarchy.localPosition = Vector3.Lerp(oldMapPos, newMapPos, mapChangeRate);

            if (mapChangeRate >= 1.0f)
            {
                FinalizeTranslation();
            }
        }
    }

    /// <summary>
    /// Ends a pan. In detail mode the map jumps to the target; in either mode the pan flag clears,
    /// the target becomes the new start and the clock resets to 0.
    /// </summary>
    void FinalizeTranslation()
    {
        if (detailMapMode)
        {
            translateHierarchy.localPosition = newMapPos;
        }
        mapChangeNow = false;
        oldMapPos = newMapPos;
        mapChangeFrameCount = 0;
    }
}
