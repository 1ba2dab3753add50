/*
 * Lists every condition slot of the local player's status in a scroll view, pairing slot i of
 * conditionCtrl with name i of a fixed table. Slots with active entries show each entry's effect
 * and remaining time in yellow. Empty slots show None in white.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// プレイヤー状態異常チェッカー
/// </summary>
public class DebugPlayerConditionChecker : MonoBehaviour
{
	public class ConditionInfo
	{
		public string effect;
		public string time;
	}
	
	
	private const string windowName = "ConditionCheckerChan";
	
	private const int buttonWidth = 60;
	private const int buttonHeight = 30;
	
	//全体設定
	private int fontSize = 17;
	/// <summary>
	/// Screen.width is an int, so this halves with integer division, e.g. 1921 becomes 960.
	/// </summary>
	private float windowWidth = Screen.width / 2;
	private float windowHeight = Screen.height;
	private int windowId = 3;
	
	[System.NonSerialized]
	public bool isEnabled;
	
	private Rect statsRect;
	
	private GUIStyle style = new GUIStyle();
	private GUIStyle specialStyle = new GUIStyle();
	
	private Vector2 scrollPos = Vector2.zero;
	
	/// <summary>
	/// Indexed in parallel with conditionCtrl, so it must have at least as many entries (29) as the
	/// player has condition slots, or the lookup throws.
	/// </summary>
	private string[] conditionNameList = new string[]
	{
		"混乱",
		"麻痺",
		"暗闇",
		"毒",
		"ヘイトアップ",
		"攻撃力ダウン",
		"防御力ダウン",
		"移動速度ダウン",
		"スキル使用不可",
		"状態異常耐性値ダウン",
		"攻撃力アップ",
		"防御力アップ",
		"移動速度アップ",
		"属性値アップ",
		"回避率アップ",
		"状態異常無効",
		"トラップ無効",
		"ノックバック無効",
		"一定ダメージ無効",
		"リフレクション",
		"カウンター",
		"コンボダメージアップ",
		"クリティカル率アップ",
		"クリティカルダメージアップ",
		"HPオート回復",
		"MPオート回復",
		"被ダメージ攻撃力アップ",
		"与ダメージHP回復",
		"気絶",
	};
	
	public static DebugPlayerConditionChecker instance = null;
	
	void Awake()
	{
		if( instance == null ){
			instance = this;
		}
		else{
			Destroy(this);
		}
		
		statsRect = new Rect( 0, Screen.height - windowHeight,  windowWidth, windowHeight );
		
	}
	
	void Start()
	{
		GUIStyleState enemyTextColor = new GUIStyleState();
		enemyTextColor.textColor = Color.white;
		
		GUIStyleState damageTextColor = new GUIStyleState();
		damageTextColor.textColor = Color.yellow;
		
		// style (white) marks slots with no condition; specialStyle (yellow) marks active ones.
		style.normal = enemyTextColor;//文字色
		style.fontSize = fontSize;//文字サイズ
		specialStyle.normal = damageTextColor;//文字色
		specialStyle.fontSize = fontSize;//文字サイズ
	}
	
	public void TrafficStatsWindow(int windowID) {
		
		if( GUILayout.Button("Close", GUILayout.Width( buttonWidth ),GUILayout.Height(buttonHeight) ) ) {
			isEnabled = !isEnabled;
		}

		// Without a local player, only the close button is drawn.
		if( BattleSceneCtrl.instance.myPlayerCtrl != null ){

			var playerStatus = BattleSceneCtrl.instance.myPlayerCtrl.status;
		
			scrollPos = GUILayout.BeginScrollView( scrollPos, GUILayout.Width( windowWidth ), GUILayout.Height( windowHeight ) );
		
			for( int i = 0; i < playerStatus.conditionCtrl.Length; i++ ){
			
				string name = conditionNameList[i];
		
				if( playerStatus.conditionCtrl[i].Count > 0 ){
					List<ConditionInfo> infoList = new List<ConditionInfo>();
					foreach (ConditionCtrl ctrl in playerStatus.conditionCtrl[i]) {

						ConditionInfo info = new ConditionInfo ();
						// Effect is shown as a percentage and time with two decimals. For example,
						// effect 0.25 and time 3.5 give "[25%,3.50],", one bracket per entry, with
						// the trailing comma kept.
						info.effect = (ctrl.effect * 100.0f).ToString();
						info.time = string.Format("{0:f2}",ctrl.time);
						infoList.Add(info);
					}

					string showStr = string.Empty;
					foreach( ConditionInfo info in infoList ){

						showStr += "["+info.effect+"%,"+info.time+"],";
					}

				
					//見つかった状態異常をイエローで表示
					GUILayout.Label ( name + ":" + showStr, specialStyle );
				
				}
				else{

					//状態異常なしを表示
					GUILayout.Label ( name + ":None", style );
				}
			}
			
			GUILayout.EndScrollView();
		}
		
		GUI.FocusWindow( windowId );
		
	}
}
