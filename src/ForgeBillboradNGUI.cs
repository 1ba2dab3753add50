/*
 * Controls the balloon above a forge unit. It shows the balloon, its label and its click collider
 * only while the forge is usable and a balloon material is chosen, and it picks the sprite by that
 * material's tier. Open binds the unit and then calls UpdateState. UnitBalloon calls UpdateState
 * again every frame after that.
 */
using UnityEngine;
using TALDAREN;

public class ForgeBillboradNGUI : BillboradNGUIBase
{
    BrisanixLogicUForge logicForge;
    public UISprite compBallonSprite;
    public UILabel  compLabel;
    public Collider compCollider;
    private readonly string BallonSpriteName = "ForgeBalloon_Tier[$:TIER]";
    
    void Update()
    {
        // The balloon removes itself once its source unit is gone.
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
        logicForge = (BrisanixLogicUForge)unit.logic;
        SetGridDepth(unit.gridX, unit.gridZ);
        UpdateState();
    }

    public void UpdateState()
    {
        if( !isParentPanelEnable )
            return;

        // While the forge is Broken or in any state other than Waiting, the balloon, label and
        // collider are hidden. Hiding the collider also stops clicks.
        if( ( logicForge.status == TALDAREN.Logic.LogicUnitStatus.Broken || logicForge.state != BrisanixLogicUForge.State.Waiting ) )
        {
            compBallonSprite.gameObject.SetActive(false);
            compLabel.gameObject.SetActive(false);
            compCollider.enabled = false;
            return;
        }

        compBallonSprite.gameObject.SetActive(true);
        compLabel.gameObject.SetActive(true);
        compCollider.enabled = true;

        // A key above 0 selects an entry in the forge manager's materials. The tier goes into the
        // sprite name, so tier 2 gives "ForgeBalloon_Tier2". Any other key hides everything again.
        if( BrisanixForgeManager.instance.ballonMaterialKey > 0 )
        {
            compBallonSprite.gameObject.SetActive(true);
            compLabel.gameObject.SetActive(true);
            compCollider.enabled = true;
            ForgingMaterialDesc matDesc = BrisanixForgeManager.instance.materials[BrisanixForgeManager.instance.ballonMaterialKey];
            compBallonSprite.spriteName = BallonSpriteName.Replace( "[$:TIER]", "" + matDesc.tier );
        }
        else
        {
            compBallonSprite.gameObject.SetActive(false);
            compLabel.gameObject.SetActive(false);
            compCollider.enabled = false;
        }
    }
}
