using TALDAREN;

/// <summary>
/// The message box page's root: hands itself to the page controller, whose Open looks in it for the tabs.
/// </summary>
public class BrisanixMessageBox_Container : PageContainerBehaviour
{
	private void Awake()
	{
		SingletonMonoBehaviour<BrisanixMessageBoxPageController>.instance.pageContainer = gameObject;
	}
}
