using TALDAREN;

/// <summary>
/// The device's status bar over the game; the game hides it.
/// </summary>
public class AndroidStatusBar : Singleton<AndroidStatusBar>
{
	public bool isVisible { get; private set; }

	public AndroidStatusBar()
	{
		isVisible = true;
	}

	public void Hide()
	{
		isVisible = false;
	}
}
