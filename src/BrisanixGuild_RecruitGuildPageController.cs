/// <summary>
/// ギルド募集ページ (BrisanixGuildManager の State.RecruitGuildPage)
/// </summary>
public class BrisanixGuild_RecruitGuildPageController : BrisanixGuild_PageControllerBase<BrisanixGuild_RecruitGuildPageController>
{
}
