// Plain stand-in of the Google Play in-app billing plugin: it answers unpaid, and only a test's own call makes a purchase succeed.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class GooglePurchase
{
	public string productId;
	public string purchaseToken;

	public override string ToString()
	{
		return string.Format("[GooglePurchase productId: {0}, purchaseToken: {1}]", productId, purchaseToken);
	}
}

public class GoogleSkuInfo
{
	public string productId;
	public string title;
	public string description;
	public float price;
	public string formatedPrice;
	public string currencyCode;
}

public static class GoogleIAB
{
	public static void init(string publicKey)
	{
		Debug.Log("GoogleIAB.init");
		GoogleIABManager.Get().Post(GoogleIABManager.RaiseBillingSupported);
	}

	public static void unbindService()
	{
		Debug.Log("GoogleIAB.unbindService");
	}

	/// <summary>
	/// Lists a sku info for each requested id (no store here, so the price is 0 unless a test set
	/// one) and the purchases still owned, which only TestCompleteNextPurchase can make.
	/// </summary>
	public static void queryInventory(string[] skus)
	{
		Debug.Log("GoogleIAB.queryInventory: " + (skus == null ? "null" : string.Join(",", skus)));
		GoogleIABManager manager = GoogleIABManager.Get();
		List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
		foreach (string sku in skus ?? new string[0])
		{
			float price;
			manager.prices.TryGetValue(sku, out price);
			infos.Add(new GoogleSkuInfo {
				productId = sku,
				title = sku,
				description = string.Empty,
				price = price,
				formatedPrice = price.ToString("0.00", CultureInfo.InvariantCulture) + " USD",
				currencyCode = "USD"
			});
		}
		List<GooglePurchase> purchases = new List<GooglePurchase>(manager.owned);
		manager.Post(() => GoogleIABManager.RaiseQueryInventorySucceeded(purchases, infos));
	}

	/// <summary>
	/// Unpaid: fails unless a test has called TestCompleteNextPurchase before.
	/// </summary>
	public static void purchaseProduct(string sku)
	{
		Debug.Log("GoogleIAB.purchaseProduct: " + sku);
		GoogleIABManager manager = GoogleIABManager.Get();
		if (manager.testPurchaseToken == null)
		{
			manager.Post(() => GoogleIABManager.RaisePurchaseFailed("Purchase of " + sku + " was not paid"));
			return;
		}
		GooglePurchase purchase = new GooglePurchase { productId = sku, purchaseToken = manager.testPurchaseToken };
		manager.testPurchaseToken = null;
		manager.owned.Add(purchase);
		manager.Post(() => GoogleIABManager.RaisePurchaseSucceeded(purchase));
	}

	public static void consumeProduct(string sku)
	{
		Debug.Log("GoogleIAB.consumeProduct: " + sku);
		GoogleIABManager manager = GoogleIABManager.Get();
		GooglePurchase purchase = manager.owned.Find(p => p.productId == sku);
		if (purchase == null)
		{
			manager.Post(() => GoogleIABManager.RaiseConsumePurchaseFailed("No owned purchase of " + sku));
			return;
		}
		manager.owned.Remove(purchase);
		manager.Post(() => GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase));
	}

	/// <summary>
	/// For tests only: the next purchaseProduct call succeeds with this token. Nothing in the game calls it.
	/// </summary>
	public static void TestCompleteNextPurchase(string purchaseToken)
	{
		GoogleIABManager.Get().testPurchaseToken = purchaseToken;
	}

	/// <summary>
	/// For tests only: the store's price of a sku, as its listing would give it.
	/// </summary>
	public static void TestSetPrice(string sku, float price)
	{
		GoogleIABManager.Get().prices[sku] = price;
	}
}

/// <summary>
/// Raises the billing events on a later frame, as the plugin's callbacks arrive. Its state (owned
/// purchases, the test's pending purchase) goes with its object, so EngineHost.Reset clears it.
/// </summary>
public class GoogleIABManager : MonoBehaviour
{
	public static event Action billingSupportedEvent;
#pragma warning disable 0067 // subscribed to by the game; the stand-in always supports billing and lists the inventory
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
#pragma warning restore 0067
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	static GoogleIABManager instance;

	internal List<GooglePurchase> owned = new List<GooglePurchase>();
	internal string testPurchaseToken;
	internal Dictionary<string, float> prices = new Dictionary<string, float>();
	List<Action> pending = new List<Action>();

	internal static GoogleIABManager Get()
	{
		if (instance == null)
		{
			GameObject go = new GameObject("GoogleIABManager");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<GoogleIABManager>();
		}
		return instance;
	}

	internal void Post(Action callback)
	{
		pending.Add(callback);
	}

	void Update()
	{
		List<Action> due = pending;
		pending = new List<Action>();
		foreach (Action callback in due)
			callback();
	}

	internal static void RaiseBillingSupported()
	{
		Debug.Log("GoogleIABManager billingSupportedEvent");
		if (billingSupportedEvent != null)
			billingSupportedEvent();
	}

	internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		Debug.Log("GoogleIABManager queryInventorySucceededEvent: " + skus.Count + " skus, " + purchases.Count + " purchases");
		if (queryInventorySucceededEvent != null)
			queryInventorySucceededEvent(purchases, skus);
	}

	internal static void RaisePurchaseSucceeded(GooglePurchase purchase)
	{
		Debug.Log("GoogleIABManager purchaseSucceededEvent: " + purchase);
		if (purchaseSucceededEvent != null)
			purchaseSucceededEvent(purchase);
	}

	internal static void RaisePurchaseFailed(string error)
	{
		Debug.Log("GoogleIABManager purchaseFailedEvent: " + error);
		if (purchaseFailedEvent != null)
			purchaseFailedEvent(error);
	}

	internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase)
	{
		Debug.Log("GoogleIABManager consumePurchaseSucceededEvent: " + purchase);
		if (consumePurchaseSucceededEvent != null)
			consumePurchaseSucceededEvent(purchase);
	}

	internal static void RaiseConsumePurchaseFailed(string error)
	{
		Debug.Log("GoogleIABManager consumePurchaseFailedEvent: " + error);
		if (consumePurchaseFailedEvent != null)
			consumePurchaseFailedEvent(error);
	}
}
