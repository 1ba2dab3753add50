using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 簡易マップ：プレイヤー位置管理クラスのフロア外表示
/// </summary>
public class SimpleMap2OutPlayer : MonoBehaviour
{
	#region Variables　シリアライズ

	/// <summary>
	/// 回転を担当するトランスフォーム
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
	private PlayerCtrl myCtrl;

	/// <summary>
	/// マップ上表示プレイヤーの友達
	/// </summary>
	private PlayerCtrl friendCtrl;

	/// <summary>
	/// 初期化済みか
	/// </summary>
	private bool initialized;

	#endregion

	#region Function

	/// <summary>
	/// 初期化
	/// </summary>
	public void Setup(PlayerCtrl my, PlayerCtrl friend, Sprite icon, Transform parent)
	{
		// 自分は混ざらないようにする
		if (my == friend)
		{
			// Passing your own player leaves this icon uninitialized, so Update never moves it.
			return;
		}

		myCtrl = my;
		friendCtrl = friend;

		// 回転
		UpdateRotation();

		// 画像その他設定
		this.icon.sprite = icon;
		this.icon.SetNativeSize();
		// The parent is set first so the local resets below are relative to the new parent.
		transform.parent = parent;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.Euler(Vector3.zero);
		transform.localScale = Vector3.one;

		initialized = true;
	}

	/// <summary>
	/// Function:Update
	/// </summary>
	private void Update()
	{
		if (!initialized) { return; }
		UpdateRotation();
	}

	/// <summary>
	/// 回転更新
	/// </summary>
	private void UpdateRotation()
	{
		if (myCtrl == null || friendCtrl == null)
		{
			return;
		}

		// 自分の位置、ウォッチ位置
		Transform mTransform = (myCtrl.deadAudienceCtrl == null) ? myCtrl.transform : myCtrl.deadAudienceCtrl.transform;
		// Z is negated so world forward maps onto map up. A dead player's position comes from the
		// spectator object.
		Vector2 mPos = new Vector2(mTransform.position.x, -mTransform.position.z);
		Vector2 fPos = new Vector2(friendCtrl.transform.position.x, -friendCtrl.transform.position.z);

		// 自分から友達のほうを向いた角度を計算
		float angle = PointToDegree(mPos, fPos);

		// 角度設定
		rotateHierarchy.localRotation = Quaternion.Euler(0.0f, 0.0f, -angle);
	}

	/// <summary>
	/// ラジアン値を度に変換する
	/// </summary>
	/// <returns>引数を角度で表した結果</returns>
	public static float ToDegree(float radian)
	{
		// Subtracting 90 makes 0 degrees point up. For example, 0 rad gives -90, which becomes
		// 270.
		float degree = (radian * (180 / Mathf.PI)) - 90; // ー９０は上の方向を向かせるため
		while (degree < 0.0f)
		{
			// 変換した角度が－の場合は＋に戻し、##度になるようにする
			degree += 360.0f;
		}

		// ３６０度以上度の場合は
		// 上記処理に引っかかるので、最後に対応
		degree %= 360.0f;

		return degree;
	}

	/// <summary>
	/// ベクトルを度に変換する
	/// </summary>
	/// <returns>ベクトル角度を度で表した結果</returns>
	public static float PointToDegree(float x, float y)
	{
		// ベクトル角度(解：ラジアン)算出
		float radian = Mathf.Atan2(y, x);

		// ベクトルのラジアン角を度に変換
		float degree = ToDegree(radian);

		// 変換した角度が－の場合は＋に戻し、##度になるようにする
		while (degree < 0.0f)
		{
			// ToDegree already returns a value in [0, 360), so this loop and the modulo leave it
			// unchanged.
			degree += 360.0f;
		}

		// ３６０度以上度の場合は
		// 上記処理に引っかかるので、最後に対応
		degree %= 360.0f;

		return degree;
	}

	/// <summary>
	/// ２点の座標から傾いていると考えられる度数を計算する
	/// </summary>
	/// <param name="start">開始位置</param>
	/// <param name="target">目的位置</param>
	/// <returns>傾きの度数</returns>
	public static float PointToDegree(Vector2 start, Vector2 target)
	{
		// The vector runs from target to start, so the angle is measured along target→start rather
		// than start→target.
		return PointToDegree(start.x - target.x, start.y - target.y);
	}

	#endregion
}
