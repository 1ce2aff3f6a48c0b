/*
 * Shows one skill energy exchange offer, with the source price and icon on the buy button. The
 * button is disabled when TeamData.FullSkillEnergyTimeLeft is 0.
 */
using UnityEngine;
using UnityEngine.UI;


public class ExchangeSkillEnergyShop : ExchangeShop {

	public int rateID = 2;

	protected override void Start ()
	{
		// For the default rate 2, a skill energy time left of 0 closes the screen at once, before
		// any layout.
		if(rateID == 2 && TeamData.FullSkillEnergyTimeLeft == 0)
		{
			UIController.GetController().Back();

			return;
		}

		ExchangeRate rate = TeamData.exchangeRates[rateID];

		Transform preset = transform.Find("BackBackgroundBtn/preset1");

		preset.Find("Button/Text").GetComponent<Text>().text = rate.source.Count.ToString();

		Image sourceImage = preset.Find("Button" + "/Image").GetComponent<Image>();
		sourceImage.sprite = GetItemIcon(rate.source.ItemID);
		
		Image destImage = preset.Find("Button" + "/Image 1").GetComponent<Image>();
		destImage.sprite = sourceImage.sprite;
		
		Transform button = preset.Find("Button");
		Button buyButton = button.GetComponent<Button>();
		
		if(TeamData.FullSkillEnergyTimeLeft == 0)
			buyButton.interactable = false;
		else
			buyButton.interactable = true;
	}

	public void handler_buyClick()
	{
		// The screen closes only when the exchange request was sent.
		if(Exchange(rateID)){
			UIController.GetController().Back();
		}
	}
}
