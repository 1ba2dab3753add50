// Stands in for Photon's ExitGames.Client.Photon.Hashtable, the property table (a missing key reads as null).
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get
			{
				object value;
				this.TryGetValue(key, out value);
				return value;
			}
			set { base[key] = value; }
		}
	}
}
