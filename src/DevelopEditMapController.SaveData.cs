/*
 * Plain data classes that hold the develop map editor's maps: DevelopEditMapSaveData keys map
 * metadata and layouts by int map id, and each DevelopRaitMapInfo holds a floor skin id plus flat
 * lists of placed units and floors. Unit entries are built from live DevelopUnit objects. Floor
 * entries convert both ways with FloorDesc, so a floor layout can be read back out of these lists.
 */
using System.Collections.Generic;
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;

public class DevelopEditMapSaveData
{
	public int last_map_id_count=1;
	public Dictionary<int,DevelopRaidMapMetaData> meta_data_list=new Dictionary<int, DevelopRaidMapMetaData>();
	public Dictionary<int,DevelopRaitMapInfo> maps=new Dictionary<int, DevelopRaitMapInfo>();
}

public class DevelopRaidMapMetaData
{
	public int map_id;
	public string title;
	public bool verify=false;
}

public class DevelopRaitMapInfo
{
	public int floor_skin_id=0;
	public List<DevelopRaidMapUnitList> unit_list=new List<DevelopRaidMapUnitList>();
	public List<DevelopRaidMapFloorList> floor_list=new List<DevelopRaidMapFloorList>();
	
	/// <summary>
	/// Empties the layout in place and keeps the same list instances, so any code holding unit_list
	/// or floor_list sees the emptied lists.
	/// </summary>
	public void Clear()
	{
		this.floor_skin_id=0;
        this.unit_list.Clear();
		this.floor_list.Clear();
	}
}

public class DevelopEditMapExportDataSingle
{
	public DevelopRaitMapInfo maps=new DevelopRaitMapInfo();
}

public class DevelopEditMapExportData
{
	public List<DevelopRaitMapInfo> maps=new List<DevelopRaitMapInfo>();
}

public class DevelopRaidMapUnitList
{
	public int unit_id=0;
	public int building_id=0;
	public int user_floor_id=0;
	public int level=0;
	public int x=0;
	public int z=0;
	public int direction=0;
	
    public List<DevelopEditMapMonster> monsters = new List<DevelopEditMapMonster>();
	
	public DevelopRaidMapUnitList()
	{
		
	}
	
	/// <summary>
	/// Snapshots a live unit from its fixedPosition rather than its viewPosition, so a drag in
	/// progress is not recorded. Only monsters flagged isSummonable are copied, and a unit with
	/// none gets an empty monsters list.
	/// </summary>
	public DevelopRaidMapUnitList(DevelopUnit unit)
	{
        this.monsters=new List<DevelopEditMapMonster>();
		
		this.unit_id=unit.unitID;
		// building_id takes unitType. user_floor_id, x and z all come from fixedPosition: the
		// floor id and the room-grid cell on that floor.
		this.building_id=unit.unitType;
		this.user_floor_id=unit.fixedPosition.floorID;
		this.level=unit.lv;
		this.x=unit.fixedPosition.roomGrid.x;
		this.z=unit.fixedPosition.roomGrid.z;
		this.direction=unit.fixedPosition.direction;
		
		
		foreach(DevelopEditMapMonsterDesc monster in unit.monsterTable.Values)
		{
			if(!monster.isSummonable) continue;
			
            DevelopEditMapMonster mon = new DevelopEditMapMonster();
			mon.monster_id=monster.monster_id;
			mon.lv=monster.lv;
			mon.num=monster.num;
            this.monsters.Add(mon);
		}
	}
}

public class DevelopEditMapMonster
{
	public int monster_id=0;
	public int lv=0;
	public int num=1;
}

public class DevelopRaidMapFloorList
{
	public int user_floor_id=0;
	public int mst_floor_id=0;
	public int x=0;
	public int z=0;
	
	public DevelopRaidMapFloorList()
	{		
	}
	
	/// <summary>
	/// Export is the inverse of this constructor: id, patternID, gridX and gridZ map one-to-one to
	/// user_floor_id, mst_floor_id, x and z, so a FloorDesc converted here and exported back
	/// carries the same four values.
	/// </summary>
	public DevelopRaidMapFloorList(FloorDesc desc)
	{		
		this.user_floor_id=desc.id;
		
		this.mst_floor_id=desc.patternID;
		this.x=desc.gridX;
		this.z=desc.gridZ;
	}
	
	/// <summary>
	/// Builds a new FloorDesc on each call, so editing the result leaves this entry unchanged.
	/// </summary>
	public FloorDesc Export()
	{
		FloorDesc desc=new FloorDesc();
		
		desc.id=this.user_floor_id;
		desc.patternID=this.mst_floor_id;
		desc.gridX=this.x;
		desc.gridZ=this.z;
		
		return desc;
	}
}
