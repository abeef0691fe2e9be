// Stand-in for ExitGames.Client.Photon.Hashtable (Photon's property table): a Dictionary<object, object> whose indexer gives null for a missing key.
using System.Collections.Generic;

namespace ExitGames.Client.Photon {
	public class Hashtable : Dictionary<object, object> {
		public new object this[object key] {
			get {
				object value;
				TryGetValue(key, out value);
				return value;
			}
			set { base[key] = value; }
		}

		// PUN's Merge plus StripKeysWithNullValues: a null value removes its key.
		internal void Merge (Hashtable changes) {
			foreach (KeyValuePair<object, object> pair in changes) {
				if (pair.Value == null) Remove(pair.Key);
				else base[pair.Key] = pair.Value;
			}
		}
	}
}
