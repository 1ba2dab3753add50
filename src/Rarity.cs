/// <summary>
/// Rarity name keys at indexes 1 to 5; index 0 holds no key.
/// </summary>
public class Rarity
{
    public static readonly string[] names = { string.Empty, "Rarity_Name_1", "Rarity_Name_2", "Rarity_Name_3", "Rarity_Name_4", "Rarity_Name_5" };
}
