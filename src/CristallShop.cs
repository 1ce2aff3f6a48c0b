/*
 * Runs the in-app crystal store over the GoogleIAB plugin. Start initialises billing, and once
 * billing is reported as supported the fixed product list is queried. The returned SKUs then fill
 * in the matching buttons in the grid. Buy starts a purchase for the SKU named like the clicked
 * plate. A successful purchase is confirmed with the game server, the returned data is applied and
 * the product is consumed. The is_connection flag ties these steps together: setting it true shows
 * the loading canvas and starts a ten-second timeout, and each final event sets it false again.
 */
using UnityEngine;
using UnityEngine.UI;
using Welradex;
using System;
using System.Collections.Generic;
using XControls.Xml;

public class CristallShop : MonoBehaviour
{
	[SerializeField]
	private GameObject LoadingCanvas;
	[SerializeField]
	private Text loadingText;
    [SerializeField]
    private Image loadingBallImg;

	private string[] productIds;
	/// <summary>
	/// Filled only by a successful inventory query. Buy and purchaseSucceededEvent look SKUs up
	/// here.
	/// </summary>
	private GoogleSkuInfo[] skusList;//skus


	private float connectPlateTimer;

	/// <summary>
	/// Time.time at which the current connection began. The getter measures the timeout from it.
	/// </summary>
	private float connectionTime_Timeout;//таймаут выполнения


	private bool _is_connection = true;
    public ProgressBarExtension PremiumProgress;
    public Text PremiumLevelText;
    private bool is_connection
    {
        // Reading the flag while connecting, with products set, checks the timeout. After more
        // than 10 seconds since the last true assignment, the flag turns false and the loading
        // text is registered under connectionTimeout with GameLanguage.
        get
        {
            if(productIds != null && productIds.Length > 0 && _is_connection)
            {
                if(Time.time - connectionTime_Timeout > 10)
                {
                    //timeout
                    _is_connection = false;
                    GameLanguage.RegisterName("connectionTimeout",connectionText);
                }
            }
            return _is_connection;
        }
        set
        {
            _is_connection = value;
            // Before Start fills productIds, assignments only change the field, with no timer and
            // no loading canvas.
            if(productIds != null && productIds.Length > 0)
            {
                if(_is_connection)
                {
                    connectionTime_Timeout = Time.time;
                }
                LoadingCanvas.SetActive(value);
            }
        }
    }

	private Text connectionText
	{
		get
		{
			return loadingText;
		}
	}

	private void Start()
	{
		updatePremium();

		connectionText.text = GameLanguage.GetText("loading");
		
		productIds = new string[] { "preset2", "preset3", "preset4", "preset5", "preset6" };
		GoogleIAB.init( "YOUR_GOOGLE_PLAY_PUBLIC_KEY" );
	}

    /// <summary>
    /// Example: previous level at 100 exp, current level at 300 and an item 9 count of 250 give
    /// (250 - 100) / (300 - 100) = 0.75. Without a previous level, 50 of 100 gives 0.5. Without
    /// item 9 the bar keeps its value, and without a current level it is set to 0.
    /// </summary>
    void updatePremium()
    {
        if (TeamData.items.ContainsKey(9))
        {//пересчёт PremiumLevel,progressBar,PremiumExp
            var premiumLevel = TeamData.GetPremiumLevel();
            PremiumLevel premiumPrevLevel = null;
            float prog = 0;
            if (premiumLevel != null)
            {
                PremiumLevelText.text = premiumLevel.Level.ToString();
                premiumPrevLevel = TeamData.GetPrevPremiumLevel(premiumLevel.Id);
                float curExp = TeamData.items[9].Count;
                if (premiumPrevLevel != null)
                {
                    float levelExp = premiumLevel.PremiumExp - premiumPrevLevel.PremiumExp;
                    float curLevelExp = (curExp - premiumPrevLevel.PremiumExp);
                    prog = curLevelExp / levelExp;
                }
                else
                {
                    prog = curExp / premiumLevel.PremiumExp;
                }

            }
            PremiumProgress.Progress = prog;
        }
    }

    private void Update()
	{
		// Spins the loading image at 100 degrees per second while connecting. It reads the field,
		// not the property, so this does not run the timeout check.
		if(_is_connection)
		{
			loadingBallImg.rectTransform.Rotate(new Vector3(0f, 0f, 1f), Time.deltaTime * 100f);
		}
	}

	public void Buy(GameObject plate)
	{
		is_connection = true;
		connectionText.text = GameLanguage.GetText("loading");

		// Plates must be named after product IDs. Only the first matching SKU is bought, and its
		// price is written to analytics before the purchase starts.
		foreach(var sku in skusList)
		{
			if(sku.productId == plate.name)
			{
                Welradex.AnalyticsManager.WritePurchaseData(sku.price, sku.currencyCode, plate.name);
				GoogleIAB.purchaseProduct(sku.productId);
				break;
			}
		}
	}

	void OnEnable()
	{
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
	}
	void OnDisable()
	{
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;

		GoogleIAB.unbindService( );
	}

	/// <summary>
	/// Billing support reported after init triggers the inventory query for the fixed product IDs.
	/// </summary>
	void billingSupportedEvent()
	{
		GoogleIAB.queryInventory(productIds);
	}

	// Fired if the billing service is not supported
	void billingNotSupportedEvent( string error )
	{
		is_connection = false;
		connectionText.text = GameLanguage.GetText("failed");
	}

	// Fired when the querying of both purchases and SKUInfo has succeeded
	void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
	{
		skusList = skus.ToArray();

		//showSkusInfo
		foreach(var item in skusList)
		{
			// Buttons are found by product ID under the scroll grid. The price is appended to
			// whatever the label already holds.
			var button = transform.Find("Back/Mask/RectScroll/Grid/"+item.productId);
			if(button != null)
			{
				button.gameObject.SetActive(true);
				button.Find("Name").GetComponent<Text>().text = item.title;
				button.Find("Desc").GetComponent<Text>().text = item.description;
				var adds = button.Find("Button/Text").GetComponent<Text>();
				adds.text = adds.text +" "+ item.formatedPrice;

				if (TeamData.products.ContainsKey (item.productId)) 
				{
					int count = TeamData.products[item.productId];
					button.Find("CountText").GetComponent<Text>().text = "+"+count;
				}
			}
			else
			{
				Debug.LogError("gameobject with name '"+item.productId +"' not found");
			}
		}

		// Ends the loading state once the buttons are filled.
		is_connection = false;
	}

	// Fired when the querying of both purchases and SKUInfo has failed
	void queryInventoryFailedEvent( string error )
	{
		is_connection = false;
		connectionText.text = GameLanguage.GetText("failed");
	}

	// Fired when a purchase is successful
	void purchaseSucceededEvent(GooglePurchase purchase)
	{
		Debug.Log( "purchaseSucceededEvent: " + purchase.productId );
		var sku = Array.Find(skusList,(GoogleSkuInfo val)=>{return val.productId == purchase.productId;});
		// Sends product ID, currency, price and purchase token as one comma-separated string. The
		// invariant culture keeps the price's decimal separator a dot, so a price such as 0.99
		// cannot add an extra comma.
		ServerSide.GetServerSide().AndroidConfirmPayment(sku.productId+","+sku.currencyCode+","+sku.price.ToString(System.Globalization.CultureInfo.InvariantCulture)+","+purchase.purchaseToken,(XMLParser resp, string error)=>
		{
			if(error != null)
			{
				Debug.Log("error in purchase request "+error);
				connectionText.text = error;
			}
			else if(resp != null)
			{
					TeamData.UpdateServerData(resp);
					if(TeamData.showOffers)
					{
						// Unsubscribes the store events and unbinds billing before switching to
						// the offer screen. A later OnDisable from Unity only repeats the
						// removals, which C# ignores for delegates that are not subscribed.
						OnDisable();
						TeamData.showOffers = false;
						UIController.GetController().GotoScreenNotHidePrev(Screens.SingleOffer);
					}
				// The product is consumed only after the server has applied the purchase, so the
				// same product can be bought again. consumePurchaseSucceededEvent then clears the
				// loading state as well.
				GoogleIAB.consumeProduct(purchase.productId);

				is_connection = false;
			}
		});
        // Runs as soon as the confirmation call returns, whether or not its callback has run yet.
        updatePremium();
    }

	/// <summary>
	/// Consumes a product by ID outside the purchase flow.
	/// </summary>
	public void consume(string pID)
	{
		GoogleIAB.consumeProduct(pID);
	}

	// Fired when a purchase fails
	void purchaseFailedEvent( string error )
	{
		Debug.Log( "purchaseFailedEvent: " + error );
		// Shows the error and leaves the loading state as it is.
		connectionText.text = error;
	}

	// Fired when a consumption succeeds
	void consumePurchaseSucceededEvent( GooglePurchase purchase )
	{
		Debug.Log( "consumePurchaseSucceededEvent: " + purchase );
		is_connection = false;
	}

	// Fired when a consumption fails
	void consumePurchaseFailedEvent( string error )
	{
		Debug.Log( "consumePurchaseFailedEvent: " + error );
		connectionText.text = error;
	}
}
