/// <summary>
/// 鍛冶素材の絞り込み。サーバーの CommonDefine.ForgingMaterialSort の定義と合わせること。
/// All / Weapon / Armor / Accessory は大分類、それ以外は素材の material_type (武器 11-20, 防具 21-30) と同じ値。
/// </summary>
public enum ForgingMaterialSort
{
	All = 0,
	Weapon = 1,
	Armor = 2,
	Accessory = 3,
	TwinBlades = 11,
	Broadsword = 12,
	Bow = 13,
	Staff = 14,
	Axe = 15,
	Knuckles = 16,
	Helm = 21,
	BodyArmor = 22,
	Gloves = 23,
	Boots = 24,
}
