/// <summary>
/// Enables the base button's GUI input only when the game system manager exists and reports input
/// as enabled.
/// </summary>
public class BrisanixNguiSubFullsreenButton : TaldarenNguiSubFullsreenButton {

	protected override bool isGUIInputEnabled
	{
		get
		{
			if (BrisanixGameSystemManager.instance != null)
			{
				return BrisanixGameSystemManager.instance.IsGUIInputEnabled();
			}
			return false;
		}
	}
}
