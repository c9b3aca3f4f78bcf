using System;
using System.Collections.Generic;

namespace IXBERO.Core
{
	/// <summary>
	/// A plain message hub: listeners subscribe per message type and Send delivers to them.
	/// </summary>
	public class Messenger
	{
		private readonly Dictionary<Type, Delegate> _listeners = new Dictionary<Type, Delegate>();

		#region Public API

		public void Subscribe<T>(Action<T> listener)
		{
			Delegate current;
			_listeners.TryGetValue(typeof(T), out current);
			_listeners[typeof(T)] = Delegate.Combine(current, listener);
		}

		public void Unsubscribe<T>(Action<T> listener)
		{
			Delegate current;
			if (_listeners.TryGetValue(typeof(T), out current))
			{
				current = Delegate.Remove(current, listener);
				if (current == null)
				{
					_listeners.Remove(typeof(T));
				}
				else
				{
					_listeners[typeof(T)] = current;
				}
			}
		}

		public void Send<T>(T message)
		{
			Delegate listeners;
			if (_listeners.TryGetValue(typeof(T), out listeners))
			{
				((Action<T>)listeners)(message);
			}
		}

		#endregion
	}
}
