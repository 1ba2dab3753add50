/// <summary>
/// ギルド作成ページ (BrisanixGuildManager の State.CreateGuildPage)
/// </summary>
public class BrisanixGuild_CreateGuildPageController : BrisanixGuild_PageControllerBase<BrisanixGuild_CreateGuildPageController>
{
}
