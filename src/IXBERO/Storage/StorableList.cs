/*
 * Stores the items as a List<object> under "items" and reads them back. FromStorage empties the
 * list first, so a dictionary without that key leaves it empty.
 */
using System.Collections;
using System.Collections.Generic;

namespace IXBERO.Storage
{
	/// <summary>
	/// A list that converts to and from a storage dictionary.
	/// </summary>
	public class StorableList<T> : List<T>
	{
		private const string ItemsKey = "items";

		#region Public API

		public Dictionary<string, object> ToStorage()
		{
			List<object> items = new List<object>();
			foreach (T item in this)
			{
				items.Add(item);
			}
			Dictionary<string, object> storage = new Dictionary<string, object>();
			storage[ItemsKey] = items;
			return storage;
		}

		public void FromStorage(Dictionary<string, object> storage)
		{
			Clear();
			object items;
			if (storage.TryGetValue(ItemsKey, out items))
			{
				foreach (object item in (IList)items)
				{
					// A direct cast, so each stored item must already be a T.
					Add((T)item);
				}
			}
		}

		#endregion
	}
}
