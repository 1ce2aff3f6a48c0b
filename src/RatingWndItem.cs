/*
 * Fills one leaderboard row from a PvpRatingItem: place, a division badge chosen from the score,
 * avatar, nickname, score, wins and five hero icons. Divisions must hold a sprite for every index
 * GetDivision can return. The current-player marker shows only when the row's nickname equals
 * TeamData.UserName.
 */
using UnityEngine;
using UnityEngine.UI;

public class RatingWndItem : MonoBehaviour
{
	public Image Back;

	[SerializeField]
	Image CurrentPlayerSign;
	[SerializeField]
	Image PlaceImage;
	[SerializeField]
	Text PlaceText;
	[SerializeField]
	Image PlayerIcon;
	[SerializeField]
	Text PlayerNickname;
	[SerializeField]
	Text Score;
	[SerializeField]
	Text Wins;
	[SerializeField]
	Image Hero1Icon;
	[SerializeField]
	Image Hero2Icon;
	[SerializeField]
	Image Hero3Icon;
	[SerializeField]
	Image Hero4Icon;
	[SerializeField]
	Image Hero5Icon;
	[SerializeField]
	Sprite[] Divisions;

	public void Init(PVP_LeagueData.PvpRatings.PvpRatingItem ratingItem)
	{
		int score = ratingItem.Score;
		UIController controller = UIController.GetController();
		PlaceText.text = ratingItem.Place.ToString();
		int division = PVP_LeagueData.GetDivision(score);
		PlaceImage.sprite = Divisions[division];
		PlayerIcon.sprite = controller.GetUserIcon(ratingItem.PlayerIconId);
		PlayerNickname.text = ratingItem.NickName;
		Score.text = score.ToString();
		Wins.text = ratingItem.Wins.ToString();
		Hero1Icon.sprite = controller.GetPlayerIcon(ratingItem.Hero1Id, false);
		Hero2Icon.sprite = controller.GetPlayerIcon(ratingItem.Hero2Id, false);
		Hero3Icon.sprite = controller.GetPlayerIcon(ratingItem.Hero3Id, false);
		Hero4Icon.sprite = controller.GetPlayerIcon(ratingItem.Hero4Id, false);
		Hero5Icon.sprite = controller.GetPlayerIcon(ratingItem.Hero5Id, false);
		// The match is by exact nickname text, not by any id.
		CurrentPlayerSign.enabled = ratingItem.NickName == TeamData.UserName;
	}
}
