/*
 * While activated, it checks every interval seconds whether the target is within range of the
 * owner and whether the flat line to it is clear of other characters. The answer is stored in
 * hitToTarget and isChecked is set. SetTarget and Inactivate clear the answer, and Activate makes
 * the first check run on the next Update.
 */
using UnityEngine;

/// <summary>
/// 射線: 持ち主から攻撃対象までの間に他のキャラクターが挟まっていないかを一定間隔で調べる
/// </summary>
public class LineOfSight : MonoBehaviour
{
	// 持ち主がいるフロア
	public int floorID;
	// 射線を調べる距離
	public float range = 32f;
	// 調べる間隔(秒)
	public float interval = 0.5f;

	public Transform owner;
	public Transform targetTransform { get; private set; }
	public Collider targetCollider { get; private set; }

	// 調べている最中か
	public bool activated { get; private set; }
	// Activate してから一度でも調べたか
	public bool isChecked { get; private set; }
	// 最後に調べたとき対象まで射線が通っていたか
	public bool hitToTarget { get; private set; }

	private float waitTime;

	public void SetTarget(ActorCtrl target)
	{
		targetTransform = target != null ? target.transform : null;
		targetCollider = target != null ? target.GetComponent<Collider>() : null;
		isChecked = false;
		hitToTarget = false;
	}

	public void SetRange(float range)
	{
		this.range = range;
	}

	public void Activate()
	{
		activated = true;
		isChecked = false;
		waitTime = 0f;
	}

	public void Inactivate()
	{
		activated = false;
		isChecked = false;
		hitToTarget = false;
	}

	void Update()
	{
		if (!activated)
		{
			return;
		}
		waitTime -= Time.deltaTime;
		if (waitTime > 0f)
		{
			return;
		}
		waitTime = interval;
		Check();
	}

	private void Check()
	{
		// Without an owner, the check starts from this object's own position.
		Transform from = owner != null ? owner : transform;
		if (targetTransform == null)
		{
			hitToTarget = false;
		}
		else if ((targetTransform.position - from.position).magnitude > range)
		{
			// Range uses the full 3D distance, while the blocking test ignores height.
			hitToTarget = false;
		}
		else
		{
			RaycastHit hit;
			Collider[] cols = LineOfSightManager.instance.GetColliders(targetTransform);
			hitToTarget = cols == null || LineOfSightManager.instance.CheckRay(this, cols, from.position, out hit);
		}
		isChecked = true;
	}
}
