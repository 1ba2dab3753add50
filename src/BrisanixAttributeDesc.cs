/*
 * Maps an equipment attribute ID to a badge sprite name by array index, and loads the shared icon
 * atlas those sprites come from.
 */
using TALDAREN;

public class BrisanixAttributeDesc
{
    public static readonly string[] attributeSpriteNames = { "badge_light", "badge_fire", "badge_water", "badge_forest", "badge_light", "badge_dark" };

    public static UIAtlas getAtlas()
    {
        return AssetsManager.instance.LoadResourceFromCache<UnityEngine.GameObject>("Atlas/CommonIconAtlas_ref").GetComponent<UIAtlas>();
    }

    public static string getSpriteName(int equipAttributeID)
    {
        // Indexes the array directly, so an ID outside 0 to 5 throws IndexOutOfRangeException.
        return attributeSpriteNames[equipAttributeID];
    }
}
