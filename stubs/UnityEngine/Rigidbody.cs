// Stands in for the Unity engine's Rigidbody (no simulation).
namespace UnityEngine
{
	public class Rigidbody : Component
	{
	}
}
