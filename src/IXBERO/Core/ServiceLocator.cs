/*
 * Keeps a static map from type to one object. Registering again for the same type replaces the
 * earlier object, and Find returns default(T), which is null for classes, for a type that was
 * never registered. Keys come from the generic argument, so an object registered as a base type is
 * found only through that base type.
 */
using System;
using System.Collections.Generic;

namespace IXBERO.Core
{
	/// <summary>
	/// Holds one service object per type.
	/// </summary>
	public static class ServiceLocator
	{
		private static readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

		#region Public API

		public static void RegistorServiceObject<T>(T service)
		{
			_services[typeof(T)] = service;
		}

		public static void UnregisterServiceObject<T>()
		{
			_services.Remove(typeof(T));
		}

		public static bool WasRegistered<T>()
		{
			return _services.ContainsKey(typeof(T));
		}

		public static T Find<T>()
		{
			object service;
			return _services.TryGetValue(typeof(T), out service) ? (T)service : default(T);
		}

		#endregion
	}
}
