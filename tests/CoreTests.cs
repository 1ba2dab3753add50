using System.Collections.Generic;
using TALDAREN;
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
			new GameObject("BrisanixSceneChangeManager").transform.parent = folder.transform;
			GameObject sceneObject = new GameObject("title object");
			BrisanixSceneChangeManager manager = BrisanixSceneChangeManager.instance;

			manager.LoadLevel(Scene.EditRoom);
			Assert.True(manager.isLoadingLevel);
			Assert.True(Engine.StepUntil(() => !manager.isLoadingLevel, 600));

			Assert.Equal("MainGame", Engine.activeSceneName);
			Assert.Equal(Scene.EditRoom, manager.currentScene);
			Assert.True(sceneObject == null);
			Assert.False(manager == null);
		}

		class SaveData
		{
			public int level;
			public List<string> names;
		}

		[Fact]
		public void LocalFileSaveReadsBackWhatItWroteAndNullForAMissingFile()
		{
			LocalFileSave.JsonWrite("roundtrip.json", new SaveData { level = 7, names = new List<string> { "a", "b" } });

			SaveData read = LocalFileSave.JsonRead<SaveData>("roundtrip.json");

			Assert.Equal(7, read.level);
			Assert.Equal(new[] { "a", "b" }, read.names);
			Assert.Null(LocalFileSave.JsonRead<SaveData>("missing.json"));
		}
	}
}
