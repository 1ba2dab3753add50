using System;
using System.IO;
using GameServer.Protocol;
using Newtonsoft.Json;
using TALDAREN;
using TALDAREN.Logic;
using UnityEngine;
using Worker;
using Xunit;

namespace Game.Tests
{
	public class LogicTests : IDisposable
	{
		const int Mine = 200001;
		const int GoldVault = 201001;
		const int BrisanixStone = 100001;

		public LogicTests()
		{
			Engine.Reset();
			Application.SetDataRoot(Path.Combine(Path.GetTempPath(), "game-tests-logic"));
			Program.StartScene("LogicTest", GameServerStandIn.Start(Application.dataPath));
			Clock.instance.Adjust(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
		}

		public void Dispose()
		{
			Clock.instance.Adjust(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
			GameServerStandIn.Stop();
		}

		// The master data file as the game keeps it after download, loaded by the title's holder.
		internal static WorkerMasterData LoadMasterData()
		{
			File.Copy(Path.Combine(Application.dataPath, CommonDefine.MasterDataFileName),
				Path.Combine(DataSaveUtil.AppExtPath, CommonDefine.MasterDataFileName), true);
			WorkerMasterData masterData = new GameObject("WorkerMasterData").AddComponent<WorkerMasterData>();
			masterData.Initialize(false, string.Empty, string.Empty);
			return masterData;
		}

		// The player's base as the title's loader sets it up from the server's unit list.
		static BrisanixLogicPlayerData LoadBase(long gold)
		{
			LoadMasterData();
			LogicDataBase.instance.SetPlayerData(new BrisanixLogicPlayerData());
			UserUnitsList.Response units = JsonConvert.DeserializeObject<UserUnitsList.Response>(
				File.ReadAllText(Path.Combine(Application.dataPath, "server/user_units/list.json")));
			LogicDataBase.instance.ClearUnitObjectHash();
			LogicGrid.instance.ClearAll();
			SingletonMonoBehaviour<FloorManager>.instance.InitializeFromServerData(units, false);
			BrisanixLogicUnitFactory.instance.RestoreUnit(units);
			BrisanixLogicPlayerData player = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
			player.SetResource(ResourceType.Gold, gold);
			player.SetResource(ResourceType.Mana, 1000);
			BrisanixServiceManager manager = BrisanixServiceManager.instance;
			Engine.Step();
			return player;
		}

		static CommandResult Build(int buildingID, int unitID, int x, int z)
		{
			return LogicCommandDispatcher.instance.Process(new LogicCommand(unitID, new CommandBuildArgs(buildingID, unitID, x, z)));
		}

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
			WorkerMasterData masterData = LoadMasterData();

			Assert.True(masterData.isInitialized);
			Assert.Same(masterData, WorkerMasterData.instance);
			Assert.Equal(300, (int)masterData.buildingMaster[Mine].level_info[1].creation_cost);
			Assert.Equal(3, masterData.floorMaster.list.Count);
		}

		[Fact]
		public void BuildPaysItsCostAndPlacesTheUnitAndIsRefusedWithoutTheGold()
		{
			BrisanixLogicPlayerData player = LoadBase(200);

			Assert.Equal(CommandResult.Success, Build(Mine, 10, 30, 30));

			LogicUnit mine = LogicDataBase.instance.GetUnitObject(10);
			Assert.Equal(50, player.GetResource(ResourceType.Gold));
			Assert.Equal(LogicUnitStatus.UnderConstruction, mine.status);
			Assert.Equal(10, LogicGrid.instance.map[31, 31]);

			Assert.Equal(CommandResult.Failed, Build(Mine, 11, 40, 40));
			Assert.Equal(50, player.GetResource(ResourceType.Gold));
			Assert.Null(LogicDataBase.instance.GetUnitObject(11));
			Assert.Equal(0, LogicGrid.instance.map[40, 40]);
		}

		[Fact]
		public void AMineCollectsWhatItMadeThenUpgradesForItsCost()
		{
			BrisanixLogicPlayerData player = LoadBase(1000);
			Assert.Equal(CommandResult.Success, Build(GoldVault, 10, 30, 30));
			Assert.Equal(CommandResult.Success, Build(Mine, 11, 40, 40));
			PassTime(20);
			LogicUnit mine = LogicDataBase.instance.GetUnitObject(11);
			Assert.Equal(1, mine.level);
			Assert.Equal(850, player.GetResource(ResourceType.Gold));

			PassTime(3600);
			Assert.Equal(CommandResult.Success, LogicCommandDispatcher.instance.Process(new LogicCommand(11, new CommandCollectArgs())));
			Assert.Equal(1050, player.GetResource(ResourceType.Gold));

			Assert.Equal(CommandResult.Success, LogicCommandDispatcher.instance.Process(new LogicCommand(11, new CommandUpgradeArgs(Clock.instance.GetTime()))));
			Assert.Equal(750, player.GetResource(ResourceType.Gold));
			Assert.Equal(LogicUnitStatus.Upgrading, mine.status);
		}
	}
}
