/*
 * Shows a floating text label that follows a world-space transform and redraws it in UI
 * coordinates each frame. It rises at a set speed and destroys itself once its lifetime has
 * passed. Set must be called right after instantiation, because it supplies the parent, the UIRoot
 * that LateUpdate reads, the lifetime, the text, the color and the rise speed. Update advances the
 * timer and the vertical offset. LateUpdate then projects the tracked position plus that offset
 * through the main camera.
 */
using UnityEngine;


public class CollectionValue : MonoBehaviour {
	public UILabel label;
	[SerializeField] private Transform m_target = null;
    public Transform target { get { return m_target; } set { m_target = value; } }
    
    
    public float referenceSize = 6.0f;
    private float visibleTime;
    private float timeCount;
    private UIRoot uiRoot;
    public string attachPanelTag;
    private float valueMoveYValue;


    /// <summary>
    /// カメラの位置に入る時と出るときの位置の狂いを防ぐためにPositionを記録しておく
    /// </summary>
    private Vector3 cachedPosition;

    private Vector3 offset = Vector3.zero;



    void Start() {

    }

    void Update() {
        timeCount += Time.deltaTime;


        // Rise speed is in world units per second. With moveValue 2, the label climbs 1 unit every
        // half second above the offset given by SetOffset.
        offset.y += valueMoveYValue * Time.deltaTime;


        if (timeCount > visibleTime)
        {
            Destroy(this.gameObject);
        }
        
	}

    public void Set(UIRoot uiroot, float time,  string text, Transform target, Transform parent, float moveValue, Color color)
    {
        this.transform.SetParent(parent);
        m_target = target;

        uiRoot = uiroot;
        visibleTime = time;

        if (label != null)
        {
            label.text = text;
            label.color = color;
        }
        valueMoveYValue = moveValue;
        this.transform.localPosition = Vector3.zero;
        this.transform.localRotation = Quaternion.identity;
        this.transform.localScale = Vector3.one;


        if (target != null)
        {
            // Seeds the position so the first LateUpdate has a value even before it reads the
            // target itself.
            cachedPosition = target.transform.position;
            
        }

    }

    public void SetOffset(Vector3 off)
    {
        offset = off;
    }

    void LateUpdate()
    {
        if (target != null)
        {
            cachedPosition = target.transform.position;
        }

        // Viewport coordinates run from 0 to 1 with the screen centre at 0.5. Subtracting 0.5 and
        // scaling by the UIRoot's manualHeight/Screen.height ratio gives local UI pixels. Example:
        // manualHeight 640 on a 1280x720 screen gives a ratio of about 0.889, so viewport x 0.75
        // becomes 0.25*1280*0.889 ≈ 284.
        Vector3 trans = Camera.main.WorldToViewportPoint(cachedPosition + offset);
        float ratio = uiRoot.manualHeight / (float)Screen.height;
        trans.x = (trans.x - 0.5f) * Screen.width * ratio;
        trans.y = (trans.y - 0.5f) * Screen.height * ratio;
        trans.z = 0.0f;
        this.transform.localPosition = trans;
        // A camera with orthographicSize 12 and referenceSize 6 gives a scale of 0.5, so the label
        // shrinks as the camera zooms out.
        float scale = referenceSize / Camera.main.orthographicSize;

        this.transform.localScale = Vector3.one * scale;
    }
}
