/*
 * Returns the stored value for key, or defaultValue when the key is absent; a null key throws from
 * ContainsKey.
 */
using System.Collections.Generic;

public static class DictionaryExtensions
{
	public static TValue GetValueOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
	{
		return dictionary.ContainsKey(key) ? dictionary[key] : defaultValue;
	}
}
