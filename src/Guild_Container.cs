/*
 * Registers this GameObject as the page container of the GuildController singleton when the
 * container wakes.
 */
using TALDAREN;

using UnityEngine;

/// <summary>
/// 関連付けられたページコントローラーへの参照を持ちます。
/// </summary>
public class Guild_Container : PageContainerBehaviour
{
    private void Awake()
    {
        // ページコントローラーの参照を渡す。
        SingletonMonoBehaviour<GuildController>.instance.pageContainer = gameObject;
    }
}
