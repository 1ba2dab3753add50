/// <summary>
/// The quest (achievement) page opened from the room's quest button.
/// </summary>
public class AchievementController : PageControllerBase<AchievementController>
{
}
