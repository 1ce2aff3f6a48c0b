/*
 * Fills exchange rates 3 to 6 into presets named preset3 to preset6 under the grid, with their
 * counts and currency icons, and performs exchanges on request. Exchange checks the player's stock
 * locally, then sends the request to the server and applies the reply to TeamData when it arrives.
 * Subclasses override Start to lay out other screens and reuse GetItemIcon and Exchange.
 */
using UnityEngine;
using UnityEngine.UI;
using XControls.Xml;

public class ExchangeShop : MonoBehaviour {

	public Sprite[] currencyIcons;
	public Sprite unknownCurrencyIcon;

	protected virtual void Start()
	{
		Transform category = transform.Find("Back/Mask/RectScroll/Grid");

		for (int i = 3; i < 7; i++) {

			Transform preset = category.Find("preset" + i);

			ExchangeRate rate = TeamData.exchangeRates [i];

			preset.Find ("CristallCount").GetComponent<Text> ().text = rate.source.Count.ToString();
			preset.Find ("GoldCount").GetComponent<Text> ().text = rate.dest.Count.ToString();

			Image sourceImage = preset.Find ("Icon").GetComponent<Image>();
			sourceImage.sprite = GetItemIcon (rate.source.ItemID);

			Image destImage = preset.Find ("goldIcon").GetComponent<Image>();
			destImage.sprite = GetItemIcon (rate.dest.ItemID);
		}
	}

	public Sprite GetItemIcon(int id)
	{
		// A sprite matches when its lowercased name equals the id as text; for example, id 25
		// matches a sprite named 25.
		var result = System.Array.Find<Sprite> (currencyIcons, icon => icon.name.ToLower () == id.ToString ().ToLower ());

		if (result == null) {
			Debug.LogWarning ( "unknown item id: " + id);

			result = unknownCurrencyIcon;
		}

		return result;
	}

	public void handler_exchangeClick(int rateId)
	{
		Exchange (rateId);
	}

	public bool Exchange(int rateId)
	{
		ExchangeRate rate = TeamData.exchangeRates[rateId];
		
		// Holding too little of the source item sends the player to the crystal shop and returns
		// false without contacting the server.
		if(rate.source.Count > TeamData.items[rate.source.ItemID].Count)
		{
			UIController.GetController().GotoScreen("CristalShop");

			return false;
		}

		Welradex.AnalyticsManager.WriteAnalyticData ("shop_exchange_item_" + rateId);

		ServerSide.GetServerSide().Change(rateId.ToString(), delegate(XMLParser resp, string error) {
			if(resp != null && error == null)
			{
				// A failed request (an error) leaves local data unchanged and shows no offer.
				TeamData.UpdateServerData (resp);

				if(TeamData.showOffers)
				{
					TeamData.showOffers = false;
					
					UIController.GetController().GotoScreenNotHidePrev(Screens.SingleOffer);
				}
			}
		});
		
		// True means only that the request was sent; the server's answer arrives later in the
		// callback.
		return true;
	}

}
