/*
 * Tomb balloon that shows an enemy's name, weapon icon and localized level, and is depth-sorted by
 * grid cell. OnTombCollected destroys it, and a click goes to the base OnClick.
 */
using UnityEngine;
using TALDAREN;

public class TombBillboradNGUI : BillboradNGUIBase
{
    public UILabel  compEnemyNameLabel;
    public UISprite compEnemyWeaponSprite;
    public UISprite[] weaponSprites;

    public void Open(int weaponSpriteID, string enemyName, int enemyLv, int gridX, int gridZ)
	{
        if (opened)
            return ;
		compEnemyNameLabel.text = (enemyName);
		// Copies both the atlas and the sprite name from the template entry, because the template
		// sprites may come from different atlases.
		compEnemyWeaponSprite.atlas = weaponSprites[weaponSpriteID].atlas;
		compEnemyWeaponSprite.spriteName = weaponSprites[weaponSpriteID].spriteName;

		
		NGUIBridge.ChangeLabel(gameObject, "EnemyLVLabel", LocalizeManager.Get("CastleMenu_001_010", enemyLv));
        // Names under 5 characters are shrunk to fit a fixed width of 96.
        if( enemyName.Length < 5 )
        {
            compEnemyNameLabel.overflowMethod = UILabel.Overflow.ShrinkContent;
            compEnemyNameLabel.width = 96;
        }
        SetGridDepth( gridX, gridZ );
	}

    protected override void LateUpdate()
    {
        base.LateUpdate();
    }

    public void OnTombCollected()
    {
        Destroy ( gameObject );
    }

    public void OnBallonClicked()
    {
        OnClick();
    }
}
