/*
 * Shows the hate value of each player status in playerStatusList as a yellow "[name] => hate"
 * line, skipping null entries. It ends with GUI.DragWindow, so the window can be dragged from
 * anywhere inside it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// プレイヤーのヘイト確認用のチェッカー
/// </summary>
public class DebugPlayerHateChecker : MonoBehaviour
{
	private const string windowName = "HateCheckerChan";
	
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

	public static DebugPlayerHateChecker instance = null;
	
	void Awake()
	{
		if( instance == null ){
			instance = this;
		}
		else{
			Destroy(this);
		}
		
		// Anchors a 200x200 rectangle to the screen's bottom-left corner, e.g. y 880 on a
		// 1080-high screen.
		statsRect = new Rect( 0, Screen.height - windowHeight,  windowWidth, windowHeight );
		
	}

	void Start()
	{
		GUIStyleState enemyTextColor = new GUIStyleState();
		enemyTextColor.textColor = Color.yellow;
		
		style.normal = enemyTextColor;//文字色
		style.fontSize = fontSize;//文字サイズ
	}
	
	public void TrafficStatsWindow(int windowID) {
		
		foreach( var ctrl in playerStatusList ){
			
			if( ctrl != null ){
				
				//対象者ステップ
				GUILayout.Label( string.Format("[{0}] => {1}",ctrl.name,ctrl.hate), style );
			}
		}
		
		GUI.DragWindow();
		
	}
}
