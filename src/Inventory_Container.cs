using TALDAREN;

using UnityEngine;

/// <summary>
/// 関連付けられたページコントローラーへの参照を持ちます。
/// </summary>
public class Inventory_Container : PageContainerBehaviour
{
    /// <summary>
    /// Runs in Awake so InventoryController's Start can search this container.
    /// </summary>
    private void Awake()
    {
        // ページコントローラーの参照を渡す。
        SingletonMonoBehaviour<InventoryController>.instance.pageContainer = gameObject;
    }
}
