/*
 * Saves and restores the main camera's XZ position and the value passed to SetCameraAngle, using
 * PlayerPrefs. Save projects the camera's forward ray onto the y = 0 plane and searches the floor
 * grid. If that point lies inside a tile's radius, Save stores the controller's current position.
 * Otherwise it stores a position shifted so the camera would look at the nearest tile. Restore
 * applies the stored values to the BrisanixCameraCtrl in the scene. Reset deletes the keys.
 */
using UnityEngine;
using TALDAREN;

public static class StoredMainCameraParams
{
	private static readonly string PLAYER_PREFS_KEY_POSITION_X = "MainCamera.Position.X";
	private static readonly string PLAYER_PREFS_KEY_POSITION_Z = "MainCamera.Position.Z";
	private static readonly string PLAYER_PREFS_KEY_SIZE = "MainCamera.Size";

	public static bool Restore()
	{
		float x = PlayerPrefs.GetFloat(PLAYER_PREFS_KEY_POSITION_X, 0);
		float z = PlayerPrefs.GetFloat(PLAYER_PREFS_KEY_POSITION_Z, 0);
		float size = PlayerPrefs.GetFloat(PLAYER_PREFS_KEY_SIZE, 0);

		// PlayerPrefs returns the default 0 for a missing key, so a zero size is treated as
		// nothing saved.
		if (size == 0)
		{
			return false;
		}
		else
		{
			BrisanixCameraCtrl cameraCtrl = GameObject.FindObjectOfType<BrisanixCameraCtrl>();
			if (cameraCtrl == null)
			{
				return false;
			}

			cameraCtrl.SetCameraPositionXZ(new Vector2(x, z));
			cameraCtrl.SetCameraAngle(size);
			return true;
		}
	}

	public static bool Save()
	{
		//地形生成が終わっていない場合は保存しない
		if (SingletonMonoBehaviour<FloorManager>.isInstanciated == false)
		{
			return false;
		}
		if (SingletonMonoBehaviour<FloorManager>.instance.floorGridState == null)
		{
			return false;
		}

		BrisanixCameraCtrl cameraCtrl = GameObject.FindObjectOfType<BrisanixCameraCtrl>();
		if (cameraCtrl == null)
		{
			return false;
		}
		Camera camera = cameraCtrl.GetComponent<Camera>();
		if (camera == null)
		{
			return false;
		}

		bool hasFloor = false;
		bool isInside = false;
		// Set far away so that the first tile found is always nearer.
		Vector2 findFloorPosition = new Vector2(9999.9f, 9999.9f);
		Vector3 camForward = camera.transform.forward;
		// Scales forward so its y part cancels the camera's height. For example, a camera at y =
		// 10 with forward.y = -0.5 gets fly = 20 × forward, which ends at y = 0.
		Vector3 fly = Mathf.Abs(camera.transform.position.y / camForward.y) * camForward;
		Vector3 cameraWorldPosition = camera.transform.position + fly;
		Vector2 cameraXZ = new Vector2(cameraWorldPosition.x, cameraWorldPosition.z);
		FloorGridState gridState;

		var grid = SingletonMonoBehaviour<FloorManager>.instance.floorGridState;
		for (int x = 0, Xmax = grid.GetLength(0); x < Xmax; x++)
		{
			for (int z = 0, Ymax = grid.GetLength(1); z < Ymax; z++)
			{
				gridState = grid[x, z];
				GameObject floorObject = SingletonMonoBehaviour<FloorManager>.instance.GetFloorObject(gridState.floorID);
				if (floorObject == null)
				{
					continue;
				}
				Vector2 floorXZ = new Vector2(floorObject.transform.position.x, floorObject.transform.position.z);
				Vector2 rect = new Vector2(19f, 19f) * GridUtil.gridSize;
				// The squared half diagonal of a square 19 grid cells per side. Comparing squared
				// distances avoids square roots.
				float dis = Mathf.Pow(Vector2.Distance(Vector2.zero, rect) / 2, 2);
				if (Vector2.SqrMagnitude(floorXZ - cameraXZ) <= dis)
				{
					hasFloor = true;
					isInside = true;
					// This leaves only the inner loop; the isInside check below leaves the outer
					// one.
					break;
				}
				else if (Vector2.SqrMagnitude(floorXZ - cameraXZ) < Vector2.SqrMagnitude(findFloorPosition - cameraXZ))
				{
					findFloorPosition = floorXZ;
					hasFloor = true;
				}
			}
			if (isInside)
			{
				break;
			}
		}
		if (hasFloor == false && isInside == false)
		{
			return false;
		}

		Vector2 pos = isInside ? 
			cameraCtrl.GetCameraPositionXZ() : 
			findFloorPosition - new Vector2(fly.x, fly.z);
		float size = cameraCtrl.GetCameraAngle();

		PlayerPrefs.SetFloat(PLAYER_PREFS_KEY_POSITION_X, pos.x);
		PlayerPrefs.SetFloat(PLAYER_PREFS_KEY_POSITION_Z, pos.y);
		PlayerPrefs.SetFloat(PLAYER_PREFS_KEY_SIZE, size);

		PlayerPrefs.Save();

		return true;
	}

	public static void Reset()
	{
		PlayerPrefs.DeleteKey(PLAYER_PREFS_KEY_POSITION_X);
		PlayerPrefs.DeleteKey(PLAYER_PREFS_KEY_POSITION_Z);
		PlayerPrefs.DeleteKey(PLAYER_PREFS_KEY_SIZE);

		PlayerPrefs.Save();
	}
}
