using System.Collections.Generic;

/// <summary>
/// One key to many values (LsEventListener's listener database). Keys is a snapshot, so values may
/// be removed while it is walked; an unknown key reads as an empty list.
/// </summary>
public class Multimap<K, V>
{
	Dictionary<K, List<V>> dicValues = new Dictionary<K, List<V>>();

	public IEnumerable<K> Keys
	{
		get { return new List<K>(dicValues.Keys); }
	}

	public List<V> this[K key]
	{
		get
		{
			List<V> list;
			return dicValues.TryGetValue(key, out list) ? list : new List<V>();
		}
	}

	public void Add(K key, V value)
	{
		List<V> list;
		if (!dicValues.TryGetValue(key, out list))
		{
			list = new List<V>();
			dicValues.Add(key, list);
		}
		list.Add(value);
	}

	public bool ContainsValue(K key, V value)
	{
		List<V> list;
		return dicValues.TryGetValue(key, out list) && list.Contains(value);
	}

	/// <summary>
	/// Removes one matching value; a key left with no values is dropped.
	/// </summary>
	public bool Remove(K key, V value)
	{
		List<V> list;
		if (!dicValues.TryGetValue(key, out list) || !list.Remove(value))
		{
			return false;
		}
		if (list.Count == 0)
		{
			dicValues.Remove(key);
		}
		return true;
	}
}
