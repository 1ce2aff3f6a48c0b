/// <summary>
/// Contract for recording purchase revenue and typed analytic events, with optional parameter-value
/// pairs.
/// </summary>
internal interface IAnalyticSystem
{
	void WritePurchaseData(float revenue, string currencyCode, string storeItem);
	void WriteAnalyticData(string type, string paramName, string value);
	void WriteAnalyticData(string type);

	void Init();
}
