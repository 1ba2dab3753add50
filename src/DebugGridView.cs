/*
 * Keeps a renderer over the floor the local player stands on, and shows or hides it from the
 * battle controller's gridView flag. Awake queues its own game object for destruction.
 */
using UnityEngine;

public class DebugGridView : MonoBehaviour
{
	private BattleSceneCtrl		battlesceneCtrlCache;
	private int					oldFloorID;
	private bool				oldVisibleFlag;
	private Renderer renderer;
	private int					roomX;
	private int					roomZ;


	void Awake()
	{
		Destroy( gameObject );
	}

	void Start()
	{
		battlesceneCtrlCache = BattleSceneCtrl.instance;

		// Halving 32 gives 16 on each axis, which offsets the position from the floor's stored
		// pos. For example, pos (100, 0, 64) gives (116, 0.001, 80), just above ground.
		roomX = 32;
		roomZ = 32;
		roomX /= 2;
		roomZ /= 2;

		renderer.enabled = false;
		oldVisibleFlag = false;
	}

	void Update()
	{
		if( battlesceneCtrlCache.myPlayerCtrl != null ){
			int floorID = battlesceneCtrlCache.myPlayerCtrl.onFloor;
			if( oldFloorID != floorID ){ //更新
				UpdatePos( floorID );
				oldFloorID = floorID;
			}
		}

		bool gridView = battlesceneCtrlCache.gridView;
		if( gridView != oldVisibleFlag ){
			renderer.enabled = gridView;
			oldVisibleFlag = gridView;
		}
	}

	private void UpdatePos( int floorID )
	{
		if( battlesceneCtrlCache.floorMap.battleFloorInfo.ContainsKey( floorID ) ){
			Vector3 pos = battlesceneCtrlCache.floorMap.battleFloorInfo[floorID].pos;
			transform.position = new Vector3( pos.x + roomX, 0.001f, pos.z + roomZ );
		}
	}
}
