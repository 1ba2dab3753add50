// Stand-in for Apex Path's GridPortal: a link between the cell at the centre of one bounds and the cell at the centre of the other.
using System.Collections.Generic;
using Apex.Common;
using UnityEngine;

namespace Apex.WorldGeometry
{
	public class GridPortal
	{
		private readonly HashSet<GridPortal> _connected = new HashSet<GridPortal>();

		public GridPortal(PortalType type, Bounds portalOneBounds, Bounds portalTwoBounds, int layer, IPortalAction action)
		{
			this.type = type;
			this.portalOneBounds = portalOneBounds;
			this.portalTwoBounds = portalTwoBounds;
			this.action = action;
			gridOne = GridManager.instance.GetGrid(portalOneBounds.center, layer, false);
			gridTwo = GridManager.instance.GetGrid(portalTwoBounds.center, layer, false);
			if (gridOne != null) cellOne = gridOne.GetCell(portalOneBounds.center, true);
			if (gridTwo != null) cellTwo = gridTwo.GetCell(portalTwoBounds.center, true);
		}

		public PortalType type { get; private set; }

		public Bounds portalOneBounds { get; private set; }

		public Bounds portalTwoBounds { get; private set; }

		public IGrid gridOne { get; private set; }

		public IGrid gridTwo { get; private set; }

		public Cell cellOne { get; private set; }

		public Cell cellTwo { get; private set; }

		public IPortalAction action { get; private set; }

		/// <summary>
		/// 0 lets every unit through; otherwise a unit needs one of these attributes.
		/// </summary>
		public AttributeMask exclusiveTo { get; set; }

		public bool IsUsableBy(AttributeMask attributes)
		{
			return exclusiveTo == AttributeMask.None || (exclusiveTo & attributes) != 0;
		}

		public void ConnectPortal(GridPortal other)
		{
			_connected.Add(other);
			other._connected.Add(this);
		}

		public void DisconnectPortal(GridPortal other)
		{
			_connected.Remove(other);
			other._connected.Remove(this);
		}
	}
}
