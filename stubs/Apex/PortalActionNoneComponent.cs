// Stand-in for Apex Path's PortalActionNoneComponent: crossing the portal is a plain step that costs nothing extra.
using System;
using Apex.PathFinding.MoveCost;
using UnityEngine;

namespace Apex.WorldGeometry
{
	public class PortalActionNoneComponent : MonoBehaviour, IPortalAction
	{
		public void Execute(Transform unit, PortalCell from, IPositioned to, Action callWhenComplete)
		{
			callWhenComplete();
		}

		public int GetActionCost(IPositioned from, IPositioned to, IMoveCost costProvider)
		{
			return 0;
		}
	}
}
