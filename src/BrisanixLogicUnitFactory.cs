/*
 * Rebuilds building logic objects from the server's unit list, and adds a component that marks a
 * unit's logic as broken after a delay. The factory picks a logic class by unit type, or for other
 * types by the building category in master data. It then copies the saved fields, derives a status
 * from level, times and clock, and converts the floor-relative position to logic grid cells. Grave
 * entries go to the tomb manager instead of becoming logic units, and each rebuilt unit is added
 * to LogicDataBase.
 */
using UnityEngine;
using GameServer.Protocol;
using Worker;
using TALDAREN;
using TALDAREN.Logic;

/// <summary>
/// Counts down destroyTime seconds after Run, then marks the unit's logic as Broken and removes
/// this component; the GameObject itself stays.
/// </summary>
public class UnitDestroyAttachment : MonoBehaviour
{
  protected Unit compUnit;
  protected float destroyTime = 1f;
  bool isRunning; 
  float currentRemainTime;

  /// <summary>
  /// Calls made while a countdown is running are ignored, and the Unit component is fetched again
  /// before the countdown starts.
  /// </summary>
  public virtual void Run() {
    if(isRunning) {
      return;
    }

    compUnit = this.GetComponent<Unit>();

    currentRemainTime = destroyTime;
    isRunning = true;
  }

  public void Awake() {
    compUnit = this.GetComponent<Unit>();
  }

  void Update() {
    if(isRunning) {
      currentRemainTime -= Time.deltaTime;
      // Example: with destroyTime 1 and frames of 0.4 s, the remainder goes 0.6, 0.2, then -0.2,
      // and the third frame triggers the break.
      if(currentRemainTime <= 0f) {
        compUnit.logic.status = LogicUnitStatus.Broken;
        compUnit.logic.isDestroySkip = false;
  
        Destroy(this);
      }
    }
  }
}

public class BrisanixLogicUnitFactory{

  /// <summary>
  /// Created on the first access to instance and reused for every later access.
  /// </summary>
  protected static BrisanixLogicUnitFactory m_instance;
  public static BrisanixLogicUnitFactory instance{
    get {
      if(m_instance == null) {
        m_instance = new BrisanixLogicUnitFactory();
      }
      return m_instance;
    }
  }
  /// <summary>
  /// If LogicDataBase refuses to add the new object, the object already registered under that
  /// unitID is returned in its place.
  /// </summary>
  public LogicUnit RestoreUnit(int unitType, int unitID){
    var newLogic = CreateBuildingLogic(unitType, unitID);
    newLogic.unitID = unitID;
    newLogic.unitType = unitType;
    if(!LogicDataBase.instance.AddLogicUnit(newLogic)) {
      newLogic = LogicDataBase.instance.GetUnitObject(newLogic.unitID);
      return newLogic;
    }
    return newLogic;
  }
  /// <summary>
  /// Clears tomb data and seeds the unit ID counter from last_unit_id before rebuilding. It then
  /// adds each non-tomb unit to LogicDataBase and recalculates floor cost once all units are in.
  /// </summary>
  public void RestoreUnit(UserUnitsList.Response response){
    TombDataHelper.Clear();
    TALDAREN.Unit.SetNewUnitID(response.last_unit_id);
    // 建物データ
    foreach(UserUnitsList.Unit unit in response.unit_list) {
      LogicUnit newLogic = RegisterUnit(unit);
      if(newLogic != null) {
        LogicDataBase.instance.AddLogicUnit(newLogic);
      }
    }
    FloorManager.instance.RefreshFloorCost();
  }

  /// <summary>
  /// Fixed unit types map straight to their logic classes. Any other type is looked up in
  /// buildingMaster and chosen by its building category, with a dummy logic for the remaining
  /// categories. Pixies bench and trap logic also receive the unit ID.
  /// </summary>
  public LogicUnit CreateBuildingLogic(int unitType, int unitID) {
    LogicUnit newLogic = null;

    switch(unitType) {
    case (int)BrisanixUnitTypes.UnitTypeCenterOfTown:        newLogic = new BrisanixLogicUCenterOfTown(); break;
    case (int)BrisanixUnitTypes.UnitTypePixiesBench:         newLogic = new BrisanixLogicUPixiesBench( unitID ); break;
    case (int)BrisanixUnitTypes.UnitTypeGuildPortal:         newLogic = new BrisanixLogicUGuildPortal(); break;
    case (int)BrisanixUnitTypes.UnitTypeForge:               newLogic = new BrisanixLogicUForge(); break;
    case (int)BrisanixUnitTypes.UnitTypeGoldMine:            newLogic = new BrisanixLogicUResourceGenerator(ResourceType.Gold); break;
    case (int)BrisanixUnitTypes.UnitTypeManaGenerator:       newLogic = new BrisanixLogicUResourceGenerator(ResourceType.Mana); break;
    case (int)BrisanixUnitTypes.UnitTypeDarkManaGenerator:   newLogic = new BrisanixLogicUResourceGenerator(ResourceType.DarkMana); break;
    case (int)BrisanixUnitTypes.UnitTypeGoldStorage:         newLogic = new BrisanixLogicUStorage(ResourceType.Gold); break;
    case (int)BrisanixUnitTypes.UnitTypeManaStorage:         newLogic = new BrisanixLogicUStorage(ResourceType.Mana); break;
    case (int)BrisanixUnitTypes.UnitTypeDarkManaStorage:     newLogic = new BrisanixLogicUStorage(ResourceType.DarkMana); break;
    case (int)BrisanixUnitTypes.UnitTypeConstractionStudio:  newLogic = new BrisanixLogicUMagicLab(); break;
    case (int)BrisanixUnitTypes.UnitTypeGroundSaw:           newLogic = new BrisanixLogicUGroundSaw(); break;
    case (int)BrisanixUnitTypes.UnitTypeLabo:                newLogic = new LogicULabo(); break;
    default:
      BuildingMaster master = WorkerMasterData.instance.buildingMaster[unitType];
      switch(master.building_type_id) {
      case (int)BrisanixUnitCategory.SummonPortal:    newLogic = new BrisanixLogicUSummonPortal(); break;
      case (int)BrisanixUnitCategory.DefenseBuildings:newLogic = new BrisanixLogicUCommonDefense(); break;
      case (int)BrisanixUnitCategory.Traps:           newLogic = new BrisanixLogicUTrap( unitID ); break;
      case (int)BrisanixUnitCategory.Decoration:      newLogic = new BrisanixLogicUDecoration(); break;
      case (int)BrisanixUnitCategory.Obstacles:       newLogic = new BrisanixLogicUObstacles(); break;
      // 特に何かやる必要がない建物はダミーで良い
      default:                                      newLogic = new BrisanixLogicUDummy(); break;
      }
      break;
    }
  
    if(newLogic == null) {
      return null;
    }
    return newLogic;    
  }

  /// サーバーデータから遺跡の場合はTombManagerに登録し、それ以外の場合はロジックデータを返す
  public LogicUnit RegisterUnit(UserUnitsList.Unit u) {
    if(u.grave != null) {
      // 遺跡データなのでTombManagerに登録し終了
      BrisanixTombManager.instance.Register(u);
      return null;
    }

    // ロジックの生成 //
    LogicUnit newLogic = CreateBuildingLogic(u.building_id, u.unit_id);

    // 共通データ（保存データ）設定 //
    newLogic.unitID = u.unit_id;
    newLogic.unitType = u.building_id;
    // The position is first set in floor-relative units and is replaced at the end by the
    // converted logic grid position.
    newLogic.SetPosition(u.x, u.z); // 床単位での位置設定
    newLogic.level = u.level;
    newLogic.buildCompleteTime = u.build_end_time;
    newLogic.removeCompleteTime = u.remove_end_time;
    newLogic.boostStartTime = u.boost_start_time;
    newLogic.boostEndTime = u.boost_end_time;
    newLogic.resourceStockedSec = u.resource_stocked_sec;
    newLogic.lastResourceCollectedTime = u.resource_collected_time;
    newLogic.isUsed = u.is_used;
    newLogic.freeGem = u.gem;
    newLogic.direction = u.direction;
    newLogic.isDestroyed = u.is_destroyed;

    // Each optional payload is restored only when the server sent it.
    if(u.monsters != null) newLogic.RestoreMonsterCamp(u.monsters);
    if(u.spells != null) newLogic.RestoreSpellFactory(u.spells);
    if(u.enhancer != null) newLogic.RestoreEnhancer(u.enhancer);
    if(u.forge != null) newLogic.RestoreForge(u.forge);
    if(u.summon_player_status != null) newLogic.RestoreSummonPlayerStatus(u.summon_player_status);

    // 建造ビルダー情報リストヘ登録
    if(u.building_id == (int)BrisanixUnitTypes.UnitTypePixiesBench) {
      BuildersManager.instance.Register(newLogic, newLogic.unitID);
    }
  
    // 建物種別に応じたステータス設定 //
    BuildingMaster master_data = WorkerMasterData.instance.buildingMaster[newLogic.unitType];
    // Obstacles are Normal unless a remove completion time is set, which makes them Removing.
    // Other buildings at level 0 are UnderConstruction; otherwise they are Upgrading while the
    // clock is before buildCompleteTime (level 3, end 1000, clock 900 gives Upgrading), then
    // Normal.
    switch((BrisanixUnitCategory)master_data.building_type_id) {
    case BrisanixUnitCategory.Obstacles:
      if(newLogic.removeCompleteTime == 0) {
        newLogic.status = LogicUnitStatus.Normal;
      } else {
        newLogic.status = LogicUnitStatus.Removing;
      }
      break;
    default:
      if(newLogic.level == 0) {
        newLogic.status = LogicUnitStatus.UnderConstruction;
      } else if(Clock.instance.GetTime() < newLogic.buildCompleteTime) {
        newLogic.status = LogicUnitStatus.Upgrading;
      } else {
        newLogic.status = LogicUnitStatus.Normal;
      }
      break;
    }
    // RefreshStatus runs only after the status and all saved fields are in place.
    newLogic.RefreshStatus();

    // 床単位の位置からセル単位の位置に変換し、ロジックへ設定
    GridVector2 logic_pos = FloorGridUtil.RelativeGrid2LogicGrid(u.user_floor_id, u.x, u.z);
    // The floor id and floor-relative x, z are converted to logic grid cells, overwriting the
    // earlier position.
    newLogic.SetPosition(logic_pos.x, logic_pos.z);

    return newLogic;
  }

}
