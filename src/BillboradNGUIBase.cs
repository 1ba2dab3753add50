using UnityEngine;
using TALDAREN;

/// <summary>
/// Base of the balloons that float over a unit in the 3D UI panel. It follows its target on screen,
/// orders its widgets by grid position, and selects its unit when clicked.
/// </summary>
public class BillboradNGUIBase : MonoBehaviour
{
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
	public Unit srcUnit;

	protected bool opened = false;

	/// <summary>
	/// False while the panel the balloon is attached to is hidden; the balloons then skip their updates.
	/// </summary>
	public bool isParentPanelEnable
	{
		get { return parentPanel == null || (parentPanel.enabled && parentPanel.gameObject.activeInHierarchy); }
	}

	protected virtual void Awake()
	{
		if (attachPanelTag != string.Empty)
		{
			GameObject panel = GameObject.FindGameObjectWithTag(attachPanelTag);
			if (panel != null)
			{
				transform.parent = panel.transform;
				parentPanel = panel.GetComponent<UIPanel>();
			}
		}
		GameObject root = GameObject.FindGameObjectWithTag("UIRoot");
		if (root != null)
		{
			uiRoot = root.GetComponent<UIRoot>();
		}
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
	}

	protected virtual void LateUpdate()
	{
		if (target == null || Camera.main == null || uiRoot == null)
			return;

		// The target's viewport point (0..1) in UI units centred on the screen.
		Vector3 vp = Camera.main.WorldToViewportPoint(target.position + offset);
		float uiManualTimes = (float)uiRoot.manualHeight / Screen.height;
		vp.x = (vp.x - 0.5f) * Screen.width * uiManualTimes;
		vp.y = (vp.y - 0.5f) * Screen.height * uiManualTimes;
		vp.z = 0;
		transform.localPosition = vp;

		// Shrinks as the orthographic camera zooms out.
		if (Camera.main.orthographicSize > 0)
		{
			transform.localScale = Vector3.one * (referenceSize / Camera.main.orthographicSize);
		}
	}

	/// <summary>
	/// Closes the balloon; with destroy it is removed, otherwise only hidden.
	/// </summary>
	public void Close(bool destroy)
	{
		opened = false;
		if (destroy)
		{
			Destroy(gameObject);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Balloons nearer the front (smaller z, larger x) draw over those behind.
	/// </summary>
	protected void SetGridDepth(int gridX, int gridZ)
	{
		UIWidget[] children = GetComponentsInChildren<UIWidget>();
		foreach (UIWidget it in children)
		{
			it.depth += int.Parse(gridZ.ToString() + (99 - gridX).ToString()) * 10;
		}
	}

	/// <summary>
	/// A click on the balloon selects its unit.
	/// </summary>
	public void OnClick()
	{
		if (srcUnit == null || SingletonMonoBehaviour<GameController>.instance == null)
			return;
		SingletonMonoBehaviour<GameController>.instance.SetSelected(srcUnit.gameObject);
	}
}
