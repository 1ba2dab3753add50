/*
 * Builds a debug page of enemy choices and starts the chosen enemy's check flow. The buttons are
 * first a fixed list of display names mapped to three-letter initials, then one per distinct raid
 * skin prefab from the master data. Choosing a normal enemy creates it at level 1 from its
 * initial, resets its generate position and pushes a confirm page for that initial. Choosing a
 * raid boss creates it at level 1 from its prefab name and pushes the raid confirm page.
 * RaidEqualityComparer makes raid skins that share a prefab collapse to one button.
 */
using System.Collections.Generic;
using System.Linq;

// デバッグページ：敵選択画面.
public class DebugBattlePageEnemySelect : DebugBattlePageBase
{
	 //==============================
	 //　メンバ変数.
	 //==============================
	 /** 選択ボタン一覧. */
	 private List<DebugButtomEventListener<string>> m_DebugButtons = new List<DebugButtomEventListener<string>>();
	 /** 敵イニシャルリスト. */
	 private Dictionary<string , string> m_EnemyInitialDic = new Dictionary<string, string>()
	 {
		 {"Behemoth", "bhm"},
		 {"Dark Bishop", "dbs"},
		 {"Dullahan", "dul"},
		 {"Gnome", "gnm"},
		 {"Imp", "imp"},
		 {"Light Dragon", "ldr"},
		 {"Lizardman", "liz"},
		 {"Minotaur", "mnt"},
		 {"Phoenix", "pnx"},
		 {"Pixie", "pxi"},
		 {"Sahagin", "sag"},
		 {"Skeleton Bommer", "sbm"},
		 {"Succubus", "scb"},
		 {"Shield Fighter", "shf"},
		 {"Siren", "srn"},
		 {"Skeleton Shooter", "ssh"},
		 {"Warwolf", "wlf"},
	 };

	 //==============================
	 // 初期化(終了含む).
	 //==============================
     /** コンストラクタ.
     */
     public DebugBattlePageEnemySelect() :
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
		
		 // ボタンを作成.
		 foreach( var kvp in m_EnemyInitialDic ) {
			 // The label is the display name, while the listener carries the initial, for example
			 // "Minotaur" → "mnt".
			 var btn = this.behaviour.AddButton( kvp.Key );
			 var eventBtn = new DebugButtomEventListener<string>( btn, kvp.Value );
			 eventBtn.callbacks.Add( this.OnClickEnemy );
			 this.m_DebugButtons.Add( eventBtn );
		 }
		 
		 // ボタンを作成.
		 var filteredRaid = Worker.WorkerMasterData.instance.raidSkinMaster.Distinct(new RaidEqualityComparer());
		 foreach( var kvp in filteredRaid ) {

			var btn = this.behaviour.AddButton( kvp.Value.name );
			// Raid buttons carry the prefab name, not an initial, and go to a separate handler.
			var eventBtn = new DebugButtomEventListener<string>( btn, kvp.Value.prefab_name );
			eventBtn.callbacks.Add(this.OnClickRaid);
			this.m_DebugButtons.Add( eventBtn );
		 }

		 // サイズ設定.
		if( null == this.behaviour.panelRect ) {
			return;
		}
		// Width is fixed at 400, wider than the other scroll pages, and the current height is
		// kept.
		this.behaviour.panelRect.sizeDelta = new UnityEngine.Vector3(
			400,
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
		 return "モンスターを選択してください.";
	 }

	 //==============================
	 // 以下イベント.
	 //==============================
	 /** モンスタークリックイベント.
	 * @param initial 敵キャラのイニシャル.
	 */
	public void OnClickEnemy( string initial )
	{
			//インスタンスが無い? 抜ける.
			if( null == DebugBattleCheckOperator.instance ){
			return;
		}
			if( null == DebugBattleCheckOperator.instance.gui ){
			return;
		}
		
			// 敵キャラ生成.
			if( !DebugBattleCheckOperator.instance.InstantiateEnemy( initial, 1 ) ) {
			// If creation fails, neither the position reset nor the confirm page happens.
			return;
		}
			
			// 生成位置初期化.
			DebugBattleCheckOperator.instance.SetEnemyGeneratePosition( initial );
		
		// 確認ページ追加.
		DebugBattleCheckOperator.instance.gui.AddPage( () => {
			// AddPage receives a factory rather than a page, and the lambda captures initial for
			// the confirm page.
			return new DebugBattlePageEnemyConfirmTop( initial );
		} );
	}

	/// <summary>
	/// Handles a raid-skin button. Unlike OnClickEnemy, it does not reset a generate position.
	/// </summary>
	public void OnClickRaid( string prefabName )
	{
			//インスタンスが無い? 抜ける.
			if( null == DebugBattleCheckOperator.instance ){
			return;
		}
			if( null == DebugBattleCheckOperator.instance.gui ){
			return;
		}
		
			// 敵キャラ生成.
			if( !DebugBattleCheckOperator.instance.InstantiateRaidBoss( prefabName, 1 ) ) {
			return;
		}
		
		// 確認ページ追加.
		DebugBattleCheckOperator.instance.gui.AddPage( () => {
			return new DebugBattlePageRaidBossConfirmTop( prefabName );
		} );
	}

	/// <summary>
	/// equality comparer (filter raid skin boss)
	/// </summary>
	class RaidEqualityComparer : IEqualityComparer<KeyValuePair<int, RaidBossSkinMaster>>
	{
		public RaidEqualityComparer() {}
		
		public bool Equals(KeyValuePair<int, RaidBossSkinMaster> kvp1, KeyValuePair<int, RaidBossSkinMaster> kvp2)
		{
			// Only prefab_name is compared. The dictionary key and every other skin field are
			// ignored.
			if (kvp1.Value.prefab_name == kvp2.Value.prefab_name)
				return true;
			
			return false;
		}
		
		public int GetHashCode(KeyValuePair<int, RaidBossSkinMaster> kvp)
		{
			// The hash comes from the same prefab_name so that it agrees with Equals, which
			// Distinct relies on.
			return kvp.Value.prefab_name.GetHashCode();
		}
	}
	
}
