/*
 * Flies a shell from where it was at Setup to desc.targetPosition over bulletPow.z seconds, then
 * calls the cannon's BulletImpact once. Clearing desc stops all further movement.
 */
using UnityEngine;

/// <summary>
/// アシッドキャノンの砲弾: 山なりに飛んで目標に着弾したら砲台に知らせる
/// </summary>
public class AcidCannonBullet : MonoBehaviour
{
	public class Desc
	{
		// x: 打ち上げの強さ y: 重力の強さ z: 着弾までの時間(秒)
		public Vector3 bulletPow;
		public Vector3 targetPosition;
		public AcidCannonCtrl cannon;
	}

	private Desc desc;
	private Vector3 startPosition;
	private float time;

	public void Setup(Desc desc)
	{
		this.desc = desc;
		startPosition = transform.position;
		time = 0f;
	}

	void Update()
	{
		if (desc == null)
		{
			return;
		}
		time += Time.deltaTime;
		float moveTime = desc.bulletPow.z;
		float rate = moveTime > 0f ? Mathf.Clamp01(time / moveTime) : 1f;
		// 水平は一定の速さ、高さは打ち上げと重力の放物線
		Vector3 position = Vector3.Lerp(startPosition, desc.targetPosition, rate);
		float t = rate * moveTime;
		float arc = desc.bulletPow.x * t - 0.5f * desc.bulletPow.y * t * t;
		float arcEnd = desc.bulletPow.x * moveTime - 0.5f * desc.bulletPow.y * moveTime * moveTime;
		// Subtracting arcEnd * rate zeroes the height offset at both ends, so the shell lands on
		// the target; e.g. x=10, y=10, z=1 gives arcEnd 5, and at rate 0.5 the offset is 3.75 -
		// 2.5 = 1.25.
		position.y += arc - arcEnd * rate;
		transform.position = position;
		if (rate >= 1f)
		{
			AcidCannonCtrl cannon = desc.cannon;
			desc = null;
			if (cannon != null)
			{
				cannon.BulletImpact();
			}
		}
	}
}
