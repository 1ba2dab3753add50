using System;
using System.IO;
using System.Reflection;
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
			saved.maps[1] = map;
			saved.last_map_id_count = 2;
			try
			{
				Assert.True(DevelopEditMapFile.Export(fileName, saved));

				DevelopEditMapSaveData read = DevelopEditMapFile.Import<DevelopEditMapSaveData>(fileName);

				Assert.Equal(2, read.last_map_id_count);
				DevelopRaidMapUnitList back = Assert.Single(read.maps[1].unit_list);
				Assert.Equal(new[] { 3, 200001, 2, 4, 7, 11 }, new[] { back.unit_id, back.building_id, back.user_floor_id, back.level, back.x, back.z });
				Assert.Null(DevelopEditMapFile.Import<DevelopEditMapSaveData>("raidmap_missing_" + fileName));
			}
			finally
			{
				File.Delete(Path.Combine(DevelopFileSave.SavePath, fileName));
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
			typeof(DebugBattleCheckOperator).GetField("m_3DBackgroundObjects", BindingFlags.NonPublic | BindingFlags.Instance)
				.SetValue(battleCheck, new GameObject[] { background });

			new DebugBattlePageOption();
			Button button = Array.Find(UnityEngine.Object.FindObjectsOfType<Button>(), b => b.name == "Background");
			button.Press();

			Assert.False(background.activeSelf);
			Assert.False(battleCheck.IsActive3DBackfround());
			button.Press();
			Assert.True(background.activeSelf);
		}
	}
}
