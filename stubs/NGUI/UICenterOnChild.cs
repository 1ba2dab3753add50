// Stands in for NGUI's UICenterOnChild: moves the scroll view above it so that a chosen child sits in the middle of the view.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public OnCenterCallback onCenter;

	GameObject mCenteredObject;

	public void CenterOn(Transform target)
	{
		UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (scrollView == null || target == null)
		{
			return;
		}
		UIPanel panel = scrollView.panel;
		Transform panelTrans = scrollView.transform;
		Vector3 local = panelTrans.InverseTransformPoint(target.position);
		Vector4 cr = panel.baseClipRegion;
		Vector2 co = panel.clipOffset;
		Vector3 move = new Vector3(cr.x + co.x - local.x, cr.y + co.y - local.y, 0f);
		if (!scrollView.canMoveHorizontally)
		{
			move.x = 0f;
		}
		if (!scrollView.canMoveVertically)
		{
			move.y = 0f;
		}
		scrollView.MoveRelative(move);
		scrollView.UpdateScrollbars(false);

		mCenteredObject = target.gameObject;
		if (onCenter != null)
		{
			onCenter(mCenteredObject);
		}
	}
}
