/*
 * Root of the shop page stack: it registers its own object as the page container and finds the
 * shared back button, while Open and CloseCommon simply defer to the base class.
 */
using UnityEngine;

using TALDAREN;

public class BrisanixShop_BasePageController : PageControllerBase<BrisanixShop_BasePageController>
{
    public UIButton backButton { get; private set; }   // 戻るボタン（共通）

	void Awake()
	{
		pageContainer = this.gameObject;

        // 戻るボタンを設定
        backButton = Utility.GetComponentDeep<UIButton>(this.gameObject, "BackButton");
    }

    public override void Open()
	{
		base.Open();
	}

	protected override void CloseCommon()
	{
        base.CloseCommon();
	}
}
