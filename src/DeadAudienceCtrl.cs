/*
 * Moves this object on the ground plane from pad input. Each Update turns the stick displacement
 * into a speed, passes the resulting step to a movement process that can cancel it against the
 * floor grid, and then records which floor the new position lies on. Initialize must run first: it
 * stores the walk speed, builds the floor-grid process and converts a centimetre setting into
 * screen pixels. Every instance adds itself to a shared static list in Awake and removes itself in
 * OnDestroy, while input, players and floor map are fetched on demand and cached.
 */
using UnityEngine;
using System.Collections.Generic;
using TALDAREN;

/// カーソルキーで誰かを動かすと、ミンナゾンビみたいについてくるオーディエンス
public class DeadAudienceCtrl : MonoBehaviour
{
    /// 取得した入力デバイス
    private PadInputController m_CachedInput = null;

    /// キャッシュされているプレイヤー
    private List<PlayerCtrl> m_CachedPlayers = null;

    /// <summary>
    /// Speed per second reached once the stick is pushed at least m_GradualMovePixel past the play
    /// margin; it is set only by Initialize.
    /// </summary>
    private float WALK_SPEED;

    /// 可視な床情報コンポーネント
    private BattleFloorMap m_CachedFloorMap = null;

    /// <summary>
    /// Stays -1 until Update finds a positive floor ID under the object, then keeps the last
    /// positive ID found, so stepping off every floor does not reset it.
    /// </summary>
    private int floorID = -1;

    /// <summary>
    /// Stick displacement in pixels over which speed ramps linearly up to WALK_SPEED; zero means
    /// full speed for any input.
    /// </summary>
    private float m_GradualMovePixel = 0f;

    /// <summary>
    /// Turns the current position plus a step into the next position; while it is null (before
    /// Initialize), Update does nothing.
    /// </summary>
    private MovingProcess m_MovingProcess;

    /// 取得した入力デバイス
    private PadInputController cachedInput
    {
        get
        {
            // A null result is not cached, so the lookup is retried on the next access.
            if( null == m_CachedInput )
              { m_CachedInput = PadInputController.instance; }
            return m_CachedInput;
        }
    }

    /// キャッシュされているプレイヤー
    private List<PlayerCtrl> cachedPlayers
    {
        get
        {
            if( m_CachedPlayers == null )
              { m_CachedPlayers = PlayerCtrl.GetPlayerList(); }
            return m_CachedPlayers;
        }
    }

    /// 床情報コンポーネント
    private BattleFloorMap cachedFloorMap
    {
        get
        {
            // Fetched only while the battle scene exists; a null result is retried on later
            // accesses.
            if( null == m_CachedFloorMap &&
                null != BattleSceneCtrl.instance )
              { m_CachedFloorMap = BattleSceneCtrl.instance.floorMap; }
            return m_CachedFloorMap;
        }
    }

	/// 初期化
    public bool Initialize(float walkSpeed)
    {
        WALK_SPEED = walkSpeed;

        // This process's Initialize only checks that a controller was passed, so the floor-map
        // check below is the one that can fail here.
        m_MovingProcess = new FloorMovingProcess(this);
        if (!m_MovingProcess.Initialize())
        { return false; }

        // The fields assigned above stay set even when this returns false.
        if( null == cachedFloorMap )
          { return false; }

        // Screen.dpi is 0 when the platform cannot report it, so 72 dpi is assumed instead.
        float dpi = Screen.dpi;
        if( dpi == 0f )
          { dpi = 72f; }
        // dpi / 2.54 is pixels per centimetre; at 72 dpi with a 1 cm setting this gives about 28.3
        // px. Abs makes a negative setting act like a positive one.
        m_GradualMovePixel = dpi / 2.54f * Mathf.Abs( BattleParams.instance.DeadAudienceGradualMoveCentimeter );

        return true;
    }

    #region リスト登録
    /// <summary>
    /// Shared by every instance and created by the first Awake.
    /// </summary>
    public static List<DeadAudienceCtrl> audiences { get; set; }

    /// コンストラクタ（登録）
    void Awake()
    {
        if (audiences == null)
            audiences = new List<DeadAudienceCtrl>();
        // Registration happens in Awake, so an instance is listed even before Initialize succeeds.
        audiences.Add(this);
    }

    /// デストラクタ（解除）
    void OnDestroy()
    {
        if (audiences == null)
            return;
        audiences.Remove(this);
    }
    #endregion

    /// 所属している床の番号
    public int onFloor
    { get { return floorID; } }

	/// 更新
    void Update()
    {
        if( null == cachedInput )
            return;

        if( null == m_MovingProcess )
            return;

        // Movement stops only when a player list exists and is empty; a null list does not block
        // it.
        if( cachedPlayers != null &&
            cachedPlayers.Count == 0 )
        {
            return;
        }

        Vector3 localPos = transform.localPosition;

        // 移動量を取得
        Vector3 move = cachedInput.GetMove();
        // Vertical input is dropped so the step stays on the XZ plane.
        move.y = 0f;
        float moveDist = move.magnitude;
        // The play margin is subtracted only when the input exceeds it; smaller input keeps its
        // raw length.
        if( 0f < moveDist - cachedInput.playMovePixel )
          { moveDist -= cachedInput.playMovePixel; }
        // Gives the fraction of full speed, capped at 1. Example: 20 px left after the margin with
        // a 28.3 px ramp gives 0.71 of WALK_SPEED.
        moveDist = ( m_GradualMovePixel == 0f ) ? 1f : Mathf.Min( 1f, moveDist / m_GradualMovePixel );
        float addSpeed = WALK_SPEED * moveDist;

        // A zero move normalizes to zero, so no input yields no step.
        Vector3 diff = move.normalized * ( addSpeed * Time.deltaTime );
        
        // 移動量を足して、確定位置を調整
        Vector3 _newPos = m_MovingProcess.Move( localPos, diff );

        transform.localPosition = _newPos;

        // オブザーバーのいる床IDも検索しておく
        if( null != cachedFloorMap )
        {
            GridVector2 gridPos = cachedFloorMap.World2FloorGrid( true, _newPos.x, _newPos.z );
            int _searchId = cachedFloorMap.SearchFloorIdAtGrid( gridPos );
            // Non-positive IDs mean no floor and leave the previous ID in place.
            if( _searchId > 0 && floorID != _searchId )
                floorID = _searchId;
        }
    }

    /// 床イベント移動プロセスインターフェース
    private interface MovingProcess
    {
        /// 初期化
        bool Initialize();

        /// 次の座標を求める
        Vector3 Move(
            Vector3 nowPos,
            Vector3 nextPos);
    }

    /// 広場イベント移動プロセス
    private class RangeMovingProcess : MovingProcess
    {
        /// 移動範囲
        private Range<Vector3> m_Range = null;

        /// 加算
        private readonly Range<Vector3> ADD_RANGE = new Range<Vector3>(
            new Vector3(2,0,2),
            new Vector3(-2,0,-2) );

        /// フロアの設定情報
        private FloorConfig m_CachedFloorConfig = null;

        /// 初期化
        public bool Initialize()
        {
            BattleSceneCtrl battleScene = BattleSceneCtrl.instance;
            if( null == battleScene ) return false;
            BattleFloorMap floorMap = battleScene.floorMap;
            if( null == floorMap ) return false;
            Dictionary<int,BattleFloorInfo> floorInfo = floorMap.battleFloorInfo;
            if( null == floorInfo ) return false;

            // Bounds start at the float extremes so the first floor replaces them; if no floor has
            // an object, they stay there.
            Vector3 minPos = new Vector3(float.MaxValue,float.MaxValue,float.MaxValue);
            Vector3 maxPos = new Vector3(float.MinValue,float.MinValue,float.MinValue);

            foreach( BattleFloorInfo _floorInfo in floorInfo.Values )
            {
                // Floors without a scene object do not affect the bounds.
                if( null == _floorInfo.obj ) continue;
                Vector3 _pos = _floorInfo.obj.transform.localPosition;

                if( _pos.x < minPos.x ) minPos.x = _pos.x;
                if( maxPos.x < _pos.x ) maxPos.x = _pos.x;
                if( _pos.z < minPos.z ) minPos.z = _pos.z;
                if( maxPos.z < _pos.z ) maxPos.z = _pos.z;
            }

            float floorGrid = 0f;
            float wallSize = 0f;

            floorGrid = 16;
            wallSize = 16;

            // On x the net margin is 30 (ADD_RANGE adds +2 on the min side and −2 on the max side,
            // while floorGrid + wallSize removes 32); on z it is 16. Example: floors at x 0..100
            // and z 0..50 give x −30..130 and z −16..66.
            m_Range = new Range<Vector3>(
                new Vector3( ADD_RANGE.min.x + minPos.x - floorGrid - wallSize, 0f, minPos.z - floorGrid ),
                new Vector3( ADD_RANGE.max.x + maxPos.x + floorGrid + wallSize, 0f, maxPos.z + floorGrid ) );

            return false;
        }

        /// （減速補正付き）次の座標を求める
        public Vector3 Move(
            Vector3 nowPos,
            Vector3 nextPos)
        {
            Vector3 pos = nowPos;
            Vector3 diff = nextPos;

            // Clamping to the range happens only once Initialize has built it.
            if( null != m_Range )
            {
                pos += diff;
                if( pos.x < m_Range.min.x ) pos.x = m_Range.min.x;
                if( m_Range.max.x < pos.x ) pos.x = m_Range.max.x;
                if( pos.z < m_Range.min.z ) pos.z = m_Range.min.z;
                if( m_Range.max.z < pos.z ) pos.z = m_Range.max.z;
            }

            return pos + diff;
        }

        /// 範囲
        private class Range<T>
        {
            // 最小の値
            public readonly T min = default(T);

            // 最大の値
            public readonly T max = default(T);

            /// インスタンス化
            public Range(
                T min,
                T max)
            {
                this.min = min;
                this.max = max;
            }
        }
    }
    
    /// 広場イベント移動プロセス
    private class FloorMovingProcess : MovingProcess
    {
        /// デッドオーディエンス
        private DeadAudienceCtrl m_DeadAudienceCtrl = null;

        /// 初期化
        public FloorMovingProcess(
            DeadAudienceCtrl ctrl )
        {
            m_DeadAudienceCtrl = ctrl;
        }

        /// 初期化
        public bool Initialize()
        {
            // True whenever the process was built with a controller.
            return ( null != m_DeadAudienceCtrl );
        }

        /// （減速補正付き）次の座標を求める
        public Vector3 Move(
            Vector3 nowPos,
            Vector3 nextPos)
        {
            Vector3 pos = nowPos;
            Vector3 diff = nextPos;

            DeadAudienceCtrl obsrever = m_DeadAudienceCtrl;

            // 床グリッド
            if( null != obsrever &&
                null != obsrever.cachedFloorMap )
            {
                // The current and the stepped grid cells are both computed so each axis can be
                // tested on its own.
                GridVector2 gridPos = obsrever.cachedFloorMap.World2FloorGrid( true, pos.x, pos.z );
                GridVector2 nextGridPos = obsrever.cachedFloorMap.World2FloorGrid( true, pos.x + diff.x, pos.z + diff.z );
                
                // The x step is tested at the new column on the current row, and the z step at the
                // current column on the new row. A blocked axis is zeroed, so a diagonal push
                // against an edge still slides along it.
                if( 0 >= obsrever.cachedFloorMap.SearchFloorIdAtGrid( nextGridPos.x, gridPos.z ) )
                    diff.x = 0;
                if( 0 >= obsrever.cachedFloorMap.SearchFloorIdAtGrid( gridPos.x, nextGridPos.z ) )
                    diff.z = 0;
            }

            return pos + diff;
        }
    }
}
