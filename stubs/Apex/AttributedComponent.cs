// Stand-in for Apex Path's AttributedComponent: a component that carries an attribute mask.
using UnityEngine;

namespace Apex.Common
{
	public class AttributedComponent : MonoBehaviour, IHaveAttributes
	{
		[SerializeField]
		private int _attributeMask;

		public AttributeMask attributes
		{
			get { return _attributeMask; }
			set { _attributeMask = value; }
		}
	}
}
