/*
 * Shows a few live flags of either the local player or an enemy near it, with a state button
 * switching between the two pages. The TargetEnemy page resolves the player's attack target, or
 * failing that its nearest enemy, to an ActorCtrl and caches it in targetEnemyCtrl. ChangeState
 * clears that cache whenever the page changes. While there is no local player, nothing past the
 * two buttons is drawn.
 */
using UnityEngine;


/// <summary>
/// プレイヤーのパラメータチェッカー
/// </summary>
public class DebugPlayerParamChecker : MonoBehaviour
{
	private enum DebugState
	{
		Player = 0,
		TargetEnemy,

		/// <summary>
		/// A count of pages, not a page; ChangeState wraps back to Player on reaching it.
		/// </summary>
		Num,
	}

	private const string windowName = "ParamCheckerChan";
	private const int buttonWidth = 60;
	private const int buttonHeight = 30;
	
	[System.NonSerialized]
	public bool isEnabled;
	
	private Rect statsRect;
	private GUIStyle style = new GUIStyle();

	//全体設定
	private int fontSize = 17;
	private float windowWidth = Screen.width / 2;
	private float windowHeight = Screen.height;
	
	private int windowId = 4;

	//パラメータ状態
	private DebugState state = DebugState.Player;
	//対象の敵
	private ActorCtrl targetEnemyCtrl;
	private Vector2 scrollPos = Vector2.zero;

	public static DebugPlayerParamChecker instance = null;
	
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
		
		style.normal = enemyTextColor;//文字色
		style.fontSize = fontSize;//文字サイズ
	}
	
	public void TrafficStatsWindow(int windowID) {

		if( GUILayout.Button("Close", GUILayout.Width( buttonWidth ),GUILayout.Height(buttonHeight) ) ) {
			isEnabled = !isEnabled;
		}

		if( GUILayout.Button("State : " + state.ToString(), GUILayout.Width( 120 ),GUILayout.Height(buttonHeight) ) ) {
			ChangeState();
		}
		
		if( BattleSceneCtrl.instance.myPlayerCtrl != null ){
			
			// Both scrollbars are always shown.
			scrollPos = GUILayout.BeginScrollView( scrollPos, true, true );

			switch( state ){

			case DebugState.Player:
				GUILayout.Label( string.Format("isSkillUsing = {0}",BattleSceneCtrl.instance.myPlayerCtrl.arm.IsSkillUsing()) );
				GUILayout.Label( string.Format("damageStage = {0}",BattleSceneCtrl.instance.myPlayerCtrl.status.damageStage) );
				GUILayout.Label( string.Format("died = {0}",BattleSceneCtrl.instance.myPlayerCtrl.status.died) );
				GUILayout.Label( string.Format("is _resurrectionFlag = {0}",BattleSceneCtrl.instance.myPlayerCtrl.status._resurrectionFlag) );

				break;
					
			case DebugState.TargetEnemy:

				if( BattleSceneCtrl.instance.myPlayerCtrl.attackTarget != null ){

					// Once resolved, the cached enemy is kept even if the attack target changes,
					// until the state button clears it. If GetComponent finds no ActorCtrl, the
					// lookup is retried on the next draw.
					if( targetEnemyCtrl == null ){
						targetEnemyCtrl = BattleSceneCtrl.instance.myPlayerCtrl.attackTarget.GetComponent<ActorCtrl>();
					}

					if( targetEnemyCtrl != null ){
						GUILayout.Label( string.Format("isDied = {0}",targetEnemyCtrl.status.died) );
						GUILayout.Label( string.Format("hp = {0}",targetEnemyCtrl.status._HP) );
						GUILayout.Label( string.Format("state = {0}",targetEnemyCtrl.GetState()) );
						GUILayout.Label( string.Format("is _resurrectionFlag = {0}",targetEnemyCtrl.status._resurrectionFlag) );

					}

				}else if( BattleSceneCtrl.instance.myPlayerCtrl.nearestEnemy != null ){
					
					// The nearest enemy is used only when there is no attack target, with the same
					// caching.
					if( targetEnemyCtrl == null ){
						targetEnemyCtrl = BattleSceneCtrl.instance.myPlayerCtrl.nearestEnemy.GetComponent<ActorCtrl>();
					}
					
					if( targetEnemyCtrl != null ){
						GUILayout.Label( string.Format("isDied = {0}",targetEnemyCtrl.status.died) );
						GUILayout.Label( string.Format("hp = {0}",targetEnemyCtrl.status._HP) );
						GUILayout.Label( string.Format("state = {0}",targetEnemyCtrl.GetState()) );
						GUILayout.Label( string.Format("is _resurrectionFlag = {0}",targetEnemyCtrl.status._resurrectionFlag) );
						
					}
				}

				break;

			}
			
			GUILayout.EndScrollView();
		}
		
		GUI.FocusWindow( windowId );
		
	}

	private void ChangeState()
	{
		// Cycles Player to TargetEnemy and back: incrementing from TargetEnemy reaches Num, which
		// the check below wraps to Player.
		state ++;
		
		targetEnemyCtrl = null;

		if( (int)state >= (int)DebugState.Num ){
			state = DebugState.Player;
		}
	}
}
