/*
 * Shows one status icon at a time in a child UI Image, cycling through the character's active
 * conditions once per second.
 */
using UnityEngine;

public class StatusIconOH : MonoBehaviour
{
	public CharacterStatus status;
	private SpriteRenderer spriteRenderer;
	public Sprite[] icons;
	private PlayerCtrl playerCtrl;
    private UnityEngine.UI.Image imageRenderer;
	private int current;
    private float timer;
    /// <summary>
    /// Seconds between icon changes.
    /// </summary>
    readonly float ChangeCondition = 1f;
	// Use this for initialization
	void Start ()
	{
        imageRenderer = this.GetComponentInChildren<UnityEngine.UI.Image>();
		this.playerCtrl = this.status.GetComponent<PlayerCtrl>();

		this.imageRenderer.enabled = false;
    }

    void Update()
    {
        this.timer += Time.deltaTime;
        // The timer resets to zero rather than subtracting the interval, so each change comes
        // slightly after a full second.
        if(ChangeCondition < this.timer)
        {
            this.timer = 0.0f;
        }
        else
        {
            return;
        }
        
        bool hide = true;   // 画像非表示フラグ

        if (null != this.status && (int)this.status.isType == (int)CommonDefine.Type.PLAYER)
        {
            // The search starts one past the last shown condition and wraps around, so active
            // conditions take turns. Example: with conditions 2 and 5 active and current at 2,
            // this finds 5, and the next pass wraps round to 2. icons is indexed by condition
            // number.
            for (int loopCount = 0; loopCount < (int)CommonDefine.Condition.Num; loopCount++)
            {
                this.current = (this.current + 1) % (int)CommonDefine.Condition.Num;

                if (this.status.CheckCondition((CommonDefine.Condition)this.current) && null != this.icons[this.current] && null != this.imageRenderer)
                {
                    // For a player, the icon is set only when Start found a PlayerCtrl; the search
                    // stops here either way.
                    if (null != this.playerCtrl)
                    {
                        this.imageRenderer.enabled = true;
                        this.imageRenderer.sprite = this.icons[this.current];
                    }

                    hide = false;
                    break;
                }
            }

        }
        else
        {
            for (int loopCount = 0; loopCount < (int)CommonDefine.Condition.Num; loopCount++)
            {
                this.current = (this.current + 1) % (int)CommonDefine.Condition.Num;

                if (this.status.CheckCondition((CommonDefine.Condition)this.current) && null != this.icons[this.current] && null != this.imageRenderer)
                {
                    {
                        this.imageRenderer.enabled = true;
                        this.imageRenderer.sprite = this.icons[this.current];
                    }

                    hide = false;
                    break;
                }
            }
        }

        // No active condition with an icon was found, so the image is cleared and hidden.
        if (hide && null != this.imageRenderer)
		{
			this.imageRenderer.sprite = null;
			this.imageRenderer.enabled = false;
		}
		
	}
}
