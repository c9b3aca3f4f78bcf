/*
 * Keeps the in-app store's product list and runs purchases through the IAP plugin. Awake loads the
 * products cached in Game storage, or parses the bundled fallback text. Start refreshes from the
 * web service when the cache is older than 12 hours: price points are parsed from a property-file
 * format, resolved against the plugin's product data, merged into StoreProducts, saved and
 * announced through ProductsChanged. Owned Google purchases are consumed by a delayed routine that
 * runs at start and on resume. While that routine runs, new purchases wait, and its consumptions
 * grant currencies only for orders it registered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using IXBERO.Core;
using IXBERO.Storage;
using IXBEROEngine;
using IXBEROEngine.Tracking;

public class CIGStore : MonoBehaviour
{
	/// <summary>
	/// This key names the store's dictionary inside Game storage.
	/// </summary>
	public const string StorageKey = "Store";
	
	public delegate void ProductsChangedHandler(List<StoreProduct> oldProducts, List<StoreProduct> newProducts);
	public event ProductsChangedHandler ProductsChanged;

	[SerializeField]
	private string _androidKey;

	[SerializeField]
	private TextAsset _androidIAPFallback;
	
	[SerializeField]
	private TextAsset _iOSIAPFallback;

	protected const string LastUpdateTimestampKey = "LastUpdateTimestamp";
	protected const string GameVersionAtLastUpdateKey = "GameVersionAtLastUpdate";
	protected const string ProductListKey = "ProductList";
	public const string CurrenciesKey = "Currencies";
	public const string SaleKey = "Sale";
	public const string HasMadePurchaseKey = "HasMadePurchase";

	/// <summary>
	/// Start compares this lifetime with LastUpdateTimestamp. An unset timestamp is
	/// DateTime.MinValue, so a first run always refreshes.
	/// </summary>
	private const int CacheLifetimeInHours = 12;

	/// <summary>
	/// Maps order id to product id for purchases this class asked Google to consume.
	/// OnPurchaseConsumed pays out only for orders found here and then removes them.
	/// </summary>
	private readonly Dictionary<string, string> _selfConsumedPurchases = new Dictionary<string, string>();

	/// <summary>
	/// Cleared when plugin init throws or billing is reported unsupported; Products then hands out
	/// an empty list.
	/// </summary>
	private bool _purchasesEnabled = true;
	/// <summary>
	/// Holds the running ConsumeProductsDelayed routine. PurchaseProduct and OnApplicationPause
	/// check it, and the routine sets it back to null after its product-data callback has run.
	/// </summary>
	private IEnumerator _consumeProductRoutine;
	private IsometricIsland _island;
	/// <summary>
	/// Holds the Game-storage dictionary for the timestamp and product list. HasMadePurchase and
	/// GameVersionAtLastUpdate live in Forever storage instead.
	/// </summary>
	private Dictionary<string, object> _state;

	private List<StoreProduct> _products;
	private DateTime _lastUpdateTimestamp;
	private bool _billingSupported;
	/// <summary>
	/// Kept so UpdateLoop can stop the fallback's retry loop once server data is in hand.
	/// </summary>
	private IEnumerator _fallbackRoutine;

	public static bool HasMadePurchase
	{
		get
		{
			Dictionary<string, object> state = Storage.Get(StorageLifecycle.Forever).Root;
			// Reads false when the key is missing.
			return state.ContainsKey(HasMadePurchaseKey) && (bool)state[HasMadePurchaseKey];
		}
	}

	private TextAsset IAPFallback { get { return _androidIAPFallback; } }
	
	public List<StoreProduct> Products
	{
		get
		{
			// A fresh empty list is returned while purchases are disabled, so changes to it never
			// reach _products.
			return _purchasesEnabled ? _products : new List<StoreProduct>();
		}
	}

	public DateTime LastUpdateTimestamp
	{
		get
		{
			return _lastUpdateTimestamp;
		}

		protected set
		{
			_lastUpdateTimestamp = value;
			// Stored as ticks; Awake turns them back into a UTC DateTime.
			_state[LastUpdateTimestampKey] = value.Ticks;
		}
	}

	public string GameVersionAtLastUpdate
	{
		get
		{
			Dictionary<string, object> state = Storage.Get(StorageLifecycle.Forever).Root;
			
			// Returns an empty string when the key is missing or its value is not a non-empty
			// string.
			if (!state.ContainsKey(GameVersionAtLastUpdateKey) || string.IsNullOrEmpty(state[GameVersionAtLastUpdateKey] as string))
			{
				return string.Empty;
			}
			
			return state[GameVersionAtLastUpdateKey] as string;
		}
	
		protected set
		{
			Dictionary<string, object> state = Storage.Get(StorageLifecycle.Forever).Root;
			state[GameVersionAtLastUpdateKey] = value;
		}
	}

	private void FireProductsChanged(List<StoreProduct> oldProducts, List<StoreProduct> newProducts)
	{
		if (ProductsChanged != null)
		{
			ProductsChanged(oldProducts, newProducts);
		}
	}
	
	#region Private methods

	private void Awake()
	{
		_island = IsometricIsland.Current(this);

		GoogleIABManager.billingNotSupportedEvent += BillingNotSupportedHandler;
		GoogleIABManager.billingSupportedEvent += BillingSupportedHandler;

		// A failed init only disables purchases; products are still loaded below.
		try
		{
			var instance = MultiIAP.Instance;
			instance.init(_androidKey);
		}
		catch (Exception e)
		{
			Debug.LogWarning(string.Format("Unable to initialize the IAP plugin: {0}", e));
			_purchasesEnabled = false;
		}

		_state = Storage.Get(StorageLifecycle.Game).GetDictionary(StorageKey);
		
		if (_state.ContainsKey(LastUpdateTimestampKey))
		{
			_lastUpdateTimestamp = new DateTime((long)_state[LastUpdateTimestampKey], DateTimeKind.Utc);
		}
		else
		{
			_lastUpdateTimestamp = DateTime.MinValue;
		}
		
		_products = new List<StoreProduct>();
		
		// Rebuilds the list cached by MergeProducts. Without a cache, the bundled text is parsed
		// and resolved against the plugin in the background.
		if (_state.ContainsKey(ProductListKey))
		{
			List<object> jProducts = (List<object>)_state[ProductListKey];
			int listSize = jProducts.Count;
			
			for (int index = 0; index < listSize; index++)
			{
				StoreProduct product = new StoreProduct((Dictionary<string, object>)jProducts[index]);
				_products.Add(product);
			}
		}
		else
		{
			UseIAPFallback();
		}
	}

	private void Start()
	{
		CIGPurchaseVerificationManager.Instance.purchaseVerifiedEvent += OnPurchaseVerified;

		// Prevents a second consume routine if one was already started.
		if (_consumeProductRoutine == null)
		{
			StartCoroutine(_consumeProductRoutine = ConsumeProductsDelayed());
		}

		GoogleIAB.setAutoVerifySignatures(true);
		
		GoogleIABManager.purchaseSucceededEvent += GooglePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += OnPurchaseConsumed;

		// If the last update was 08:00 UTC, a Start at 19:00 skips the refresh (08:00 + 12h =
		// 20:00 is not earlier), while a Start at 21:00 runs it.
		if (LastUpdateTimestamp.AddHours(CacheLifetimeInHours) < DateTime.UtcNow)
		{
			StartCoroutine(UpdateLoop());
		}
	}

	private void OnDestroy()
	{
		// Removes the handlers added in Awake and Start. The two singletons are touched only when
		// IsAvailable reports them.
		if (CIGSessionRestarter.IsAvailable)
		{
			CIGSessionRestarter.Instance.UnregisterCriticalProcess(this);
		}

		if (CIGPurchaseVerificationManager.IsAvailable)
		{
			CIGPurchaseVerificationManager.Instance.purchaseVerifiedEvent -= OnPurchaseVerified;
		}

		GoogleIABManager.billingNotSupportedEvent -= BillingNotSupportedHandler;
		GoogleIABManager.billingSupportedEvent -= BillingSupportedHandler;
		GoogleIABManager.purchaseSucceededEvent -= GooglePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseSucceededEvent -= OnPurchaseConsumed;
	}

	private void OnApplicationPause(bool pause)
	{
		// On resume from pause, restarts consumption unless it is still running.
		if (pause == false && _consumeProductRoutine == null)
		{
			StartCoroutine(_consumeProductRoutine = ConsumeProductsDelayed());
		}
	}

	/// <summary>
	/// Buys one consumable. Product data comes from the product's cache or a one-item plugin
	/// request. The plugin purchase is recorded in PurchaseDatabase on success, and the action
	/// receives success plus the order id. The store stays registered as a critical process until
	/// one of the callback paths unregisters it.
	/// </summary>
	public void PurchaseProduct(StoreProduct product, Action<bool, string> action)
	{
		// While consumption is running, the call is replayed by a coroutine that waits each frame
		// for it to finish.
		if (_consumeProductRoutine != null)
		{
			StartCoroutine(PurchaseProductAfterConsume(product, action));
			return;
		}

		// A null product reports failure with no order id.
		if (product == null)
		{
			if (action != null)
			{
				action(false, null);
			}

			return;
		}		

		OnPurchaseIntent(product);

		SingletonMonobehaviour<CIGSessionRestarter>.Instance.RegisterCriticalProcess(this);

		Action<List<IAPProduct>> iapCallback = delegate(List<IAPProduct> productList)
		{
			// Only one sku was requested, so the first entry is the product.
			if (productList != null && productList.Count > 0 && productList[0] != null)
			{
				product.CachedProduct = productList[0];

				MultiIAP.Instance.purchaseConsumableProduct(product.Identifier, delegate(bool success, string error, string orderId) 
					{
						if (success)
						{
							PurchaseDatabase.AddPurchase(orderId, product.Identifier);
						}
						
						if (!success && error != null)
						{
							Debug.LogWarningFormat("purchaseConsumableProduct failed: {0}", error);
						}
						
						if (action != null)
						{
							action(success, orderId);
						}
						
						SingletonMonobehaviour<CIGSessionRestarter>.Instance.UnregisterCriticalProcess(this);
					});
			}
			else
			{
				if (action != null)
				{
					action(false, null);
				}
				
				SingletonMonobehaviour<CIGSessionRestarter>.Instance.UnregisterCriticalProcess(this);
			}
		};

		// With cached data the callback runs at once instead of waiting on a plugin request.
		if (product.CachedProduct == null)
		{
			string[] skus = { product.Identifier };
			MultiIAP.Instance.requestProductData(skus, skus, iapCallback);
		}
		else
		{
			List<IAPProduct> productList = new List<IAPProduct>();
			productList.Add(product.CachedProduct);
			iapCallback(productList);
		}
	}

	/// <summary>
	/// Searches _products directly, so this works even while purchases are disabled, and returns
	/// the first match or null.
	/// </summary>
	public StoreProduct GetProductById(string productId)
	{
		if (this._products != null)
		{
			foreach (StoreProduct product in _products)
			{
				if (product.Identifier == productId)
				{
					return product;
				}
			}
		}
		
		return null;
	}

	/// <summary>
	/// Searches the public Products list, which is empty while purchases are disabled. It returns
	/// the first product whose identifier contains the text (case-sensitive).
	/// </summary>
	public StoreProduct GetProductByContainingString(string contains)
	{
		if (Products != null )
		{
			foreach (StoreProduct product in Products)
			{
				if(product.Identifier.Contains(contains))
				{
					return product;
				}
			}
		}

		return null;
	}

	private void UseIAPFallback()
	{
		var productList = ProcessIAPText(IAPFallback.text);
		// The routine is saved in _fallbackRoutine so UpdateLoop can stop it.
		StartCoroutine(_fallbackRoutine = ProcessMetadataLoop(productList));
	}

	private void BillingNotSupportedHandler(string error)
	{
		if (error != null)
		{
			Debug.LogWarningFormat("In app billing is not supported: {0}", error);
		}

		_purchasesEnabled = false;
	}
	
	private void BillingSupportedHandler()
	{
		_billingSupported = true;
	}

	private void GooglePurchaseSucceededEvent(GooglePurchase purchase)
	{
		// Only purchases with both an order id and a product id are recorded and sent for server
		// verification.
		if (!string.IsNullOrEmpty(purchase.orderId) && !string.IsNullOrEmpty(purchase.productId))
		{
			PurchaseDatabase.AddPurchase(purchase.orderId, purchase.productId);

			// Perform server side verification of purchase.
			CIGPurchaseVerificationManager.Instance.AddPurchase(purchase.productId, purchase.orderId, purchase.originalJson, purchase.signature);
		}
	}

	/// <summary>
	/// Fetches server price points. On failure it exits without touching the timestamp, so the next
	/// Start tries again. The timestamp is set only after ProcessMetadataLoop has merged
	/// successfully.
	/// </summary>
	private IEnumerator UpdateLoop()
	{
	    List<Dictionary<string, object>> iapMetadata = null;
		yield return StartCoroutine(RefreshPricePoints((newMetaData) => iapMetadata = newMetaData));
	    
		if (iapMetadata == null)
		{
			yield break;
		}

		if (_fallbackRoutine != null)
		{
			StopCoroutine(_fallbackRoutine);
		}

		yield return StartCoroutine(ProcessMetadataLoop(iapMetadata));
	 
	    LastUpdateTimestamp = DateTime.UtcNow;
	}

	/// <summary>
	/// Repeats the plugin lookup every 5 real seconds until MergeProducts reports success, polling
	/// each frame for the asynchronous callback. It has no retry limit.
	/// </summary>
	private IEnumerator ProcessMetadataLoop(List<Dictionary<string, object>> metadata)
	{
		bool metadataProcessed = false;

		while (!metadataProcessed)
		{
			bool finished = false;

			ProcessProductMetadata(metadata, (succes) =>
			{
				finished = true;
				metadataProcessed = succes;
			});
			
			while (!finished)
			{
				yield return null;
			}
			
			if (!metadataProcessed)
			{
				yield return new WaitForSecondsRealtime(5f);
			}
		}
	}

	#endregion

#region Price points requests (WWW)

	private IEnumerator RefreshPricePoints(Action<List<Dictionary<string, object>>> onComplete)
	{
		// Both requests are started before either is awaited, so they run at the same time.
		var request1 = CIGWebService.Instance.PricePoints();
		var request2 = CIGWebService.Instance.StarterPackPricePoints();
		
		yield return request1;
		yield return request2;

		bool success = true;
		string response = string.Empty;
		
		if (!string.IsNullOrEmpty(request1.error))
		{
			Debug.LogWarning("Server error: " + request1.error);
			success = false;
		}
		else
		{
			response += request1.text.Trim();
		}
		
		if (!string.IsNullOrEmpty(request2.error))
		{
			Debug.LogWarning("Starterpack server error: " + request2.error);
			success = false;
		}
		else
		{
			// The two bodies are joined by a newline only when the first part is non-empty. If
			// either request failed, onComplete gets null rather than partial data.
			response += (response.Length > 0 ? "\n" : string.Empty) + request2.text.Trim();
		}

		if (!success)
		{
			onComplete(null);
			yield break;
		}
		
		var pricePointList = ProcessIAPText(response);
		onComplete(pricePointList);
	}

	private List<Dictionary<string, object>> ProcessIAPText(string text)
	{
		Dictionary<string, string> items = Parser.ParsePropertyFileFormat(text);
		
		// An empty parse yields null instead of an empty list.
		if (items.Count == 0)
		{
			Debug.LogWarning("No items found.");
			return null;
		}
		
		List<Dictionary<string, object>> pricePointList = new List<Dictionary<string, object>>();
		
		string lastProductKey = null;
		ParsePricePoints(items, pricePointList, ref lastProductKey);

		return pricePointList;
	}

	/// <summary>
	/// Splits each key at its last dot, so "a.b.name" becomes product "a.b" with attribute "name".
	/// A new metadata entry starts whenever the product part differs from the previous key's
	/// product part, so a product's keys must arrive together. Keys without a dot and unknown
	/// attributes are ignored.
	/// </summary>
	private void ParsePricePoints(Dictionary<string, string> pricePoints, 
	                              List<Dictionary<string, object>> result, 
	                              ref string lastProductKey)
	{
		if (pricePoints == null)
		{
			return;
		}

		foreach (KeyValuePair<string, string> kvp in pricePoints)
		{
			int separatorIndex = kvp.Key.LastIndexOf('.');
			
			if (separatorIndex >= 0)
			{
				string productKey = kvp.Key.Substring(0, separatorIndex);
				
				string attribute = kvp.Key.Substring(separatorIndex + 1, kvp.Key.Length - separatorIndex - 1);
				
				Dictionary<string, object> productMetadata;
				
				if (!object.Equals(lastProductKey, productKey))
				{
					productMetadata = new Dictionary<string, object>();
					result.Add(productMetadata);
					
					lastProductKey = productKey;
				}
				else
				{
					productMetadata = result[result.Count - 1];
				}
									
				if (attribute.Equals("name"))
				{
					productMetadata["ProductIdentifier"] = kvp.Value;
					// The sale flag is true when the product identifier ends in ".sale".
					productMetadata[SaleKey] = kvp.Value.EndsWith(".sale");
				}
				else if (attribute.Equals("cash_value"))
				{
					decimal amount;
					
					if (decimal.TryParse(kvp.Value, out amount))
					{
						object value;
						productMetadata.TryGetValue(CurrenciesKey, out value);
						// Cash, Gold and XP add up into one Currencies value; for example,
						// cash_value 500 followed by diamonds_value 10 gives Cash 500 plus Gold
						// 10.
						productMetadata[CurrenciesKey] = new Currencies("Cash", amount) + (Currencies)value;
					}
				}
				else if (attribute.Equals("diamonds_value"))
				{
					decimal amount;
					
					if (decimal.TryParse(kvp.Value, out amount))
					{
						object value;
						productMetadata.TryGetValue(CurrenciesKey, out value);
						productMetadata[CurrenciesKey] = new Currencies("Gold", amount) + (Currencies)value;
					}
				}
				else if (attribute.Equals("dollar"))
				{
					decimal amount;
					
					if (decimal.TryParse(kvp.Value, out amount))
					{
						// Both dollar and euro write ProductPrice, so whichever key comes later
						// sets it.
						productMetadata["ProductPrice"] = amount;
						productMetadata["ProductDollarPrice"] = amount;
					}
				}
				else if (attribute.Equals("euro"))
				{
					decimal amount;
					
					if (decimal.TryParse(kvp.Value, out amount))
					{
						productMetadata["ProductPrice"] = amount;
						productMetadata["ProductEuroPrice"] = amount;
					}
				}
				else if (attribute.Equals("category"))
				{
					if (Enum.IsDefined(typeof(CIGEnums.IapCategory), kvp.Value))
					{
						productMetadata["ProductCategory"] = (int)Enum.Parse(typeof(CIGEnums.IapCategory), kvp.Value, true);
					}
					else
					{
						Debug.LogErrorFormat("Error while parsing IAPs: IAP Type {0} is not an existing category for IAP {1}", kvp.Value, productKey);
						// An unknown category is logged and stored as 0.
						productMetadata["ProductCategory"] = 0;
					}
				}
				else if (attribute.Equals("experience_value"))
				{
					decimal amount;
					
					if (decimal.TryParse(kvp.Value, out amount))
					{
						object value;
						productMetadata.TryGetValue(CurrenciesKey, out value);
						productMetadata[CurrenciesKey] = new Currencies("XP", amount) + (Currencies)value;
					}
				}
				else if (attribute.Equals("bonus_value"))
				{
					decimal amount;
					
					if (decimal.TryParse(kvp.Value, out amount))
					{
						productMetadata["ProductBonus"] = amount;
					}
				}
			}
		}
	}

#endregion

	/// <summary>
	/// First drops entries that have no ProductIdentifier, iterating backward so RemoveAt skips
	/// nothing. Because the list is changed in place, retries from ProcessMetadataLoop see the
	/// trimmed list. The remaining identifiers are then sent to the plugin, and MergeProducts'
	/// result goes to onComplete.
	/// </summary>
	private void ProcessProductMetadata(List<Dictionary<string, object>> productMetadata,
	                                     Action<bool> onComplete = null)
	{
		int productCount = productMetadata.Count;

		for (int index = productCount - 1; index >= 0; index--)
		{
			if (!productMetadata[index].ContainsKey("ProductIdentifier"))
			{
				productMetadata.RemoveAt(index);
			}
		}

		productCount = productMetadata.Count;
		
		string[] productIdentifiers = new string[productCount];
		
		for (int index = 0; index < productCount; index++)
		{
			productIdentifiers[index] = (string)productMetadata[index]["ProductIdentifier"];
		}

		// This fixed string is written to Forever storage on every attempt.
		GameVersionAtLastUpdate = "1.7.0";

	    MultiIAP.Instance.requestProductData(productIdentifiers, productIdentifiers, delegate(List<IAPProduct> iapProducts)
	    	{
				bool result = MergeProducts(productMetadata, iapProducts);

				if (onComplete != null)
				{
			   		onComplete(result);
				}
	    	});
    }

	/// <summary>
	/// Returns false only when the plugin gave no list, which makes ProcessMetadataLoop retry.
	/// Metadata is walked backward, so newProducts ends up in reverse order. Each matched plugin
	/// product is removed from iapProducts so it cannot match twice, and unmatched metadata is
	/// removed from the caller's list. Store title, description and price strings are copied into
	/// the metadata before the StoreProduct is built.
	/// </summary>
	private bool MergeProducts(List<Dictionary<string, object>> productMetadata, List<IAPProduct> iapProducts)
	{
		if (iapProducts == null)
		{
			Debug.LogWarning("List of IAP products is null, no internet connection?");
			return false;
		}
		
		List<StoreProduct> newProducts = new List<StoreProduct>();
		List<object> state = new List<object>();
		for (int index = productMetadata.Count - 1; index >= 0; index--)
		{
			Dictionary<string, object> product = productMetadata[index];

			string productId = (string)product["ProductIdentifier"];

			IAPProduct iapProduct = null;
			for (int i = 0; i < iapProducts.Count; i++)
			{
				if (productId.Equals(iapProducts[i].productId))
				{
					iapProduct = iapProducts[i];
					
					iapProducts.RemoveAt(i);

					break;
				}
			}

			if (iapProduct == null)
			{
				Debug.LogWarningFormat("Discarding product {0} because no metadata was returned", productId);
				productMetadata.RemoveAt(index);
			}
			else
			{
				product["ProductTitle"] = iapProduct.title;
				product["ProductDescription"] = iapProduct.description;
				product["ProductCurrencyCode"] = iapProduct.currencyCode;

				decimal price;
				decimal.TryParse(iapProduct.price, out price);
				product["ProductFormattedPrice"] = iapProduct.price;

				StoreProduct storeProduct = new StoreProduct(product);
				storeProduct.CachedProduct = iapProduct;
				newProducts.Add(storeProduct);

				state.Add(product);
			}
		}

		List<StoreProduct> oldProducts = _products;
		_products = newProducts;
		
		// Saving the merged dictionaries lets the next Awake rebuild the products without the
		// network.
		_state[ProductListKey] = state;

		FireProductsChanged(oldProducts, newProducts);
			
		return true;
	}

	private void OnPurchaseVerified(CIGPurchaseData purchase, bool success)
	{
		// Only a verified purchase sets the Forever purchase flag and sends tracking.
		if (success)
		{
			Dictionary<string, object> state = Storage.Get(StorageLifecycle.Forever).Root;
			state[HasMadePurchaseKey] = true;

			var product = GetProductById(purchase.sku);
			if (product != null)
			{
				Singleton<Trackers>.Instance.Track(new IAPTransaction(product, purchase.orderId));
			}
			else
			{
				Debug.LogErrorFormat("Unable to GetProductById for sku {0}.", purchase.sku);
			}
		}
	}

	private void OnPurchaseIntent(StoreProduct product)
	{
		CIGWebService.Instance.PurchaseIntent(product.Identifier);
	}

	/// <summary>
	/// Handles only consumptions that ConsumeProductsDelayed registered. It grants the product's
	/// currencies, saves all storage and shows a success popup. The order is removed from the map
	/// even when the product cannot be found.
	/// </summary>
	private void OnPurchaseConsumed(GooglePurchase purchase)
	{
		if (!string.IsNullOrEmpty(purchase.orderId) && !string.IsNullOrEmpty(purchase.productId) && _selfConsumedPurchases.ContainsKey(purchase.orderId))
		{
			StoreProduct product = GetProductById(purchase.productId);
			if (product != null)
			{
				Currencies currencies = product.GetCurrencies();
				
				_island.gameState.GiveCurrencies(currencies);
				
				Storage.SaveAll(false);
				
				SingletonMonobehaviour<PopupManager>.Instance.ShowInfoPopup(Localization.Get("build_purchase_succeeded_title"), 
				                                                            string.Format(Localization.Get("build_purchase_succeeded_message"), currencies.LocalizedString()));
	
			}
			else
			{
				Debug.LogErrorFormat("Unable to find 'self consumed purchase' product id: {0}  (order id: {1}  purchase time: {2}).", 
				                     purchase.productId, purchase.orderId, purchase.purchaseTime);
			}
			
			_selfConsumedPurchases.Remove(purchase.orderId);
		}
	}

	private IEnumerator PurchaseProductAfterConsume(StoreProduct product, Action<bool, string> action)
	{
		while (_consumeProductRoutine != null)
		{
			yield return null;
		}
		
		PurchaseProduct(product, action);
	}

	/// <summary>
	/// Waits 5 real seconds, then requests product data for all known skus. Each owned purchase
	/// whose order id is not yet in _selfConsumedPurchases is registered and consumed, so an order
	/// is handed over for consumption only once.
	/// </summary>
	private IEnumerator ConsumeProductsDelayed()
	{
		yield return new WaitForSecondsRealtime(5f);
		
		if (Products == null || Products.Count == 0)
		{
			// These early exits end the routine without clearing _consumeProductRoutine.
			yield break;
		}

		if (!_billingSupported || !_purchasesEnabled)
		{
			yield break;
		}

		string[] skus = new string[Products.Count];
		
		for (int index = 0, max = Products.Count; index < max; index++)
		{
			skus[index] = Products[index].Identifier;
		}
		
		bool completedRequest = false;
	    MultiIAP.Instance.requestProductData(skus, skus, delegate(List<IAPProduct> products)
	    	{
				if (IAP.androidPurchasedItems != null)
				{
					List <string> newSkus = new List<string>();
					foreach (GooglePurchase item in IAP.androidPurchasedItems)
					{
						if (!_selfConsumedPurchases.ContainsKey(item.orderId))
						{
							newSkus.Add(item.productId);
							
							_selfConsumedPurchases[item.orderId] = item.productId;
						}
					}

					if (newSkus.Count > 0)
					{
						GoogleIAB.consumeProducts(newSkus.ToArray());
					}
				}

				completedRequest = true;
			});

		while (!completedRequest)
		{
			yield return null;
		}

		// Clearing the field releases any purchases that PurchaseProductAfterConsume is holding
		// back.
		_consumeProductRoutine = null;
	}
}
