/*
 * Reports sessions and purchases to the MAT SDK; the generic event overloads do nothing.
 */
using MATSDK;

public class MobileAppTracking : IAnalyticSystem
{
    private const string MAT_ADVERTISER_ID = "YOUR_MAT_ADVERTISER_ID";
    private const string MAT_CONVERSION_KEY = "YOUR_MAT_CONVERSION_KEY";
    private const string MAT_PACKAGE_NAME = "com.example.goalheroes";

    public void Init()
    {
        // The SDK is initialised with the advertiser ID and conversion key before the user ID and
        // package name are set, and the session is measured last.
        MATBinding.Init(MAT_ADVERTISER_ID, MAT_CONVERSION_KEY);
        MATBinding.SetUserId("userId");
        MATBinding.SetPackageName(MAT_PACKAGE_NAME);

        MATBinding.MeasureSession();
    }

    public void WriteAnalyticData(string eventName, string paramName, string value)
    {
    }

    public void WriteAnalyticData(string type)
    {
    }

    public void WritePurchaseData(float revenue, string currencyCode, string storeItem)
    {
        MATEvent purchaseEvent = new MATEvent("purchase");
        // Revenue is widened to double, and the store item is sent as the single event item.
        purchaseEvent.revenue = (double)revenue;
        purchaseEvent.currencyCode = currencyCode;
        purchaseEvent.eventItems = new MATItem[] { new MATItem { name = storeItem } };

        MATBinding.MeasureEvent(purchaseEvent);
    }
}
