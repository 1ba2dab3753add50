using UnityEngine;

/// <summary>
/// 敵が攻撃相手を囲むときの立ち位置を決める: 相手のまわりを方向番号で割り振り、フロアの中に収まる場所を返す
/// </summary>
public class AvoidanceManager : MonoBehaviour
{
	// 割り振る方向の数
	private const int DirectionCount = 8;

	public static AvoidanceManager instance { get; private set; }

	/// <summary>フロア一辺の長さ</summary>
	public float floorSize
	{
		get { return FloorConfig.GetFloorWidth(); }
	}

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// avoidPosition から minDistance～maxDistance の間、方向番号 md の向きにある点.
	/// フロアからはみ出すなら次の方向を試し、どれもはみ出すならフロアの端に寄せる
	/// </summary>
	public Vector3 GetAvoidancePosition(Vector3 floorCenter, Vector3 avoidPosition, float maxDistance, float minDistance, int md)
	{
		float distance = (maxDistance + minDistance) * 0.5f;
		float half = floorSize * 0.5f;
		int start = ((md % DirectionCount) + DirectionCount) % DirectionCount;
		Vector3 position = avoidPosition;
		for (int i = 0; i < DirectionCount; i++)
		{
			float angle = ((start + i) % DirectionCount) * (360.0f / DirectionCount);
			position = avoidPosition + Quaternion.AngleAxis(angle, Vector3.up) * (Vector3.forward * distance);
			Vector3 local = position - floorCenter;
			if (Mathf.Abs(local.x) <= half && Mathf.Abs(local.z) <= half)
			{
				return position;
			}
		}
		Vector3 clamped = position - floorCenter;
		clamped.x = Mathf.Clamp(clamped.x, -half, half);
		clamped.z = Mathf.Clamp(clamped.z, -half, half);
		return floorCenter + clamped;
	}
}
