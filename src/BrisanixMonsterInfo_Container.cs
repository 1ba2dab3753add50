/*
 * Keeps a single live container through a static field. When Setup is called, it hands this game
 * object to the monster info controller, opens that controller and passes on the item and display
 * type.
 */
using TALDAREN;
using UnityEngine;

public class BrisanixMonsterInfo_Container : PageContainerBehaviour
{
    public enum Type
    {
        Info,
        Enhance
    }

    public static BrisanixMonsterInfo_Container instanse;

    /// <summary>
    /// The first container to wake becomes instanse, and any later one destroys its own game
    /// object, so the field keeps the first container while it exists.
    /// </summary>
    private void Awake()
    {
        if (instanse == null)
        {
            instanse = this;
        }
        else
        {
            Destroy(base.gameObject);
        }
    }

	void Start () {
	}
	
	void Update () {
	}

    /// <summary>
    /// Does nothing if the controller instance is null. Otherwise the prefab and container are
    /// assigned and Open is called before the controller's own Setup receives the item and type.
    /// </summary>
    public void Setup(EnhancerItem item, BrisanixMonsterInfo_Container.Type type)
    {
        if (SingletonMonoBehaviour<BrisanixMonsterInfoController>.instance != null)
        {
            SingletonMonoBehaviour<BrisanixMonsterInfoController>.instance.SetCharacterEditPrefab(gameObject);
            SingletonMonoBehaviour<BrisanixMonsterInfoController>.instance.pageContainer = gameObject;
            SingletonMonoBehaviour<BrisanixMonsterInfoController>.instance.Open();
            SingletonMonoBehaviour<BrisanixMonsterInfoController>.instance.Setup(item, type);
        }
    }
}
