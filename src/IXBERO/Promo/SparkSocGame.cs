/*
 * Holds one promoted game's name, bundle id and image URL, and hands install checks and store
 * opening to the delegates its creator passes in, each called with BundleId. The image is fetched
 * only when a caller runs the LoadImage coroutine, for example with StartCoroutine.
 */
using System;
using System.Collections;
using UnityEngine;

namespace IXBERO.Promo
{
	/// <summary>
	/// One of the maker's other games, from the promo server's list.
	/// </summary>
	public class SparkSocGame
	{
		private readonly Action<string> _openAppInStore;
		private readonly Func<string, bool> _isAppInstalled;
		private readonly string _imageUrl;

		public SparkSocGame(string name, string bundleId, string imageUrl, Action<string> openAppInStore, Func<string, bool> isAppInstalled)
		{
			Name = name;
			BundleId = bundleId;
			_imageUrl = imageUrl;
			_openAppInStore = openAppInStore;
			_isAppInstalled = isAppInstalled;
		}

		#region Public API

		public string Name { get; private set; }

		public string BundleId { get; private set; }

		/// <summary>
		/// Null until loaded, or when the game has no image.
		/// </summary>
		public Texture PromoImage { get; private set; }

		public bool IsInstalled
		{
			// Calls the delegate on every read, so the answer follows the device at the time of
			// the check.
			get { return _isAppInstalled(BundleId); }
		}

		public void OpenInAppStore()
		{
			_openAppInStore(BundleId);
		}

		#endregion

		public IEnumerator LoadImage()
		{
			// Leaves at once when an image is already loaded or there is no URL, so repeated calls
			// download it only once. A failed download leaves PromoImage null, so the next call
			// tries again.
			if (PromoImage != null || string.IsNullOrEmpty(_imageUrl))
			{
				yield break;
			}
			WWW request = new WWW(_imageUrl);
			yield return request;
			if (string.IsNullOrEmpty(request.error))
			{
				PromoImage = request.texture;
			}
			else
			{
				Debug.LogWarning("Promo image " + _imageUrl + ": " + request.error);
			}
		}
	}
}
