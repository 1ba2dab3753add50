/*
 * Returns a bonus parameter's localized name using its ID padded to three digits (7 becomes
 * "BonusParameter_007"), or an empty string for IDs of 345 and above.
 */
using TALDAREN;

public class BrisanixBonusParameter
{
    public static string GetLocalizeName(int id)
    {
        if (id >= 345)
        {
            return string.Empty;
        }
        return LocalizeManager.Get("BonusParameter_" + string.Format("{0:D3}", id));
    }
}
