/*
 * Plays the end of a forging run. When opened, it starts a coroutine that locks input, shows the
 * created-equipment dialog, settles forge-related quests, then opens the equipment-ability page
 * and keeps input locked until that page closes. The forged item comes from the forge manager's
 * current forging description, read once per run. Undo is passed to the forging base page, which
 * closes every page under the forge root.
 */
using UnityEngine;
using System.Collections;
using TALDAREN;
using GameServer.Protocol;
using Brisanix;

// 鍛冶行動
public class BrisanixForge_ForgingAnimationPage : PageControllerBase < BrisanixForge_ForgingAnimationPage >
{
	// 処理終了時にpageObjectを非アクティブにせず、action関数だけ発火するように変更
	public System.Action closeCallback;
    public override void Open()
    {
        base.Open();

		StartCoroutine( Run() );
    }

    protected override void CloseCommon()
    {
        base.CloseCommon();
    }

	public override void ClickButton( UIButton uiButton )
	{
	}

	/// <summary>
	/// Input stays disabled for the whole run. The back button and GUI interaction are released
	/// before the equipment page opens so that page can be used, while the input handle is released
	/// only after that page closes. Both handles start at -1 and are replaced by the handles the
	/// disable calls return.
	/// </summary>
	private IEnumerator Run()
	{
		int disableInputhandle 		= -1;
		int disableGUIInteractionHandle	= -1;

		// AndroidBackButton無効
		AndroidBackButtonController.isAvailable = false;

		// 入力無効
		disableInputhandle = BrisanixGameSystemManager.instance.DisableInput( -1 );

		var desc = SingletonMonoBehaviour<BrisanixForgeManager>.instance.GetForgingItemDesc();

		// アイテム表示ダイアログ (鍛冶結果ダイアログ) 表示
		var dialog		= new BrisanixForge_ForgingCreatedEquipmentDialog( desc.equipmentID );
		// Exec is awaited, so the quest checks below start only after this dialog answers. Its
		// callback runs closeCallback and takes the GUI-interaction lock that is released once the
		// equipment page is open.
		yield return StartCoroutine( DialogManager.instance.Exec( dialog, false, (string btn)=>{
			if ( null != closeCallback )
			{
				closeCallback();
			}
			// 入力無効
			disableGUIInteractionHandle 	= BrisanixGameSystemManager.instance.DisableGUIInteraction( -1 );
		}));

		// クエスト完了処理
		yield return StartCoroutine( CallQuest( desc ) );

		// ほんの少し待つ
		yield return new WaitForSeconds( 0.5f );

		// 装備能力ページ表示
		SingletonMonoBehaviour<BrisanixForge_ForgingGetEquipmentPage>.instance.Open();

		// AndroidBackButton のみ再有効化
		AndroidBackButtonController.isAvailable = true;

		// GUI操作再有効化
		BrisanixGameSystemManager.instance.EnableGUIInteraction( disableGUIInteractionHandle );

		// 装備能力ページが閉じるのを待つ
		while( true == SingletonMonoBehaviour<BrisanixForge_ForgingGetEquipmentPage>.instance.isOpen )
		{
			yield return null;
		}

		// 入力再有効化
		BrisanixGameSystemManager.instance.EnableInput( disableInputhandle );
	}

	public override void Undo()
	{
		if( null == SingletonMonoBehaviour<BrisanixForge_ForgingBasePage>.instance )
		{
			return;
		}

		SingletonMonoBehaviour<BrisanixForge_ForgingBasePage>.instance.Undo();
	}

	// クエスト完了処理
	private IEnumerator CallQuest( ForgingItemDesc forgingItem )
	{
		// Each quest check is awaited in turn. For example, an accessory forged with two bonus
		// params runs the tier quest, then the accessory quest, then the bonus quest. A missing
		// description or quest manager skips all three.
		if( forgingItem == null )
		{
			yield break;
		}

		BrisanixQuestManager qm = SingletonMonoBehaviour< BrisanixQuestManager >.instance;
		if ( null == qm )
		{
			yield break;
		}

		// Without master data for the equipment, the tier and accessory checks are skipped, but
		// the bonus check still runs.
		EquipmentDescMaster equipmentInfo = Worker.WorkerMasterData.instance.GetEquipmentInfo( forgingItem.equipmentID );
		if ( equipmentInfo != null )
		{
			 yield return StartCoroutine( qm.CheckClearQuestCoroutine( qm.GetCompleteID_QuestType013( equipmentInfo.tier) ) );
		}
		//鍛冶で作成した装備がアクセサリーだった場合、アクセサリー作成のクエストも完了させる
		if ( equipmentInfo != null && equipmentInfo.largeCategory == BrisanixEquipmentLargeCategory.Accessory )
		{
			 yield return StartCoroutine( qm.CheckClearQuestCoroutine( qm.GetCompleteID_QuestType014() ) );
		}

		//鍛冶にボーナス値が付いていた場合、ボーナス値付き鍛冶クエストも完了させる
		if( forgingItem.bonusParams != null && 0 < forgingItem.bonusParams.Length )
		{
			yield return StartCoroutine( qm.CheckClearQuestCoroutine( qm.GetCompleteID_QuestType015() ) );
		}
	}
}
