/*
 * Defines three dialogs that all override the layer to "Fade". The warning dialog builds its title
 * and body keys from a three-digit padded type and raises its priority. The confirm dialog fills
 * its title, message and OK label, hides a return button and keeps its close button so callers can
 * toggle it. The cost dialog fills its title, message and button labels and, when a cost is given,
 * shows the resource icon and amount. The amount turns red when the player lacks a non-gem
 * resource.
 */
using System;
using TALDAREN;
using static TALDAREN.DialogManager;
using TALDAREN.Logic;

public class BrisanixBlackUserWarningDialog : BrisanixScrollDialog
{
    /// <summary>
    /// Type 5 produces the keys "Warning_Dialog_005_001" for the title and "Warning_Dialog_005_002"
    /// for the body.
    /// </summary>
    public BrisanixBlackUserWarningDialog(uint type)
        : base(LocalizeManager.Get("Warning_Dialog_" + string.Format("{0:D3}", type) + "_001"), LocalizeManager.Get("Warning_Dialog_" + string.Format("{0:D3}", type) + "_002"), false)
    {
    }

    /// <summary>
    /// Fixed priority that replaces the base value for every warning dialog.
    /// </summary>
    public override int priority
    {
        get
        {
            return 1000;
        }
    }

    public override string layer
    {
        get
        {
            return "Fade";
        }
    }
}

public class BrisanixConfirmDialogS : DialogBase
{
    public BrisanixConfirmDialogS(string title, string message, string okButtonLabel = null)
        : base("Common/BrisanixConfirmDialogSContainer", new[] {
                "OKButton",
                "CloseButton"
            })
    {
        string str = title;
        NGUIBridge.ChangeLabelInChildren(dialogGameObject, "TitleLabel", str);

        str = message;
        NGUIBridge.ChangeLabelInChildren(dialogGameObject, "MessageLabel", str);

        // Only null falls back to Button_Txt_001; an empty string is used as given.
        str = okButtonLabel == null ? LocalizeManager.Get("Button_Txt_001") : okButtonLabel;
        NGUIBridge.ChangeLabelInChildren(dialogGameObject, "OKButton", str);

        // This dialog never offers a return button, whatever the container includes.
        NGUIBridge.ChangeActive(dialogGameObject, "ReturnButton", false);

        // Cached so that the useCloseButton setter can show or hide the close button after
        // construction.
        compCloseButton = Utility.GetComponentDeep<UIButton>(dialogGameObject, "CloseButton");
    }

    /// <summary>
    /// Write-only; it toggles the close button's GameObject.
    /// </summary>
    public bool useCloseButton
    {
        set
        {
            compCloseButton.gameObject.SetActive(value);
        }
    }

    public override string layer
    {
        get
        {
            return "Fade";
        }
    }

    private UIButton compCloseButton;
}

public class BrisanixCostDialog : DialogBase
{
    /// <summary>
    /// Field initializers run before the constructor body and object initializers run after it, so
    /// both texts are still empty inside the constructor. Both buttons therefore get their default
    /// labels, and setting these fields later does not relabel them.
    /// </summary>
    public string okbtnText = string.Empty;
    public string cancelbtnText = string.Empty;
    public BrisanixCostDialog(string title, string message, Cost cost = null)
        : base("Common/BrisanixProcess_ExchangeDialogContainer", new[] {
                "OKButton",
                "CancelButton",
                "CloseButton"
            })

    {
        string str = title;
        NGUIBridge.ChangeLabelInChildren(dialogGameObject, "TitleLabel", str);

        str = message;
        NGUIBridge.ChangeLabelInChildren(dialogGameObject, "MessageLabel", str);


        if (!String.IsNullOrEmpty(cancelbtnText))
        {
            str = okbtnText;
        }
        else
        {
            str = LocalizeManager.Get("Button_Txt_001");
        }
        NGUIBridge.ChangeLabelInChildren(dialogGameObject, "OKButton", str);

        if (!String.IsNullOrEmpty(cancelbtnText))
        {
            str = cancelbtnText;
        }
        else
        {
            str = LocalizeManager.Get("Button_Txt_002");
        }
        NGUIBridge.ChangeLabelInChildren(dialogGameObject, "CancelButton", str);

        // The cost icon comes from the resource type; the costIcon setter can replace it later.
        if (cost != null)
        {
            NGUIBridge.ChangeSprite(dialogGameObject, "GemSprite",
                                    Singleton<LogicResource>.instance.GetResourceSpriteName(cost.type));
        }

        if (cost != null)
        {
            SetCostValue(cost);
        }
    }

    /// <summary>
    /// Lets callers override the cost sprite after construction.
    /// </summary>
    public string costIcon
    {
        set
        {
            NGUIBridge.ChangeSprite(dialogGameObject, "GemSprite", value);
        }
    }

    /// <summary>
    /// Lets callers replace the amount text; unlike SetCostValue it never changes the colour.
    /// </summary>
    public string costValue
    {
        set
        {
            NGUIBridge.ChangeLabelInChildren(dialogGameObject, "GemLabel", value);
        }
    }

    /// <summary>
    /// Writes the amount and turns it red only for a non-gem resource the player does not have
    /// enough of. Gem costs keep the label's default colour.
    /// </summary>
    private void SetCostValue(Cost cost)
    {
        UILabel compValue = Utility.GetComponentDeep<UILabel>(dialogGameObject, "GemLabel");
        if (compValue != null)
        {
            compValue.text = cost.value.ToString();

            var hasResource = Singleton<LogicResource>.instance.HasResource(cost);
            if ((cost.type != ResourceType.Gem) && (!hasResource))
            {
                compValue.color = UnityEngine.Color.red;
            }
        }
    }

    public override string layer
    {
        get
        {
            return "Fade";
        }
    }
}
