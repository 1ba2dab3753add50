// Stands in for the Unity engine's player loop: the frame loop that the start and the tests step, object registry, scene loading.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<Object> s_objects = new List<Object>();
		static readonly List<GameObject> s_gameObjects = new List<GameObject>();
		static readonly List<Component> s_components = new List<Component>();
		static readonly List<Component> s_pendingStart = new List<Component>();
		static readonly List<Object> s_destroyQueue = new List<Object>();
		static readonly List<KeyValuePair<Object, float>> s_delayedDestroy = new List<KeyValuePair<Object, float>>();
		static readonly List<AsyncOperation> s_asyncOperations = new List<AsyncOperation>();
		static readonly HashSet<GameObject> s_beingDestroyed = new HashSet<GameObject>();
		internal static int s_building;

		public static int frameCount { get { return Time.s_frameCount; } }

		// Set by Application.Quit; the start stops stepping when it is true.
		public static bool quitRequested;

		public static string activeSceneName = "";

		// Raised after LoadScene has unloaded the old objects, with the new scene's name.
		public static event Action<string> sceneLoaded;

		// Raised by every Debug log (message, stack trace, type); Application's log callbacks hang off it.
		public static event Action<string, string, LogType> logMessageReceived;

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			Action<string, string, LogType> handler = logMessageReceived;
			if (handler != null) handler(condition, stackTrace, type);
		}

		// Registry.
		internal static void Register(Object o) { lock (s_objects) s_objects.Add(o); }
		internal static void Unregister(Object o) { o.m_Destroyed = true; }
		internal static void AddGameObject(GameObject go) { s_gameObjects.Add(go); }

		internal static IEnumerable<GameObject> SceneGameObjects()
		{
			foreach (GameObject go in s_gameObjects.ToArray())
				if (!go.m_Destroyed && go.inScene) yield return go;
		}

		internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
		{
			Object[] all;
			lock (s_objects) all = s_objects.ToArray();
			foreach (Object o in all)
			{
				if (o.m_Destroyed || !type.IsInstanceOfType(o)) continue;
				GameObject go = o as GameObject;
				Component c = o as Component;
				if (c != null) go = c.m_GameObject;
				if (go != null || c != null)
				{
					if (go == null || !go.inScene) continue;
					if (!includeInactive && !go.activeInHierarchy) continue;
				}
				yield return o;
			}
		}

		// A GameObject outside the scene (a loaded prefab): no messages, not found by Find; Instantiate makes scene copies.
		// With a parent, it becomes a child of that (asset) object.
		public static GameObject CreateAsset(string name, Transform parent = null)
		{
			GameObject go = new GameObject(name, true);
			if (parent != null)
			{
				go.transform.SetParent(parent, false);
				go.m_IsAsset = false;
			}
			return go;
		}

		static bool IsEnabled(Component c)
		{
			Behaviour b = c as Behaviour;
			return b == null || b.m_Enabled;
		}

		// Lifecycle.
		internal static void Track(Component c) { s_components.Add(c); }

		internal static void ComponentAdded(Component c)
		{
			Track(c);
			if (s_building > 0) return;
			if (c.m_GameObject.activeInHierarchy) Wake(c);
		}

		static void Wake(Component c)
		{
			if (!c.m_Awoken)
			{
				c.m_Awoken = true;
				Messenger.Call(c, "Awake");
			}
			if (!c.m_Destroyed && !c.m_EnableSent && IsEnabled(c) && c.m_GameObject.activeInHierarchy)
			{
				c.m_EnableSent = true;
				Messenger.Call(c, "OnEnable");
				if (!c.m_Started) s_pendingStart.Add(c);
			}
		}

		static void Disable(Component c)
		{
			if (!c.m_EnableSent) return;
			c.m_EnableSent = false;
			Messenger.Call(c, "OnDisable");
		}

		static void Sleep(Component c)
		{
			Disable(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) Coroutines.StopAll(mb);
		}

		static void CollectChanged(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform child in go.m_Transform.m_Children)
				if (child.m_GameObject.m_ActiveSelf) CollectChanged(child.m_GameObject, list);
		}

		internal static void HierarchyActiveChanged(GameObject go, bool active)
		{
			if (s_building > 0) return;
			List<GameObject> list = new List<GameObject>();
			CollectChanged(go, list);
			foreach (GameObject g in list)
			{
				if (g.m_Destroyed) continue;
				foreach (Component c in g.m_Components.ToArray())
				{
					if (c.m_Destroyed || c is Transform) continue;
					if (active != g.activeInHierarchy) break;
					if (active) Wake(c);
					else Sleep(c);
				}
			}
		}

		internal static void BehaviourEnabledChanged(Behaviour b, bool enabled)
		{
			if (s_building > 0 || !b.m_GameObject.activeInHierarchy) return;
			if (enabled) Wake(b);
			else Disable(b);
		}

		// Destroying.
		internal static void ScheduleDestroy(Object o, float t)
		{
			if (t <= 0f) s_destroyQueue.Add(o);
			else s_delayedDestroy.Add(new KeyValuePair<Object, float>(o, Time.time + t));
		}

		internal static void DestroyNow(Object o)
		{
			if (o.m_Destroyed) return;
			GameObject go = o as GameObject;
			if (go != null)
			{
				DestroyGameObject(go);
				return;
			}
			Component c = o as Component;
			if (c != null)
			{
				DestroyComponent(c);
				return;
			}
			o.m_Destroyed = true;
		}

		static void CollectAll(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform child in go.m_Transform.m_Children)
				CollectAll(child.m_GameObject, list);
		}

		static void DestroyGameObject(GameObject go)
		{
			if (s_beingDestroyed.Contains(go)) return;
			List<GameObject> all = new List<GameObject>();
			CollectAll(go, all);
			foreach (GameObject g in all) s_beingDestroyed.Add(g);
			try
			{
				foreach (GameObject g in all)
				{
					foreach (Component c in g.m_Components.ToArray())
						if (!c.m_Destroyed && !(c is Transform)) Sleep(c);
				}
				foreach (GameObject g in all)
				{
					foreach (Component c in g.m_Components.ToArray())
					{
						if (c.m_Destroyed || c is Transform) continue;
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null) Coroutines.StopAll(mb);
						if (c.m_Awoken) Messenger.Call(c, "OnDestroy");
					}
				}
				Transform t = go.m_Transform;
				if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
				t.m_Parent = null;
				foreach (GameObject g in all)
				{
					foreach (Component c in g.m_Components) c.m_Destroyed = true;
					g.m_Destroyed = true;
				}
			}
			finally
			{
				foreach (GameObject g in all) s_beingDestroyed.Remove(g);
			}
		}

		static void DestroyComponent(Component c)
		{
			if (c is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + c.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
				return;
			}
			GameObject go = c.m_GameObject;
			Sleep(c);
			if (c.m_Awoken) Messenger.Call(c, "OnDestroy");
			if (go != null) go.m_Components.Remove(c);
			c.m_Destroyed = true;
		}

		// Async operations finish on the next frame once their activation is allowed.
		internal static void AddAsyncOperation(AsyncOperation op) { s_asyncOperations.Add(op); }

		// The frame loop.
		static void RunStarts()
		{
			for (int pass = 0; pass < 10 && s_pendingStart.Count > 0; pass++)
			{
				Component[] batch = s_pendingStart.ToArray();
				s_pendingStart.Clear();
				List<Component> keep = new List<Component>();
				bool any = false;
				foreach (Component c in batch)
				{
					if (c.m_Destroyed || c.m_Started) continue;
					if (!IsEnabled(c) || !c.m_GameObject.activeInHierarchy)
					{
						keep.Add(c);
						continue;
					}
					any = true;
					c.m_Started = true;
					Messenger.Call(c, "Start");
				}
				s_pendingStart.AddRange(keep);
				if (!any) break;
			}
		}

		static void RunMessage(string message)
		{
			foreach (Component c in s_components.ToArray())
			{
				if (c.m_Destroyed || !c.m_Started || !IsEnabled(c)) continue;
				if (!Messenger.Has(c, message)) continue;
				if (!c.m_GameObject.activeInHierarchy) continue;
				Messenger.Call(c, message);
			}
		}

		static void ProcessAsyncOperations()
		{
			foreach (AsyncOperation op in s_asyncOperations.ToArray())
			{
				if (op.isDone)
				{
					s_asyncOperations.Remove(op);
					continue;
				}
				// An operation whose activation is allowed finishes within this single frame here,
				// with no loading time, whereas Unity's loading can take several frames.
				if (op.allowSceneActivation)
				{
					s_asyncOperations.Remove(op);
					try
					{
						op.Finish();
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
			}
		}

		static void ProcessDestroys()
		{
			float now = Time.time;
			for (int i = 0; i < s_delayedDestroy.Count; i++)
			{
				if (s_delayedDestroy[i].Value <= now)
				{
					s_destroyQueue.Add(s_delayedDestroy[i].Key);
					s_delayedDestroy.RemoveAt(i);
					i--;
				}
			}
			int guard = 0;
			while (s_destroyQueue.Count > 0 && guard++ < 100)
			{
				Object[] batch = s_destroyQueue.ToArray();
				s_destroyQueue.Clear();
				foreach (Object o in batch)
					if (o != null) DestroyNow(o);
			}
		}

		static void Prune()
		{
			lock (s_objects) s_objects.RemoveAll(o => o.m_Destroyed);
			s_gameObjects.RemoveAll(o => o.m_Destroyed);
			s_components.RemoveAll(o => o.m_Destroyed);
		}

		// Runs one frame: Start for new behaviours, FixedUpdate, Update, Invoke and coroutines, LateUpdate, end-of-frame destroys.
		public static void Step(float dt = 1f / 30f)
		{
			Time.BeginFrame(dt);
			ProcessAsyncOperations();
			RunStarts();
			int fixedSteps = 0;
			// At most 10 fixed steps run in one frame here, and Time.CatchUpFixed is then called;
			// Unity bounds the catch-up by Time.maximumDeltaTime instead of by a count.
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time && fixedSteps < 10)
			{
				fixedSteps++;
				Time.BeginFixed();
				RunMessage("FixedUpdate");
				Coroutines.Process(Coroutines.Phase.FixedUpdate);
				Time.EndFixed();
			}
			if (fixedSteps == 10) Time.CatchUpFixed();
			RunStarts();
			RunMessage("Update");
			Invoker.Process();
			Coroutines.Process(Coroutines.Phase.Update);
			RunStarts();
			RunMessage("LateUpdate");
			Coroutines.Process(Coroutines.Phase.EndOfFrame);
			ProcessDestroys();
			Prune();
		}

		// Runs frames until the given condition holds or the frame limit is reached; true when it held.
		public static bool StepUntil(Func<bool> condition, int maxFrames = 1000, float dt = 1f / 30f)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				Step(dt);
			}
			return condition();
		}

		// Loads a scene by name: every root object not kept by DontDestroyOnLoad goes, then sceneLoaded is raised
		// and OnLevelWasLoaded(buildIndex) is sent to the behaviours that are left and those the handlers made.
		public static void LoadScene(string name, int buildIndex = -1)
		{
			// The old objects are destroyed and the new scene is active before this returns,
			// whereas Unity's SceneManager.LoadScene completes in the next frame.
			foreach (GameObject go in SceneGameObjects())
			{
				if (go.m_Destroyed || go.m_Transform.m_Parent != null || go.m_DontDestroyOnLoad) continue;
				DestroyNow(go);
			}
			Prune();
			activeSceneName = name ?? "";
			Time.LevelLoaded();
			Action<string> handler = sceneLoaded;
			if (handler != null)
			{
				foreach (Action<string> h in handler.GetInvocationList())
				{
					try
					{
						h(activeSceneName);
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
			}
			SendMessageToAll("OnLevelWasLoaded", buildIndex);
		}

		// Sends a message (OnApplicationPause, OnApplicationQuit...) to every MonoBehaviour of the active scene objects.
		public static void SendMessageToAll(string methodName, object value = null)
		{
			foreach (GameObject go in SceneGameObjects())
				if (!go.m_Destroyed && go.activeInHierarchy) Messenger.Send(go, methodName, value);
		}

		// Asks the program to end: sends OnApplicationQuit once and sets quitRequested.
		public static void Quit()
		{
			if (quitRequested) return;
			quitRequested = true;
			SendMessageToAll("OnApplicationQuit");
		}

		// Destroys everything and sets the clock back, for tests.
		public static void Reset()
		{
			foreach (GameObject go in s_gameObjects.ToArray())
				if (!go.m_Destroyed && go.m_Transform.m_Parent == null) DestroyNow(go);
			lock (s_objects)
			{
				foreach (Object o in s_objects) o.m_Destroyed = true;
				s_objects.Clear();
			}
			s_gameObjects.Clear();
			s_components.Clear();
			s_pendingStart.Clear();
			s_destroyQueue.Clear();
			s_delayedDestroy.Clear();
			s_asyncOperations.Clear();
			Coroutines.Reset();
			Invoker.Reset();
			Time.Reset();
			quitRequested = false;
			activeSceneName = "";
		}
	}
}
