/*
 * Shows the current forge unit's material, remaining time and quick-finish gem cost, refreshed
 * every frame while the page is open, and switches the buttons by forging state. Clicks start a
 * quick finish, move to the finished page, or close every forging page through the forge manager.
 */
using System;
using TALDAREN;

/// <summary>
/// 鍛造中・鍛造済みの鍛冶台のページ。素材と残り時間を出し、鍛造中はジェムで即時完了、鍛造済みなら受け取りへ進む。
/// </summary>
public class BrisanixForge_ForgingPage : PageControllerBase<BrisanixForge_ForgingPage>
{
	public override void Open()
	{
		useLabelControl = true;
		base.Open();
		Refresh();
	}

	void Update()
	{
		if (isOpen)
		{
			Refresh();
		}
	}

	void Refresh()
	{
		BrisanixLogicUForge forge = SingletonMonoBehaviour<BrisanixForgeManager>.instance.currentUnit;
		// With no unit or no forging item, nothing is updated and the labels keep their last
		// values.
		if (forge == null || forge.currentForgingItem == null)
		{
			return;
		}
		ForgingItemDesc item = forge.currentForgingItem;
		long now = Clock.instance.GetTime();
		ChangeLabel("ForgingMaterialNameLabel", SingletonMonoBehaviour<BrisanixForgeManager>.instance.materials[item.materialID].localizeName);
		// The remaining time is clamped at 0 so a forge that has ended shows zero instead of a
		// negative time.
		ChangeLabel("ForgingTimeLabel", Clock.instance.ConvertShieldFormatText(Math.Max(0, item.endTime - now)));
		ChangeLabel("QuickFinishGemLabel", forge.GetQuickFinishCost(now).value.ToString());
		SetActiveUIButtonObject("QuickFinishButton", forge.state == BrisanixLogicUForge.State.Forging);
		SetActiveUIButtonObject("ForgingGetButton", forge.state == BrisanixLogicUForge.State.ForgingFinished);
	}

	public override void ClickButton(UIButton uiButton)
	{
		switch (uiButton.name)
		{
			case "QuickFinishButton":
				// 即時完了に成功すると鍛冶のページは閉じられる
				StartCoroutine(SingletonMonoBehaviour<BrisanixForgeManager>.instance.QuickFinish((bool isSuccess) => { }));
				break;
			case "ForgingGetButton":
				Close();
				SingletonMonoBehaviour<BrisanixForge_ForgingFinishedPage>.instance.Open();
				break;
			case "ForgingCloseButton":
				SingletonMonoBehaviour<BrisanixForgeManager>.instance.CloseForgingPages();
				break;
		}
	}
}
