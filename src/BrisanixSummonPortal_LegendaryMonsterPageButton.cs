/*
 * Draws one slot on the legendary portal page: empty, or a monster that is refining or finished,
 * with its icon, element, legend mark and up to five level pips. Initialize must run first to find
 * the child widgets and wire the cancel button. Refresh then redraws only when the monster, the
 * refining flag or the slot state changes, or when isMonsterChange is set. The cancel button asks
 * the portal manager to cancel refining, and semaphore blocks repeat requests until the manager's
 * callback clears it.
 */
using System.Xml.Serialization;
using UnityEngine;

using static TALDAREN.Logic.LogicUnit;
using TALDAREN;

public class BrisanixSummonPortal_LegendaryMonsterPageButton : MonoBehaviour
{
    /// <summary>
    /// Init forces the first Refresh to redraw; Wait marks an empty slot and Rifining a filled one.
    /// </summary>
    private enum State
    {
        Init,
        Wait,
        Rifining,
    }
        
    /// <summary>
    /// Level pips found by the names Lv1Sprite to Lv5Sprite.
    /// </summary>
    private UISprite[] compLvSprites = new UISprite[5];

    // 通常
    private UISprite compMonsterIconSprite;
    private UISprite compElementIconSprite;
    private UISprite compLegendIconSprite;
    
    // 精錬
    private UILabel compNumberLabel;

    private UISprite compDisableSprite;
    private UIButton compCancelButton;


    private BrisanixLogicMonsterInfo monsterInfo;

    private State currentState = State.Init;

    /// <summary>
    /// Public so callers can force a redraw; Refresh clears it after every call.
    /// </summary>
    public bool isMonsterChange = false;
    public bool isStateChange = false; 

    public bool semaphore = false;

    public bool isRifining = false;

    private int monsterID = 0;

    public void Initialize()
    {
        string path = string.Empty;

        isMonsterChange = true;
        isRifining = false;
        currentState = State.Init;

        compDisableSprite = Utility.GetComponentDeep<UISprite>(gameObject, "DisableSprite");
        compMonsterIconSprite = Utility.GetComponentDeep<UISprite>( gameObject, "MonsterIconSprite" );
        compElementIconSprite = Utility.GetComponentDeep<UISprite>( gameObject, "ElementIconSprite" );
        compLegendIconSprite = Utility.GetComponentDeep<UISprite>( gameObject, "LegendIconSprite" );
        
        for (int index = 0; index < 5; ++index )
        {
            path = "Lv" + (index + 1) + "Sprite";
            compLvSprites[index] = Utility.GetComponentDeep<UISprite>( this.gameObject, path );
        }

        compNumberLabel = Utility.GetComponentDeep<UILabel>( gameObject, "NumberLabel" );

        compCancelButton = Utility.GetComponentDeep<UIButton>(gameObject,"CancelButton");

        // Without a cancel button no click handler is wired.
        if (compCancelButton != null)
        {
            EventDelegate.Set(compCancelButton.onClick, OnCancelButtonClicked);
        }
    }

    public void Refresh(MonsterDesc desc)
    {

        int newMonsterID = 0;

        bool isForceRefresh = false;

        // Entering the empty state from any other state forces a redraw; repeated empty calls do
        // not.
        if (desc == null)
        {
            // 何も持っていない状態 
            newMonsterID = 0;

            compDisableSprite.gameObject.SetActive(false);

            if (currentState != State.Wait)
            {
                isForceRefresh = true;
            }
            isRifining = false;
            currentState = State.Wait;
        } 
        else
        {

            compDisableSprite.gameObject.SetActive(false);
            newMonsterID = desc.monster_id;
            // Compares the old refining flag with the new one, which is true unless
            // desc.isLastMonsterInfo is true; a flip forces a redraw so the cancel button updates.
            if( isRifining !=  (desc.isLastMonsterInfo != true) )
            {
                isMonsterChange = true;    
            }
            isRifining = desc.isLastMonsterInfo == true ? false : true;

            if (currentState != State.Rifining)
            {
                isForceRefresh = true;
            }

            currentState = State.Rifining;
        }

        // Monster data is looked up only when the id changes; id 0 means the slot is empty.
        if (newMonsterID != monsterID)
        {
            if (newMonsterID == 0)
            {
                // 何も持っていないので情報をクリア
                monsterInfo = null;
            }
            else
            {
                monsterInfo = MonsterDataHelper.GetMonsterInfo(newMonsterID);
            }

            monsterID = newMonsterID;
            isMonsterChange = true;
        }


        if (this.isMonsterChange || isForceRefresh)
        {
            // Shows pips up to the level, e.g. level 3 lights indices 0 to 2; any level of 5 or
            // more lights all five.
            for (int index = 0; index < 5; ++index)
            {
                if (monsterInfo == null)
                {
                    compLvSprites[index].gameObject.SetActive(false);
                } 
                else if (index <= (monsterInfo.level - 1))
                {
                    compLvSprites[index].gameObject.SetActive(true);
                } 
                else
                {
                    compLvSprites[index].gameObject.SetActive(false);
                }
            }


            if ( monsterInfo == null)
            {
                compMonsterIconSprite.gameObject.SetActive(false);
            } 
            else
            {
                compMonsterIconSprite.gameObject.SetActive(true);    
                compMonsterIconSprite.spriteName = monsterInfo.spriteName;
            }

            if (monsterInfo == null)
            {
                compElementIconSprite.gameObject.SetActive(false);
            }
            else
            {

                compElementIconSprite.gameObject.SetActive(true);

             compElementIconSprite.spriteName = BrisanixAttributeDesc.getSpriteName(monsterInfo.attr);
            }

            if (monsterInfo == null)
            {
                compLegendIconSprite.gameObject.SetActive(false);
            } 
            else
            {
                compLegendIconSprite.gameObject.SetActive(true);
                // Overrides the line above, so the legend mark shows only when monsterInfo.legend
                // is true.
                compLegendIconSprite.gameObject.SetActive(monsterInfo == null ? false : monsterInfo.legend);
            }

            if( monsterInfo == null )
            {
                compCancelButton.gameObject.SetActive(false);
            }
            else
            {
                // Cancel is offered only while the monster is still refining.
                compCancelButton.gameObject.SetActive(isRifining);
            }

            compNumberLabel.gameObject.SetActive(false);
        }

        this.isMonsterChange = false;
    }

    public void OnCancelButtonClicked()
    {
        if( semaphore )
        {
            return;    
        }

        // The semaphore is cleared only when the manager invokes the callback.
        SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.CancelRefinMonster(monsterID, ()=>
        {
            semaphore = false;    
        });
        semaphore = true;   
    }
}
