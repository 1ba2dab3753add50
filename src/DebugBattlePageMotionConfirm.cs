/*
 * A debug page for inspecting the target character's current animation on layer 0. It plays,
 * pauses, seeks, slows and steps frame by frame by changing Time.timeScale and calling
 * Animator.Play, and it turns the character from panel drags or the direction axes. The
 * constructor finds its controls by name under the content root and wires them. OnVisible hands
 * control of the character, the pad and the touch cursor to this page, and OnInvisible gives it
 * back. Each OnUpdate refreshes the button glyphs, applies the loop or one-shot end rule, moves
 * the seek slider and writes a frame counter based on 30 frames per second.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public class DebugBattlePageMotionConfirm : DebugBattlePageBase
{
  /// <summary>
  /// Unscaled seconds a one-shot clip holds its last pose past its end before CheckLoopSettings
  /// rewinds it and stops the animator.
  /// </summary>
  private const float END_SPACE_TIME = 0.5f;

  /// <summary>
  /// Converts clip seconds to frame numbers for the counter and the single-frame steps, so a 2 s
  /// clip counts 60 frames.
  /// </summary>
  private const int ANIM_FRAME_PER_SECOND = 30;

  //---------------------------------------------------------------------------

  private Animator m_Animator;

  /// <summary>
  /// Only drags whose selected object is this panel rotate the character in OnDrag.
  /// </summary>
  private GameObject m_DragPanelObject;

  /// <summary>
  /// Display only: CheckLoopSettings writes the normalized time into it every update.
  /// </summary>
  private Slider m_SeekSlider;

  private Text m_PlayButtonText;

  private Text m_LoopButtonText;

  private Text m_FrameNumText;

  /// <summary>
  /// Starts true and is flipped by the Loop button; it chooses between restarting and
  /// hold-then-stop when the clip passes its end.
  /// </summary>
  private bool m_IsLoop = true;

  /// <summary>
  /// Unscaled seconds spent past the end in one-shot mode; it is cleared whenever the normalized
  /// time is back within 0..1.
  /// </summary>
  private float m_OneShotEndSpaceTime = 0.0f;

  private string m_FileName = string.Empty;

  //---------------------------------------------------------------------------

  public DebugBattlePageMotionConfirm( string fileName )
    : base( "DebugBattlePageMotionConfirm.prefab" )
  {
    // Page title shown by GetName, built from the file name given by the motion select page.
    this.m_FileName = "モーション確認画面( " + fileName + " )";

    // Without an operator or target character the constructor returns before any control is looked
    // up or wired, so every control field stays null.
    if ( null == DebugBattleCheckOperator.instance ) { return; }
    if ( null == DebugBattleCheckOperator.instance.targetCharacter ) { return; }

    this.m_Animator = DebugBattleCheckOperator.instance.targetCharacter.GetComponent<Animator>();

    GameObject root = behaviour.contentRoot;

    this.m_DragPanelObject = TALDAREN.Utility.GetComponentDeep<RectTransform>( root, "DragPanel" ).gameObject;

    Slider seekSlider   = TALDAREN.Utility.GetComponentDeep<Slider>( root, "SeekSlider" );
    Slider handleSlider = TALDAREN.Utility.GetComponentDeep<Slider>( root, "HandleSlider" );
    Button optionButton = TALDAREN.Utility.GetComponentDeep<Button>( root, "Options" );
    Button cameraButton = TALDAREN.Utility.GetComponentDeep<Button>( root, "Camera" );
    Button moveButton   = TALDAREN.Utility.GetComponentDeep<Button>( root, "Move" );
    Button playButton   = TALDAREN.Utility.GetComponentDeep<Button>( root, "Play" );
    Button stopButton   = TALDAREN.Utility.GetComponentDeep<Button>( root, "Stop" );
    Button slowrButton  = TALDAREN.Utility.GetComponentDeep<Button>( root, "SlowR" );
    Button slowButton   = TALDAREN.Utility.GetComponentDeep<Button>( root, "Slow" );
    Button framerButton = TALDAREN.Utility.GetComponentDeep<Button>( root, "FrameR" );
    Button frameButton  = TALDAREN.Utility.GetComponentDeep<Button>( root, "Frame" );
    Button loopButton   = TALDAREN.Utility.GetComponentDeep<Button>( root, "Loop" );
    Text   frameNum     = TALDAREN.Utility.GetComponentDeep<Text>(   root, "FrameNum" );

    // Seeking is driven by the handle slider; the seek slider stored below only receives values
    // from CheckLoopSettings.
    handleSlider.onValueChanged.AddListener( this.OnValueChangeSeekSlider );

    optionButton.onClick.AddListener( this.OnClickOptionsButton );
    cameraButton.onClick.AddListener( this.OnClickCameraButton );
    moveButton.  onClick.AddListener( this.OnClickMoveButton );
    playButton.  onClick.AddListener( this.OnClickPlayButton );
    stopButton.  onClick.AddListener( this.OnClickStop );
    slowrButton. onClick.AddListener( this.OnClickSlowReverseButton );
    slowButton.  onClick.AddListener( this.OnClickSlowButton );
    framerButton.onClick.AddListener( this.OnClickFrameReverseButton );
    frameButton. onClick.AddListener( this.OnClickFrameButton );
    loopButton.  onClick.AddListener( this.OnClickLoopButton );

    this.m_SeekSlider      = seekSlider;
    // The Text children of the play and loop buttons serve as their glyphs and are rewritten in
    // OnUpdate and OnClickLoopButton.
    this.m_PlayButtonText  = playButton.GetComponentInChildren<Text>();
    this.m_LoopButtonText  = loopButton.GetComponentInChildren<Text>();
    this.m_FrameNumText    = frameNum;
  }

  //---------------------------------------------------------------------------

  public override string GetName()
  {
    return(m_FileName);
  }

  //---------------------------------------------------------------------------

  protected override void OnVisible()
  {
    base.OnVisible();

    // The touch cursor on the object named "Charm" stays off while this page is shown; OnInvisible
    // turns it back on.
    GameObject.Find( "Charm" ).GetComponent<Charm>().touchCursorEnabled = false;

    if ( null == DebugBattleCheckOperator.instance ) { return; }
    if ( null == DebugBattleCheckOperator.instance.targetCharacter ) { return; }

    // The drag rotator and the player controller are switched off so that only this page turns the
    // character.
    DebugBattleDragRotator rotator = DebugBattleCheckOperator.instance.targetCharacter.GetComponent<DebugBattleDragRotator>();
    if ( null != rotator )
    {
      rotator.canRotateOperation = false;
    }

    PlayerCtrl player = DebugBattleCheckOperator.instance.targetCharacter.GetComponent<PlayerCtrl>();
    if ( null != player )
    {
      player.enabled = false;
    }

    // Pad input is taken out of the scene only when a target character exists, mirroring
    // OnInvisible.
    PadInputController.instance.gameObject.SetActive( false );
  }

  //---------------------------------------------------------------------------

  protected override void OnInvisible()
  {
    base.OnInvisible();

    GameObject.Find( "Charm" ).GetComponent<Charm>().touchCursorEnabled = true;

    // Reset before the null checks, so leaving the page always undoes a pause, slow or frame step
    // left by the buttons.
    Time.timeScale = 1.0f;

    if ( null == DebugBattleCheckOperator.instance ) { return; }
    if ( null == DebugBattleCheckOperator.instance.targetCharacter ) { return; }

    DebugBattleDragRotator rotator = DebugBattleCheckOperator.instance.targetCharacter.GetComponent<DebugBattleDragRotator>();
    if ( null != rotator )
    {
      rotator.canRotateOperation = true;
    }
    PlayerCtrl player = DebugBattleCheckOperator.instance.targetCharacter.GetComponent<PlayerCtrl>();
    if ( null != player )
    {
      player.enabled = true;
    }

    PadInputController.instance.gameObject.SetActive( true );
  }

  //---------------------------------------------------------------------------

  protected override void OnUpdate()
  {
    this.OperateCharaDirection();

    if ( null != this.m_PlayButtonText )
    {
      // Shows the pause glyph while the animator speed is nonzero and the play glyph once it is
      // zero, as after a one-shot end.
      this.m_PlayButtonText.text = 0.0f != this.m_Animator.speed ? "▮▮" : "►";
    }

    if ( this.m_IsLoop )
    {
      if ( null != this.m_LoopButtonText )
      {
        // Spins at 120 degrees per real second, using unscaled time so the glyph keeps turning
        // while timeScale is 0.
        this.m_LoopButtonText.transform.localRotation = Quaternion.AngleAxis( -Time.unscaledTime * 120.0f, -Vector3.forward );
      }
    }

    // One layer-0 state snapshot feeds both the loop rule and the frame counter in the same
    // update.
    AnimatorStateInfo info = this.m_Animator.GetCurrentAnimatorStateInfo( 0 );
    this.CheckLoopSettings( info );

    this.UpdateFrameNum( info );
  }

  //---------------------------------------------------------------------------

  protected override void OnDrag( UnityEngine.EventSystems.PointerEventData ped )
  {
    base.OnDrag( ped );

    // Drags that did not select the drag panel are ignored.
    if ( this.m_DragPanelObject != ped.selectedObject ) { return; }
    if ( null == DebugBattleCheckOperator.instance ) { return; }
    if ( null == DebugBattleCheckOperator.instance.targetCharacter ) { return; }

    Quaternion rotation = DebugBattleCheckOperator.instance.targetCharacter.transform.localRotation;
    Vector3 euler = rotation.eulerAngles;
    // Horizontal pointer movement in pixels is added as degrees of yaw, so a 15 px drag to the
    // right turns the character by 15 degrees.
    euler.y += ped.delta.x;
    rotation.eulerAngles = euler;

    DebugBattleCheckOperator.instance.targetCharacter.transform.localRotation = rotation;
  }

  //---------------------------------------------------------------------------

  private void OnValueChangeSeekSlider( float v )
  {
    if ( null == this.m_Animator ) { return; }

    // Global time is paused so the pose picked on the slider stays in place.
    Time.timeScale = 0.0f;

    AnimatorTransitionInfo transition = this.m_Animator.GetAnimatorTransitionInfo( 0 );
    this.m_Animator.Play(transition.fullPathHash, 0, v );
  }

  //---------------------------------------------------------------------------

  private void OnClickPlayButton()
  {
    if ( null == this.m_Animator ) { return; }

    // Resumes at full speed if time was paused or the animator was stopped, and otherwise pauses;
    // the speed goes back to 1 so that a clip stopped at a one-shot end plays again.
    Time.timeScale     = Time.timeScale == 0.0f || this.m_Animator.speed == 0.0f ? 1.0f : 0.0f;
    this.m_Animator.speed = 1.0f;
  }

  //---------------------------------------------------------------------------

  private void OnClickStop()
  {
    if ( null == this.m_Animator ) { return; }

    // Pauses, rewinds to normalized time 0, then advances the animator once by the real frame
    // delta so the rewound pose is evaluated while time stays paused.
    Time.timeScale = 0.0f;

    AnimatorTransitionInfo transition = this.m_Animator.GetAnimatorTransitionInfo( 0 );
    this.m_Animator.Play(transition.fullPathHash, 0, 0.0f );
    this.m_Animator.Update( Time.unscaledDeltaTime );
  }

  //---------------------------------------------------------------------------

  private void OnClickSlowReverseButton()
  {
    if ( null == this.m_Animator ) { return; }
  }

  //---------------------------------------------------------------------------

  private void OnClickSlowButton()
  {
    if ( null == this.m_Animator ) { return; }

    // Halves the current time scale and starts from 1 when paused: 1 gives 0.5, 0.5 gives 0.25,
    // and 0 gives 0.5.
    float scale = 0.0f >= Time.timeScale ? 1.0f : Time.timeScale;
    Time.timeScale     = scale * 0.5f * ( 0.0f < scale ? +1 : -1 );

    AnimatorStateInfo info = this.m_Animator.GetCurrentAnimatorStateInfo( 0 );
    this.m_Animator.Play(info.fullPathHash, 0, info.normalizedTime );
  }

  //---------------------------------------------------------------------------

  private void OnClickFrameReverseButton()
  {
    if ( null == this.m_Animator ) { return; }

    AnimatorStateInfo info     = this.m_Animator.GetCurrentAnimatorStateInfo( 0 );
    // Position in seconds within the clip; looping clips wrap, so normalized time 2.25 of a 2 s
    // loop gives 0.5 s.
    float             now      = info.length * ( info.loop ? info.normalizedTime % 1.0f : info.normalizedTime );
    float             maxFrame = info.length * DebugBattlePageMotionConfirm.ANIM_FRAME_PER_SECOND;
    // Rounds to the nearest frame, steps back one frame and clamps to 0..maxFrame: at 0.5 s of a 2
    // s clip, frame 15 becomes 14 and the normalized value is 14 / 30 / 2 ≈ 0.233.
    float             currentFrame = Mathf.Round( now * DebugBattlePageMotionConfirm.ANIM_FRAME_PER_SECOND );
    currentFrame = Mathf.Clamp( currentFrame - 1.0f, 0.0f, maxFrame );

    float value = currentFrame / DebugBattlePageMotionConfirm.ANIM_FRAME_PER_SECOND / info.length;

    // The step leaves time paused so the new frame stays on screen.
    Time.timeScale = 0.0f;

    this.m_Animator.Play( info.fullPathHash, 0, value );
  }

  //---------------------------------------------------------------------------

  private void OnClickFrameButton()
  {
    if ( null == this.m_Animator ) { return; }

    AnimatorStateInfo info     = this.m_Animator.GetCurrentAnimatorStateInfo( 0 );
    // Same frame maths as the reverse step, but one frame forward; at frame 60 of a 60-frame clip
    // the clamp keeps 60, giving a normalized value of 1.0.
    float             now      = info.length * ( info.loop ? info.normalizedTime % 1.0f : info.normalizedTime );
    float             maxFrame = info.length * DebugBattlePageMotionConfirm.ANIM_FRAME_PER_SECOND;
    float             currentFrame = Mathf.Round( now * DebugBattlePageMotionConfirm.ANIM_FRAME_PER_SECOND );
    currentFrame = Mathf.Clamp( currentFrame + 1.0f, 0.0f, maxFrame );

    float value = currentFrame / DebugBattlePageMotionConfirm.ANIM_FRAME_PER_SECOND / info.length;

    Time.timeScale = 0.0f;

    this.m_Animator.Play( info.fullPathHash, 0, value );
  }

  //---------------------------------------------------------------------------

  private void OnClickLoopButton()
  {
    this.m_IsLoop = !this.m_IsLoop;

    if ( null == this.m_LoopButtonText ) { return; }

    this.m_LoopButtonText.text = this.m_IsLoop ? "↺" : "➟";
    // OnUpdate spins the glyph only while looping, so its angle is reset here to keep the one-shot
    // glyph upright.
    this.m_LoopButtonText.transform.localRotation = Quaternion.identity;
  }

  //---------------------------------------------------------------------------

  private void OnClickOptionsButton()
  {
    if ( null == DebugBattleCheckOperator.instance ) { return; }
    if ( null == DebugBattleCheckOperator.instance.gui ) { return; }

    // The Options, Camera and Move buttons each push another debug page onto the operator's GUI
    // when it exists.
    DebugBattleCheckOperator.instance.gui.AddPage<DebugBattlePageOption>();
  }

  //---------------------------------------------------------------------------

  private void OnClickCameraButton()
  {
    if ( null == DebugBattleCheckOperator.instance ) { return; }
    if ( null == DebugBattleCheckOperator.instance.gui ) { return; }

    DebugBattleCheckOperator.instance.gui.AddPage<DebugBattlePageCameraSettings>();
  }

  //---------------------------------------------------------------------------

  private void OnClickMoveButton()
  {
    if ( null == DebugBattleCheckOperator.instance ) { return; }
    if ( null == DebugBattleCheckOperator.instance.gui ) { return; }

    DebugBattleCheckOperator.instance.gui.AddPage<DebugBattlePageCharacterMove>();
  }

  //---------------------------------------------------------------------------

  private void CheckLoopSettings( AnimatorStateInfo info )
  {
    if ( null == this.m_Animator ) { return; }
    if ( null == this.m_SeekSlider ) { return; }

    float time = info.normalizedTime;

    if ( this.m_IsLoop )
    {
      // Looping mode acts only once normalized time passes 1. The first clip not flagged as
      // looping, or any clip when the flag can't be read, rewinds the state to 0. If every clip
      // loops, the slider shows the wrapped time, so 1.3 shows 0.3.
      if ( 1.0f < time )
      {
        AnimatorClipInfo[] clips = this.m_Animator.GetCurrentAnimatorClipInfo( 0 );
        foreach ( AnimatorClipInfo clip in clips )
        {
          // isLooping is read through reflection, and the value is parsed from its string form.
          PropertyInfo loopProperty = typeof( AnimationClip ).GetProperty( "isLooping" );

          // ループアニメの設定を持たない場合は通常ループ動作させる
          if ( loopProperty != null )
          {
            bool result = false;
            bool parseResult = Boolean.TryParse( loopProperty.GetValue( clip.clip, null ).ToString(), out result );

            if ( parseResult && result ) { continue; }
          }

          this.m_Animator.Play( info.fullPathHash, 0, 0.0f );
          time = 0.0f;
          break;
        }

        time = time % 1.0f;
      }
    }
    else
    {
      // In one-shot mode the pose is held at normalized time 1 while unscaled time accumulates.
      // After more than 0.5 s the state rewinds to 0 and the animator speed is set to 0, so the
      // play glyph appears. The slider shows 1 meanwhile.
      if ( 1.0f < time )
      {
        if ( DebugBattlePageMotionConfirm.END_SPACE_TIME < this.m_OneShotEndSpaceTime )
        {
          this.m_Animator.Play( info.fullPathHash, 0, 0.0f );	

          this.m_Animator.speed = 0.0f;
        }
        else
        {
          this.m_Animator.Play( info.fullPathHash, 0, 1.0f );

          this.m_OneShotEndSpaceTime += Time.unscaledDeltaTime;
        }

        time = 1.0f;
      }
      else
      {
        // Clearing here lets the next pass past the end wait the full hold time again.
        this.m_OneShotEndSpaceTime = 0.0f;
      }
    }

    this.m_SeekSlider.value = time;
  }

  //---------------------------------------------------------------------------

  private void UpdateFrameNum( AnimatorStateInfo info )
  {
    if ( null == this.m_FrameNumText ) { return; }

    float maxTime = info.length;
    float maxFrame = maxTime * DebugBattlePageMotionConfirm.ANIM_FRAME_PER_SECOND;

    // The counter uses the same wrapped position as the frame steps but keeps fractions: at 0.5 s
    // of a 2 s clip it shows "15.00 f / 60 f ( 25.0% )".
    float nowTime         = info.length * ( info.loop ? info.normalizedTime % 1.0f : info.normalizedTime );
    float currentFrame    = nowTime * DebugBattlePageMotionConfirm.ANIM_FRAME_PER_SECOND;

    // A zero-length clip would divide by zero, so its percentage shows 0.
    float value = maxFrame == 0.0f ? 0.0f : currentFrame / maxFrame;

    this.m_FrameNumText.text = currentFrame.ToString("F2") + " f / " + maxFrame + " f ( " + ( value * 100.0f ).ToString("F1") + "% )";
  }

  //---------------------------------------------------------------------------

  private void OperateCharaDirection()
  {
		// Holding any Alt, Control or Shift key suspends turning the character.
		if ( Input.GetKey(KeyCode.LeftAlt) )		{ return; }
		if ( Input.GetKey(KeyCode.RightAlt) )		{ return; }
		if ( Input.GetKey(KeyCode.LeftControl) )	{ return; }
		if ( Input.GetKey(KeyCode.RightControl) )	{ return; }
		if ( Input.GetKey(KeyCode.LeftShift) )		{ return; }
		if ( Input.GetKey(KeyCode.RightShift) )		{ return; }

    // Does nothing while both input axes are exactly zero.
    if ( Input.GetAxis( "Horizontal" ) == 0.0f &&
         Input.GetAxis( "Vertical" )   == 0.0f )
    {
      return;
    }

    // Faces the character along the pad controller's move vector.
    DebugBattleCheckOperator.instance.targetCharacter.transform.localRotation
      = Quaternion.LookRotation( PadInputController.instance.GetMove() );
  }

  //---------------------------------------------------------------------------

  private bool IsNearZero( float param )
  {
    return -0.00001f <= m_Animator.speed && m_Animator.speed <= 0.00001f;
  }
}
