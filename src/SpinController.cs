/*
 * Drives a spin page where the player pays gems to spin over a ring of up to sixteen reward slots,
 * and each slot can be won once. Opening the page fetches the slot list from the game server once
 * and caches it in spinListResponse. Later spins, resets and the once-per-second countdown all
 * edit that cached response in place instead of fetching it again. A spin charges the gem cost and
 * asks the server which slot was won. It then animates a cursor that stops on that slot, shows a
 * reward dialog and adds the reward to local player data. The nested PageView looks up and drives
 * the UI objects the controller asks it to show.
 */
using System.Collections;
using System.Collections.Generic;
using TALDAREN;
using GameServer.Protocol;

/// <summary>
/// スピンシステムの画面制御
/// </summary>
public class SpinController : PageControllerBase<SpinController>
{
    /// <summary>
    /// スロットの数
    /// </summary>
    public static readonly int SLOTS_COUNT = 16;

    /// ビュー
    private SpinController.PageView view = new SpinController.PageView();
    /// 一回でも取得したテーブル情報（スロット情報）
    private GameServer.Protocol.UserSpinsList.Response spinListResponse;
    private static Dictionary<string, int> che;

	/// <summary>
	/// スピンの一覧情報のリクエスト
	/// </summary>
	/// <param name="callback">取得後に実行するコールバック</param>
	/// <returns>通信中はfalse</returns>
	private static IEnumerator RequestSpinsList(AsyncCallback<UserSpinsList.Response> callback)
	{
		// Stamps the request with the current clock time, then polls a local flag once per frame.
		// The response callback sets the flag and forwards the response and error, so a caller
		// that yields on this coroutine resumes only after the server answers. A null callback is
		// allowed.
		var finish = false;
		var request = new UserSpinsList.Request();
		request.time = Clock.instance.GetTime();
		BrisanixServiceManager.service.gsConnection.UserSpinsList( request, (response, err) =>
		{
			finish = true;
			if ( callback != null ) callback( response, err );
		} );
		while ( finish == false ) { yield return null; }
	}

	/// <summary>
	/// スピンのリセット丸メッセージのリクエスト
	/// </summary>
	/// <param name="callback">取得後に実行するコールバック</param>
	/// <returns>通信中はfalse</returns>
	private static IEnumerator RequestSpinsReset(AsyncCallback<UserSpinsReset.Response> callback)
	{
		// Same wait-for-flag pattern as RequestSpinsList, used for the reset call.
		var finish = false;
		var request = new UserSpinsReset.Request();
		request.time = Clock.instance.GetTime();
		BrisanixServiceManager.service.gsConnection.UserSpinsReset( request, (response, err) =>
		{
			finish = true;
			if ( callback != null ) callback( response, err );
		} );
		while ( finish == false ) { yield return null; }
	}
	
	/// <summary>
	/// スロットを回すリクエスト
	/// </summary>
	/// <param name="callback">取得後に実行するコールバック</param>
	/// <returns>通信中はfalse</returns>
	private static IEnumerator RequestSpinsSpin(AsyncCallback<UserSpinsSpin.Response> callback)
	{
		// Same wait-for-flag pattern as RequestSpinsList, used for the spin call whose response
		// names the won slot.
		var finish = false;
		var request = new UserSpinsSpin.Request();
		request.time = Clock.instance.GetTime();
		BrisanixServiceManager.service.gsConnection.UserSpinsSpin( request, (response, err) =>
		{
			finish = true;
			if ( callback != null ) callback( response, err );
		} );
		while ( finish == false ) { yield return null; }
	}


    /// <summary>
    /// テーブル情報のリクエスト
    /// </summary>
    /// <returns></returns>
    private IEnumerator WaitRequestSpinsList()
    {
        // The list is fetched only while nothing is cached, so reopening the page reuses the
        // earlier response. On an error the field stays null and the block below shows nothing.
        if ( spinListResponse == null )
        {
            // リクエスト
            BrisanixGameSystemManager.instance.StartLoadSpinner();
			// The start button stays hidden while the request is in flight and comes back once it
			// ends, whether it succeeded or not.
			view.ShowSpinStartButton( false );
            yield return StartCoroutine( RequestSpinsList( ( response, err ) =>
            {
                if ( err == AsyncRequestError.None )
                {
                    spinListResponse = response;
                }
            } ) );
            BrisanixGameSystemManager.instance.StopLoadSpinner();
            view.ShowSpinStartButton( true );
        }

        if ( spinListResponse != null )
        {
            // Pushes the cached free-spin time into player data and the edit room label, draws the
            // slots and the current price, and starts the per-second countdown loop.
            UpdateNextFreeSpinAt( spinListResponse.next_free_spin_at );
            view.ShowSlots( spinListResponse.slot_list );
            view.ShowNeedGem( GetNeedGem( spinListResponse.spin_count ) );
            StartCoroutine( UpdateRemainingTimeLabelRoutine() );
        }
    }


    /// <summary>
    /// 一回終了後のメッセージ表示
    /// </summary>
    /// <returns></returns>
    private IEnumerator WaitRequestSpinsReset()
    {
        // リクエスト
        BrisanixGameSystemManager.instance.StartLoadSpinner();
        // Only the slot list is replaced from the reset response. spin_count and the free-spin
        // time in the cache keep their values.
        yield return StartCoroutine( RequestSpinsReset( ( response, err ) =>
        {
            if ( err == AsyncRequestError.None )
            {
                spinListResponse.slot_list = response.slot_list;
            }
        } ) );

        if ( spinListResponse != null )
        {
            view.ShowSlots( spinListResponse.slot_list );
        }

		BrisanixGameSystemManager.instance.StopLoadSpinner();

        // 一回終了のお知らせダイアログ表示	8_001
        var dialog = new DialogManager.MessageDialog( "Common/BrisanixMessageDialogContainer", LocalizeManager.Get( "Spin_007_001" ) );
        // The coroutine ends only after the notice dialog has closed.
        yield return StartCoroutine( DialogManager.instance.Exec( dialog ) );
    }

    
	/// <summary>
	/// 次回リセットまでの残り時間を更新します
	/// </summary>
	private IEnumerator UpdateRemainingTimeLabelRoutine()
    {
        // Loops without end, ticking once per second until Unity stops the coroutine.
        while ( true )
        {
            if ( spinListResponse != null )
            {
                // next_free_spin_at and the clock value are subtracted directly, so they share one
                // unit. The difference is what the countdown label shows.
                var remainTime = spinListResponse.next_free_spin_at - Clock.instance.GetTime();
                view.ShowRemainingTime( remainTime );

                // 次回無料
                if ( remainTime <= 0 )
                {
                    // Once the free time has passed, the local count drops to zero. The price
                    // shown and charged on the next spin is then spin_gem_1, the first tier of
                    // GetNeedGem.
                    spinListResponse.spin_count = 0;
                    view.ShowNeedGem( GetNeedGem( spinListResponse.spin_count ) );	 // 無料を表示
                }
            }
            yield return new UnityEngine.WaitForSeconds( 1.0f );
        }
    }


    /// <summary>
    /// ルーレットを回す
    /// </summary>
    /// <returns></returns>
    private IEnumerator RouletteSpin()
    {
        // Nothing happens until the slot list has loaded.
        if ( spinListResponse == null )
        {
            yield break;
        }

        // ジェム支払い確認
        bool canPayGem = false;
        // The price comes from the local spin_count. The cost process reports success through its
        // callback, and any other result ends the spin before anything is sent to the server.
        Cost cost = new Cost( ResourceType.Gem, GetNeedGem( spinListResponse.spin_count ) );
        yield return StartCoroutine( BrisanixResourceCostProcess.Create().Exec( cost, true, result =>
        {
            if ( result != BrisanixResourceCostProcess.Result.Succeed ) return;
            canPayGem = true;
	    } ) );
        if ( canPayGem == false ) yield break;   // 支払い失敗

        // 選択肢の抽出
        var availableIndexes = new List<int>();
        // Collects the indexes of slots not yet won. The cursor animation walks only these, and
        // goal below is a position in this list, not a slot index.
        for ( int i = 0 ; i < spinListResponse.slot_list.Length ; ++i )
        {
            if ( spinListResponse.slot_list[i].is_gotten == false )
            {
                availableIndexes.Add( i );
            }
        }
        if ( availableIndexes.Count == 0 )
        {
            yield break;
        }
        
        // 操作不能状態に変更
        var disableInputHandle = BrisanixGameSystemManager.instance.DisableInput();
        var disableGUIInteractionHandle = BrisanixGameSystemManager.instance.DisableGUIInteraction();
        
        // スロット実行リクエスト
        BrisanixGameSystemManager.instance.StartLoadSpinner();
        GameServer.Protocol.UserSpinsSpin.Response spinedResponse = null;
        yield return StartCoroutine( RequestSpinsSpin( ( response, err ) =>
        {
		    // The spinner is stopped inside the callback, so it stops on an error as well as on
		    // success.
		    BrisanixGameSystemManager.instance.StopLoadSpinner();
            if ( err == AsyncRequestError.None )
            {
                spinedResponse = response;
            }
        } ) );
        if ( spinedResponse == null )
        {
            BrisanixGameSystemManager.instance.EnableInput( disableInputHandle );
            BrisanixGameSystemManager.instance.EnableGUIInteraction( disableGUIInteractionHandle );
            yield break;	// リクエスト失敗
        }

        // スロットの起動

        // スピンスタートボタン非表示
        view.ShowSpinStartButton(false);

        // slot_position is compared after subtracting one, so the server numbers slots from one
        // while slot_list is indexed from zero. Example: slot_position 3 is slot_list[2]; if the
        // available slots are 0, 2 and 5, goal is 1.
        var goal = availableIndexes.FindIndex( ( index ) => index == spinedResponse.slot_position - 1 );

        // 回転の時間
        const float TIME_PER_SWITCH = 0.05f;	 // 選択肢の切り替えの時間
        // Number of cursor steps: half the slot count plus 1.5 per available slot, scaled by a
        // random factor from 1.3 to 1.5 and truncated. Example: 10 available slots give (8 + 15) *
        // 1.4 = 32.2, so LIMIT is 32.
        int LIMIT = (int)( ( SpinController.SLOTS_COUNT / 2 + (availableIndexes.Count) * 1.5f ) * UnityEngine.Random.Range(1.3f,1.5f));
        int interval = LIMIT % availableIndexes.Count;

        // Starting interval positions before goal makes the LIMIT steps end on the position just
        // before goal, so the final highlight on goal continues the motion. Example: count 10,
        // LIMIT 32, interval 2 and goal 1 give start -1, wrapped to 9. The loop shows 9, 0, 1, ...
        // and its last step shows 0.
        int start = goal  - interval;

        // マイナスだったら足して調整
        while ( start < 0 ) start += availableIndexes.Count;

        // 選択肢が 1 つだとスロットの処理を終了
        if ( availableIndexes.Count > 1 )
        {
            // With a single available slot the loop is skipped and the goal is shown at once.
            for ( int i = 1 ; i <= LIMIT ; ++i )
            {
                view.SelectSlot( availableIndexes[start], spinListResponse.slot_list[availableIndexes[start]], false );
                start += 1;
                if ( start >= availableIndexes.Count ) start = 0;

                // LIMIT / 2 is integer division. Each step in the first half waits 0.05 s, and the
                // steps after that slow down quadratically. Example: LIMIT 32 makes the last step
                // wait 0.05 + (16 / 48)^2, about 0.16 s.
                if ( i < LIMIT / 2 )
                {
                    yield return new UnityEngine.WaitForSeconds( TIME_PER_SWITCH );
                }
                else
                {
                    yield return new UnityEngine.WaitForSeconds( TIME_PER_SWITCH + UnityEngine.Mathf.Pow( ( i - LIMIT / 2.0f ) / ( LIMIT * 1.5f ), 2 ) );
                }
            }
        }

        // The decided highlight uses the second tween group in PageView.SelectSlot, then pauses
        // before the reward effect.
        view.SelectSlot( availableIndexes[goal], spinListResponse.slot_list[availableIndexes[goal]], true );
        yield return new UnityEngine.WaitForSeconds( 0.5f );

        // 演出再生
        yield return StartCoroutine( view.PlayGetEffect( spinListResponse.slot_list[availableIndexes[goal]] ) );
        yield return new UnityEngine.WaitForSeconds( 1.5f );

        // 操作可能状態に変更
        BrisanixGameSystemManager.instance.EnableInput( disableInputHandle );
        BrisanixGameSystemManager.instance.EnableGUIInteraction( disableGUIInteractionHandle );

        // アイテム取得ダイアログを表示する
        var playerData = (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
        SpinRewardsMaster masterData = null;
        // If the reward id has no master entry, no dialog is shown and nothing is added to player
        // data, but the slot is still marked as won below.
        Worker.WorkerMasterData.instance.spinRewardsMaster.TryGetValue( spinedResponse.spin_reward_id, out masterData );
        if ( masterData != null )
        {
            CommonDefine.PresentType presentType = CommonDefine.PresentType.RESOURCE;
            uint presentEachId = 0;
            
            // presentEachId depends on the bonus type. The four listed resource types get fixed
            // numbers. Materials get the server's material_id, or 0 when it is absent. Items get
            // mst_item_id. Orbs, pouches and any other resource type get 0.
            switch ( (SpinRewardsMaster.BonusType)masterData.bonus_type )
            {
                case SpinRewardsMaster.BonusType.Resource:
                    presentType = CommonDefine.PresentType.RESOURCE;
                    switch ( (ResourceType)masterData.resource_type )
                    {
                        case ResourceType.Gem: presentEachId = 10; break;
                        case ResourceType.Gold: presentEachId = 2; break;
                        case ResourceType.Mana: presentEachId = 3; break;
                        case ResourceType.DarkMana: presentEachId = 4; break;
                    }
                    break;

                case SpinRewardsMaster.BonusType.Orb: presentType = CommonDefine.PresentType.ORB; break;
                case SpinRewardsMaster.BonusType.Material: presentType = CommonDefine.PresentType.MATERIAL; presentEachId = (uint)(spinedResponse.material_id != null ? spinedResponse.material_id.Value : 0); break;
                case SpinRewardsMaster.BonusType.Pouch: presentType = CommonDefine.PresentType.POUCH; break;
                case SpinRewardsMaster.BonusType.Item: presentType = CommonDefine.PresentType.ITEM; presentEachId = masterData.mst_item_id; break;
            }

            var finishDialog = false;
            // direction_type 2 is passed as the fantastic flag. The dialog runs on DialogManager's
            // coroutine and only sets finishDialog, so the loop below polls each frame until a
            // button closes it. The present is added to player data only after that.
            view.OpenGetDialog( presentType, presentEachId, masterData.bonus_num, spinedResponse.is_overflow, masterData.direction_type == 2, () =>
            {
                finishDialog = true;
            } );
            while ( finishDialog == false ) { yield return null; }   // ダイアログ表示終了を待つ

            playerData.AddPresent( presentType, presentEachId, masterData.bonus_num );
        }

        // ローカルデータを変更
        spinListResponse.slot_list[availableIndexes[goal]].is_gotten = true;
        spinListResponse.spin_count++;
        if ( spinedResponse.next_free_spin_at != null )
        {
            UpdateNextFreeSpinAt( spinedResponse.next_free_spin_at.Value );
        }

        // ルーレットを選択していない状態
        view.DeselectSlot();
        
        // ボタンを表示
        view.ShowSpinStartButton( true );
        // The price shown for the next spin uses the count that was just incremented.
        view.ShowNeedGem( GetNeedGem( spinListResponse.spin_count ) );

        // 一回終了のダイアログ表示
        if ( spinedResponse.is_reset == true )
        {
            // On a reset the server's new slot list replaces the cached one. spin_count is not
            // reset here.
            spinListResponse.slot_list = spinedResponse.slot_list;
            view.ShowSlots( spinListResponse.slot_list );

            // 一回終了のお知らせダイアログ表示	8_001
            var dialog = new DialogManager.MessageDialog( "Common/BrisanixMessageDialogContainer", LocalizeManager.Get( "Spin_005_001" ) );
            yield return StartCoroutine( DialogManager.instance.Exec( dialog ) );

        }
        else
        {
            view.ShowSlots( spinListResponse.slot_list );
        }
    }


    /// <summary>
    /// 回転に必要なジェム
    /// </summary>
    static private int GetNeedGem( int times )
    {
        // Maps the number of spins already made to a price tier. A count of 0 gives spin_gem_1, 4
        // gives spin_gem_5, and 5 or more, or any negative value, gives spin_gem_6.
        switch ( times )
        {
            case 0: return Worker.WorkerMasterData.instance.constants.spin_gem_1;
            case 1: return Worker.WorkerMasterData.instance.constants.spin_gem_2;
            case 2: return Worker.WorkerMasterData.instance.constants.spin_gem_3;
            case 3: return Worker.WorkerMasterData.instance.constants.spin_gem_4;
            case 4: return Worker.WorkerMasterData.instance.constants.spin_gem_5;
            default: return Worker.WorkerMasterData.instance.constants.spin_gem_6;
        }
    }


    /// <summary>
    /// Spin の次回無料時間を更新する
    /// </summary>
    private void UpdateNextFreeSpinAt( long next_free_spin_at )
    {
        // Keeps three places in step: the cached response, player data and the edit room spin
        // label. spinListResponse must already be set when this is called.
        spinListResponse.next_free_spin_at = next_free_spin_at;
        var playerData = (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
        playerData.next_free_spin_at = next_free_spin_at;
        SingletonMonoBehaviour<EditRoom_SceneUIController>.instance.RefreshSpinLabel( playerData );
    }


    /// <summary>
    /// 起動時に呼び出される
    /// </summary>
    public override void Open()
    {
        // Init runs before the list request because the coroutine calls view methods that use the
        // objects Init looks up.
        base.Open();
        view.Init( this );
        
        // ページを開いてデータを取得する
        StartCoroutine( WaitRequestSpinsList() );
    }


    /// <summary>
    /// 終了時に呼び出される
    /// </summary>
    protected override void CloseCommon()
    {
        base.CloseCommon();
    }


    /// <summary>
    /// Undo ボタンが押された際の処理
    /// </summary>
    public override void Undo()
    {
        // Back is ignored while input is locked, as it is during a spin. An open help panel is
        // closed first instead of leaving the page.
        if ( BrisanixGameSystemManager.instance.IsAllInputEnabled() == false ) return;

        if ( view.IsOpenHelpPanel() == true )
        {
            view.CloseHelpPanel();
            return;
        }

        base.Undo();
    }
    
    
    /// <summary>
    /// ボタン処理
    /// </summary>
    /// <param name="uiButton"></param>
    public override void ClickButton( UIButton uiButton )
    {
        // Buttons are matched by their GameObject name.
        switch ( uiButton.name )
        {
            // 戻るボタン
            case "HeaderCloseButton":
                Close();
                break;

            // スタートボタン
            case "SpinStartButton":
			    StartCoroutine( RouletteSpin() );
                break;

            case "SpinResetButton":
                var dialog = new BrisanixYesNoDialogS( LocalizeManager.Get( "Spin_006_001" ), LocalizeManager.Get( "Spin_006_002" ) );
                // The reset runs only when the yes/no dialog returns OKButton. Any other button
                // does nothing.
                StartCoroutine( DialogManager.instance.Exec( dialog, true, buttonName =>
                {
                    if ( buttonName == "OKButton" )
                    {
                        StartCoroutine( WaitRequestSpinsReset() );
                    }
                } ) );
                break;
            
            // ガチャヘルプ
            case "HelpSprite":
                view.OpenHelpPanel();
                break;

            // ガチャヘルプ外をタップ
            case "HelpBgSprite":
                view.CloseHelpPanel();
                break;
        }
    }


    /// <summary>
    /// UI表示制御
    /// </summary>
    private class PageView : PageViewBase
    {
        /// <summary>
        /// Lets Init look up objects only on the first open while still hiding panels on every
        /// open.
        /// </summary>
        private bool isInitialized = false;
        private UnityEngine.GameObject helpPanel = null;
        private List<UnityEngine.GameObject> slotsContainers = null;	// スロットのコンテナ
        private UnityEngine.GameObject itemCircleContainer = null;	// アイテムサークルのコンテナ
        private UIPlayTween compItemCirclePlayTween = null;		// アイテムサークルのコンポーネント
        private UnityEngine.GameObject spinStartButtonContainer = null;	// スタートボタンのコンテナ
        private UnityEngine.GameObject spinResetButtonContainer = null;	// リセットボタンのコンテナ
        private UnityEngine.GameObject centerItemContainer = null;	// センターのコンテナ
        private UnityEngine.GameObject getEffectContainer = null;	// 演出のコンテナ
        private UILabel resetTimeLabel = null;	//　リセットまでの時間

        /// <summary>
        /// Atlas of the first slot sprite that gets set up. Non-item slots are always set back to
        /// this atlas, whatever an item sprite left on the same UISprite.
        /// </summary>
        private UIAtlas spinAtlas = null;	// スピンのアトラス

        /// <summary>
        /// UI初期化
        /// </summary>
        /// <param name="pageController"></param>
        public override void Init( IPageController pageController )
        {
            if ( isInitialized == false )
            {
                isInitialized = true;

                // 各種コンテナ
                var container = pageController.pageContainer;
                helpPanel = Utility.FindChild( container, "HelpContainer" );
                itemCircleContainer = Utility.FindChild( container, "ItemCircleContainer" );
                compItemCirclePlayTween = Utility.FindComponentAll<UIPlayTween>( itemCircleContainer );
                spinStartButtonContainer = Utility.FindChild( container, "SpinStartButton" );
                spinResetButtonContainer = Utility.FindChild( container, "SpinResetButton" );
                centerItemContainer = Utility.FindChild( container, "CenterItemSprite" );
                getEffectContainer = Utility.FindChild( container, "GetEffectsContainer" );
                resetTimeLabel = Utility.FindComponentAll<UILabel>( container, "ResetTimeNumLabel" );

                // コンテナ情報の取得
                slotsContainers = new List<UnityEngine.GameObject>();
                for ( int i = 0 ; i < SpinController.SLOTS_COUNT ; ++i )
                {
                    // Looks for ItemSprite_01 to ItemSprite_16 under the item circle. Names that
                    // are not found are skipped, so the list can be shorter and later slots then
                    // take lower positions.
                    var slotContainer = Utility.FindChild( itemCircleContainer, "ItemSprite_" + ( i + 1 ).ToString( "D02" ) );
                    if ( slotContainer != null ) slotsContainers.Add( slotContainer );
                }
            }

            // 不要な物を隠す
            this.CloseHelpPanel();
            itemCircleContainer.SetActive( false );
            centerItemContainer.SetActive( false );
            getEffectContainer.SetActive( false );
            resetTimeLabel.gameObject.SetActive( false );
        }


        /// <summary>
        /// スピンスタートボタンの表示
        /// </summary>
        public void ShowSpinStartButton( bool active )
        {
            spinStartButtonContainer.SetActive( active );
        }


        /// <summary>
        /// 必要なジェムを表示する
        /// </summary>
        public void ShowNeedGem( int gem )
        {
            // A price of zero or less shows the free label instead of the gem label. The gem text
            // is set either way.
            NGUIBridge.ChangeActive( spinStartButtonContainer, "SpinFreeLabel", gem <= 0 );
            NGUIBridge.ChangeActive( spinStartButtonContainer, "GemLabel", gem > 0 );
	        NGUIBridge.ChangeLabel( spinStartButtonContainer, "SpinGemLabel", LocalizeManager.Get( "Spin_001_004", gem ) );	// $VALUE$GEM
        }


        /// <summary>
        /// スロットを表示する
        /// </summary>
        public void ShowSlots( UserSpinsList.Slot[] slotList )
        {
            itemCircleContainer.SetActive( true );

            

            bool canReset = false;	// リセット可能なら

            // スロットの情報
            for ( int i = 0 ; i < UnityEngine.Mathf.Min( slotsContainers.Count, slotList.Length ) ; ++i )
            {
                SetupSlotItemSprite( slotsContainers[i], slotList[i] );
                NGUIBridge.ChangeActive( slotsContainers[i], "GetLabel", slotList[i].is_gotten );
                NGUIBridge.ChangeActive( slotsContainers[i], "CursorSprite", false );
                // canReset becomes true once at least one slot is already won. It is then passed
                // to ChangeDisabled on the reset button.
                if ( canReset == false ) canReset = slotList[i].is_gotten;	// リセットは一つでも取得済みなら OK

                SpinRewardsMaster masterData = null;
                Worker.WorkerMasterData.instance.spinRewardsMaster.TryGetValue(slotList[i].spin_reward_id,out masterData);
                
                if(masterData == null) continue;
                
                // direction_type 1 uses the _miss base sprite and DisableSprite for won slots. Any
                // other value uses BaseSprite and GBaseDisableSprite. A slot with no master entry
                // keeps its earlier base sprites.
                switch(masterData.direction_type)
                {
                case 1:
                    NGUIBridge.ChangeActive(slotsContainers[i], "BaseSprite_miss", true);
                    NGUIBridge.ChangeActive(slotsContainers[i], "BaseSprite", false);
                    NGUIBridge.ChangeActive(slotsContainers[i], "DisableSprite", slotList[i].is_gotten);
                    NGUIBridge.ChangeActive(slotsContainers[i], "GBaseDisableSprite", false);
                    break;
                default:
                    NGUIBridge.ChangeActive(slotsContainers[i], "BaseSprite_miss", false);
                    NGUIBridge.ChangeActive(slotsContainers[i], "BaseSprite", true);
                    NGUIBridge.ChangeActive(slotsContainers[i], "DisableSprite", false);
                    NGUIBridge.ChangeActive(slotsContainers[i], "GBaseDisableSprite", slotList[i].is_gotten);
                    break;
                }

            }

            //リセットボタンのボタン対応
            NGUIBridge.ChangeDisabled( spinResetButtonContainer, canReset );
            
			// Also clears the cursor, the center item and the get effect.
			DeselectSlot();
        }


        /// <summary>
        /// 情報の表示
        /// </summary>
        public void ShowRemainingTime( long remainTime )
        {
            resetTimeLabel.gameObject.SetActive( true );
            resetTimeLabel.text = LocalizeManager.Get( "Spin_001_006", Clock.instance.ConvertShieldFormatText( remainTime ) );
        }


        /// <summary>
        /// スロットを選択する
        /// </summary>
        public void SelectSlot( int slotIdx, UserSpinsList.Slot slot, bool isDecided )
        {
            // Out-of-range or already won slots are skipped without moving the cursor, changing
            // the center item or playing the sound.
            if ( slotIdx >= slotsContainers.Count )
            {
                return;
            }
            
            if ( slot.is_gotten )
            {
		        return;
            }

            centerItemContainer.SetActive( true );
            SetupSlotItemSprite( centerItemContainer, slot );

            SpinRewardsMaster masterData = null;
            Worker.WorkerMasterData.instance.spinRewardsMaster.TryGetValue(slot.spin_reward_id,out masterData);
            
            switch(masterData.direction_type)
            {
            case 1:
                NGUIBridge.ChangeActive(centerItemContainer, "BaseSprite01", true);
                NGUIBridge.ChangeActive(centerItemContainer, "BaseSprite02", false);
                break;
            default:
                NGUIBridge.ChangeActive(centerItemContainer, "BaseSprite01", false);
                NGUIBridge.ChangeActive(centerItemContainer, "BaseSprite02", true);
                break;
            }
            
            

            // Every slot's tweeners are switched off and its cursor hidden, so only the chosen
            // slot shows the cursor.
            foreach ( var slotContainer in slotsContainers )
            {
                NGUIBridge.ChangeActive( slotContainer, "CursorSprite", false );
				UITweener[] componentTweener = slotContainer.GetComponentsInChildren<UITweener>( true );
				foreach ( var component in componentTweener )
				{
					component.enabled = false;
				}
            }
            NGUIBridge.ChangeActive( slotsContainers[slotIdx], "CursorSprite", true );

            // SpinEffect01 plays on each step of the spin and SpinEffect02 on the final decided
            // slot. resetOnPlay restarts the tween on each call.
            compItemCirclePlayTween.tweenGroup = isDecided ? (int)CommonDefine.SpinTweenGroup.SpinEffect02 : (int)CommonDefine.SpinTweenGroup.SpinEffect01;
            compItemCirclePlayTween.resetOnPlay = true;
            compItemCirclePlayTween.includeChildren = true;
            compItemCirclePlayTween.Play( true );
			
			BrisanixSoundManager.se.Play( Brisanix.SE.ID_460 );	// ルーレット
        }


        /// <summary>
        /// スロットの選択を解除する
        /// </summary>
        public void DeselectSlot()
        {
            foreach ( var slotContainer in slotsContainers )
            {
                NGUIBridge.ChangeActive( slotContainer, "CursorSprite", false );
            }
            centerItemContainer.SetActive( false );
            getEffectContainer.SetActive( false );
        }


        /// <summary>
        /// 取得時の演出を再生する
        /// </summary>
        public IEnumerator PlayGetEffect( UserSpinsList.Slot slot )
        {
            SpinRewardsMaster masterData = null;
            Worker.WorkerMasterData.instance.spinRewardsMaster.TryGetValue( slot.spin_reward_id, out masterData );
            if ( masterData == null ) yield break;

            // A material_tier of 0 counts as tier 1. The tier picks the child
            // GetEffectContainer_<tier> and, after half a second, the sound: tier 5 or more,
            // exactly 4, and anything lower each get a different one. Example: tier 0 shows
            // GetEffectContainer_1 and plays ID_244.
            int tier = masterData.material_tier == 0 ? 1 : masterData.material_tier;
            
            getEffectContainer.SetActive( true );
            // All children are hidden first, so only the chosen tier's effect shows.
            NGUIBridge.ChangeChildrenActive( getEffectContainer, false );
            var childContainer = Utility.FindChild( getEffectContainer, "GetEffectContainer_" + tier );
            childContainer.SetActive( true );

            UITweener[] componentTweener = childContainer.GetComponentsInChildren<UITweener>( true );
            foreach ( var component in componentTweener )
            {
                component.ResetToBeginning();
                component.PlayForward();
            }
            yield return new UnityEngine.WaitForSeconds( 0.5f );
            
            if(tier >= 5)
            {
                //大当たり
			    BrisanixSoundManager.se.Play( Brisanix.SE.ID_246 );	// 大当たり
            }
            else if(tier == 4)
            {
                //当たり
			    BrisanixSoundManager.se.Play( Brisanix.SE.ID_245 );	// 当たり
            }
            else
            {
                //はずれ
			    BrisanixSoundManager.se.Play( Brisanix.SE.ID_244 );	// はずれ
            }
        }


        /// <summary>
        /// 景品の表示
        /// </summary>
        private void SetupSlotItemSprite( UnityEngine.GameObject container, UserSpinsList.Slot slot )
        {
            // マスターデータ
            SpinRewardsMaster masterData = null;
            Worker.WorkerMasterData.instance.spinRewardsMaster.TryGetValue( slot.spin_reward_id, out masterData );
            if ( masterData == null ) return;

            // 画像と文字列を指定
            string spriteName = "Spin_Item_Gem";
            string amountKey = "Spin_003_001";	// $VALUE$G
            // For Material, Pouch and Item rewards, an amount of 1 or less leaves the amount label
            // empty.
            bool singleHideText = false;	// 1 個の時に文字を隠すか
            switch ( (SpinRewardsMaster.BonusType)masterData.bonus_type )
            {
                case SpinRewardsMaster.BonusType.Resource:
                    switch ( (ResourceType)masterData.resource_type )
                    {
                        case ResourceType.Gem: spriteName = "Spin_Item_Gem"; amountKey = "Spin_003_002"; break;	// $VALUE$
                        case ResourceType.Gold: spriteName = "Spin_Item_Gold"; amountKey = "Spin_003_001"; break;	// $VALUE$G
                        case ResourceType.Mana: spriteName = "Spin_Item_Mana"; amountKey = "Spin_003_001"; break;	// $VALUE$G
                    }
                    break;

                case SpinRewardsMaster.BonusType.Orb: spriteName = "Spin_Item_Orb"; amountKey = "Spin_003_002"; break;	// $VALUE$

                case SpinRewardsMaster.BonusType.Material: spriteName = "Spin_Item_Parts"; amountKey = "Spin_003_001"; singleHideText = masterData.bonus_num <= 1;	break;	// $VALUE$G

                case SpinRewardsMaster.BonusType.Pouch: spriteName = "Spin_Item_Pouch"; amountKey = "Spin_003_002"; singleHideText = masterData.bonus_num <= 1;	break;	// $VALUE$

                case SpinRewardsMaster.BonusType.Item: amountKey = "Spin_003_002"; singleHideText = masterData.bonus_num <= 1;	break;	// $VALUE$
            }

            // 画像の設定
            var sprite = Utility.FindComponentAll<UISprite>( container, "ItemSprite" );
            if ( spinAtlas == null ) spinAtlas = sprite.atlas;	// スピンのアトラスを保存

            // 外部データの場合は専用処理へ
            if ( masterData.bonus_type == (int)SpinRewardsMaster.BonusType.Item )
            {
                BattleMenuUtility.SetPresentSprite( sprite, CommonDefine.PresentType.ITEM, masterData.mst_item_id );
            }
            else
            {
                sprite.atlas = spinAtlas;
                sprite.spriteName = spriteName;
            }
            
            // 文字を表記
            NGUIBridge.ChangeLabel( container, "AmountLabel", singleHideText ? string.Empty : LocalizeManager.Get( amountKey, masterData.bonus_num ) );
            // Won slots draw their amount in gray.
            NGUIBridge.ChangeColor<UILabel>( container, "AmountLabel", slot.is_gotten ? UnityEngine.Color.gray : UnityEngine.Color.white );
        }


        /// <summary>
        /// ガチャヘルプパネルを開く
        /// </summary>
        public void OpenHelpPanel()
        {
            if ( helpPanel != null )
            {
                helpPanel.SetActive( true );
				NGUIBridge.PlayChildUITween( helpPanel );
            }
        }


        /// <summary>
        /// ガチャヘルプパネルを閉じる
        /// </summary>
        public void CloseHelpPanel()
        {
            if ( helpPanel != null )
            {
                helpPanel.SetActive( false );
            }
        }


        /// <summary>
        /// ガチャヘルプパネルを開いているかどうか
        /// </summary>
        public bool IsOpenHelpPanel()
        {
            // Reports false when no help panel was found. Otherwise it reads the panel's own
            // active flag.
            return helpPanel != null ? helpPanel.activeSelf : false;
        }


        /// <summary>
        /// アイテム付与ダイアログを開く
        /// </summary>
        public void OpenGetDialog( CommonDefine.PresentType presentType, uint presentEachId, int amount, bool isOver, bool isFantastic, System.Action callback )
        {
            // The callback runs for whichever button closes the dialog. The coroutine belongs to
            // the DialogManager singleton, not to this page.
            var dialog = new SpinGetItemDialog( presentType, presentEachId, amount, isOver == false ? SpinGetItemDialog.OverType.NotOver : SpinGetItemDialog.OverType.Over, isFantastic == false ? SpinGetItemDialog.EventType.NotFantastic : SpinGetItemDialog.EventType.Fantastic );
            SingletonMonoBehaviour<DialogManager>.instance.StartCoroutine( SingletonMonoBehaviour<DialogManager>.instance.Exec( dialog, true, buttonName =>
            {
                if ( callback != null ) callback();
            } ) );
        }
    }
}
