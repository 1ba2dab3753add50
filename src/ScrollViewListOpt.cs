/*
 * Hides the children of a list item while the item lies outside its parent UIScrollView's panel,
 * and shows them again when it returns. Start caches the scroll view's transform, its movement
 * axis, half the panel's view size, the item's children, and a half extent of the item along that
 * axis. If any of these is missing, the component stays inert. Update adds the item's position to
 * the scroll view's local position and the offset of the parents in between, compares the sum with
 * the view's half size, and toggles the children only when visibility changes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[RequireComponent(typeof(UIWidget))]
public class ScrollViewListOpt : MonoBehaviour
{

	[System.Serializable]
	public struct CachedOuterObject {

		public Vector2 scrollViewHalfSize;
		public Transform scrollViewTransform;
		public Vector3 fromList2ScrollViewTotalPosition;
		public UIScrollView.Movement scrollViewMovement;

		public bool IsInvalid() {
			// A zero view size or a missing scroll view transform marks the cache unusable.
			return Vector2.zero == scrollViewHalfSize || null == scrollViewTransform;
		}

	}


	[System.Serializable]
	struct CachedInnerObject {

		public List<GameObject> hideGameObjs;
		public Transform transform;
		public float heightHalfSize;

		public bool IsInvalid() {
			return null == hideGameObjs || 0 >= hideGameObjs.Count || null == transform || 0 == heightHalfSize;
		}

	}

	[SerializeField]
	bool m_CalcTotalPositionFromListToScrollView = true;
	[SerializeField]
	bool m_FindLargestSizeWidgetChildren = true;

	CachedOuterObject m_CachedOuterObj = new CachedOuterObject();
	CachedInnerObject m_CachedInnerObj = new CachedInnerObject();
	bool m_IsVisible = true;
	/// <summary>
	/// Stays true when Start returns early, so Update then does nothing.
	/// </summary>
	bool m_IsInvaild = true;


#region API

	void Start()
	{
		GameObject outer = gameObject;		
		UIWidget widget = GetComponent<UIWidget>();
		UIScrollView uiScrollView = outer.GetComponentInParent<UIScrollView>();
		if(null == uiScrollView)
		{
			return;
		}
		UIPanel uiPanel = uiScrollView.GetComponent<UIPanel>();
		if(null == uiPanel)
		{
			return;
		}

		m_CachedOuterObj.scrollViewTransform = uiScrollView.transform;
		m_CachedOuterObj.scrollViewMovement = uiScrollView.movement;
	 	m_CachedOuterObj.scrollViewHalfSize = uiPanel.GetViewSize() * 0.5f;

		m_CachedInnerObj.transform = transform;
		m_CachedInnerObj.hideGameObjs = new List<GameObject>();
		foreach (Transform child in transform)
		{
			m_CachedInnerObj.hideGameObjs.Add(child.gameObject); 
		}
		if(m_FindLargestSizeWidgetChildren)
		{
			// Uses height for vertical movement and width otherwise, taking the largest among all
			// widgets under this object, inactive ones included.
			m_CachedInnerObj.heightHalfSize = 
				GetComponentsInChildren<UIWidget>(true)
				.Where(n => n != transform)
				.Max(n => uiScrollView.movement == UIScrollView.Movement.Vertical ? n.height : n.width);
		}
		else
		{
			m_CachedInnerObj.heightHalfSize = 
				uiScrollView.movement == UIScrollView.Movement.Vertical ? widget.height : widget.width;
		}
		// Turns the extent into a half extent. For example, a largest height of 120 gives 60.
		m_CachedInnerObj.heightHalfSize *= 0.5f;

		m_IsInvaild = m_CachedOuterObj.IsInvalid() || m_CachedInnerObj.IsInvalid();
	}

	void Update()
	{
		if(m_IsInvaild)
		{
			return;
		}
		if(m_CalcTotalPositionFromListToScrollView)
		{
			// Recomputed every frame so that moves of the parents between the item and the scroll
			// view are tracked.
			m_CachedOuterObj.fromList2ScrollViewTotalPosition = CalcTotalPositionParents(transform.parent, m_CachedOuterObj.scrollViewTransform, Vector3.zero);
		}

		float scrollHalfSize = 0;
		float total = 0;

		switch (m_CachedOuterObj.scrollViewMovement)
		{
		case UIScrollView.Movement.Vertical:
			total += m_CachedInnerObj.transform.localPosition.y + m_CachedOuterObj.scrollViewTransform.localPosition.y;
			total += m_CachedOuterObj.fromList2ScrollViewTotalPosition.y;
			scrollHalfSize = m_CachedOuterObj.scrollViewHalfSize.y;
			break;

		case UIScrollView.Movement.Horizontal:
			total += m_CachedInnerObj.transform.localPosition.x + m_CachedOuterObj.scrollViewTransform.localPosition.x;
			total += m_CachedOuterObj.fromList2ScrollViewTotalPosition.x;
			scrollHalfSize = m_CachedOuterObj.scrollViewHalfSize.x;
			break;

		default:
			// For any other movement type, visibility is left as it is.
			return;
		}

		// Past the positive edge. For example, with a view half size of 300 and a half extent of
		// 60, a total of 400 hides the children because 300 < 340.
		if(scrollHalfSize < total - m_CachedInnerObj.heightHalfSize)
		{
			if(m_IsVisible)
			{
				m_IsVisible = false;
				SetActiveChildren(m_IsVisible);
			}
			return;
		}
		// The negative edge allows the full extent. With the same numbers, a total of -380 stays
		// visible (-300 > -260 is false), while -450 hides (-300 > -330).
		if(- scrollHalfSize > total + m_CachedInnerObj.heightHalfSize * 2)
		{
			if(m_IsVisible)
			{
				m_IsVisible = false;
				SetActiveChildren(m_IsVisible);
			}
			return;
		}

		if(!m_IsVisible)
		{
			m_IsVisible = true;
			SetActiveChildren(m_IsVisible);
		}
	}

#endregion

#region privates

	/// <summary>
	/// Adds the local positions from start upward, stopping before goal, or at the root if goal is
	/// never reached. Only localPosition is summed, so parent rotation and scale are not applied.
	/// </summary>
	Vector3 CalcTotalPositionParents(Transform start, Transform goal, Vector3 takeover) 
	{
		if(null == start)
		{
			return takeover;
		}
		if(start == goal)
		{
			return takeover;
		}
		takeover += start.localPosition;
		return CalcTotalPositionParents(start.parent, goal, takeover);
	}

	void SetActiveChildren(bool active)
	{
		if(null == m_CachedInnerObj.hideGameObjs)
		{
			return;
		}
		foreach (GameObject obj in m_CachedInnerObj.hideGameObjs)
		{
			if(null == obj)
			{
				// Children destroyed since Start are skipped.
				continue;
			}
			obj.SetActive(active);
		}
	}

#endregion



}
