/*
 * Registers its own GameObject as the raid quest controller's page container when it wakes.
 */
using TALDAREN;

/// <summary>
/// クエスト一覧ページのコンテナ
/// </summary>
public class BattleRaidQuestView_Container : PageContainerBehaviour
{
    void Awake()
    {
        SingletonMonoBehaviour<BattleRaidQuestViewController>.instance.pageContainer = base.gameObject;
    }
}
