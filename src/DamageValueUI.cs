/*
 * Drives the text of one damage number: gradient colours, value text, outline colour and optional
 * enlargement. Awake caches the child Text, gradient and Outline components. Start registers Reset
 * with the sibling ResetDelegateUI, so that a reused object returns to white text, its original
 * scale and a transparent outline.
 */
using UnityEngine;
using UnityEngine.UI;

public class DamageValueUI : MonoBehaviour
{
    private Text textComponent;
    private uGUIGradationColor gradationColor;

    private Outline outline;

    void Awake()
    {
        this.outline = GetComponentInChildren<Outline>();
        this.gradationColor = GetComponentInChildren<uGUIGradationColor>();
        this.textComponent = GetComponentInChildren<Text>();

        // Captured in Awake, before any scaleFlag multiply, so Reset can undo the enlargement.
        this.backupScale = this.textComponent.transform.localScale;
    }

	// Use this for initialization
	void Start ()
    {
        // White with zero alpha; Reset writes this back so the outline is invisible until
        // ChangeOutLineColor sets it again.
        this.defaultOutLineColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);

        ResetDelegateUI delegateUI = this.GetComponent<ResetDelegateUI>();
        delegateUI.SetDelegate(this.Reset);
    }
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    /// <summary>
    /// If Outline was not found in Awake, the lookup is retried before the colour is applied; when
    /// no Outline exists the call does nothing.
    /// </summary>
    public void ChangeOutLineColor(Color color)
    {
        if (this.outline != null)
        {
            this.outline.effectColor = color;
        }
        else
        {
            this.outline = GetComponentInChildren<Outline>();
            if (this.outline != null)
            {
                this.outline.effectColor = color;
            }
        }
    }

    public void SetDamageInfo(int damage, Color topColor, Color bottomColor)
    {
        if (this.gradationColor != null)
        {
            this.gradationColor.color.ChangeColor(topColor, bottomColor);
            this.gradationColor.Refresh();
        }

        if (this.textComponent != null)
        {
            this.textComponent.text = damage.ToString();
        }
    }

    public void SetDamageInfo(int damage, Color fontcolor, bool scaleFlag)
    {
        if (this.gradationColor != null)
        {
            // The same colour is used for top and bottom, which gives a flat single-colour
            // gradient.
            this.gradationColor.color.ChangeColor(fontcolor, fontcolor);
            this.gradationColor.Refresh();
        }

        if (this.textComponent != null)
        {
            this.textComponent.text = damage.ToString();
 
             if (scaleFlag)
             {
                 // The scale is multiplied, not assigned, so it compounds until Reset restores
                 // backupScale. With giveScale 1.5, two flagged calls give 2.25× the original.
                 this.textComponent.transform.localScale *= this.giveScale;
             }
        }
    }
    
    public float criticalScale;
    public float giveScale;

    private Vector3 backupScale;

    private Color defaultOutLineColor;

    /// <summary>
    /// Replaces only alpha and keeps the text's current RGB. Without a Text component, nothing
    /// happens.
    /// </summary>
    public void SetAlpha(float alpha)
    {
        Color target = Color.white;
        target.a = alpha;

        if (this.textComponent != null)
        {
            target.r = this.textComponent.color.r;
            target.g = this.textComponent.color.g;
            target.b = this.textComponent.color.b;
            this.textComponent.color = target;
        }
    }

    /// <summary>
    /// Registered as a ResetDelegate in Start; the parameter is not used.
    /// </summary>
    void Reset(GameObject gameObject)
    {
        this.textComponent.color = Color.white;
        this.textComponent.transform.localScale = this.backupScale;
        this.outline.effectColor = this.defaultOutLineColor;
        this.gradationColor.color.ChangeColor(Color.white, Color.white);
        this.gradationColor.Refresh();
    }
}
