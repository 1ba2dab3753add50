// Stand-in for Apex Path's GridPortalComponent: makes a portal on the host's layer and adds it to the grids at its two ends.
using Apex.Common;
using UnityEngine;

namespace Apex.WorldGeometry
{
	public class GridPortalComponent : MonoBehaviour
	{
		public GridPortal portal { get; private set; }

		public AttributeMask exclusiveTo
		{
			get { return portal.exclusiveTo; }
			set { portal.exclusiveTo = value; }
		}

		public static GridPortalComponent Create<T>(GameObject host, PortalType type, Bounds portalOne, Bounds portalTwo) where T : Component, IPortalAction
		{
			var action = host.AddComponent<T>();
			var component = host.AddComponent<GridPortalComponent>();
			component.portal = new GridPortal(type, portalOne, portalTwo, host.layer, action);
			var one = component.portal.gridOne as Grid;
			var two = component.portal.gridTwo as Grid;
			if (one != null) one.AddPortal(component.portal);
			if (two != null) two.AddPortal(component.portal);
			return component;
		}

		private void OnDestroy()
		{
			if (portal == null) return;
			var one = portal.gridOne as Grid;
			var two = portal.gridTwo as Grid;
			if (one != null) one.RemovePortal(portal);
			if (two != null) two.RemovePortal(portal);
		}
	}
}
