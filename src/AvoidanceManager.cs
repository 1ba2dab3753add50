/*
 * Picks a dodge destination at a random distance from avoidFrom. The direction is the
 * centre-to-avoidFrom line turned by a multiple of 90 degrees. The result is clamped into the
 * square floor.
 */
using UnityEngine;

/// <summary>
/// 回避行動の移動先を決める
/// </summary>
public class AvoidanceManager : TALDAREN.SingletonMonoBehaviour<AvoidanceManager>
{
	// フロアの一辺の長さ (ワールド座標)
	public float floorSize = CommonDefine.FLOOR_GRID_WIDTH * FloorGridUtil.gridSize;

	/// <summary>
	/// avoidFrom から minDistance～maxDistance 離れた、フロア内の位置を返す.
	/// index (4 で割った余り) で避ける向きを 前・右・後・左 に変える
	/// </summary>
	public Vector3 GetAvoidancePosition(Vector3 floorCenter, Vector3 avoidFrom, float maxDistance, float minDistance, int index)
	{
		Vector3 away = avoidFrom - floorCenter;
		away.y = 0f;
		// A position on the centre has no direction, so forward is used instead.
		if (away.sqrMagnitude <= float.Epsilon)
		{
			away = Vector3.forward;
		}
		away.Normalize();
		// ((index % 4) + 4) % 4 keeps negative indexes in 0..3; e.g. -1 gives 3, a 270-degree
		// turn.
		Vector3 dir = Quaternion.Euler(0f, 90f * (((index % 4) + 4) % 4), 0f) * away;
		float distance = Random.Range(minDistance, maxDistance);
		Vector3 position = avoidFrom + dir * distance;

		// フロアの外には出ない
		float half = floorSize * 0.5f;
		position.x = Mathf.Clamp(position.x, floorCenter.x - half, floorCenter.x + half);
		position.z = Mathf.Clamp(position.z, floorCenter.z - half, floorCenter.z + half);
		position.y = avoidFrom.y;
		return position;
	}
}
