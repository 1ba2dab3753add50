/*
 * Formats a recovery amount through the localized string "BattleMode_001_010", colours it from the
 * inspector's recoverColor set (gradient top and bottom plus outline), and sets the object's scale
 * to the configured scale.
 */
using UnityEngine;
using UnityEngine.UI;
using TALDAREN;

public class RecoverValueUI : MonoBehaviour
{
    private Text textComponent;
    private uGUIGradationColor gradationColor;
    private Outline outline;

    void Awake()
    {
        this.outline = GetComponentInChildren<Outline>();
        this.gradationColor = GetComponentInChildren<uGUIGradationColor>();
        this.textComponent = GetComponentInChildren<Text>();
    }
	
	// Update is called once per frame
	void Update ()
    {
	
	}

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

    /// <summary>
    /// Inspector colour set for the recovery text; every colour defaults to white.
    /// </summary>
    [System.Serializable]
    public class ColorValue
    {
        public Color top;
        public Color bottom;
        public Color outline;

        public ColorValue()
        {
            top = Color.white;
            bottom = Color.white;
            outline = Color.white;
        }
    }

    public ColorValue recoverColor;

    public Vector3 scale;

    public void SetRecoverInfo(int value)
    {
        if (this.gradationColor != null)
        {
            this.gradationColor.color.ChangeColor(this.recoverColor.top, this.recoverColor.bottom);
            // The outline is recoloured only inside this branch, so it keeps its old colour when
            // no gradient component exists.
            this.ChangeOutLineColor(this.recoverColor.outline);
            this.gradationColor.Refresh();
        }

        if (this.textComponent != null)
        {
            // The value is passed to the localizer along with the key, so the final wording comes
            // from the localized template.
            this.textComponent.text = LocalizeManager.Get("BattleMode_001_010",value);
        }
        // This is applied even without a Text component, and it sets the scale absolutely each
        // time rather than multiplying.
        this.transform.localScale = scale;
    }

    /// <summary>
    /// Only alpha is replaced; the text's current RGB is kept.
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
}
