/*
 * Places and turns an icon inside the floor map for one tracked actor. Setup supplies the actor,
 * sprite and tile picture size. Start derives the world layout and the map pixel size from
 * FloorConfig and the floor mapping. Update then converts the actor's world X/Z into a fraction of
 * the whole layout each frame and scales it to map pixels. Setup has to run before Start so that
 * floorPicSize is known when mapWidth and mapHeight are computed.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 簡易マップ：プレイヤー位置管理クラスのフロア内表示
/// </summary>
public class SimpleMap2InPlayer : MonoBehaviour
{
	#region Variables　シリアライズ

	/// <summary>
	/// アイコン移動用ヒエラルキー
	/// </summary>
	[SerializeField]
	private Transform translateHierarchy;

	/// <summary>
	/// アイコン回転用ヒエラルキー
	/// </summary>
	[SerializeField]
	private Transform rotateHierarchy;

	/// <summary>
	/// アイコンの画像
	/// </summary>
	[SerializeField]
	private Image icon;

	#endregion

	#region Variable　非シリアライズ

	/// <summary>
	/// Actorの操作関数群へのアクセス口
	/// </summary>
	private ActorCtrl actorCtrl;

	/// <summary>
	/// フロアの画像１枚(床１６×１６の範囲画像)のサイズ
	/// </summary>
	private Vector2 floorPicSize;

	/// <summary>
	/// 箱庭１フロアのサイズ
	/// </summary>
	private Vector2 hakoniwaOneFloorSize;

	/// <summary>
	/// 箱庭フロアの幅
	/// </summary>
	private float hakoniwaAisleSize;

	/// <summary>
	/// 左下の箱庭フロアの始点座標
	/// </summary>
	private Vector2 hakoniwa0x0Pos;

	/// <summary>
	/// 箱庭全体の大きさ
	/// </summary>
	private Vector2 hakoniwaRange;

	/// <summary>
	/// マップの幅
	/// </summary>
	private int mapWidth;

	/// <summary>
	/// マップの高さ
	/// </summary>
	private int mapHeight;

	/// <summary>
	/// 初期化済みか
	/// </summary>
	private bool initialized;

	#endregion

	#region Function

	/// <summary>
	/// 初期化
	/// </summary>
	public void Setup(ActorCtrl actor, Sprite icon, Vector2 floorPicSize)
	{
		this.actorCtrl = actor;
		this.icon.sprite = icon;
		this.icon.SetNativeSize();
		this.floorPicSize = floorPicSize;

		// Update does nothing until this is set.
		initialized = true;
	}

	/// <summary>
	/// Function:Start
	/// </summary>
	private void Start()
	{
		// Each floor spans 38 world units and the layout covers 7 per axis, a 266-unit range; the
		// origin sits one floor before FloorConfig.gridOrigine.
		hakoniwaOneFloorSize = new Vector2(38.0f, 38.0f);
		hakoniwaAisleSize = 6.0f;

		hakoniwa0x0Pos = new Vector2(
			FloorConfig.gridOrigine.x - hakoniwaOneFloorSize.x,
			FloorConfig.gridOrigine.z - hakoniwaOneFloorSize.y);

		hakoniwaRange = new Vector2(7 * hakoniwaOneFloorSize.x, 7 * hakoniwaOneFloorSize.y);

		int?[,] map = BattleSceneCtrl.instance.floorMap.floorMapping;
		// Map pixel size is the tile picture size times the mapping's column or row count.
		mapWidth = CommonMathExtendMethods.ToInt(floorPicSize.x) * map.GetLength(0);
		mapHeight = CommonMathExtendMethods.ToInt(floorPicSize.y) * map.GetLength(1);
	}

	/// <summary>
	/// Function:Update
	/// </summary>
	private void Update()
	{
		if (!initialized) { return; }
		if (actorCtrl == null) { return; }

		// 位置
		Vector2 playerGridPos = new Vector2((
										actorCtrl.transform.position.x - hakoniwaOneFloorSize.x / 2.0f) +
										hakoniwaAisleSize / 2.0f - hakoniwa0x0Pos.x,
										(actorCtrl.transform.position.z - hakoniwaOneFloorSize.y / 2.0f) +
										hakoniwaAisleSize / 2.0f - hakoniwa0x0Pos.y);
		// The offsets reduce to position minus gridOrigine plus 22. E.g. with a tile picture of 64
		// and 7 columns, mapWidth is 448; an actor 16 units past the origin gives 38/266 = 1/7, so
		// the icon sits 64 pixels in.
		playerGridPos.x = playerGridPos.x / hakoniwaRange.x;
		playerGridPos.y = playerGridPos.y / hakoniwaRange.y;

		translateHierarchy.localPosition = new Vector3(mapWidth * playerGridPos.x, mapHeight * playerGridPos.y, 0.0f);

		// 回転
		PlayerCtrl pc = actorCtrl as PlayerCtrl;
		if (pc != null)
		{
			// Only PlayerCtrl actors turn the icon, with the world Y angle negated onto Z for the
			// flat map; other actors leave the rotation as it is.
			rotateHierarchy.localRotation = Quaternion.Euler(0.0f, 0.0f, -pc.transform.localEulerAngles.y);
		}
	}

	#endregion
}
