/*
 * Only names the container path and three buttons, and puts the dialog on the Fade layer.
 */
using TALDAREN;

/// <summary>
/// 仕返しの部屋の作り方を選ぶダイアログ: 誰でも入れる部屋 ("CreateRoomButton")、フレンド・ギルドの部屋 ("CreatePrivateButton")、やめる ("CloseButton")
/// </summary>
public class RevengeDialog : DialogManager.DialogBase
{
	public RevengeDialog()
		: base("Common/RevengeDialogContainer", new[] {
				"CreateRoomButton",
				"CreatePrivateButton",
				"CloseButton"
			})
	{
	}

	public override string layer
	{
		get
		{
			return "Fade";
		}
	}
}
