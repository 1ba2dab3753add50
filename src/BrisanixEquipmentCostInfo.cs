/*
 * Supplies the localized name, atlas and sprite name for an equipment cost display. Each read of
 * atlas fetches it from the asset cache again.
 */
using TALDAREN;

public class BrisanixEquipmentCostInfo
{
    public static string localizeName
    {
        get
        {
            return LocalizeManager.Get("Defenses_Enhancer_001_017");
        }
    }

    public static UIAtlas atlas
    {
        get
        {
            return AssetsManager.instance.LoadResourceFromCache<UnityEngine.GameObject>("Atlas/Room_01_ref").GetComponent<UIAtlas>();
        }
    }

    public static string spriteName
    {
        get
        {
            return "room_playerbuildup";
        }
    }
}
