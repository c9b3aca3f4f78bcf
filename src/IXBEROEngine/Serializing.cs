using System;
using System.Collections.Generic;
using System.Reflection;
using IXBERO.Storage;
using UnityEngine;

namespace IXBEROEngine
{
	/// <summary>
	/// Keeps its object's values in Game storage under its key (the object's name unless set).
	/// On Start it sends OnDeserialize(values) and then OnDeserialized() to the object's
	/// components, with an empty dictionary when nothing was saved. Serialize sends
	/// OnSerialize(values) and stores what they filled in.
	/// </summary>
	public class Serializing : MonoBehaviour
	{
		private const string StorageKey = "Serializing";

		[SerializeField]
		private string _key;

		private bool _loading;

		private bool _serializeAfterLoading;

		private string Key
		{
			get { return string.IsNullOrEmpty(_key) ? gameObject.name : _key; }
		}

		private void Start()
		{
			object stored;
			Dictionary<string, object> values = Storage.Get(StorageLifecycle.Game).GetDictionary(StorageKey).TryGetValue(Key, out stored)
				? (Dictionary<string, object>)stored
				: new Dictionary<string, object>();
			_loading = true;
			Send("OnDeserialize", values);
			Send("OnDeserialized");
			_loading = false;
			if (_serializeAfterLoading)
			{
				Serialize();
			}
		}

		#region Public API

		/// <summary>Asked for while loading, it runs once OnDeserialized is done.</summary>
		public void Serialize()
		{
			if (_loading)
			{
				_serializeAfterLoading = true;
				return;
			}
			Dictionary<string, object> values = new Dictionary<string, object>();
			Send("OnSerialize", values);
			Storage.Get(StorageLifecycle.Game).GetDictionary(StorageKey)[Key] = values;
		}

		#endregion

		private void Send(string methodName, params object[] arguments)
		{
			Type[] types = Array.ConvertAll(arguments, argument => argument.GetType());
			foreach (MonoBehaviour component in gameObject.GetComponents<MonoBehaviour>())
			{
				for (Type type = component.GetType(); type != null; type = type.BaseType)
				{
					MethodInfo method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, types, null);
					if (method != null)
					{
						method.Invoke(component, arguments);
						break;
					}
				}
			}
		}
	}
}
