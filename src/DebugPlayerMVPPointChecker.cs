/*
 * Shows the boss HP from GameInfoBrisanix in green, then one yellow "[name] => mvpPoint" line for
 * each status in playerStatusList. It ends with GUI.DragWindow, so the window can be dragged from
 * anywhere inside it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// プレイヤーのMVPポイント確認用のチェッカー
/// </summary>
public class DebugPlayerMVPPointChecker : MonoBehaviour
{
	private const string windowName = "MVPCheckerChan";
	
	//全体設定
	private int fontSize = 17;
	private float windowWidth = 200;
	private float windowHeight = 200;
	private int windowId = 2;
	
	[System.NonSerialized]
	public bool isEnabled;
	
	private Rect statsRect;
	
	private List<CharacterStatus> playerStatusList = new List<CharacterStatus>();
	
	private int playerNum;
	private bool initFlag;
	
	private GUIStyle style = new GUIStyle();
	private GUIStyle bossStyle = new GUIStyle();

	public static DebugPlayerMVPPointChecker instance = null;
	
	void Awake()
	{
		if( instance == null ){
			instance = this;
		}
		else{
			Destroy(this);
		}
		
		// Example: on a 1080-high screen the 200x200 rectangle starts at y 880, the bottom-left
		// corner.
		statsRect = new Rect( 0, Screen.height - windowHeight,  windowWidth, windowHeight );
		
	}

	void Start()
	{
		GUIStyleState enemyTextColor = new GUIStyleState();
		enemyTextColor.textColor = Color.yellow;
		
		style.normal = enemyTextColor;//文字色
		style.fontSize = fontSize;//文字サイズ

		GUIStyleState bossTextColor = new GUIStyleState();
		bossTextColor.textColor = Color.green;
		
		bossStyle.normal = bossTextColor;//文字色
		bossStyle.fontSize = fontSize;//文字サイズ
	}
	
	public void TrafficStatsWindow(int windowID) {

		//ボスのHP
		GUILayout.Label( string.Format("[BossHp => {0}]",GameInfoBrisanix.instance.bossHP), bossStyle );
		
		// Null entries are skipped, so the list may hold gaps without breaking the drawing.
		foreach( var ctrl in playerStatusList ){
			
			if( ctrl != null ){
				
				//対象者ステップ
				GUILayout.Label( string.Format("[{0}] => {1}",ctrl.name,ctrl.mvpPoint), style );
			}
		}
		
		GUI.DragWindow();
		
	}
}
