// Stands in for the Unity engine's ParticleSystem: keeps its values, plays nothing.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;

		// No particles are ever emitted, so none is alive.
		public bool IsAlive()
		{
			return false;
		}
	}
}
