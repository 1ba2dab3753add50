/*
 * Drives a computer-controlled player each frame by choosing a movement target, steering the input
 * axis toward the navigation destination, and choosing the nearest foe to attack. Update first
 * calls SetTarget, which refreshes the alive enemy and unit lists and either keeps the current
 * target or picks a new one by priority: enemies, then units, portals or a helped actor, then a
 * neighbouring floor, and otherwise random wandering. AttackEnemy then reads those same lists.
 * Floor exploration keeps a set of visited floors and stacks of floor moves so the bot can step
 * back along its path. RecievedInstraction lets numbered chat actions follow a player, hold still,
 * switch priority, buff or restore stats, emote or reply. Nothing runs until
 * AddNavigationComponent has created navigationUnit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Needs a PlayerCtrl on the same GameObject; playerCtrl caches it on first access, and most
/// methods read its onFloor and status.
/// </summary>
public class PlayerBotCtrl : MonoBehaviour 
{
    /// <summary>
    /// Bounds in seconds for how long one random wandering direction is held; Update draws a new
    /// interval from this range each time the axis changes.
    /// </summary>
    public float inputTimeMin = 3f;
    public float inputTimeMax = 10f;

    /// <summary>
    /// AttackEnemy only accepts foes within attackRange. While nothing is in reach it adds
    /// attackRangeIncrease every attackRangeExtenederTime seconds. defaultAttackRange is restored
    /// when no foes remain or an ENEMY or UNIT target is lost.
    /// </summary>
    public float defaultAttackRange = 3;
    public float attackRange = 3;
    public float attackRangeIncrease = 1;
    public float attackRangeExtenederTime = 7;

    private PlayerCtrl _playerCtrl = null;
    /// <summary>
    /// Set once, when a timed battle has under 30 seconds left. From then on, choices go
    /// nearest-first and units are no longer picked.
    /// </summary>
    private bool last30seconds = false;

    protected PlayerBotCtrl.MoveType moveType { get; set; }
    protected FloorMoveType floorMoveType { get; set; }

    /// <summary>
    /// When set, SetTarget records floor moves as FORWARD instead of using the bot's own request.
    /// </summary>
    public bool manualInputted { get; set; }
    /// <summary>
    /// Direction SetTargetFloorCenter chose for the last floor hop; SetTarget uses it to push onto
    /// or pop the move histories.
    /// </summary>
    protected FloorMoveType floorMoveTypeBotRequest { get; set; }

    public Vector2 axis { get; set; }
    /// <summary>
    /// Set by action 5 and cleared by action 4. When set, enemy, unit and portal picks go
    /// nearest-first instead of random, and units are not chosen as fallback targets.
    /// </summary>
    public bool clearPriority { get; set; }
    /// <summary>
    /// Counts up to leaveItTime (10 s). While it is below that, Update zeroes the axis, so setting
    /// it to 0 (action 6) holds the bot still for 10 seconds.
    /// </summary>
    public float leaveItTimer { get; set; }
    float leaveItTime { get { return 10f; } }
    /// <summary>
    /// Player to follow, set by action 3 from that player's owner; SetTarget drops it once its
    /// status reports died.
    /// </summary>
    public ActorCtrl helpActor { get; set; }

    public bool emotesRequest { get; set; }


    public Transform target { get; set; }

    protected int lastFloorId { get; set; }

    /// <summary>
    /// Random-walk clock: inputingTimer counts up to inputingTime, then a new axis and a new
    /// interval are drawn.
    /// </summary>
    protected float inputingTimer;
    protected float inputingTime;


    public bool attackRequest { get; set; }
    protected Transform attackTarget { get; set; }
    /// <summary>
    /// Seconds spent without an in-range attack target; see AttackEnemy.
    /// </summary>
    protected float attackRangeExtenederTimer;

    PlayerCtrl playerCtrl { get { if (_playerCtrl == null) { _playerCtrl = GetComponent<PlayerCtrl>(); } return _playerCtrl; } }

    protected NavigationUnit navigationUnit;



    /// <summary>
    /// Floors the bot has stood on; SetTargetFloorCenter prefers neighbours that are not in this
    /// set.
    /// </summary>
    HashSet<int> _expFloorIds = null;
    protected HashSet<int> expFloorIds { get { if (_expFloorIds == null) { _expFloorIds = new HashSet<int>(); } return _expFloorIds; } set { _expFloorIds = value; } }

    /// <summary>
    /// SetTargetSummonPortal adds the unit id of each non-stone portal it targets.
    /// </summary>
    HashSet<int> _expPortalIds = null;
    protected HashSet<int> expPortalIds { get { if (_expPortalIds == null) { _expPortalIds = new HashSet<int>(); } return _expPortalIds; } set { _expPortalIds = value; } }

    /// <summary>
    /// Stack of floors along the current path. FORWARD hops push the new floor, skipping a repeat
    /// of the top, and BACK or BOSSROOM_BACK hops pop it, so the second-to-last entry is the floor
    /// to return to.
    /// </summary>
    List<int> _floorMoveHistory = null;
    protected List<int> floorMoveHistory { get { if (_floorMoveHistory == null) { _floorMoveHistory = new List<int>(); } return _floorMoveHistory; } set { _floorMoveHistory = value; } }

    /// <summary>
    /// Same kind of stack, but it starts only after the bot first stands on floor 1; RANDOM hops
    /// neither push nor pop it.
    /// </summary>
    List<int> _bossMeetedfloorMoveHistory = null;
    protected List<int> bossMeetedFloorMoveHistory { get { if (_bossMeetedfloorMoveHistory == null) { _bossMeetedfloorMoveHistory= new List<int>(); } return _bossMeetedfloorMoveHistory; } set { _bossMeetedfloorMoveHistory = value; } }

    /// <summary>
    /// bossMeeted is set the first time the bot stands on floor 1. bossSpawned is set once a
    /// BrisanixStoneCtrl is found booted or is chosen as a target. Neither is cleared in this
    /// class.
    /// </summary>
    bool bossMeeted;
    bool bossSpawned;


    CharaAnimation _myPlayerCharaAnimation = null;
    CharaAnimation myPlayerCharaAnimation { get { if (_myPlayerCharaAnimation == null && playerCtrl != null) { _myPlayerCharaAnimation = playerCtrl.GetComponent<CharaAnimation>(); } return _myPlayerCharaAnimation; } }


    private CharacterMove _myPlayerCharaMove = null;
    private CharacterMove myPlayerCharaMove { get { if (_myPlayerCharaMove == null && playerCtrl != null) { _myPlayerCharaMove = playerCtrl.GetComponent<CharacterMove>(); } return _myPlayerCharaMove; } }

    /// <summary>
    /// True while the stats are buffed by action 1 or 6; it stops a second buff and stops a restore
    /// when nothing was buffed.
    /// </summary>
    bool powerUped;

    /// <summary>
    /// Rebuilt by SetTarget each frame from PlayerCtrl's target caches; AttackEnemy reads them
    /// later in the same frame.
    /// </summary>
    List<EnemyUnitCtrl> aliveUnits;
    List<EnemyCtrl> aliveEnemies;

    /// <summary>
    /// Waits frame by frame until the NavigationManager is done or the battle times up, then
    /// registers this GameObject on the player's current floor. Until then navigationUnit stays
    /// null and Update returns at once, so the bot does nothing.
    /// </summary>
    private IEnumerator AddNavigationComponent() 
    {
        while (!NavigationManager.instance.IsDone && !BattleSceneCtrl.instance.is_timeup)
        {
            yield return null;
        }
        if (BattleSceneCtrl.instance.is_timeup) { yield break; }

        if (playerCtrl != null) {

            navigationUnit = NavigationManager.instance.AddUnit( playerCtrl.onFloor, gameObject );
            navigationUnit.preventOffGridNavigation = false;
            navigationUnit.notDirectMove = true;

            navigationUnit.attributes = Apex.Common.AttributeMask.Default;
        }
	}
    
        
    /// <summary>
    /// Starts in FLOOR mode with a random axis inside the unit square. lastFloorId of -1 marks that
    /// no floor has been recorded yet, which stops SetTarget from re-targeting on the first floor
    /// it notes.
    /// </summary>
    protected virtual void Awake ()
    {
        moveType = MoveType.FLOOR;
        floorMoveType = FloorMoveType.FORWARD;

        axis = new Vector2(UnityEngine.Random.Range(-1.0f, 1.0f), UnityEngine.Random.Range(-1.0f, 1.0f));

        lastFloorId = -1;

        if (NavigationManager.instance)
        {
            StartCoroutine(AddNavigationComponent());
        }
	}

    /// <summary>
    /// Base Power and evasion captured in Start, and written back when a buff from action 1 or 6 is
    /// removed.
    /// </summary>
    int motoPower ;
    float motoEvasion;

    // Use this for initialization
    protected virtual void Start () 
    {
        // Read before any action can buff the stats, so a later restore puts back these values.
        if (playerCtrl != null)
        {
            motoPower = playerCtrl.status._Power;
            motoEvasion = playerCtrl.status._evasionRate;
        }

        // Timers start full, so the bot is not held still and the first action 1 or 2 from another
        // user is answered at once.
        leaveItTimer = leaveItTime;

        reply001timer = reply001time;
        reply002timer = reply002time;
    }
	
	// Update is called once per frame
        protected virtual void Update()
        {
            // A null unit means AddNavigationComponent is still waiting.
            if (navigationUnit == null) { return; }
            // limitSeconds > 0 limits this to timed battles. Clearing the target once forces a
            // fresh pick under the last-30-seconds rules.
            if (!last30seconds && BattleSceneCtrl.instance.battleTimeCounter.limitSeconds > 0 && BattleSceneCtrl.instance.battleTimeCounter.remainSeconds < 30) {
                last30seconds = true;
                target = null;
            }

            // (自分以外の)接近中の相手がいるのに周りを歩く場合、暇とみなしてまた戦闘ルートに復帰
            if (helpActor != null && moveType != MoveType.HELP && playerCtrl.onFloor == GameInfoBrisanix.instance.SearchFloorID(helpActor.gameObject))
            {
                target = null;
            }
            // SetTarget must run before AttackEnemy, because it refreshes aliveUnits and
            // aliveEnemies, which AttackEnemy iterates.
            SetTarget();
            AttackEnemy();

            // In RANDOM mode the bot wanders. With no target it draws a new random axis every
            // inputTimeMin to inputTimeMax seconds; it stands still once a target appears.
            if (moveType == MoveType.RANDOM)
            {
                if (target == null)
                {
                    if (inputingTimer > inputingTime)
                    {
                        axis = new Vector2(UnityEngine.Random.Range(-1.0f, 1.0f), UnityEngine.Random.Range(-1.0f, 1.0f));
                        inputingTimer = 0;
                        inputingTime = UnityEngine.Random.Range(inputTimeMin, inputTimeMax);
                    }
                    inputingTimer += Time.deltaTime;
                }
                else
                {
                    axis = Vector2.zero;
                    inputingTimer = 0;
                }
            }
            else
            {
                // Steers while a target exists and the unit has not arrived; the axis follows the
                // offset from the saved navigation destination to the player.
                if (playerCtrl != null && target != null && !navigationUnit.saveArrive)
                {

                    PlayerCtrl player = playerCtrl;


                    // While an attack or skill is in progress, the character turns toward the
                    // attack target, or toward the movement target if there is none.
                    if (IsAttacking())
                    {
                        Transform target = attackTarget != null ? attackTarget : this.target;
                        myPlayerCharaMove.SetDirection(target.position - playerCtrl.transform.position, false);
                    }

                    // When the saved destination is flagged as used, Update returns here, so the
                    // emote check and the timers below skip this frame.
                    if (navigationUnit.saveDestinationForNotDirectMoveUsed) {
                        return;
                    }

                    // The offset is flattened to XZ and rotated 45 degrees about Y before becoming
                    // the 2D axis. For example, (1, 0, 0) becomes about (0.707, 0, -0.707), giving
                    // an axis of (0.707, -0.707); confusion multiplies both by -1, giving (-0.707,
                    // 0.707).
                    Vector3 direction = playerCtrl.transform.position - navigationUnit.saveDestinationForNotDirectMove;
                    var directionQ = Quaternion.Euler(0, 45, 0) * new Vector3(direction.x, 0f, direction.z);

                    float confusion = player.status._confusion ? -1 : 1;

                    axis = new Vector2(directionQ.x * confusion, directionQ.z * confusion).normalized;

                    // While the action-6 hold runs, the computed axis is discarded.
                    if (leaveItTimer < leaveItTime)
                    {
                        axis = Vector2.zero;
                    }
                }
                else if (playerCtrl != null && target != null && navigationUnit.saveArrive)
                {
                    // エネミーを探したが見つからなかった場合
                    bool SetNewNavigation = false;
                    if (helpActor != null && helpActor.transform == target)
                    {
                        if (Vector3.Distance(playerCtrl.transform.position, helpActor.transform.position) > 3f )
                        {
                            // 助けようとしている敵がそれなりに離れているなら
                            SetNewNavigation = true;
                        }
                    }
                    else {
                        SetNewNavigation = true;
                    }

                    // Re-sending the target restarts navigation; when the helped actor is within 3
                    // units, the bot stands still instead.
                    if(SetNewNavigation)
                    {
                        navigationUnit.SetTarget(target);
                    }
                    else
                    {
                        axis = Vector2.zero;
                    }
                }
                else
                {
                    axis = Vector2.zero;
                }
            }

            // An emote request is dropped once the appeal animation is playing, or at once if
            // there is no CharaAnimation.
            if (emotesRequest)
            {
                if (myPlayerCharaAnimation == null || IsEmoting())
                {
                    emotesRequest = false;
                }
            }


            // Each timer stops counting once it reaches its limit, so it reads as ready until
            // something resets it.
            if (leaveItTimer < leaveItTime)
            {
                leaveItTimer += Time.deltaTime;
            }

            if (reply001timer < reply001time)
            {
                reply001timer += Time.deltaTime;
            }

            if (reply002timer < reply002time)
            {
                reply002timer += Time.deltaTime;
            }
        }

     

    /// <summary>
    /// Reports true in every case.
    /// </summary>
    public bool IsMove() {
        return true;
    }

    /// <summary>
    /// Coroutine that calls the given EventDelegate after waitTime seconds; it must be started with
    /// StartCoroutine.
    /// </summary>
    public IEnumerator ReleaseButton(float waitTime, EventDelegate method)
    {
        yield return new WaitForSeconds(waitTime);
        method.Execute();
    }


    /// <summary>
    /// Refreshes the alive lists, then either keeps the current target when its mode's check passes
    /// or picks anew with the local SetTarget action. Afterwards, in FLOOR or HELP mode, it records
    /// each floor change or arrival into the visited set and the move histories.
    /// </summary>
    protected virtual void SetTarget()
    {
        if (playerCtrl == null) { return; }


        aliveUnits = GetAliveTarget<EnemyUnitCtrl>(playerCtrl.TargetUnitList);
        aliveEnemies = GetAliveTarget<EnemyCtrl>(playerCtrl.TargetEnemyList);

        // Enemies come first. Without a helped actor, units follow (unless clearPriority or the
        // last 30 seconds applies), then portals. With a helped actor, the order is portals, the
        // helped actor, then units. A neighbouring floor comes next, and RANDOM wandering if
        // nothing is left. Each picker clears target when it finds nothing, so the next one runs.
        System.Action SetTarget = () => {
            if (helpActor != null && playerCtrl.onFloor == GameInfoBrisanix.instance.SearchFloorID(helpActor.gameObject))
            {
                SetTargetHelpActor();
            }
            SetTargetEnemy();
            if (helpActor == null)
            {
                if (target == null && !clearPriority && !last30seconds) { SetTargetUnit(); }
                if (target == null) { SetTargetSummonPortal(); }
            }
            else
            {
                if (target == null) { SetTargetSummonPortal(); }
                if (target == null) { SetTargetHelpActor(); }
                if (target == null && !clearPriority && !last30seconds) { SetTargetUnit(); }
            }
            if (target == null) { SetTargetFloorCenter(); }
            if (target == null) { moveType = MoveType.RANDOM; }
        };

        bool containe = false;

        PlayerCtrl player = playerCtrl;

        if (target == null)
        {
            SetTarget();
        }
        else if (moveType == MoveType.HELP)
        {
            if (helpActor != null && helpActor.status.died)
            {
                helpActor = null;
            }
            if (helpActor == null)
            {
                SetTarget();
            }
        }
        else if (moveType == MoveType.PORTAL)
        {
            if (aliveEnemies.Count <= 0)
            {
                foreach (SummoningPortalCtrl portal in BattleSceneCtrl.instance.summoningManager.GetSummoningPortals(player.onFloor))
                {
                    if (portal.transform == target)
                    {
                        if (portal.GetFloorID() == player.onFloor)
                        {
                            containe = true;
                        }
                        break;
                    }
                }
            }
            if (!containe)
            {
                SetTarget();
            }

        }
        else if (moveType == MoveType.ENEMY)
        {
            foreach (EnemyCtrl enemy in aliveEnemies)
            {
                if (enemy.transform == target)
                {
                    containe = true;
                    break;
                }
            }
            if (!containe)
            {
                SetTarget();
                attackRangeExtenederTimer = 0;
                attackRange = defaultAttackRange;
            }
        }
        else if (moveType == MoveType.UNIT)
        {
            foreach (EnemyUnitCtrl unit in aliveUnits)
            {
                if (unit != null && unit.transform == target)
                {
                    if (unit.GetFloorID() == player.onFloor)
                    {
                        containe = true;
                    }
                    break;
                }
            }
            if (!containe)
            {
                SetTarget();
                attackRangeExtenederTimer = 0;
                attackRange = defaultAttackRange;
            }
        }

        if (moveType == MoveType.FLOOR || moveType == MoveType.HELP)
        {
            if (playerCtrl != null && target != null)
            {
                floorMoveType = manualInputted || moveType == MoveType.HELP ? FloorMoveType.FORWARD : floorMoveTypeBotRequest;
                // Records once per floor change, or whenever navigation reports arrival.
                if (lastFloorId != player.onFloor || navigationUnit.saveArrive)
                {
                    expFloorIds.Add(player.onFloor);
                    // FORWARD pushes unless the floor is already on top; for example, [3, 5] on
                    // floor 8 becomes [3, 5, 8]. BACK and BOSSROOM_BACK pop, so stepping back to
                    // floor 5 turns [3, 5, 8] into [3, 5].
                    if (floorMoveType == FloorMoveType.FORWARD)
                    {
                        if (floorMoveHistory.Count == 0 || floorMoveHistory[floorMoveHistory.Count - 1] != player.onFloor)
                        {
                            floorMoveHistory.Add(player.onFloor);
                        }
                    }
                    else if (floorMoveType == FloorMoveType.BACK || floorMoveType == FloorMoveType.BOSSROOM_BACK)
                    {
                        if (floorMoveHistory.Count > 0)
                        {
                            floorMoveHistory.RemoveAt(floorMoveHistory.Count - 1);
                        }
                    }
                    // Floor 1 sets bossMeeted. From then on the boss-room history is kept too: it
                    // is popped on BOSSROOM_BACK and pushed on FORWARD or BACK.
                    if (player.onFloor == 1)
                    {
                        bossMeeted = true;
                    }
                    if (bossMeeted)
                    {
                        if (floorMoveType == FloorMoveType.BOSSROOM_BACK)
                        {
                            if (bossMeetedFloorMoveHistory.Count > 0)
                            {
                                bossMeetedFloorMoveHistory.RemoveAt(bossMeetedFloorMoveHistory.Count - 1);
                            }
                        }
                        else if (floorMoveType != FloorMoveType.RANDOM)
                        {
                            if (bossMeetedFloorMoveHistory.Count == 0 || bossMeetedFloorMoveHistory[bossMeetedFloorMoveHistory.Count - 1] != player.onFloor)
                            {
                                bossMeetedFloorMoveHistory.Add(player.onFloor);
                            }
                        }
                    }
                    // In FLOOR mode, reaching a new floor immediately picks the next target,
                    // except on the first floor ever recorded.
                    if (moveType == MoveType.FLOOR && lastFloorId != -1)
                    {
                        SetTarget();
                    }
                    lastFloorId = player.onFloor;
                }
            }
        }
    }
    /// <summary>
    /// Chooses a portal on the player's floor. Normally the choice is random; otherwise it takes
    /// the last BrisanixStoneCtrl in the list, or else the nearest portal.
    /// </summary>
    protected virtual void SetTargetSummonPortal()
    {

        PlayerCtrl player = playerCtrl;

        List<SummoningPortalCtrl> portals = BattleSceneCtrl.instance.summoningManager.GetSummoningPortals(player.onFloor);

        // boss portalになる直前になるまでは、boss portalを選ばないようにしてみる
        // まだbossportalだけだったら、検討はしてみよう
        List<SummoningPortalCtrl> Normals = portals;
        if (Normals.Count > 0)
        {
            SummoningPortalCtrl portal = null;
            if (!clearPriority && !last30seconds) {
                portal = Normals[UnityEngine.Random.Range(0, Normals.Count)];
	        }else {
                foreach (var p in Normals) {
                    if (p is BrisanixStoneCtrl) {
                        portal = p;
                    }
                }
                if (portal == null) {
                    portal = Nearest(Normals);
                }

            }

            bool ok = true;
            // A stone picked at random is accepted until a boss has spawned. After that it rerolls
            // up to 100 times among the portals, which can still land on the stone. When the stone
            // is the only portal, it is refused until BattleRankWatcher.complete reaches 100,
            // which leaves target null.
            if (!clearPriority && !last30seconds && portal is BrisanixStoneCtrl)
            {
                // ボスが湧く前は、ひとつだけ置いて消える設定。すでに湧いたと判定されているなら、すぐにターゲットを切り替える。
                if (((portal as BrisanixStoneCtrl)).booted)
                {
                    bossSpawned = true;
                }

                if (!bossSpawned)
                {
                    ok = true;
                }
                else if (Normals.Count > 1)
                {
                    for (int i = 0; portal is BrisanixStoneCtrl && i < 100; i++)
                    {
                        portal = Normals[UnityEngine.Random.Range(0, Normals.Count)];
                    }
                    ok = true;
                }
                else if (BattleRankWatcher.instance.complete < 100 && !last30seconds)
                {
                    ok = false;
                }
                else
                {
                    ok = true;
                }
            }

            // Normal portals are recorded by unit id; targeting the stone itself sets bossSpawned.
            if (ok)
            {
                target = portal.transform;
                navigationUnit.SetTargetPosition(target.position);
                moveType = MoveType.PORTAL;
                if (!(portal is BrisanixStoneCtrl))
                {
                    expPortalIds.Add(portal.GetUnitID());
                }
                else
                {
                    bossSpawned = true;
                }
            }
            else
            {
                target = null;
            }
        }
        else
        {
            target = null;
        }
    }

    // 一番近いターゲットがターゲット
    public T Nearest<T>(List<T> targets) where T : ActorCtrl
    {
        float minimumDistance = float.PositiveInfinity;

        PlayerCtrl player = playerCtrl;

        T nearestTarget = null;
        foreach (T t in targets)
        {
            float distance = Vector3.Distance(t.transform.position, player.transform.position);
            if (distance < minimumDistance)
            {
                minimumDistance = distance;
                nearestTarget = t;
            }
        }
        return nearestTarget;
    }

    /// <summary>
    /// Passes the actor's transform to navigationUnit.SetTarget, as SetTargetEnemy does, while
    /// units, portals and floors pass a position instead.
    /// </summary>
    protected virtual void SetTargetHelpActor()
    {
        if (helpActor != null)
        {
            target = helpActor.transform;
            navigationUnit.SetTarget(target);
            moveType = MoveType.HELP;
        }
        else
        {
            target = null;
        }
    }
    /// <summary>
    /// Keeps entries whose IsAlive() is true and that have an actor, then casts with as, so an
    /// actor of another type becomes a null entry.
    /// </summary>
    protected List<T> GetAliveTarget<T>(List<BattleSceneCtrl.TargetCacheInfo> list) where T : ActorCtrl
    {
        return list.FindAll(e => e.IsAlive() && e.status.actor != null).ConvertAll(e => e.status.actor as T);
    }

    /// <summary>
    /// Always clears target first, so an empty list leaves it null for the next picker in
    /// SetTarget's chain. Picks at random normally, and the nearest enemy under clearPriority or in
    /// the last 30 seconds.
    /// </summary>
    protected virtual void SetTargetEnemy()
    {
        target = null;

        if (aliveEnemies.Count <= 0) { return; }

        EnemyCtrl enemy = null;
        if (!clearPriority && !last30seconds) {
            enemy = aliveEnemies[Random.Range(0, aliveEnemies.Count)];
        }else {
            enemy = Nearest<EnemyCtrl>(aliveEnemies);
        }
        if (enemy == null) { return; }

        target = enemy.transform;
        navigationUnit.SetTarget(target);
        moveType = MoveType.ENEMY;
    }
    /// <summary>
    /// Same selection rule for units, but navigation receives the unit's position at this moment.
    /// </summary>
    protected virtual void SetTargetUnit()
    {
        if (aliveUnits.Count > 0)
        {
            if (!clearPriority && !last30seconds) {
                target = aliveUnits[Random.Range(0, aliveUnits.Count)].transform;
            }
            else {
                target = Nearest(aliveUnits).transform;
            }
            navigationUnit.SetTargetPosition(target.position);
            moveType = MoveType.UNIT;
        }
        else
        {
            target = null;
        }
    }
    /// <summary>
    /// Finds the player's floor in floorMapping and collects the floor ids of its four orthogonal
    /// neighbours. It then picks an unexplored neighbour at random, or else the previous floor from
    /// a move history, or else any neighbour at random, and sets floorMoveTypeBotRequest to match.
    /// </summary>
    protected virtual void SetTargetFloorCenter()
    {
        PlayerCtrl player = playerCtrl;


        BattleSceneCtrl battleSceneCtrl = BattleSceneCtrl.instance;
        BattleFloorMap floorMap = battleSceneCtrl.floorMap;

        Dictionary<int, BattleFloorInfo> battleFloorInfo = floorMap.battleFloorInfo;
        int?[,] floorMapping = floorMap.floorMapping;

        List<int> condidateFloors = new List<int>();

        int sz_x = floorMapping.GetLength(0);
        int sz_z = floorMapping.GetLength(1);

        // The scan skips the outer ring of cells so that i±1 and j±1 stay inside the array, and
        // only the first cell holding the player's floor is used. For example, a match at [2, 3]
        // checks [2, 2], [2, 4], [1, 3] and [3, 3].
        System.Action makeCondidateFloors = () => {
            for (int i = 1; i < sz_x - 1; i++)
            {
                for (int j = 1; j < sz_z - 1; j++)
                {
                    if (floorMapping[i, j].HasValue && floorMapping[i, j] == player.onFloor)
                    {
                        int[] list_i = new int[] { i, i, i - 1, i + 1 };
                        int[] list_j = new int[] { j - 1, j + 1, j, j };
                        for (int k = 0; k < 4; k++)
                        {
                            int? floor = floorMapping[list_i[k], list_j[k]];
                            if (floor.HasValue) {
                                condidateFloors.Add(floor.Value);
                            }
                        }
                        return;
                    }
                }
            }
        };
        makeCondidateFloors();

        if (condidateFloors.Count > 0)
        {
            List<int> nonExpFloors = new List<int>();
            for (int i = 0; i < condidateFloors.Count; i++)
            {
                if (!expFloorIds.Contains(condidateFloors[i]))
                {
                    nonExpFloors.Add(condidateFloors[i]);
                }
            }

            // && binds tighter than ||, so unexplored neighbours are preferred when the boss has
            // not been met, or when neither clearPriority nor the last 30 seconds applies.
            if ((!last30seconds && !clearPriority || !bossMeeted) && nonExpFloors.Count > 0)
            {
               
                int randomIndex = UnityEngine.Random.Range(0, nonExpFloors.Count);
                target = battleFloorInfo[nonExpFloors[randomIndex]].obj.transform;

                floorMoveTypeBotRequest = FloorMoveType.FORWARD;
            }
            else
            {
                bool backed = false;
                // Once the boss is met and the battle is complete or nearly over, backtracking
                // follows the boss-room history; otherwise it follows the ordinary one. Both
                // target the entry below the top; for example, [3, 5, 8] targets floor 5 if it
                // neighbours the current floor.
                if(bossMeeted && (BattleRankWatcher.instance.complete >= 100 || last30seconds))
                {
                    if (bossMeetedFloorMoveHistory.Count >= 2)
                    {
                        for (int i = 0; i < condidateFloors.Count; i++)
                        {
                            if (condidateFloors[i] == bossMeetedFloorMoveHistory[bossMeetedFloorMoveHistory.Count - 2])
                            {
                                target = battleFloorInfo[condidateFloors[i]].obj.transform;
                                backed = true;
                                break;
                            }
                        }
                    }
                    
                }else if (floorMoveHistory.Count >= 2)
                {
                    for (int i = 0; i < condidateFloors.Count; i++)
                    {
                        if (condidateFloors[i] == floorMoveHistory[floorMoveHistory.Count - 2])
                        {
                            target = battleFloorInfo[condidateFloors[i]].obj.transform;
                            backed = true;
                            break;
                        }
                    }
                }
                if (backed)
                {
                    if (bossMeeted && (BattleRankWatcher.instance.complete >= 100 || last30seconds))
                    {
                        floorMoveTypeBotRequest = FloorMoveType.BOSSROOM_BACK;
                    }
                    else
                    {
                        floorMoveTypeBotRequest = FloorMoveType.BACK;
                    }
                }
                else
                {
                    // With no backtrack possible, a random neighbour is marked RANDOM, so the
                    // boss-room history is left unchanged.
                    target = battleFloorInfo[condidateFloors[UnityEngine.Random.Range(0, condidateFloors.Count)]].obj.transform;
                    floorMoveTypeBotRequest = FloorMoveType.RANDOM;
                }

            }

                navigationUnit.SetTargetPosition(target.position);
                moveType = MoveType.FLOOR;
        }
        else
        {
            target = null;
        }

    }

    /// <summary>
    /// Gathers every alive unit and enemy, takes the nearest, and accepts it only inside
    /// attackRange. Example: with range 3 and the nearest foe at 4.5, no target is set until the
    /// timer crosses 7 s, and then the range becomes 4. Another 7 s later it becomes 5, and the foe
    /// is attacked on the next frame.
    /// </summary>
    protected virtual void AttackEnemy()
    {
        List<Transform> attackTargets = new List<Transform>();

        PlayerCtrl player = playerCtrl;

        foreach (EnemyUnitCtrl unit in aliveUnits)
        {
            attackTargets.Add(unit.transform);
        }
        foreach (EnemyCtrl enemy in aliveEnemies)
        {
            attackTargets.Add(enemy.transform);
        }

        if (attackTargets.Count == 0)
        {
            attackTarget = null;
            attackRangeExtenederTimer = 0f;
            attackRange = defaultAttackRange;
            return;
        }

        float minimumDistance = float.PositiveInfinity;

        Transform nearestTarget = null;
        foreach (Transform t in attackTargets)
        {
            float distance = Vector3.Distance(t.position, player.transform.position);
            if (distance < minimumDistance)
            {
                minimumDistance = distance;
                nearestTarget = t;
            }
        }
        if (minimumDistance > attackRange && attackRangeExtenederTimer < attackRangeExtenederTime)
        {
            nearestTarget = null;
        }
        attackRangeExtenederTimer += Time.deltaTime;

        attackTarget = nearestTarget;

        // Requests and timer resets happen only when no attack is in progress.
        if (!IsAttacking())
        {
            if (attackTarget != null)
            {
                attackRequest = true;
                attackRangeExtenederTimer = 0f;
            }
            else if(attackRangeExtenederTimer > attackRangeExtenederTime)
            {
                attackRange += attackRangeIncrease;
                attackRangeExtenederTimer = 0f;
            }
        }
    }

    /// <summary>
    /// True while the arm's attack has not finished or a skill is in use; false with no PlayerCtrl
    /// or once the player has died.
    /// </summary>
    public bool IsAttacking() {
        PlayerCtrl player = playerCtrl;
        return player != null && !player.status.died && (!player.arm.IsAttackFinished() || player.arm.IsSkillUsing());
    }

    public bool IsEmoting() {
        return myPlayerCharaAnimation != null && myPlayerCharaAnimation.IsAppeal();
    }

    /// <summary>
    /// Direction of the last floor hop, which decides whether SetTarget pushes onto, pops or leaves
    /// the move histories.
    /// </summary>
    protected enum FloorMoveType  {
        FORWARD,
        BACK,
        RANDOM,
        BOSSROOM_BACK,
    }

    /// <summary>
    /// Current target kind; SetTarget uses it to choose which keep-or-replace check runs.
    /// </summary>
    protected enum MoveType
    {
        RANDOM,
        ENEMY,
        UNIT,
        PORTAL,
        FLOOR,
        HELP
    }

    /// <summary>
    /// Handles numbered chat actions, comparing the sender with TALDAREN.UserSetting.userID. Most
    /// actions ignore the local user's own messages. Actions 1 and 6 use the local user's message
    /// to undo or apply the stat buff, and actions 4 and 5 accept any sender.
    /// </summary>
    public void RecievedInstraction(string senderUserId, int actionId)
    {
        if (actionId == 1)
        {
            // From another user, at most once per 5 s, this replies after 1 s. On the first such
            // call it also refills HP and sets Power to int.MaxValue and evasion to positive
            // infinity. From the local user it puts back Power and evasion only; HP stays as it
            // is.
            if (reply001timer >= reply001time && TALDAREN.UserSetting.userID != senderUserId)
            {
                // Invoke looks methods up by name, so renaming the ReplySimpleChat methods breaks
                // these delayed calls without a compile error.
                Invoke("ReplySimpleChat001", 1.0f);
                reply001timer = 0;

                if (!powerUped && playerCtrl != null)
                {
                    playerCtrl.status._HP = playerCtrl.status._MaxHP;
                    playerCtrl.status._Power = int.MaxValue;
                    playerCtrl.status._evasionRate = float.PositiveInfinity;
                    powerUped = true;
                }
            }
            else if(reply001timer >= reply001time && TALDAREN.UserSetting.userID == senderUserId)
            {
                if (powerUped && playerCtrl != null)
                {
                    playerCtrl.status._Power = motoPower;
                    playerCtrl.status._evasionRate = motoEvasion;
                    powerUped = false;
                }
            }
        }
        else if (actionId == 2)
        {
            // Replies, and then ReplySimpleChat002 loads the edit room scene one second later.
            if (TALDAREN.UserSetting.userID != senderUserId && reply002timer >= reply002time)
            {
                Invoke("ReplySimpleChat002", 1.0f);
                reply002timer = 0;
            }
        }
        else if (actionId == 3)
        {
            // Follows the sender's own living player. Clearing target forces SetTarget to re-pick
            // on the next frame, with the helped actor as a candidate. Any action-6 hold is lifted
            // either way.
            if (TALDAREN.UserSetting.userID != senderUserId)
            {
                List<PlayerCtrl> players = PlayerCtrl.GetPlayerList();
                for(int i=0; i<players.Count; i++)
                {
                    if(players[i] != null && !players[i].status.died)
                    {
                        if (players[i].ownerUserId == senderUserId)
                        {
                            helpActor = players[i];
                            target = null;
                            break;
                        }
                    }
                }
            }
            leaveItTimer = leaveItTime;
        }
        else if (actionId == 4)
        {
            // Actions 4 and 5 turn clearPriority off or on, end any hold or follow, and drop the
            // target so selection restarts under the new rule.
            clearPriority = false;
            leaveItTimer = leaveItTime;
            helpActor = null;
            target = null;
        }
        else if (actionId == 5)
        {
            clearPriority = true;
            leaveItTimer = leaveItTime;
            helpActor = null;
            target = null;
        }
        else if (actionId == 6)
        {
            // From another user, the bot holds still for 10 s and the buff is removed. From the
            // local user, the buff is applied and reply001timer is filled, so the next action 1 is
            // handled at once.
            if (TALDAREN.UserSetting.userID != senderUserId)
            {
                leaveItTimer = 0;

                if (powerUped && playerCtrl != null)
                {
                    playerCtrl.status._Power = motoPower;
                    playerCtrl.status._evasionRate = motoEvasion;
                    powerUped = false;
                }
            }
            else if(!powerUped)
            {
                if(playerCtrl != null)
                {
                    playerCtrl.status._HP = playerCtrl.status._MaxHP;
                    playerCtrl.status._Power = int.MaxValue;
                    playerCtrl.status._evasionRate = float.PositiveInfinity;
                    powerUped = true;
                    reply001timer = reply001time;
                }
            }
        }else if(actionId == 7)
        {
            // Only emote requests from other users are accepted; Update clears the flag once the
            // appeal animation shows.
            if (TALDAREN.UserSetting.userID != senderUserId)
            {
                emotesRequest = true;
            }
        }
    }

    /// <summary>
    /// Throttle clocks for actions 1 and 2; each counts up to 5 s in Update and is zeroed when a
    /// reply is scheduled.
    /// </summary>
    public float reply001timer { get; set; }
    float reply001time { get { return 5.0f; } }

    public float reply002timer { get; set; }
    float reply002time { get { return 5.0f; } }

    /// <summary>
    /// Target of the string-based Invoke for action 1.
    /// </summary>
    private void ReplySimpleChat001()
    {
        SimpleChat.instance.SendPhrases001();
    }
    private void ReplySimpleChat002()
    {
        SimpleChat.instance.SendPhrases002();
        Invoke("ReplySimpleChat002_2", 1.0f);
    }

    private void ReplySimpleChat002_2()
    {
        // Leaves the battle for the edit room scene.
        BrisanixSceneChangeManager.instance.LoadLevel(Scene.EditRoom);
    }

}
