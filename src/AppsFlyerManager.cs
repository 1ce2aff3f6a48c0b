/*
 * Sends app launches and purchases to AppsFlyer; the generic event overloads do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class AppsFlyerManager : IAnalyticSystem
{
    public void Init()
    {
        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.trackAppLaunch();
    }

    public void WriteAnalyticData(string eventName, string paramName, string value)
    {
    }

    public void WriteAnalyticData(string type)
    {
    }

    public void WritePurchaseData(float revenue, string currencyCode, string storeItem)
    {
        // Each purchase goes out twice: a plain event whose value joins item and currency, e.g.
        // "gems_USD", and a rich event with revenue, currency and item as separate fields.
        AppsFlyer.trackEvent("purchase", storeItem + "_" + currencyCode);

        Dictionary<string, string> purchaseInfo = new Dictionary<string, string>();
        purchaseInfo.Add("revenue", revenue.ToString());
        purchaseInfo.Add("currencyCode", currencyCode);
        purchaseInfo.Add("storeItem", storeItem);

        AppsFlyer.trackRichEvent("purchase", purchaseInfo);
    }
}
