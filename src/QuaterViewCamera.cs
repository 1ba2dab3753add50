/*
 * Each frame, places the camera on a sphere around a look point, which is the target's position
 * plus offset, at the given distance and angles, and aims it at that point. It then shifts the
 * camera in its own local axes by swingPlusPos. When collideGround is set, a line cast toward the
 * "Ground" layer pulls the camera back to the hit point. Other code changes the followed object
 * through SetLookTarget.
 */
using UnityEngine;

public class QuaterViewCamera : MonoBehaviour
{
	const float rotOffset = 10f;

	public float distance = 5.0f;
	public float horizontalAngle = 0.0f;
	public float rotAngle = 180.0f;
	public float verticalAngle = 10f;

	public Vector3 offset = Vector3.zero;
	public Vector3 swingPlusPos = Vector3.zero;
	public Transform lookTarget;

	public bool collideGround = false;

	private InputManager inputManager;

	// Use this for initialization
	void Start ()
	{
		inputManager = FindObjectOfType<InputManager> ();
	}

	// Update is called once per frame
	void Update ()
	{
		// Android/iOS用パッド
		PadInputController padIc = PadInputController.instance;
		if (padIc == null) {
			if (inputManager.Moved ()) {
			}
		} else {
			if (padIc.IsMove) {
			}
		}

		if (lookTarget != null) {
			// ターゲットの位置を計算
			Vector3 target = lookTarget.position + offset;

			// カメラの位置を計算
			Vector3 shift = Quaternion.Euler (verticalAngle, horizontalAngle, 0) * new Vector3 (0, 0, -distance);
			// Rotates a backward vector of length distance by pitch then yaw. With verticalAngle
			// 10, horizontalAngle 0 and distance 5, the shift is about (0, 0.87, -4.92): slightly
			// above and behind the look point.
			transform.position = target + shift;
			transform.LookAt (target);

			// カメラのブレの影響を与えずカメラをずらす為、最後に移動させる
			transform.Translate (swingPlusPos);

			// scene_replay.jsonなどを使ってカメラの位置を制御するなら、RaycastはOFFにする

			// 地面より下に入っていたらレイで補正
			RaycastHit hit;
			// The cast runs from the look point to the final position, swing shift included, so
			// the first Ground hit between them becomes the camera position.
			if (collideGround && Physics.Linecast (target, transform.position, out hit, 1 << LayerMask.NameToLayer ("Ground"))) {
				transform.position = hit.point;
			}
		}
	}

	public void SetLookTarget (Transform target)
	{
		lookTarget = target;
	}

	public Transform GetLookTarget ()
	{
		return lookTarget;
	}
}
