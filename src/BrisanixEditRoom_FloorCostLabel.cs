/*
 * Shows a floor-cost readout for the unit selected in GameController: a label of cost over
 * capacity, a label of the unit's own floor cost, and a green or red sprite. Update re-evaluates
 * only when the selected unit's grid cell differs from the last cell checked or forceRefresh is
 * set. It reads destFloorCost and destFloorCapacity from FloorManager and passes the over-capacity
 * result to SetFloorCostUI. OnEnable forces the next evaluation, and OnDisable hides everything.
 */
using UnityEngine;
using System.Collections;

public class BrisanixEditRoom_FloorCostLabel : MonoBehaviour {
    protected UISprite compSprite;
    protected UILabel compFloorCostLabel;
    protected UILabel compFloorCostObjectLabel;
    protected int checkedGridX = 0;
    protected int checkedGridZ = 0;
    protected bool forceRefresh = false;
    protected UISprite compFloorCostGreenSprite;
    protected UISprite compFloorCostRedSprite;
    /// <summary>
    /// Absolute anchor offsets of the background sprite, captured in Awake in the order left,
    /// right, bottom, top; a subclass restores the sprite to these values or shifts it from them.
    /// </summary>
    protected int[] compSpriteAnchorBackup = new int[4];

    private void Awake() {
		// メンバの取得
        compSprite = GetComponent<UISprite>();

        // Each named child must exist, because SetFloorCostUI uses all four of these components
        // directly.
        compFloorCostLabel = TALDAREN.Utility.GetComponentDeep<UILabel>(gameObject, "FloorCostLabel");
        compFloorCostObjectLabel = TALDAREN.Utility.GetComponentDeep<UILabel>(gameObject, "FloorCostObjectLabel");
        compFloorCostGreenSprite = TALDAREN.Utility.GetComponentDeep<UISprite>(gameObject, "FloorCostGreenSprite");
        compFloorCostRedSprite = TALDAREN.Utility.GetComponentDeep<UISprite>(gameObject, "FloorCostRedSprite");

        // アンカー値のバックアップを保持
        if (compSprite != null) {
            compSpriteAnchorBackup[0] = compSprite.leftAnchor.absolute;
            compSpriteAnchorBackup[1] = compSprite.rightAnchor.absolute;
            compSpriteAnchorBackup[2] = compSprite.bottomAnchor.absolute;
            compSpriteAnchorBackup[3] = compSprite.topAnchor.absolute;
        }
    }

    private void Update() {
        var unit = TALDAREN.SingletonMonoBehaviour<TALDAREN.GameController>.instance.selected;
        if (unit != null) {
            // 選択インフォメーションのグリッド座標に変化ないしforceRefreshフラグが有効ならば処理を実施
            if ((checkedGridX != unit.gridX) || (checkedGridZ != unit.gridZ) || (forceRefresh)) {
                // 新規配置ない変更ないしは配色禁止領域かどうかを検出する
                FloorManager.instance.HasFloorCostForSetUnit(unit);

                // HasFloorCostForSetUnit has already run at this point, ahead of the destFloorCost
                // and destFloorCapacity reads below; the unit's logic grid cell is converted to
                // floor-grid coordinates for the bounds test.
                var floorGrid = FloorGridUtil.LogicGrid2FloorGrid(unit.gridX, unit.gridZ);
                if (FloorGridUtil.IsInsideGrid(floorGrid.x, floorGrid.z) == false) {
                    // グリッド外の場合
                    SetFloorCostUI(false);
                    compSprite.enabled = false;
                    // Returning here leaves checkedGridX and checkedGridZ unchanged, so this check
                    // repeats every frame while the unit stays outside the grid.
                    return;
                }
                else {
                    // A capacity of 0 hides the readout entirely instead of showing a cost against
                    // nothing.
                    if (FloorManager.instance.destFloorCapacity == 0) {
                        SetFloorCostUI(false);
                        compSprite.enabled = false;
                    }
                    else {
                        // 設置可能な場合
                        if (FloorManager.instance.destFloorCost > FloorManager.instance.destFloorCapacity) {
                            // The comparison is strict: cost 10 against capacity 10 stays green,
                            // while 11 against 10 turns red.
                            SetFloorCostUI(true, true);
                        }
                        else {
                            SetFloorCostUI(true, false);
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
            // -1 marks no cell as checked, so a unit selected next at a different cell is
            // evaluated at once.
            checkedGridX = -1;
            checkedGridZ = -1;
            SetFloorCostUI(false);
            compSprite.enabled = false;
        }
    }

    private void OnEnable() {
        forceRefresh = true;
    }

    private void OnDisable() {
        SetFloorCostUI(false);
        compSprite.enabled = false;
    }

    // 内部で使用するメソッドたち
    protected void SetFloorCostUI(bool isEnable, bool isFloorCostOver = false) {
        // isEnable toggles both labels. Text and sprites are filled only when GameController and
        // FloorManager exist and a unit is selected; otherwise both texts are emptied and both
        // sprites are hidden. For example, cost 12 with capacity 10 and isFloorCostOver true gives
        // localized text built from 12 and 10, coloured red, with only the red sprite active.
        compFloorCostLabel.gameObject.SetActive(isEnable);
        compFloorCostObjectLabel.gameObject.SetActive(isEnable);

        if (isEnable && FloorManager.isInstanciated && TALDAREN.SingletonMonoBehaviour<TALDAREN.GameController>.isInstanciated
            && TALDAREN.SingletonMonoBehaviour<TALDAREN.GameController>.instance.selected != null) {
            compFloorCostLabel.text = TALDAREN.LocalizeManager.Get("CastleMenu_001_009", new System.Collections.ArrayList() { FloorManager.instance.destFloorCost, FloorManager.instance.destFloorCapacity });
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
