// Stand-in for the network library: its Hashtable (room properties). A missing key reads as null.
using System.Collections.Generic;

namespace ExitGames.Client.Photon {
	public class Hashtable : Dictionary<object, object> {
		public new object this[object key] {
			get {
				object value;
				TryGetValue (key, out value);
				return value;
			}
			set { base[key] = value; }
		}
	}
}
