/*
 * Two-option camera setting with L and R checkboxes. Only the L toggle's change event updates the
 * result and calls Setup, which swaps the enable and disable objects on both sides. GetResult just
 * returns the stored value.
 */
using TALDAREN;
using UnityEngine;

public class OptionCameraSettingDialog : DialogManager.DialogBase
{
    private bool result;
    private GameObject onContainer;
    private GameObject offContainer;

    /// <summary>
    /// Checkboxes start from isOn. result starts from isOn and follows the on-toggle, so GetResult
    /// returns isOn if the user touches nothing.
    /// </summary>
    public OptionCameraSettingDialog(bool isOn)
        : base("OptionCameraSettingDialogContainer_LR", new string[] { "CloseButton" })
    {
        onContainer = Utility.FindChild(this.dialogGameObject, "L_ButtonContainer");
        offContainer = Utility.FindChild(this.dialogGameObject, "R_ButtonContainer");

        UIButton onButton = Utility.FindComponentAll<UIButton>(this.onContainer, "L_ButtonCheckbox");
        UIButton offButton = Utility.FindComponentAll<UIButton>(this.offContainer, "R_ButtonCheckbox");

        UIToggle onCheck = Utility.FindComponentAll<UIToggle>(this.onContainer, "L_ButtonCheckbox");
        UIToggle offCheck = Utility.FindComponentAll<UIToggle>(this.offContainer, "R_ButtonCheckbox");

        result = isOn;
        onCheck.value = isOn;
        offCheck.value = !isOn;

        // EventDelegate.Set replaces any click handlers on the button with this empty one.
        EventDelegate.Set(onButton.onClick, delegate(){
            ;
        });

        EventDelegate.Set(offButton.onClick, delegate(){
            ;
        });

        // The R toggle has no handler of its own, so result follows the L toggle only.
        EventDelegate.Set(onCheck.onChange, delegate(){
            result = onCheck.value;
            Setup(onCheck.value);
        });
    }

    /// <summary>
    /// isOn true shows enableObject_L and DisableObject_R; false shows DisableObject_L and
    /// enableObject_R.
    /// </summary>
    private void Setup(bool isOn)
    {
        NGUIBridge.ChangeActive(onContainer, "enableObject_L", isOn);
        NGUIBridge.ChangeActive(onContainer, "DisableObject_L", !isOn);

        NGUIBridge.ChangeActive(offContainer, "enableObject_R", !isOn);
        NGUIBridge.ChangeActive(offContainer, "DisableObject_R", isOn);
    }

    public bool GetResult()
    {
        return result;
    }
}
