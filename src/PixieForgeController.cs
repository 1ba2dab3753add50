/*
 * Drives a forge character's animation through a small state machine whose current state lives in
 * m_ActionState. Initialize loads the model, starts a forge state whose delay depends on the side,
 * turns the root to face inward, and fits a camera to a UI widget on the same side. Each frame,
 * Update passes the controller to the current state, which sets Animator parameters and returns
 * the state to use next. Disappear swaps in a finish state that plays the exit clip and then
 * destroys the object. SetActive and SetVisible switch rendering, effects, sound and updates
 * together.
 */
using TALDAREN;

/// <summary>
/// PixieControllerにアニメーションさせる
/// </summary>
public class PixieForgeController : UnityEngine.MonoBehaviour
{
    private const string PIXIE_MODEL_PREFAB = "MonsterModels/Mst_pxi_prefab";
	private const string ANIMATOR_ID_SPEED = "Speed";
    private const string ANIMATOR_ID_ACTION_NUM = "ActionNum";
    /// <summary>
    /// These tag strings equal the numeric values of AnimatorActionNum.Appear (2) and Disappear
    /// (9), so a state's tag and its ActionNum value stay in step.
    /// </summary>
    private const string ANIMATOR_END_ANIM_TAG = "9";
    private const string ANIMATOR_START_ANIM_TAG = "2";

    private const float MOVING_SPEED = 2.0f;
    private const float WAIT_TIME_RANGE_LOW = 2.0f;
    private const float WAIT_TIME_RANGE_HIGH = 2.1f;
    private const float WAIT_ROTATION_LERP_RATIO = 10.0f;
    private const float WALK_ROTATION_LERP_RATIO = 5.0f;

    private const float WARP_TIME = 0.3f;

    /// <summary>
    /// Identifies the controller-side states; WaitTimer and Warp have no animator counterpart.
    /// </summary>
    enum ActionStateNum
    {
		Wait        = 0,
		Hammer      = 1,
		Appear      = 2,
		Run         = 3,
		WaitTimer   = 4,
		Disappear   = 9,
		Warp        = 10,
    } ;

	/// <summary>
	/// Values written to the Animator's integer parameter ActionNum to pick which clip plays.
	/// </summary>
	enum AnimatorActionNum
	{
		Wait        = 0,
		Hammer      = 1,
		Appear      = 2,
		Run         = 3,
		Disappear   = 9,
	} ;
	
	public UnityEngine.Animator	m_Animator;
    public EquipmentChanger2    m_EquipmentChanger;
	/// <summary>
	/// Counter-rotated every frame in Update so that it cancels this object's local rotation.
	/// </summary>
	public UnityEngine.GameObject   m_ZeroRatateObject = null;
    public bool isLeft;

    private UnityEngine.GameObject m_TargetGameObject;
    private UnityEngine.Vector3 m_CachedTargetPosition = UnityEngine.Vector3.zero;

	private IActionState m_ActionState;
	private UnityEngine.Camera pixieCamera;
	private UIWidget viewportWidget;
    private UIRoot m_CachedUIRoot;

    //************************************************
    // 初期化
    //************************************************
    public void Initialize(bool isLeft, UnityEngine.Camera camera)
    {
		if(!string.IsNullOrEmpty(PIXIE_MODEL_PREFAB))
		{
			m_EquipmentChanger.body.name = PIXIE_MODEL_PREFAB;
		}
        m_EquipmentChanger.Setup();
        // The left character waits 0.8 s before it starts hammering and the right one 0.2 s, so
        // the two do not strike in unison.
        m_ActionState = new ActionStateForge(this, (isLeft) ? 0.8f : 0.2f);
		
        var RootObj = TALDAREN.Utility.FindChild(this.gameObject, "Root");
        // Turns the root to yaw 270 for the left side and 90 for the right.
        RootObj.transform.Rotate(new UnityEngine.Vector3(this.transform.localRotation.x, ((isLeft)?270:90), this.transform.localRotation.z));
		
		this.pixieCamera = camera;
		string viewportName = (isLeft) ? "PixieLeftViewerContainer" : "PixieRightViewerContainer";
		// The container widget for the matching side sets where this character's camera draws on
		// screen.
		this.viewportWidget = UnityEngine.GameObject.Find(viewportName).GetComponent<UIWidget>();

		UnityEngine.Rect viewport = GetViewport();
		this.SetCameraViewport(this.pixieCamera, viewport);
    }
	
	/// <summary>
	/// Gives the widget's rectangle in its parent's local space, with the pivot factored out.
	/// Example: pivotOffset (0,0), localPosition (100,50), size 200x100 gives a centre of (200,100)
	/// and a Rect of (100,50,200,100).
	/// </summary>
	public UnityEngine.Rect GetViewport()
	{
		UIWidget widget = this.viewportWidget;
		
		UnityEngine.Vector3 localPosition = widget.transform.localPosition;
		UnityEngine.Vector2 worldPosition = new UnityEngine.Vector2();
		worldPosition.x = localPosition.x + (0.5f - widget.pivotOffset.x) * widget.width;
		worldPosition.y = localPosition.y + (0.5f - widget.pivotOffset.y) * widget.height;
		
		float left   = worldPosition.x - widget.width * 0.5f;
		float bottom = worldPosition.y - widget.height * 0.5f;
		return new UnityEngine.Rect(left, bottom, widget.width, widget.height);
	}

    /// <summary>
    /// Found once with FindObjectOfType and cached; a destroyed UIRoot compares equal to null, so
    /// the search runs again.
    /// </summary>
    private UIRoot uiRoot
    {
        get
        {
            if (null != m_CachedUIRoot) { return m_CachedUIRoot; }
            return m_CachedUIRoot = UnityEngine.GameObject.FindObjectOfType<UIRoot>();
        }
    }
	
	/// <summary>
	/// Maps a UI rectangle measured from the UI centre to a normalized camera rect. With
	/// manualHeight 720 on a 1280x720 screen, uiWidth is 1280 and the centre is (640,360); the rect
	/// (100,50,200,100) gives left 740, right 940, top 410, bottom 510, and so a camera rect of
	/// about (0.578, 0.569, 0.156, 0.139).
	/// </summary>
	public void SetCameraViewport(UnityEngine.Camera camera, UnityEngine.Rect rect) 
	{
        if (null == camera) { return; }
        if (null == uiRoot) { return; }

        int uiHeight = uiRoot.manualHeight;
		// The UI width comes from the fixed manual height times the screen aspect ratio.
		float uiWidth = uiRoot.manualHeight * ((float)UnityEngine.Screen.width / (float)UnityEngine.Screen.height);
		
        float uiCenterX = uiWidth  * 0.5f;
        float uiCenterY = uiHeight * 0.5f;

		float left   = uiCenterX + rect.x;
		float right  = uiCenterX + rect.xMax;
		float top    = uiCenterY + rect.y;
		float bottom = uiCenterY + rect.yMax;

        float normalizedLeft   =  left   / uiWidth;
        float normalizedRight  =  right  / uiWidth;
        float normalizedTop    =  top    / uiHeight;
        float normalizedBottom =  bottom / uiHeight;

		camera.rect = new UnityEngine.Rect(
            normalizedLeft,
            normalizedTop,
            normalizedRight - normalizedLeft,
            normalizedBottom - normalizedTop
        );
	}
	
	//退場
	public void Disappear()
	{
		// The state is replaced before the target check, so the exit animation starts even when
		// there is no target.
		m_ActionState = new ActionStateFinish(this);
        if (null == m_TargetGameObject) { return; }
        m_CachedTargetPosition = m_TargetGameObject.transform.localPosition;
	}
	public void DisappearImmediate()
	{
        // Unity destroys the object at the end of the current frame, not at once.
        Destroy(gameObject);
	}
	
	/// <summary>
	/// Turning off this component stops Update, which freezes the state machine where it is; the
	/// Animator is turned off with it.
	/// </summary>
	public void SetActive(bool active)
	{
		this.SetVisible(active);
		if(null != m_Animator) { m_Animator.enabled = active; }
		this.enabled = active;
	}
	
	public void SetVisible(bool visible)
	{
		EffectEventReciver effectEventReciver = this.GetComponent<EffectEventReciver>();
		if(null != effectEventReciver) {
			effectEventReciver.enabled = visible;
			effectEventReciver.isOn = visible;
		}
		// Without the includeInactive argument, GetComponentsInChildren returns only renderers on
		// active objects, so inactive children keep their renderer state.
		UnityEngine.Renderer[] renderers = this.GetComponentsInChildren<UnityEngine.Renderer>();
		if(renderers != null)
		{
			foreach(UnityEngine.Renderer renderer in renderers)
			{
                renderer.enabled = visible;
			}
		}
		PixieSEEventReceiver soundEffectEventReceiver = this.GetComponent<PixieSEEventReceiver>();
		if(null != soundEffectEventReceiver) {
			soundEffectEventReceiver.enabled = visible;
			soundEffectEventReceiver.isOn = visible;
		}
	}

    /// <summary>
    /// Calls to this method are removed at compile time unless DEBUG is defined.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    public void SetAnimationClip(UnityEngine.AnimationClip clip)
    {
        if (null == clip) { return; }
        if (null == m_Animator) {
            return;
        }

        // Wraps the current controller in an override so that all six named clips play the given
        // clip; each call wraps the previous controller again.
        UnityEngine.AnimatorOverrideController overrideController = new UnityEngine.AnimatorOverrideController();
        overrideController.runtimeAnimatorController = m_Animator.runtimeAnimatorController;
        m_Animator.runtimeAnimatorController = overrideController;

        overrideController["Mst_pxi_Disappear"] = clip;
        overrideController["Mst_pxi_Appear"] = clip;
        overrideController["Mst_pxi_Run"] = clip;
        overrideController["Mst_pxi_Question"] = clip;
        overrideController["Mst_pxi_Hammer"] = clip;
        overrideController["Mst_pxi_Hammer_second"] = clip;
        // Advances the Animator by one frame so the new clips take effect at once, not at the next
        // regular tick.
        m_Animator.Update(UnityEngine.Time.deltaTime);
    }

    //************************************************
    // 更新
    //************************************************
	void Update()
	{
        if (null != m_ActionState) {
    		// The state hands back its successor; returning itself keeps the same state for the
    		// next frame.
    		m_ActionState = m_ActionState.Update(this);
        } 
		m_ZeroRatateObject.transform.localRotation = UnityEngine.Quaternion.Inverse(this.transform.localRotation);
    }

	/// <summary>
	/// Picks one argument at random; the integer Random.Range excludes its upper bound, so the
	/// index runs from 0 to Length-1.
	/// </summary>
	private T Shuffle<T>(params T[] acts)
	{
		return acts[UnityEngine.Random.Range(0,acts.Length)];
	}

    //************************************************
    // 一時的なアクション
    //************************************************
	private class ActionStateAppear : IActionState
	{
		private System.Func<PixieForgeController, IActionState>  m_EndCallback;

		/// <summary>
		/// This overload leaves the Speed parameter as it is, unlike the overload that takes a
		/// callback.
		/// </summary>
		public ActionStateAppear(PixieForgeController pixie)
		{
			m_EndCallback = null;
            if (null == pixie || null == pixie.m_Animator){ return;}
			pixie.m_Animator.SetInteger(ANIMATOR_ID_ACTION_NUM, (int)AnimatorActionNum.Appear);
		}

		public ActionStateAppear(PixieForgeController pixie, System.Func<PixieForgeController, IActionState> callback)
		{
			m_EndCallback = callback;
            if (null == pixie || null == pixie.m_Animator){ return;}
			pixie.m_Animator.SetFloat(ANIMATOR_ID_SPEED, 0);
			pixie.m_Animator.SetInteger(ANIMATOR_ID_ACTION_NUM, (int)AnimatorActionNum.Appear);
		}

		public IActionState Update(PixieForgeController pixie)
		{
            if (null == pixie) {
                return this;
            }
            UnityEngine.AnimatorStateInfo currentState = pixie.m_Animator.GetCurrentAnimatorStateInfo(0);
            // Stays until the clip tagged as the appear clip has played through once
            // (normalizedTime 1.0 or more).
            if (!currentState.IsTag(ANIMATOR_START_ANIM_TAG) || currentState.normalizedTime < 1.0f) {
                return this;
			}
            if (null != m_EndCallback) {
                return m_EndCallback(pixie);
            }

			// With no callback, hammering starts with no delay.
			return new ActionStateForge(pixie, 0);
		}

		public ActionStateNum GetActionNum()
		{
			return ActionStateNum.Appear;
		}
	}

    private class ActionStateWait : IActionState
    {
        public ActionStateWait(PixieForgeController pixie)
        {
            if (null == pixie) { return; }
            if (null == pixie.m_Animator) { return; }
            if (null == pixie || null == pixie.m_Animator){ return;}
            pixie.m_Animator.SetFloat(ANIMATOR_ID_SPEED, 0);
            pixie.m_Animator.SetInteger(ANIMATOR_ID_ACTION_NUM, (int)AnimatorActionNum.Wait);
        }

        public IActionState Update(PixieForgeController pixie)
        {
            if (null == pixie) { return this; }
            
            return this;
        }

        public ActionStateNum GetActionNum()
        {
            return ActionStateNum.Wait;
        }
    }

		private class ActionStateWaitTimer : IActionState
		{
			private readonly float WAIT_TIME;
			private float m_ElapsedTime;
			
			/// <summary>
			/// Only sets the clip and counts elapsed time; WAIT_TIME is stored but Update never
			/// compares against it.
			/// </summary>
			public ActionStateWaitTimer(PixieForgeController pixie, AnimatorActionNum actNum, float waitTime)
			{
				this.WAIT_TIME = waitTime;
				
	            if (null == pixie || null == pixie.m_Animator) { return; }
				pixie.m_Animator.SetInteger(ANIMATOR_ID_ACTION_NUM, (int)actNum);
			}

	        public IActionState Update(PixieForgeController pixie)
	        {
	            if (null == pixie) {
                    return this;
                }
				
				m_ElapsedTime += UnityEngine.Time.deltaTime;
				return this;
	        }

	        public ActionStateNum GetActionNum()
	        {
	            return ActionStateNum.WaitTimer;
	        }
		}
	
		/// <summary>
		/// First plays Run, then switches ActionNum to Hammer once the delay has passed; isStart
		/// keeps the switch from being applied twice.
		/// </summary>
		private class ActionStateForge : IActionState
		{
			private readonly float WAIT_TIME;
			private float m_ElapsedTime;
			private bool isStart;
			
			public ActionStateForge(PixieForgeController pixie, float waitTime)
			{
				this.WAIT_TIME = waitTime;
				
	            if (null == pixie || null == pixie.m_Animator) { return; }
				pixie.m_Animator.SetInteger(ANIMATOR_ID_ACTION_NUM, (int)AnimatorActionNum.Run);
			}

	        public IActionState Update(PixieForgeController pixie)
	        {
	            if (null == pixie) {
                    return this;
                }
				// Time is checked before it is added, so a delay of 0 switches on the first
				// Update. With a delay of 0.8 at 60 fps, the switch comes on about the 49th frame.
				if(!isStart && WAIT_TIME <= m_ElapsedTime){
					pixie.m_Animator.SetInteger(ANIMATOR_ID_ACTION_NUM, (int)AnimatorActionNum.Hammer);
                    isStart = true;
				}
				
				m_ElapsedTime += UnityEngine.Time.deltaTime;
				return this;
	        }

	        public ActionStateNum GetActionNum()
	        {
	            return ActionStateNum.WaitTimer;
	        }
		}

    private class MoveInfo
    {
        public UnityEngine.Vector3 target = UnityEngine.Vector3.zero;
        public float length = 0;
        public bool isClockWise = true;
    }

    private class ActionStateWalk : IActionState
    {
        MoveInfo m_Moveinfo = null;

        public ActionStateWalk(MoveInfo moveInfo)
        {
            m_Moveinfo = moveInfo;
        }

        public IActionState Update(PixieForgeController pixie)
        {
            if (null == pixie) {
                return this;
            }
            return this;
        }

        public ActionStateNum GetActionNum()
        {
            return ActionStateNum.Run;
        }
    }

			private class ActionStateFinish : IActionState
			{
				private const float MAX_ALREADER_DISAPPEAR_FINISH_TIME = 10;
				private bool m_AlreadyDisappearFinish = false;
				private float m_AlreadyDisappearFinishTimer = 0;
				
				public ActionStateFinish(PixieForgeController pixie)
				{
		            if (null == pixie) { return; }
		            if (null == pixie.m_Animator) { return; }
		            pixie.m_Animator.SetFloat(ANIMATOR_ID_SPEED, 0);
		            pixie.m_Animator.SetInteger(ANIMATOR_ID_ACTION_NUM, (int)AnimatorActionNum.Disappear);				
					
					// If the exit clip had already finished when this state was made, the
					// character is already gone, so the object is kept for a while instead of
					// destroyed at once.
					var currentState = pixie.m_Animator.GetCurrentAnimatorStateInfo(0);
					if(currentState.IsTag(ANIMATOR_END_ANIM_TAG) && 1.0f <= currentState.normalizedTime)
					{
						m_AlreadyDisappearFinish = true;
					}					
				}
	
		        public IActionState Update(PixieForgeController pixie)
		        {
		            if (null == pixie) {
		                return this;
		            }
					if (null == pixie.m_Animator) {
						return this;
					}
					var currentState = pixie.m_Animator.GetCurrentAnimatorStateInfo(0);
					if(!currentState.IsTag(ANIMATOR_END_ANIM_TAG) || currentState.normalizedTime < 1.0f)
					{
						// The flag is cleared whenever the exit clip is not at its end, so the
						// delay applies only when the clip stayed finished from construction until
						// this first check.
						m_AlreadyDisappearFinish = false;
						return this;
					}
						
					//既に退去していたら一定時間後に自動で消える
					if(m_AlreadyDisappearFinish && m_AlreadyDisappearFinishTimer < MAX_ALREADER_DISAPPEAR_FINISH_TIME){
						m_AlreadyDisappearFinishTimer += UnityEngine.Time.deltaTime;		
						return this;
					}

                	// Reached once the exit clip has finished, either right away or after the
                	// 10-second wait. The state keeps returning itself, because the object is
                	// removed at the end of the frame.
                	UnityEngine.Object.Destroy(pixie.gameObject);

					return this;
				}

				public ActionStateNum GetActionNum()
				{
		            return ActionStateNum.Disappear;
		        }
			}

    private class ActionStateDisappear : IActionState
    {
	    private System.Func<PixieForgeController, IActionState>  m_EndCallback;

        public ActionStateDisappear(PixieForgeController pixie) : this(pixie, null) {}

        /// <summary>
        /// Like the finish state, but a callback can choose the next state instead of destroying
        /// the object.
        /// </summary>
        public ActionStateDisappear(PixieForgeController pixie, System.Func<PixieForgeController, IActionState> callback)
        {
			m_EndCallback = callback;
            if (null == pixie) { return; }
            if (null == pixie.m_Animator) { return; }
            pixie.m_Animator.SetFloat(ANIMATOR_ID_SPEED, 0);
            pixie.m_Animator.SetInteger(ANIMATOR_ID_ACTION_NUM, (int)AnimatorActionNum.Disappear);
        }

        public IActionState Update(PixieForgeController pixie)
        {
            if (null == pixie) {
                return this;
            }
            if (null == pixie.m_Animator) {
                return this;
            }
			UnityEngine.AnimatorStateInfo currentState = pixie.m_Animator.GetCurrentAnimatorStateInfo(0);
			if(!currentState.IsTag(ANIMATOR_END_ANIM_TAG) || currentState.normalizedTime < 1.0f)
			{
				return this;
			}

            if (null != m_EndCallback) {
                return m_EndCallback(pixie);
            }
            // With no callback, the object is removed after the exit clip has played through.
            UnityEngine.Object.Destroy(pixie.gameObject);

			return this;
        }

        public ActionStateNum GetActionNum()
        {
            return ActionStateNum.Disappear;
        }
    }

    private class ActionStateWarp : IActionState
    {

        private float m_ElapsedTime = 0;

        public ActionStateWarp(PixieForgeController pixie)
        {
            if (null == pixie) { return; }
            if (null == pixie.m_Animator) { return; }

            pixie.m_Animator.SetFloat(ANIMATOR_ID_SPEED, 0);
            pixie.m_Animator.SetInteger(ANIMATOR_ID_ACTION_NUM, (int)AnimatorActionNum.Disappear);
        }

        /// <summary>
        /// Plays the exit clip; once it has finished, DuringWarp counts elapsed time each frame and
        /// the state stays in place.
        /// </summary>
        public IActionState Update(PixieForgeController pixie)
        {
            if (null == pixie) {
                return this;
            }

            if (null == pixie.m_Animator) {
                return this;
            }

			UnityEngine.AnimatorStateInfo currentState = pixie.m_Animator.GetCurrentAnimatorStateInfo(0);
			if(!currentState.IsTag(ANIMATOR_END_ANIM_TAG) || currentState.normalizedTime < 1.0f)
			{
                return this;
            }
            return DuringWarp(pixie);
        }

        private IActionState DuringWarp(PixieForgeController pixie)
        {
            if (null == pixie) {
                return this;
            }

            m_ElapsedTime += UnityEngine.Time.deltaTime;
            return this;
        }

        public ActionStateNum GetActionNum()
        {
            return ActionStateNum.Warp;
        }
    }

    /// <summary>
    /// A state applies its Animator settings in its constructor, and each Update returns the state
    /// that the controller will hold next.
    /// </summary>
    private interface IActionState
    {
        IActionState Update(PixieForgeController parent);
        ActionStateNum GetActionNum();
    }
}
