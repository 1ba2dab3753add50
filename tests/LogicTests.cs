/*
 * Tests the base-building logic, master data loading, shop, skill and forge flows against a local
 * GameServerStandIn that the constructor starts and Dispose stops around each test. Most tests
 * call LoadBase, which runs the game's loader against that server and then sets the player's gold.
 * Logic commands go through LogicCommandDispatcher with a unit ID as the target. PassTime moves
 * the shared Clock forward and then queries every unit, so that timed work settles. Coroutine
 * flows are driven by stepping the engine until a condition holds or the step limit is reached.
 */
using System;
using System.Collections;
using System.IO;
using GameServer.Protocol;
using TALDAREN;
using TALDAREN.Logic;
using UnityEngine;
using Worker;
using Xunit;

namespace Game.Tests
{
	public class LogicTests : IDisposable
	{
		/// <summary>
		/// Building IDs from the master data; the gold checks below trace the Mine's costs.
		/// </summary>
		const int Mine = 200001;
		const int GoldVault = 201001;

		/// <summary>
		/// xUnit makes a new instance for each test, so this runs before every one: it clears
		/// engine state, points the data root at this class's temp folder, starts the scene against
		/// a new server and sets the game clock to real time.
		/// </summary>
		public LogicTests()
		{
			Engine.Reset();
			Application.SetDataRoot(Path.Combine(Path.GetTempPath(), "game-tests-logic"));
			Program.StartScene("LogicTest", GameServerStandIn.Start(Application.dataPath));
			Clock.instance.Adjust(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
		}

		/// <summary>
		/// Puts the clock back to real time, because PassTime moves it ahead, and stops the server
		/// so that the next test starts its own.
		/// </summary>
		public void Dispose()
		{
			Clock.instance.Adjust(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
			GameServerStandIn.Stop();
		}

		// The player's base as the title's holders and loader set it up: the master data, the unit list
		// and the player status from the server.
		internal static BrisanixLogicPlayerData LoadBase(long gold)
		{
			new GameObject("GameInfoBrisanix").AddComponent<GameInfoBrisanix>();
			new GameObject("WorkerMasterData").AddComponent<WorkerMasterData>();
			BrisanixGameLoad loader = new GameObject("BrisanixGameLoad").AddComponent<BrisanixGameLoad>();
			// The player data is registered before the load runs, and the object read back
			// afterwards is whatever the load left in LogicDataBase.
			LogicDataBase.instance.SetPlayerData(new BrisanixLogicPlayerData());
			// The server connection starts on the manager's first frame.
			Assert.NotNull(BrisanixServiceManager.instance);
			Engine.Step();
			bool done = false;
			loader.StartCoroutine(Load(loader, () => done = true));
			// Each step sleeps 5 ms so that server replies can arrive; the load must finish within
			// the limit or the test fails.
			Assert.True(Engine.StepUntil(() => { System.Threading.Thread.Sleep(5); return done; }, 600));
			BrisanixLogicPlayerData player = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
			// Gold is set after the load, so it overwrites whatever the server status gave with
			// the amount each test traces its costs from.
			player.SetResource(ResourceType.Gold, gold);
			return player;
		}

		/// <summary>
		/// Loads in the game's order (clear, master data, then scene-loaded data), waiting on each
		/// as a nested coroutine before done is called.
		/// </summary>
		static IEnumerator Load(BrisanixGameLoad loader, Action done)
		{
			loader.InitializeClear();
			yield return loader.StartCoroutine(loader.LoadMasterData());
			yield return loader.StartCoroutine(loader.LoadAtSceneLoaded());
			done();
		}

		[Fact]
		public void AFailedMasterVersionRequestShowsTheRebootDialogInsteadOfWaiting()
		{
			new GameObject("GameInfoBrisanix").AddComponent<GameInfoBrisanix>();
			new GameObject("WorkerMasterData").AddComponent<WorkerMasterData>();
			BrisanixGameLoad loader = new GameObject("BrisanixGameLoad").AddComponent<BrisanixGameLoad>();
			Assert.NotNull(BrisanixServiceManager.instance);
			Engine.Step();
			Program.SetArtPlaceholders();
			NGUIBridge.CacheMainPanel();
			new GameObject("BrisanixGameSystemManager").AddComponent<BrisanixGameSystemManager>();
			// The error is registered before the request starts, so the first /master/version call
			// fails; the test passes only if a dialog opens within the step limit.
			GameServerStandIn.SetError("/master/version", (int)TALDAREN.Network.ApiErrorCode.ERROR_DATA_NOT_FOUND, "no such data");

			loader.StartCoroutine(loader.LoadMasterData());

			Assert.True(Engine.StepUntil(() => { System.Threading.Thread.Sleep(5); return DialogManager.instance.isActive; }, 600));
		}

		/// <summary>
		/// Builds buildingID as unit unitID with its origin at grid cell (x, z); the new unit's ID
		/// is also the command's target.
		/// </summary>
		static CommandResult Build(int buildingID, int unitID, int x, int z)
		{
			return LogicCommandDispatcher.instance.Process(new LogicCommand(unitID, new CommandBuildArgs(buildingID, unitID, x, z)));
		}

		/// <summary>
		/// Moves the shared clock forward, then asks the dispatcher for every unit's data at the
		/// new time; the tests rely on this step to see construction and queued work finish.
		/// </summary>
		static void PassTime(long seconds)
		{
			Clock.instance.Adjust(Clock.instance.GetTime() + seconds);
			foreach (LogicUnit unit in LogicDataBase.instance.GetAllUnit())
			{
				LogicCommandDispatcher.instance.GetUnitData(unit.unitID, Clock.instance.GetTime());
			}
		}

		[Fact]
		public void MasterDataLoadsFromTheShippedGzipFile()
		{
			// Where the game keeps the file after download.
			File.Copy(Path.Combine(Application.dataPath, CommonDefine.MasterDataFileName),
				Path.Combine(DataSaveUtil.AppExtPath, CommonDefine.MasterDataFileName), true);
			WorkerMasterData masterData = new GameObject("WorkerMasterData").AddComponent<WorkerMasterData>();

			// With no download arguments, the file copied to AppExtPath is what gets parsed; the
			// component also registers itself as the singleton.
			masterData.Initialize(false, string.Empty, string.Empty);

			Assert.True(masterData.isInitialized);
			Assert.Same(masterData, WorkerMasterData.instance);
			Assert.Equal(300, (int)masterData.buildingMaster[Mine].level_info[1].creation_cost);
			Assert.Equal(4, masterData.floorMaster.list.Count);
		}

		[Fact]
		public void BuildPaysItsCostAndPlacesTheUnitAndIsRefusedWithoutTheGold()
		{
			BrisanixLogicPlayerData player = LoadBase(200);

			// Starting from 200 gold, the mine leaves 50, so it costs 150; the footprint covers
			// (31, 31) as well as its origin (30, 30).
			Assert.Equal(CommandResult.Success, Build(Mine, 11, 30, 30));

			LogicUnit mine = LogicDataBase.instance.GetUnitObject(11);
			Assert.Equal(50, player.GetResource(ResourceType.Gold));
			Assert.Equal(LogicUnitStatus.UnderConstruction, mine.status);
			Assert.Equal(11, LogicGrid.instance.map[31, 31]);

			// The second mine needs 150 but only 50 is left, so no gold is taken, no unit 12
			// exists and its cell stays 0.
			Assert.Equal(CommandResult.Failed, Build(Mine, 12, 40, 40));
			Assert.Equal(50, player.GetResource(ResourceType.Gold));
			Assert.Null(LogicDataBase.instance.GetUnitObject(12));
			Assert.Equal(0, LogicGrid.instance.map[40, 40]);
		}

		[Fact]
		public void ABuildOverAnotherUnitLeavesNoCellMarkedWithItsID()
		{
			LoadBase(1000);
			Assert.Equal(CommandResult.Success, Build(Mine, 11, 30, 30));

			// The footprint's first cells are free and its last one is the first mine's.
			Build(Mine, 12, 29, 29);

			// Whatever the result of the overlapping build, (29, 29) holds no ID and the first
			// mine keeps (30, 30).
			Assert.Equal(0, LogicGrid.instance.map[29, 29]);
			Assert.Equal(11, LogicGrid.instance.map[30, 30]);
		}

		[Fact]
		public void QueuedMonstersAndSpellsAllFinishWhenTheirTimesHavePassed()
		{
			LoadBase(1000);
			new GameObject("BrisanixSoundManager").AddComponent<BrisanixSoundManager>();
			// Units 7 and 8 are the loaded base's monster camp and spell lab; each refine queues
			// type 1.
			for (int i = 0; i < 3; i++)
			{
				Assert.Equal(CommandResult.Success, LogicCommandDispatcher.instance.Process(new LogicCommand(7, new CommandMonsterRefineArgs(1))));
			}
			Assert.Equal(CommandResult.Success, RefineSpell());
			Assert.Equal(CommandResult.Success, RefineSpell());

			// Three 20 s monsters and two 60 s spells.
			PassTime(120);

			Assert.Equal(3, ((LogicUMonsterCamp)LogicDataBase.instance.GetUnitObject(7)).GetStockedNum(1));
			Assert.Equal(2, LogicDataBase.instance.GetUnitObject(8).GetStockedSpells()[0].num);
		}

		[Fact]
		public void AMagicLabCountsEverySpellOfAnEntryAgainstItsCapacity()
		{
			LoadBase(1000);
			LogicUSpellFactories lab = (LogicUSpellFactories)LogicDataBase.instance.GetUnitObject(8);

			// Two of the same spell fill the lab's two places.
			Assert.Equal(CommandResult.Success, RefineSpell());
			Assert.Equal(CommandResult.Success, RefineSpell());

			// Both spells sit in one entry yet fill the lab, so capacity counts spells rather than
			// entries.
			Assert.False(lab.HasCapacity());
		}

		static CommandResult RefineSpell()
		{
			return LogicCommandDispatcher.instance.Process(new LogicCommand(8, new CommandSpellRefineArgs(1)));
		}

		[Fact]
		public void AMineCollectsWhatItMadeThenUpgradesForItsCost()
		{
			BrisanixLogicPlayerData player = LoadBase(1000);
			// Gold goes from 1000 to 850 over the two builds, and the 20 s pass brings the mine to
			// level 1.
			Assert.Equal(CommandResult.Success, Build(GoldVault, 11, 30, 30));
			Assert.Equal(CommandResult.Success, Build(Mine, 12, 40, 40));
			PassTime(20);
			LogicUnit mine = LogicDataBase.instance.GetUnitObject(12);
			Assert.Equal(1, mine.level);
			Assert.Equal(850, player.GetResource(ResourceType.Gold));

			// An hour's production is collected: 850 + 200 = 1050.
			PassTime(3600);
			Assert.Equal(CommandResult.Success, LogicCommandDispatcher.instance.Process(new LogicCommand(12, new CommandCollectArgs())));
			Assert.Equal(1050, player.GetResource(ResourceType.Gold));

			// The upgrade takes 300, the cost the master-data test reads at level_info[1]: 1050 −
			// 300 = 750.
			Assert.Equal(CommandResult.Success, LogicCommandDispatcher.instance.Process(new LogicCommand(12, new CommandUpgradeArgs(Clock.instance.GetTime()))));
			Assert.Equal(750, player.GetResource(ResourceType.Gold));
			Assert.Equal(LogicUnitStatus.Upgrading, mine.status);
		}

		[Fact]
		public void ABoostWithoutTheGemsIsRefusedAndTheMineIsNotBoosted()
		{
			LoadBase(1000);
			Assert.Equal(CommandResult.Success, Build(GoldVault, 11, 30, 30));
			Assert.Equal(CommandResult.Success, Build(Mine, 12, 40, 40));
			PassTime(20);

			Assert.Equal(CommandResult.Failed, LogicCommandDispatcher.instance.Process(new LogicCommand(12, new CommandBoostArgs())));
			Assert.False(LogicDataBase.instance.GetUnitObject(12).isBoosting);
		}

		[Fact]
		public void RemovingAnObstacleWithoutTheGoldIsRefused()
		{
			BrisanixLogicPlayerData player = LoadBase(50);
			// Unit 3 is an obstacle in the loaded base; 50 gold is not enough to remove it, so
			// nothing changes.
			LogicUnit plant = LogicDataBase.instance.GetUnitObject(3);

			Assert.Equal(CommandResult.Failed, LogicCommandDispatcher.instance.Process(new LogicCommand(3, new CommandRemoveArgs())));
			Assert.Equal(LogicUnitStatus.Normal, plant.status);
			Assert.Equal(50, player.GetResource(ResourceType.Gold));
		}

		[Fact]
		public void SelectingABuildingInTheShopOpensItsPlacementWithTheItem()
		{
			LoadBase(1000);
			BrisanixShopManager.instance.Initialize();
			new GameObject("BrisanixGameSystemManager").AddComponent<BrisanixGameSystemManager>();
			CameraCtrl.instance.gameObject.AddComponent<Camera>();

			// Shop item 2 is the mine; one step lets the selection open the placement controller.
			BrisanixShopManager.instance.OnSelectItem(2);
			Engine.Step();

			Assert.True(NewBuildingController.instance.isOpend);
			Assert.Equal(Mine, NewBuildingController.instance.itemInfo.buildingID);
		}

		[Fact]
		public void ARefusedSkillLevelUpLeavesTheUsedPointsAlone()
		{
			BrisanixLogicPlayerData player = LoadBase(1000);
			// The only skill point is spent on unlocking skill 1, so no point is left for the
			// level-up below.
			player.AddSkillPoint(1);
			SkillMaster skill = WorkerMasterData.instance.skillMaster[1];
			Run(BrisanixEditSkill_EditSkillPage2Controller.RequestUnlockSkill(new SkillMaster[] { skill }));
			Assert.Equal(1, player.used_skill_point);

			Run(BrisanixEditSkill_EditSkillPage2Controller.RequestLevelupSkill(skill, null));

			Assert.Equal(1, player.used_skill_point);
			Assert.Equal(1, BrisanixSkillManager.instance.GetSkillLv(1));
		}

		[Fact]
		public void ASkillSlotSaveTheServerRefusesKeepsTheSkillPageOpenAndCachesNothing()
		{
			BrisanixLogicPlayerData player = LoadBase(1000);
			// A player who has unlocked skill 1, so the class stands at level 1.
			player.AddSkillPoint(1);
			Run(BrisanixEditSkill_EditSkillPage2Controller.RequestUnlockSkill(new SkillMaster[] { WorkerMasterData.instance.skillMaster[1] }));
			// The defence deck holds skill 1, which is not for boss use, so leaving the page sends the cleared slots.
			player.SetSkillSlot(new[] { 1, 0, 0, 0 }, 99);
			player.clear_event_tutorials.Add("1");
			new GameObject("BrisanixGameSystemManager").AddComponent<BrisanixGameSystemManager>();
			// The page's layout isn't here: its container with the children that the page looks up.
			GameObject container = new GameObject("SkillEditPage");
			foreach (string child in new[] { "SkillSlotContainer", "SkillPointContainer", "WeaponPartsSprite", "SkillPassiveDialogPanel", "SkillWeaponDialogPanel", "SkillOneMoreDialogPanel", "SkillHelpPanel", "SkillMaskPanel" })
			{
				new GameObject(child).transform.parent = container.transform;
			}
			GameObject slot = new GameObject("ActiveSkillSlotContainer");
			slot.transform.parent = container.transform.Find("SkillSlotContainer");
			slot.AddComponent<UISprite>();
			slot.AddComponent<BrisanixEditSkill_DragSkillSurface>();
			new GameObject("SkillPageScroll View").AddComponent<UIScrollView>().transform.parent = container.transform;
			((GameObject)Resources.Load("Prefabs/UI/MyPage/EditSkill/ActiveSkillButton")).AddComponent<UISprite>();
			BrisanixEditSkill_EditSkillPage2Controller page = new GameObject("page").AddComponent<BrisanixEditSkill_EditSkillPage2Controller>();
			page.pageContainer = container;
			// Opens deck 99, whose slots were set above, then makes the equip call sent on leaving
			// the page fail.
			page.OpenDeck(99);
			GameServerStandIn.SetError("/user_decks/equip", (int)TALDAREN.Network.ApiErrorCode.ERROR_DATA_NOT_FOUND, "refused");

			GameObject close = new GameObject("SkillEditCloseButton");
			page.ClickButton(close.AddComponent<UIButton>());
			// Waits for the refusal message to reach the connector, then steps three frames so the
			// page can handle the failure.
			Assert.True(Engine.StepUntil(() => { System.Threading.Thread.Sleep(5); return TALDAREN.Network.NetworkConnector.instance.currentErrorMessage == "refused"; }, 600));
			Engine.Step();
			Engine.Step();
			Engine.Step();

			// After the refusal, the page stays open, nothing is cached for deck 99 and the slots
			// keep their earlier values.
			Assert.True(page.isOpen);
			Assert.Null(Singleton<MyPageSkillSetCache>.instance.Resotre(99, (BrisanixJobType)player.GetJobType(99)));
			Assert.Equal(new[] { 1, 0, 0, 0 }, player.GetSkillSlot(99));
		}

		[Fact]
		public void AForgeForgesWithTheMaterialsItNeedsAndTakesItsGoldOnceThroughTheMaterialDialog()
		{
			BrisanixLogicPlayerData player = LoadBase(1150);
			BrisanixForgeManager.instance.Initialize(new[] { new PlayersStatus.Response.Materials { material_id = 1, num = 2 } });
			BrisanixLogicUForge forge = (BrisanixLogicUForge)LogicDataBase.instance.GetUnitObject(6);

			// Two of material 1 are not enough, so the direct command is refused.
			Assert.Equal(CommandResult.Failed, Forge());
			Assert.Equal(BrisanixLogicUForge.State.Waiting, forge.state);

			// The material dialog's start button pays the forging cost and starts the forging.
			BrisanixForgeManager.instance.AddMaterial(1, 1);
			Program.SetArtPlaceholders();
			NGUIBridge.CacheMainPanel();
			new GameObject("BrisanixGameSystemManager").AddComponent<BrisanixGameSystemManager>();
			BrisanixForgeManager.instance.currentUnit = forge;
			// Selecting material 1 opens the material dialog; on each step, AnswerDialog gives the
			// queued press to its start button.
			BrisanixForgeManager.instance.OnForgingMaterialSelected(BrisanixForgeManager.instance.materials[1]);
			Program.presses.Clear();
			Program.presses.Enqueue("ForgingMaterialStartButton");
			Assert.True(Engine.StepUntil(() => { Program.AnswerDialog(); return forge.state == BrisanixLogicUForge.State.Forging; }, 300));
			// The cost is taken once (1150 − 200 = 950), and the stock of material 1 is used up.
			Assert.Equal(950, player.GetResource(ResourceType.Gold));
			Assert.Equal(0, BrisanixForgeManager.instance.materials[1].num);
			// The forged item can be set after the state change, so the test waits until it is
			// equipment 1001.
			Assert.True(Engine.StepUntil(() => { System.Threading.Thread.Sleep(5); return forge.currentForgingItem.equipmentID == 1001; }, 600));
		}

		static CommandResult Forge()
		{
			return LogicCommandDispatcher.instance.Process(new LogicCommand(6, new Brisanix.Logic.CommandForgingArgs(6, 1)));
		}

		/// <summary>
		/// Runs an IEnumerator to its end on a new runner object and fails the test if it has not
		/// finished within the step limit.
		/// </summary>
		static void Run(IEnumerator job)
		{
			bool done = false;
			new GameObject("runner").AddComponent<CoroutineRunner>().StartCoroutine(Wrap(job, () => done = true));
			Assert.True(Engine.StepUntil(() => { System.Threading.Thread.Sleep(5); return done; }, 600));
		}

		/// <summary>
		/// Yielding the job runs it as a nested coroutine, so done is called only after the job has
		/// finished.
		/// </summary>
		static IEnumerator Wrap(IEnumerator job, Action done)
		{
			yield return job;
			done();
		}
	}
}
