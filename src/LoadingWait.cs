/*
 * Controls a loading overlay. Awake looks up its child widgets by name. Show switches children for
 * spinner-only or full mode and resets progress. SetProgress feeds the bar, which Update refreshes
 * each frame. IsLoading reports whether any tracked widget is still active.
 */
using UnityEngine;
using TALDAREN;

public class LoadingWait : MonoBehaviour
{
    public bool IsShort;

    UISlider progressBar;
    UISprite bgMaskSprite;
    UISprite circleSprite;
    UISprite circleSpriteWithBar;
    UILabel userIDLabel;
    UILabel versionLabel;

    UIButton contactButton;

    float progress;
    float visualProgress;

    bool isSpinnerOnly = false;

    void Awake()
    {
        // Layouts that are not short need a direct child named LoadingBarBgSprite; short layouts
        // never look up a bar.
        if (!IsShort)
        {
			Transform tr = gameObject.transform.FindChild("LoadingBarBgSprite");
            progressBar = tr.GetComponent<UISlider>();
            if (progressBar != null)
                progressBar.value = 0;
        }

        bgMaskSprite = Utility.GetComponentDeep<UISprite>(gameObject, "BgMask");
        userIDLabel = Utility.GetComponentDeep<UILabel>(gameObject, "UseridLabel");
        versionLabel = Utility.GetComponentDeep<UILabel>(gameObject, "VersionLabel");

        visualProgress = 0.0f;

        // FindChild searches only direct children; a missing child leaves the field null, and the
        // methods that use it check for that.
        if (loadingLabel == null)
        {
            var loadingLabelobj = this.transform.FindChild("LoadingTitleLabel");
            if(loadingLabelobj != null)
            {
                loadingLabel = loadingLabelobj.GetComponent<UILabel>();
            }
        }
        if (circleSprite == null)
        {
            var circlesprite = this.transform.FindChild("LoadingCircleSprite");
            if(circlesprite != null)
            {
                circleSprite = circlesprite.GetComponent<UISprite>();
            }
        }
        if (circleSpriteWithBar == null)
        {
            var circleSpriteWithBarobj = this.transform.FindChild("LoadingCircleWithBar");
            if(circleSpriteWithBarobj != null)
            {
                circleSpriteWithBar = circleSpriteWithBarobj.GetComponent<UISprite>();
            }
        }
        contactButton = Utility.FindComponentAll<UIButton>(gameObject, "ContactButtonSprite");
    }

	void Start ()
    {
	    
	}
	
	void Update ()
    {
        // The displayed value is capped at 1; for example, SetProgress(1.2f) shows a full bar.
        if (!isSpinnerOnly && !IsShort)
        {
            visualProgress = progress;

            if (visualProgress < progress)
                visualProgress += 0.005f;

            if (visualProgress > 1.0f)
                visualProgress = 1.0f;

            progressBar.value = visualProgress;
        }
	}

    public void SetProgress(float progress)
    {
        this.progress = progress;
        visualProgress = progress;
    }

    public void InitProgress()
    {
        progress = 0;
        visualProgress = progress;

        if (progressBar != null)
            progressBar.value = progress;
    }

    public void Show(bool isSpinnerOnly)
    {
        Show(isSpinnerOnly, false);
    }

    public void Show(bool isSpinnerOnly, bool useMask)
    {
        gameObject.SetActive(true);

        // Iterating the transform visits direct children only.
        foreach (Transform tr in gameObject.transform)
        {
            if (isSpinnerOnly)
            {
                // スピナーのみの場合
                if (tr.name == "LoadingCircleSprite")
                    tr.gameObject.SetActive(true);
                else
                    tr.gameObject.SetActive(false);
            }
            else
            {
                // Full mode activates every child except LoadingTitleSprite, which keeps its
                // current state, so children hidden by an earlier spinner-only call come back.
                if (tr.name != "LoadingTitleSprite")
                    tr.gameObject.SetActive(true);
            }
        }

        // マスクの表示、非表示
        if (useMask)
            bgMaskSprite.gameObject.SetActive(true);
        else
            bgMaskSprite.gameObject.SetActive(false);

        // Every Show starts the bar from 0.
        InitProgress();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    UILabel loadingLabel;
    public void ChangeLoadingText(string str)
    {
        if (null != loadingLabel)
        {
            loadingLabel.text = str;
        }
    }

    public void LoadCircleVisible(bool flag)
    {
        TALDAREN.NGUIBridge.ChangeActive(gameObject, "LoadingCircleSprite", flag);
    }

    /// <summary>
    /// Returns false when the overlay is inactive; otherwise returns true if the bar, mask, label
    /// or circle object is active itself.
    /// </summary>
    public bool IsLoading()
    {
        if (null == gameObject || !gameObject.activeInHierarchy)
        {
            return false;
        }

        // Wait処理中はどれか一つが必ずActiveになっている
        bool active = false;

        MonoBehaviour[] monos = new MonoBehaviour[]
        {
            progressBar,
            bgMaskSprite,
            loadingLabel,
            circleSprite
        };

        foreach (var mono in monos)
        {
            // Skips widgets that were never found or have been destroyed.
            if (null == mono || null == mono.gameObject)
            {
                continue;
            }

            // activeSelf is checked, not activeInHierarchy, because the overlay itself was already
            // found active.
            if (!mono.gameObject.activeSelf)
            {
                continue;
            }

            active = true;
            break;
        }

        return active;
    }

    public void SetUserId(string id)
    {
        userIDLabel.text = id;
    }

    public void SetVersion(string version)
    {
        versionLabel.text = version;
    }

    public void SetContactDelegate(EventDelegate eventDelegate)
    {
        // EventDelegate.Set replaces any handlers already on onClick.
        if (contactButton != null)
            EventDelegate.Set(contactButton.onClick, eventDelegate);
    }
}
