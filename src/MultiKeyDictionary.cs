/*
 * Two-level dictionary keyed by an outer and an inner key. Reading an outer key through this
 * indexer creates and stores an empty inner dictionary if none exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>>
{
	public new Dictionary<T2, T3> this[T1 key]
	{
		get {
			if (!this.ContainsKey(key)) {
				this.Add(key, new Dictionary<T2, T3>());
			}
			Dictionary<T2, T3> value;
			this.TryGetValue(key, out value);
			return value;
		}
	}

	public bool ContainsKey(T1 key1, T2 key2)
	{
		Dictionary<T2, T3> value;
		this.TryGetValue(key1, out value);
		// A missing outer key leaves value null, so this check reports false without adding an
		// inner dictionary.
		if (value == null) {
			return false;
		}
		return value.ContainsKey(key2);
	}
}
