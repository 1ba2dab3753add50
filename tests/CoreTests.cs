/*
 * Tests for scene changes, the Android back button, retrying after a connection failure, asset
 * bundle loading and local JSON saves, all run on Engine's simulated frames. The constructor
 * resets Engine and points the data root at a temp folder before each test. Tests that need a
 * server start GameServerStandIn and stop it in finally. Tests that hook Engine.sceneLoaded also
 * unhook it there.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Threading;
using GameServer.Protocol;
using TALDAREN;
using TALDAREN.Network;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class CoreTests
	{
		public CoreTests()
		{
			Engine.Reset();
			Application.SetDataRoot(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-core"));
		}

		[Fact]
		public void SceneChangeUnloadsWhatIsNotKeptAndKeepsTheManager()
		{
			GameObject folder = new GameObject("scene_singleton");
			// The manager is found by name under the scene_singleton folder, as the singleton
			// lookup expects.
			new GameObject("BrisanixSceneChangeManager").transform.parent = folder.transform;
			GameObject sceneObject = new GameObject("title object");
			BrisanixSceneChangeManager manager = BrisanixSceneChangeManager.instance;

			// LoadLevel only begins the change; isLoadingLevel is already true and becomes false
			// once the load finishes over later frames.
			manager.LoadLevel(Scene.EditRoom);
			Assert.True(manager.isLoadingLevel);
			Assert.True(Engine.StepUntil(() => !manager.isLoadingLevel, 600));

			// Scene.EditRoom loads the "MainGame" scene. The plain scene object is destroyed, so
			// Unity's overloaded == reports it as null, while the manager survives.
			Assert.Equal("MainGame", Engine.activeSceneName);
			Assert.Equal(Scene.EditRoom, manager.currentScene);
			Assert.True(sceneObject == null);
			Assert.False(manager == null);
		}

		/// <summary>
		/// Counts every back press it receives and reports each one as handled.
		/// </summary>
		class BackListener : AndroidBackButtonEventListener
		{
			public int presses;

			public bool OnAndroidBackButtonPressed()
			{
				presses++;
				return true;
			}
		}

		[Fact]
		public void UnregisteringABackListenerFromAPriorityWithoutListenersRegistersNothing()
		{
			// The title's manager requires the controller.
			AndroidBackButtonController controller = new GameObject("TitleManager").AddComponent<AndroidBackButtonController>();
			BackListener listener = new BackListener();

			// Unregistering from a priority that holds no listeners must not add this listener, so
			// the Escape press over the next two frames reaches nobody.
			controller.UnregisterEventListener(AndroidBackButtonController.Priority.Immediate, listener);
			Input.PressKey(KeyCode.Escape);
			Engine.Step();
			Engine.Step();

			Assert.Equal(0, listener.presses);
		}

		[Fact]
		public void ASceneChangeAskedForInTheNewScenesFirstFrameIsCarriedOut()
		{
			string url = GameServerStandIn.Start(Application.dataPath);
			// Runs Program.StartScene for each scene the engine loads, so a new scene gets its
			// start setup as in the game.
			Action<string> startScene = (name) => Program.StartScene(name, url);
			Engine.sceneLoaded += startScene;
			try
			{
				Program.StartScene("Test", url);
				// Sets a player who is in the middle of the tutorial. The test expects character
				// creation to pass such a player on to "TutorialMainGame".
				new GameObject("GameInfoBrisanix").AddComponent<GameInfoBrisanix>().currentTutorialState = GameInfoBrisanix.TutorialState.NChapter1;

				// Character creation sends a player in the middle of the tutorial on in its first frame.
				BrisanixSceneChangeManager.instance.LoadLevel(Scene.CharacterCreate);

				Assert.True(Engine.StepUntil(() => Engine.activeSceneName == "TutorialMainGame", 600));
			}
			finally
			{
				Engine.sceneLoaded -= startScene;
				GameServerStandIn.Stop();
			}
		}

		[Fact]
		public void AConnectionFailureOpensTheRetryDialogAndOKSendsTheRequestAgain()
		{
			// The client points at a server that is down.
			string downUrl = GameServerStandIn.Start(Application.dataPath);
			GameServerStandIn.Stop();
			Program.SetArtPlaceholders();
			Program.StartScene("Test", downUrl);
			// As each scene's start class does.
			NGUIBridge.CacheMainPanel();
			AsyncRequestError? result = null;
			GameServerConnectionService.instance.AppVersion(new AppVersion.Request(), (response, err) => result = err);
			try
			{
				// The failed request opens the system dialog and leaves the callback uncalled, so
				// result is still null.
				Assert.True(Engine.StepUntil(() => { Thread.Sleep(5); return DialogManager.instance.isSystemDialogVisible; }, 600));
				Assert.Null(result);

				// Points the connector at the newly started server, so the retry can succeed.
				NetworkConnector.instance.overrideUrl = GameServerStandIn.Start(Application.dataPath);
				Program.presses.Clear();
				Program.presses.Enqueue("OKButton");
				// AnswerDialog is called every frame and presses the queued OK button. The resent
				// request then returns Success.
				Assert.True(Engine.StepUntil(() => { Program.AnswerDialog(); Thread.Sleep(5); return result.HasValue; }, 600));
				Assert.Equal(AsyncRequestError.Success, result.Value);
			}
			finally
			{
				GameServerStandIn.Stop();
			}
		}

		[Fact]
		public void BundlesWhoseFileIsGoneAreSkippedOnLevelLoadAndOnLoad()
		{
			AssetBundleManager manager = new GameObject("AssetBundleManager").AddComponent<AssetBundleManager>();
			// Keeps the manager alive across the level load below.
			UnityEngine.Object.DontDestroyOnLoad(manager.gameObject);
			string heroes = System.IO.Path.Combine(DataSaveUtil.AppExtPath, AssetBundleInfo.EncodeName("heroes"));
			// Writes the "heroes" bundle as a zip holding Hero.prefab under its encoded name. The
			// bundle "missing" gets no file.
			using (ZipArchive zip = ZipFile.Open(heroes, ZipArchiveMode.Create)) zip.CreateEntry("Hero.prefab");
			manager.assetBundleList = new[] { new AssetBundleInfo("heroes", 1, 0), new AssetBundleInfo("missing", 1, 0) };
			manager.OverriteAssetBundleInfo();
			try
			{
				Assert.NotNull(manager.Load("Hero"));

				// A level loads while the bundle "missing" has no file, then the bundles are released.
				Engine.LoadScene("MainGame");
				// Loading a level while a listed bundle has no file must not fail, and the bundles
				// are then released.
				manager.ReleaseAllBundles();

				// Hero is still marked to heroes, whose file is gone now.
				System.IO.File.Delete(heroes);
				// Load returns null for an asset whose bundle file is gone, and does not throw.
				Assert.Null(manager.Load("Hero"));
			}
			finally
			{
				System.IO.File.Delete(heroes);
				// Empties the bundle list so later tests start with no bundles.
				manager.assetBundleList = new AssetBundleInfo[0];
				manager.OverriteAssetBundleInfo();
			}
		}

		class SaveData
		{
			public int level;
			public List<string> names;
		}

		[Fact]
		public void LocalFileSaveReadsBackWhatItWroteAndNullForAMissingFile()
		{
			// Values are written and read back by the same file name; a name never written reads
			// back as null.
			LocalFileSave.JsonWrite("roundtrip.json", new SaveData { level = 7, names = new List<string> { "a", "b" } });

			SaveData read = LocalFileSave.JsonRead<SaveData>("roundtrip.json");

			Assert.Equal(7, read.level);
			Assert.Equal(new[] { "a", "b" }, read.names);
			Assert.Null(LocalFileSave.JsonRead<SaveData>("missing.json"));
		}
	}
}
