/*
 * Creates LineOfSight children and answers their checks. GetColliders gathers the enabled
 * colliders of living characters other than the target. CheckRay tests those colliders against the
 * horizontal line to the target, treating each character as a circle. The nearest blocker is
 * reported through the hit.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 射線 (LineOfSight) を作り、射線を遮るキャラクターを調べる
/// </summary>
public class LineOfSightManager : TALDAREN.SingletonMonoBehaviour<LineOfSightManager>
{
	/// <summary>
	/// owner の子に射線を作る
	/// </summary>
	public static LineOfSight AddLineOfSight(Transform owner, float range, float interval, int floorID)
	{
		GameObject obj = new GameObject("LineOfSight");
		obj.transform.parent = owner;
		obj.transform.localPosition = Vector3.zero;
		LineOfSight los = obj.AddComponent<LineOfSight>();
		los.owner = owner;
		los.range = range;
		los.interval = interval;
		los.floorID = floorID;
		return los;
	}

	/// <summary>
	/// target への射線を遮りうるもの: target 以外のキャラクターのコライダー. target がなければ null
	/// </summary>
	public Collider[] GetColliders(Transform target)
	{
		if (target == null)
		{
			return null;
		}
		List<Collider> cols = new List<Collider>();
		foreach (ActorCtrl actor in FindObjectsOfType<ActorCtrl>())
		{
			// Characters without status, or already dead, never block.
			if (actor.transform == target || actor.status == null || actor.status.died)
			{
				continue;
			}
			Collider col = actor.GetComponent<Collider>();
			if (col != null && col.enabled)
			{
				cols.Add(col);
			}
		}
		return cols.ToArray();
	}

	/// <summary>
	/// position から los の対象まで射線が通るなら true. 途中で cols のどれか (los の持ち主は除く) に当たるなら false と当たった場所
	/// </summary>
	public bool CheckRay(LineOfSight los, Collider[] cols, Vector3 position, out RaycastHit hit)
	{
		hit = new RaycastHit();
		if (los.targetTransform == null)
		{
			return false;
		}
		Vector3 to = los.targetTransform.position - position;
		to.y = 0f;
		float targetDistance = to.magnitude;
		// A target at the same horizontal spot counts as visible.
		if (targetDistance <= float.Epsilon)
		{
			return true;
		}
		Vector3 dir = to / targetDistance;
		float nearest = targetDistance;
		bool blocked = false;
		foreach (Collider col in cols)
		{
			if (col == null || (los.owner != null && col.transform.IsChildOf(los.owner)))
			{
				continue;
			}
			// 横から見た円としてキャラクターとの交差を調べる
			Vector3 center = col.bounds.center - position;
			center.y = 0f;
			float along = Vector3.Dot(center, dir);
			// Colliders behind the position, or no nearer than the current nearest blocker or the
			// target, are skipped, so the hit ends as the closest one.
			if (along <= 0f || along >= nearest)
			{
				continue;
			}
			float radius = BlockRadius(col);
			// Example: a center 5 ahead and 0.4 to the side, with radius 0.5, blocks at distance
			// 5.
			float side = (center - dir * along).magnitude;
			if (side <= radius)
			{
				nearest = along;
				blocked = true;
				hit.collider = col;
				hit.distance = along;
				hit.point = position + dir * along;
				hit.normal = -dir;
			}
		}
		return !blocked;
	}

	private static float BlockRadius(Collider col)
	{
		// A character controller uses its radius; any other collider uses the larger horizontal
		// half size of its bounds.
		CharacterController cc = col as CharacterController;
		if (cc != null)
		{
			return cc.radius;
		}
		Vector3 extents = col.bounds.extents;
		return Mathf.Max(extents.x, extents.z);
	}
}
