/*
 * Tests for the developer tools: saving and loading map editor files, the NG word check on names,
 * building and exporting a raid map in the map editor, the dialog shown when the master version
 * request fails, and the debug option page's background toggle. This class has no constructor, so
 * each test resets Engine and sets a data root itself where it needs them. File tests use file
 * names made unique with a GUID and delete their files in finally.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using TALDAREN;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class DevelopTests
	{
		[Fact]
		public void MapEditorSaveIsReadBackWithTheSameUnits()
		{
			// The "N" format gives 32 hex digits without hyphens, so parallel or repeated runs
			// don't clash on the file.
			string fileName = "raidmap_test_" + Guid.NewGuid().ToString("N") + ".json";
			DevelopEditMapSaveData saved = new DevelopEditMapSaveData();
			DevelopRaitMapInfo map = new DevelopRaitMapInfo();
			DevelopRaidMapUnitList unit = new DevelopRaidMapUnitList();
			unit.unit_id = 3;
			unit.building_id = 200001;
			unit.user_floor_id = 2;
			unit.level = 4;
			unit.x = 7;
			unit.z = 11;
			map.unit_list.Add(unit);
			// Stores the map under index 1, and that is the index read back below.
			saved.maps[1] = map;
			saved.last_map_id_count = 2;
			try
			{
				Assert.True(DevelopEditMapFile.Export(fileName, saved));

				DevelopEditMapSaveData read = DevelopEditMapFile.Import<DevelopEditMapSaveData>(fileName);

				Assert.Equal(2, read.last_map_id_count);
				DevelopRaidMapUnitList back = Assert.Single(read.maps[1].unit_list);
				// Compares all six unit fields at once, in the order they were set.
				Assert.Equal(new[] { 3, 200001, 2, 4, 7, 11 }, new[] { back.unit_id, back.building_id, back.user_floor_id, back.level, back.x, back.z });
				// Importing a file that doesn't exist gives null rather than an exception.
				Assert.Null(DevelopEditMapFile.Import<DevelopEditMapSaveData>("raidmap_missing_" + fileName));
			}
			finally
			{
				File.Delete(Path.Combine(DevelopFileSave.SavePath, fileName));
			}
		}

		[Fact]
		public void NameCheckRefusesANameHoldingAnNGWordAndPassesAnother()
		{
			Engine.Reset();
			new GameObject("NGWordManager").AddComponent<NGWordManager>();

			// A value of true means the name holds an NG word. Both spellings of admin are
			// refused, one broken up by symbols, spaces and mixed case. "Ada" passes.
			Assert.True(NGWordManager.instance.CheckWord("A-d m_i N!"));
			Assert.True(NGWordManager.instance.CheckWord("Knight admin"));
			Assert.False(NGWordManager.instance.CheckWord("Knight Ada"));
		}

		[Fact]
		public void MapEditorBuildsTheDefaultMapAndExportsItOnceVerified()
		{
			Engine.Reset();
			// A fresh GUID data root keeps editor files from other runs out of this test.
			Application.SetDataRoot(Path.Combine(Path.GetTempPath(), "game-tests-develop-" + Guid.NewGuid().ToString("N")));
			Program.StartScene("DevelopEditMap", GameServerStandIn.Start(Application.dataPath));
			// What the editor's scene holds: the floor and unit folders, the unit box prefab, the floor prefab's lock
			// child, and the master data holder and config that the title leaves.
			new GameObject("Floor").transform.parent = new GameObject("World").transform;
			new GameObject("Unit");
			// The unit box prefab gets a DevelopUnit component so the units created below have
			// one.
			DevelopEditMapPrefabStorage.instance.developUnitBoxPrefab = Engine.CreateAsset("DevelopUnitBox");
			DevelopEditMapPrefabStorage.instance.developUnitBoxPrefab.AddComponent<DevelopUnit>();
			new GameObject("hit").transform.parent = Resources.Load<GameObject>("Floor").transform;
			new GameObject("WorkerMasterData").AddComponent<Worker.WorkerMasterData>();
			new GameObject("TALDARENConfig").AddComponent<TALDAREN.TALDARENConfig>();
			Assert.NotNull(BrisanixServiceManager.instance);
			DevelopEditMapController editor = DevelopEditMapController.instance;
			try
			{
				// The editor builds its default map over several frames using server replies; it
				// must end with three floors whose patterns are 1, 4 and 2, in that order.
				Assert.True(Engine.StepUntil(() => { Thread.Sleep(5); return editor.editFlooMap.Count == 3; }, 600));
				Assert.Equal(new[] { 1, 4, 2 }, editor.editFlooMap.ConvertAll(f => f.patternID).ToArray());

				// Unit positions below are offsets from the logic-grid origin of the third floor.
				GridVector2 origin = FloorGridUtil.FloorGrid2LogicGrid(editor.editFlooMap[2].gridX, editor.editFlooMap[2].gridZ);
				DevelopUnit portal = DevelopFloorCreater.CreateUnit(-1, 900001, 1, origin.x + 2, origin.z + 2, 0);
				portal.ApplyPosition();
				// A second unit on the portal's cell is refused (appliedPosition stays false) and
				// is destroyed so it is neither verified nor exported.
				DevelopUnit refused = DevelopFloorCreater.CreateUnit(-1, 901001, 1, origin.x + 2, origin.z + 2, 0);
				refused.ApplyPosition();
				Assert.False(refused.appliedPosition);
				DevelopFloorCreater.DestroyUnit(refused);
				DevelopUnit summoner = DevelopFloorCreater.CreateUnit(-1, 901001, 1, origin.x + 6, origin.z + 6, 0);
				summoner.ApplyPosition();
				// Verify fails while the summoner has no monsters set.
				Assert.False(Singleton<DevelopEditMapList>.instance.Verify());
				summoner.SetupMonster(1, 1, 2, true);

				// Writes the map to slot 0 under a name. Export then writes the export file, and
				// its last map is the one just written: 3 floors and 2 units, the portal and the
				// summoner.
				Singleton<DevelopEditMapList>.instance.Write(0, "Test map");
				DevelopEditMapExporter.Export();

				DevelopEditMapExportData exported = DevelopEditMapFile.Import<DevelopEditMapExportData>(DevelopEditMapFile.RaidMapExportFileName);
				DevelopRaitMapInfo map = exported.maps[exported.maps.Count - 1];
				Assert.Equal(3, map.floor_list.Count);
				Assert.Equal(2, map.unit_list.Count);
				Assert.Equal(2, map.unit_list.Find(u => u.building_id == 901001).monsters[0].num);

				// Changing the portal into a portal keeps one portal order; into another building leaves none.
				DevelopFloorCreater.ChangeUnit(portal.unitID, 900001, 1);
				Assert.Equal(2, editor.raidPortalOrderCounter);
				DevelopFloorCreater.ChangeUnit(portal.unitID, 901001, 1);
				Assert.Equal(1, editor.raidPortalOrderCounter);
			}
			finally
			{
				// Deletes both editor files so later runs don't read them.
				File.Delete(Path.Combine(DevelopFileSave.SavePath, DevelopEditMapFile.RaidMapSaveFileName));
				File.Delete(Path.Combine(DevelopFileSave.SavePath, DevelopEditMapFile.RaidMapExportFileName));
				GameServerStandIn.Stop();
			}
		}

		[Fact]
		public void AFailedMasterVersionRequestShowsTheConnectionErrorDialogInsteadOfWaiting()
		{
			Engine.Reset();
			Program.SetArtPlaceholders();
			Program.StartScene("DevelopEditMap", GameServerStandIn.Start(Application.dataPath));
			NGUIBridge.CacheMainPanel();
			Assert.NotNull(BrisanixServiceManager.instance);
			Assert.NotNull(DevelopEditMapController.instance);
			// Adds the game system manager after the editor scene has started.
			new GameObject("BrisanixGameSystemManager").AddComponent<BrisanixGameSystemManager>();
			// Makes /master/version answer with ERROR_DATA_NOT_FOUND. The test passes once a
			// dialog becomes active within 600 frames.
			GameServerStandIn.SetError("/master/version", (int)TALDAREN.Network.ApiErrorCode.ERROR_DATA_NOT_FOUND, "no such data");
			try
			{
				Assert.True(Engine.StepUntil(() => { Thread.Sleep(5); return DialogManager.instance.isActive; }, 600));
			}
			finally
			{
				GameServerStandIn.Stop();
			}
		}

		[Fact]
		public void OptionPageBackgroundButtonReachesTheOperator()
		{
			Engine.Reset();
			GameObject folder = new GameObject("scene_singleton");
			new GameObject("DebugBattleCheckOperator").transform.parent = folder.transform;
			DebugBattleCheckOperator battleCheck = DebugBattleCheckOperator.instance;
			GameObject background = new GameObject("Background3D");
			// Reflection sets the private m_3DBackgroundObjects field to this one object, so the
			// toggle acts on a background the test can check.
			typeof(DebugBattleCheckOperator).GetField("m_3DBackgroundObjects", BindingFlags.NonPublic | BindingFlags.Instance)
				.SetValue(battleCheck, new GameObject[] { background });

			// Creating the page builds its buttons; the test finds the one named "Background"
			// among all Buttons.
			new DebugBattlePageOption();
			Button button = Array.Find(UnityEngine.Object.FindObjectsOfType<Button>(), b => b.name == "Background");
			// The first press hides the background and the operator reports it inactive. The
			// second press shows it again.
			button.Press();

			Assert.False(background.activeSelf);
			Assert.False(battleCheck.IsActive3DBackfround());
			button.Press();
			Assert.True(background.activeSelf);
		}
	}
}
