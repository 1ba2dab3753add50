// Stand-in for Apex Steer's SteerForPathComponent (the steering component that path-result handlers are given).
using UnityEngine;

namespace Apex.Steering.Components
{
	public class SteerForPathComponent : MonoBehaviour
	{
	}
}
