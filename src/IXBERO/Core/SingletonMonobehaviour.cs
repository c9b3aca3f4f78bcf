/*
 * Gives each component type derived from it one static instance. The first instance to Awake
 * claims the slot and later ones destroy their game object, while Instance falls back to a scene
 * search when the slot is empty. A subclass that overrides Awake can read _isValidNewInstance
 * after calling the base method to learn whether it survived.
 */
using UnityEngine;

namespace IXBERO.Core
{
	public abstract class SingletonMonobehaviour<T> : MonoBehaviour where T : SingletonMonobehaviour<T>
	{
		private static T _instance;

		protected bool _isValidNewInstance;

		#region Public API

		public static T Instance
		{
			get
			{
				if (_instance == null)
				{
					// The lazy lookup lets Instance work before the object's Awake has run. It
					// stays null when no such object exists, which is what IsAvailable reports.
					_instance = FindObjectOfType<T>();
				}
				return _instance;
			}
		}

		public static bool IsAvailable
		{
			get { return Instance != null; }
		}

		public static U InstanceAs<U>() where U : T
		{
			return Instance as U;
		}

		#endregion

		protected virtual void Awake()
		{
			if (_instance != null && !ReferenceEquals(_instance, this))
			{
				// A second instance (e.g. from a reloaded scene) gives way to the live one.
				_isValidNewInstance = false;
				Destroy(gameObject);
				return;
			}
			// Also reached when Instance already found this object through the search.
			_instance = (T)this;
			_isValidNewInstance = true;
		}

		protected virtual void OnDestroy()
		{
			if (ReferenceEquals(_instance, this))
			{
				// The slot is cleared only when it holds this object, so destroying a duplicate
				// does not empty it.
				_instance = null;
			}
		}
	}
}
