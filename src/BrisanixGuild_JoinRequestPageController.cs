/// <summary>
/// 加入申請ページ (BrisanixGuildManager の State.JoinRequestPage)
/// </summary>
public class BrisanixGuild_JoinRequestPageController : BrisanixGuild_PageControllerBase<BrisanixGuild_JoinRequestPageController>
{
}
