/*
 * Shows a single energy exchange offer, rateID: its source price and icon go on the button, which
 * is disabled when TeamData.FullEnergyTimeLeft is 0, and the remaining purchase count is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExchangeEnergyShop : ExchangeShop {

	public Text premiumText;
	public int rateID = 1;

	protected override void Start ()
	{
		ExchangeRate rate = TeamData.exchangeRates[rateID];

		Transform preset = transform.Find("BackBackgroundBtn/preset1");

			preset.Find("Button/Text").GetComponent<Text>().text = rate.source.Count.ToString();

			Image sourceImage = preset.Find("Button" + "/Image").GetComponent<Image>();
			sourceImage.sprite = GetItemIcon(rate.source.ItemID);

			Image destImage = preset.Find("Button" + "/Image 1").GetComponent<Image>();
			// Both images show the source item's icon.
			destImage.sprite = sourceImage.sprite;
				
			Transform button = preset.Find("Button");
			Button buyButton = button.GetComponent<Button>();

			if(TeamData.FullEnergyTimeLeft == 0)
				buyButton.interactable = false;
			else
				buyButton.interactable = true;

		premiumText.text = TeamData.EnergyPurchasesLeft.ToString();
	}

	public void handler_buyClick()
	{
		// With purchases left, a sent exchange closes the screen; with none left, the crystal shop
		// opens instead.
		if(TeamData.EnergyPurchasesLeft > 0) {
			if (Exchange (rateID)) {
				UIController.GetController().Back();
			}
		} else {
			UIController.GetController().GotoScreen(Screens.CristalShop);
		}
	}
}
