// Stand-in for Apex Path's GridComponent: builds a grid from its setup values and registers it with the GridManager.
using System;
using UnityEngine;

namespace Apex.WorldGeometry
{
	public class GridComponent : MonoBehaviour, IGridSource
	{
		public IGrid grid { get; private set; }

		public static GridComponent CreateAndInitialize(GameObject host, GridConfig config, int maxMillisecondsUsedPerFrame, Action<GridComponent> callback)
		{
			var component = host.AddComponent<GridComponent>();
			component.grid = new Grid(config);
			GridManager.instance.RegisterGrid(component.grid);
			if (callback != null) callback(component);
			return component;
		}

		private void OnDestroy()
		{
			if (grid != null) GridManager.instance.UnregisterGrid(grid);
		}
	}
}
