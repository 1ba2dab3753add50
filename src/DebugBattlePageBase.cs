using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// One page of the battle check menu (DebugBattleCheckGUI): made from its prefab, shown on top of
/// the page stack, told when it is shown, hidden, updated and dragged on.
/// </summary>
public abstract class DebugBattlePageBase
{
	/// <summary>
	/// Folder of the page prefabs.
	/// </summary>
	public const string PREFAB_FOLDER = "Assets/DebugBattleCheck/Prefabs/";

	/// <summary>
	/// The page's object in the scene.
	/// </summary>
	public class PageBehaviour : MonoBehaviour, IDragHandler
	{
		public DebugBattlePageBase page;
		/// <summary>
		/// The object made from the page prefab.
		/// </summary>
		public GameObject contentRoot;
		/// <summary>
		/// The panel that frames the page (the prefab's "Panel", else the page itself).
		/// </summary>
		public GameObject panel;
		public RectTransform panelRect;
		/// <summary>
		/// Where AddButton puts its buttons (the prefab's "Content", else the panel).
		/// </summary>
		public Transform buttonRoot;

		public Button AddButton(string label)
		{
			GameObject go = new GameObject(label);
			go.transform.SetParent(buttonRoot, false);
			Button button = go.AddComponent<Button>();
			GameObject textObject = new GameObject("Text");
			textObject.transform.SetParent(go.transform, false);
			textObject.AddComponent<Text>().text = label;
			return button;
		}

		public void OnDrag(PointerEventData eventData)
		{
			if (null != page)
			{
				page.OnDrag(eventData);
			}
		}
	}

	private PageBehaviour m_Behaviour;

	public PageBehaviour behaviour { get { return m_Behaviour; } }

	protected DebugBattlePageBase(string prefabName)
	{
		GameObject root = new GameObject(GetType().Name);
		m_Behaviour = root.AddComponent<PageBehaviour>();
		m_Behaviour.page = this;

		GameObject prefab = DebugBattleCheckUtility.LoadDatabaseAssetAtPath<GameObject>(PREFAB_FOLDER + prefabName);
		GameObject content = (null != prefab) ? Object.Instantiate(prefab) : new GameObject(prefabName);
		content.transform.SetParent(root.transform, false);
		m_Behaviour.contentRoot = content;

		Transform panel = TALDAREN.Utility.GetComponentDeep<Transform>(content, "Panel");
		m_Behaviour.panel = (null != panel) ? panel.gameObject : content;
		m_Behaviour.panelRect = m_Behaviour.panel.GetComponent<RectTransform>();
		Transform buttonRoot = TALDAREN.Utility.GetComponentDeep<Transform>(content, "Content");
		m_Behaviour.buttonRoot = (null != buttonRoot) ? buttonRoot : m_Behaviour.panel.transform;
	}

	/// <summary>
	/// The page's title, shown by the menu.
	/// </summary>
	public abstract string GetName();

	/// <summary>
	/// Removes the page's object.
	/// </summary>
	public void Destroy()
	{
		if (null != m_Behaviour)
		{
			Object.Destroy(m_Behaviour.gameObject);
			m_Behaviour = null;
		}
	}

	public void SetActive(bool active)
	{
		if (null != m_Behaviour)
		{
			m_Behaviour.gameObject.SetActive(active);
		}
	}

	//==============================
	// DebugBattleCheckGUI から呼ばれる.
	//==============================
	public void Visible() { SetActive(true); OnVisible(); }
	public void Invisible() { SetActive(false); OnInvisible(); }
	public void BackVisible() { Visible(); OnBackVisible(); }
	public void BackInvisible() { Invisible(); OnBackInvisible(); }
	public void Update() { OnUpdate(); }

	/// <summary>ページが表示された(追加・戻りとも).</summary>
	protected virtual void OnVisible() { }
	/// <summary>ページが隠れた(次のページ・戻りとも).</summary>
	protected virtual void OnInvisible() { }
	/// <summary>上のページから戻って表示された.</summary>
	protected virtual void OnBackVisible() { }
	/// <summary>戻る操作で閉じられた.</summary>
	protected virtual void OnBackInvisible() { }
	/// <summary>表示中、毎フレーム.</summary>
	protected virtual void OnUpdate() { }
	/// <summary>ページ上でドラッグされた.</summary>
	protected virtual void OnDrag(PointerEventData ped) { }
}
