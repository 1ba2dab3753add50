/*
 * Controls the lower forging stand, whose goForgeRoot is the parent of its container. The close
 * button, CloseForgingPages and Undo all broadcast Close through that root, so every page
 * container under it closes its own page. When isClickButtonLocked is set, ClickButton ignores
 * clicks; the flag is cleared on each open and close.
 */
using UnityEngine;

using TALDAREN;
using GameServer.Protocol;

// 鍛冶台(下部)
public class BrisanixForge_ForgingBasePage : PageControllerBase < BrisanixForge_ForgingBasePage >
{
    public GameObject   goForgeRoot;
	public System.Action backAction;

    public bool         isClickButtonLocked;

    public override void Open()
    {
        base.Open();
        this.isClickButtonLocked = false;
    }

    protected override void CloseCommon()
    {
    	backAction = null;
        isClickButtonLocked = false;
        base.CloseCommon();
    }

    public override void ClickButton(UIButton uiButton)
    {
        if(this.isClickButtonLocked != false)
        {
            return;
        }

        switch(uiButton.name)
        {
        case "ForgingCloseButton":
			this.goForgeRoot.BroadcastMessage("Close", SendMessageOptions.DontRequireReceiver);
            break;
        }
    }

	public void CloseForgingPages()
	{
		this.goForgeRoot.BroadcastMessage("Close", SendMessageOptions.DontRequireReceiver);
	}

	public override void Undo()
	{
		this.goForgeRoot.BroadcastMessage("Close", SendMessageOptions.DontRequireReceiver);
	}

}
