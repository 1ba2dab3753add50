/*
 * Keeps a numbered UI marker over a map object in the edit view. Start moves it under the tagged
 * 3D UI panel. LateUpdate projects the target's world position into that panel's coordinates each
 * frame and copies the source unit's raid portal order into the label. Update destroys the marker
 * once the unit is gone, and Open binds the unit and layers the widgets by grid cell.
 */
using UnityEngine;
using TALDAREN.Logic;

public class DevelopEditMapBallon : MonoBehaviour {

    public string attachPanelTag = "UI3DPanel";
    [System.NonSerialized]
    public float referenceSize = 6;//カメラが一定の高さの時に等倍表示になる。

    [SerializeField]
    private Transform m_target;

    [System.NonSerialized]
    public Vector3 offset = Vector3.zero;

    public Transform target { get { return m_target; } set { m_target = value; } }
    [HideInInspector]
    public UIPanel parentPanel;
    private UIRoot uiRoot;

    [HideInInspector]
    public DevelopUnit srcUnit;

    protected bool opened = false;

    private int order;
    public UILabel label;

    void Start() {
        // With an empty tag the marker keeps its current parent and parentPanel stays null.
        if (attachPanelTag != string.Empty) {
            this.transform.parent = GameObject.FindGameObjectWithTag(this.attachPanelTag).transform;
            this.parentPanel = transform.parent.GetComponent<UIPanel>();
        }

        this.uiRoot = GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRoot>();

        this.transform.localPosition = new Vector3(0, 0, 0);
        this.transform.localRotation = Quaternion.identity;
        this.transform.localScale = Vector3.one;
    }

    void Update() {
        if (srcUnit == null) {
            Destroy(this.gameObject);
            return;
        }
    }

    protected virtual void LateUpdate() {

        if (target == null) return;

        Vector3 vp = Camera.main.WorldToViewportPoint((target.transform.position + offset));
        float _uiManualTimes = (float)uiRoot.manualHeight / Screen.height;

        // Viewport coordinates run from 0 to 1; subtracting 0.5 centres them, and the factor turns
        // pixels into UIRoot units. Example: vp.x 0.75, width 1920, height 1080, manualHeight 720
        // gives 0.25 × 1920 × 0.667 = 320.
        vp.x = (vp.x - 0.5f) * Screen.width * _uiManualTimes;
        vp.y = (vp.y - 0.5f) * Screen.height * _uiManualTimes;
        vp.z = 0;

        this.transform.localPosition = vp;
        // Zooming the orthographic camera out shrinks the marker: orthographicSize 12 gives scale
        // 0.5.
        float scaleRatio = referenceSize / Camera.main.orthographicSize;
        this.transform.localScale = Vector3.one * scaleRatio;

        if (srcUnit == null) {
            return;
        }

        order = srcUnit.raidPortalOrder;
        UpdateState();
    }

    public void Open(DevelopUnit unit) {
        if (opened) return;

        srcUnit = unit;

        SetGridDepth(unit.viewPosition.grid.x, unit.viewPosition.grid.z);

        this.UpdateState();
    }

    public void Close() {
        Destroy(this.gameObject);
        opened = false;
    }

    protected void SetGridDepth(int gridX, int gridZ) {
        UIWidget[] children = GetComponentsInChildren<UIWidget>();
        foreach (UIWidget it in children) {
            // Joins gridZ and 99 − gridX as digits, so a larger Z draws above and a smaller X
            // draws above within a row. Example: gridX 2, gridZ 3 gives 397, adding 3970 to each
            // depth.
            it.depth += int.Parse(gridZ.ToString() + (99 - gridX).ToString()) * 10;
        }
    }

    public void UpdateState() {
        if (label != null) {
            label.text = "" + order;
        }
    }

    public void OnClick() {
    }
}
