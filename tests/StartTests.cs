using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		// Runs play against a fresh server stand-in, each scene it loads started by the program, with presses queued for the run's dialogs.
		static void WithServer(Action play, params string[] presses)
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
				foreach (string press in presses)
				{
					Program.presses.Enqueue(press);
				}
				play();
			}
			finally
			{
				Engine.sceneLoaded -= startScene;
				GameServerStandIn.Stop();
			}
		}

		static bool StepToCharacterCreate()
		{
			return Engine.StepUntil(() =>
			{
				Program.AnswerDialog();
				Thread.Sleep(1);
				return Engine.activeSceneName == "CharacterCreate";
			}, 5000);
		}

		[Fact]
		public void TitleTakesANewPlayerThroughCharacterCreationToTheTutorialAgainstTheServerStandIn()
		{
			WithServer(() =>
			{
				Engine.LoadScene("Title");

				bool reached = StepToCharacterCreate();

				Assert.True(reached);
				Assert.NotNull(UnityEngine.Object.FindObjectOfType<CharacterCreationManager>());
				// The master data the title loaded outlives the title: a quest check finds its quest through it.
				Assert.Equal(new uint[] { 3 }, BrisanixQuestManager.instance.GetCompleteID_QuestType028());
				TALDAREN.Logic.LogicPlayerData titlePlayer = TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();

				// "New game" on the first check dialog: the tutorial scene starts its first chapter.
				Assert.True(Engine.StepUntil(() =>
				{
					Program.AnswerDialog();
					return Engine.activeSceneName == "TutorialMainGame";
				}, 1000));
				Assert.Equal(GameInfoBrisanix.TutorialState.NChapter1, GameInfoBrisanix.instance.currentTutorialState);
				// Beneath the layout, the tutorial's player status is decoded from the master data and set, its deck made up as the tutorial does.
				BrisanixLogicPlayerData player = null;
				Assert.True(Engine.StepUntil(() => (player = TALDAREN.Logic.LogicDataBase.instance.GetPlayerData() as BrisanixLogicPlayerData) != titlePlayer, 600));
				Assert.Equal(1001, player.brisanixEquipments.GetMasterID(player.brisanixDecks[0].user_weapon_id));
				Assert.Equal(1, player.brisanixDecks[0].active_skill_ids[0]);
				Assert.Empty(Program.presses);
			}, "OkButtonSprite", "OKButton", "Button1Sprite");
		}

		[Fact]
		public void TitleGoesOnToCharacterCreationWhenTheServerTimeRequestFails()
		{
			WithServer(() =>
			{
				GameServerStandIn.SetError("/servertime", (int)TALDAREN.Network.ApiErrorCode.ERROR_DATA_NOT_FOUND, "no such data");
				Engine.LoadScene("Title");

				// The clock stays unadjusted and the load goes on.
				Assert.True(StepToCharacterCreate());
				Assert.NotNull(GameServerStandIn.LastPosted("/servertime"));
			}, "OkButtonSprite", "OKButton");
		}
	}
}
