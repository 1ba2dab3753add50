/*
 * Builds the dialog from its container and three button names, then puts the given text into the
 * first UIInput found under it; GetInputText reads that value back.
 */
using TALDAREN;
using UnityEngine;

/// <summary>
/// プロフィールのキャプチャを投稿するダイアログ (Twitter / Facebook / キャンセル)。入力欄の文が投稿文になる
/// </summary>
public class ProfileCaptureDialog : DialogManager.DialogBase
{
	private UIInput input;

	public ProfileCaptureDialog(string text) :
		base("ProfileCaptureDialogContainer", new string[] { "TwitteButton", "FacebookButton", "CancelButton" })
	{
		// If the container was not made, input stays null and GetInputText returns an empty
		// string.
		if (dialogGameObject == null)
		{
			return;
		}
		input = Utility.FindComponentAll<UIInput>(dialogGameObject);
		if (input != null)
		{
			input.value = text;
		}
	}

	/// <summary>
	/// 入力欄の文 (入力欄がなければ空)
	/// </summary>
	public string GetInputText()
	{
		return input != null ? input.value : string.Empty;
	}
}
