/*
 * Moves a small character around the rectangular outline of a target object, using a state machine
 * that runs every frame. Initialize sizes the outline from grid sizes and places the character on
 * it. Each Update passes the controller to the current IActionState, whose Update returns the next
 * state or itself. The states appear, wait for a set time, walk along an edge, wait with a random
 * animation, and walk again. They share the cached target position, size and move info.
 * ChangeTargetPosition, ChangeTargetDirection and Disappear let the owner warp, resize or remove
 * the character from outside.
 */
using System.Collections.Generic;
using System.Diagnostics;
using TALDAREN;
using UnityEngine;



public class PixieConstructorController : MonoBehaviour
{
	/// <summary>
	/// Animator parameter names: a float set to the size of the walk step, and an integer set to an
	/// AnimatorActionNum value.
	/// </summary>
	private const string ANIMATOR_ID_SPEED      = "Speed";
	private const string ANIMATOR_ID_ACTION_NUM = "ActionNum";

	/// <summary>
	/// Tags on animator states. States poll layer 0 for the tag and a normalizedTime of at least 1,
	/// which means the disappear or appear clip has played through once.
	/// </summary>
	private const string ANIMATOR_END_ANIM_TAG   = "9";
	private const string ANIMATOR_START_ANIM_TAG = "2";


	/// <summary>
	/// Value each state reports through GetActionNum. ChangeTargetPosition compares it by int
	/// against AnimatorActionNum, so values the two enums share must stay equal.
	/// </summary>
	private enum ActionStateNum
	{
		Wait        = 0,			//!< 待機
		Hammer      = 1,			//!< ハンマー
		Appear      = 2,			//!< 出現
		Run         = 3,			//!< 移動
		WaitTimer   = 4,			//!< 一定時間待機
		Disappear   = 9,			//!< 消失
		Warp        = 10,			//!< ワープ
	}


	/// <summary>
	/// Integers written to the ActionNum parameter, which the animator controller maps to its
	/// clips.
	/// </summary>
	private enum AnimatorActionNum
	{
		Wait    = 0,			//!< 待機
		Hammer  = 1,			//!< ハンマー
		Appear  = 2,			//!< 出現
		Run     = 3,			//!< 移動
		Disappear = 9,			//!< 消失
	}


	#region Interface

	private interface IActionState
	{
		/// <summary>
		/// Called once per frame by the controller; returns the state to use on the next frame,
		/// which may be itself.
		/// </summary>
		IActionState Update(PixieConstructorController parent);
		ActionStateNum GetActionNum();
	}

	#endregion


	#region ActionState

	/// <summary>
	/// 出現
	/// </summary>
	private class ActionStateAppear : IActionState
	{
		/// <summary>
		/// Optional hand-off run when the appear clip ends; when it is null, Update falls back to a
		/// timed wait of zero length.
		/// </summary>
		System.Func<PixieConstructorController, IActionState> m_EndCallback;

		public ActionStateAppear( PixieConstructorController pixie )
		{
			m_EndCallback = null;
			if( null == pixie || null == pixie.m_Animator ) {
				return;
			}

			pixie.m_Animator.SetFloat( ANIMATOR_ID_SPEED, 0f );
			pixie.m_Animator.SetInteger( ANIMATOR_ID_ACTION_NUM, (int)AnimatorActionNum.Appear );
		}

		public ActionStateAppear( PixieConstructorController pixie, System.Func<PixieConstructorController, IActionState> callback )
		{
			m_EndCallback = callback;
			if( null == pixie || null == pixie.m_Animator ) {
				return;
			}

			pixie.m_Animator.SetFloat( ANIMATOR_ID_SPEED, 0f );
			pixie.m_Animator.SetInteger( ANIMATOR_ID_ACTION_NUM, (int)AnimatorActionNum.Appear );
		}

		public IActionState Update( PixieConstructorController pixie )
		{
			if( null == pixie ) {
				return this;
			}


			AnimatorStateInfo info = pixie.m_Animator.GetCurrentAnimatorStateInfo( 0 );
			// Keeps polling until the appear clip has finished, then hands over. The zero wait
			// time makes the next state pick a walk target on its first frame.
			if( !info.IsTag( ANIMATOR_START_ANIM_TAG ) || 1 > info.normalizedTime ) {
				return this;
			}

			if( null != m_EndCallback ) {
				return m_EndCallback(pixie);
			}


			return new ActionStateWaitTimer( pixie, AnimatorActionNum.Run, 0f );
		}

		public ActionStateNum GetActionNum()
		{
			return ActionStateNum.Appear;
		}
	}


	/// <summary>
	/// 待機
	/// </summary>
	private class ActionStateWait : IActionState
	{
		public ActionStateWait( PixieConstructorController pixie )
		{
			if( null == pixie ) {
				return;
			}

			if( null == pixie.m_Animator ) {
				return;
			}

			if( null == pixie || null == pixie.m_Animator ) {
				return;
			}

			pixie.m_Animator.SetFloat( ANIMATOR_ID_SPEED, 0f );
			pixie.m_Animator.SetInteger( ANIMATOR_ID_ACTION_NUM, (int)AnimatorActionNum.Wait );
		}

		/// <summary>
		/// Always returns itself. It only turns to face the target when it is farther than two grid
		/// cells away horizontally. Only ChangeTargetPosition can move the character out of this
		/// state.
		/// </summary>
		public IActionState Update( PixieConstructorController pixie )
		{
			if( null == pixie ) {
				return this;
			}


			// 近づいている場合は待機
			if( pixie.IsNearTargetLength( GridUtil.gridSize * 2f ) ) {
				return this;
			}


			pixie.LookAtTarget();



			return this;
		}

		public ActionStateNum GetActionNum()
		{
			return ActionStateNum.Wait;
		}
	}


	/// <summary>
	/// 一定時間待機
	/// </summary>
	private class ActionStateWaitTimer : IActionState
	{
		/// <summary>
		/// Seconds to wait before picking a new walk target; zero makes the pick happen on the
		/// first Update.
		/// </summary>
		private readonly float WAIT_TIME   = 0f;		//!< 待機時間
		private float          m_ElapsedTime = 0f;		//!< 経過時間

		/// <summary>
		/// Set once the animator has been switched back to Wait, so that integer is written only
		/// once.
		/// </summary>
		private bool m_IsWaitAnim = false;				//!< 待機アニメーションへ移行しているか


		/// <summary>
		/// actNum chooses the animation played while waiting, for example Hammer or Wait from the
		/// walk state's random pick.
		/// </summary>
		public ActionStateWaitTimer( PixieConstructorController pixie, AnimatorActionNum actNum, float waitTime )
		{
			WAIT_TIME = waitTime;

			if( null == pixie || null == pixie.m_Animator ) {
				return;
			}

			pixie.m_Animator.SetInteger( ANIMATOR_ID_ACTION_NUM, (int)actNum );
		}

		public IActionState Update( PixieConstructorController pixie )
		{
			if( null == pixie ) {
				return this;
			}


			pixie.LookAtTarget();


			// A dragged target cancels the wait, because the cached position the path is built on
			// no longer matches the target.
			if( pixie.IsTargetDrag() ) {
				return new ActionStateWait( pixie );
			}

			// ワープ後、一定時間移行後に待機アニメーション
			if( !m_IsWaitAnim && WAIT_TIME - WARP_TIME <= m_ElapsedTime ) {
				// Example: with a waitTime of 2.05, the animator switches to Wait once elapsed
				// time reaches 1.75 (2.05 minus WARP_TIME). With a waitTime of 0, this happens on
				// the first frame.
				m_IsWaitAnim = true;
				pixie.m_Animator.SetInteger( ANIMATOR_ID_ACTION_NUM, (int)AnimatorActionNum.Wait );
			}


			//!< 待機経過時間が超えた
			if( WAIT_TIME <= m_ElapsedTime ) {
				// Passes the previous MoveInfo so the new pick can set its direction by comparing
				// lengths. A null result, when there is no target, keeps waiting and retries on
				// the next frame.
				MoveInfo moveInfo = pixie.CalcMoveTargetPosition( pixie.m_TargetGameObject, pixie.m_TargetSize, pixie.m_MoveInfo );
				if( null == moveInfo ) {
					return this;
				}


				return new ActionStateWalk( moveInfo );
			}

			// Time is added after the checks, so each transition fires on the first frame after
			// its threshold is reached.
			m_ElapsedTime += Time.deltaTime;
			


			return this;
		}

		public ActionStateNum GetActionNum()
		{
			return ActionStateNum.WaitTimer;
		}
	}


	/// <summary>
	/// 移動
	/// </summary>
	private class ActionStateWalk : IActionState
	{
		private MoveInfo m_Moveinfo;

		public ActionStateWalk( MoveInfo moveInfo )
		{
			m_Moveinfo = moveInfo;
		}

		/// <summary>
		/// Walks in two straight legs, one axis at a time, at MOVING_SPEED units per second.
		/// Clockwise goes +z until past the target's z, then +x. Otherwise it goes -x first, then
		/// -z. It finishes only when strictly past both, so it can overshoot by one frame's step.
		/// </summary>
		public IActionState Update( PixieConstructorController pixie )
		{
			if( null == pixie ) {
				return this;
			}


			if( pixie.IsTargetDrag() ) {
				return new ActionStateWait( pixie );
			}

			var position = pixie.transform.localPosition;
			Vector3 addPosition = Vector3.zero;

			bool isFinish = false;
			if( m_Moveinfo.isClockWise ) {
				if( m_Moveinfo.target.z >= position.z ) {
					addPosition.z += MOVING_SPEED;
				}
				else if( m_Moveinfo.target.x >= position.x ) {
					addPosition.x += MOVING_SPEED;
				}
				else {
					isFinish = true;
				}
			}
			else {
				if( position.x >= m_Moveinfo.target.x ) {
					addPosition.x -= MOVING_SPEED;
				}
				else if( position.z >= m_Moveinfo.target.z ) {
					addPosition.z -= MOVING_SPEED;
				}
				else {
					isFinish = true;
				}
			}


			if( null != pixie.m_Animator ) {
				// Speed is 2 while moving and 0 on the finishing frame, because only one axis
				// moves per frame.
				pixie.m_Animator.SetFloat( ANIMATOR_ID_SPEED, addPosition.magnitude );
			}
			if( isFinish ) {
				// On arrival the position is not advanced this frame. A wait of 2.0 to 2.1 seconds
				// follows, playing Hammer or Wait, picked at random.
				return new ActionStateWaitTimer( pixie, pixie.Shuffle( AnimatorActionNum.Hammer, AnimatorActionNum.Wait ), Random.Range( WAIT_TIME_RANGE_LOW, WAIT_TIME_RANGE_HIGH ) );
			}
			else if( null != pixie.m_TargetGameObject ) {
				// Turns toward the walk direction. This branch only runs with a step that is not
				// zero, so LookRotation never gets a zero vector here.
				pixie.transform.localRotation = Quaternion.Lerp( pixie.transform.localRotation, Quaternion.LookRotation( addPosition.normalized ), WALK_ROTATION_LERP_RATIO * Time.deltaTime );
			}
			pixie.transform.localPosition = position + (addPosition * Time.deltaTime);
			



			return this;
		}

		public ActionStateNum GetActionNum()
		{
			return ActionStateNum.Run;
		}
	}


	/// <summary>
	/// 移動完了
	/// </summary>
	private class ActionStateFinish : IActionState
	{
		/// <summary>
		/// Longest time, in seconds, the destroy is held back when the disappear clip had already
		/// finished on entry.
		/// </summary>
		private const float MAX_ALREADER_DISAPPEAR_FINISH_TIME = 10f;	//!< 最大消失完了アニメーションしている時間

		private bool m_AlreadyDisappearFinish;			//!< 消失完了アニメーションに移行しているか
		private float m_AlreadyDisappearFinishTimer;	//!< 消失完了アニメーション前のタイマー

		public ActionStateFinish( PixieConstructorController pixie )
		{
			if( null == pixie ) {
				return;
			}

			if( null == pixie.m_Animator ) {
				return;
			}

			pixie.m_Animator.SetFloat( ANIMATOR_ID_SPEED, 0f );
			pixie.m_Animator.SetInteger( ANIMATOR_ID_ACTION_NUM, (int)AnimatorActionNum.Disappear );

			AnimatorStateInfo info = pixie.m_Animator.GetCurrentAnimatorStateInfo( 0 );
			// The flag is set only if the end-tagged clip has already played through when this
			// state is created.
			if( !info.IsTag( ANIMATOR_END_ANIM_TAG ) || 1 > info.normalizedTime ) {
				return;
			}

			m_AlreadyDisappearFinish = true;
		}

		/// <summary>
		/// Any frame where the end clip is not finished clears the flag, so the delay applies only
		/// if the clip has stayed finished since construction. Example: if the flag is still set,
		/// the destroy comes after 10 seconds; if it was cleared, the destroy comes on the first
		/// frame the clip is finished.
		/// </summary>
		public IActionState Update( PixieConstructorController pixie )
		{
			if( null == pixie ) {
				return this;
			}


			if( null == pixie.m_Animator ) {
				return this;
			}

			AnimatorStateInfo info = pixie.m_Animator.GetCurrentAnimatorStateInfo( 0 );
			if( !info.IsTag( ANIMATOR_END_ANIM_TAG ) || 1 > info.normalizedTime ) {
				m_AlreadyDisappearFinish = false;
				return this;
			}

			
			// (仮)アニメーション終了間もなく消えてしまうのでタイマー待機
			if( m_AlreadyDisappearFinish && m_AlreadyDisappearFinishTimer < MAX_ALREADER_DISAPPEAR_FINISH_TIME ) {
				m_AlreadyDisappearFinishTimer += Time.deltaTime;
				return this;
			}


			// Unity removes the object at the end of the frame; returning this keeps the state
			// valid until then.
			Destroy( pixie.gameObject );
			return this;
		}

		public ActionStateNum GetActionNum()
		{
			return ActionStateNum.Disappear;
		}
	}


	/// <summary>
	/// 消失
	/// </summary>
	private class ActionStateDisappear : IActionState
	{
		/// <summary>
		/// Called once the disappear clip has finished; without it, the object is destroyed.
		/// </summary>
		System.Func<PixieConstructorController, IActionState> m_EndCallback;

		public ActionStateDisappear( PixieConstructorController pixie )
			: this(pixie, null)
		{
		}

		public ActionStateDisappear( PixieConstructorController pixie, System.Func<PixieConstructorController, IActionState> callback )
		{
			m_EndCallback = callback;

			if( null == pixie ) {
				return;
			}

			if( null == pixie.m_Animator ) {
				return;
			}

			pixie.m_Animator.SetFloat( ANIMATOR_ID_SPEED, 0f );
			pixie.m_Animator.SetInteger( ANIMATOR_ID_ACTION_NUM, (int)AnimatorActionNum.Disappear );
		}

		public IActionState Update( PixieConstructorController pixie )
		{
			if( null == pixie ) {
				return this;
			}


			if( null == pixie.m_Animator ) {
				return this;
			}

			AnimatorStateInfo info = pixie.m_Animator.GetCurrentAnimatorStateInfo( 0 );
			if( !info.IsTag( ANIMATOR_END_ANIM_TAG ) || 1 > info.normalizedTime ) {
				return this;
			}


			if( null != m_EndCallback ) {
				return m_EndCallback(pixie);
			}


			Destroy( pixie.gameObject );
			return this;
		}

		public ActionStateNum GetActionNum()
		{
			return ActionStateNum.Disappear;
		}
	}


	/// <summary>
	/// ワープ
	/// </summary>
	private class ActionStateWarp : IActionState
	{
		/// <summary>
		/// Seconds counted after the disappear clip finishes, up to WARP_TIME, while the character
		/// stays hidden.
		/// </summary>
		private float m_ElapsedTime = 0f;		//!< 経過時間

		public ActionStateWarp( PixieConstructorController pixie )
		{
			if( null == pixie ) {
				return;
			}

			if( null == pixie.m_Animator ) {
				return;
			}

			pixie.m_Animator.SetFloat( ANIMATOR_ID_SPEED, 0f );
			pixie.m_Animator.SetInteger( ANIMATOR_ID_ACTION_NUM, (int)AnimatorActionNum.Disappear );
		}

		public IActionState Update( PixieConstructorController pixie )
		{
			if( null == pixie ) {
				return this;
			}

			if( null == pixie.m_Animator ) {
				return this;
			}

			AnimatorStateInfo info = pixie.m_Animator.GetCurrentAnimatorStateInfo( 0 );
			if( !info.IsTag( ANIMATOR_END_ANIM_TAG ) || 1 > info.normalizedTime ) {
				return this;
			}


			return DuringWarp( pixie );
		}

		private IActionState DuringWarp( PixieConstructorController pixie )
		{
			if( null == pixie ) {
				return this;
			}


			// ワープ中
			if( WARP_TIME <= m_ElapsedTime ) {

				// Picks a new point around m_CachedTargetPosition, which ChangeTargetPosition has
				// already updated. A null previous info makes the next walk counter-clockwise.
				var move = pixie.CalcMoveTargetPosition( pixie.m_TargetGameObject, pixie.m_TargetSize , null);

				// 目標座標へ移動
				pixie.transform.localPosition = move.target;
				// Unity's SendMessage calls a method named Visible, with the argument 1, on this
				// GameObject's components.
				pixie.SendMessage("Visible", 1);


				// Appear then leads on to a timed wait and a walk.
				return new ActionStateAppear( pixie );
			}
		
			m_ElapsedTime += Time.deltaTime;

			return this;
		}

		public ActionStateNum GetActionNum()
		{
			return ActionStateNum.Warp;
		}
	}

	#endregion


	#region SerializeField

	/// <summary>
	/// States write Speed and ActionNum to this animator and poll its layer 0.
	/// </summary>
	[SerializeField] private Animator          m_Animator         = null;

	/// <summary>
	/// Required: Initialize returns false without it.
	/// </summary>
	[SerializeField] private EquipmentChanger2 m_EquipmentChanger = null;
	/// <summary>
	/// Counter-rotated every frame in Update.
	/// </summary>
	[SerializeField] private GameObject        m_ZeroRatateObject = null;

	#endregion



	/// <summary>
	/// Units per second along one axis while walking.
	/// </summary>
	private const float MOVING_SPEED            = 2.0f;		//!< 移動速度
	/// <summary>
	/// Bounds for the float Random.Range used for the wait after each walk, in seconds.
	/// </summary>
	private const float WAIT_TIME_RANGE_LOW     = 2.0f;		//!< 待機時間こっち
	private const float WAIT_TIME_RANGE_HIGH    = 2.1f;		//!< 待機時間あっち
	private const float WAIT_ROTATION_LERP_RATIO = 10f;		//!< 回転させる割合(補完率 待機中)
	private const float WALK_ROTATION_LERP_RATIO = 5f;		//!< 回転させる割合(補完率 移動中)
	/// <summary>
	/// Seconds hidden during a warp. WaitTimer also switches to the Wait animation this long before
	/// its own wait ends.
	/// </summary>
	private const float WARP_TIME = 0.3f;					//!< ワープ時間

    /// <summary>
    /// Added to every computed outline point, so the character stands 1.5 units above the target's
    /// height.
    /// </summary>
    private static readonly Vector3 OFFSET_POSITION = new Vector3( 0, 1.5f, 0 );	//!< ターゲットとの座標オフセット

	/// <summary>
	/// All zero, so it leaves the size unchanged.
	/// </summary>
	private static readonly Vector3 OFFSET_TARGET_SIZE_ADDING = new Vector3( 0, 0, 0 );		//!< ターゲットのサイズに加算する値

    // 精霊の大きさを発射台のサイズに合わせて再調整してほしいとの事で、調整
    private static readonly Dictionary<int, Vector3>
    UNIT_TYPE_TARGET_SIZE_ADDING_DIC = new Dictionary<int, Vector3>()
    {
		// 足場
		{ 100001, new Vector3( 0.5f, 0f, 0.5f ) },
		// 発射台
		{ 400006, new Vector3( 0.5f, 0.5f, 0.5f ) },
    };

	/// <summary>
	/// Size in grid cells used for the outline, with x and z swapped when direction is 1.
	/// </summary>
	private Vector3  m_TargetSize       = Vector3.zero;	//!< ターゲットの大きさ
	/// <summary>
	/// Unswapped size, so every direction change swaps from the same base and the swaps never add
	/// up.
	/// </summary>
	private Vector3  m_CachedTargetSize = Vector3.zero;	//!< ターゲットのサイズ(方向によって入れ替わらない)

    private GameObject    m_TargetGameObject = null;	//!< ターゲット
    private IActionState  m_ActionState      = null;	//!< アクションステート
    private MoveInfo      m_MoveInfo         = null;	//!< 移動情報

	/// <summary>
	/// Position the outline is built around; IsTargetDrag compares it with the target's live
	/// position.
	/// </summary>
	private Vector3 m_CachedTargetPosition = Vector3.zero;	//!< 移動するターゲットの座標


	#region MoveInfo

	/// <summary>
	/// length is the distance along the outline from its start corner; comparing it between picks
	/// sets isClockWise.
	/// </summary>
	private class MoveInfo
	{
		/// <summary>
		/// 移動量
		/// </summary>
		public float length = 0f;

		/// <summary>
		/// 移動目標位置
		/// </summary>
		public Vector3 target = Vector3.zero;

		/// <summary>
		/// 時計回りか
		/// </summary>
		public bool isClockWise = true;
	}

	#endregion



	/// <summary>
	/// 初期化情報設定
	/// </summary>
	/// <param name="target">ターゲット</param>
	/// <param name="sizeX">ターゲット大きさ X</param>
	/// <param name="sizeZ">ターゲット大きさ Z</param>
	/// <param name="direction">方角 0 or 1</param>
	public bool Initialize( GameObject target, int sizeX, int sizeZ, int unitType, int direction )
	{
		return Initialize( target, null, sizeX, sizeZ, unitType, direction );
	}


	/// <summary>
	/// 初期化情報設定
	/// </summary>
	/// <param name="target">ターゲット</param>
	/// <param name="modelName">見た目モデル名</param>
	/// <param name="sizeX">ターゲット大きさ X</param>
	/// <param name="sizeZ">ターゲット大きさ Z</param>
	/// <param name="direction">方角 0 or 1</param>
	public bool Initialize( GameObject target, string modelName, int sizeX, int sizeZ, int unitType, int direction )
	{
		// Returns false without changing any state if the target or the equipment changer is
		// missing.
		if( null == target ) {
			return false;
		}

		if( null == m_EquipmentChanger ) {
			return false;
		}



		if( !string.IsNullOrEmpty( modelName ) ) {
			m_EquipmentChanger.body.name = modelName;
		}
		m_EquipmentChanger.Setup();



		m_ActionState = new ActionStateAppear( this );


		m_TargetGameObject = target;
		m_CachedTargetPosition = target.transform.localPosition;

		// Example: sizeX 2, sizeZ 3, unit type 100001 and direction 1 give a cached size of (2.5,
		// 0, 3.5) and a working size of (3.5, 0, 2.5).
		m_TargetSize = new Vector3( sizeX, 0f, sizeZ );
		m_TargetSize.Set( m_TargetSize.x + OFFSET_TARGET_SIZE_ADDING.x, m_TargetSize.y + OFFSET_TARGET_SIZE_ADDING.y, m_TargetSize.z + OFFSET_TARGET_SIZE_ADDING.z );
		Vector3 vec = Vector3.zero;
		if( UNIT_TYPE_TARGET_SIZE_ADDING_DIC.TryGetValue( unitType, out vec ) ) {
			m_TargetSize.Set( m_TargetSize.x + vec.x, m_TargetSize.y + vec.y, m_TargetSize.z + vec.z );
		}
		m_CachedTargetSize = m_TargetSize;
		bool isHorizontal = direction == 1; // 上下逆？なので
		m_TargetSize.x = isHorizontal ? m_CachedTargetSize.z : m_CachedTargetSize.x;
		m_TargetSize.z = isHorizontal ? m_CachedTargetSize.x : m_CachedTargetSize.z;

		// The first pick has no previous info. The character is placed directly on the point
		// instead of walking there.
		m_MoveInfo = CalcMoveTargetPosition( m_TargetGameObject, m_TargetSize, null );
		transform.localPosition = m_MoveInfo.target;

		return true;
	}


	/// <summary>
	/// 消失のアニメーションに移行
	/// </summary>
	public void Disappear()
	{
		// Replaces whatever state is current, including a warp or walk in progress.
		m_ActionState = new ActionStateFinish( this );


		if( null == m_TargetGameObject ) {
			return;
		}
		
		m_CachedTargetPosition = m_TargetGameObject.transform.localPosition;
	}



	/// <summary>
	/// ターゲット位置が移動したときに呼ぶ(発射台でのみ使用)
	/// </summary>
	/// <param name="newPos">新規位置</param>
	public void ChangeTargetPosition( Vector3 newPos )
	{
		ActionStateNum stateNum = ActionStateNum.Appear;
		if( null != m_ActionState ) {
			stateNum = m_ActionState.GetActionNum();
		}


		// 消失中は切り替えないように
		if( ActionStateNum.Disappear == stateNum ) {
			// Finish and Disappear both report Disappear, so a removal in progress is never
			// replaced by a warp.
			return;
		}


		if( m_CachedTargetPosition != newPos ) {
			m_ActionState = new ActionStateWarp( this );
		}
		else if( (int)stateNum == (int)AnimatorActionNum.Wait ) {
			// If the target stays in the same place while the character is in the Wait state,
			// which a drag leads to, this starts a timed wait of zero length. That wait picks a
			// new walk target on its next frame.
			m_ActionState = new ActionStateWaitTimer( this, AnimatorActionNum.Wait, 0f );
		}

		// Updating the cache ends the mismatch that IsTargetDrag reports.
		m_CachedTargetPosition = newPos;
	}


	/// <summary>
	/// ターゲットの向きが変わったときに呼ぶ(発射台)
	/// </summary>
	public void ChangeTargetDirection( int direction )
	{
		// Swaps x and z from the cached size. A walk already under way keeps its target; the new
		// size applies from the next pick.
		bool isHorizontal = (direction == 1);
		m_TargetSize.x = isHorizontal ? m_CachedTargetSize.z : m_CachedTargetSize.x;
		m_TargetSize.z = isHorizontal ? m_CachedTargetSize.x : m_CachedTargetSize.z;
	}


	/// <summary>
	/// 表示&消失切り替え
	/// </summary>
	public void SetActive( bool active )
	{
		SetVisible(active);
		
		// アニメーション更新
		if( null != m_Animator ) {
			m_Animator.enabled = active;
		}

		// Disabling the component also stops Update, which freezes the state machine.
		enabled = active;
	}


	/// <summary>
	/// 表示切り替え
	/// </summary>
	public void SetVisible( bool visible )
	{
		// SEイベント呼ばれるように
		var effect = GetComponent<EffectEventReciver>();
		if (null != effect)
		{
			effect.enabled = visible;
			effect.isOn = visible;
		}

		// Without arguments, GetComponentsInChildren skips inactive children and includes this
		// object's own renderers.
		var renderers = GetComponentsInChildren<Renderer>();
		if (null != renderers)
		{
			foreach (var renderer in renderers)
			{
				renderer.enabled = visible;		
			}
		}

		// SEイベント呼ばれるように
		var pixieSE = GetComponent<PixieSEEventReceiver>();
		if (null != pixieSE)
		{
			pixieSE.enabled = visible;
			pixieSE.isOn = visible;
		}
	}


	/// <summary>
	/// アニメーションクリップのオーバーライド.デバッグ用。リリースでは出さない
	/// </summary>
	[Conditional( "DEBUG" )] 
	public void SetAnimationClip( AnimationClip clip )
	{
		// 無視
		if( null == clip ) {
			return;
		}

		if( null == m_Animator ) {
			return;
		}


		// Wraps the current controller in an override and maps six named clips to the given one.
		// Because of the Conditional attribute, calls exist only where DEBUG is defined.
		AnimatorOverrideController animatorOverrideController = new AnimatorOverrideController();
		animatorOverrideController.runtimeAnimatorController = m_Animator.runtimeAnimatorController;
		m_Animator.runtimeAnimatorController = animatorOverrideController;


		animatorOverrideController["Mst_pxi_Disappear"] = clip;
		animatorOverrideController["Mst_pxi_Appear"]    = clip;
		animatorOverrideController["Mst_pxi_Run"]       = clip;
		animatorOverrideController["Mst_pxi_Question"]  = clip;
		animatorOverrideController["Mst_pxi_Hammer"]    = clip;
		animatorOverrideController["Mst_pxi_Hammer_second"] = clip;


		// Advances the animator by one frame so the override shows at once.
		m_Animator.Update( Time.deltaTime );
	}



	private void Update()
	{
		if( null != m_ActionState ) {
			m_ActionState = m_ActionState.Update( this );
		}

		// Uses the inverse of this object's local rotation, which cancels that rotation for a
		// direct child of this object.
		m_ZeroRatateObject.transform.localRotation = Quaternion.Inverse(transform.localRotation);
	}


	/// <summary>
	/// 目標座標計算
	/// </summary>
	private MoveInfo CalcMoveTargetPosition( GameObject target, Vector3 size, MoveInfo prevMoveInfo )
	{
		// Checks the field, not the target argument. The outline is built around
		// m_CachedTargetPosition, not the target's live position.
		if( null == m_TargetGameObject ) {
			return null;
		}
		

		Vector3 targetPosition = m_CachedTargetPosition;	// 対象の座標
		size = size * GridUtil.gridSize;					// サイズ

		Vector3 halfSize = size * 0.5f;						// サイズの半分
		
		// Picks are uniform along a length made of the scaled side lengths, multiplied by gridSize
		// again.
		float fullLength = GridUtil.gridSize * (Mathf.Abs(size.x) + Mathf.Abs(size.z));
		float halfLength = fullLength * 0.5f;

		float randomLength = Random.Range( 0f, fullLength );

		MoveInfo moveInfo = new MoveInfo();
		// The first half of the length runs along the +z edge from +x to -x, the second half along
		// the -x edge from +z to -z. Example with gridSize 1 and size (2,0,4): fullLength is 6. A
		// random length of 1.5 gives (tp.x, tp.z+2) and 4.5 gives (tp.x-1, tp.z), before
		// OFFSET_POSITION is added.
		moveInfo.target = new Vector3(
			OFFSET_POSITION.x + (targetPosition.x + halfSize.x) - Mathf.Clamp(randomLength / halfLength, 0f, 1f) * size.x,
			OFFSET_POSITION.y + (targetPosition.y + size.y),
			OFFSET_POSITION.z + (targetPosition.z + halfSize.z) - Mathf.Clamp((randomLength - halfLength) / halfLength, 0f, 1f) * size.z
		);
		moveInfo.length = randomLength;


		// The walk is clockwise when the new length is no greater than the old one, matching
		// Walk's +z then +x route toward smaller lengths.
		moveInfo.isClockWise = (null == prevMoveInfo ? false : randomLength <= prevMoveInfo.length);

		// Also stores the result in m_MoveInfo, so each pick becomes the previous info for the
		// next.
		m_MoveInfo = moveInfo; 
		return moveInfo;
	}


	/// <summary>
	/// 可変長引数のいずれかの値を返す
	/// </summary>
	private T Shuffle<T>( params T[] acts )
	{
		// The int overload of Random.Range excludes its upper bound, so each element is equally
		// likely.
		return acts[ Random.Range( 0, acts.Length ) ];
	}


	/// <summary>
	/// ターゲットの方向を向く
	/// </summary>
	private void LookAtTarget()
	{
		if( null == m_TargetGameObject ) {
			return;
		}


		// Unlike Walk, this aims in 3D, including the height difference, and turns by
		// WAIT_ROTATION_LERP_RATIO times deltaTime.
		transform.localRotation = Quaternion.Lerp( transform.localRotation, Quaternion.LookRotation( (m_TargetGameObject.transform.localPosition - transform.localPosition).normalized ), WAIT_ROTATION_LERP_RATIO * Time.deltaTime );
	}


	/// <summary>
	/// ターゲットと指定長以内で近づいているか
	/// </summary>
	/// <param name="length">長さ</param>
	private bool IsNearTargetLength( float length )
	{
		if( null == m_TargetGameObject ) {
			return false;
		}

		Vector3 targetPos        = m_TargetGameObject.transform.localPosition;
		Vector3 currentTargetPos = transform.localPosition;
		// Heights are zeroed so only the horizontal distance counts; a distance equal to length
		// counts as near.
		targetPos.y = currentTargetPos.y = 0f;
		

		return length >= Vector3.Distance( targetPos, currentTargetPos );
	}

	
	/// <summary>
	/// ターゲットが動かされているか
	/// </summary>
	private bool IsTargetDrag()
	{
		// Unity's Vector3 inequality is approximate, so a tiny drift does not count as a drag.
		if( null != m_TargetGameObject && m_CachedTargetPosition != m_TargetGameObject.transform.localPosition ) {
			return true;
		}

		return false;
	}
}
