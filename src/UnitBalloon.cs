/*
 * Runs every frame on a unit and manages its text, resource, forge and guild-portal balloons
 * according to the unit type. Each handler creates its balloon from a prefab when it is null, sets
 * the unit as target along with an offset, and opens it. It then refreshes the balloon, and closes
 * it and nulls the reference when it should vanish, which lets it be reopened later. The show flag
 * and type are set from outside. Unit types without a handler remove this component.
 */
using UnityEngine;
using TALDAREN;
using TALDAREN.Logic;

public class UnitBalloon : MonoBehaviour {

	public enum BallonBG
	{
		Normal, Wide
	}
	public enum BallonType
	{
		None,
		SummonPortal_Full,
        LegendarySummonPortal_Resummon,			//デポかされた時は合体不可
	}

    /// <summary>
    /// ForgingFinished is defined as Full, so both equal 0. The others then count up:
    /// GoldCollectable 1, GoldIncollectable 2, ManaCollectable 3, ManaIncollectable 4.
    /// </summary>
    private enum SpriteType {
        ForgingFinished = Full,
        Full = 0,
        GoldCollectable,
        GoldIncollectable,
        ManaCollectable,
        ManaIncollectable,
    }
    public GameObject textBalloonPrefab;
    public GameObject collectBalloonPrefab;
    public GameObject forgeBallonPrefab;
    public GameObject guildPortalBallonPrefab;
	TextBillboradNGUI textBalloon;
    CollectBillboradNGUI collectBalloon;
    ForgeBillboradNGUI forgeBalloon;
    GuildPortalBillboradNGUI guildPortalBallon;

	[HideInInspector]
	public bool show;
	
    private BrisanixUnit unit;
    public Vector3 guildPortalPos;
    public Vector3 pixiesBenchPos;
    public Vector3 forgePos;
    public Vector3 minePos;
    public Vector3 manaProPos;
    public Vector3 portalPos;

    /// <summary>
    /// Remembers which collect state the resource balloon shows, so SetCollectStatus is called only
    /// when the state changes.
    /// </summary>
    private UnitBalloon.SpriteType currentSpriteType;
    
    public UnitBalloon.BallonType type;
	// Use this for initialization
	void Start () {
        unit = GetComponent<BrisanixUnit>();
	}
	
	// Update is called once per frame
	void Update () {

        // While the debris timer is positive, no balloon is opened, refreshed or closed.
        if (unit.debriTimeRemain > 0)
        {
            return;
        }
		switch( ( BrisanixUnitTypes )unit.unitType )
		{
        case BrisanixUnitTypes.PixiesBench:

            if( show && textBalloon == null )
				OpenBalloon( pixiesBenchPos, "CastleMenu_003_004" );
			
            if( !show && textBalloon != null )
            {
                textBalloon.Close(true);
                textBalloon = null;
            }
            break;
		case BrisanixUnitTypes.Forge:
            ForgeExec();
			break;

        case BrisanixUnitTypes.Mine:
            ResourceBalloonExec(TALDAREN.ResourceType.Gold, SpriteType.GoldCollectable, SpriteType.GoldIncollectable, minePos );
			break;
		case BrisanixUnitTypes.ManaProcessor:
            ResourceBalloonExec(TALDAREN.ResourceType.Mana, SpriteType.ManaCollectable, SpriteType.ManaIncollectable, manaProPos);
			break;
        case BrisanixUnitTypes.GuildPortal: 
            GuildPortalExec();
            break;
        case BrisanixUnitTypes.SummoningPortal:
        case BrisanixUnitTypes.MiniSummoningPortal:
        case BrisanixUnitTypes.LegendarySummoningPortal:
            // The balloon type chooses the message key. With type None, no balloon opens.
            if ( show && textBalloon == null )
			{
				switch ( type )
				{
				case UnitBalloon.BallonType.SummonPortal_Full:
					OpenBalloon( portalPos, "CastleMenu_003_002" );
					break;
				case UnitBalloon.BallonType.LegendarySummonPortal_Resummon:
					OpenBalloon( portalPos, "CastleMenu_003_003" );
					break;
				}
			}
			
	        // The text is reapplied every frame while shown, so changing the type swaps the
	        // message without reopening the balloon.
	        if ( show && textBalloon != null )
	        {
				switch ( type )
				{
				case UnitBalloon.BallonType.SummonPortal_Full:
					textBalloon.SetText(LocalizeManager.Get("CastleMenu_003_002"));
					break;
				case UnitBalloon.BallonType.LegendarySummonPortal_Resummon:
					textBalloon.SetText(LocalizeManager.Get("CastleMenu_003_003"));
					break;
				}
				
	        }
			
            if( !show && textBalloon != null )
            {
                textBalloon.Close(true);
                textBalloon = null;
            }
	        break;
        default:
            Destroy( this );
            break;
		}
	}

	private void OpenBalloon(Vector3 offset, string TextLabel)
	{
		textBalloon = Instantiate(textBalloonPrefab).GetComponent<TextBillboradNGUI>();
		textBalloon.target = this.transform;
		textBalloon.offset = offset;
		// Every text balloon opened here uses the wide background.
		textBalloon.Open(unit, TextBillboradNGUI.BallonSize.Wide, LocalizeManager.Get( TextLabel ));
	}

	private void ResourceBalloonExec( TALDAREN.ResourceType resourceType, SpriteType collect, SpriteType over, Vector3 pos )
	{
        BrisanixLogicUResourceGenerator generator = (BrisanixLogicUResourceGenerator)unit.logic;
 		// A balloon is created only for a working generator with stock. StorageMax opens it as not
 		// collectable, and Ok opens it as collectable.
 		if ( unit.logic.status != LogicUnitStatus.Broken && collectBalloon == null && generator.state != ResourceGeneratorStockStatus.NotEnoughStock )
        {
            collectBalloon = Instantiate(collectBalloonPrefab).GetComponent<CollectBillboradNGUI>();
            collectBalloon.target = this.transform;
            collectBalloon.offset = pos;
            switch( generator.state )
            {
            case ResourceGeneratorStockStatus.StorageMax :
                collectBalloon.Open(unit, resourceType, false, unit.gridX, unit.gridZ );
                currentSpriteType =  over;
                break;
            case ResourceGeneratorStockStatus.Ok:
                collectBalloon.Open(unit, resourceType, true, unit.gridX, unit.gridZ);
                currentSpriteType =  collect;
                break;
            }
        }
 		// Example: the balloon is in the collect state and the generator reaches StorageMax. It
 		// switches to the over state once, and later frames skip the call.
 		if ( collectBalloon != null )
        {
            switch( generator.state )
            {
            case ResourceGeneratorStockStatus.StorageMax :
                if( currentSpriteType == collect )
                {
                    collectBalloon.SetCollectStatus(resourceType, false );
                    currentSpriteType =  over;
                }
                break;
            case ResourceGeneratorStockStatus.Ok:
                if( currentSpriteType == over )
                {
                    collectBalloon.SetCollectStatus(resourceType, true );
                    currentSpriteType =  collect;
                }
                break;
            }
		}
        // Closing when stock runs out nulls the reference, so the balloon is created again once
        // stock returns.
        if ( collectBalloon != null && generator.state == ResourceGeneratorStockStatus.NotEnoughStock )
        {
            collectBalloon.Close(true);
            collectBalloon = null;
        }
	}

    private void GuildPortalExec()
    {
        // The guild balloon depends on show, unlike the forge balloon.
        if ( show && guildPortalBallon == null && unit.logic != null)
        {
            guildPortalBallon = Instantiate(guildPortalBallonPrefab).GetComponent<GuildPortalBillboradNGUI>();
            guildPortalBallon.target = this.transform;
            guildPortalBallon.offset = guildPortalPos;
            guildPortalBallon.Open(unit);
        }
        if ( guildPortalBallon != null)
        {
            guildPortalBallon.UpdateState();
        }

        // Closing leaves the reference null, so the balloon is reopened once the show flag is set
        // again.
        if ( show == false && guildPortalBallon != null )
        {
            guildPortalBallon.Close(true);
            guildPortalBallon = null;
        }

    }


    private void ForgeExec()
    {
        // The forge balloon is created whenever the unit has logic, whatever the show flag says.
        // Its own UpdateState decides whether it is visible.
        if ( forgeBalloon == null && unit.logic != null )
        {
            forgeBalloon = Instantiate(forgeBallonPrefab).GetComponent<ForgeBillboradNGUI>();
            forgeBalloon.target = this.transform;
            forgeBalloon.offset = forgePos;
            forgeBalloon.Open( unit);
        }


        if ( forgeBalloon != null)
        {
            forgeBalloon.UpdateState();
        }

        // The forge text balloon uses the same forgePos offset as the forge balloon, and it
        // follows show.
        if( show )
        {
            if ( textBalloon == null )
                OpenBalloon( forgePos, "CastleMenu_003_001" );
        }
        if( show == false )
        {
            if ( textBalloon != null )
            {
                textBalloon.Close(true);
                textBalloon = null;
            }
        }
    }
}
