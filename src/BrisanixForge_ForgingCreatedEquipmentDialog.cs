/*
 * Dialog that presents a newly forged equipment. The constructor looks up the equipment's master
 * data, fills the icon, attribute and tier widgets, starts the reveal tween and plays a sound
 * chosen by tier. It closes on its OK or close button, and callers supply what happens afterwards.
 */
using UnityEngine;

using TALDAREN;
using Brisanix;
using Worker;

public class BrisanixForge_ForgingCreatedEquipmentDialog : TALDAREN.DialogManager.DialogBase
{
    private UILabel         compForgingGetTierLabel;
    private UISprite        compForgingGetItemEquipmentIconSprite;
    private UISprite        compForgingGetpropertySprite;
    private UIPlayTween     compGetAnimationPlayTween;

    public BrisanixForge_ForgingCreatedEquipmentDialog( int equipmentID  ) :
        base( "BrisanixForge_CreatedEquipmentDialog", new string[] { "ForgingGetItemOKButton", "CloseButton" } )
    {
		var master = WorkerMasterData.instance.GetEquipmentInfo( equipmentID );

        compForgingGetTierLabel                 = Utility.GetComponentDeep< UILabel >( this.dialogGameObject, "ForgingGetTierLabel" );
        compForgingGetItemEquipmentIconSprite   = Utility.GetComponentDeep< UISprite >( this.dialogGameObject, "ForgingGetItemEquipmentIconSprite" );
        compForgingGetpropertySprite            = Utility.GetComponentDeep< UISprite >( this.dialogGameObject, "ForgingGetpropertySprite" );

		compForgingGetItemEquipmentIconSprite.atlas     = master.atlas;
        compForgingGetItemEquipmentIconSprite.spriteName= master.sprite_name;
        // An attribute value of 0 or the accessory category hides the attribute icon; any other
        // equipment shows the icon for its attribute.
        if (master.attr == 0 || master.largeCategory == BrisanixEquipmentLargeCategory.Accessory)
        {
        	// アクセサリーは属性がないので非表示
            compForgingGetpropertySprite.gameObject.SetActive( false );
        }
        else
        {
	        // 表示物は何らかの属性を持つのでセットする
	        compForgingGetpropertySprite.gameObject.SetActive( true );
	        compForgingGetpropertySprite.spriteName  = BrisanixAttributeDesc.getSpriteName( master.attr );
        }
        // The tier indexes Rarity.names to pick the localization key, and is also passed as that
        // key's argument.
        compForgingGetTierLabel.text             = LocalizeManager.Get( Rarity.names[ master.tier ], master.tier );

        compGetAnimationPlayTween = Utility.GetComponentDeep< UIPlayTween >( this.dialogGameObject, "ForgingGetItemContainer" );
        compGetAnimationPlayTween.Play( true );

		// SEの再生
		if ( master.tier >= 5 )
		{
			// Tier 5 and above play this sound, tier 4 plays ID_247, and lower tiers play ID_188.
			BrisanixSoundManager.se.Play ( Brisanix.SE.ID_187 );
		}
		else if ( master.tier == 4 )
		{
			BrisanixSoundManager.se.Play ( Brisanix.SE.ID_247 );
		}
		else
		{
			BrisanixSoundManager.se.Play (  Brisanix.SE.ID_188 );
		}
    }

	/// <summary>
	/// Undo is overridden with an empty body, so an undo request does nothing while this dialog is
	/// shown.
	/// </summary>
	public override void Undo()
	{
	}
}
