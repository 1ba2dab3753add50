/*
 * Shows this button only in floor edit mode, with nothing selected, outside the Select state, and
 * with all floors connected; otherwise it is hidden. Update re-checks these conditions every
 * frame. ChangeVisible caches the last applied state, so the widget is toggled only when the
 * result changes.
 */
using UnityEngine;

using TALDAREN;

[RequireComponent(typeof(UIButton))]
public class BrisanixShop_EditFloorSceneLaunchButton : MonoBehaviour
{
    /// <summary>
    /// Null until the first ChangeVisible call, which makes that first call always apply its state.
    /// </summary>
    private bool? isCurrentVisible;

    UIWidget compWidget;

    private void Awake()
    {
        isCurrentVisible = null;
        compWidget = GetComponent<UIWidget>();
    }

    private void Update()
    {
        if (EditFloorProcess.instance.currentMode == EditFloorMode.Edit)
        {
            if (FloorController.instance.selected != null ||
                FloorController.instance.currentState == TALDAREN.FloorController.MainState.Select)
            {
                ChangeVisible(false);
            }
            else if (FloorChecker.IsAllFloorConnected())
            {
                ChangeVisible(true);
            }
            else
            {
                ChangeVisible(false);
            }
        }
        else
        {
            ChangeVisible(false);
        }
    }

	public void OnClick()
	{
        BrisanixShopManager.instance.OnEditFloorShopButtonClicked();
	}

    private void ChangeVisible(bool isVisible)
    {
        // Skips the widget call when the requested state matches the cached one.
        if (isCurrentVisible != null && isVisible == isCurrentVisible.Value)
            return;

        NGUIBridge.ChangeUIWigetEnable(gameObject, isVisible);

        isCurrentVisible = isVisible;
    }
}
