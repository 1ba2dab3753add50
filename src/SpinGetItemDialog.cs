/*
 * All setup happens in the constructor and is skipped when the container was not made. Only Over
 * shows the overflow label, so NotOver and Capable look the same in this dialog.
 */
using TALDAREN;
using static TALDAREN.DialogManager;

/// <summary>
/// アイテム付与ダイアログ (スピンやレイド報酬で得たもの)。品物の絵と数を出し、持ちきれない時はプレゼントボックスに送った旨を出す。
/// </summary>
public class SpinGetItemDialog : DialogBase
{
	/// <summary>所持上限との関係</summary>
	public enum OverType
	{
		/// <summary>上限内で受け取った</summary>
		NotOver,
		/// <summary>上限を超えたのでプレゼントボックスへ送った</summary>
		Over,
		/// <summary>上限を気にせず受け取れる</summary>
		Capable,
	}

	/// <summary>当たりの演出</summary>
	public enum EventType
	{
		NotFantastic,
		Fantastic,
	}

	public SpinGetItemDialog(CommonDefine.PresentType presentType, uint eachId, int amount, OverType overType, EventType eventType) : base(
		"SpinGetItemDialogContainer", new[] { "OKButton", "CloseButton" })
	{
		if (dialogGameObject == null)
		{
			return;
		}
		BattleMenuUtility.SetPresentSprite(dialogGameObject, "ItemSprite", presentType, eachId);
		// An amount of 3 shows as "x3".
		NGUIBridge.ChangeLabel(dialogGameObject, "NumLabel", "x" + amount);
		NGUIBridge.ChangeActive(dialogGameObject, "OverLabel", overType == OverType.Over);
		// Only Fantastic turns the effect on.
		NGUIBridge.ChangeActive(dialogGameObject, "FantasticEffect", eventType == EventType.Fantastic);
	}
}
