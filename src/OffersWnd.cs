/*
 * Loads the offer list, prices it through Google Play billing and runs the purchase flow for one
 * offer. In normal view Start fetches offers from the server and parses them, while single view
 * reuses the offers cached in TeamData. Either way GetProductInfo starts billing,
 * billingSupportedEvent queries the SKUs, and queryInventorySucceededEvent writes prices into the
 * offers and calls finish to build the rows. A purchase goes from buy to purchaseSucceededEvent,
 * which confirms with the server, consumes the product and drops the offer.
 * consumePurchaseSucceededEvent then rebuilds the list and navigates back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OffersWnd : MonoBehaviour {
    
    public GameObject offersScroller;
    public GameObject offersContainer;
    public GameObject offerPrefab;

    public Text connectionText;
    public GameObject loadingView;
    public Image loadingBall;
    public GameObject BtnBack;
    public GameObject BG;

    [HideInInspector]
    public OffersWnd Instance;
    /// <summary>
    /// In single view the back button and background stay hidden until pricing succeeds, and on
    /// failure the window destroys itself.
    /// </summary>
    public bool singleView = false;

    private List<string> productIds = new List<string>();
    private List<OfferItem> offerItems;

    /// <summary>
    /// Holds Time.time from when billing started; finish(true) resets it to 0, which also stops the
    /// timeout check in Update.
    /// </summary>
    private float connectionTime_Timeout;
    private bool inConnection;

    private OfferItem currentOffer = null;

    /// <summary>
    /// Filled by the inventory query; buy and purchaseSucceededEvent look up SKU price and currency
    /// here, so they rely on that query having succeeded.
    /// </summary>
    private GoogleSkuInfo[] skusList;

    void Start() {
        if (singleView == false) {
            GetOffers();            
        } else {
             productIds = new List<string>();
            if (TeamData.newOfferItems != null && TeamData.newOfferItems.Count > 0) {
                offerItems = TeamData.newOfferItems;
                BtnBack.SetActive(false);
                BG.SetActive(false);
                GetProductInfo();
            } else {
                // With no cached offers there is nothing to show, so the window is left straight
                // away.
                UIController.GetController().Back();
            }
        }
    }

    private void fillProductList() {
        productIds.Clear();
        foreach (var offerItem in offerItems) {
            productIds.Add(offerItem.productCode);
        }
    }

    void GetOffers() {        
        ServerSide.GetServerSide().Offers_GetOffers((resp,error) => {
            if (error != null) {
                Debug.Log("error " + error);
            } else if (resp != null) {
                ParceXML(resp);
                GetProductInfo();
            }
        });
    }

    private void ParceXML(XControls.Xml.XMLParser parser)
    {
       
        offerItems = new List<OfferItem>();
        if (parser.MainNode["Ads"] != null)
        {
            foreach (XControls.Xml.XmlParserNode itemNode in parser.MainNode["Ads"])
            {
                offerItems.Add(new OfferItem(itemNode));
                // Maps each ad Id to its product code; a repeated Id overwrites the earlier entry.
                TeamData.completeAdsIds[itemNode.GetInnerTextValue<int>("Id")] = itemNode.GetValue<string>("ProductCode");
            }
        }
        // Published so OffersButton and single-view windows can reuse the parsed list.
        TeamData.newOfferItems = offerItems;
    }

    private void RefreshList() {
        if (offerItems == null) return;
        // Counts down from the last child and stops at index 1, so the first child stays while
        // every later child is destroyed before the rows are rebuilt.
        for (int i = offersContainer.transform.childCount - 1; i > 0; i--)
            Destroy(offersContainer.transform.GetChild(i).gameObject);

        foreach (var offerItem in offerItems) {
            GameObject go = Instantiate(offerPrefab);
            OffersWndOfferRenderer renderer = go.GetComponent<OffersWndOfferRenderer>();
            renderer.Offer = offerItem;
            renderer.offerWnd = this;
            go.transform.SetParent(offersContainer.transform, false);
        }
    }

    private void GetProductInfo() {
        fillProductList();
        // With no product codes billing is never started, so no billing event arrives to call
        // finish.
        if (productIds != null && productIds.Count > 0) {
            GoogleIAB.init("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
            connectionTime_Timeout = Time.time;
            inConnection = true;
        }
    }

    private void finish(bool isSuccess) {
        if (isSuccess) {
            offersScroller.SetActive(true);
            loadingView.SetActive(false);
            RefreshList();
            connectionTime_Timeout = 0;

            if (singleView == true)
            {
                BtnBack.SetActive(true);
                BG.SetActive(true);
                var canvas = GetComponent<Canvas>();
                canvas.sortingOrder = 11;
            }
            
        } else {
            connectionText.text = (string)GameLanguage.GetText("failed");
            if (singleView == true)
            {
                Destroy(gameObject);
            }

        }
        inConnection = false;
    }

	

    // Update is called once per frame
    void Update() {
        //connection
        if (inConnection && connectionTime_Timeout > 0 && Time.time - connectionTime_Timeout > 10f) {
            // Timeout example: billing started at Time.time 5.0, so at 15.1 the 10.1 s gap exceeds
            // 10 and the load fails with the timeout text.
            GameLanguage.RegisterName("connectionTimeout", connectionText);
            finish(false);
        } else {
            // While waiting, spins the loading ball at 100 degrees per second.
            loadingBall.rectTransform.Rotate(new Vector3(0, 0, 1), Time.deltaTime * 100);
        }

    }

    public void buy(OfferItem offerItem) {
        loadingView.SetActive(true);
        inConnection = true;
        connectionText.text = string.Empty;

        currentOffer = offerItem;

        // Analytics gets the first SKU that matches the offer's product code; with no match
        // nothing is recorded, but the purchase still starts.
        foreach (var skuInfo in skusList) {
            if (skuInfo.productId == offerItem.productCode) {
               Welradex.AnalyticsManager.WritePurchaseData(skuInfo.price, skuInfo.currencyCode, skuInfo.productId);
               break;             
            }
        }

        GoogleIAB.purchaseProduct(offerItem.productCode);
    }

    void OnEnable() {
        // Handlers are attached in OnEnable, which runs before Start, so they are in place before
        // GetProductInfo initialises billing.
        GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;

    }

    void OnDisable() {
        GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
        GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
        // Releases the billing service whenever the window is disabled.
        GoogleIAB.unbindService();
    }

    //BILLING SUPPORTED
    void billingSupportedEvent() {
        GoogleIAB.queryInventory(productIds.ToArray());
    }

    //NOT_SUPPORTED
    void billingNotSupportedEvent(string error) {
        inConnection = false;
        connectionText.text = (string)GameLanguage.GetText("failed");
    }

    //QUERY INVENTORY
    void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) {
        skusList = skus.ToArray();

        foreach (GoogleSkuInfo sku in skus) {
            foreach (var items in offerItems) {
                if (items.productCode.Equals(sku.productId)) {
                    var discountPrice = sku.price;
                    items.priceText = sku.formatedPrice;
                    // The undiscounted price is rebuilt from the sale price: a price of 6 with
                    // discount 0.25 gives 6 / 0.75 = 8, shown as "8".
                    items.discountText = Math.Round(discountPrice / (1 - items.discount)).ToString();
                }
            }
        }
        finish(true);
    }

    void queryInventoryFailedEvent(string error) {
        inConnection = false;
        connectionText.text = (string)GameLanguage.GetText("failed");
    }

    void purchaseSucceededEvent(GooglePurchase purchase) {
        Debug.Log("purchaseSucceededEvent: " + purchase.productId);

        // Finds the SKU of the purchased product so its price and currency can be sent.
        var curSkuInfo = Array.Find(skusList, (GoogleSkuInfo val) => { return val.productId == purchase.productId; });
        
        // The payload is productId, currencyCode, price and purchase token joined by commas, with
        // the price in invariant culture so its decimal separator is a dot, e.g. 4.99.
        ServerSide.GetServerSide().AndroidConfirmPayment(curSkuInfo.productId + "," + curSkuInfo.currencyCode + "," + curSkuInfo.price.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + purchase.purchaseToken,
            (resp, error) => {
                if (error != null) {
                    Debug.Log("error in purchase request " + error);
                    connectionText.text = error;
                } else if (resp != null) {
                    TeamData.UpdateServerData(resp);
                    // The product is consumed only after the server accepted the payment, and the
                    // bought offer is removed by the id of the offer stored in buy.
                    GoogleIAB.consumeProduct(purchase.productId);

                    offerItems.RemoveAll(i => { return i.id == currentOffer.id; });
                }
            });
    }

    public void consume(string pID) {
        GoogleIAB.consumeProduct(pID);
    }

    void purchaseFailedEvent(string error) {
        Debug.Log("purchaseFailedEvent: " + error);
        connectionText.text = error;
    }

    //CONSUMING
    void consumePurchaseSucceededEvent(GooglePurchase purchase) {
        Debug.Log("consumePurchaseSucceededEvent: " + purchase);

        RefreshList();
        // After the rebuild the window navigates back, and finish(true) hides the loading view and
        // clears the timeout.
        UIController.GetController().Back();
        finish(true);
        currentOffer = null;
    }

    void consumePurchaseFailedEvent(string error) {
        Debug.Log("consumePurchaseFailedEvent: " + error);
        connectionText.text = error;
    }
}
