/*
 * A draggable NGUI item standing for a stack of units that share one unitType and level. Add takes
 * the type and level from the first unit and rejects mismatched or duplicate units, and showLabel
 * fills the count and level labels. During a drag, the item is held at or above its start height.
 * Once it has risen 0.3 units, one unit is taken from the matching stack in GameController and
 * passed to LeaveInventory.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TALDAREN;

namespace TALDAREN
{
	public class InventoryItem : UIDragDropItem
	{
		public UILabel levelLabel;
		public UILabel sizeLabel;
		
		public UIGrid parentGrid;
		
		private List<Unit> units = new List<Unit>();
		
		[HideInInspector]
		public int unitType = -1;
		
		[HideInInspector]
		public int level = -1;
		
		public int count {
			get {
				return units.Count;
			}
		}
		
		/// <summary>
		/// Write-only: true fills the count and level text, and false clears both; hospital stacks
		/// never show a level.
		/// </summary>
		public bool showLabel {
			set {
				if (sizeLabel != null)
					sizeLabel.text = value ? LocalizeManager.Get( "Castle_003_019" , count ) : string.Empty;
				if (levelLabel != null)
				{
					levelLabel.text = value ?  LocalizeManager.Get( "Castle_003_013" , level ) : string.Empty;
					
					if( units.Count > 0 && units[0].buildingType == BrisanixBuildingTypes.Hospital )
					{
						levelLabel.text = string.Empty;
					}
				}
			}
		}
		
		public bool Add (Unit unit)
		{
			bool result = false;
			
			if (!units.Contains(unit))
			{
				// The first accepted unit defines the stack. Example: after a type 3, level 2
				// unit, a type 3, level 1 unit is rejected and Add returns false.
				if (units.Count == 0)
				{
					unitType = unit.unitType;
					level = unit.level;
				}
				
				if (unit.unitType == unitType && unit.level == level)
				{
					units.Add(unit);
					result = true;
				}
			}
			return result;
		}
		
		protected override void Awake ()
		{
			base.Awake();
			levelLabel = Utility.FindComponentAll<UILabel>(gameObject , "LvLabel" );
			sizeLabel = Utility.FindComponentAll<UILabel>(gameObject , "NumLabel" );
		}
		
		Vector3 dragStartPos { get; set; }
		
		
		protected override void  OnDragDropStart ()
		{
			dragStartPos = mTrans.position;
			
			showLabel = false;
			
			base.OnDragDropStart();
			
			// parentGrid must be assigned here. Other InventoryItems being dragged are stopped, so
			// only this one keeps dragging.
			StopDraggingInventoryItems (this , parentGrid.gameObject);
		}
		
		
		protected override void OnDragDropRelease (GameObject surface)
		{	
			showLabel = true;
			base.OnDragDropRelease (surface);
		}



		protected override void OnDragDropMove( Vector2 delta)
		{
			base.OnDragDropMove( delta);

			
            // Downward movement is undone by snapping y back to the start height.
            if (mTrans.position.y < dragStartPos.y)
            {
			    mTrans.position = new Vector3(mTrans.position.x, dragStartPos.y, mTrans.position.z);
            }
			var dist = Mathf.Abs(mTrans.position.y - dragStartPos.y);

            if (dist >= 0.3f)
            {
                // The stack may be this item or another one with the same type and level. This
                // object is kept, and its drag ended, only when exactly one unit remains and the
                // stack is this object; otherwise it is destroyed.
                InventoryItem item = SingletonMonoBehaviour<GameController>.instance.GetInventoryItem(unitType, level);

                if (item != null)
				{
					Unit unit = item.units [0];
					SingletonMonoBehaviour<GameController>.instance.LeaveInventory (unit);
					item.units.Remove (unit);

					if (item.units.Count >= 1)
                    {
						// Cloning stays on only while at least two units remain, so the last unit
						// drags the item itself.
						item.cloneOnDrag = item.units.Count >= 2 ? true : false;
						item.showLabel = true;
	                }

					if( item.units.Count > 0 && 
						item.units.Count == 1 &&
					    item.gameObject == gameObject )
					{
						SendMessage("OnDragEnd");
					}
					else
						Destroy(gameObject);
				}
            }

		}

        public static void StopDraggingInventoryItems(InventoryItem self = null, GameObject parent = null)
        {
            // Copies the matches first so draggedItems is not being enumerated while StopDragging
            // runs on them.
            List<UIDragDropItem> stopItems = new List<UIDragDropItem>(UIDragDropItem.draggedItems.Count);
            foreach (UIDragDropItem item in UIDragDropItem.draggedItems)
                if ((item is InventoryItem) && (item != self))
                    stopItems.Add(item);

            foreach (UIDragDropItem item in stopItems)
                item.StopDragging(parent);
        }

	}
}
