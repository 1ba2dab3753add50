// The start: plays the engine's part for the first scene (scenes are not written), then steps the frame loop.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class Program
{
	// The class that starts each scene, by the scene's name (the names BrisanixSceneChangeManager loads).
	public static readonly Dictionary<string, string> sceneStartClasses = new Dictionary<string, string>()
	{
		{ "Title",               "TitleManager" },
		{ "CharacterCreate",     "CharacterCreationManager" },
		{ "TutorialMainGame",    "TutorialMainGameSceneManager" },
		{ "MainGame",            "TALDAREN.EditRoomSceneManager" },
		{ "ViewRoom",            "ViewRoomSceneManager" },
		{ "EditFloor",           "EditFloorSceneController" },
		{ "BattleGame_Hakoniwa", "BattleSceneCtrl" },
	};

	// What the room scenes' code finds by instance or FindObjectOfType and nothing else creates: the game data
	// loader, the camera, the chat tween, the idle restart, the battle menu and the room's RPC manager.
	static readonly string[] roomObjects = new string[]
	{
		"BrisanixGameLoad",
		"BrisanixCameraCtrl",
		"CommonMath",
		"GlobalChatUITweenController",
		"AutoRestartController",
		"BattleMenuManager",
		"RPCManager",
	};

	// The objects each scene holds for its code to find: the title's game-wide holders that take their
	// instance in Awake and its option loader, and the other scenes' objects that their code looks up.
	static readonly Dictionary<string, string[]> sceneObjects = new Dictionary<string, string[]>()
	{
		{ "Title", new string[]
			{
				"GameInfoBrisanix",
				"BrisanixGameSystemManager",
				"Worker.WorkerMasterData",
				"BrisanixGameLoad",
				"AssetBundleManager",
				"SocialNetworkSystemnsManager",
				"TALDAREN.TALDARENConfig",
				"LocalNotificationManager",
				"NGWordManager",
				"DevelopConfigure",
				"BrisanixBankService",
				"BrisanixServiceManager",
				"BrisanixSoundManager",
				"TaldarenOverride",
				"OptionLoader",
			}
		},
		{ "TutorialMainGame", new string[] { "BrisanixGameLoad" } },
		{ "MainGame", roomObjects },
		{ "ViewRoom", roomObjects },
	};

	// The title's holders that later scenes read by instance outlive the title, as the game-wide holders that keep
	// themselves do (GameInfoBrisanix, BrisanixServiceManager...); each scene places its own BrisanixGameLoad.
	// The battle menu outlives the battle scene's load, which its own coroutine waits out to run the messages again.
	static readonly HashSet<string> keptHolders = new HashSet<string>()
	{
		"Worker.WorkerMasterData",
		"AssetBundleManager",
		"NGWordManager",
		"BrisanixBankService",
		"BrisanixSoundManager",
		"BattleMenuManager",
	};

	// The player's answers: each --press NAME goes, in order, to the next dialog that waits on the screen,
	// as the button of that name (the dialogs' art is not here, so there is nothing to click on).
	public static readonly Queue<string> presses = new Queue<string>();
	static readonly FieldInfo activeDialogField = typeof(TALDAREN.DialogManager).GetField("activeDialog", BindingFlags.NonPublic | BindingFlags.Instance);
	static object shownDialog;
	static int shownFrames;

	// Missing art that the code reads a component or child of: the screen mask behind dialogs is a sprite.
	public static void SetArtPlaceholders()
	{
		GameObject mask = Engine.CreateAsset("TaldarenScreenMaskButton");
		mask.AddComponent<UISprite>();
		Resources.SetPlaceholder("Prefabs/Common/TaldarenScreenMaskButton", mask);
		// The confirm dialog's container (the retry and reboot dialogs' too) with the children its constructor looks up.
		GameObject confirm = Engine.CreateAsset("BrisanixConfirmDialogContainer");
		foreach (string child in new string[] { "CommonContainer", "NormalContainer", "CostContainer", "OKButton", "CloseButton" })
		{
			Engine.CreateAsset(child, confirm.transform);
		}
		// The cost form shows the resource's sprite.
		Engine.CreateAsset("ResourceSprite", confirm.transform.Find("CostContainer")).AddComponent<UISprite>();
		Resources.SetPlaceholder("Prefabs/Dialog/BrisanixConfirmDialogContainer", confirm);
	}

	public static int Main(string[] args)
	{
		int frames = 3000;
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--frames") frames = int.Parse(args[++i]);
			else if (args[i] == "--data") Application.SetDataRoot(args[++i]);
			else if (args[i] == "--press") presses.Enqueue(args[++i]);
		}
		string serverUrl = GameServerStandIn.UrlFromEnvironmentOrStart(Application.dataPath);
		Console.WriteLine("[start] data folder " + Application.dataRoot + ", game server " + serverUrl);

		SetArtPlaceholders();
		Engine.sceneLoaded += (name) => StartScene(name, serverUrl);
		Engine.LoadScene("Title");

		while (!Engine.quitRequested && Engine.frameCount < frames)
		{
			Engine.Step();
			AnswerDialog();
		}
		// The engine writes PlayerPrefs when the app quits.
		Application.Quit();
		Console.WriteLine("[start] ended at frame " + Engine.frameCount + " in scene " + Engine.activeSceneName);
		GameServerStandIn.Stop();
		return 0;
	}

	// What a scene holds for its code to start: the "/scene_singleton" folder that SingletonMonoBehaviour
	// looks in, with an object for each singleton, and the scene's start class.
	public static void StartScene(string name, string serverUrl)
	{
		Console.WriteLine("[start] scene " + name);
		GameObject folder = new GameObject("scene_singleton");
		foreach (Type type in typeof(Program).Assembly.GetTypes())
		{
			if (IsSceneSingleton(type) && GameObject.Find("/scene_singleton/" + type.Name) == null)
			{
				new GameObject(type.Name).transform.parent = folder.transform;
			}
		}
		CreateUIRoot();
		string[] holders;
		if (sceneObjects.TryGetValue(name, out holders))
		{
			foreach (string holder in holders)
			{
				Component placed = AddSceneObject(holder);
				if (keptHolders.Contains(holder) && placed != null)
				{
					UnityEngine.Object.DontDestroyOnLoad(placed.gameObject);
				}
				// The camera controller is on the scene's main camera, which the camera code moves.
				if (placed is TALDAREN.CameraCtrl)
				{
					placed.gameObject.AddComponent<Camera>();
					placed.gameObject.tag = "MainCamera";
				}
				// The scene sets the menu's Photon version to the game's.
				if (placed is BattleMenuManager)
				{
					((BattleMenuManager)placed).targetVersion = GameInfoBrisanix.PhotonVersion;
				}
			}
		}
		// The client is pointed at this machine's server in every scene (the connector is the scene's).
		TALDAREN.Network.NetworkConnector.instance.overrideUrl = serverUrl;
		string startClass;
		if (sceneStartClasses.TryGetValue(name, out startClass))
		{
			Component start = AddSceneObject(startClass);
			if (start is TitleManager)
			{
				SetTitlePlaceholders((TitleManager)start);
			}
		}
	}

	// The scene's NGUI root with its panels, and the loading screen on the front panel that GameSystemManager
	// looks up: blank placeholders for the parts the code finds by name.
	static void CreateUIRoot()
	{
		GameObject root = new GameObject("UIRoot", typeof(UIRoot));
		root.tag = "UIRoot";
		foreach (string panel in new string[] { TALDAREN.NGUIBridge.MainPanelName, TALDAREN.NGUIBridge.FrontPanelName, TALDAREN.NGUIBridge.FadePanelName, TALDAREN.NGUIBridge.DebugFrontPanelName })
		{
			new GameObject(panel).transform.parent = root.transform;
		}
		GameObject loading = new GameObject("LoadingContainer");
		loading.transform.parent = root.transform.Find(TALDAREN.NGUIBridge.FrontPanelName);
		new GameObject("LoadingBarBgSprite", typeof(UISlider)).transform.parent = loading.transform;
		new GameObject("BgMask", typeof(UISprite)).transform.parent = loading.transform;
		new GameObject("VersionLabel", typeof(UILabel)).transform.parent = loading.transform;
		new GameObject("UseridLabel", typeof(UILabel)).transform.parent = loading.transform;
		loading.AddComponent<LoadingWait>();
	}

	// The title's serialized fields get blank placeholders: one logo, the background sprite, and the load
	// container with one background under "ComBgContainer".
	static void SetTitlePlaceholders(TitleManager title)
	{
		title.LogoObjects = new GameObject[] { new GameObject("Logo") };
		title.bgSprite = new GameObject("BgSprite");
		title.loadContainer = new GameObject("LoadContainer");
		GameObject backgrounds = new GameObject("ComBgContainer");
		backgrounds.transform.parent = title.loadContainer.transform;
		new GameObject("Bg01").transform.parent = backgrounds.transform;
	}

	// Presses the next answer on the dialog that has waited on the screen for a few frames.
	public static void AnswerDialog()
	{
		TALDAREN.DialogManager manager = UnityEngine.Object.FindObjectOfType<TALDAREN.DialogManager>();
		object dialog = manager == null ? null : activeDialogField.GetValue(manager);
		if (dialog != shownDialog)
		{
			shownDialog = dialog;
			shownFrames = 0;
			if (dialog != null) Console.WriteLine("[start] dialog " + dialog.GetType().Name + " waits");
			return;
		}
		if (dialog == null || presses.Count == 0 || ++shownFrames < 10) return;
		string button = presses.Dequeue();
		Console.WriteLine("[start] pressed " + button);
		((TALDAREN.DialogManager.DialogBase)dialog).OnClick(button);
	}

	static bool IsSceneSingleton(Type type)
	{
		for (Type t = type.BaseType; t != null; t = t.BaseType)
		{
			if (t.IsGenericType && t.GetGenericTypeDefinition().FullName == "TALDAREN.SingletonMonoBehaviour`1")
			{
				return !type.IsAbstract && !type.IsGenericTypeDefinition;
			}
		}
		return false;
	}

	// Finds the class by name and puts it on an object of its own, unless the scene already has one.
	static Component AddSceneObject(string className)
	{
		Type type = typeof(Program).Assembly.GetType(className);
		if (type == null)
		{
			Console.WriteLine("[start] " + className + " is not in the build");
			return null;
		}
		UnityEngine.Object found = UnityEngine.Object.FindObjectOfType(type);
		if (found != null)
		{
			return (Component)found;
		}
		GameObject placedObject = new GameObject(type.Name);
		// A Photon behaviour carries a PhotonView with a scene view id of its own, as a scene's objects do.
		if (typeof(Photon.MonoBehaviour).IsAssignableFrom(type))
		{
			int viewID = 1;
			while (PhotonView.Find(viewID) != null) viewID++;
			placedObject.AddComponent<PhotonView>().viewID = viewID;
		}
		return placedObject.AddComponent(type);
	}
}
