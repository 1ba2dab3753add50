// Stand-in for Apex Path's PortalCell: the cell that a portal starts from.
using UnityEngine;

namespace Apex.WorldGeometry
{
	public class PortalCell : Cell
	{
		public PortalCell(IGrid parent, Vector3 position, int matrixPosX, int matrixPosZ)
			: base(parent, position, matrixPosX, matrixPosZ)
		{
		}
	}
}
