/*
 * Records per-hit damage breakdowns as preformatted strings and shows them one record at a time in
 * an IMGUI panel. Setup appends a full record and SetupLocal patches fields of the newest one, but
 * both act only while recording mode is on. The list keeps at most memoryLimit entries and drops
 * the oldest first. TrafficStatsWindow draws the close and record-toggle buttons, the current
 * record through UpdateText, a page counter and the paging buttons. All of these share
 * visibleCurrentIndex as a 1-based page number, where 0 or any value past the list shows the usage
 * memo instead.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// ダメージチェッカー
/// </summary>
public class DebugDamageValueChecker : MonoBehaviour
{
	/// <summary>
	/// One recorded hit. Every field holds the ToString result of a value passed to Setup or
	/// SetupLocal, so the panel prints it without further formatting.
	/// </summary>
	public class DebugDamageValue
	{
		public string attackerName;
		public string defenderName;
		
		public string baseDamage;
		public string comboDamage;
		public string attributeDamage;
		public string criticalDamage;
		public string lastDamage;

		public string hit;
		public string condition;
		public string critical;

		public string hp;
	}
	
	
	private const string windowName = "DamageCheckerChan";
	

	//全体設定
	private int fontSize = 17;
	/// <summary>
	/// Window size is read from Screen once in Awake, so later
	/// resolution changes are not reflected.
	/// </summary>
	private float windowWidth;
	private float windowHeight;
	
	private int windowId = 1;
	
	[System.NonSerialized]
	public int damage;
	[System.NonSerialized]
	public bool isEnabled;

	/// <summary>
	/// Window rectangle built in Awake; Start derives every button position from its width and
	/// height.
	/// </summary>
	private Rect statsRect;

	private List<DebugDamageValue> damageList = new List<DebugDamageValue>();
	/// <summary>
	/// Page number into damageList, 1-based: page n shows damageList[n - 1], and 0 shows the memo.
	/// </summary>
	private int visibleCurrentIndex;
	

	//記録するメモリの上限
	private int memoryLimit = 10;
	//ダメージ記憶モードONOFF
	private bool isMemory;

	/// <summary>
	/// Yellow style, used by AddLabel for infotype 0.
	/// </summary>
	private GUIStyle enemyInfo = new GUIStyle() ;
	/// <summary>
	/// White style, used for infotype 1, which every AddLabel call here passes.
	/// </summary>
	private GUIStyle damageInfo = new GUIStyle() ;

	private int buttonWidth = 100;
	private int buttonHeight = 30;

	private Rect closeButtonPosRect;
	private Rect prevButtonPosRect;
	private Rect nextButtonPosRect;
	private Rect indexPosRect;
	
	public static DebugDamageValueChecker instance = null;
	
	void Awake()
	{
		// Keeps the first instance as the static singleton. Later instances destroy only this
		// component, and since Destroy is deferred, the rest of Awake still runs for them.
		if( instance == null ){
			instance = this;
		}
		else{
			Destroy(this);
		}

		// Example: on a 1920x1080 screen the window is about 1066.7 wide and 1080 high. Since the
		// height equals the screen height, the rectangle's top sits at y 0.
		windowWidth = Screen.width / 1.8f;
		windowHeight = Screen.height;

		statsRect = new Rect( 0, Screen.height - windowHeight, windowWidth, windowHeight );
		
	}

	void Start()
	{
		GUIStyleState enemyTextColor = new GUIStyleState();
		enemyTextColor.textColor = Color.yellow;
		GUIStyleState damageTextColor = new GUIStyleState();
		damageTextColor.textColor = Color.white;
		
		enemyInfo.normal = enemyTextColor;//文字色
		enemyInfo.fontSize = fontSize;//文字サイズ
		enemyInfo.richText = true;
		damageInfo.normal = damageTextColor;//文字色
		damageInfo.fontSize = fontSize;//文字サイズ
		damageInfo.richText = true;
		
		// Starts on the memo page. With a window 1066 wide after the int casts below, the <<
		// button sits at x 433 and >> at x 633. That leaves the 100-wide gap from x 533 where the
		// page counter is drawn, and both buttons sit 30 above the bottom edge.
		visibleCurrentIndex = 0;
		
		// Sets the static GUI background colour to opaque black, which stays in effect for all GUI
		// drawn afterward.
		GUI.backgroundColor = new Color(0, 0, 0, 1);

		//閉じるボタンを右上に表示
		closeButtonPosRect = new Rect ((int)statsRect.width - buttonWidth, 0, buttonWidth, buttonHeight);

		//前へボタンを下中央に表示
		prevButtonPosRect = new Rect ((int)statsRect.width / 2 - buttonWidth, (int)statsRect.height - buttonHeight, buttonWidth, buttonHeight);

		//次へボタンを下中央に表示(確実に前へボタンより右になるように表示)
		nextButtonPosRect = new Rect ((int)statsRect.width / 2 + buttonWidth, (int)statsRect.height - buttonHeight, buttonWidth, buttonHeight);

		//インデックスの表示位置
		indexPosRect = new Rect ((int)statsRect.width / 2, (int)prevButtonPosRect.y + prevButtonPosRect.height / 2f, 100f, 100f);
	}
	
	/// <summary>
	/// Draws one frame of the panel. The focus call at the end uses the windowId field (1) rather
	/// than the windowID argument.
	/// </summary>
	public void TrafficStatsWindow(int windowID) {

		//閉じるボタンの表示
		GUILayout.BeginArea(closeButtonPosRect);
		
		GUI.contentColor = Color.white;
		
		// Toggles isEnabled, so pressing Close while the panel shows with isEnabled true sets it
		// false.
		if( GUILayout.Button("Close", GUILayout.Width( buttonWidth ),GUILayout.Height(buttonHeight) ) ) {
			isEnabled = !isEnabled;
		}


		// Yellow text applies to the record toggle drawn next; white is restored before the record
		// text.
		GUI.contentColor = Color.yellow;
		
		GUILayout.EndArea();

		//文字列
		string memoryButtonStr = string.Empty;
		// The label names the action the button will take: stop while recording, start otherwise.
		if (isMemory) {

			memoryButtonStr = "記録を停止";
				
		} else {

			memoryButtonStr = "記録を開始";

		}

		//記憶ボタン
		if( GUILayout.Button(memoryButtonStr, GUILayout.Width( buttonWidth ),GUILayout.Height(buttonHeight) ) ) {
			// Turning recording off keeps the existing records; Setup and SetupLocal just stop
			// changing them.
			isMemory = !isMemory;
		}

		GUI.contentColor = Color.white;

		//INFOを更新
		UpdateText();

		//インデックス数表示
		GUILayout.BeginArea (indexPosRect);
		// Shows page/total, e.g. "3/10"; on the memo page it reads "0/n".
		AddLabel (string.Format ("{0:0}/{1:0}", visibleCurrentIndex, damageList.Count), 1);
		GUILayout.EndArea();

		//ここからページ送りボタンを横に並べる
		GUILayout.BeginHorizontal();
		//前へボタン
		GUILayout.BeginArea(prevButtonPosRect);
		bool prevButtonPushed = GUILayout.Button("<<", GUILayout.Width( buttonWidth ),GUILayout.Height(buttonHeight) );
		if (prevButtonPushed) {
			
			// At 0 the index stays 0, and at 1 it also stays 1, so paging back stops at the oldest
			// record and never returns to the memo page.
			if( visibleCurrentIndex <= 0 ){
				visibleCurrentIndex = 0;
			}
			else if( visibleCurrentIndex > 1 ){
				visibleCurrentIndex--;
			}
		}
		GUILayout.EndArea();

		//次へボタン
		GUILayout.BeginArea(nextButtonPosRect);
		bool nextButtonPushed = GUILayout.Button(">>",GUILayout.Width( buttonWidth ),GUILayout.Height(buttonHeight) );
		if (nextButtonPushed) {

			// Clamped to Count, so the last page is the newest record. With an empty list, 0 + 1
			// is clamped back to 0.
			visibleCurrentIndex ++;
			if( visibleCurrentIndex > damageList.Count ){
				visibleCurrentIndex = damageList.Count;
			}
		}
		GUILayout.EndArea();
		
		GUILayout.EndHorizontal();
		// Brings window 1 to the front on every draw.
		GUI.FocusWindow( windowId );
		
	}

	//情報を記録
	public void Setup (object[] values)
	{
		// Does nothing unless recording mode is on. values must hold at least 11 non-null entries
		// in the fixed order below, or the indexing or ToString throws.
		if (isMemory) {

			// Keeps at most memoryLimit records: with 10 stored, the oldest is removed before the
			// new one is added, so the count stays 10.
			if (damageList.Count >= memoryLimit) {
				
				damageList.RemoveAt (0);
			}

			//攻撃者情報
			var data = new DebugDamageValue ();
			data.attackerName = values[0].ToString();
			data.defenderName = values[1].ToString();

			data.baseDamage = values[2].ToString();
			data.comboDamage = values[3].ToString();
			data.attributeDamage = values[4].ToString();
			data.criticalDamage = values[5].ToString();
			data.lastDamage = values[6].ToString();

			data.hit = values[7].ToString();
			data.condition = values[8].ToString();
			data.critical = values[9].ToString();

			data.hp = values[10].ToString();

			// Appends at the end. The view then jumps to the newest record, replacing whatever
			// page was being viewed.
			damageList.Add (data);

			//記録をしてるときはインデックスを現在値に
			visibleCurrentIndex = damageList.Count;
			
		}
	}


	//最新の記録の項目を個別に更新
	public void SetupLocal (string name,object values)
	{
		//記録モードのみこの経路を使う
		if (isMemory) {
			
			// Edits the newest record, so at least one record must exist; with an empty list the
			// index is -1 and the indexer throws. A name that matches no case changes nothing.
			int index = damageList.Count - 1;
			
			switch( name ){
				
			case "attackerName":
				damageList[index].attackerName = values.ToString();
				break;
				
			case "defenderName":
				damageList[index].defenderName = values.ToString();
				break;
				
			case "baseDamage":
				damageList[index].baseDamage = values.ToString();
				break;
				
			case "comboDamage":
				damageList[index].comboDamage = values.ToString();
				break;
				
			case "attributeDamage":
				damageList[index].attributeDamage = values.ToString();
				break;
				
			case "criticalDamage":
				damageList[index].criticalDamage = values.ToString();
				break;
				
			case "lastDamage":
				damageList[index].lastDamage = values.ToString();
				break;
				
			case "hit":
				damageList[index].hit = values.ToString();
				break;
				
			case "condition":
				damageList[index].condition = values.ToString();
				break;
				
			case "critical":
				damageList[index].critical = values.ToString();
				break;
				
			case "hp":
				damageList[index].hp = values.ToString();
				break;
			}
			
		}
	}
	
	//フォーマット
	private void UpdateText()
	{
		// Valid pages are 1 through Count; 0 or anything larger shows the memo text instead.
		if (visibleCurrentIndex > 0 && visibleCurrentIndex <= damageList.Count) {

			//対象者ステップ
			string targetInfo = "<color=lime>++++対象者++++</color>";
			
			//ベースダメージステップ
			string baseDamageInfoStr = string.Format("<color=lime>++++ベースダメージ計算++++</color>");

			//コンボチャンスステップ
			string comboDamageInfoStr = string.Format("<color=lime>++++コンボダメージ計算++++</color>");

			//属性ダメージ増減ステップ
			string attributeDamageInfoStr = string.Format("<color=lime>++++属性ダメージ計算++++</color>");

			//クリティカル計算ステップ
			string criticalOccurInfoStr = string.Format("<color=lime>++++クリティカル発生計算++++</color>");
			
			//クリティカルダメージステップ
			string criticalDamageInfoStr = string.Format("<color=lime>++++クリティカルダメージ計算++++</color>");
			
			//最終的なダメージステップ
			string finalDamageInfoStr = string.Format("<color=lime>++++最終的なダメージ計算++++</color>");
			
			//命中成功ステップ
			string hitRateInfoStr = string.Format("<color=lime>++++命中率++++</color>");

			//命中成功(状態異常)ステップ
			string hitRateConditionInfoStr = string.Format("<color=lime>++++命中率：状態異常++++</color>");
			
			//HP情報
			string hpInfoStr = string.Format("<color=lime>++++残りHP++++</color>");

			// Converts the 1-based page to a list index, e.g. page 3 of 10 shows damageList[2].
			int index = visibleCurrentIndex - 1;
			
			AddLabel (targetInfo, 1);
			AddLabel (damageList [index].attackerName + "=>" + damageList [index].defenderName, 1);
			
			AddLabel (baseDamageInfoStr, 1);
			AddLabel (damageList [index].baseDamage, 1);

			AddLabel (comboDamageInfoStr, 1);
			AddLabel (damageList [index].comboDamage, 1);

			AddLabel (attributeDamageInfoStr, 1);
			AddLabel (damageList [index].attributeDamage, 1);
			
			// Headings are paired with values in display order, which differs from field order.
			// The critical occurrence value comes before critical damage, and hit and condition
			// come after the final damage.
			AddLabel (criticalOccurInfoStr, 1);
			AddLabel (damageList [index].critical, 1);
			
			AddLabel (criticalDamageInfoStr, 1);
			AddLabel (damageList [index].criticalDamage, 1);
			
			AddLabel (finalDamageInfoStr, 1);
			AddLabel (damageList [index].lastDamage, 1);
			
			AddLabel (hitRateInfoStr, 1);	
			AddLabel (damageList [index].hit, 1);
			
			AddLabel (hitRateConditionInfoStr, 1);
			AddLabel (damageList [index].condition, 1);
			
			AddLabel (hpInfoStr, 1);
			AddLabel (damageList [index].hp, 1);
			
		} else {

			
			//MEMO
			string memo = "<color=magenta>MEMO</color>";
			//メモ1
			string set = "<color=magenta>ダメージ記憶のチェックをいれる ・・・　ダメージ記憶を開始します</color>" ;
			//メモ2
			string reset = "<color=magenta>ダメージ記憶のチェックをはずす ・・・　ダメージ記憶を停止します</color>" ;
			
			//状態異常の注意
			string conditionC = "<color=red>※注１※状態異常計算で２つ以上の状態異常を同時にかけることは想定されていません(枠の都合上)</color>" ;
			string conditionC2 = "<color=red>もし同時にかけた場合は最後の計算結果が出ます</color>" ;
			//リプレイ用
			string replayDamageC = "<color=red>※注２※リプレイでは正しく動作しないと思います</color>" ;
			
			// The memo page is drawn whenever no valid record page is selected.
			AddLabel (memo, 1);
			AddLabel (set, 1);
			AddLabel (reset, 1);
			AddLabel (conditionC, 1);
			AddLabel (conditionC2, 1);
			AddLabel (replayDamageC, 1);

		}
	}

	//情報をラベルで表示
	//infotypeで文字の色を分ける
	private void AddLabel( string text , int infotype )
	{
		
		// infotype selects the style: 0 is yellow and 1 is white. Any other value draws nothing.
		if( infotype == 0 ){

			GUILayout.Label(text,enemyInfo);

		}
		else if( infotype == 1 ){

			GUILayout.Label(text,damageInfo);
		}
	}
}
