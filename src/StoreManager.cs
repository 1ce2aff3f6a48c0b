/*
 * Wraps Google Play in-app billing for the game's store. On enable, the component registers itself
 * as the static Instance, builds the product ID list from TeamData's products plus ad-completion
 * IDs, subscribes to the GoogleIABManager events and starts billing. Once billing is supported,
 * the inventory is queried. The returned SKUs become the public products list. Unconsumed
 * purchases are sent through the same server confirmation as new ones; if there are none,
 * readyToPurchase fires. A confirmed purchase updates TeamData and is then consumed. Consume
 * success re-enables purchasing and raises purchaseSuccess.
 */
using Welradex;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using XControls.Xml;

public class StoreManager : MonoBehaviour
{
	/// <summary>
	/// Событие срабатываюищее в момент когда стал доступен к покупкам
	/// </summary>
	public event Action readyToPurchase;

	/// <summary>
	/// Событие срабатываюищее в момент покупки валюты
	/// </summary>
	public event Action purchaseSuccess;

	/// <summary>
	/// Событие срабатываюищее в момент когда покупка не удалась
	/// </summary>
	public event Action<string> purchaseFailed;

	/// <summary>
	/// Событие срабатываюищее в момент когда инициализация не удалась
	/// </summary>
	public event Action<string> initFailed;

	/// <summary>
	/// Флаг показывающий можно ли начать новую покупку
	/// </summary>
	[HideInInspector]
	public bool readyToNewPurchase;

	/// <summary>
	/// список продуктов которые продает магазин
	/// </summary>
	public List<Product> products;

	/// <summary>
	/// Nothing in this component reads or writes this flag.
	/// </summary>
	private bool initState = false;

	/// <summary>
	/// список продуктов которые продает магазин
	/// </summary>
	private string[] productIds;

	/// <summary>
	/// подробная информация по всем продуктам
	/// из гугл сторожа
	/// </summary>
	private GoogleSkuInfo[] skusList;

	/// <summary>
	/// экземпляр
	/// </summary>
	public static StoreManager Instance;

	private int purchaseToRestored;

	/// <summary>
	/// Получить информацию по продукту
	/// </summary>
	/// <returns>информация по продукту</returns>
	/// <param name="pId">код услуги</param>
	public Product GetProduct(string pId)
	{
		// Stays null if products has not been built yet, which happens on a successful inventory
		// query, or if no entry matches pId. Find returns the first match.
		Product product = null;
		if (products != null)
		{
			product = products.Find(val =>
				val.productId == pId
			);
		}
		return product;
	}

	/// <summary>
	/// Instance is reassigned and listeners are subscribed on every enable; OnDisable undoes both,
	/// so a disable/enable cycle does not register the handlers twice.
	/// </summary>
	private void OnEnable(){
		Instance = this;
		Init();
	}

	private void OnDisable(){
		Instance = null;
		DisableListeners();
		GoogleIAB.unbindService();
	}

	private void Init (){
		// Must run before billing starts, because billingSupportedEvent passes this array to
		// queryInventory. It is null when TeamData has no products.
		productIds = setUpProductsId();
		SetUpListeners();
		GoogleIAB.init("YOUR_GOOGLE_PLAY_LICENSE_KEY");
	}

	/// <summary>
	/// инициализировать покупку
	/// </summary>
	/// <param name="productId">код продукта</param>
	public void Buy(string productId)
	{
		// Cleared until the purchase either fails (purchaseFailedEvent) or is consumed
		// (consumePurchaseSucceededEvent).
		readyToNewPurchase = false;
		GoogleIAB.purchaseProduct(productId);
	}

	private void SetUpListeners()
	{
		Debug.Log("StoreManager SetUpListeners");
		GoogleIABManager.billingSupportedEvent += this.billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += this.billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += this.queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += this.queryInventoryFailedEvent;
		GoogleIABManager.purchaseSucceededEvent += this.purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += this.purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += this.consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += this.consumePurchaseFailedEvent;
	}


	private void DisableListeners()
	{
		// The handlers sit on static events, so they outlive this component unless they are
		// removed here.
		GoogleIABManager.billingSupportedEvent -= this.billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= this.billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= this.queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= this.queryInventoryFailedEvent;
		GoogleIABManager.purchaseSucceededEvent -= this.purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= this.purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent -= this.consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= this.consumePurchaseFailedEvent;
	}


	/// <summary>
	/// The result holds the product keys followed by the ad values. For example, products {a, b}
	/// and ads {1: c} give [a, b, c]. Ad IDs are ignored when there are no products.
	/// </summary>
	private string[] setUpProductsId (){
		if (TeamData.products != null && TeamData.products.Count > 0) {
			string[] productIds = new string[TeamData.products.Count];
			TeamData.products.Keys.CopyTo (productIds, 0);

			if (TeamData.completeAdsIds != null && TeamData.completeAdsIds.Count > 0) {
				string[] adIds = new string[TeamData.completeAdsIds.Count];
				TeamData.completeAdsIds.Values.CopyTo (adIds, 0);
				// Marks where the ad IDs start once Resize has grown the array.
				int oldSize = productIds.Length;
				Array.Resize (ref productIds, productIds.Length + adIds.Length);
				Array.ConstrainedCopy (adIds, 0, productIds, oldSize, adIds.Length);
			}

			return productIds;
		}
		return null;
	}

	private void billingSupportedEvent()
	{
		// Second step of initialisation; it runs only after billing is reported as supported.
		GoogleIAB.queryInventory (productIds);
	}

	private void billingNotSupportedEvent(string error)
	{
		Debug.Log("StoreManager billingNotSupportedEvent");
		if(initFailed != null) 
		{
			initFailed(error);
		}
	}

	private void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		Debug.Log("StoreManager queryInventorySucceededEvent, non consumed length: " + purchases.Count);
		// The products list is rebuilt on each successful query. Title takes the product ID, not
		// the SKU title. The quantity stays 0 when TeamData.products has no entry for the SKU.
		skusList = skus.ToArray();
		products = new List<Product> ();
		foreach (GoogleSkuInfo sku in skusList) {
			Product p = new Product () {
				productId = sku.productId,
				title = sku.productId,
				description = sku.description,
				formatedPrice = sku.formatedPrice,
				price = sku.price
			};

			if (TeamData.products.ContainsKey (sku.productId)) {
				p.productQuanity = TeamData.products [sku.productId];
			}
			products.Add (p);
		}
		// With pending purchases, readyToPurchase is not raised here; readyToNewPurchase becomes
		// true only once one of them is consumed.
		if (purchases != null && purchases.Count > 0) {
			restoreOldPurchase (purchases);
		} else {
			readyToNewPurchase = true;
			if (readyToPurchase != null) {
				readyToPurchase ();
			}
		}
	}

	private void restoreOldPurchase(List<GooglePurchase> purchases){
		foreach (GooglePurchase pur in purchases) {
			Debug.Log("StoreManager old purchese: " + pur.ToString ());
			sendToOurServer (pur);
		}
	}


	private void queryInventoryFailedEvent(string error)
	{
		if(initFailed != null) {
			initFailed(error);
		}
	}


	private void purchaseSucceededEvent(GooglePurchase purchase)
	{
		sendToOurServer (purchase);
	}

	private void sendToOurServer(GooglePurchase purchase){
		// A purchase counts as an ad when its product ID is among the completeAdsIds values. The
		// SKU details come from the last inventory query.
		bool isAd = (TeamData.completeAdsIds != null && TeamData.completeAdsIds.ContainsValue (purchase.productId));
		GoogleSkuInfo product = Array.Find (skusList, val =>
			        val.productId == purchase.productId
		);
		Debug.Log ("StoreManager.sendToOurServer isAd: " + isAd);
		if (!isAd) {
			// The payload is "productId,currencyCode,price,token". The price uses the invariant
			// culture, so the decimal separator is a dot on every device locale; for example, 0.99
			// never becomes "0,99".
			ServerSide.GetServerSide().AndroidConfirmPayment (
				product.productId + "," + product.currencyCode + "," + product.price.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + purchase.purchaseToken, 
				(resp, error) => {
					if(error != null) {
						Debug.Log("StoreManager, ConfirmAdPayment error: " + error);
						if(purchaseFailed != null) {
							purchaseFailed(error);
						}
					} else if (resp != null) {
						TeamData.UpdateServerData(resp);
						TeamData.WarData.UpdateFromXML (resp, false);
						// Consumption is requested only after the server returns data. An
						// unconfirmed purchase therefore stays unconsumed and comes back as a
						// pending purchase on the next inventory query.
						GoogleIAB.consumeProduct(purchase.productId);
						AnalyticsManager.WritePurchaseData (product.price, product.currencyCode, product.productId);
					}
				}
			);
		} else {
			// The first field sent is the ad's integer key, found by reverse lookup of its value.
			// The first match wins.
			string adId = string.Empty;
			foreach (KeyValuePair<int, string> ad in TeamData.completeAdsIds) {
				if (ad.Value.Equals(product.productId)) {
					adId = ad.Key.ToString();
					break;
				}
			}

			ServerSide.GetServerSide().AndroidConfirmAdPayment (
				adId+ "," + product.currencyCode + "," + product.price.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + purchase.purchaseToken, 
				(resp, error) => {
					if(error != null) {
						Debug.Log("StoreManager, AndroidConfirmPayment error: " + error);
						if(purchaseFailed != null) {
							purchaseFailed(error);
						}
					} else if (resp != null) {
						// Unlike the product branch, ad confirmations do not update WarData.
						TeamData.UpdateServerData(resp);
						GoogleIAB.consumeProduct(purchase.productId);
						AnalyticsManager.WritePurchaseData (product.price, product.currencyCode, product.productId);
					}
				}
			);
		}
	}


	private void purchaseFailedEvent(string error)
	{
		Debug.Log("StoreManager, purchaseFailedEvent " + error);
		// A failed purchase leaves nothing to consume, so purchasing is re-enabled at once.
		readyToNewPurchase = true;
		if(purchaseFailed != null) {
			purchaseFailed(error);
		}
	}

	private void consumePurchaseSucceededEvent(GooglePurchase purchase)
	{
		Debug.Log("StoreManager consumePurchaseSucceededEvent: " + purchase);
		// This ends the purchase cycle for both new and restored purchases.
		readyToNewPurchase = true;
		if(purchaseSuccess != null) {
			purchaseSuccess ();
		}
	}


	private void consumePurchaseFailedEvent(string error)
	{
		// Only logged; readyToNewPurchase stays false and no event is raised.
		Debug.Log("StoreManager consumePurchaseFailedEvent: " + error);
	}

	/// <summary>
	/// Store item built from one SKU. productQuanity comes from TeamData.products for the same ID.
	/// </summary>
	public class Product
	{
		public string productId;
		public string title;
		public string description;
		public string formatedPrice;
		public int productQuanity;
		public float price;
		
		public override string ToString() {
			return string.Format ("[Product productId: {0}, title: {1}, description: {2}, formatedPrice: {3}, productQuanity: {4}, price: {5} ]", 
			                      productId, title, description, formatedPrice, productQuanity, price);
		}
	} 
}
