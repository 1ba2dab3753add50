/*
 * Builds a scrollable debug page with one "Lv = n" button for each level entry of the monster
 * whose monster_id matches the given id, and applies the clicked level to the battle. The
 * constructor looks the monster up in the master data and throws NullReferenceException when the
 * master data, the monster master or a matching monster is missing. On a click, a current target
 * that has both EnemyCtrl and CharacterStatus is changed in place. Otherwise a new enemy is
 * created from the stored initial at that level. Unless creation fails, the enemy generate
 * position for that initial is then reset.
 */
using System;
using System.Collections.Generic;

// デバッグページ：敵Lv設定画面.
public class DebugBattlePageEnemyLvSelect : DebugBattlePageBase
{
	 //==============================
	 //　メンバ変数.
	 //==============================
	 /** 選択ボタン一覧. */
	 private List<DebugButtomEventListener<MonsterLevelInfo>> m_DebugButtons = new List<DebugButtomEventListener<MonsterLevelInfo>>();
	 /** イニシャル. */
	 private string m_MonsterInitial = null;

	 //==============================
	 // 初期化(終了含む).
	 //==============================
     /** コンストラクタ.
     *　monsterId：モンスターID.
	 * initial：イニシャル.
	 */
	 public DebugBattlePageEnemyLvSelect( int monsterId, string initial ) :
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
		 
		 // モンスターのイニシャルを保持.
		 m_MonsterInitial = initial;

		// 引数チェック.
		if( null == Worker.WorkerMasterData.instance ) {
			throw new System.NullReferenceException();
		}
		if( null == Worker.WorkerMasterData.instance.monsterMaster ) {
			throw new System.NullReferenceException();
		}

		// 指定されたIDに該当するモンスター情報
		MonsterMaster monster = null;
		// The loop never breaks, so if several entries share monster_id the last one enumerated is
		// the one used.
		foreach( var m in Worker.WorkerMasterData.instance.monsterMaster ) {
			if( m.Value.monster_id != monsterId ) {
				continue;
			}
			monster = m.Value;
		}
		
		// 該当があるかチェック.
		if( null == monster ) {
			throw new System.NullReferenceException();
		}

		// ボタンを作成.
		foreach( MonsterLevelInfo level in monster.level_info ) {
			// Buttons appear in level_info order, labelled from level.lv, for example "Lv = 5".
			var btn = this.behaviour.AddButton( "Lv = " + level.lv );
			this.m_DebugButtons.Add( new DebugButtomEventListener<MonsterLevelInfo>( btn, level ) );
		}

		// ボタンイベント設定	
		this.m_DebugButtons.ForEach(
			btn => {
				// Each listener was paired above with its own MonsterLevelInfo, and OnClick takes
				// that type.
				btn.callbacks.Add( this.OnClick );
		} );

		// サイズ設定.
		if( null == this.behaviour.panelRect ) {
			// Without a panel the buttons already exist but the width stays as the prefab set it.
			return;
		}
		// Width is fixed at 250 and the current height is kept.
		this.behaviour.panelRect.sizeDelta = new UnityEngine.Vector3(
			250,
			this.behaviour.panelRect.sizeDelta.y
		);
	}

	 //==============================
	 // プロパティ取得.
	 //==============================
	 /** ページ名取得.
	  */
	 public override string GetName()
	 {
		 return "敵Lv設定画面.";
	 }

	 //==============================
	 // 以下イベント.
	 //==============================
	 /** クリックイベント.
	 * @param level 選択されたレベル情報.
	 */
	 private void OnClick( MonsterLevelInfo level )
	 {
		// インスタンスが無い? 抜ける.
		if( null == DebugBattleCheckOperator.instance ){
			return;
		}
		if( null == DebugBattleCheckOperator.instance.gui ){
			return;
		}

		// キー文字列が無い?抜ける
		if( string.IsNullOrEmpty( this.m_MonsterInitial ) ){
			// The initial is needed both to create an enemy and to reset its position, so nothing
			// happens without it.
			return;
		}

		bool needGenerate = false;

		// ターゲットキャラがいる?
		var target = DebugBattleCheckOperator.instance.targetCharacter;
		// A target lacking either component counts as no enemy, and a fresh one is created.
		if( null != target ) {
			var enemyCtrl = target.GetComponent<EnemyCtrl>();
			var status = target.GetComponent<CharacterStatus>();

			// 敵ならレベルを設定して終了.
			if( null != enemyCtrl &&
				null != status
			) {
				// Models are switched to the new level before the status level is written.
				enemyCtrl.ChangeModels( level.lv );
				status.level = level.lv;
			} else {
				needGenerate = true;
			}

		} else {
			needGenerate = true;
		}

		// 敵キャラ生成.
		if( needGenerate ) {
			// キャラ生成に失敗:スルー
			bool isSuccess = DebugBattleCheckOperator.instance.InstantiateEnemy( this.m_MonsterInitial, level.lv );
			// A failed creation also skips the position reset below.
			if( !isSuccess ) {
				return;
			}
		}

		// 生成位置初期化.
		DebugBattleCheckOperator.instance.SetEnemyGeneratePosition( this.m_MonsterInitial );
	}
}
