using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		[Fact]
		public void TitleTakesANewPlayerToCharacterCreationAgainstTheServerStandIn()
		{
			Engine.Reset();
			Application.SetDataRoot(Path.Combine(Path.GetTempPath(), "game-tests-start-" + Guid.NewGuid().ToString("N")));
			string url = GameServerStandIn.Start(Application.dataPath);
			Action<string> startScene = (name) => Program.StartScene(name, url);
			Engine.sceneLoaded += startScene;
			try
			{
				Program.SetArtPlaceholders();
				Program.presses.Clear();
				Program.presses.Enqueue("OkButtonSprite");
				Program.presses.Enqueue("OKButton");
				Engine.LoadScene("Title");

				bool reached = Engine.StepUntil(() =>
				{
					Program.AnswerDialog();
					Thread.Sleep(1);
					return Engine.activeSceneName == "CharacterCreate";
				}, 5000);

				Assert.True(reached);
				Assert.NotNull(UnityEngine.Object.FindObjectOfType<CharacterCreationManager>());
				Assert.NotNull(Worker.WorkerMasterData.instance.buildingMaster);
				Assert.Empty(Program.presses);
			}
			finally
			{
				Engine.sceneLoaded -= startScene;
				GameServerStandIn.Stop();
			}
		}
	}
}
