using System;
using System.Collections.Generic;
using System.IO;
using GameServer.Protocol;
using TALDAREN;
using TALDAREN.Logic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class HomeTests : IDisposable
	{
		public HomeTests()
		{
			Engine.Reset();
			Application.SetDataRoot(Path.Combine(Path.GetTempPath(), "game-tests-home"));
			Program.StartScene("HomeTest", GameServerStandIn.Start(Application.dataPath));
		}

		public void Dispose()
		{
			GameServerStandIn.Stop();
		}

		static FloorDesc Floor(int id, int patternID, int x, int z)
		{
			return new FloorDesc { id = id, patternID = patternID, gridX = x, gridZ = z };
		}

		[Fact]
		public void TheServersUnitListPutsEachUnitOnItsFloor()
		{
			LogicTests.LoadBase(1000);

			Assert.Equal(2, FloorChecker.currentFloorNum);
			Assert.NotNull(FloorDataHelper.GetFloorSkinInfo(1));
			LogicUnit plant = LogicDataBase.instance.GetUnitObject(3);
			GridVector2 floor2 = FloorGridUtil.FloorGrid2LogicGrid(1, 0);
			Assert.Equal(floor2.x + 8, plant.x);
			Assert.Equal(8, plant.z);
			LogicUnit stone = LogicDataBase.instance.GetUnitObject(1);
			Assert.Equal(4, stone.x);
			Assert.Equal(LogicUnitStatus.Normal, stone.status);
			Assert.Equal(1, FloorGridUtil.GetNumOfUnitsOnFloor(1));
			Assert.Equal(6, FloorGridUtil.GetNumOfUnitsOnFloor(2));
			Assert.Contains(plant, FloorGridUtil.FindLogicUnits(2));
		}

		[Fact]
		public void ANewFloorGoesBesideTheBossFloorAndEveryFloorMustStayConnected()
		{
			LogicTests.LoadBase(1000);

			Assert.True(FloorChecker.canBuildNewFloor);
			GridVector2 grid = FloorGridUtil.FindGridForNewFloor();
			Assert.Equal(0, grid.x);
			Assert.Equal(1, grid.z);

			List<FloorDesc> layout = new List<FloorDesc> { Floor(1, 1, 0, 0), Floor(2, 3, 1, 0), Floor(3, 3, 1, 1) };
			Assert.True(FloorChecker.IsAllFloorConnected(layout));
			layout[1].gridX = 2;
			Assert.False(FloorChecker.IsAllFloorConnected(layout));

			FloorDataHelper.RegisterFloorDesc(Floor(3, 3, 0, 1));
			FloorDataHelper.RegisterFloorDesc(Floor(4, 3, 1, 1));
			Assert.False(FloorChecker.canBuildNewFloor);
		}

		[Fact]
		public void TheShopBuildsOnlyWithTheStorageAndResourcesForTheCost()
		{
			BrisanixLogicPlayerData player = LogicTests.LoadBase(100);
			const int Mine = 200001;

			Assert.Equal(CostActionCheckResult.NotEnoughStorage, UnitManager.instance.CanCreateUnit(Mine));

			UserUnitsList.Unit vault = new UserUnitsList.Unit { unit_id = 10, building_id = 201001, level = 1, user_floor_id = 2, x = 2, z = 2 };
			LogicDataBase.instance.AddLogicUnit(BrisanixLogicUnitFactory.instance.RegisterUnit(vault));
			Assert.Equal(CostActionCheckResult.NotEnoughResource, UnitManager.instance.CanCreateUnit(Mine));

			player.SetResource(ResourceType.Gold, 150);
			Assert.Equal(CostActionCheckResult.Success, UnitManager.instance.CanCreateUnit(Mine));
		}
	}
}
