/*
 * A prematch slot that also has an empty state: with no player it shows typeImg at 120 by 120 with
 * all stars closed, and otherwise it sets a 135 by 135 icon and lets the base class fill it.
 */
using UnityEngine;
using UnityEngine.UI;

public class TeamPlayerPrematch_2 : TeamPlayerSetting {

	public Sprite typeImg;
	public Color borderColor;

	public override void SetParams(PrematchWnd2 _prematch, int _playerID)
	{
		// playerID is set first because the playerData getter reads it; a value of -1 gives null.
		this.prematch = _prematch; playerID = _playerID;
		if (playerData == null)
		{
			Image icon = transform.Find("Icon").GetComponent<Image>();
			icon.rectTransform.sizeDelta = new Vector2(120f, 120f);
			icon.sprite = typeImg;
			playerTypeImg.gameObject.SetActive(false);
			BorderColor.color = borderColor;
			for (int i = 0; i < stars.Length; ++i)
				stars[i].sprite = StarClosed;
		}
		else
		{
			Image icon = transform.Find("Icon").GetComponent<Image>();
			icon.rectTransform.sizeDelta = new Vector2(135f, 135f);
			base.SetParams(_prematch, _playerID);
		}
	}

	public void ResetPlayer()
	{
		if (this.playerData != null)
		{
			// Takes the player out of the current team type, then has the prematch window refresh
			// its icons.
			print("Reset player: " + playerID);
			this.playerData.SetInTeam(PrematchWnd2.teamType, false);
			prematch.UpdateMatchPlayersIcons(null, true);
		}
	}
}
