/*
 * Text balloon above a unit. Open sets the text once and enables either the normal or the wide
 * background sprite. SetText can change the text afterwards.
 */
using UnityEngine;

public class TextBillboradNGUI : BillboradNGUIBase
{
    public enum BallonSize
    {
        Normal, Wide
    }
    public UILabel compTextLabel;
    public UISprite compBallon;
    public UISprite compBallonWide;

    public void Open(TALDAREN.Unit unit, BallonSize size, string text)
    {
        if (opened)
            return;
        // Names the object after the unit ID, for example "textballon+id42".
        gameObject.name = "textballon+id" + unit.unitID;
        srcUnit = unit;
        compTextLabel.text = text;
        switch( size )
        {
        case BallonSize.Normal:
            compBallon.enabled = true;
            compBallonWide.enabled = false;
            break;
        case BallonSize.Wide:
            compBallon.enabled = false;
            compBallonWide.enabled = true;
            break;
        }
        // Once opened, later Open calls return at the top, so size and text can only change
        // through SetText.
        opened = true;
    }
    

    /// <summary>
    /// テキスト設定
    /// </summary>
    /// <param name="message"></param>
    public void SetText(string message)
    {
        compTextLabel.text = message;
    }
    
}
