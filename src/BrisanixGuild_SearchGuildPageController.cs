/// <summary>
/// ギルド検索ページ (BrisanixGuildManager の State.SearchGuildPage)
/// </summary>
public class BrisanixGuild_SearchGuildPageController : BrisanixGuild_PageControllerBase<BrisanixGuild_SearchGuildPageController>
{
}
