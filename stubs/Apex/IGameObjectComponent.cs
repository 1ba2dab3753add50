// Stand-in for Apex Path's IGameObjectComponent.
using UnityEngine;

namespace Apex.Common
{
	public interface IGameObjectComponent
	{
		GameObject gameObject { get; }
	}
}
