/*
 * Controls the balloon above a guild portal, based on the player's guild data. With no guild, it
 * shows a localized prompt on the red balloon and hides the guild icon. Otherwise, it shows the
 * guild's icon and name, and switches between the red and black balloon depending on whether a
 * guild boss exists. UnitBalloon calls UpdateState every frame after Open.
 */
using UnityEngine;
using TALDAREN;
using TALDAREN.Logic;

public class GuildPortalBillboradNGUI : BillboradNGUIBase
{
    BrisanixLogicUGuildPortal logicGuildPortal;
    public UISprite compRedBallonSprite;
    public UISprite compBlackBallonSprite;
    public UILabel  compLabel;
    public Collider compCollider;
    
    public UISprite compGuildSprite;

    void Update()
    {
        if (srcUnit == null)
        {
            Destroy(gameObject);
            return;
        }
    }

    public void Open(Unit unit)
    {
        if (opened)
            return;
        srcUnit = unit;
        logicGuildPortal = (BrisanixLogicUGuildPortal)unit.logic;
        SetGridDepth(unit.gridX, unit.gridZ);
        UpdateState();
    }

    public void UpdateState()
    {
        // If the parent panel is disabled, the balloon is not refreshed and keeps its previous
        // look.
        if( !isParentPanelEnable )
            return ;

        BrisanixLogicPlayerData user = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
        // An empty guildId counts as no guild. A null id would fall through to the guild branch.
        if( user.guildId == string.Empty )
        {
            compLabel.text = LocalizeManager.Get( "CastleMenu_005_001" );
            compGuildSprite.gameObject.SetActive(false);
            compRedBallonSprite.gameObject.SetActive( true );
            compBlackBallonSprite.gameObject.SetActive( false );
            return ;
        }
        else
        {        
            compGuildSprite.gameObject.SetActive(true);
            BattleMenuUtility.SetGuildIcon(compGuildSprite, user.guildSymbolId);
            compLabel.text = user.guildName;

            // Exactly one of the two balloon sprites is active in every branch. Black means a
            // guild boss exists, red means none.
            if( logicGuildPortal.isExistGuildBoss )
            {
                compRedBallonSprite.gameObject.SetActive(false);
                compBlackBallonSprite.gameObject.SetActive( true );
            }
            else
            {
                compRedBallonSprite.gameObject.SetActive(true);
                compBlackBallonSprite.gameObject.SetActive( false );
            }
        }
    }

    public void OnBallonClicked()
    {
        // Forwards the click to the base class's OnClick handler.
        OnClick();
    }

}
