using UnityEngine;
using TALDAREN;

/// <summary>
/// Scene manager of the floor edit scene. The floor tasks wait for isInitialized before they build
/// their map, and switch the shown map through ChangeFloorMap.
/// </summary>
public class EditFloorSceneManager : SingletonMonoBehaviour<EditFloorSceneManager>
{
	public bool isInitialized = false;

	void Awake()
	{
		this.isInitialized = false;
	}

	/// <summary>
	/// Start runs after every Awake of the scene, so the managers the tasks use exist by now.
	/// </summary>
	void Start()
	{
		this.isInitialized = true;
	}

	/// <summary>
	/// Shows the map of the given mode: the player's floors to edit, or the skin preview.
	/// </summary>
	public void ChangeFloorMap(EditFloorMode mode)
	{
		switch (mode)
		{
		case EditFloorMode.Edit:
			SingletonMonoBehaviour<FloorController>.instance.isDisabel = false;
			SingletonMonoBehaviour<FloorManager>.instance.CreateEditFloorMap();
			SingletonMonoBehaviour<EditFloorSceneController>.instance.OnEditFloorSceneModeChanged();
			break;
		case EditFloorMode.Skin:
			SingletonMonoBehaviour<FloorManager>.instance.OpenFloorSkin();
			break;
		}
	}
}
