/// <summary>
/// The message box page (news, presents, messages) opened from the room's message box button.
/// </summary>
public class BrisanixMessageBoxPageController : PageControllerBase<BrisanixMessageBoxPageController>
{
}
