using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The battle check menu: a stack of pages (the top one is shown), a back button that closes the
/// top page and a button that shows or hides the whole menu.
/// </summary>
public class DebugBattleCheckGUI : MonoBehaviour
{
	[SerializeField]
	GameObject m_PageRoot;
	[SerializeField]
	Button m_VisibleButton;
	[SerializeField]
	Button m_BackButton;
	[SerializeField]
	Text m_PageNameText;

	private List<DebugBattlePageBase> m_Pages = new List<DebugBattlePageBase>();
	private bool m_IsVisible = true;

	public bool isVisible { get { return m_IsVisible; } }

	/// <summary>
	/// The page on top, or null.
	/// </summary>
	public DebugBattlePageBase currentPage { get { return m_Pages.Count > 0 ? m_Pages[m_Pages.Count - 1] : null; } }

	void Start()
	{
		if (0 == m_Pages.Count)
		{
			AddPage<DebugBattlePageTop>();
		}
	}

	void Update()
	{
		var page = currentPage;
		if (null != page && m_IsVisible)
		{
			page.Update();
		}
	}

	public T AddPage<T>() where T : DebugBattlePageBase, new()
	{
		return (T)AddPage(() => { return new T(); });
	}

	/// <summary>
	/// Makes a page, hides the current one and shows the new one on top.
	/// </summary>
	public DebugBattlePageBase AddPage(Func<DebugBattlePageBase> creator)
	{
		var page = creator();
		if (null == page)
		{
			return null;
		}
		var prev = currentPage;
		if (null != prev)
		{
			prev.Invisible();
		}
		Transform root = (null != m_PageRoot) ? m_PageRoot.transform : transform;
		page.behaviour.transform.SetParent(root, false);
		m_Pages.Add(page);
		page.Visible();
		UpdatePageName();
		return page;
	}

	/// <summary>
	/// Closes the top page and shows the one under it again; the first page stays.
	/// </summary>
	public void BackPage()
	{
		if (m_Pages.Count <= 1)
		{
			return;
		}
		var page = currentPage;
		m_Pages.RemoveAt(m_Pages.Count - 1);
		page.BackInvisible();
		page.Destroy();

		currentPage.BackVisible();
		UpdatePageName();
	}

	public void Show()
	{
		m_IsVisible = true;
		if (null != m_PageRoot)
		{
			m_PageRoot.SetActive(true);
		}
	}

	public void Hide()
	{
		m_IsVisible = false;
		if (null != m_PageRoot)
		{
			m_PageRoot.SetActive(false);
		}
	}

	public void SetVisibleButtonOnClickEvent(Action<Button> callback)
	{
		if (null == m_VisibleButton)
		{
			return;
		}
		Button button = m_VisibleButton;
		m_VisibleButton.onClick.AddListener(() => { callback(button); });
	}

	public void SetBackButtonOnClickEvent(Action<Button> callback)
	{
		if (null == m_BackButton)
		{
			return;
		}
		Button button = m_BackButton;
		m_BackButton.onClick.AddListener(() => { callback(button); });
	}

	private void UpdatePageName()
	{
		if (null != m_PageNameText && null != currentPage)
		{
			m_PageNameText.text = currentPage.GetName();
		}
	}

	/// <summary>
	/// インスペクタの設定(DebugBattleCheckInitializer から呼ぶ).
	/// </summary>
	[ContextMenu("Setup Inspector")]
	private void SetupInspector()
	{
		GameObject canvas = GameObject.Find("/Canvas");
		Transform pageRoot = TALDAREN.Utility.GetComponentDeep<Transform>(canvas, "DebugBattlePages");
		m_PageRoot = (null != pageRoot) ? pageRoot.gameObject : null;
		m_VisibleButton = TALDAREN.Utility.GetComponentDeep<Button>(canvas, "VisibleButton");
		m_BackButton = TALDAREN.Utility.GetComponentDeep<Button>(canvas, "BackButton");
		m_PageNameText = TALDAREN.Utility.GetComponentDeep<Text>(canvas, "PageName");
	}
}
