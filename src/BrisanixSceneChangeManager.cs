using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TALDAREN;

/// <summary>
/// The game's scenes, as the scene change knows them.
/// </summary>
public enum Scene
{
	Other = 0,
	Title,
	CharacterCreate,
	Tutorial,
	EditRoom,
	ViewRoom,
	EditFloor,
	Battle,
	Result,
	SyncProcess,
}

/// <summary>
/// Changes scene: the screen fades out, the engine loads the scene by its name, and the screen
/// fades in again. The manager lives on across the loads; one change runs at a time.
/// </summary>
public class BrisanixSceneChangeManager : SingletonMonoBehaviour<BrisanixSceneChangeManager>
{
	public enum State
	{
		InScene,
		Loading,
	}

	public static float defaultFadeSpeed = 2f;

	// The name of the engine scene for each Scene; the battle's result is shown in the battle scene.
	private static readonly Dictionary<Scene, string> sceneNames = new Dictionary<Scene, string>()
	{
		{ Scene.Title,           "Title" },
		{ Scene.CharacterCreate, "CharacterCreate" },
		{ Scene.Tutorial,        "TutorialMainGame" },
		{ Scene.EditRoom,        "MainGame" },
		{ Scene.ViewRoom,        "ViewRoom" },
		{ Scene.EditFloor,       "EditFloor" },
		{ Scene.Battle,          "BattleGame_Hakoniwa" },
	};

	public State currentState { get; private set; }

	public Scene currentScene { get; private set; }

	public bool isLoadingLevel
	{
		get { return currentState == State.Loading; }
	}

	private void Awake()
	{
		// Kept across the scene loads, so the change it runs is not cut off by the load itself.
		transform.parent = null;
		DontDestroyOnLoad(gameObject);
		currentScene = GetScene(SceneManager.GetActiveScene().name);
	}

	public Scene GetScene(string sceneName)
	{
		foreach (KeyValuePair<Scene, string> pair in sceneNames)
		{
			if (pair.Value == sceneName) return pair.Key;
		}
		return Scene.Other;
	}

	public string GetSceneName(Scene scene)
	{
		string sceneName;
		return sceneNames.TryGetValue(scene, out sceneName) ? sceneName : null;
	}

	public bool IsTutorialScene(string sceneName)
	{
		return GetScene(sceneName) == Scene.Tutorial;
	}

	public void LoadLevel(Scene scene)
	{
		if (isLoadingLevel) return;
		StartCoroutine(LoadLevelAsync(scene));
	}

	public IEnumerator LoadLevelAsync(Scene scene)
	{
		string sceneName = GetSceneName(scene);
		if (sceneName == null || isLoadingLevel) yield break;

		currentState = State.Loading;

		WipeCtrl.instance.FadeOut(defaultFadeSpeed);
		while (WipeCtrl.instance.IsActive())
		{
			yield return null;
		}

		AsyncOperation op = SceneManager.LoadSceneAsync(sceneName);
		// The change is over once the scene is in, before its first frame, whose code may change scene at once.
		op.completed += (loaded) =>
		{
			currentScene = scene;
			currentState = State.InScene;

			WipeCtrl.instance.FadeIn(defaultFadeSpeed);
		};
		yield return op;
	}
}
