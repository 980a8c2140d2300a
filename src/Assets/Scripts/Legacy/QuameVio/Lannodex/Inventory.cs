/*
 * Counts items by key. Only the dictionary is serialized to JSON, and the update callback is
 * ignored.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.ExampleProject
{
	public class Inventory<T>
	{
		[JsonProperty]
		Dictionary<T, int> items;

		[JsonIgnore]
		public Action onInventoryUpdated;

		public Inventory()
		{
			items = new Dictionary<T, int>();
		}

		public void Add(T itemType, int quantity = 1)
		{
			if (items.ContainsKey(itemType) == false)
			{
				// An unknown key starts at 0, so Add on a new key stores exactly the quantity.
				items.Add(itemType, 0);
			}

			items[itemType] += quantity;

			if (onInventoryUpdated != null)
			{
				onInventoryUpdated();
			}
		}

		public void Remove(T itemType, int quantity = 1)
		{
			if (items.ContainsKey(itemType) == true)
			{
				items[itemType] -= quantity;

				// Entries at or below zero are dropped. For example, holding 2 and removing 3
				// leaves -1, which is removed, so GetQuantity returns 0. An unknown key changes
				// nothing and raises no callback.
				if (items[itemType] <= 0)
				{
					items.Remove(itemType);
				}

				if (onInventoryUpdated != null)
				{
					onInventoryUpdated();
				}
			}
		}

		/// <summary>
		/// Unlike Add and Remove, this does not raise onInventoryUpdated.
		/// </summary>
		public void RemoveAll(T itemType)
		{
			if (items.ContainsKey(itemType) == true)
			{
				items.Remove(itemType);
			}
		}

		public int GetQuantity(T itemType)
		{
			if (items.ContainsKey(itemType) == true)
			{
				return items[itemType];
			}

			return 0;
		}

		public void Clear()
		{
			// Iterates over a copy, because removing from a dictionary while enumerating it
			// throws.
			foreach (KeyValuePair<T, int> item in new List<KeyValuePair<T, int>>(items))
			{
				T itemType = item.Key;
				RemoveAll(itemType);
			}
		}
	}
}
