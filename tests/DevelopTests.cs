using System;
using System.IO;
using UnityEngine;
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
	}
}
