/*
 * Runs the replay screen's HUD: the player's HP and MP bars and labels, level, league and name,
 * elapsed and total play time, fortress resources, and the play, speed and camera buttons. Awake
 * registers the static instance and switches the object off unless the battle mode is REPLAY.
 * Start first waits for Setup. In REPLAY mode Setup attaches the button handlers; in any other
 * mode it hides each child not named in tutorialEnableObjects. Setup then waits in
 * loadMatchingInfo until the battle scene reports loaded matching info, and fills in the totals.
 * Update refreshes the bars and the time label every frame from BattleSceneCtrl's player and
 * ReplayLogReader's inGameTime.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TALDAREN.Network;
public class ReplayUIContainer : BattleUIInterface {
    public Transform playerIcon;								// 리플레이에서 보이는 캐릭터
    public UISprite playerHairIcon;								// 캐릭터의 헤어종류
    public UISprite playerFaceIcon;								// 캐릭터의 얼굴 종류
    public UISprite hpBar;										// HP바
    UISprite hpGage;											// HP바가 줄어드는 모습
    public UISprite mpBar;										// MP바
    UISprite mpGage;											// MP바가 줄어드는 모습
    public BattleOnOffIcon[] rankIcons;							// 랭크를 표시해주는 리스트
    public UILabel rankAchievementLabel;								// 리플레이에서 보이는 스타랭크의 수
    public UILabel fortressGoldLabel;								// 요새의 골드양
    public UILabel fortressManaLabel;								// 요새의 마나양
    public UILabel playerName;									// 랭크에 보이는 플레이어의 이름(닉네임)
    public UILabel playerLevel;									// 랭크에 보이는 플레이어의 레벨
    public UISprite playerLeague;									// 랭크에 보이는 플레이어가 속한 리그 아이콘
    public UISprite playerSprite;								// 랭크에 보이는 플레이어의 캐릭터설정 얼굴 스프라이트
    public UISprite expSprite;
    /// <summary>
    /// Set in Awake to the container that woke most recently, so other code can reach it.
    /// </summary>
    public static ReplayUIContainer instance;
    /// <summary>
    /// A value of -1 means no start time has been recorded. GetElapsedTime stores Time.time here on
    /// its first call after the battle scene starts.
    /// </summary>
    float startTime = -1;
    private UILabel timeCounter;								// 리플레이가 플레이된 시간을 보이는 곳
    /// <summary>
    /// Holds the whole seconds last shown on the time label. The play button handler compares it
    /// with inGameTime.
    /// </summary>
    private int elapsedTime = 0;
    
    public List<GameObject> tutorialEnableObjects;				// 튜토리얼에서 활성화가 되어있어야 하는 오브젝트들
    public UILabel hpLabel;										// HP를 보여주는 레이블
    public UILabel mpLabel;										// MP를 보여주는 레이블
    public GameObject miniMap2;
    public BattleUIContainer    battleUIContainer;
    
    void Awake() {
        ReplayUIContainer.instance = this;
        // The name, level, league and value labels stay hidden until their setters first write
        // them.
        playerName.enabled = false;
        playerLevel.enabled = false;
        playerLeague.enabled = false;
        hpLabel.enabled = false;
        mpLabel.enabled = false;
        
        // An inactive object gets no Start or Update calls, so nothing below runs until UIShow or
        // Show activates it.
        if( GameInfoBrisanix.instance.battleMode != GameInfoBrisanix.BattleMode.REPLAY ) {
            gameObject.SetActive( false );
        }
    }

    IEnumerator Start () {
        // Setup itself waits for loadMatchingInfo, so the steps below run only after the matching
        // info has loaded.
        yield return  StartCoroutine (Setup ());

        // HP바의 초기화
        if( this.hpBar != null ) {
            // The gage must be the bar's first child. Until it is found, the float UpdateHpBar
            // overload returns without drawing.
            this.hpGage = this.hpBar.transform.GetChild( 0 ).GetComponent<UISprite>();
        }
        
        // MP바의 초기화
        if( this.mpBar != null ) {
            this.mpGage = this.mpBar.transform.GetChild( 0 ).GetComponent<UISprite>();
        }

        // 요새의 골드와 마나를 빈문자열을 집어넣고
        fortressGoldLabel.text = string.Empty;
        fortressManaLabel.text = string.Empty;

        // 빨리감기 버튼의 FastLabel을 찾는다
        Transform t = this.speedButton.transform.FindChild( "FastLabel" );
        if( t != null ) {
            UILabel lb = t.GetComponent< UILabel >();
            if( lb != null ) {
                // Fast_Forward_001_001 의 텍스트 정보를 받아와서 적어준다
                var args = new System.Collections.ArrayList(); args.Add("1"); lb.text = TALDAREN.LocalizeManager.Get("Fast_Forward_001_001", args);
            }
        }
        
        // 플레이어 경험치바의 백그라운드는 비활성화
        Transform expBackGround = expSprite.transform.GetChild( 0 );
        if( expBackGround != null ) {
            expBackGround.gameObject.SetActive( false );
        }
        
        // 플레이어 아이콘의 유아이버튼을 비활성화
        UIButton uiButton = playerIcon.GetComponentInChildren<UIButton>();
        UIEventTrigger uiEvent = playerIcon.GetComponentInChildren<UIEventTrigger>();
        // The icon is made inert only when both components are present: clearing onPress and
        // disabling the button stop it reacting to presses.
        if ( ( uiButton != null ) && ( uiEvent != null) ) {
            uiEvent.onPress = null;
            uiButton.enabled = false;
        }

        // CoopContainer와 RaidContainer를 찾아서 변수에 넣어줌
        Transform normarlUI = TALDAREN.Utility.FindComponentAll< Transform >( gameObject, "CoopContainer" );
        Transform raidUI = TALDAREN.Utility.FindComponentAll< Transform >( gameObject, "RaidContainer" );

        // 레이드면 normal의 컨테이너를 비활성화 하고, 노멀면 레이드 컨테이너 비활성화
        if( GameInfoBrisanix.instance.isRaid ) {
            normarlUI.gameObject.SetActive( false );
            raidUI.gameObject.SetActive( true );
        } else {
            normarlUI.gameObject.SetActive( true );
            raidUI.gameObject.SetActive( false );
        }

        // Setup ends by hiding the container and the mini map. UIShow or Show brings them back.
        UIHide();
    }
    void Update () {
        // Hp바와 Mp바를 업데이트
        UpdateHpBar();
        UpdateMpBar();
        
        // 게임모드가 리플레이라면 진행시간을 적어준다
        if( GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.REPLAY ) {
            // Stored in the field so the play button handler can tell how much replay time
            // remains.
            this.elapsedTime = this.GetElapsedTime();
            if( this.timeCounter == null ) {
                // The label is looked up once, on the first replay-mode frame, and then cached.
                this.timeCounter = TALDAREN.Utility.FindComponentAll< UILabel >( gameObject, "PlayTimeLabel" );
            }
            this.timeCounter.text = TALDAREN.LocalizeManager.Get( "BattleMode_001_011", this.elapsedTime );
        }
    }
    /// <summary>
    /// UIShow only reactivates the object. Show also turns on the mini map and switches
    /// battleUIContainer to its replay view, except in TUTORIAL_DEFENCE mode.
    /// </summary>
    public override void UIShow() {
        if( GameInfoBrisanix.instance.IsReplay() ) {
            gameObject.SetActive( true );
        }
    }
    public void Show() {
        if( GameInfoBrisanix.instance.IsReplay() ) {
            gameObject.SetActive( true );
        
            if( GameInfoBrisanix.instance.battleMode != GameInfoBrisanix.BattleMode.TUTORIAL_DEFENCE ) {
                this.miniMap2.SetActive( true );
                this.battleUIContainer.SetViewState( BattleUIContainer.ViewMode.REPLAY );
            }
        }
    }
    public override void UIHide() {
        // The mini map is hidden only when the container itself was active.
        if( gameObject.activeSelf ) {
            gameObject.SetActive( false );
            this.miniMap2.SetActive( false );
        }
    }
    /// <summary>
    /// Returns whole seconds of replay shown so far, never above the log's inGameTime. Example: the
    /// start is stamped at Time.time 10.0 and the time is now 73.6, giving 63; if inGameTime is 60,
    /// the result is 60.
    /// </summary>
    public int GetElapsedTime() {
        float elapsed = 0f;
        BattleSceneCtrl battleScene = BattleSceneCtrl.instance;
        // Before the battle scene starts, the result is 0 unless a start time was already stamped.
        // In that case inGameTime is returned instead.
        if( !battleScene.battleSceneStart ) {
            if( this.startTime < 0 ) {
                return 0;
            }
            return Convert.ToInt32( ReplayLogReader.instance.inGameTime );
        }
        if( this.startTime < 0f ) {
            this.startTime = Time.time;
        }
        // FloorToInt drops the fraction, so 63.6 seconds counts as 63.
        elapsed = Mathf.FloorToInt( Time.time - this.startTime );
        if( ReplayLogReader.instance.inGameTime < elapsed ) {
            return Convert.ToInt32( ReplayLogReader.instance.inGameTime );
        }
        return Mathf.FloorToInt( elapsed );
    }
    /// <summary>
    /// The experience sprite follows the face sprite, but only while playerSprite is assigned.
    /// </summary>
    public void SetFaceSpriteVisible( bool visible ) {
        if( this.playerSprite != null ) {
			this.playerSprite.gameObject.SetActive( visible );
			this.expSprite.gameObject.SetActive( visible );
        }
    }
    // HP바를 갱신함
    public void UpdateHpBar() {
        GameObject player = BattleSceneCtrl.instance.myPlayer;
        if( player != null ) {
            // The player object must carry a PlayerCtrl, because its status is read without a
            // check.
            PlayerCtrl playerCtrl = player.GetComponent< PlayerCtrl >();
            // HP바와 HP 텍스트를 갱신시킴
            this.UpdateHpBar( playerCtrl.status._np_HP, playerCtrl.status._np_MaxHP );
            this.UpdateHpText( playerCtrl.status._np_HP, playerCtrl.status._np_MaxHP );
        }
    }
    // HP바를 갱신함
    public void UpdateHpBar( int hp, int maxHP ) {
        // If the maximum is zero or less, an empty bar is drawn. Otherwise the ratio is capped at
        // 1 so HP above the maximum cannot overfill the bar. Example: 450 of 600 gives 0.75.
        if( maxHP > 0 ) {
            float newHp = hp;
            float v = newHp / maxHP;
            if( v > 1 ) {
                v = 1;
            }
            this.UpdateHpBar( v );
        } else {
            this.UpdateHpBar( 0 );
        }
    }

    // HP를 갱신함
    public void UpdateHpText( int hp, int maxHP ) {
        if( this.hpLabel != null ) {
            if( !this.hpLabel.enabled ) {
                this.hpLabel.enabled = true;
            }
            // HP and MP use the same localized key, filled with the current value and then the
            // maximum.
            var args = new ArrayList(); args.Add( hp.ToString() ); args.Add( maxHP.ToString() ); this.hpLabel.text = TALDAREN.LocalizeManager.Get( "BattleMode_001_007", args );
        }
    }

    // MP를 갱신함
    public void UpdateMpText( int mp, int maxMP ) {
        if( this.mpLabel != null ) {
            if( !this.mpLabel.enabled ) {
                this.mpLabel.enabled = true;
            }
            var args = new ArrayList(); args.Add( mp.ToString() ); args.Add( maxMP.ToString() ); this.mpLabel.text = TALDAREN.LocalizeManager.Get( "BattleMode_001_007", args );
        }
    }
    // HP바를 갱신함
    protected void UpdateHpBar( float val ) {
        if( this.hpGage == null ) {
            return;
        }
        // A hidden bar is reactivated the first time a value reaches it.
        if( !this.hpBar.isActiveAndEnabled ) {
            this.hpBar.gameObject.SetActive( true );
        }
        this.hpGage.fillAmount = val;
        // The bar turns red at or below DyingValue. The name checks avoid assigning the sprite
        // again on frames where it has not changed.
        if( val <= BattleParams.instance.DyingValue ) {
            if( this.hpGage.spriteName != "pgsb_HPbar_foreground_red" ) {
                this.hpGage.spriteName = "pgsb_HPbar_foreground_red";
            }
        } else {
            if( this.hpGage.spriteName != "pgsb_HPbar_foreground" ) {
                this.hpGage.spriteName = "pgsb_HPbar_foreground";
            }
        }
    }
    // MP바를 갱신함
    public void UpdateMpBar() {
        GameObject player = BattleSceneCtrl.instance.myPlayer;
        if( player != null ) {
            PlayerCtrl playerCtrl = player.GetComponent< PlayerCtrl >();
            // MP follows the same path as HP: fill ratio first, then the current and maximum text.
            this.UpdateMpBar( playerCtrl.status._np_mp, playerCtrl.status._np_maxMp );
            this.UpdateMpText( playerCtrl.status._np_mp, playerCtrl.status._np_maxMp );
        }
    }
    // MP바를 갱신함
    public void UpdateMpBar( int mp, int maxMP ) {
        // Same rule as for HP: zero or a negative maximum empties the bar, and the ratio is capped
        // at 1. Example: 30 of 120 gives 0.25.
        if( maxMP > 0 ) {
            float newMp = mp;
            float v = newMp / maxMP;
            if( v > 1 ) {
                v = 1;
            }
            this.UpdateMpBar( v );
        } else {
            this.UpdateMpBar( 0 );
        }
    }
    // MP바를 갱신함
    protected void UpdateMpBar( float val ) {
        if( this.mpGage == null ) {
            return;
        }
        if( !this.mpBar.isActiveAndEnabled ) {
            this.mpBar.gameObject.SetActive( true );
        }
        // Unlike the HP bar, the MP bar never changes colour at low values.
        this.mpGage.fillAmount = val;
    }
    // 레벨을 적어줌
    public void SetLevel( string lv ) {
        if( this.playerLevel != null ) {
            // Replay_003_011에 플레이어 레벨을 넣어 playerLevel의 위치에 적어줌
            this.playerLevel.text = TALDAREN.LocalizeManager.Get( "Replay_003_011", lv );
            if( !this.playerLevel.enabled ) {
                this.playerLevel.enabled = true;
            }
        }
    }

    /// <summary>
    /// Holds the running level wait so a newer SetLevel call stops it, leaving one coroutine to
    /// write the label.
    /// </summary>
    Coroutine setLevelCoroutine = null;
    public void SetLevel( CharacterStatus status ) {
        if( setLevelCoroutine != null ) {
            StopCoroutine( setLevelCoroutine );
        }

        setLevelCoroutine = StartCoroutine( SetLevelCoroutine( status ) );
    }
    
    private IEnumerator SetLevelCoroutine(CharacterStatus status)
    {
        // Checks once per frame until the status has a level of at least 1 and the label is
        // assigned.
        while (status.level < 1 || playerLevel == null)
            yield return  null;
        
        // Replay_003_011에 플레이어 레벨을 넣어 playerLevel의 위치에 적어줌
        this.playerLevel.text = TALDAREN.LocalizeManager.Get( "Replay_003_011", status.level.ToString() );
        if ( !this.playerLevel.enabled )
            this.playerLevel.enabled = true;
    }
    
    // 리그 아이콘을 적용시킴
    public void SetLeagueIcon() {
        if( this.playerLeague != null ) {
            // BattleSceneCtrl's myPlayer must be set and must carry a CharacterStatus. Its
            // leagueID is converted to an unsigned value for the icon lookup.
            CharacterStatus characterStatus = BattleSceneCtrl.instance.myPlayer.GetComponent< CharacterStatus >();
            BattleMenuUtility.SetLeagueIcon( this.playerLeague, Convert.ToUInt32( characterStatus.leagueID ) );
            if( !this.playerLeague.enabled ) {
                this.playerLeague.enabled = true;
            }
        }
    }
    // 닉네임을 적어줌
    public void SetNameLabel() {
        if( this.playerName != null ) {
            // 플레이어의 캐릭터스테이터스를 참조하여
            CharacterStatus characterStatus = BattleSceneCtrl.instance.myPlayer.GetComponent< CharacterStatus >();
            // playerName(플레이어 네임이 보이는 위치)에 이름을 적어준다
            this.playerName.text = characterStatus.name;
            // playerName이 비활성화 되어 있었다면
            if( !this.playerName.enabled ) {
                // 활성화 시킴
                this.playerName.enabled = true;
            }
        }
    }

    // 플레이버튼을 가져옴
    UIButton _playButton = null;
    /// <summary>
    /// Found by name on first access and cached. If it is not found, the lookup is tried again on
    /// each access.
    /// </summary>
    public UIButton playButton {
        get {
            if( this._playButton == null ) {
                this._playButton = TALDAREN.Utility.FindComponentAll< UIButton >( gameObject, "PlayHaltButton" );
            }
            return this._playButton;
        }
    }

    // 배속버튼을 가져옴
    UIButton _speedButton = null;
    public UIButton speedButton {
        get {
            if( this._speedButton == null ) {
                this._speedButton = TALDAREN.Utility.FindComponentAll< UIButton >( gameObject, "FastForwardButton" );
            }
            return this._speedButton;
        }
    }

    /// <summary>
    /// Waits frame by frame for BattleSceneCtrl to report loaded matching info, then fills the
    /// values that depend on it.
    /// </summary>
    IEnumerator loadMatchingInfo() {
        while( !BattleSceneCtrl.instance.loadedMatchingInfo ) {
            yield return null;
        }
        
        // EndTimeLabel을 찾는다
        UILabel playTimeLabel = TALDAREN.Utility.FindComponentAll< UILabel >( gameObject, "EndTimeLabel" );
        if( playTimeLabel != null ) {
            UILabel ul = playTimeLabel.GetComponent< UILabel >();
            // 레이블이 초기값("/999s") 그대로라면
            if( ul != null && ul.text == "/999s" ) {
                // BattleMode_001_012 텍스트로 리플레이의 전체 시간을 적어준다
                ul.text = TALDAREN.LocalizeManager.Get( "BattleMode_001_012", ReplayLogReader.instance.inGameTime );
                
            }
        }

        // 레이드가 아니면
        if( !GameInfoBrisanix.instance.isRaid ) {
            // Each unit in the matching info that has resources adds to the totals. Example: units
            // holding 100 and 250 gold give 350. UpdateFortressResources uses these totals. In
            // raid mode they are not set here.
            int goldSum = 0;										// 골드 덧셈을 해줌
            int manaSum = 0;										// 마나 덧셈을 해줌
            int darkmanaSum = 0;										// 다크마나 덧셈을 해줌
            
            // 리플레이에서 자원의 총량을 계산함
            foreach( var unit in GameInfoBrisanix.instance.matchingInfo.unit_list ) {
                if( unit.resources != null ) {
                    goldSum += unit.resources.gold;
                    manaSum += unit.resources.mana;
                    darkmanaSum += unit.resources.darkmana;
                }
            }
            
            ReplayLogReader logReader = ReplayLogReader.instance;
            logReader.resourceGold = goldSum;						// 리플레이의 골드양에 골드 덧셈 한것을 집어넣음
            logReader.resourceMana = manaSum;						// 리플레이의 마나양에 마나 덧셈 한것을 집어넣음
            logReader.resourceDarkMana = darkmanaSum;						// 리플레이의 다크마나양에 다크마나 덧셈 한것을 집어넣음
        }

        // 카메라버튼을 찾음
        UIButton camButton = TALDAREN.Utility.FindComponentAll <UIButton> ( gameObject, "CameraButton" );
        if ( camButton != null ) 
        {
            // 게임플레이어 수가 2보다 작다면
            if ( GameInfoBrisanix.instance.numberOfPlayerInStart < 2 )
            // 카메라의 버튼을 비활성화 한다
                camButton.gameObject.SetActive ( false );
            else
            // 아니라면 활성화
                camButton.gameObject.SetActive ( true );
        }

        
        
    }

    /// <summary>
    /// In REPLAY mode, handlers are attached to the play, speed and camera buttons. Every mode then
    /// waits in loadMatchingInfo.
    /// </summary>
    IEnumerator Setup() {
        if( GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.REPLAY ) {
            if( this.playButton != null ) {
                EventDelegate.Add( this.playButton.onClick, delegate {
                    Transform parent = this.playButton.transform;
                    ReplayLogReader logReader = ReplayLogReader.instance;
                    // Play and pause toggle only while more than one second of replay remains.
                    // Example: with inGameTime 120 and elapsedTime 118, the toggle runs; at 119 or
                    // above, ForcePlayState runs instead.
                    if( ReplayLogReader.instance.inGameTime - this.elapsedTime > 1 ) {
                        // 플레이/일시정지 스프라이트의 표시를 전환한다
                        for( int i = 0; i < parent.childCount; i++ ) {
                            GameObject child = parent.GetChild( i ).gameObject;
                            if( child.activeSelf ) {
                                child.SetActive( false );
                            } else {
                                child.SetActive( true );
                            }
                        }
                        // 플레이가 계속되고 있었다면
                        if( logReader.isPlaying ) {
                            
                            logReader.Pause();
                        }
                        // 일시정지 중이라면 플레이
                        if( logReader.isPausing ) {
                            logReader.Play();
                        }
                    } else {
                        // 남은 시간이 1초 이하라면 플레이 상태로 되돌린다
                        this.ForcePlayState();
                    }
                } );
            }
            
            if( this.speedButton != null ) {
                EventDelegate.Add( this.speedButton.onClick, delegate {
                    ReplayLogReader logReader = ReplayLogReader.instance;
                    // 리플레이가 재생중이라면
                    if( logReader.isPlaying ) {
                        // 빈문자열 생성해둠
                        string text = string.Empty;
                        // 배속버튼에서 FastLabel을 찾음
                        Transform t = this.speedButton.transform.FindChild( "FastLabel" );
                        UILabel lb;
                        ArrayList ar;
                        // Each click moves the speed through 1, 2, 4 and back to 1. While paused,
                        // the state and label change but playSpeed is left as it is.
                        switch( logReader.speedState ) {
                        case ReplayLogReader.ReplaySpeedState.x1:
                            logReader.speedState = ReplayLogReader.ReplaySpeedState.x2;
                            ar = new ArrayList(); ar.Add("2"); text = TALDAREN.LocalizeManager.Get("Fast_Forward_001_001", ar);
                            if( !logReader.isPausing ) {
                                ReplayLogReader.instance.playSpeed = 2f;
                            }
                            break;
                        case ReplayLogReader.ReplaySpeedState.x2:
                            logReader.speedState = ReplayLogReader.ReplaySpeedState.x4;
                            ar = new ArrayList(); ar.Add("4"); text = TALDAREN.LocalizeManager.Get("Fast_Forward_001_001", ar);
                            if( !logReader.isPausing ) {
                                ReplayLogReader.instance.playSpeed = 4f;
                            }
                            break;
                        case ReplayLogReader.ReplaySpeedState.x4:
                            logReader.speedState = ReplayLogReader.ReplaySpeedState.x1;
                            ar = new ArrayList(); ar.Add("1"); text = TALDAREN.LocalizeManager.Get("Fast_Forward_001_001", ar);
                            if( !logReader.isPausing ) {
                                ReplayLogReader.instance.playSpeed = 1f;
                            }
                            break;
                        }
                        // The label is updated only if the FastLabel child exists and carries a
                        // UILabel. The speed state changes either way.
                        if( t != null ) {
                            lb = t.GetComponent<UILabel>();
                            if( lb != null ) {
                                lb.text = text;
                            }
                        }
                    }
                } );
            }
            
            // This button is looked up separately from the cached properties. Each click asks the
            // log reader to switch cameras.
            UIButton cameraButton = TALDAREN.Utility.FindComponentAll< UIButton >( gameObject, "CameraButton" );
            if( cameraButton != null ) {
                EventDelegate.Add( cameraButton.onClick, delegate {
                    ReplayLogReader.instance.ChangeCam();
                } );
            }
        } else {
        	// 게임오브젝트의 자식객체수만큼
            int count = this.transform.childCount;
            // 계산을 진행함
            for( int i = 0; i < count; i++ ) {
                // 자식의 GameObject를 가져오고
                GameObject ui = this.transform.GetChild( i ).gameObject;
                // 튜토리얼에서 사용되는 오브젝트리스트상에서 같은 이름을 찾아
                GameObject check = tutorialEnableObjects.Find( c => c.name == ui.name );
                // 만약 없으면
                if( check == null ) {
                    // ui를 비활성화시킴
                    ui.SetActive( false );
                }
            }
        }

        // Both branches finish by waiting for the matching info to load.
        yield return  StartCoroutine( loadMatchingInfo() );
    }

    /// <summary>
    /// Shows HaltSprite, hides PlaySprite, and resumes the reader if it is paused. The play button
    /// handler calls this when less than a second of replay remains.
    /// </summary>
    public void ForcePlayState() {
        Transform parent = this.playButton.transform;
        ReplayLogReader logReader = ReplayLogReader.instance;
        // 일시정지 상태를 나타내는 스프라이트를 찾아서
        Transform t = parent.FindChild( "HaltSprite" );
        if( t != null && !t.gameObject.activeSelf ) {
            t.gameObject.SetActive( true );
        }
        // 플레이 스프라이트는 숨김
        t = parent.FindChild( "PlaySprite" );
        if( t != null && t.gameObject.activeSelf ) {
            t.gameObject.SetActive( false );
        }
        if( logReader.isPausing ) {
            logReader.Play();
        }
    }

    // 요새의 골드양과 마나의 양을 갱신시킴
    public void UpdateFortressResources() {
        ReplayLogReader replayLogReader = ReplayLogReader.instance;
        TALDAREN.Network.CommonResponse.RESOURCERATIO resourceRatio = ReplayLogReader.instance.resourceRatio;
        BattleResourceCounterUIManager battleResourceCounterUIManager = BattleResourceCounterUIManager.instance;
        
        // 골드랑 마나에 각각 요새의 골드양, 요새의 마나양을 집어넣음
        this.fortressGoldLabel.text = Mathf.CeilToInt( ( replayLogReader.resourceGold - battleResourceCounterUIManager.goldCounter.count ) * resourceRatio.gold ).ToString();
        this.fortressManaLabel.text = Mathf.CeilToInt( ( replayLogReader.resourceMana - battleResourceCounterUIManager.manaCounter.count ) * resourceRatio.mana ).ToString();
    }
}
