/*
 * Base page view whose virtual Init receives the page controller and does nothing by default.
 */
using UnityEngine;

public class PageViewBase
{
	public virtual void Init(IPageController pageController)
	{
	}
}
