/*
 * Fetches plain property files from a server folder. A coroutine started in Start downloads
 * api.properties; on success it replaces the key/value table and the cost multipliers and raises
 * PullRequestCompleted, then waits the interval and repeats for as long as the object lives. Price
 * point requests are returned as WWW requests for the caller to wait on. Redeeming a code
 * downloads the codes file, reads the code's cash and diamonds values, and records the code in
 * Forever storage so that it pays out once. Every URL is ServerBaseUrl followed by a file name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using IXBERO.Core;
using IXBERO.Storage;
using IXBEROEngine;

/// <summary>
/// The game server's client: pulls the API properties on start and then periodically, and hands
/// out the price point requests. The server is a folder of plain files under ServerBaseUrl.
/// </summary>
public class CIGWebService : SingletonMonobehaviour<CIGWebService>
{
	/// <summary>
	/// Both multipliers start at 1, and a new object replaces the old one on every successful pull,
	/// so a key missing from the file falls back to 1 rather than keeping an earlier value.
	/// </summary>
	public class WebServiceMultipliers
	{
		public decimal CommunityBuildingCostCashMultiplier = 1m;
		public decimal CommunityBuildingCostGoldMultiplier = 1m;
	}

	public delegate void PullRequestCompletedHandler();
	public event PullRequestCompletedHandler PullRequestCompleted;

	private const string PullFile = "api.properties";
	private const string PricePointsFile = "pricepoints.properties";
	private const string StarterPackPricePointsFile = "starterpack_pricepoints.properties";
	private const string RedeemCodesFile = "redeemcodes.properties";
	private const string RedeemedCodesKey = "RedeemedCodes";

	[SerializeField]
	private float _pullIntervalSeconds = 600f;

	/// <summary>
	/// Static, so the resolved base URL is shared by every instance. It may be stored without a
	/// trailing slash, which the getter adds.
	/// </summary>
	private static string _serverBaseUrl;
	private Dictionary<string, string> _properties = new Dictionary<string, string>();
	private WebServiceMultipliers _multipliers = new WebServiceMultipliers();

	#region Public API

	/// <summary>
	/// Setting: env GAME_SERVER_URL, else the Server folder copied beside the program.
	/// </summary>
	public static string ServerBaseUrl
	{
		get
		{
			if (string.IsNullOrEmpty(_serverBaseUrl))
			{
				string env = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
				// Without the variable, the Server folder beside the program becomes a file URI
				// that ends in a slash, so file names can be appended directly.
				_serverBaseUrl = string.IsNullOrEmpty(env) ? new Uri(Path.Combine(AppContext.BaseDirectory, "Server") + Path.DirectorySeparatorChar).AbsoluteUri : env;
			}
			return _serverBaseUrl.EndsWith("/") ? _serverBaseUrl : _serverBaseUrl + "/";
		}
		set { _serverBaseUrl = value; }
	}

	public WebServiceMultipliers Multipliers
	{
		get { return _multipliers; }
	}

	/// <summary>
	/// Returns null before the first successful pull or for a key the last file lacked. Values are
	/// the raw strings from the file.
	/// </summary>
	public string GetApiProperty(string key)
	{
		string value;
		return _properties.TryGetValue(key, out value) ? value : null;
	}

	public WWW PricePoints()
	{
		return new WWW(ServerBaseUrl + PricePointsFile);
	}

	public WWW StarterPackPricePoints()
	{
		return new WWW(ServerBaseUrl + StarterPackPricePointsFile);
	}

	public void PurchaseIntent(string productId)
	{
		Debug.Log("PurchaseIntent: " + productId);
	}

	/// <summary>
	/// Calls done with the code's currencies, once per code; null for an unknown or used code.
	/// </summary>
	public void RedeemCode(string code, Action<Currencies> done)
	{
		// Trimming and upper-casing make " abc " and "ABC" the same code for both the file lookup
		// and the used list.
		StartCoroutine(RedeemRoutine(code.Trim().ToUpperInvariant(), done));
	}

	#endregion

	private void Start()
	{
		StartCoroutine(PullLoop());
	}

	private IEnumerator PullLoop()
	{
		while (true)
		{
			WWW request = new WWW(ServerBaseUrl + PullFile);
			yield return request;
			// After a failed download the previous properties and multipliers stay in effect and
			// no event fires. The loop still waits and tries again.
			if (string.IsNullOrEmpty(request.error))
			{
				_properties = Parser.ParsePropertyFileFormat(request.text);
				// A new object is built rather than the old one changed, so a caller holding the
				// earlier Multipliers reference keeps the values it had.
				_multipliers = new WebServiceMultipliers();
				_multipliers.CommunityBuildingCostCashMultiplier = GetDecimal("community_building_cost_cash_multiplier", 1m);
				_multipliers.CommunityBuildingCostGoldMultiplier = GetDecimal("community_building_cost_gold_multiplier", 1m);
				FirePullRequestCompleted();
			}
			else
			{
				Debug.LogWarning("Pull request failed: " + request.error);
			}
			// A realtime wait, so the interval is not stretched or shrunk by Time.timeScale.
			yield return new WaitForSecondsRealtime(_pullIntervalSeconds);
		}
	}

	private IEnumerator RedeemRoutine(string code, Action<Currencies> done)
	{
		WWW request = new WWW(ServerBaseUrl + RedeemCodesFile);
		yield return request;
		// The used-codes list comes from Forever storage. When the list is absent a new one is
		// made, and it is written back only once a reward exists.
		Dictionary<string, object> root = Storage.Get(StorageLifecycle.Forever).Root;
		object usedObject;
		List<object> used = root.TryGetValue(RedeemedCodesKey, out usedObject) ? (List<object>)usedObject : new List<object>();
		Currencies reward = null;
		// A failed download and an already used code both end with done(null).
		if (string.IsNullOrEmpty(request.error) && !used.Contains(code))
		{
			Dictionary<string, string> codes = Parser.ParsePropertyFileFormat(request.text);
			decimal amount;
			if (TryGetDecimal(codes, code + ".cash_value", out amount))
			{
				reward = new Currencies("Cash", amount);
			}
			if (TryGetDecimal(codes, code + ".diamonds_value", out amount))
			{
				// Gold is combined with the cash reward from the step above, which is still null
				// when the file has no cash_value for this code.
				reward = new Currencies("Gold", amount) + reward;
			}
			if (reward != null)
			{
				// Only a code that paid something is recorded. A code listed with neither value
				// stays unused.
				used.Add(code);
				root[RedeemedCodesKey] = used;
			}
		}
		done(reward);
	}

	private decimal GetDecimal(string key, decimal defaultValue)
	{
		decimal value;
		return TryGetDecimal(_properties, key, out value) ? value : defaultValue;
	}

	private static bool TryGetDecimal(Dictionary<string, string> items, string key, out decimal value)
	{
		string text;
		value = 0m;
		// Invariant culture makes "1.5" read as one and a half whatever the device locale. A
		// missing key or a bad number gives false with value 0.
		return items.TryGetValue(key, out text) && decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out value);
	}

	private void FirePullRequestCompleted()
	{
		if (PullRequestCompleted != null)
		{
			PullRequestCompleted();
		}
	}
}
