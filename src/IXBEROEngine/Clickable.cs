using System;
using UnityEngine;

namespace IXBEROEngine
{
	/// <summary>
	/// Raises OnClickEvent with its gameObject when the object is tapped.
	/// </summary>
	public class Clickable : MonoBehaviour
	{
		public event Action<GameObject> OnClickEvent;

		private void FireClickEvent()
		{
			if (OnClickEvent != null)
			{
				OnClickEvent(gameObject);
			}
		}

		private void OnMouseUpAsButton()
		{
			FireClickEvent();
		}
	}
}
