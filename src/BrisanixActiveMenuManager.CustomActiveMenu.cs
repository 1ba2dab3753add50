/*
 * Holds one menu button's type, sprite name and label text, which is looked up through
 * LocalizeManager once, when the object is constructed.
 */
using TALDAREN;

public class ActiveMenuData
{
	public BrisanixActiveMenuType type;

	public string localizeName;

	public string spriteName;

	public ActiveMenuData(BrisanixActiveMenuType type, string nameKey, string spriteName)
	{
		this.type = type;
		this.localizeName = LocalizeManager.Get(nameKey);
		this.spriteName = spriteName;
	}
}
