// Stands in for the Unity engine's legacy NetworkView (no legacy networking here).
namespace UnityEngine
{
	public class NetworkView : Behaviour
	{
	}
}
