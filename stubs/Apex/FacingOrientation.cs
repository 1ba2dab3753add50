// Stand-in for Apex Steer's FacingOrientation: the direction a unit should face.
using UnityEngine;

namespace Apex.Steering
{
	public struct FacingOrientation
	{
		public Vector3 direction;
	}
}
