/*
 * Builds a debug page with one button per battle floor in the scene's floor map, labelled with the
 * floor ID and bound to that floor's GameObject. After sizing, the constructor switches the camera
 * to a floor view when the operator and its qvc exist. OnBackInvisible switches it back to the
 * battle view. Clicking a floor makes qvc look at that object and stores its local position as the
 * enemy generate position.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

// デバッグページ：フロアのバトル背景位置選択画面.
public class DebugBattlePageFloor : DebugBattlePageBase
{
	 //==============================
	 //　メンバ変数.
	 //==============================
	 /** 選択ボタン一覧. */
	 private List<DebugButtomEventListener<GameObject>> m_DebugButtons = new List<DebugButtomEventListener<GameObject>>();

	 //==============================
	 // 初期化(終了含む).
	 //==============================
     /** コンストラクタ.
     */
     public DebugBattlePageFloor() :
		 base
		 (
			 "DebugBattlePageScrollCommon.prefab"	// スクロールプレハブ.
		 )
	 {
		 // ボタン配列クリア(終了化)
		 this.m_DebugButtons.ForEach( btn => {
			 if( btn != null ) {
				 btn.Dispose();
			 }
		 } );
		 this.m_DebugButtons.Clear();

		 // 引数チェック.
		 var instance = BattleSceneCtrl.instance;
		if( null == instance ) {
			// The page cannot be built outside a battle scene.
			throw new System.NullReferenceException();
		}
		BattleFloorMap floorMap = instance.floorMap;	// フロアマップ.
		if( null == floorMap.battleFloorInfo ) {
		    throw new System.NullReferenceException();
		}

		// ボタンを作成.
		foreach( var kvp in floorMap.battleFloorInfo ) {
			// For example, key 3 gives "Floor ID = 3", and the listener carries that floor's obj.
			var btn = this.behaviour.AddButton( "Floor ID = " + kvp.Key );
			this.m_DebugButtons.Add(
				new DebugButtomEventListener<GameObject>( btn, kvp.Value.obj ) );
		}

		 // ボタンイベント設定	
		 this.m_DebugButtons.ForEach(
			 btn => {
				 btn.callbacks.Add( this.OnClick );
		 } );

		 // サイズ設定.
		 if( null == this.behaviour.panelRect ) {
			// Returning here also skips the floor-camera switch below.
			return;
		 }
		 // Width is fixed at 300 and the current height is kept.
		 this.behaviour.panelRect.sizeDelta = new Vector3(
			 300,
			 this.behaviour.panelRect.sizeDelta.y
		 );

		if( null == DebugBattleCheckOperator.instance     ) { return; }
		// The camera is switched only when both the operator and its qvc exist.
		if( null == DebugBattleCheckOperator.instance.qvc ) { return; }
		DebugBattlePageCameraSettings.SetCameraAsFloor(
			DebugBattleCheckOperator.instance.camera,
			DebugBattleCheckOperator.instance.qvc
		);
	}

	 //==============================
	 // プロパティ取得.
	 //==============================
	 /** ページ名取得.
	  */
	 public override string GetName()
	 {
		return "フロア選択画面.";
	 }

	 /** ページが非表示になったときにコールバック.
		*/
	 protected override void OnBackInvisible()
	 {
		// インスタンスが無い? 終了.
		if( null == DebugBattleCheckOperator.instance )
			return;

		// カメラ制御が無い? 終了.
		if( null == DebugBattleCheckOperator.instance.qvc )
			return;

		// Restores the battle camera that the constructor replaced with the floor view.
		DebugBattlePageCameraSettings.SetCameraAsBattle(
			DebugBattleCheckOperator.instance.camera,
			DebugBattleCheckOperator.instance.qvc
		);
	}
	 //==============================
	 // 以下イベント.
	 //==============================
	 /** クリックイベント.
	 * @param obj 選択されたフロアのオブジェクト.
	 */
	 public void OnClick( GameObject obj )
	 {
		 // A floor entry without an object is ignored.
		 if( null == obj ) {
			return;
		 }

		// インスタンスが無い? 終了.
		if( null == DebugBattleCheckOperator.instance ) {
			return;
		}

		// 注視対象と生成位置を設定.
		DebugBattleCheckOperator.instance.qvc.SetLookTarget( obj.transform );
		// The position is localPosition, relative to the floor object's parent, not a world
		// position.
		DebugBattleCheckOperator.instance.generatePosition = obj.transform.localPosition;
	}

}
