/// <summary>
/// 所属ギルドページ (BrisanixGuildManager の State.MyGuildPage)
/// </summary>
public class BrisanixGuild_MyGuildPageController : BrisanixGuild_PageControllerBase<BrisanixGuild_MyGuildPageController>
{
}
