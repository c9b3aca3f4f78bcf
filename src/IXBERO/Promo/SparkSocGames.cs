using System;
using System.Collections;
using System.Collections.Generic;
using IXBEROEngine;
using UnityEngine;

namespace IXBERO.Promo
{
	/// <summary>
	/// The list of the maker's other games, read from the promo server (promo_games.properties
	/// under CIGWebService.ServerBaseUrl: &lt;id&gt;.name, &lt;id&gt;.bundle, &lt;id&gt;.image).
	/// </summary>
	public class SparkSocGames : MonoBehaviour
	{
		private const string GamesFile = "promo_games.properties";

		private string _appId;
		private Action<string> _openAppInStore;
		private Func<string, bool> _isAppInstalled;
		private SparkSocGame[] _games;
		private int _nextPromoIndex;

		#region Public API

		public void Initialise(string appId, Action<string> openAppInStore, Func<string, bool> isAppInstalled)
		{
			_appId = appId;
			_openAppInStore = openAppInStore;
			_isAppInstalled = isAppInstalled;
		}

		/// <summary>
		/// Calls back with the next game that is not installed, its image loaded; null when there
		/// is none. Successive calls go round the list.
		/// </summary>
		public void GetPromoItem(Action<SparkSocGame> callback)
		{
			StartCoroutine(GetPromoItemRoutine(callback));
		}

		/// <summary>
		/// Calls back with every game of the list (installed ones too); forceReload reads the
		/// server again, withImages loads each game's image first.
		/// </summary>
		public void GetMoreGamesList(bool forceReload, Action<SparkSocGame[]> callback, bool withImages)
		{
			StartCoroutine(GetMoreGamesListRoutine(forceReload, callback, withImages));
		}

		#endregion

		private IEnumerator GetPromoItemRoutine(Action<SparkSocGame> callback)
		{
			yield return StartCoroutine(LoadGames(false));
			SparkSocGame promo = null;
			for (int i = 0; i < _games.Length && promo == null; i++)
			{
				int index = (_nextPromoIndex + i) % _games.Length;
				if (!_games[index].IsInstalled)
				{
					promo = _games[index];
					_nextPromoIndex = index + 1;
				}
			}
			if (promo != null)
			{
				yield return StartCoroutine(promo.LoadImage());
			}
			callback(promo);
		}

		private IEnumerator GetMoreGamesListRoutine(bool forceReload, Action<SparkSocGame[]> callback, bool withImages)
		{
			yield return StartCoroutine(LoadGames(forceReload));
			if (withImages)
			{
				foreach (SparkSocGame game in _games)
				{
					yield return StartCoroutine(game.LoadImage());
				}
			}
			callback(_games);
		}

		private IEnumerator LoadGames(bool forceReload)
		{
			if (_games != null && !forceReload)
			{
				yield break;
			}
			WWW request = new WWW(CIGWebService.ServerBaseUrl + GamesFile);
			yield return request;
			List<SparkSocGame> games = new List<SparkSocGame>();
			if (!string.IsNullOrEmpty(request.error))
			{
				Debug.LogWarning("Promo server error: " + request.error);
				_games = games.ToArray();
				yield break;
			}
			// Keys are "<id>.<attribute>", one game's lines together.
			Dictionary<string, Dictionary<string, string>> byId = new Dictionary<string, Dictionary<string, string>>();
			foreach (KeyValuePair<string, string> pair in Parser.ParsePropertyFileFormat(request.text))
			{
				int separator = pair.Key.LastIndexOf('.');
				if (separator > 0)
				{
					string id = pair.Key.Substring(0, separator);
					if (!byId.ContainsKey(id))
					{
						byId[id] = new Dictionary<string, string>();
					}
					byId[id][pair.Key.Substring(separator + 1)] = pair.Value;
				}
			}
			foreach (Dictionary<string, string> attributes in byId.Values)
			{
				string name, bundle, image;
				attributes.TryGetValue("name", out name);
				attributes.TryGetValue("bundle", out bundle);
				attributes.TryGetValue("image", out image);
				if (bundle != null && bundle != _appId)
				{
					string imageUrl = string.IsNullOrEmpty(image) ? null : CIGWebService.ServerBaseUrl + image;
					games.Add(new SparkSocGame(name ?? bundle, bundle, imageUrl, _openAppInStore, _isAppInstalled));
				}
			}
			_games = games.ToArray();
		}
	}
}
