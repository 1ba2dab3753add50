/*
 * Captures the world rotation at Awake and reapplies it in LateUpdate, after the frame's other
 * updates.
 */
using UnityEngine;

/// <summary>
/// 親が回ってもワールドでの向きを最初のまま保つ(アイコンなど)
/// </summary>
public class RotationFix : MonoBehaviour
{
	private Quaternion fixedRotation;

	void Awake()
	{
		fixedRotation = transform.rotation;
	}

	void LateUpdate()
	{
		transform.rotation = fixedRotation;
	}
}
