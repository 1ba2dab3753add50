/*
 * Hands the guild profile page's GameObject and its two summon effect prefabs, which are set in
 * the Inspector, to the GuildProfileController singleton when the container wakes. It also sets
 * the GuildController singleton as that controller's beforePageController.
 */
using TALDAREN;

using UnityEngine;

/// <summary>
/// 関連付けられたページコントローラーへの参照を持ちます。
/// </summary>
public class GuildProfile_Container : PageContainerBehaviour
{
    // ページで利用するオブジェクト。
    public GameObject summonEffectPrefabA;
    public GameObject summonEffectPrefabB;

    private void Awake()
    {
        // ページコントローラーの参照を渡す。
        SingletonMonoBehaviour<GuildProfileController>.instance.pageContainer = gameObject;
        SingletonMonoBehaviour<GuildProfileController>.instance.beforePageController = SingletonMonoBehaviour<GuildController>.instance;

        // ページで利用するオブジェクトの参照を渡す。
        SingletonMonoBehaviour<GuildProfileController>.instance.summonEffectPrefabA = summonEffectPrefabA;
        SingletonMonoBehaviour<GuildProfileController>.instance.summonEffectPrefabB = summonEffectPrefabB;
    }
}
