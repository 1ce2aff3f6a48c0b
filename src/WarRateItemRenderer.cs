/*
 * Draws one row of the war rating list. It toggles the even-row and own-player markers, shows the
 * place, name and icon, and fills up to five footballer cards from the player's heroes.
 */
using UnityEngine;
using UnityEngine.UI;

public class WarRateItemRenderer : MonoBehaviour {

	public GameObject EvenIcon;
	public Text PlaceText;
	public PlayerIcon playerIcon;
	public Text PlayerName;
	public GameObject PlayerMarker;
	public PlayerCardInfoSetting[] Footballers;

	public void Init(WarEnemyPlayer player, bool even, bool isMe = false) {
		if (even)  {
			EvenIcon.SetActive(true);
		} else  {
			EvenIcon.SetActive(false);
		}

		if (isMe) {
			PlayerMarker.SetActive (true);
		} else {
			PlayerMarker.SetActive (false);
		}

		PlaceText.text = player.Place.ToString();
		PlayerName.text = player.Nickname;

		playerIcon.SetPlayer(player);

		if(player.heroes != null) {
			// Heroes past the fifth are dropped. With fewer than five heroes, the remaining cards
			// keep whatever they showed before.
			for (int i = 0; i < player.heroes.Count; ++i) {
				if (i >= 5) {
					break;
				}
				Footballers[i].SetPlayerData(player.heroes[i].Player, false);
			}
		}
	}
}
