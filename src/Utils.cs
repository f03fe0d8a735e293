/*
 * Dictionary extension helpers: GetOrCreate returns the list under a key, inserting a new empty
 * one (capacity 4 by default) when the key is missing; Get returns the stored value, or the given
 * default without inserting anything.
 */
using System.Collections.Generic;

public static class Utils
{
	public static List<TV> GetOrCreate<TK, TV>(this Dictionary<TK, List<TV>> dict, TK key, int startCapacity = 4)
	{
		List<TV> value;
		if (dict.TryGetValue(key, out value))
		{
			return value;
		}

		value = new List<TV>(startCapacity);
		dict[key] = value;
		return value;
	}
	
	public static TV Get<TK, TV>(this Dictionary<TK, TV> dict, TK key, TV defaultValue)
	{
		TV value;
		if (dict.TryGetValue(key, out value))
		{
			return value;
		}

		return defaultValue;
	}
}
