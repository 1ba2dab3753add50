/*
 * Confirmation dialog for breaking a forged equipment down into material. It is built from a
 * container prefab with close, cancel and OK buttons, and shows the material's icon from the forge
 * manager's material table along with the given title and message.
 */
using UnityEngine;

using TALDAREN;

public class BrisanixForge_ForgingApartEquipmentDialog : TALDAREN.DialogManager.DialogBase
{
    private UILabel     compTierLabel;
    private UISprite    compMaterialIconSprite;

    public BrisanixForge_ForgingApartEquipmentDialog( int materialID, int collectNum, string title, string message ) :
        base( "BrisanixForge_ApartEquipmentDialogContainer", new string[] { "CloseButton", "CancelButton", "OKButton" } )
    {
        compMaterialIconSprite    = Utility.GetComponentDeep< UISprite >( this.dialogGameObject, "ForgingMaterialIconSprite" );

        compMaterialIconSprite.spriteName   = SingletonMonoBehaviour< BrisanixForgeManager >.instance.materials[ materialID ].sprite_name;

        NGUIBridge.ChangeLabel( dialogGameObject, "TitleLabel",   title );
        NGUIBridge.ChangeLabel( dialogGameObject, "MessageLabel", message );
    }
}
