/*
 * Drives the NGUI battle HUD for the local player. Awake calls Setup, which caches child
 * transforms, saves the move stick's start positions and clears its anchors, and looks up the raid
 * widgets in raid battles. Start caches button sprites and tweens, adds separate fade-out
 * TweenAlpha components, and hides everything through SetViewState(ALL_HIDE); both Start and
 * SetViewState depend on the references Setup made. Each Update polls
 * BattleSceneCtrl.instance.myPlayer and re-binds its CharacterStatus when that object changes. It
 * then consumes the status flags to draw combo digits, the chain banner, the HP/MP bars and
 * per-skill cool-time coroutines. Other objects call the public methods to switch view modes,
 * place the virtual stick, bind skill and magic icons, and enable or gray out buttons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Worker;

public class BattleUIContainer : BattleUIInterface {
	/// <summary>
	/// UpdateCombo appends one decimal digit to this prefix, so the digit 7 selects the sprite
	/// "combo_n7".
	/// </summary>
	const string comboNumSpriteName = "combo_n";

	/// <summary>
	/// Pairs a magic button's own sprite with its "ButtonBgSprite" child so that EnabledMagicButton
	/// can tint both at once.
	/// </summary>
	private class MagicSprite {
		public UISprite	root;
		public UISprite	child;
	}

	[System.Serializable]
	public struct VirtualPad {
		public UISprite moveBase;
		public UISprite moveThumb;
		public UIButton attack;
		public UIButton[] skills;
		public UIButton[] magic;
		public UIButton pause;
	}

	[System.Serializable]
	public struct DebugSwitch {
		public bool enableStatusWindow;
	}

	/// <summary>
	/// SetViewState uses this to choose the widget set. ALL_HIDE is 0 and the other modes number
	/// upward from it.
	/// </summary>
	public enum ViewMode : int
	{
		ALL_HIDE = 0,
		IN_BATTLE_TEST,
		IN_BATTLE_SOLO,
		IN_BATTLE_MULTI,
		END_BATTLE,
		REPLAY,
	}

	public VirtualPad	virtualPad;

	public Transform	playerIcon;
	public UISprite		playerHairIcon;
	public UISprite		playerFaceIcon;
	public UISprite		hpBar;
	/// <summary>
	/// Fill sprite of hpBar, taken from its first child in Start. UpdateHpBar changes its
	/// fillAmount and sprite; mpGage works the same way for the MP bar.
	/// </summary>
	private UISprite	hpGage;
	public UISprite		mpBar;
	private UISprite	mpGage;
	public BattleExpGage expBar;
	public UISprite		coinIcon;
	public UISprite		manaIcon;
	public UISprite		darkmanaIcon;
	public UISprite		materialIcon;

	public BattleOnOffIcon[] rankIcons;

	public UISprite		comboIcon;

	public GameObject	miniMap2;

	public UIButton		interruptButton;

    private Transform   uiTransform;

    /// <summary>
    /// Setup records these world positions before it clears the stick's anchors.
    /// </summary>
    public Vector3      moveBaseZeroPotision;
    public Vector3      moveThumbZeroPosition;

    /// <summary>
    /// Largest local distance the thumb may sit from the base; SetMovePadPostion clamps the thumb
    /// to this radius.
    /// </summary>
    public float        movePadThumbRange;
    
    /// <summary>
    /// comboNum_1 shows the tens digit and comboNum_2 the units digit of the combo count.
    /// </summary>
    public UISprite     comboNum_1;
	public UISprite		comboNum_2;

	public GameObject	chainGameObject;

	public UILabel		levelLabel;

    public UISprite[]	skillBaseSprite;

	//レイドバトルに用いるUIコンテナ
	public GameObject	raidContainer;
	/// <summary>
	/// Setup assigns the raid widget references only when GameInfoBrisanix.instance.isRaid is set,
	/// so code that reaches them must check isRaid first.
	/// </summary>
	private UISlider	raidHPSlider;
	private UILabel		raidBossNameLabel;

	private UILabel		raidBossHPLabel;
	private NGUIStatusIcon	raidBossIcon;

	public DebugSwitch debugSwitch;

	/// <summary>
	/// Stays null until SetupMyPlayerStatus finds a CharacterStatus. While it is null, Update skips
	/// all combo, bar and cool-time work.
	/// </summary>
	CharacterStatus	myPlayerStatus;

	/// <summary>
	/// Holds last frame's chainSuccess, so SetChainUI runs only on the false-to-true edge.
	/// </summary>
	bool		chainOld;
	/// <summary>
	/// chainVisibleTimer is how long the chain banner stays before fading (from
	/// BattleParams.ChainTime); chainVisibleCountTime accumulates Time.deltaTime while the banner
	/// is shown.
	/// </summary>
	float 		chainVisibleTimer;
	float		chainVisibleCountTime;

	/// <summary>
	/// The -1 sentinels make the first comparison after binding a status redraw both bars, unless
	/// the status value is also -1.
	/// </summary>
	private int prevHP = -1;
	private int prevMaxHP = -1;
	private int prevMP = -1;
	private int prevMaxMP = -1;

	//魔法ボタン用
	MagicSprite[]		magicSprites;

	//攻撃ボタン用
	UISprite			attackSprites;

	//スキルボタン用
	UISprite[]			skillSprites;

	//HP
	public UILabel		hpLabel;
	//MP
	public UILabel		mpLabel;

	//カメラモードの紫背景
	public GameObject	cameraMoveModeObjects;

	//コンボTween
	TweenScale[] comboTweenScale;
	TweenAlpha[] comboTweenAlpha;

	//タイムアウトはFadeOut
	TweenAlpha[] comboTweenFadeOutAlpha;

	float comboTimer;

	//連携Tween
	TweenScale chainTweenScale;
	TweenAlpha chainTweenAlpha;

	TweenAlpha chainTweenAlphaFadeOut;

	/// <summary>
	/// Update compares comboKeepTime against this threshold to start the combo fade-out, and the
	/// same BattleUIFadeOutTime also sets the fade's duration.
	/// </summary>
	float ComboFadeOutSetTime;

	/// <summary>
	/// These flags latch once a fade has started, so Update and UpdateChainUI do not restart it
	/// every frame. ChainEnd clears chainFade, and a new successful combo clears comboFade.
	/// </summary>
	bool comboFade;
	bool chainFade;

	//コールタイム表示
	public UILabel[] coolTimeLabels;
	/// <summary>
	/// Fractional part of each active skill's master cool_time, in activeSkills order; for example,
	/// 3.4 gives 0.4.
	/// </summary>
	float[] coolTimeRest;

	/// <summary>
	/// One SetCoolTime coroutine per skill slot, with 4 slots allocated in Start; a null entry
	/// means no countdown is running for that slot.
	/// </summary>
	System.Collections.IEnumerator[] coolTimeCoroutine;

    //MVP表示オブジェクト
    public GameObject mvpObject;

	//COMMON UI
	Transform commonUI;

	//RAID UI（PLAYER 1が表示切替）
	Transform raidUISwitch;
	//SOLO＆MULTI UI（PLAYER 1が表示切替）
	Transform battleNormalUI;

    /// <summary>
    /// Last value seen from BattleSceneCtrl.instance.myPlayer; Update compares the two by reference
    /// to notice a spawned or replaced player.
    /// </summary>
    private GameObject myPlayer;


	// Use this for initialization
	void Awake() 
	{
		// Setup runs in Awake so that commonUI, battleNormalUI and the raid references exist
		// before Start, or any other object, calls SetViewState.
		Setup();
	}

	void Start()
	{
		if (hpBar != null)
		{
			// The fill sprite is taken to be child 0 of the bar.
			hpGage = hpBar.transform.GetChild(0).GetComponent<UISprite>();
		}

		if (mpBar != null)
		{
			mpGage = mpBar.transform.GetChild(0).GetComponent<UISprite>();
		}

        // One MagicSprite per magic button, filled in the next loop in the same order as
        // virtualPad.magic.
        magicSprites = new MagicSprite[virtualPad.magic.Length];

        for (int i = 0; i < virtualPad.magic.Length; i++)
        {
            magicSprites[i] = new MagicSprite();
        }

		int idx = 0;
		foreach(UIButton magicBtn in virtualPad.magic)
		{
			magicSprites[idx].root= magicBtn.GetComponent<UISprite>();
			// Each magic button needs a child named "ButtonBgSprite" with a UISprite, because
			// EnabledMagicButton tints it.
			magicSprites[idx].child	= magicBtn.transform.FindChild("ButtonBgSprite").GetComponent<UISprite>();
			idx++;
		}

		attackSprites = virtualPad.attack.GetComponent<UISprite>();

		skillSprites = new UISprite[virtualPad.skills.Length];

		idx = 0;

		foreach(UIButton skillBtn in virtualPad.skills)
		{
			skillSprites[idx] = skillBtn.GetComponent<UISprite>();
			idx++;
		}

		// Starts with the camera-move overlay hidden.
		SetCameraMoveMode(false);

		comboTweenScale = new TweenScale[2];
		comboTweenAlpha = new TweenAlpha[2];

		// Three fade-out tweens: index 0 and 1 belong to the two digits, and index 2 to the combo
		// icon, which TweenAlphaPlay rewinds separately.
		comboTweenFadeOutAlpha = new TweenAlpha[3];
		// The existing pop-in tweens are fetched with GetComponent before the extra TweenAlpha
		// components are added below, so they refer to the components already on the objects.
		comboTweenScale[0] = comboNum_1.GetComponent<TweenScale>();
		comboTweenScale[1] = comboNum_2.GetComponent<TweenScale>();
		comboTweenAlpha[0] = comboNum_1.GetComponent<TweenAlpha>();
		comboTweenAlpha[1] = comboNum_2.GetComponent<TweenAlpha>();

		// AddComponent gives each object a second TweenAlpha reserved for fading out, kept apart
		// from the pop-in alpha tween.
		comboTweenFadeOutAlpha[0] = comboNum_1.gameObject.AddComponent<TweenAlpha>();
		comboTweenFadeOutAlpha[1] = comboNum_2.gameObject.AddComponent<TweenAlpha>();
		comboTweenFadeOutAlpha[2] = comboIcon.gameObject.AddComponent<TweenAlpha>();

		for (int i = 0; i < comboTweenFadeOutAlpha.Length; i++)
        {
            SetupFadeoutTweenAlpha(comboTweenFadeOutAlpha[i]);
        }
        chainTweenScale = chainGameObject.GetComponent<TweenScale>();
        chainTweenAlpha = chainGameObject.GetComponent<TweenAlpha>();

		chainTweenAlphaFadeOut = chainGameObject.AddComponent<TweenAlpha>();

		SetupFadeoutTweenAlpha(chainTweenAlphaFadeOut);

		// Clearing first leaves ChainEnd as the only finish handler, so the banner is hidden and
		// the chain flags reset exactly when the fade completes.
		chainTweenAlphaFadeOut.onFinished.Clear();
		chainTweenAlphaFadeOut.onFinished.Add( new EventDelegate(()=>
		{
			ChainEnd();
		}));

		ComboFadeOutSetTime = BattleParams.instance.BattleUIFadeOutTime;

		//PlayerStatusを再設定するために
		prevHP = -1;
		prevMaxHP = -1;
		prevMP = -1;
		prevMaxMP = -1;
		myPlayer = null;

		coolTimeCoroutine = new System.Collections.IEnumerator[4];

		// Clear followed by Set leaves the interrupt dialog as the only click handler.
		interruptButton.onClick.Clear();
		EventDelegate.Set(interruptButton.onClick, new EventDelegate(BattleSceneCtrl.instance.ShowDialog_BattleInterrupt));
        SetViewState(ViewMode.ALL_HIDE);
    }

    private void Update()
    {
        //プレイヤーが生成されたタイミングで取得を行う（暫定）
		if(myPlayer != BattleSceneCtrl.instance.myPlayer)
		{
			myPlayer = BattleSceneCtrl.instance.myPlayer;

			SetupMyPlayerStatus();
		}

		//NULLチェック
		if(myPlayerStatus != null)
		{

			// In TUTORIAL_DEFENCE the combo and chain UI are skipped, but the HP/MP bars and cool
			// times below still update.
			if(GameInfoBrisanix.instance.battleMode != GameInfoBrisanix.BattleMode.TUTORIAL_DEFENCE)
			{
				// A failure takes priority over a success in the same frame. Both flags are
				// cleared so that each event is handled once.
				if(myPlayerStatus.comboFailed)
				{
					myPlayerStatus.comboFailed = false;
					myPlayerStatus.comboSuccessed = false;

					comboFade = true;
					ComboFailed();
				}
				else if(myPlayerStatus.comboSuccessed && myPlayerStatus.combo > 1)
				{
					myPlayerStatus.comboSuccessed = false;

					UpdateCombo();
					TweenScalePlay();
					TweenAlphaPlay();

					comboFade = false;
				}

				//フェードアウトのカウント
				if(!comboFade)
				{
					if(myPlayerStatus.comboKeepTime < ComboFadeOutSetTime)
					{
						comboFade = true;

						TweenComboTimeout();
					}
				}
				
				//連携発動の場合のコンボUI関係（暫定）
				if(!chainOld)
				{
					if(myPlayerStatus.chainSuccess)
					{
						SetChainUI();
					}
				}

				UpdateChainUI();
			
					chainOld = myPlayerStatus.chainSuccess;
			}

            // ステータス更新チェック
            if (prevHP != myPlayerStatus._np_HP || prevMaxHP != myPlayerStatus._np_MaxHP)
            {
                UpdateHpBar(myPlayerStatus._np_HP / ((float)myPlayerStatus._np_MaxHP));
				UpdateHpText(myPlayerStatus._np_HP, myPlayerStatus._np_MaxHP);

				prevHP = myPlayerStatus._np_HP;
                prevMaxHP = myPlayerStatus._np_MaxHP;
            }

            if (prevMP != myPlayerStatus._np_mp || prevMaxMP != myPlayerStatus._np_maxMp)
            {
                UpdateMpBar(myPlayerStatus._np_mp / ((float)myPlayerStatus._np_maxMp));
				UpdateMpText(myPlayerStatus._np_mp, myPlayerStatus._np_maxMp);

                prevMP = myPlayerStatus._np_mp;
                prevMaxMP = myPlayerStatus._np_maxMp;
            }

			// Cool-time labels are not driven during a replay.
			if(!GameInfoBrisanix.instance.IsReplay())
			{
				if(myPlayerStatus.coolTimeList.Count != 0)
				{
					// The slot index follows activeSkills order, so coolTimeCoroutine and
					// coolTimeLabels must be at least as long as activeSkills.
					int i = 0;
					foreach(var skill in myPlayerStatus.activeSkills)
					{
						// An entry in coolTimeList for this skill means the skill is cooling down.
						var cool = myPlayerStatus.coolTimeList.Find(c=>c.id == skill.id);

						if(cool != null)
						{						
							// A countdown starts once per slot and keeps running until its cool
							// time goes negative or the entry disappears.
							if(coolTimeCoroutine[i] == null)
							{
								coolTimeCoroutine[i] = SetCoolTime(cool.id, i);
								StartCoroutine(coolTimeCoroutine[i]);
							}
						}
						else
						{
							//activeSelfかどうかでIFをまとめる（暫定）
							if(coolTimeLabels[i].gameObject.activeSelf)				
							{
								coolTimeLabels[i].gameObject.SetActive(false);
							}

							// The skill is no longer cooling down, so its label is hidden and its
							// countdown stopped.
							if(coolTimeCoroutine[i] != null)
							{
								StopCoroutine(coolTimeCoroutine[i]);
								coolTimeCoroutine[i] = null;
							}
						}
						
						i++;
					}
				}
				else
					{
						// An empty cool list clears every slot, indexing coolTimeCoroutine by the
						// label count.
						for(int i = 0; i < coolTimeLabels.Length; i++)
						{
							if(coolTimeLabels[i].gameObject.activeSelf)				
							{
								coolTimeLabels[i].gameObject.SetActive(false);
							}

							if(coolTimeCoroutine[i] != null)
							{
								StopCoroutine(coolTimeCoroutine[i]);
								coolTimeCoroutine[i] = null;
							}
						}
					}
			}
		}
		else
		{
            // The player exists but had no CharacterStatus yet, so binding is retried every frame
            // until it does.
            if (myPlayer != null)
            {
                SetupMyPlayerStatus();
            }
		}
	}


	/// <summary>
	/// Polls the live cool time every frame and ends when the value turns negative. When the label
	/// is hidden, it first waits the skill's fractional rest so the first number shown is a whole
	/// second. Example: cool_time 3.4 gives a rest of 0.4; the coroutine reads 3.4, waits 0.4 s,
	/// shows CeilToInt(3.4 - 0.4) = 3, and from then on shows CeilToInt of the live time.
	/// </summary>
	IEnumerator SetCoolTime(int id, int index)
	{
		while(true)
		{
			//少数も確認したいかどうか
			float time = myPlayerStatus.GetCoolTime(id);

			//負の値の場合は置く
			if(time < 0)
			{
				coolTimeLabels[index].gameObject.SetActive(false);
				yield break;
			}
			
			int coolToInt = 0;

			if(!coolTimeLabels[index].gameObject.activeSelf)
			{
				yield return new WaitForSeconds(coolTimeRest[index]);

				coolTimeLabels[index].gameObject.SetActive(true);
				coolToInt = Mathf.CeilToInt(time - coolTimeRest[index]);
			}
			else
			{
				coolToInt = Mathf.CeilToInt(time);
			}

			// A result of 0 is not written, so the label keeps its last non-zero number until it
			// is hidden.
			if(coolToInt != 0)
			{
				string coolToStr = coolToInt.ToString();

				coolTimeLabels[index].text = coolToStr;
			}

			yield return null;
		}
	}

	/// <summary>
	/// Dereferences myPlayer, so callers call this only after myPlayer is set. Returns early,
	/// leaving coolTimeRest unchanged, when the object has no CharacterStatus.
	/// </summary>
	public void SetupMyPlayerStatus()
	{
		myPlayerStatus = myPlayer.GetComponent<CharacterStatus>();

		if(myPlayerStatus == null)
		{
			return;
		}

		//小数削って計算したい
		coolTimeRest = new float[myPlayerStatus.activeSkills.Length];
		int ind = 0;
		foreach(var skill in myPlayerStatus.activeSkills)
		{
			if (Worker.WorkerMasterData.instance.skillMaster.ContainsKey(skill.id))
			{
				ActiveSkillMaster am = WorkerMasterData.instance.GetActiveSkill(skill.id, skill.lv);
				if(am != null)
				{
					// Keeps only the fraction: a cool_time of 5.75 gives 0.75.
					coolTimeRest[ind] = am.cool_time - (int)(am.cool_time);
				}
			}

			ind++;
		}
	}

	/// <summary>
	/// Configures a one-shot linear fade from 1 to 0 lasting BattleUIFadeOutTime. ignoreTimeScale
	/// lets it run whatever Time.timeScale is, and it starts disabled so that adding it plays
	/// nothing.
	/// </summary>
	void SetupFadeoutTweenAlpha(TweenAlpha alpha)
	{
		alpha.from = 1.0f;
		alpha.to = 0.0f;
		alpha.duration = BattleParams.instance.BattleUIFadeOutTime;
		alpha.delay = 0.0f;
		alpha.tweenGroup = 1;	//寿限無Tweenはデフォルトの0からずらす
		alpha.style = UITweener.Style.Once;
		alpha.animationCurve = AnimationCurve.Linear(0,0,1,1);
		alpha.ignoreTimeScale = true;
		alpha.enabled = false;
	}

	/// <summary>
	/// Only active digits pop; comboNum_1 is inactive for single-digit combos.
	/// </summary>
	void TweenScalePlay()
	{
		foreach(var item in comboTweenScale)
		{
			if(item.gameObject.activeSelf)
			{
				item.enabled = true;
				item.ResetToBeginning();
				item.PlayForward();
			}
		}
	}

	void ComboFailed()
	{
		comboNum_1.gameObject.SetActive(false);
		comboNum_2.gameObject.SetActive(false);

		comboIcon.gameObject.SetActive(false);
	}

	/// <summary>
	/// Besides replaying the digits' pop-in, this rewinds and disables the icon's fade-out, so a
	/// fresh hit cancels an icon fade already under way.
	/// </summary>
	void TweenAlphaPlay()
	{
		foreach (var item in comboTweenAlpha)
		{
			if (item.gameObject.activeSelf)
			{
				item.enabled = true;
				item.ResetToBeginning();
				item.PlayForward();
			}
		}

		comboTweenFadeOutAlpha[2].ResetToBeginning();
	 	comboTweenFadeOutAlpha[2].enabled = false;
	}

	/// <summary>
	/// Starts the fade-out on every active digit and the icon together.
	/// </summary>
	void TweenComboTimeout()
	{
		foreach(var item in comboTweenFadeOutAlpha)
		{
			if(item.gameObject.activeSelf)
			{
				item.enabled = true;
				item.ResetToBeginning();
				item.PlayForward();
			}
		}
	}

	/// <summary>
	/// Shows the banner, consumes chainSuccess and restarts the visible-time count at 0 before
	/// playing the pop-in tweens.
	/// </summary>
	void SetChainUI()
	{
		chainGameObject.SetActive(true);

		myPlayerStatus.chainSuccess = false;
		chainVisibleCountTime = 0;

		if (chainGameObject != null)
		{
			chainVisibleTimer = BattleParams.instance.ChainTime;
		}

		ChainTweenScalePlay();
		ChainTweenAlphaPlay();
	}

	/// <summary>
	/// The fade starts once, the first frame the elapsed time exceeds chainVisibleTimer; ChainEnd
	/// then runs from the fade's onFinished.
	/// </summary>
	void UpdateChainUI()
	{
		//決戦UIが存在するか && 決戦UIが起動しているか
		if(chainGameObject != null)
		{
			if(chainGameObject.activeSelf)
			{
				chainVisibleCountTime += Time.deltaTime;

				if(chainVisibleCountTime > chainVisibleTimer)
				{
					if(!chainFade)
					{
						chainFade = true;

						ChainTweenFadeoutPlay();
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the chain state to idle so that the next chainSuccess edge shows the banner again.
	/// </summary>
	void ChainEnd()
	{
		chainGameObject.SetActive(false);

		chainVisibleCountTime = 0.0f;

		myPlayerStatus.chainSuccess = false;

		chainOld = false;

		chainFade = false;
	}

	void ChainTweenScalePlay()
	{
		chainTweenScale.enabled = true;
		chainTweenScale.ResetToBeginning();
		chainTweenScale.PlayForward();
	}

	void ChainTweenAlphaPlay()
	{
		chainTweenAlpha.enabled = true;
		chainTweenAlpha.ResetToBeginning();
		chainTweenAlpha.PlayForward();
	}

	void ChainTweenFadeoutPlay()
	{
		chainTweenAlphaFadeOut.enabled = true;
		chainTweenAlphaFadeOut.ResetToBeginning();
		chainTweenAlphaFadeOut.PlayForward();
	}

	/// <summary>
	/// Draws two digits, using divisor 10 and then 1. Example: for 27, the first pass gives 27/10 =
	/// 2, so comboNum_1 shows "combo_n2", and combo becomes 7; the second pass gives 7/1 = 7, so
	/// comboNum_2 shows "combo_n7". For 8 the tens digit is 0, so comboNum_1 is hidden.
	/// </summary>
	void UpdateCombo()
	{
		int combo = myPlayerStatus.combo;
		int baseTen = 10;
		for (int i = 0; i < 2; i++)
		{
			int comboOneDigit = combo / baseTen;
			if (i == 0)
			{
				if (comboOneDigit == 0)
				{
					comboNum_1.gameObject.SetActive(false);
				}
				else
				{
					comboNum_1.gameObject.SetActive(true);
					comboNum_1.spriteName = comboNumSpriteName + comboOneDigit.ToString();
				}
			}
			else if (i == 1)
			{
				comboNum_2.spriteName = comboNumSpriteName + comboOneDigit.ToString();
			}

			combo %= baseTen;
			baseTen /= 10;
		}
        // The units digit and icon are always shown, and the icon color is reset to white in case
        // an earlier fade or tint changed it.
        comboNum_2.gameObject.SetActive(true);

		comboIcon.gameObject.SetActive(true);
		comboIcon.color = Color.white;
	}

	void Setup()
	{
		uiTransform = transform.FindChild("BattleUI");

		commonUI = transform.FindChild("BattleCommonUI");

		// スティックの座標の初期値を保存
		moveBaseZeroPotision = virtualPad.moveBase.transform.position;
		moveThumbZeroPosition = virtualPad.moveThumb.transform.position;

		// スティックがAnchorの影響を受けないように一度Anchor情報を削除する
		virtualPad.moveBase.leftAnchor = new UIRect.AnchorPoint();
		virtualPad.moveBase.rightAnchor = new UIRect.AnchorPoint();
		virtualPad.moveBase.topAnchor = new UIRect.AnchorPoint();
		virtualPad.moveBase.bottomAnchor = new UIRect.AnchorPoint();

		virtualPad.moveThumb.leftAnchor = new UIRect.AnchorPoint();
		virtualPad.moveThumb.rightAnchor = new UIRect.AnchorPoint();
		virtualPad.moveThumb.topAnchor = new UIRect.AnchorPoint();
		virtualPad.moveThumb.bottomAnchor = new UIRect.AnchorPoint();

		// Unless the debug switch is on, the player icon's button and collider are turned off so
		// that taps on it do nothing.
		if (!debugSwitch.enableStatusWindow) {
			playerIcon.GetComponent<UIButton>().enabled = false;
			playerIcon.GetComponent<Collider>().enabled = false;
		}

		// A replay takes its raid widgets from "RaidContainer"; a live raid uses "BattleRaidUI"
		// and reads labels from the raidContainer field. The slider always comes from
		// raidUISwitch.
		if (GameInfoBrisanix.instance.isRaid)
		{

			var raidUi = TALDAREN.Utility.FindComponentAll<Transform>(gameObject, "BattleRaidUI");
			var raidUiReplay = TALDAREN.Utility.FindComponentAll<Transform>(gameObject, "RaidContainer");
			GameObject activeRaidContainer = null;

			if (GameInfoBrisanix.instance.IsReplay()) {
				raidUISwitch = raidUiReplay;
				activeRaidContainer = raidUiReplay.gameObject;
			} else {
				raidUISwitch = raidUi;
				activeRaidContainer = raidContainer;
			}

			raidBossNameLabel = TALDAREN.Utility.FindComponentAll<UILabel>(activeRaidContainer, "RaidBossNameLabel");
			raidBossHPLabel = TALDAREN.Utility.FindComponentAll<UILabel>(activeRaidContainer, "DestroyRateLabel");
			raidHPSlider = raidUISwitch.GetComponentInChildren<UISlider>();
			raidBossIcon = TALDAREN.Utility.FindComponentAll<NGUIStatusIcon>(activeRaidContainer,"RaidBossStatusSprite");
		} else {
			raidUISwitch = null;
			raidBossNameLabel = null;
			raidBossHPLabel = null;
			raidBossIcon = null;
		}

		// Found in every battle type, since every mode of SetViewState toggles it.
		battleNormalUI = TALDAREN.Utility.FindComponentAll<Transform>(gameObject, "BattleNormalUI");

	}

	/// <summary>
	/// Showing is suppressed during a replay; hiding is always allowed.
	/// </summary>
	public override void UIShow()
	{
		if(!GameInfoBrisanix.instance.IsReplay())
		{
			this.gameObject.SetActive(true);
		}
	}

	public override void UIHide()
	{
		if(this.gameObject.activeSelf)
		{
			this.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// UIの表示状態切り替え
	/// </summary>
	/// <param name="mode">Mode.</param>
	public void SetViewState(ViewMode mode)
	{
		// Each case sets the full list of widgets explicitly, so the result does not depend on the
		// previous mode. Magic buttons are hidden in all six modes, and only SetMagicButton or
		// ShowMagicButton reveals them.
		switch(mode)
		{
		case ViewMode.ALL_HIDE:
				commonUI.gameObject.SetActive(false);

				virtualPad.moveBase.gameObject.SetActive(false);
				virtualPad.moveThumb.gameObject.SetActive(false);

				virtualPad.attack.gameObject.SetActive(false);
				virtualPad.pause.gameObject.SetActive(false);

				for(int i = 0; i < virtualPad.skills.Length; i++)
				{
					virtualPad.skills[i].gameObject.SetActive(false);
				}
				for(int i = 0; i < virtualPad.magic.Length; i++)
				{
					virtualPad.magic[i].gameObject.SetActive(false);
				}

				for (int i = 0; i < skillBaseSprite.Length; i++)
				{
					skillBaseSprite[i].gameObject.SetActive(false);
				}

				playerIcon.gameObject.SetActive(false);
				hpBar.gameObject.SetActive(false);
				mpBar.gameObject.SetActive(false);
				expBar.gameObject.SetActive(false);

				coinIcon.gameObject.SetActive(false);
				manaIcon.gameObject.SetActive(false);
				darkmanaIcon.gameObject.SetActive(false);
				materialIcon.gameObject.SetActive(false);
				
				foreach(var item in rankIcons)
				{
					item.Hide();
				}

				comboIcon.gameObject.SetActive(false);
				comboNum_1.gameObject.SetActive(false);
				comboNum_2.gameObject.SetActive(false);
			
				chainGameObject.SetActive(false);

			    if (miniMap2 != null)
			    {
			        miniMap2.SetActive(false);
			    }

			// Raid references exist only when isRaid is set, which is why they are guarded here.
			if (GameInfoBrisanix.instance.isRaid)
			{
				raidBossNameLabel.gameObject.SetActive(false);
				raidBossHPLabel.gameObject.SetActive(false);
				raidUISwitch.gameObject.SetActive(false);
			}

			battleNormalUI.gameObject.SetActive(false);
			
			break;

		// The same layout as IN_BATTLE_SOLO, except that the coin, mana and material icons stay
		// hidden.
		case ViewMode.IN_BATTLE_TEST:

				commonUI.gameObject.SetActive(true);

				virtualPad.moveBase.gameObject.SetActive(true);
				virtualPad.moveThumb.gameObject.SetActive(true);

				virtualPad.attack.gameObject.SetActive(true);
				virtualPad.pause.gameObject.SetActive(true);

				for(int i = 0; i < virtualPad.skills.Length; i++)
				{
					virtualPad.skills[i].gameObject.SetActive(true);
				}
				for(int i = 0; i < virtualPad.magic.Length; i++)
				{
					virtualPad.magic[i].gameObject.SetActive(false);
				}

				for (int i = 0; i < skillBaseSprite.Length; i++)
				{
					skillBaseSprite[i].gameObject.SetActive(true);
				}

				playerIcon.gameObject.SetActive(true);
				hpBar.gameObject.SetActive(true);
				mpBar.gameObject.SetActive(true);
				expBar.gameObject.SetActive(true);

				coinIcon.gameObject.SetActive(false);
				manaIcon.gameObject.SetActive(false);
				darkmanaIcon.gameObject.SetActive(false);
				materialIcon.gameObject.SetActive(false);
				
				foreach(var item in rankIcons)
				{
					item.Show();
				}

				comboIcon.gameObject.SetActive(false);
				comboNum_1.gameObject.SetActive(false);
				comboNum_2.gameObject.SetActive(false);
			
				chainGameObject.SetActive(false);

			  if (miniMap2 != null)
			  {
			      miniMap2.SetActive(true);
			  }

			battleNormalUI.gameObject.SetActive(true);
			
			break;

		case ViewMode.IN_BATTLE_SOLO:

				commonUI.gameObject.SetActive(true);

				virtualPad.moveBase.gameObject.SetActive(true);
				virtualPad.moveThumb.gameObject.SetActive(true);

				virtualPad.attack.gameObject.SetActive(true);
				virtualPad.pause.gameObject.SetActive(true);

				for(int i = 0; i < virtualPad.skills.Length; i++)
				{
					virtualPad.skills[i].gameObject.SetActive(true);
				}
				for(int i = 0; i < virtualPad.magic.Length; i++)
				{
					virtualPad.magic[i].gameObject.SetActive(false);
				}

				for (int i = 0; i < skillBaseSprite.Length; i++)
				{
					skillBaseSprite[i].gameObject.SetActive(true);
				}

				playerIcon.gameObject.SetActive(true);
				hpBar.gameObject.SetActive(true);
				mpBar.gameObject.SetActive(true);
				expBar.gameObject.SetActive(true);

				coinIcon.gameObject.SetActive(true);
				manaIcon.gameObject.SetActive(true);
				darkmanaIcon.gameObject.SetActive(false);
				materialIcon.gameObject.SetActive(true);
				
				foreach(var item in rankIcons)
				{
					item.Show();
				}

				comboIcon.gameObject.SetActive(false);
				comboNum_1.gameObject.SetActive(false);
				comboNum_2.gameObject.SetActive(false);
			
				chainGameObject.SetActive(false);

			  if (miniMap2 != null)
			  {
			      miniMap2.SetActive(true);
			  }

			battleNormalUI.gameObject.SetActive(true);
			
			break;

		// Differs from solo by hiding pause; in a raid the raid panel replaces battleNormalUI.
		case ViewMode.IN_BATTLE_MULTI:

				commonUI.gameObject.SetActive(true);

				virtualPad.moveBase.gameObject.SetActive(true);
				virtualPad.moveThumb.gameObject.SetActive(true);

				virtualPad.attack.gameObject.SetActive(true);
				virtualPad.pause.gameObject.SetActive(false);

				for(int i = 0; i < virtualPad.skills.Length; i++)
				{
					virtualPad.skills[i].gameObject.SetActive(true);
				}
				for(int i = 0; i < virtualPad.magic.Length; i++)
				{
					virtualPad.magic[i].gameObject.SetActive(false);
				}

				for (int i = 0; i < skillBaseSprite.Length; i++)
				{
					skillBaseSprite[i].gameObject.SetActive(true);
				}

				playerIcon.gameObject.SetActive(true);
				hpBar.gameObject.SetActive(true);
				mpBar.gameObject.SetActive(true);
				expBar.gameObject.SetActive(true);

				coinIcon.gameObject.SetActive(true);
				manaIcon.gameObject.SetActive(true);
				darkmanaIcon.gameObject.SetActive(false);
				materialIcon.gameObject.SetActive(true);
				
				foreach(var item in rankIcons)
				{
					item.Show();
				}

				comboIcon.gameObject.SetActive(false);
				comboNum_1.gameObject.SetActive(false);
				comboNum_2.gameObject.SetActive(false);
			
				chainGameObject.SetActive(false);

			  if (miniMap2 != null)
			  {
			      miniMap2.SetActive(true);
			  }

				//レイドバトルの場合はUIデザインを変更する
				if(GameInfoBrisanix.instance.isRaid)
				{
					raidBossHPLabel.gameObject.SetActive(true);
					raidBossNameLabel.gameObject.SetActive(true);
					raidUISwitch.gameObject.SetActive(true);
					battleNormalUI.gameObject.SetActive(false);
				}
				else
				{
					battleNormalUI.gameObject.SetActive(true);
				}
			
			break;

		// Only the common UI and battleNormalUI remain visible; controls, gauges and rank icons
		// are hidden.
		case ViewMode.END_BATTLE:
				commonUI.gameObject.SetActive(true);

				virtualPad.moveBase.gameObject.SetActive(false);
				virtualPad.moveThumb.gameObject.SetActive(false);

				virtualPad.attack.gameObject.SetActive(false);
				virtualPad.pause.gameObject.SetActive(false);

				for(int i = 0; i < virtualPad.skills.Length; i++)
				{
					virtualPad.skills[i].gameObject.SetActive(false);
				}
				for(int i = 0; i < virtualPad.magic.Length; i++)
				{
					virtualPad.magic[i].gameObject.SetActive(false);
				}

				for (int i = 0; i < skillBaseSprite.Length; i++)
				{
					skillBaseSprite[i].gameObject.SetActive(false);
				}

				playerIcon.gameObject.SetActive(false);
				hpBar.gameObject.SetActive(false);
				mpBar.gameObject.SetActive(false);
				expBar.gameObject.SetActive(false);

				coinIcon.gameObject.SetActive(false);
				manaIcon.gameObject.SetActive(false);
				darkmanaIcon.gameObject.SetActive(false);
				materialIcon.gameObject.SetActive(false);
				
				foreach(var item in rankIcons)
				{
					item.Hide();
				}

				comboIcon.gameObject.SetActive(false);
				comboNum_1.gameObject.SetActive(false);
				comboNum_2.gameObject.SetActive(false);
			
				chainGameObject.SetActive(false);

			  if (miniMap2 != null)
			  {
			      miniMap2.SetActive(false);
			  }

			battleNormalUI.gameObject.SetActive(true);
			
			break;
		
		// Replays show pause and the status gauges, but not the stick, attack or skill buttons.
		case ViewMode.REPLAY:

			commonUI.gameObject.SetActive(true);

			virtualPad.moveBase.gameObject.SetActive(false);
			virtualPad.moveThumb.gameObject.SetActive(false);

			virtualPad.attack.gameObject.SetActive(false);
			virtualPad.pause.gameObject.SetActive(true);

			for(int i = 0; i < virtualPad.skills.Length; i++)
			{
				virtualPad.skills[i].gameObject.SetActive(false);
			}
			for(int i = 0; i < virtualPad.magic.Length; i++)
			{
				virtualPad.magic[i].gameObject.SetActive(false);
			}

			for (int i = 0; i < skillBaseSprite.Length; i++)
			{
				skillBaseSprite[i].gameObject.SetActive(false);
			}

			playerIcon.gameObject.SetActive(true);
			hpBar.gameObject.SetActive(true);
			mpBar.gameObject.SetActive(true);
			expBar.gameObject.SetActive(true);

			coinIcon.gameObject.SetActive(true);
			manaIcon.gameObject.SetActive(true);
			darkmanaIcon.gameObject.SetActive(false);
			materialIcon.gameObject.SetActive(true);
			
			foreach(var item in rankIcons)
			{
				item.Show();
			}

			comboIcon.gameObject.SetActive(false);
			comboNum_1.gameObject.SetActive(false);
			comboNum_2.gameObject.SetActive(false);
		
			chainGameObject.SetActive(false);

		  if (miniMap2 != null)
		  {
		      miniMap2.SetActive(true);
		  }

			//レイドバトルの場合はUIデザインを変更する
			if(GameInfoBrisanix.instance.isRaid)
			{
				raidBossHPLabel.gameObject.SetActive(true);
				raidBossNameLabel.gameObject.SetActive(true);
				raidUISwitch.gameObject.SetActive(true);
				battleNormalUI.gameObject.SetActive(false);
			}
			else
			{
				battleNormalUI.gameObject.SetActive(true);
			}
		
			break;


		}
	}

	// バーチャルパッドを押していない状態にリセットする
	public void ResetMovePad()
	{
		// Disables the sprite components rather than the GameObjects, so the stick stops drawing
		// while staying active in the hierarchy.
		virtualPad.moveBase.enabled = false;
		virtualPad.moveThumb.enabled = false;
	}

	// バーチャルパッドを表示する
	public void SetMovePadPostion(Vector3 baseWorldPos, Vector3 thumbWorldPos)
	{
		// ワールド座標をローカル座標に変換する
		virtualPad.moveBase.transform.localPosition = uiTransform.InverseTransformPoint(baseWorldPos);

		// Example: with movePadThumbRange 100 and the touch 150 units right of the base, the
		// offset is scaled to 100 units right.
		Vector3 localDirection = uiTransform.InverseTransformPoint(thumbWorldPos) - virtualPad.moveBase.transform.localPosition;
		if (localDirection.magnitude > movePadThumbRange) {
			localDirection = localDirection.normalized * movePadThumbRange;
		}
		virtualPad.moveThumb.transform.localPosition = virtualPad.moveBase.transform.localPosition + localDirection;

		// パッドを表示する
		virtualPad.moveBase.enabled = true;
		virtualPad.moveThumb.enabled = true;

	}

	/// <summary>
	/// An unknown magicID returns and leaves the button untouched. Otherwise the button is shown,
	/// the spell's sprite is used for all four button states, and the label comes from the key
	/// "Magic_ShortName_{id}". buttonID must index virtualPad.magic.
	/// </summary>
	public void SetMagicButton(int buttonID, int magicID)
	{
		if(!Worker.WorkerMasterData.instance.spellMaster.ContainsKey(magicID))
		{
			return;
		}

		UISprite magicSprite = virtualPad.magic[buttonID].GetComponent<UISprite>();

		virtualPad.magic[buttonID].gameObject.SetActive(true);

		string sprite = Worker.WorkerMasterData.instance.spellMaster[magicID].sprite_name;

		magicSprite.spriteName = sprite;

		UIButton button = virtualPad.magic[buttonID].GetComponent<UIButton>();
		button.normalSprite = sprite;
		button.hoverSprite = sprite;
		button.pressedSprite = sprite;
		button.disabledSprite = sprite;

		string name = TALDAREN.LocalizeManager.Get(string.Format("Magic_ShortName_{0}", magicID));

		UILabel label = virtualPad.magic[buttonID].GetComponentInChildren<UILabel>();
		label.text = name;
	}

	public void HideMagicButton(int buttonID)
	{
		virtualPad.magic[buttonID].gameObject.SetActive(false);
	}

	public void ShowMagicButton(int buttonID)
	{
		virtualPad.magic[buttonID].gameObject.SetActive(true);
	}

	/// <summary>
	/// A skillID of 0 marks an empty slot: the base shows "Skl_Case" in white and null is returned.
	/// For other ids, a skill missing from the master gets empty sprite and atlas names. The base
	/// sprite copies the icon but is tinted with grayOutColor.
	/// </summary>
	public UISprite SetSkillButton(int buttonID, int skillID)
	{
		if(skillID != 0)
		{
			string sprite = string.Empty;
			string atlasName = string.Empty;
			if (Worker.WorkerMasterData.instance.skillMaster.ContainsKey(skillID))
			{
				sprite = Worker.WorkerMasterData.instance.skillMaster[skillID].sprite_name;
				atlasName = Worker.WorkerMasterData.instance.skillMaster[skillID].atlas_name;
			}
			UIAtlas atlas = new UIAtlasCache ("Atlas/Skill/").Search (atlasName);

			skillSprites[buttonID].spriteName = sprite;
			skillSprites[buttonID].atlas = atlas;

			virtualPad.skills[buttonID].normalSprite = sprite;
			virtualPad.skills[buttonID].pressedSprite = sprite;
			virtualPad.skills[buttonID].hoverSprite = sprite;
			virtualPad.skills[buttonID].disabledSprite = sprite;
			
            skillBaseSprite[buttonID].spriteName = sprite;
            skillBaseSprite[buttonID].atlas = atlas;
            skillBaseSprite[buttonID].color = BattleParams.instance.grayOutColor;

			// The "emptyLabel" child is hidden in both branches.
			TALDAREN.NGUIBridge.ChangeActive(virtualPad.skills[buttonID].gameObject, "emptyLabel", false);


			return skillSprites[buttonID];
		}

		//Chainデータがからっぽの時
		else
		{
			skillBaseSprite[buttonID].spriteName = "Skl_Case";
            skillBaseSprite[buttonID].color = Color.white;

			TALDAREN.NGUIBridge.ChangeActive(virtualPad.skills[buttonID].gameObject, "emptyLabel", false);

			return null;
		}
	}

	public Vector3 GetSkillButtonPos( int buttonID)
	{
		return virtualPad.skills[buttonID].transform.localPosition;
	}

	public void UsedSkillButton(int buttonID)
	{
	}

	/// <summary>
	/// Only buttons whose enabled state differs are changed and tinted, and tinting is skipped for
	/// slots without a cached sprite. Among active base sprites, enabling turns "Skl_Case" white
	/// and leaves every other base gray; disabling grays them all.
	/// </summary>
	public void EnabledSkillButton(bool flag)
	{
		int idx = 0;
		foreach(UIButton skillBtn in virtualPad.skills)
		{
			if(skillBtn.enabled != flag)
			{
				skillBtn.enabled = flag;
				if(skillSprites[idx] != null)
				{
					if(flag)
					{
					
            			skillSprites[idx].color = Color.white;
					}
					else
					{
						skillSprites[idx].color = BattleParams.instance.grayOutColor;
					}
				}
			}
			idx++;
		}

		foreach(var item in skillBaseSprite)
		{
			if(item.gameObject.activeSelf)
			{
				if(flag)
				{
					if(item.spriteName == "Skl_Case")
					{
						item.color = Color.white;
					}
					else
					{
						item.color = BattleParams.instance.grayOutColor;
					}
				}
				else
				{
					item.color = BattleParams.instance.grayOutColor;
				}
			}
		}
	}

	/// <summary>
	/// Toggles the GameObjects of the skill buttons and their base sprites together, skipping any
	/// already in the requested state.
	/// </summary>
	public void ActiveSkillButton(bool flag)
	{
		foreach(UIButton skillBtn in virtualPad.skills)
		{
			if(skillBtn.gameObject.activeSelf != flag)
			{
				skillBtn.gameObject.SetActive(flag);
			}
		}

		foreach(var item in skillBaseSprite)
		{
			if(item.gameObject.activeSelf != flag)
			{
				item.gameObject.SetActive(flag);
			}
		}
	}

	/// <summary>
	/// When a button is shown, its base mirrors the icon's sprite name, falling back to "Skl_Case"
	/// for an empty name; hiding always resets the base to "Skl_Case". Only buttons whose active
	/// state changes are touched.
	/// </summary>
	public void TutorialActiveSkillButtonOnly( bool flag)
	{
		int index = 0;
		foreach(UIButton skillBtn in virtualPad.skills)
		{
			if(skillBtn.gameObject.activeSelf != flag)
			{
				skillBtn.gameObject.SetActive(flag);
				if(flag)
				{
					if(skillSprites[index].spriteName != string.Empty)
					{
						skillBaseSprite[index].spriteName = skillSprites[index].spriteName;
					}
					else
					{
						skillBaseSprite[index].spriteName = "Skl_Case";
					}
				}
				else
				{
					skillBaseSprite[index].spriteName = "Skl_Case";
				}
			}
			index++;
		}
	}

	/// <summary>
	/// Only buttons whose enabled state changes are tinted; both the button sprite and its
	/// background child get the same color.
	/// </summary>
	public void EnabledMagicButton(bool flag)
	{
		int idx = 0;
		foreach(UIButton magicBtn in virtualPad.magic)
		{
			if(magicBtn.enabled != flag)
			{
				magicBtn.enabled = flag;
				if(flag)
				{
					magicSprites[idx].root.color = Color.white;
					magicSprites[idx].child.color = Color.white;
				}
				else
				{
					magicSprites[idx].root.color = BattleParams.instance.grayOutColor;
					magicSprites[idx].child.color = BattleParams.instance.grayOutColor;
				}
			}
			idx++;
		}
	}

	/// <summary>設置した魔法ボタンをindex番目でON/OFFする</summary>
	public void EnabledMagicButton(bool flag, int index) {
		// Skips a null button; index must still lie within both virtualPad.magic and magicSprites.
		if(virtualPad.magic[index] != null)
			if (virtualPad.magic[index].enabled != flag) {
				virtualPad.magic[index].enabled = flag;
				if (flag) {
					magicSprites[index].root.color = Color.white;
					magicSprites[index].child.color = Color.white;
				} else {
					magicSprites[index].root.color = BattleParams.instance.grayOutColor;
					magicSprites[index].child.color = BattleParams.instance.grayOutColor;
				}
			}
	}

	public void ActiveMagicButton(bool flag)
	{
		foreach(UIButton magicBtn in virtualPad.magic)
		{
			if(magicBtn.gameObject.activeSelf != flag)
			{
				magicBtn.gameObject.SetActive(flag);
			}
		}
	}

	public void EnabledAttackButton(bool flag)
	{
		if(virtualPad.attack.enabled != flag)
		{
			virtualPad.attack.enabled = flag;

			if(flag)
			{		
				attackSprites.color = Color.white;
			}
			else
			{
				attackSprites.color = BattleParams.instance.grayOutColor;
			}
		}
	}

	public void ActiveAttackButton(bool flag)
	{
		if(virtualPad.attack.gameObject.activeSelf != flag)
		{
			virtualPad.attack.gameObject.SetActive(flag);
		}
	}

	/// <summary>
	/// Example with DyingValue at 0.2: a fill of 0.2 switches to the red sprite and 0.21 to the
	/// normal one. The name is compared first so the sprite is assigned only on a change.
	/// </summary>
	public void UpdateHpBar(float val)
	{
		hpGage.fillAmount = val;

		if (val <= BattleParams.instance.DyingValue)
		{

			if(hpGage.spriteName != "pgsb_HPbar_foreground_red")
			{
				hpGage.spriteName = "pgsb_HPbar_foreground_red";
			}
		}
		else
		{
			if(hpGage.spriteName != "pgsb_HPbar_foreground")
			{
				hpGage.spriteName = "pgsb_HPbar_foreground";
			}
		}
	}

	public void UpdateMpBar(float val)
	{
		mpGage.fillAmount = val;
	}

	/// <summary>
	/// Passes hp and max as strings to the localized format and turns the label on the first time
	/// it is filled.
	/// </summary>
	public void UpdateHpText(int hp, int maxHP)
	{
		if(hpLabel != null)
		{
			hpLabel.text = TALDAREN.LocalizeManager.Get("BattleMode_001_007", new System.Collections.ArrayList() { "" + hp, "" + maxHP });

			if (!hpLabel.enabled)
			{
				hpLabel.enabled = true;
			}
		}
	}
	public void UpdateMpText(int mp, int maxMP)
	{
		if(mpLabel != null)
		{
			mpLabel.text = TALDAREN.LocalizeManager.Get("BattleMode_001_008", new System.Collections.ArrayList() { "" + mp, "" + maxMP });
			
			if (!mpLabel.enabled)
			{
				mpLabel.enabled = true;
			}
		}
	}

	public void SetLevel(string lv)
	{
		levelLabel.text = TALDAREN.LocalizeManager.Get("BattleMode_001_001", lv);
	}

	/// <summary>
	/// Checked in order: paralyze or swoon disables skills, magic and attack; skill bind disables
	/// only skills and leaves the others as they were. Otherwise all three are enabled, except in
	/// TUTORIAL_ATTACK, where nothing changes.
	/// </summary>
	public void CheckButtonState()
	{
		//各ボタンの押下状態の初期化（暫定）

		if (myPlayerStatus != null)
		{
			//操作不能状態異常になっていたら押せないように
			if (myPlayerStatus._paralyze || myPlayerStatus._swoon)
			{
				EnabledSkillButton(false);
				EnabledMagicButton(false);
				EnabledAttackButton(false);
			}
			else if(myPlayerStatus._skillBind)
			{
				EnabledSkillButton(false);
			}
			else if(GameInfoBrisanix.instance.battleMode != GameInfoBrisanix.BattleMode.TUTORIAL_ATTACK)
			{
				EnabledSkillButton(true);
				EnabledMagicButton(true);
				EnabledAttackButton(true);
			}
		}
	}

	/// <summary>
	/// Toggles the overlay and then plays every UITweener on it forward.
	/// </summary>
	public void SetCameraMoveMode(bool flag)
	{
		cameraMoveModeObjects.SetActive(flag);

		//Tweenerの再生・終了を行う
		//非表示のタイミングでの滑らかな表示終了
		UITweener[] tween = cameraMoveModeObjects.GetComponents<UITweener>();

		if(tween != null)
		{
			foreach(var item in tween)
			{
				if(null == item)
				{
					continue;
				}

				item.PlayForward();
			}
		}
	}

	/// <summary>
	/// Reports false when no overlay object is assigned.
	/// </summary>
	public bool GetCameraMoveMode()
	{
		if(cameraMoveModeObjects != null)
		{
			return cameraMoveModeObjects.activeSelf;
		}
		else
		{
			return false;
		}
	}

    public void SetMVP(bool visible)
    {
        if (mvpObject != null)
        {
            mvpObject.SetActive(visible);
        }
    }

	public void SetCommonUI(bool flag)
	{
		commonUI.gameObject.SetActive(flag);
	}

	//***Raid用のメソッド***
	public void UpdateRaidHP(int hp, int maxHP)
	{
		raidBossHPLabel.text = TALDAREN.LocalizeManager.Get("Raid_021_002", new System.Collections.ArrayList(){hp, maxHP});

		raidHPSlider.value = (float)hp / maxHP;
	}

	//初期化を行う
	public void InitRaidBattleUI()
	{
		if(GameInfoBrisanix.instance.isRaid)
		{
			RaidMaster raidMaster = null;
			RaidBossSkinMaster raidSkin = null;
			if (Worker.WorkerMasterData.instance.raidMaster.TryGetValue(GameInfoBrisanix.instance.raidMatchingInfo.raid_boss.mst_raid_boss_id, out raidMaster)) {
				
				if( Worker.WorkerMasterData.instance.raidSkinMaster.TryGetValue(raidMaster.skin_id, out raidSkin))
				{
					raidBossNameLabel.text = TALDAREN.LocalizeManager.Get("Raid_021_001", raidMaster.lv) + " " + TALDAREN.LocalizeManager.Get(raidSkin.name);
				}
			}

			UpdateRaidHP((int)GameInfoBrisanix.instance.raidMatchingInfo.raid_boss.hp, (int)GameInfoBrisanix.instance.raidMatchingInfo.raid_boss.max_hp);
			SetMVP(false);
		}
	}

	/// <summary>
	/// Returns null outside raid battles, where Setup clears the icon reference.
	/// </summary>
	public NGUIStatusIcon GetStatusIcon()
	{
		return raidBossIcon;
	}
}
