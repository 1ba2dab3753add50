/// <summary>
/// Single-OK-button notice on the GuildAttentionConfirmDialog prefab. The parameterless constructor
/// keeps the prefab's text, while the other writes the given title and message. Both report Fade as
/// the layer.
/// </summary>
public class BrisanixGlobalChatAttentionDialog : TALDAREN.DialogManager.DialogBase
{
    public BrisanixGlobalChatAttentionDialog()
        : base("GuildAttentionConfirmDialog", new string[] { "OKButton" })
    {
    }
    public BrisanixGlobalChatAttentionDialog(string titleLabel, string messageLabel)
        : base("GuildAttentionConfirmDialog", new string[] { "OKButton" })
    {
        var label = titleLabel;
        TALDAREN.NGUIBridge.ChangeLabelInChildren(dialogGameObject, "TitleLabel", label);

        label = messageLabel;
        TALDAREN.NGUIBridge.ChangeLabelInChildren(dialogGameObject, "MessageLabel", label);
    }

    public override string layer
    {
        get
        {
            return "Fade";
        }
    }
}
