/// <summary>
/// ダメージ計算の結果 (DamageUtil が返す)
/// </summary>
public class DamageInfo
{
	public int damage;
	// ノックバックの種類 (0 でなし)
	public int motion;
	public bool isCritical;
	// 付与する状態異常 (CommonDefine.Condition の値) とその効果・時間. 3 つは同じ長さ
	public int[] conditions;
	public float[] effect;
	public float[] time;
}
