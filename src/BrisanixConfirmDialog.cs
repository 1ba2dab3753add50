/*
 * Confirmation pop-up whose constructors turn on CommonContainer for the title and message. They
 * then turn on either NormalContainer, with a plain OK label, or CostContainer, with a cost value
 * and resource sprite. After construction, the write-only properties relabel children in place,
 * and SetResource switches to the cost layout. m_IsCloseButtonVisible links the close-button
 * toggles to Undo, so hiding the close button also stops Undo from reaching the base class.
 */
using TALDAREN;
using UnityEngine;

/// <summary>
/// Confirmation pop-up on the "BrisanixConfirmDialogContainer" prefab. Each constructor switches on
/// only the containers it uses.
/// </summary>
public class BrisanixConfirmDialog : DialogManager.DialogBase
{
    /// <summary>
    /// Starts false, so a constructor that never sets it leaves Undo doing nothing until
    /// useCloseButton or a subclass sets it.
    /// </summary>
    protected bool m_IsCloseButtonVisible;
    /// <summary>
    /// Title and message are left as the prefab has them until the title and message setters are
    /// used.
    /// </summary>
    public BrisanixConfirmDialog()
        : base("BrisanixConfirmDialogContainer", new string[] { "OKButton", "CloseButton" })
    {
        GameObject container = Utility.FindChild(dialogGameObject, "CommonContainer");
        container.SetActive( true);

        GameObject normalContainer = Utility.FindChild(dialogGameObject, "NormalContainer");
        normalContainer.SetActive(true);

        string label = LocalizeManager.Get("Button_Txt_001");
        NGUIBridge.ChangeLabelInChildren(dialogGameObject, "OKButtonLabel", label);

        m_IsCloseButtonVisible = true;
    }

    /// <summary>
    /// For subclasses supplying their own prefab and buttons; it turns on NormalContainer with the
    /// default OK label but leaves m_IsCloseButtonVisible unset.
    /// </summary>
    public BrisanixConfirmDialog(string prefab, string[] buttons)
        : base(prefab, buttons)
    {
        GameObject container = Utility.FindChild(dialogGameObject, "CommonContainer");
        container.SetActive(true);

        GameObject normalContainer = Utility.FindChild(dialogGameObject, "NormalContainer");
        normalContainer.SetActive(true);

        string label = LocalizeManager.Get("Button_Txt_001");
        NGUIBridge.ChangeLabelInChildren(dialogGameObject, "OKButtonLabel", label);
    }

    /// <summary>
    /// A null cost gives the NormalContainer layout with the Button_Txt_001 label. A cost gives
    /// CostContainer, labels OK with the cost value (value 50 shows "50") and sets ResourceSprite
    /// from cost.spriteName.
    /// </summary>
    public BrisanixConfirmDialog(string title, string message, Cost cost = null)
        : base("BrisanixConfirmDialogContainer", new string[] { "OKButton", "CloseButton" })
    {
        GameObject container = Utility.FindChild(dialogGameObject, "CommonContainer");
        container.SetActive(true);

        var label = title;
        NGUIBridge.ChangeLabelInChildren(dialogGameObject, "TitleLabel", label);

        label = message;
        NGUIBridge.ChangeLabelInChildren(dialogGameObject, "CommonMessageLabel", label);

        GameObject buttonContainer;

        if (cost == null)
        {
            buttonContainer = Utility.FindChild(dialogGameObject, "NormalContainer");

            label = LocalizeManager.Get("Button_Txt_001");
        }
        else
        {
            buttonContainer = Utility.FindChild(dialogGameObject, "CostContainer");
            label = cost.value.ToString();
        }
        buttonContainer.SetActive(true);

        NGUIBridge.ChangeLabelInChildren(dialogGameObject, "OKButtonLabel", label);
        if( cost != null) {
            NGUIBridge.ChangeSprite(dialogGameObject, "ResourceSprite", cost.spriteName);
        }

        m_IsCloseButtonVisible = true;
    }

    /// <summary>
    /// The caller picks the OK label; canCloseButton false hides CloseButton at once and also
    /// blocks Undo.
    /// </summary>
    public BrisanixConfirmDialog(string title, string message, string buttonLabel, bool canCloseButton = true)
        : base("BrisanixConfirmDialogContainer", new string[] { "OKButton", "CloseButton" })
    {
        // 共通ダイアログ
        GameObject commonContainer = Utility.FindChild(dialogGameObject, "CommonContainer");
        commonContainer.SetActive(true);

        // タイトル
        var label = title;
        NGUIBridge.ChangeLabelInChildren(dialogGameObject, "TitleLabel", label);

        // メッセージ
        label = message;
        NGUIBridge.ChangeLabelInChildren(dialogGameObject, "CommonMessageLabel", label);

        // ボタン
        GameObject container = Utility.FindChild(dialogGameObject, "NormalContainer");
        container.SetActive(true);

        NGUIBridge.ChangeLabelInChildren(dialogGameObject, "OKButtonLabel", buttonLabel);

        if (canCloseButton == false)
        {
            GameObject closeButton = Utility.FindChild(dialogGameObject, "CloseButton");
            closeButton.SetActive(false);
        }

        this.m_IsCloseButtonVisible = canCloseButton;
    }

    public bool useCloseButton
    {
        set
        {
            GameObject closeButton = Utility.FindChild(dialogGameObject, "CloseButton");
            closeButton.SetActive(value);
            this.m_IsCloseButtonVisible = value;
        }
    }

    /// <summary>
    /// A null value keeps the current OK label instead of clearing it.
    /// </summary>
    public string btnText {
        set {
            if( value != null) {
                NGUIBridge.ChangeLabelInChildren(dialogGameObject, "OKButtonLabel", value);        
            }
        }
    }

    public string message
    {
        set
        {
            NGUIBridge.ChangeLabelInChildren(dialogGameObject, "CommonMessageLabel", value);
        }
    }

    public string title
    {
        set
        {
            NGUIBridge.ChangeLabelInChildren(dialogGameObject, "TitleLabel", value);
        }
    }
    
    /// <summary>
    /// Hides NormalContainer and shows CostContainer. Unlike the cost constructor, the sprite name
    /// comes from LogicResource by cost.type, not from cost.spriteName.
    /// </summary>
    public void SetResource(TALDAREN.Cost cost) {
        GameObject normal = Utility.FindChild( dialogGameObject, "NormalContainer");
        normal.SetActive( false );
        GameObject costContainer = Utility.FindChild(dialogGameObject, "CostContainer");
        costContainer.SetActive( true );
        UISprite sprite = Utility.GetComponentDeep<UISprite>(costContainer, "ResourceSprite");
        sprite.spriteName = Singleton<TALDAREN.Logic.LogicResource>.instance.GetResourceSpriteName((int)cost.type);
        UILabel label = Utility.GetComponentDeep<UILabel>(costContainer, "OKButtonLabel");
        label.text = cost.value.ToString();
    }
    
    /// <summary>
    /// While the close button is hidden, Undo returns early, so the dialog cannot be backed out of
    /// this way.
    /// </summary>
    public override void Undo()
    {
        if (!this.m_IsCloseButtonVisible) { return; }
        base.Undo();
    }
}
