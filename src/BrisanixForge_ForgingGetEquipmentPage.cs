/*
 * Equipment-ability page shown after forging, where the player either takes the forged equipment
 * into the bag, breaks it down into material and gems, or shares a screen capture. Open reads the
 * forge manager's current forging description and its master data, and the nested PageView caches
 * the page's widgets and fills them with base stats and bonus parameters. Clicks are serialized by
 * the semaphore flag: it is set before dispatch and cleared by each path once its dialogs or
 * server call finish. A completed take or breakdown ends in
 * BrisanixForgeManager.OnForgingFinished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using GameServer.Protocol;
using TALDAREN;
using TALDAREN.Network.CommonResponse.SubDescription;
using TALDAREN.Logic;
using Worker;

public class BrisanixForge_ForgingGetEquipmentPage : PageControllerBase< BrisanixForge_ForgingGetEquipmentPage >
{
    /// <summary>
    /// Holds the page's widgets. M labels are row names and R labels their values; rows 1 to 3 hold
    /// base stats and rows 4 to 6 bonus parameters. The L labels show tier, small category and
    /// cost.
    /// </summary>
    public class PageView : PageViewBase
    {
        private UISprite compForgingGetSprite;
        private UISprite compForgingGetPropertySprite;

        private UILabel compForgingGetNameLabel;
        private UILabel compStatusLabel_M1;
        private UILabel compStatusLabel_M2;
        private UILabel compStatusLabel_M3;
        private UILabel compStatusLabel_M4;
        private UILabel compStatusLabel_M5;
        private UILabel compStatusLabel_M6;
		private UILabel compStatusLabel_R1;
		private UILabel compStatusLabel_R2;
		private UILabel compStatusLabel_R3;
		private UILabel compStatusLabel_R4;
		private UILabel compStatusLabel_R5;
		private UILabel compStatusLabel_R6;
		private UILabel compStatusLabel_L1;
		private UILabel compStatusLabel_L2;
		private UILabel compStatusLabel_L3;

        /// <summary>
        /// Init looks up each widget by name under the page container. It must run before Setup,
        /// which writes to these cached fields.
        /// </summary>
        public override void Init( IPageController pageController )
        {
            GameObject pageContainer = pageController.pageContainer;

            this.compForgingGetNameLabel    = Utility.GetComponentDeep< UILabel >( pageContainer, "ForgingGetNameLabel" );
			compStatusLabel_M1  = Utility.GetComponentDeep< UILabel >( pageContainer, "StatusLabel_M1" );
			compStatusLabel_M2  = Utility.GetComponentDeep< UILabel >( pageContainer, "StatusLabel_M2" );
			compStatusLabel_M3  = Utility.GetComponentDeep< UILabel >( pageContainer, "StatusLabel_M3" );
			compStatusLabel_M4  = Utility.GetComponentDeep< UILabel >( pageContainer, "StatusLabel_M4" );
			compStatusLabel_M5  = Utility.GetComponentDeep< UILabel >( pageContainer, "StatusLabel_M5" );
            compStatusLabel_M6  = Utility.GetComponentDeep< UILabel >( pageContainer, "StatusLabel_M6" );
            compStatusLabel_L1  = Utility.GetComponentDeep< UILabel >( pageContainer, "StatusLabel_L1" );
            compStatusLabel_L2  = Utility.GetComponentDeep< UILabel >( pageContainer, "StatusLabel_L2" );
            compStatusLabel_L3  = Utility.GetComponentDeep< UILabel >( pageContainer, "StatusLabel_L3" );
            compStatusLabel_R1  = Utility.GetComponentDeep< UILabel >( pageContainer, "StatusLabel_R1" );
            compStatusLabel_R2  = Utility.GetComponentDeep< UILabel >( pageContainer, "StatusLabel_R2" );
            compStatusLabel_R3  = Utility.GetComponentDeep< UILabel >( pageContainer, "StatusLabel_R3" );
            compStatusLabel_R4  = Utility.GetComponentDeep< UILabel >( pageContainer, "StatusLabel_R4" );
            compStatusLabel_R5  = Utility.GetComponentDeep< UILabel >( pageContainer, "StatusLabel_R5" );
            compStatusLabel_R6  = Utility.GetComponentDeep< UILabel >( pageContainer, "StatusLabel_R6" );

            compForgingGetSprite            = Utility.GetComponentDeep< UISprite >( pageContainer, "ForgingGetSprite" );
            compForgingGetPropertySprite    = Utility.GetComponentDeep< UISprite >( pageContainer, "ForgingGetPropertySprite" );
        }

        /// <summary>
        /// Everything shown comes from equipmentDesc except the bonus rows, which come from
        /// desc.bonusParams.
        /// </summary>
        public void Setup( ForgingItemDesc desc, EquipmentDescMaster equipmentDesc )
        {
			this.compForgingGetSprite.atlas       = equipmentDesc.atlas;
            this.compForgingGetSprite.spriteName  = equipmentDesc.sprite_name;
            if ( equipmentDesc.attr == 0 || equipmentDesc.largeCategory == BrisanixEquipmentLargeCategory.Accessory )
            {
            	// アクセサリーには属性なし
	            this.compForgingGetPropertySprite.gameObject.SetActive( false );
	        }
	        else
	        {
	        	// 表示物には何らかの属性が存在します
                this.compForgingGetPropertySprite.gameObject.SetActive( true );
	            this.compForgingGetPropertySprite.spriteName  = BrisanixAttributeDesc.getSpriteName( equipmentDesc.attr );
	        }
            this.compForgingGetNameLabel.text           = equipmentDesc.localizeName;

            compStatusLabel_L1.text = LocalizeManager.Get( Rarity.names[ equipmentDesc.tier ], equipmentDesc.tier );
            compStatusLabel_L2.text = equipmentDesc.localizeSmallCategory;
			compStatusLabel_L3.text = LocalizeManager.Get( "Forging_005_003", equipmentDesc.equipment_cost );

			// These arrays let the accessory branch fill rows 1 to 3 by index.
			var labelsM = new UILabel[]{ compStatusLabel_M1, compStatusLabel_M2, compStatusLabel_M3 };
			var labelsR = new UILabel[]{ compStatusLabel_R1, compStatusLabel_R2, compStatusLabel_R3 };

            switch( equipmentDesc.largeCategory )
            {
            case BrisanixEquipmentLargeCategory.Weapon :
                compStatusLabel_M1.text = LocalizeManager.Get( "Forging_005_009" );
				compStatusLabel_M2.text = LocalizeManager.Get( "Forging_005_011" );
				compStatusLabel_M3.text = LocalizeManager.Get( "Forging_005_017" );
				compStatusLabel_R1.text = LocalizeManager.Get( "Forging_005_010", equipmentDesc.atk );
				// The critical rate is multiplied by 100 and formatted with two decimals; for
				// example, 0.125 becomes "12.50".
				compStatusLabel_R2.text = LocalizeManager.Get( "Forging_005_012", ( equipmentDesc.critical_rate * 100.0f ).ToString( "0.00" ) );
				compStatusLabel_R3.text = LocalizeManager.Get( "Forging_005_018", equipmentDesc.attr_value );
				break;
            case BrisanixEquipmentLargeCategory.Armor :
            	// Shields show defense, evasion and attribute value. Other armor shows only
            	// defense and attribute value, and blanks the third row.
            	if( equipmentDesc.armor_type == (int)BrisanixEquipmentArmorCategory.Shield )
            	{
	                compStatusLabel_M1.text = LocalizeManager.Get( "Forging_005_013" );
	                compStatusLabel_M2.text = LocalizeManager.Get( "Forging_005_015" );
	                compStatusLabel_M3.text = LocalizeManager.Get( "Forging_005_019" );
					compStatusLabel_R1.text = LocalizeManager.Get( "Forging_005_010", equipmentDesc.def );
					compStatusLabel_R2.text = LocalizeManager.Get( "Forging_005_016", ( equipmentDesc.evasion_rate * 100.0f ).ToString( "0.00" ) );
					compStatusLabel_R3.text = LocalizeManager.Get( "Forging_005_018", equipmentDesc.attr_value );
				}
				else
				{
	                compStatusLabel_M1.text = LocalizeManager.Get( "Forging_005_013" );
	                compStatusLabel_M2.text = LocalizeManager.Get( "Forging_005_019" );
	                compStatusLabel_M3.text = string.Empty;
					compStatusLabel_R1.text = LocalizeManager.Get( "Forging_005_010", equipmentDesc.def );
					compStatusLabel_R2.text = LocalizeManager.Get( "Forging_005_018", equipmentDesc.attr_value );
					compStatusLabel_R3.text = string.Empty;
				}
                break;
            case BrisanixEquipmentLargeCategory.Accessory :
            	// アクセサリー
	            {
					// Accessory base stats come from the master's parameter info, with entry i
					// written to row i+1 as a name and a value text.
					var info = equipmentDesc.GetAccessoryBaseParameterInfo();
					for ( int i = 0; i < info.Length; i++ )
					{
						labelsM[ i ].text = info[ i ].localizeName;
						labelsR[ i ].text = info[ i ].parameterText;
					}
				}
                break;
            }

			SetBonusParameterView( equipmentDesc, desc.bonusParams );
        }

		/// <summary>
		/// Rows 4 to 6 show bonus parameters after sorting, and with no bonus all six labels are
		/// blanked. For example, two bonuses fill rows 4 and 5 and clear row 6, while a fourth or
		/// later bonus is not shown.
		/// </summary>
		void SetBonusParameterView( EquipmentDescMaster equipmentDesc, BonusParam[] bonus )
		{
			if( null == bonus || bonus.Length == 0 )
			{
				// ボーナスパラメータがない
                compStatusLabel_M4.text = string.Empty;
                compStatusLabel_M5.text = string.Empty;
                compStatusLabel_M6.text = string.Empty;
				compStatusLabel_R4.text = string.Empty;
				compStatusLabel_R5.text = string.Empty;
				compStatusLabel_R6.text = string.Empty;
			}
			else
			{
                var labelsM = new UILabel[]{ compStatusLabel_M4, compStatusLabel_M5, compStatusLabel_M6 };
				var labelsR = new UILabel[]{ compStatusLabel_R4, compStatusLabel_R5, compStatusLabel_R6 };

				// ボーナスパラメータをソートして返す
				bonus	= LogicPlayerData.TmpBrisanixEquipments.SortBonusParams( bonus, false );
				
				for ( int i = 0; i < labelsM.Length; i ++ )
				{
					if ( i < bonus.Length )
					{
						labelsM[ i ].text = Singleton< BrisanixBonusParameterManager >.instance.GetLocalizeName( bonus[ i ].type );
						labelsR[ i ].text = Singleton< BrisanixBonusParameterManager >.instance.GetValueText( bonus[ i ] );
					}
					else
					{
						labelsM[ i ].text = string.Empty;
						labelsR[ i ].text = string.Empty;
					}
				}
			}
		}
    }

    private int materialID;

	public ForgingItemDesc desc;
	public EquipmentDescMaster	equipmentDesc;

	/// <summary>
	/// Blocks further clicks while a click's dialogs or server request are still running; Open and
	/// CloseCommon reset it.
	/// </summary>
	private bool semaphore = false;

	/// <summary>
	/// Holds the text entered during sharing, so the next share from this page starts with it; Open
	/// resets it.
	/// </summary>
	private string			snsInputText = string.Empty;

    // View
    private PageView view = new PageView();

    public override void Open()
    {
        base.Open();

		semaphore = false;

        this.desc             = SingletonMonoBehaviour< BrisanixForgeManager >.instance.GetForgingItemDesc();
		// The master table is indexed by the forged equipment ID, so desc must be non-null here.
		this.equipmentDesc	  = WorkerMasterData.instance.equipmentMaster[ this.desc.equipmentID ];

        this.snsInputText = string.Empty;
        view.Init(this);

        view.Setup( desc, equipmentDesc );
    }

    protected override void CloseCommon()
    {
        semaphore = false;
        base.CloseCommon();
    }

    public override void ClickButton( UIButton uiButton )
    {
		// A click that arrives while another is in progress is dropped.
		if ( semaphore ) return;

		semaphore = true;

		switch ( uiButton.name )
		{
		case "ForgingApartButton":
			OnApartButtonClicked();
			break;
		case "ForgingGetButton":
			OnGetButtonClicked();
			break;
		case "CaptureSprite":
			StartCoroutine( SocialNetworkSystemnsManager.instance.ShareScreenCapture(
				snsInputText,
				( string text ) =>
				{
	                // 入力したテキストは返される
	                snsInputText = text;
				} ) );
			// Sharing does not hold the flag: it is released right after the capture coroutine
			// starts, not when that coroutine ends.
			semaphore = false;
			break;
		}
	}

    private void OnApartButtonClicked()
    {
        // The material comes from the forge manager's current forged equipment, and the gem amount
        // from this equipment's bonus params. Both are captured for the dialog callback and the
        // breakdown.
        int materialID  = SingletonMonoBehaviour< BrisanixForgeManager >.instance.GetMaterialID( SingletonMonoBehaviour< BrisanixForgeManager >.instance.currentForgedEquipmentID );
        int gem         = BrisanixBonusParameterManager.instance.GetBreakdownBonusGem( this.desc.bonusParams );
		{
			int _materialID = materialID;
			int _gem		= gem;
			string _title	= TALDAREN.LocalizeManager.Get( "Forging_007_001" );
			string _message	= "Forging_007_002";
			// The message is formatted with the material's name and tier and the count 1, the same
			// single unit that OnApart adds when checking capacity.
			var dialog		=
				new BrisanixForge_ForgingApartEquipmentDialog(
					_materialID,
					_gem,
					_title,
					TALDAREN.LocalizeManager.Get(
						_message,
						new System.Collections.ArrayList() {
							SingletonMonoBehaviour< BrisanixForgeManager >.instance.materials[ materialID ].localizeNameAndTier,
							1
						}
				) );
			StartCoroutine( DialogManager.instance.Exec( dialog, false, (string btn)=>{
				// Only OK proceeds to the breakdown; any other button releases the semaphore.
				if( btn == "OKButton" )
				{
		            StartCoroutine( this.OnApart( SingletonMonoBehaviour< BrisanixForgeManager >.instance.currentForgedEquipmentID, materialID, gem ) );
		        }
		        else
		        {
		        	semaphore = false;
		        }
			} ) );
		}
    }

    private IEnumerator OnApart( int equipmentID, int materialID, int breakdownGem )
    {
    	yield return null;

        var desc = BrisanixForgeManager.instance.materials[ materialID ];

        // If one more unit would exceed MaterialCapacity, for example when num already equals it,
        // a second dialog asks before breaking down. The true flag passed to
        // BreakdownForgingEquipment marks that case, and false marks the normal one.
        if( desc.num + 1 > BrisanixForgeManager.MaterialCapacity )
        {
			var dialog	=
				new BrisanixForge_ForgingApartEquipmentDialog(
					materialID,
					breakdownGem,
					LocalizeManager.Get( "Forging_008_001" ),
					LocalizeManager.Get( "Forging_008_002", desc.localizeNameAndTier )
			);
			StartCoroutine( DialogManager.instance.Exec( dialog, false, (string btn)=>{
                if( btn == "OKButton" )
                {
                    // When the breakdown completes, its callback shows the gem result, which also
                    // finishes forging.
                    BrisanixForgeManager.instance.BreakdownForgingEquipment( equipmentID, materialID, breakdownGem, true, ()=>
                    {
                        this.StartCoroutine( this.BreakdownGemDialog( breakdownGem ) );
                    } );
                }
		        else
		        {
		        	// しない
		        	semaphore = false;
		        }
			} ) );
        }
        else
        {
            BrisanixForgeManager.instance.BreakdownForgingEquipment( equipmentID, materialID, breakdownGem, false, ()=>
            {
                this.StartCoroutine( this.BreakdownGemDialog( breakdownGem ) );
            } );
        }
    }

    private IEnumerator BreakdownGemDialog( int breakdownGem )
    {
        // With no gems there is nothing to show, so forging finishes and the flag is released at
        // once; otherwise both happen when the gem dialog answers.
        if( breakdownGem == 0 )
        {
			BrisanixForgeManager.instance.OnForgingFinished();
			semaphore = false;
            yield break;
        }

		var dialog		= new BrisanixForge_GemDialog( breakdownGem );
		StartCoroutine( DialogManager.instance.Exec( dialog, false, (string btn)=>{
			semaphore = false;
		    BrisanixForgeManager.instance.OnForgingFinished();
        } ) );
    }

    private void OnGetButtonClicked()
    {
		var player			= (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
		// Taking is refused when the bag is full. For example, with 40 items and max_bag_num 40,
		// 41 > 40 leads to the error dialog instead of a request.
		if( player.brisanixEquipments.Count + 1 > player.max_bag_num )
		{
			StartCoroutine( WaitGetErrorDialog() );
		}
		else
		{
	        // The request names the current unit and the clock time as a uint. On success, the
	        // response is added to the player's equipment, recorded as new, flagged as acquired,
	        // and forging is finished.
	        UserForgesGet.Request request   = new UserForgesGet.Request();
	        request.unit_id                 = BrisanixForgeManager.instance.currentUnitID;
	        request.time                    = ( uint )Clock.instance.GetTime();

	        BrisanixServiceManager.service.gsConnection.UserForgesGet( request, (response,err)=>{
	            if( err == AsyncRequestError.None )
	            {
	                player.brisanixEquipments.AddForgeItem( response );
	                
	                StoredNewEquipments.AddEquipment( response.id );
	                BrisanixForgeManager.instance.SetAcquiredFlag( response.mst_equipment_id );
	                BrisanixForgeManager.instance.OnForgingFinished();
	            }
				// The flag is released whether the request succeeded or failed, so the player can
				// try again after an error.
				semaphore = false;
	        } );
		}
    }

	IEnumerator WaitGetErrorDialog()
	{
		var dialog		= new BrisanixForge_GetErrorDialog();
		// The flag is released as soon as the dialog answers. Arrange opens My Page and closes the
		// forging pages, expansion runs the bag extension and ignores its result, and any other
		// button only dismisses.
		yield return StartCoroutine( DialogManager.instance.Exec( dialog, false, (string btn)=>{
			semaphore = false;
			switch ( btn )
			{
			case "ArrangeButton":
				// 配置ページへ
				SingletonMonoBehaviour<MyPageController>.instance.Open();
				SingletonMonoBehaviour<BrisanixForgeManager>.instance.CloseForgingPages();
				break;
			case "ExpansionButton":
				// 拡張系処理
				StartCoroutine(
					ExtendBagProcess.instance.Exec(
						( ExtendBagProcess.Result result ) =>
						{
							// 特に何もしない
						}
					)
				);
				break;
			}
        } ) );
	}

    // Page Interface
    public override void Undo()
    {
        // 前へ
        if( null == SingletonMonoBehaviour< BrisanixForge_ForgingBasePage >.instance )
        {
            return;
        }

        // Undo is passed to the forging base page, which broadcasts Close through the forge root;
        // without a base page instance nothing happens.
        SingletonMonoBehaviour< BrisanixForge_ForgingBasePage >.instance.Undo();
    }

}
