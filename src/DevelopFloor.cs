/*
 * Editor-side floor tile that keeps two grid positions: gridX/gridZ for where it is shown, and
 * desc for where it is committed. Dragging calls SetPosition to move the view. ApplyPosition
 * commits the move to the desc and the logic grid when the target cell is free, and ResetPosition
 * snaps the view back.
 */
using UnityEngine;
using System;

public class DevelopFloor : MonoBehaviour
{
	public GameObject goFloorModel;

	public FloorDesc desc = new FloorDesc();

	public int gridX { get; private set; }

	public int gridZ { get; private set; }

	private bool selected = false;

	private bool isFloorModelHidden = false;

	public Action OnSelect;

	public Action OnDeselect;

	public void Select()
	{
		// OnSelect fires only on the change from unselected to selected, while Deselect raises
		// OnDeselect on every call.
		if (!selected)
		{
			selected = true;
			if(OnSelect != null)
			{
				OnSelect();
			}
		}
	}

	public void Deselect()
	{
		selected = false;
		if(OnDeselect !=  null)
		{
			OnDeselect();
		}
	}




	/// <summary>
	/// Set model position
	/// </summary>
	public void SetPosition (int x, int z, bool callOnMovedMethod = true)
	{
		if (callOnMovedMethod)
		{
			// The notification reports the committed desc position as the origin, not the last
			// view position.
			TALDAREN.SingletonMonoBehaviour<DevelopEditMapController>.instance.OnFloorMoved(desc.id, new TALDAREN.GridVector2(desc.gridX, desc.gridZ), new TALDAREN.GridVector2(x, z));
		}
		gameObject.transform.position = FloorGridUtil.GetWorldPosition(x, z);
		gridX = x;
		gridZ = z;
	}

	public bool ApplyPosition()
	{
		if (desc.gridX == gridX && desc.gridZ == gridZ)
			return true;
		if (FloorGridUtil.IsEmptyGrid(gridX, gridZ, false, TALDAREN.SingletonMonoBehaviour<DevelopEditMapController>.instance.editFlooMap))
		{
			TALDAREN.SingletonMonoBehaviour<DevelopEditMapController>.instance.OnFloorMoved(desc.id, new TALDAREN.GridVector2(desc.gridX, desc.gridZ), new TALDAREN.GridVector2(gridX, gridZ));
			TALDAREN.SingletonMonoBehaviour<DevelopEditMapController>.instance.logicGrid.MoveFloor(desc.id, new TALDAREN.GridVector2(desc.gridX, desc.gridZ), new TALDAREN.GridVector2(gridX, gridZ));
			desc.gridX = gridX;
			desc.gridZ = gridZ;
			return true;
		}
		ResetPosition();
		return false;
	}

	public void ResetPosition()
	{
		SetPosition(desc.gridX, desc.gridZ);
	}
}
