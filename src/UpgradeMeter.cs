/*
 * Upgrade progress meter attached to a unit. It fills a sprite to a given fraction, shows the
 * remaining time text, and shows, hides, moves or reskins a separate icon.
 */
using UnityEngine;
using TALDAREN;

public class UpgradeMeter : BillboradNGUIBase
{
    public UISprite sliderBody;
    public GameObject icon;
    public UILabel  compTextLabel;

    public void SetTime(int remain, float meterValue)
    {
        // meterValue goes straight into fillAmount. A remain of 0 or less clears the text instead
        // of formatting it.
        sliderBody.fillAmount = meterValue;
    	if( remain > 0 )
    		compTextLabel.text = Clock.instance.RemainTime(remain);
        else
            compTextLabel.text = string.Empty;
    }

    public void EnableIcon()
    {
        // Checking first skips setting the active state again when the icon is already in that
        // state.
        if( !icon.GetActive() )
            icon.SetActive(true);
    }

    public void DisableIcon()
    {
        if( icon.GetActive() )
            icon.SetActive(false);
    }
	
    public void Set(Unit unit, UIAtlas atlas, string spriteName)
    {
        // A null atlas returns before srcUnit is assigned, so the meter stays unbound to the unit.
        if( atlas == null )
            return;

        srcUnit = unit;

        UISprite spr = icon.GetComponent<UISprite>();
        spr.atlas = atlas;
        spr.spriteName = spriteName;
    }

    public void SetIconPosition(Vector3 pos)
    {
        icon.transform.localPosition = pos;
    }
}
