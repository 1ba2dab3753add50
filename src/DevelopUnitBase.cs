/*
 * Keeps two positions for a map editor unit: viewPosition follows dragging and turning, and
 * fixedPosition is what the logic grid holds. SetGridPosition updates the view and moves the
 * transform. CanPlaceUnit checks the view against the floors and the grid. ApplyPosition writes
 * the view into the grid and makes it the fixed position, and ResetPosition returns the view to
 * the fixed one. Sizes come from the building master row for unitType.
 */
using UnityEngine;
using TALDAREN;

/// <summary>
/// A unit placed in the map editor: the position shown while dragging (viewPosition) and the one
/// written into the editor's logic grid (fixedPosition).
/// </summary>
public class DevelopUnitBase : MonoBehaviour
{
	/// <summary>
	/// Results of CanPlaceUnit.
	/// </summary>
	public static class PlaceResult
	{
		/// <summary>
		/// PlaceUnitError.Null means no error.
		/// </summary>
		public const PlaceUnitError Success = PlaceUnitError.Null;
	}

	public int unitID;
	public int unitType;
	public int lv;
	public bool changedOrientation;
	/// <summary>
	/// This is set once the unit has been written to the grid; until then ResetPosition does
	/// nothing.
	/// </summary>
	public bool appliedPosition;
	public GameObject goModel;

	public UnitPosition viewPosition = new UnitPosition();
	public UnitPosition fixedPosition = new UnitPosition();

	public BuildingMaster master { get { return Worker.WorkerMasterData.instance.buildingMaster[unitType]; } }
	public int buildingType { get { return master.building_type_id; } }

	protected void SetupPosition(int x, int z, int direction)
	{
		viewPosition.direction = direction;
		// Direction 1 swaps the sides: for example, a 2x3 building takes a 3x2 footprint.
		viewPosition.sizeX = direction == 0 ? master.size_x : master.size_z;
		viewPosition.sizeZ = direction == 0 ? master.size_z : master.size_x;
		SetGridPosition(x, z);
	}

	public bool SetGridPosition(int x, int z)
	{
		viewPosition.grid = new GridVector2(x, z);
		viewPosition.roomGrid = FloorGridUtil.LogicGrid2RoomGrid(x, z);
		viewPosition.floorID = FloorGridUtil.GetFloorID(viewPosition.grid, DevelopEditMapController.instance.editFlooMap);
		// The world position is the centre of the footprint: for example, x 4 with sizeX 2 gives
		// 5.
		SetPosition(GridUtil.Grid2World(x + viewPosition.sizeX * 0.5f, z + viewPosition.sizeZ * 0.5f));
		return true;
	}

	public void SetPosition(Vector3 position)
	{
		transform.position = position;
	}

	public PlaceUnitError CanPlaceUnit()
	{
		// A position that lies on no known floor fails in the same way as an occupied grid.
		if (DevelopEditMapController.instance.FindFloor(viewPosition.floorID) == null)
		{
			return PlaceUnitError.NotFreeLogicGrid;
		}
		if (!DevelopEditMapController.instance.logicGrid.CanPlaceUnit(viewPosition.grid.x, viewPosition.grid.z, viewPosition.sizeX, viewPosition.sizeZ, unitID))
		{
			return PlaceUnitError.NotFreeLogicGrid;
		}
		return PlaceResult.Success;
	}

	public void ApplyPosition()
	{
		// If the grid refuses the placement, fixedPosition and appliedPosition keep their old
		// values.
		if (!DevelopEditMapController.instance.logicGrid.PlaceUnit(unitID, fixedPosition, viewPosition))
		{
			return;
		}
		fixedPosition = viewPosition.Clone();
		appliedPosition = true;
	}

	public void ResetPosition()
	{
		if (!appliedPosition)
		{
			return;
		}
		viewPosition.direction = fixedPosition.direction;
		viewPosition.sizeX = fixedPosition.sizeX;
		viewPosition.sizeZ = fixedPosition.sizeZ;
		SetGridPosition(fixedPosition.grid.x, fixedPosition.grid.z);
		if (null != goModel)
		{
			// Each direction step is 90 degrees about the vertical axis.
			goModel.transform.localRotation = Quaternion.Euler(0.0f, fixedPosition.direction * 90.0f, 0.0f);
		}
	}

	public virtual bool Select()
	{
		return true;
	}

	public virtual void Deselect()
	{
	}

	/// <summary>
	/// Turns the unit a quarter (two directions: the footprint's sides swap) and places it so when
	/// it fits there.
	/// </summary>
	public void ChangeDirection()
	{
		// Only directions 0 and 1 are used: 0 becomes 1, and any other value becomes 0.
		int direction = viewPosition.direction == 0 ? 1 : 0;
		SetupPosition(viewPosition.grid.x, viewPosition.grid.z, direction);
		if (null != goModel)
		{
			goModel.transform.localRotation = Quaternion.Euler(0.0f, direction * 90.0f, 0.0f);
		}
		changedOrientation = true;
		// If the turned footprint does not fit, only the view turns, and the grid keeps the old
		// placement.
		if (CanPlaceUnit() == PlaceResult.Success)
		{
			ApplyPosition();
		}
	}

	public void OnCursorRefreshed()
	{
		changedOrientation = false;
	}
}
