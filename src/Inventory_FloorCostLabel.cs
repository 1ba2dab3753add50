/*
 * Adapts the floor-cost readout to inventory placement. Every frame, Update places the background
 * sprite either at its stored anchors or at those anchors plus dragAnchorOffset, depending on
 * whether the active menu is visible. When the selected unit changes cell or a refresh is forced,
 * it computes cost and capacity itself from the floor ID under the unit, instead of using
 * FloorManager's destination fields. It then passes both values to SetFloorCostUI2.
 */
using UnityEngine;
using System.Collections;

public class Inventory_FloorCostLabel : BrisanixEditRoom_FloorCostLabel {
	/// <summary>
	/// Added to compSpriteAnchorBackup entry by entry (left, right, bottom, top) while the menu is
	/// hidden. With the defaults, a bottom anchor of 20 becomes -150 and the top moves by the same
	/// -170, so the sprite shifts down without changing height.
	/// </summary>
	[SerializeField] private int[] dragAnchorOffset = { 0, 0, -170, -170 };

	/// <summary>
	/// Hides the base Update, because Unity calls this class's private Update and not the one in
	/// BrisanixEditRoom_FloorCostLabel.
	/// </summary>
	private void Update() {
        var unit = TALDAREN.SingletonMonoBehaviour<TALDAREN.GameController>.instance.selected;
        if (unit != null) {
            // BrisanixActiveMenuManagerの開閉状態に合わせて、テキストウィンドウの位置を調整する
            if ((BrisanixActiveMenuManager.instance != null) && (compSprite != null)) {
                if (BrisanixActiveMenuManager.instance.isMenuVisible) {
                    compSprite.leftAnchor.absolute = compSpriteAnchorBackup[0];
                    compSprite.rightAnchor.absolute = compSpriteAnchorBackup[1];
                    compSprite.bottomAnchor.absolute = compSpriteAnchorBackup[2];
                    compSprite.topAnchor.absolute = compSpriteAnchorBackup[3];
                }
                else {
                    compSprite.leftAnchor.absolute = compSpriteAnchorBackup[0] + dragAnchorOffset[0];
                    compSprite.rightAnchor.absolute = compSpriteAnchorBackup[1] + dragAnchorOffset[1];
                    compSprite.bottomAnchor.absolute = compSpriteAnchorBackup[2] + dragAnchorOffset[2];
                    compSprite.topAnchor.absolute = compSpriteAnchorBackup[3] + dragAnchorOffset[3];
                }
            }

            // 選択インフォメーションのグリッド座標に変化ないしforceRefreshフラグが有効ならば処理を実施
            if ((checkedGridX != unit.gridX) || (checkedGridZ != unit.gridZ) || (forceRefresh)) {
                var floorGrid = FloorGridUtil.LogicGrid2FloorGrid(unit.gridX, unit.gridZ);
                if (FloorGridUtil.IsInsideGrid(floorGrid.x, floorGrid.z) == false) {
                    // グリッド外の場合
                    SetFloorCostUI(false);
                    compSprite.enabled = false;
                    // Returning leaves the checked cell unchanged, so this test repeats each frame
                    // while the unit is outside the grid.
                    return;
                }
                else {
                    int destFloorCost = 0;
                    int destFloorCapacity = 0;
                    int floorId = FloorGridUtil.GetFloorID(floorGrid.x, floorGrid.z);
                    // A floor ID of 0 or less leaves cost and capacity at 0, which falls into the
                    // hidden case below.
                    if (floorId > 0) {
                        destFloorCapacity = (int)FloorManager.instance.GetMaxUnitsCost(floorId);
                        // The inventory floor cost is refreshed immediately before each read of
                        // it.
                        FloorManager.instance.RefreshInventoryFloorCost();
                        destFloorCost = FloorManager.instance.GetInventoryFloorCost(floorId);
                    }

                    if (destFloorCapacity == 0) {
                        SetFloorCostUI2(false, false, destFloorCost, destFloorCapacity);
                        compSprite.enabled = false;
                    }
                    else {
                        // 設置可能な場合
                        bool isOver = false;
                        // Strict comparison: 8 or 10 against capacity 10 shows green, while 11
                        // against 10 shows red.
                        if (destFloorCost > destFloorCapacity) {
                            isOver = true;
                        }

                        if (isOver) {
                            SetFloorCostUI2(true, true, destFloorCost, destFloorCapacity);
                        }
                        else {
                            SetFloorCostUI2(true, false, destFloorCost, destFloorCapacity);
                        }
                        compSprite.enabled = true;
                    }
                }

                checkedGridX = unit.gridX;
                checkedGridZ = unit.gridZ;
                forceRefresh = false;
            }
        }
        else {
            checkedGridX = -1;
            checkedGridZ = -1;
            SetFloorCostUI(false);
            compSprite.enabled = false;
        }
	}

	/// <summary>
	/// Works like SetFloorCostUI but formats the cost and capacity it is given. When enabled, it
	/// fills the labels without the singleton and selection checks of SetFloorCostUI; it is called
	/// only from the branch where a unit is selected.
	/// </summary>
	protected void SetFloorCostUI2(bool isEnable, bool isFloorCostOver, int destFloorCost, int destFloorCapacity) {
		compFloorCostLabel.gameObject.SetActive(isEnable);
		compFloorCostObjectLabel.gameObject.SetActive(isEnable);

		if (isEnable) {
			compFloorCostLabel.text = TALDAREN.LocalizeManager.Get("CastleMenu_001_009", new System.Collections.ArrayList() { destFloorCost, destFloorCapacity });
            compFloorCostObjectLabel.text = TALDAREN.SingletonMonoBehaviour<TALDAREN.GameController>.instance.selected.floorCost.ToString();
			compFloorCostLabel.color = isFloorCostOver ? Color.red : Color.green;
			compFloorCostGreenSprite.gameObject.SetActive(!isFloorCostOver);
			compFloorCostRedSprite.gameObject.SetActive(isFloorCostOver);
		}
		else {
			compFloorCostLabel.text = string.Empty;
			compFloorCostObjectLabel.text = string.Empty;
			compFloorCostGreenSprite.gameObject.SetActive(false);
			compFloorCostRedSprite.gameObject.SetActive(false);
		}
	}
}
