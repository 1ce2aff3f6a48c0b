/*
 * Fills the war result screen from shared war data each time it is shown: the win or lose image,
 * the reward line, the place change and the team icon. On hide it clears the reward, the place
 * difference and the win flag. A later showing without fresh data therefore reads as a loss with
 * no reward and no gain. The next button pops this screen and opens the war lobby.
 */
using UnityEngine;
using UnityEngine.UI;

public class WarAftermatch : MonoBehaviour {

	public Text SwartQuanity;

	public GameObject SwardIcon;

	public GameObject WinImage;
	public GameObject LoseImage;
	public PlayerIcon playerIcon;

	public GameObject GoodsLine;
	public GameObject NoRateText;
	public GameObject GreenArrowImage;
	public Text RateText;

	void OnEnable() {
		if (TeamData.WarData.isWin) {
			WinImage.SetActive(true);
			LoseImage.SetActive(false);
		} else {
			WinImage.SetActive(false);
			LoseImage.SetActive(true);
		}

		// A reward of zero or less hides the whole goods line. The count and the icon are only
		// switched on here, never off.
		if (TeamData.WarData.matchReward > 0) {
			GoodsLine.SetActive(true);
			SwartQuanity.gameObject.SetActive(true);
			SwardIcon.SetActive(true);
			SwartQuanity.text = "+" + TeamData.WarData.matchReward.ToString();
		} else {
			GoodsLine.SetActive(false);
		}

		Debug.Log ("TeamData.WarData.PlaceDiff " + TeamData.WarData.PlaceDiff);

		// Only a positive difference counts as a gain, and then the new place is shown rather than
		// the difference: PlaceDiff 3 with Place 12 shows 12.
		if (TeamData.WarData.PlaceDiff > 0) {
			NoRateText.SetActive(false);
			GreenArrowImage.SetActive(true);
			RateText.gameObject.SetActive(true);
			RateText.text = TeamData.WarData.Place.ToString();
		} else {
			NoRateText.SetActive(true);
			GreenArrowImage.SetActive(false);
			RateText.gameObject.SetActive(false);
			RateText.text = string.Empty;
		}

		playerIcon.SetPlayer (TeamData.TeamIconID, TeamData.TeamLevel);
	}

	void OnDisable() {
		TeamData.WarData.matchReward = 0;
		TeamData.WarData.PlaceDiff = 0;
		TeamData.WarData.isWin = false;
	}

	public void handler_nextButtonClick() {
		UIController.GetController().Back();
		UIController.GetController().GotoScreen(Screens.WarLobby);
	}



}
