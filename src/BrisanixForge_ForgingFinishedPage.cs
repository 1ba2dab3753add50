/*
 * Page shown when forging completes, naming the material used. Its OK button closes the forging
 * pages, shows the created-equipment dialog and opens the equipment-ability page once that dialog
 * answers. The forge manager's current forging description supplies both the material and the
 * equipment.
 */
using UnityEngine;

using TALDAREN;
using Worker;

public class BrisanixForge_ForgingFinishedPage : PageControllerBase< BrisanixForge_ForgingFinishedPage >
{
    private ForgingItemDesc     desc;
    
    private UILabel             compMaterialNameLabel;
    private UISprite            compMaterialIconSprite;

    /// <summary>
    /// The page registers itself as its own container and uses the forging base page as its base
    /// controller.
    /// </summary>
    private void Awake()
    {
        this.pageContainer         = this.gameObject;
        this.basePageController    = SingletonMonoBehaviour< BrisanixForge_ForgingBasePage >.instance;
    }

    public override void Open()
    {
		var str = string.Empty;
        base.Open();

        compMaterialNameLabel       = Utility.GetComponentDeep < UILabel >( this.pageContainer, "ForginMaterialNameLabel" );
        compMaterialIconSprite      = Utility.GetComponentDeep < UISprite >( this.pageContainer, "ForgingMaterialIconSprite" );

        this.desc = SingletonMonoBehaviour< BrisanixForgeManager >.instance.GetForgingItemDesc();

        if( this.desc != null )
        {
            ForgingMaterials    data    = WorkerMasterData.instance.forgingMaterialMaster[ this.desc.materialID ];
			// The label joins the material's localized name with its master tier; for example,
			// tier 3 gives the name followed by two spaces and "(Tier 3)".
			str = SingletonMonoBehaviour< BrisanixForgeManager >.instance.materials[ this.desc.materialID ].localizeName;
			str +=	"  (Tier " + data.tier + ")";
			compMaterialNameLabel.text = str;
            compMaterialIconSprite.spriteName  = WorkerMasterData.instance.forgingMaterialMaster[ this.desc.materialID ].sprite_name;
        }
    }

    protected override void CloseCommon()
    {
        base.CloseCommon();
    }

    public override void ClickButton( UIButton uiButton )
    {
        switch( uiButton.name )
        {
        case "ForgingFinishedOKButton" :
			// The pages are closed before the dialog is shown. The dialog's callback ignores which
			// button was pressed and opens the equipment page in every case.
			SingletonMonoBehaviour< BrisanixForgeManager >.instance.CloseForgingPages();

			var dialog = new BrisanixForge_ForgingCreatedEquipmentDialog( desc.equipmentID );
			StartCoroutine( DialogManager.instance.Exec( dialog, false, (string btn)=>{
				OpenGetEquipmentPage( btn );
			} ) );
            break;
        }
    }

	static void OpenGetEquipmentPage( string btn )
	{
		SingletonMonoBehaviour< BrisanixForge_ForgingGetEquipmentPage >.instance.Open();
	}
}
