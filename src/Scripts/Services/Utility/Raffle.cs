using System.Collections.Generic;

/// <summary>
/// A weighted draw: each item has a weight, and PickWinner returns an item with a chance of its weight over the total.
/// </summary>
public class Raffle<T>
{
	private readonly List<KeyValuePair<T, int>> m_entries = new List<KeyValuePair<T, int>>();

	public void SetWeight(T item, int weight)
	{
		m_entries.RemoveAll(e => EqualityComparer<T>.Default.Equals(e.Key, item));
		if (weight > 0)
		{
			m_entries.Add(new KeyValuePair<T, int>(item, weight));
		}
	}

	public void ClearAllWeights()
	{
		m_entries.Clear();
	}

	public T PickWinner()
	{
		int total = 0;
		foreach (var entry in m_entries)
		{
			total += entry.Value;
		}

		if (total <= 0)
		{
			LogIt.Error("Raffle", "PickWinner called with no weighted entries");
			return default(T);
		}

		int ticket = UnityEngine.Random.Range(0, total);
		foreach (var entry in m_entries)
		{
			if (ticket < entry.Value)
			{
				return entry.Key;
			}
			ticket -= entry.Value;
		}
		return m_entries[m_entries.Count - 1].Key;
	}
}
