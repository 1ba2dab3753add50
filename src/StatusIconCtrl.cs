/*
 * Keeps a screen-space status icon pinned over a world object. In each LateUpdate it converts the
 * world position of root's parent to screen space, re-centres it, scales it to a 640-unit-high
 * reference and adds a vertical offset. When root is gone or its top-level object is inactive, it
 * returns its child effect objects to DamageEtcUIManager and deactivates itself. It registers with
 * CanvasManager in Awake and unregisters in OnDestroy. IsVisible is the gate the damage UI checks
 * before showing anything.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatusIconCtrl : MonoBehaviour
{
    public Transform root;
    private float upValueRate;
    private Vector3 plusValue;

    private RectTransform rectTransform;

    private Transform rootTransform;
    private Text text;
    /// <summary>
    /// Read in Start and SetNameText, so SetAddFontRebuild must be called before Start for the
    /// initial text to be registered with FontRebuildManager.
    /// </summary>
    private bool addFontRebuild;

    /// <summary>
    /// First child, captured in Start; IsVisible reads it, so IsVisible needs Start to have run.
    /// </summary>
    private GameObject child;

    void Awake()
    {
        CanvasManager.instance.RegisterStatusIcon(this);

        this.rectTransform = GetComponent<RectTransform>();
        this.text = base.transform.FindChild("Panel/NamePlate").GetComponent<Text>();
    }

    void Start()
    {
        if ((this.text != null) && (this.addFontRebuild))
        {
            FontRebuildManager.instance.Set(this.text);
        }

        Transform childTransform = base.transform.GetChild(0);
        if (childTransform)
        {
            this.child = childTransform.gameObject;
        }

        if (this.rootTransform == null)
        {
            this.rootTransform = this.root.parent.transform;
        }
        UpdatePos();
    }

    void LateUpdate()
    {
        this.UpdatePos();
    }

    public void SetUpRate(float pixel)
    {
        this.upValueRate = pixel;
        // Only the Y component is used, so the icon is lifted straight up by this many reference
        // units.
        this.plusValue = new Vector3(0.0f, this.upValueRate, 0.0f);
    }

    public void SetAddFontRebuild(bool flag)
    {
        this.addFontRebuild = flag;
    }

    void OnDestroy()
    {
        FontRebuildManager.instance.Delete(this.text);
        CanvasManager.instance.UnregisterStatusIcon(this);
    }

    public void UpdatePos()
    {
        int screenW = Screen.width;
        int screenH = Screen.height;

        // root.root is the top of root's hierarchy, so deactivating that whole object hides and
        // resets the icon on the next LateUpdate.
        if ((this.root != null) && (this.root.root.gameObject.activeSelf))
        {
            this.UpdateLocalPosition(screenW, screenH);
            this.ChangeLocalPosition(screenW, screenH);
        }
        else
        {
            // The children are reset and handed back before this object is deactivated, while
            // activeSelf is still true, which decides the branch taken inside ResetGameObject.
            this.ResetGameObject();
            this.gameObject.SetActive(false);
        }
    }

    Vector3 wpos;

    public void UpdateLocalPosition(int w,int h)
    {
        if (this.rootTransform == null)
        {
            this.rootTransform = this.root.parent.transform;
            if (this.rootTransform == null)
            {
                return;
            }
        }

        // This maps screen pixels to a 640-unit-high layout. At 1920×1080 the scale is about
        // 0.593, so a screen point at (1440, 540) becomes (480, 0) × 0.593 ≈ (284.4, 0) before
        // plusValue is added.
        float scale = 640.0f / h;

        wpos = Camera.main.WorldToScreenPoint(this.rootTransform.position);
        wpos = (wpos - new Vector3(w * 0.5f, h * 0.5f, 0.0f)) * scale;

        wpos = wpos + this.plusValue;
        // Depth is zeroed so the icon stays on the canvas plane regardless of the camera distance.
        wpos.z = 0.0f;
    }

    public void ChangeLocalPosition(int w, int h)
    {
        if ((this.rectTransform != null) && (this.rootTransform != null))
        {
            // The position is written only when it differs by more than float.Epsilon in squared
            // distance.
            if ((this.rectTransform.localPosition - wpos).sqrMagnitude > float.Epsilon) // バグ対策
            {
                this.rectTransform.localPosition = wpos;
            }
        }
    }

    public void SetNameText(string name)
    {
        if ((this.text != null) && (this.addFontRebuild))
        {
            this.text.text = name;
            FontRebuildManager.instance.Set(this.text);
        }
    }

    private void Visible()
    {
        foreach (Transform child in this.transform)
        {
            if (!child.gameObject.activeSelf)
            {
                child.gameObject.SetActive(true);
            }
        }
    }

    private void Invisible()
    {
        foreach (Transform child in this.transform)
        {
            if (child.gameObject.activeSelf)
            {
                child.gameObject.SetActive(false);
            }
        }
    }

    public bool IsVisible()
    {
        // True only when both this object and its first child are active.
        return this.gameObject.activeSelf && this.child.activeSelf;
    }

    public void ResetGameObject()
    {
        //リセットしてから戻す
        var resetDelegateUI = this.GetComponentsInChildren<ResetDelegateUI>(true);
        foreach (var reset in resetDelegateUI)
        {
            // Active children are only unchained from the manager. Inactive ones have their
            // registered reset handlers run first and are then finished through the manager.
            if (this.gameObject.activeSelf && reset.gameObject.activeSelf)
            {
                // ManagerにつながれているActionのGameObjectはEnabledを調べる事ができないので、アベイラブルフラグを下ろして再利用可能に
                DamageEtcUIManager.instance.UnchainUIObject(reset.gameObject);
            }
            else
            {
                if (reset.reset != null)
                {
                    reset.reset(reset.gameObject);
                }
                DamageEtcUIManager.instance.FinishUIObject(reset.gameObject);
            }
        }
    }

    public void ChangeTextColor(Color color)
    {
        if (this.text != null)
        {
            this.text.color = color;
        }
    }

    public void VisibleObject(bool visibleFlag, string[] bossSpawnDisableObjectNames)
    {
        for (int i = 0; i < bossSpawnDisableObjectNames.Length; ++i)
        {
            // Each named object found under this icon is switched on or off by visibleFlag.
            var objectName = TALDAREN.Utility.FindComponentAll<Transform>(this.gameObject, bossSpawnDisableObjectNames[i]);
            objectName.gameObject.SetActive(visibleFlag);
        }
    }
}
