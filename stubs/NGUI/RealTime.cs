// Stands in for NGUI's RealTime: time that runs on regardless of Time.timeScale.
using UnityEngine;

public class RealTime : MonoBehaviour
{
	public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}
