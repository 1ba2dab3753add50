/*
 * Turns touch, gamepad-button and bot input into per-frame battle commands for the player actor,
 * and mirrors player state onto a BattleUIContainer. Update acts only in the three in-battle view
 * modes. In order, it claims or releases the movement finger, samples gamepad buttons into
 * buttonStatus, positions the drawn pad and records the generic touch flags. Callers then read
 * results through GetMove, GetAttackButtonDown and the Get*ButtonState methods; the last of these
 * consume a press so it is reported once. Each input path is gated by the shared inputEnable
 * value, which other code swaps through SetInputEnable.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TALDAREN.Network.CommonResponse;

public class PadInputController : MonoBehaviour, ActorCtrl.PlayerInput
{
	/// <summary>
	/// Set by the first instance to run Awake; a later instance leaves it pointing at the first.
	/// </summary>
	public static PadInputController instance { get; private set; }

	const int touchCount = 3;
	public Camera nguiCamera;
	private GameObject uiObject;
	private BattleUIContainer container;
	public BattleUIContainer.ViewMode _uiMode;
	/// <summary>
	/// Assigning the mode also pushes it to the container, so container must already be fetched
	/// (Awake does this) before any assignment.
	/// </summary>
	private BattleUIContainer.ViewMode uiMode { get { return _uiMode; }set { _uiMode = value; container.SetViewState(value); } }
	public bool battleUIViewModeInitialized = false;
	public PlayerBotCtrl bot;

	/// <summary>
	/// Each value is a button index that the IsPushButton* helpers turn into a KeyCode by adding
	/// 330; skill and magic entries map in order to slots 0 upward.
	/// </summary>
	public class PadButtonConfig {
		public int attack;
		public int[] skill;
		public int[] magic;
		public int excite;	//感情スキル
		public int pause;
	}
	public PadButtonConfig buttonConfig;
	private readonly PadButtonConfig androidConfig = new PadButtonConfig{
		attack = 1, 
		skill = new int[]{4,5,6,7},
		magic = new int[]{2,3},		//4→がsetで位置的にリプレイモードで邪魔
		excite = 0,		//3→感情に変更
		pause = 10,
	};

	private readonly PadButtonConfig iOSConfig = new PadButtonConfig{
		attack = 14,
		skill = new int[]{8,9,10,11},
		magic = new int[]{15,12},
		excite = 13,		//3→感情に変更
		pause = 0,
	};

	/// <summary>
	/// Gamepad presses captured by UpdatePadState for the current frame, indexed by slot, so the
	/// skill and magic config arrays can be at most 4 and 3 long.
	/// </summary>
	protected class ButtonStatus
	{
		public bool attack;
		public bool[] skills = new bool[4];
		public bool[] magic = new bool[3];
		public bool excite;
		public bool pause;
	}
	private ButtonStatus buttonStatus = new ButtonStatus();

	public class AnalogPad {
		public GameObject rootObj;
		public GameObject centerObj;
		public GameObject activeObj;
		public Vector3 centerPosition = Vector3.zero;
	};
	private AnalogPad analogPad = new AnalogPad();
	
	private Vector3 startPosition = Vector3.zero;
	/// <summary>
	/// fingerId of the touch that owns the movement pad, or -1 when none; startPosition keeps where
	/// it began as (screen x, 0, screen y), so the yaw rotation in rotateQ acts on the ground
	/// plane.
	/// </summary>
	private int moveTouchID = -1;

	private float camAngle;
	private Quaternion rotateQ;
	public Quaternion camRotate {get {return rotateQ;}}
	
	/// <summary>
	/// moveAreaWidth is a percentage of screen width; playMoveCentimeter wins over playMoveInch
	/// whenever it is above zero.
	/// </summary>
	public float moveAreaWidth;
	private float moveAreaMultiValue;
	public float playMoveCentimeter;
	public float playMoveInch;
	public float playMovePixel { get; private set; }
	private float moveAreaScreenWidth;


	/// <summary>
	/// Setting false resets the tracked finger, start point, delta and pad center together, so no
	/// stale touch data survives a stop.
	/// </summary>
	public bool IsMove{
		get{return hiddenIsMove;}
		private set{ 
			hiddenIsMove = value; 
			if (!value)
			{
				moveTouchID = -1;
				startPosition = Vector3.zero;
				deltaPosition = Vector3.zero;
				analogPad.centerPosition = Vector3.zero;
			}
		}
	}
	private bool hiddenIsMove = false;

	public virtual bool isMove() {
		return IsMove;
	}

	private float maxMP = 0;
	private float maxHP = 0;
	private float maxEXP = 0;
	private bool attackButtonDown = false;

	public virtual bool GetAttackButtonDown() {
		return attackButtonDown;
	}

	private bool attackButtonPush = false;

	public bool GetAttackButtonPush() {
		return attackButtonPush;
	}

	/// <summary>
	/// A UI tap sets state true and starts a coroutine that clears it one frame later, so the press
	/// is visible for that frame unless a Get*ButtonState call consumes it first.
	/// </summary>
	public class OneShotButton {
		public bool state;
		public IEnumerator coroutine;

		public void Reset() {
			this.state = false;
			this.coroutine = null;
		}
	}
	
	private OneShotButton[] magicButtons = {new OneShotButton(), new OneShotButton(), new OneShotButton()};
	private OneShotButton[] skillButtons = {new OneShotButton(), new OneShotButton(), new OneShotButton(), new OneShotButton()};
	private OneShotButton exciteButton = new OneShotButton();



	// パーティクルエフェクト.
	private GameObject CoolTimeClearEffectPrefab = null;
	private string CoolTimeClearEffectPrefabName = "Prefabs/UI/Battle/ActiveAnmContainer";
	private GameObject[] slotCoolTimeEffects = new GameObject[4];



	private bool touchPush = false;
	private bool touchDown = false;
	private InputEnable inputEnable = InputEnable.None;
	/// <summary>
	/// Gates: attack is honored under All, Attack and OutsideSkill; skills under All, Skill and
	/// OutsideAttack; magic and movement under All, their own value, OutsideSkill and
	/// OutsideAttack; excite and pause under All, OutsideSkill and OutsideAttack. None blocks all
	/// of them.
	/// </summary>
	public enum InputEnable {
		None,
		All,
		Move,
		Attack,
		Skill,
		Magic,
		OutsideSkill,
		OutsideAttack,
	}

	void Awake() {
		if (instance == null) {
			instance = this;
		}

		buttonConfig = androidConfig;
		battleUIViewModeInitialized = false;
		
		container = GetComponent<BattleUIContainer>();
		
		//カメラのQ回転値を記憶
		GameObject mainCameraObj = GameObject.FindGameObjectWithTag ("MainCamera");
		if( mainCameraObj != null )
		{
			QuaterViewCamera quaterViewCamera	= mainCameraObj.GetComponent<QuaterViewCamera>();
			if( quaterViewCamera != null )
			{
				// The camera yaw is read once here; later camera rotation does not change rotateQ.
				camAngle = quaterViewCamera.horizontalAngle;
				rotateQ = Quaternion.Euler (new Vector3 (0, camAngle, 0));
			}
		}
		
		//移動範囲を決める
		moveAreaMultiValue = moveAreaWidth/100.0f;
		// Example: moveAreaWidth 40 on a 1080-pixel-wide screen gives 432, so only touches that
		// begin at x <= 432 can claim the pad.
		moveAreaScreenWidth = (Screen.width * moveAreaMultiValue);
		
		
		//認識するのに必要な移動距離を決める
		float ydpi = Screen.dpi;
		// Screen.dpi reports 0 when the density is unknown, so 72 is used instead.
		if(ydpi == ((float)0.0))
		{
			ydpi = ((float)72.0);
		}
		if(playMoveCentimeter > 0)
		{
			// Example: dpi 326 and 0.5 cm give 326 / 2.54 * 0.5 ≈ 64.2 pixels of travel before a
			// touch counts as movement; the 72 fallback with 1 cm gives ≈ 28.3.
			playMovePixel = (ydpi / 2.54f) * playMoveCentimeter;
		}
		else
		{
			playMovePixel = ydpi * playMoveInch;
		}
	}

	// Use this for initialization
	void Start () {
		//Android で リプレイを見るときは、バトルシーンが呼び出されるのが
		//このクラスのStartよりも遅いために、これが存在しない
		if (GameInfoBrisanix.instance.IsReplay () == false)
		{
			// In replay this coroutine is not started, so the view stays ALL_HIDE (set below) and
			// Update handles no input until SetViewState changes it.
			StartCoroutine (StartWait ());
		}

		// The cache is tried first, then Resources; if both fail the prefab stays null and
		// FinishCoolTime spawns nothing.
		CoolTimeClearEffectPrefab = AssetsManager.instance.LoadResourceFromCache<GameObject> (CoolTimeClearEffectPrefabName);
		if (CoolTimeClearEffectPrefab == null) {
			CoolTimeClearEffectPrefab = Resources.Load (CoolTimeClearEffectPrefabName) as GameObject;
		}

		inputEnable = InputEnable.All;
		// Runs before StartWait first resumes, and that coroutine replaces this mode once the
		// battle scene has started.
		uiMode = BattleUIContainer.ViewMode.ALL_HIDE;
	}

	IEnumerator StartWait() {
		// Polls once per frame until the battle scene reports that it has started.
		while (!BattleSceneCtrl.instance.battleSceneStart){
			yield return null;
		}

		// A battle mode not listed here keeps ALL_HIDE, yet battleUIViewModeInitialized is still
		// set true below.
		switch(BattleSceneCtrl.instance.getBattleMode)
		{
			case GameInfoBrisanix.BattleMode.TESTPLAY:
				uiMode = BattleUIContainer.ViewMode.IN_BATTLE_TEST; 
				break;
			
			case GameInfoBrisanix.BattleMode.SINGLEPLAY:
			case GameInfoBrisanix.BattleMode.CHALLANGE:
				uiMode = BattleUIContainer.ViewMode.IN_BATTLE_SOLO; 
				break;
			
			case GameInfoBrisanix.BattleMode.MULTIPLAY:
			case GameInfoBrisanix.BattleMode.TUTORIAL_DEFENCE:
			case GameInfoBrisanix.BattleMode.TUTORIAL_ATTACK:
				uiMode = BattleUIContainer.ViewMode.IN_BATTLE_MULTI; 
				break;
		}
		battleUIViewModeInitialized = true;

		// マジックセットアイコンを設定.
		TALDAREN.Network.CommonResponse.SubDescription.Magics[] magics = BattlePlayerStatus.instance.playerStatus.equipments.mgc;
		// Null slots are skipped, and those buttons keep whatever the container already holds.
		for( int i=0; i<magics.Length; i++ ) {
			if( magics[i] != null ) {
				container.SetMagicButton( i, magics[i].id );	
			}
		}
	}
	
	public void SetViewState(BattleUIContainer.ViewMode mode)
	{
		uiMode = mode;
	}
	
	public BattleUIContainer.ViewMode GetViewState()
	{
		return uiMode;
	}
	
	public void HideBreakButton()
	{
		container.virtualPad.pause.gameObject.SetActive( false );
	}

	void Update () {
		// Order matters: UpdateMoveState settles IsMove and moveTouchID before DrawMovePad reads
		// them.
		if (uiMode == BattleUIContainer.ViewMode.IN_BATTLE_SOLO ||
			uiMode == BattleUIContainer.ViewMode.IN_BATTLE_MULTI ||
			uiMode == BattleUIContainer.ViewMode.IN_BATTLE_TEST) {
			UpdateMoveState();
			UpdatePadState();
			
			DrawMovePad(IsMove);
			
			UpdateTouchStatus();

			// モード切り替えでボタンが回復したかのチェック.
			container.CheckButtonState();
		}
	}
	
	private void UpdatePadState() {
		if (inputEnable == InputEnable.All ||
		    inputEnable == InputEnable.Attack ||
		    inputEnable == InputEnable.OutsideSkill) {
			
			container.EnabledAttackButton(true);
			// Attack uses edges: a fresh press calls OnAttackButton and a release schedules the
			// delayed clear, while holding changes nothing.
			if (IsPushButtonOnce(buttonConfig.attack)) {
				OnAttackButton();
			} else if(IsReleaseButton(buttonConfig.attack)) {
				ReleaseAttackButton();
			}
		} else {
			// Outside the gate the button is disabled and attackButtonDown drops at once, without
			// the release delay.
			container.EnabledAttackButton(false);
			attackButtonDown = false;
		}
		
		if (inputEnable == InputEnable.All ||
		    inputEnable == InputEnable.Skill ||
		    inputEnable == InputEnable.OutsideAttack) {
			SkillButtonEnabled(true);
			for (int i = 0; i < buttonConfig.skill.Length; i++) {
				// Only key-down frames count, so holding a gamepad button fires a skill once.
				buttonStatus.skills[i] = IsPushButtonOnce(buttonConfig.skill[i]);
			}
		} else {
			SkillButtonEnabled(false);
		}
		
		if (inputEnable == InputEnable.All ||
		    inputEnable == InputEnable.Magic ||
		    inputEnable == InputEnable.OutsideSkill ||
		    inputEnable == InputEnable.OutsideAttack) {
			for (int i = 0; i < buttonConfig.magic.Length; i++) {
				buttonStatus.magic[i] = IsPushButtonOnce(buttonConfig.magic[i]);
			}
		} 
		
		if (inputEnable == InputEnable.All ||
		    inputEnable == InputEnable.OutsideSkill ||
		    inputEnable == InputEnable.OutsideAttack) {
			buttonStatus.excite = IsPushButtonOnce(buttonConfig.excite);
			buttonStatus.pause = IsPushButtonOnce(buttonConfig.pause);
		}
	}
	
	private void UpdateTouchStatus() {
		// Flags are reset first so they describe only this frame: touchDown if any touch began,
		// touchPush if any touch is down and not ending.
		ResetTouchStatus();
		foreach (Touch touch in Input.touches)
		{
			touchDown |= touch.phase == TouchPhase.Began;
			touchPush |= touch.phase == TouchPhase.Began  ||
						 touch.phase == TouchPhase.Moved  || 
						 touch.phase == TouchPhase.Stationary;
		}
		
	}
	
	public bool GetTouchDown() {
		return touchDown;
	}
		
	public bool GetTouchPush() {
		return touchPush;
	}
		
	public void ResetTouchStatus() {
		touchDown = false;
		touchPush = false;
	}
	
	/// <summary>
	/// True only while the pad finger has moved farther than playMovePixel from its start; this
	/// check does not look at uiMode.
	/// </summary>
	public bool GetMoveControllerTouch() {
		
		if (inputEnable == InputEnable.All ||
		    inputEnable == InputEnable.Move ||
		    inputEnable == InputEnable.OutsideSkill ||
		    inputEnable == InputEnable.OutsideAttack) {
			if (Input.touchCount>0 && moveTouchID>-1) {
			
				foreach(Touch touch in Input.touches)
				{
					if (touch.fingerId == moveTouchID)
					{
						Vector3 position = new Vector3(touch.position.x, 0, touch.position.y);
			
						//ちゃんと移動したかな？ え、マラソン？
						if (Vector3.Distance(position, startPosition) > playMovePixel)
						{
							return true;
						}
					}
				}
			}
		}
		
		return false;
	}
	
	public Vector3 deltaPosition { get; private set;}
	
	/// <summary>
	/// Returns the movement direction in world space by rotating the raw delta with rotateQ.
	/// Sources in priority order: the pad touch, then the bot's axis when the Horizontal and
	/// Vertical axes are idle, then those axes.
	/// </summary>
	public virtual Vector3 GetMove() {
		
		if (inputEnable == InputEnable.All ||
		    inputEnable == InputEnable.Move ||
		    inputEnable == InputEnable.OutsideSkill ||
		    inputEnable == InputEnable.OutsideAttack) {
		} else {
			return Vector3.zero;
		}
		
		Vector3 vector= Vector3.zero;
		if (uiMode != BattleUIContainer.ViewMode.IN_BATTLE_SOLO &&
			uiMode != BattleUIContainer.ViewMode.IN_BATTLE_MULTI &&
			uiMode != BattleUIContainer.ViewMode.IN_BATTLE_TEST) return vector;
		
		// With no pad movement and idle axes it returns zero before any bot flag is touched.
		if (!IsMove && Input.GetAxis("Horizontal")==0 && Input.GetAxis("Vertical")==0) return vector;

		if(bot != null) {
			// Marked as manual here; only the bot branch below sets it back to false.
			bot.manualInputted = true;
		}
		// While any touch exists but no finger owns the pad, the vector stays zero even if the bot
		// is moving.
		if (Input.touchCount>0)
		{
			if (moveTouchID >= 0)
			{
				foreach(Touch touch in Input.touches)
				{
					if (touch.fingerId == moveTouchID)
					{
						// Example with threshold 64.2: start (100,0,200) and finger (160,0,200)
						// are 60 apart, so delta becomes zero; finger (170,0,200) gives delta
						// (70,0,0) before rotation. The delta is not normalized, so its length
						// grows with the drag.
						Vector3 position = new Vector3(touch.position.x, 0, touch.position.y);
				
						//ちゃんと移動したかな？ え、マラソン？
						if (Vector3.Distance(position, startPosition) > playMovePixel)
						{
							deltaPosition = position - startPosition;
							vector = rotateQ * deltaPosition;
						}
						else
						{
							deltaPosition = Vector3.zero;
						}
						// Only the pad finger matters, so the scan stops once it is found.
						break;
					}
				}
			}
		}
		else
		{
			// The bot drives only with no touches and idle axes, and each such call also lets it
			// fire pending excite and attack or skill requests.
			if( bot != null && 
				Input.GetAxis("Horizontal")==0 && 
				Input.GetAxis("Vertical")==0) {
				deltaPosition = new Vector3(bot.axis.x, 0, bot.axis.y);
				vector = rotateQ * deltaPosition;
				bot.manualInputted = false;

				// Bot時のスキル自動処理
				PlayerBotExciteButton();
				PlayerBotAttackButton();
			}
			else {
				// Raw axis values from Unity's Input Manager, rotated the same way as touch
				// deltas.
				deltaPosition = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical") );
				vector = rotateQ * deltaPosition;
			}
		}
		
		return vector;
	}
	
	/// <summary>
	/// Claims a pad finger, watches it end, or falls back to the bot state; each early return
	/// leaves IsMove as already set.
	/// </summary>
	private void UpdateMoveState() {
		if (inputEnable == InputEnable.All ||
		    inputEnable == InputEnable.Move ||
		    inputEnable == InputEnable.OutsideSkill ||
		    inputEnable == InputEnable.OutsideAttack) {
			//パッドがタッチされているかどうか
			if (Input.touchCount>0)
			{
				foreach(Touch touch in Input.touches)
				{
					// With no owner, the first touch that begins inside the move area claims the
					// pad; touches beginning elsewhere are passed over.
					if (moveTouchID < 0)//今タッチしているポイントはあるか
					{
						//始まり
						if(touch.phase == TouchPhase.Began) 
						{
							if (touch.position.x <= moveAreaScreenWidth)//エリア指定が0以上なのか
							{
								startPosition.Set(touch.position.x, 0, touch.position.y); //始まりの位置を記憶
								IsMove = true;	//移動フラグ
								moveTouchID = touch.fingerId; //flickを識別するID
								return;
							}
						}
					} 
					//タッチポイントが、もともとタッチした場所と同じなら
					else if (touch.fingerId == moveTouchID) 
					{
						//終わり
						if(touch.phase == TouchPhase.Ended  || 
						   touch.phase == TouchPhase.Canceled)
						{
							IsMove = false;	//移動フラグをオフ
						}
						// Any frame where the owning finger is still listed returns here, so
						// IsMove stays true while it is held.
						return;	//終わり
					}
				}
			}
			
			//Bot用
			if( bot != null) {
				// Reached with no touches, with an owner finger gone from the list without an
				// Ended phase, or with no qualifying Began touch; a false result clears the
				// tracked finger through the IsMove setter.
				IsMove = bot.IsMove();
			} else {
				IsMove = false;
			}
		}
		else {
			IsMove = false;
		}
		return;
	}
	
	//パッドの絵を描くな指はどこだ
	private void DrawMovePad(bool visible) {
		if (visible) {
			Vector3 visualizePos = Vector3.zero;
			// When IsMove comes from the bot no finger is tracked, so the pad is neither
			// repositioned nor reset.
			if (moveTouchID >= 0) {

				// The stored (x, 0, y) is reordered to (x, y, 0) before projection.
				visualizePos = nguiCamera.ScreenToWorldPoint(new Vector3(startPosition.x, startPosition.z, startPosition.y));		//画面の座標から実際の空間内の座標を求める
				// If the owner finger is missing this frame, finger stays zero and is passed on as
				// is.
				Vector3 finger = Vector3.zero;
				foreach(Touch touch in Input.touches) {		//タッチしている全ての指を数える
					if (touch.fingerId == moveTouchID) {		//始めに操作スティックをタッチした指か
						Vector3 fingerTouch = new Vector3(touch.position.x, touch.position.y, 0);		//その指の座標
						finger = nguiCamera.ScreenToWorldPoint(fingerTouch);		//画面から実際の座標を求める
					}
				}
				container.SetMovePadPostion(visualizePos, finger);
			}
		} else {
			container.ResetMovePad();
		}
	}
	
	/// <summary>
	/// Consumes the press: a UI tap (one-frame state) and this frame's gamepad sample are combined,
	/// then the tap state and its pending clear coroutine are dropped, so a second call in the same
	/// frame sees only the gamepad value. buttonID must be 0 to 2.
	/// </summary>
	public bool GetMagicButtonState (int buttonID)
	{
		OneShotButton button = magicButtons[buttonID];
		bool result = button.state || buttonStatus.magic[buttonID];
		button.state = false;
		if (button.coroutine != null) {
			StopCoroutine(button.coroutine);
			button.coroutine = null;
		}

		//使われたらそのボタンは押せなくなる
		if (result) {
			container.HideMagicButton(buttonID);
		}
		
		return result;
	}

	/// <summary>
	/// Same consume rule, but hiding is up to the caller.
	/// </summary>
	public bool GetMagicButtonState(int buttonID, bool hide)
	{
		OneShotButton button = magicButtons[buttonID];
		bool  result = button.state || buttonStatus.magic[buttonID];
		button.state = false;
		if (button.coroutine != null) {
			StopCoroutine(button.coroutine);
			button.coroutine = null;
		}
		
		//使われたらそのボタンは押せなくなる
		if (result && hide) {
			container.HideMagicButton(buttonID);
		}
		
		return result;
	}

	public virtual void ShowMagicButton(int buttonID) {
		container.ShowMagicButton(buttonID);
	}
	
	public virtual void SetMagicButton (int buttonID, int magicID)
	{
		container.SetMagicButton(buttonID, magicID);
	}

	/// <summary>
	/// Only slots holding a magic whose id is in floorBetweenGrayoutMagics are toggled; other slots
	/// are left as they are.
	/// </summary>
	public void SetGrayOutMagicButton(bool flag) {
		TALDAREN.Network.CommonResponse.SubDescription.Magics[] magics = BattlePlayerStatus.instance.playerStatus.equipments.mgc;
		for( int i=0; i<magics.Length; i++ ) {
			if( magics[i] != null ) {
				if( CheckGrayOutMagic( magics[i].id ) ) {
					container.EnabledMagicButton( flag, i );
				}
			}
		}
	}

	// 魔法一覧にもない最大HPを削った状態で撃てる奴らの為のテスト的メソッド.
	private int[] floorBetweenGrayoutMagics = {
		2002, 2003		// スパイダーコール、ギガトンハンマー.
	};
	private bool CheckGrayOutMagic( int id ) {
		foreach( int i in floorBetweenGrayoutMagics ) {
			if( i == id ) return true;
		}
		return false;
	}

	/// <summary>
	/// Same consume rule over skill slots 0 to 3; a used skill is reported to the container instead
	/// of being hidden.
	/// </summary>
	public virtual bool GetSkillButtonState (int buttonID)
	{
		OneShotButton button = skillButtons[buttonID];
		bool result = button.state || buttonStatus.skills[buttonID];
		button.state = false;
		if (button.coroutine != null) {
			StopCoroutine(button.coroutine);
			button.coroutine = null;
		}

		if (result) {
			container.UsedSkillButton(buttonID);
		}
		return result;
	}

	public virtual UISprite SetSkillButton (int buttonID, int skillID)
	{
		return container.SetSkillButton(buttonID, skillID);
	}

	public virtual void FinishCoolTime (int buttonID)
	{	
		// One cooldown-ready effect per slot: nothing spawns while the slot still holds one, while
		// the UI is hidden, or in camera move mode.
		if( (CoolTimeClearEffectPrefab != null) &&
			(slotCoolTimeEffects[buttonID] == null) && 
		  	(uiMode != BattleUIContainer.ViewMode.ALL_HIDE) &&		// 非表示中は演出しない
			(container.GetCameraMoveMode() == false) ) {			// 移動停止ボタンが表示中は演出しない.

			// クールタイム演出生成.
			Vector3 pos = container.GetSkillButtonPos(buttonID );

			slotCoolTimeEffects[buttonID] = Instantiate( CoolTimeClearEffectPrefab, Vector3.zero, Quaternion.identity ) as GameObject;
			// After instantiation the effect is parented to the container and its local transform
			// is reset, so it sits at the button's local position.
			slotCoolTimeEffects[buttonID].transform.parent = container.transform;
			slotCoolTimeEffects[buttonID].transform.localPosition = pos;
			slotCoolTimeEffects[buttonID].transform.localRotation = Quaternion.identity;
			slotCoolTimeEffects[buttonID].transform.localScale = Vector3.one;
		}
	}

	public virtual void FinishCoolTimeCancel (int buttonID) {
		// Unity's null check on a destroyed object returns true once destruction completes, so a
		// later FinishCoolTime can fill the slot again.
		if( slotCoolTimeEffects[buttonID] != null ) {
			Destroy( slotCoolTimeEffects[buttonID] );
		}
	}

	public void SkillButtonEnabled(bool flag) {
		if (uiMode != BattleUIContainer.ViewMode.ALL_HIDE) {
			container.EnabledSkillButton(flag);
		}
	}

	public void SkillButtonActive(bool flag) {
		if (uiMode != BattleUIContainer.ViewMode.ALL_HIDE) {
			container.ActiveSkillButton(flag);
		}
	}

	public void TutorialActiveSkillButtonOnly(bool flag)
	{
		if (uiMode != BattleUIContainer.ViewMode.ALL_HIDE) {
			container.TutorialActiveSkillButtonOnly(flag);
		}
	}

	/// <summary>
	/// Same consume rule for the excite button, with no container change.
	/// </summary>
	public virtual bool GetExciteButtonState()
	{
		OneShotButton button = exciteButton;
		bool result = button.state || buttonStatus.excite;
		button.state = false;
		if (button.coroutine != null) {
			StopCoroutine(button.coroutine);
			button.coroutine = null;
		}
		
		return result;
	}

	public InputEnable _inputEnable { get { return inputEnable; } private set{} }

	// ステーションリアクション実行などで変化する、入力可能の状態を切り替え.
	public InputEnable SetInputEnable( InputEnable enable ) {
		InputEnable previous = inputEnable;
		inputEnable = enable;
		return previous;
	}

	public void SetMaxHp(int maxhp) {
		this.maxHP = maxhp;
	}

	/// <summary>
	/// Example: maxHP 100 and hp 120 give rate 1.0 with text (120, 100); hp 45 gives 0.45. With
	/// maxHP 0 the bar is zeroed and the text is left untouched.
	/// </summary>
	public void UpdateHpBar(int hp) {
		if (maxHP > 0) {
			// 上限値を超えていたら強制的にマックスになる.
			float hpValue = (float)hp;
			float rate = hpValue / this.maxHP;
			if( rate >= 1.0f ) rate = 1.0f;

			container.UpdateHpBar(rate);
			container.UpdateHpText( hp, Mathf.CeilToInt( maxHP ) );
		} else { 
			container.UpdateHpBar(0);
		}
	}

    public void SetMaxMp(int maxmp) {
		this.maxMP = maxmp;
	}

	public void UpdateMpBar(int mp) {
		
	}

	public void SetMaxExp(int maxexp) {
		// The bar restarts from 0 with the given maximum, and UpdateExpBar passes each amount to
		// Add.
		container.expBar.Setup(0, maxexp);		
	}

	public void SetLevel(string lv) {
		container.SetLevel(lv);
	}
	
	public void UpdateExpBar(int exp) {
		container.expBar.Add(exp);
	}

	public bool IsPushButton(int keyno) {
		// Example: buttonConfig.attack 1 becomes KeyCode value 331; true while held or on its
		// first-down frame.
		KeyCode keyCode = (KeyCode)(330 + keyno);
		if (Input.GetKey(keyCode) || Input.GetKeyDown(keyCode)) return true;
		return false;
	}
	
	public bool IsReleaseButton(int keyno)
	{
        KeyCode keyCode = (KeyCode)(330 + keyno);
        // True only on the frame the button goes up.
        if (Input.GetKeyUp(keyCode)) return true;
		return false;
	}
	
	public bool IsPushButtonOnce(int keyno) {
		KeyCode keyCode = (KeyCode)(330 + keyno); 
		// True only on the frame the button goes down.
		if (Input.GetKeyDown(keyCode)) return true;
		return false;
	}
	
	public void OnAttackButton() {
		// attackButtonDown is set at once, and a pending delayed clear is cancelled so a new press
		// is not cut short.
		if (inputEnable == InputEnable.All ||
		    inputEnable == InputEnable.Attack ||
		    inputEnable == InputEnable.OutsideSkill) {
			// テスト的にディレイなしで.
            attackButtonDown = true;

			if (attackButtonReleaseCorotuine != null) {
				StopCoroutine(attackButtonReleaseCorotuine);
				attackButtonReleaseCorotuine = null;
			}

			// ゲージが吸われているかチェック.
			// Botモードならゲージにあたるまで押す.
            if (bot != null && bot.attackRequest) {
                // When the bot requested the attack, the bot's ReleaseButton coroutine is given
                // 0.8f and a callback to ReleaseAttackButton.
                StartCoroutine( bot.ReleaseButton(0.8f, 
					new EventDelegate(new EventDelegate.Callback(ReleaseAttackButton))) );
			}
        }
	}
	
	private Coroutine attackButtonReleaseCorotuine = null;
	public void ReleaseAttackButton() {
		// At most one delayed clear is scheduled; only OnAttackButton nulls the handle, so further
		// releases before the next press are ignored.
		if (this.attackButtonReleaseCorotuine == null)
		{
			this.attackButtonReleaseCorotuine = StartCoroutine (GameInfoBrisanix.instance.DelayCallbackCoroutine (
				() => {
				attackButtonDown = false;
			}
			));
		}
	}

	public void OnMagicButton1() {
		// The OnMagicButton, OnSkillButton and OnExciteButton entry points serve UI taps and check
		// the same gates as UpdatePadState.
		if (inputEnable == InputEnable.All ||
		    inputEnable == InputEnable.Magic ||
		    inputEnable == InputEnable.OutsideSkill ||
		    inputEnable == InputEnable.OutsideAttack) {
			OnOneShotButton(magicButtons[0]);
		}
	}
	
	public void OnMagicButton2() {
		if (inputEnable == InputEnable.All ||
		    inputEnable == InputEnable.Magic ||
		    inputEnable == InputEnable.OutsideSkill ||
		    inputEnable == InputEnable.OutsideAttack) {
			OnOneShotButton(magicButtons[1]);
		}
	}
	
	public void OnMagicButton3() {
		if (inputEnable == InputEnable.All ||
		    inputEnable == InputEnable.Magic ||
		    inputEnable == InputEnable.OutsideSkill ||
		    inputEnable == InputEnable.OutsideAttack) {
			OnOneShotButton(magicButtons[2]);
		}
	}
	
	public void OnSkillButton1() {
		if (inputEnable == InputEnable.All ||
		    inputEnable == InputEnable.Skill ||
		    inputEnable == InputEnable.OutsideAttack) {
			OnOneShotButton(skillButtons[0]);
		}
	}
	
	public void OnSkillButton2() {
		if (inputEnable == InputEnable.All ||
		    inputEnable == InputEnable.Skill ||
		    inputEnable == InputEnable.OutsideAttack) {
			OnOneShotButton(skillButtons[1]);
		}
	}
	
	public void OnSkillButton3() {
		if (inputEnable == InputEnable.All ||
		    inputEnable == InputEnable.Skill ||
		    inputEnable == InputEnable.OutsideAttack) {
			OnOneShotButton(skillButtons[2]);
		}
	}
	
	public void OnSkillButton4() {
		if (inputEnable == InputEnable.All ||
		    inputEnable == InputEnable.Skill ||
		    inputEnable == InputEnable.OutsideAttack) {
			OnOneShotButton(skillButtons[3]);
		}
	}
	
	public void OnExciteButton() {
		if (inputEnable == InputEnable.All ||
		    inputEnable == InputEnable.OutsideSkill ||
		    inputEnable == InputEnable.OutsideAttack) {
			OnOneShotButton(exciteButton);
		}
	}
	
	private void OnOneShotButton(OneShotButton button) {
		// State stays true until a consumer reads it or the coroutine clears it a frame later.
		button.state = true;
		button.coroutine = ReleaseOneShotButton(button);
		StartCoroutine(button.coroutine);
	}
	
	private IEnumerator ReleaseOneShotButton(OneShotButton button) {
		yield return null; //1frame
		button.state = false;
		button.coroutine = null;
	}

	public UISprite GetPlayerHairIcons() {
		return container.playerHairIcon;
	}

	public UISprite GetPlayerFaceIcons() {
		return container.playerFaceIcon;
	}

	public virtual void HideMagicButton(int buttonID) {
		container.HideMagicButton(buttonID);
	}

	// PlayerBot自動攻撃スキル.
	public void PlayerBotAttackButton() {
		if( bot != null && bot.attackRequest ) {
			// Example: Range gives 0 to 1, scaled to 0 to 100, so 35 selects the second skill and
			// 85 the attack; the four skills and the attack each get 20%.
			float rand = UnityEngine.Random.Range(0.0f,1.0f)*100f;
			if( rand < 20.0f) 	    OnSkillButton1();
			else if( rand < 40.0f)	OnSkillButton2();
			else if( rand < 60.0f)	OnSkillButton3();
			else if( rand < 80.0f)	OnSkillButton4();
			else 	OnAttackButton();

			// Cleared after dispatch, so OnAttackButton still sees the request and schedules the
			// bot's release.
			bot.attackRequest = false;
		}
	}

	// PlayerBot自動感情スキル.
	public void PlayerBotExciteButton() {
		// emotesRequest is not cleared here, so excite is pressed on every bot-driven GetMove call
		// while it stays set.
		if( bot != null && bot.emotesRequest ){
			OnExciteButton();
		}
	}

	// カメラ移動ボタンの表示/非表示
	public virtual void SetCameraMoveMode( bool flag ) {
		container.SetCameraMoveMode(flag);
	}

	// ラスボスの倒せる危険タイム演出.
	public void SetMVP( bool visible ) {
		container.SetMVP(visible);
	}

	// レイドバトルの武将アバター関連の更新.
	public void UpdateRaidHP(int hp, int maxHP) {
		container.UpdateRaidHP(hp, maxHP);
	}

	#region Controllable

	// 操作可能か.
	public virtual bool isControllable() {
		// Always controllable and always overriding the turn end here; subclasses can change both,
		// and OnInflictDamage does nothing at this level.
		return true;
	}

	// ターン終了フラグを上書きするか.
	public virtual bool isTurnOverride() {
		return true;
	}

	// 操作者が攻撃した場合の演出的なコールバック.
	public virtual void OnInflictDamage(ActorCtrl target, AttackInfo attackInfo, DamageInfo damage) {
	}
	#endregion

	public void InitRaidUI() {
		container.InitRaidBattleUI();
	}

	public NGUIStatusIcon GetStatusIcon() {
		return container.GetStatusIcon();
	}
}
