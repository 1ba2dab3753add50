// Stands in for the Unity engine's SceneManagement (Scene, SceneManager, LoadSceneMode): scenes are not written; loading one unloads what isn't kept.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public struct Scene
	{
		readonly string sceneName;

		internal Scene(string name)
		{
			sceneName = name;
		}

		public string name { get { return sceneName ?? ""; } }
	}

	public static class SceneManager
	{
		static LoadSceneMode loadingMode;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		static SceneManager()
		{
			Engine.sceneLoaded += name =>
			{
				UnityAction<Scene, LoadSceneMode> handler = sceneLoaded;
				if (handler != null)
				{
					handler(new Scene(name), loadingMode);
				}
			};
		}

		public static Scene GetActiveScene()
		{
			return new Scene(Engine.activeSceneName);
		}

		// An additive load keeps every object and the active scene; it only tells the listeners.
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			if (mode == LoadSceneMode.Additive)
			{
				UnityAction<Scene, LoadSceneMode> handler = sceneLoaded;
				if (handler != null)
				{
					handler(new Scene(sceneName), mode);
				}
				return;
			}
			loadingMode = mode;
			Engine.LoadScene(sceneName);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			return new AsyncOperation(() => LoadScene(sceneName, mode));
		}
	}
}
