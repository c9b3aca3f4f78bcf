using System.Collections.Generic;
using IXBERO.Core;
using IXBERO.Storage;

namespace IXBEROEngine
{
	/// <summary>
	/// The game's state: named values kept in Game storage; every change fires ValueChanged.
	/// </summary>
	public class GameState : SingletonMonobehaviour<GameState>
	{
		public const string StorageKey = "GameState";

		public delegate void ValueChangedHandler(string key, object oldValue, object newValue);

		public event ValueChangedHandler ValueChanged;

		protected void FireValueChanged(string key, object oldValue, object newValue)
		{
			if (ValueChanged != null)
			{
				ValueChanged(key, oldValue, newValue);
			}
		}

		#region Public API

		public object GetValue(string key)
		{
			object value;
			return Values.TryGetValue(key, out value) ? value : null;
		}

		public T GetValue<T>(string key, T defaultValue)
		{
			object value;
			return Values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
		}

		/// <summary>
		/// Stores value and fires ValueChanged when it differs from the stored one.
		/// </summary>
		public void SetValue(string key, object value)
		{
			object oldValue = GetValue(key);
			Values[key] = value;
			if (!Equals(oldValue, value))
			{
				FireValueChanged(key, oldValue, value);
			}
		}

		#endregion

		private Dictionary<string, object> Values
		{
			get { return Storage.Get(StorageLifecycle.Game).GetDictionary(StorageKey); }
		}
	}
}
