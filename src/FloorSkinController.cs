using TALDAREN;

/// <summary>
/// Screen of the floor skin preview: its OK button applies the chosen skin and its cancel button
/// (or back) gives it up, both through the running FloorSkinTask.
/// </summary>
public class FloorSkinController : PageControllerBase<FloorSkinController>
{
	public override void Undo()
	{
		SingletonMonoBehaviour<EditFloorProcess>.instance.OnEditSkinCanceled();
	}

	public override void ClickButton(UIButton uiButton)
	{
		switch (uiButton.name)
		{
		case "OKButton":
			SingletonMonoBehaviour<EditFloorProcess>.instance.OnEditSkinApplied();
			break;
		case "NGButton":
			SingletonMonoBehaviour<EditFloorProcess>.instance.OnEditSkinCanceled();
			break;
		}
	}
}
