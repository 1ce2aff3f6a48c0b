/*
 * One enemy card in the war lobby. SetPlayer fills the name, icon, place and power texts and
 * stores the player, and the fight and tooltip handlers then read that stored player, so SetPlayer
 * must run before them.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyCard : MonoBehaviour {

	public Text NameText;
	public Text RateText;
	public Text PowerText;
	public Button FightButton;
	public PlayerIcon PlayerIconComponent;

	private WarEnemyPlayer player;

	/// <summary>
	/// Filled in by code after the card is created, not in the inspector.
	/// </summary>
	[HideInInspector]
	public ToolTip ToolTipLink;

	public void SetPlayer(WarEnemyPlayer _player) {

		player = _player;

		NameText.text = player.Nickname;
		PlayerIconComponent.SetPlayer (player);
		RateText.text = (string)GameLanguage.GetText("war_lobby_enemy_rate") + player.Place.ToString();
		PowerText.text = (string)GameLanguage.GetText("war_lobby_enemy_power") + player.Power.ToString();
	}

	/// <summary>
	/// Stores the enemy and the in-war flag in shared war data before opening the prematch screen
	/// in war battle mode.
	/// </summary>
	public void habdler_warClick() {
		TeamData.WarData.SelectedPlayer = player;
		TeamData.WarData.IsInWar = true;

		PrematchWnd2.teamType = TeamType.WarBattle;
		UIController.GetController().GotoScreen(Screens.Prematch2);
	}

	public void DisableButton() {
		FightButton.interactable = false;
	}

	public void EnableButton() {
		FightButton.interactable = true;
	}

	public void handler_poiterDown() {
		ToolTipLink.ShowFootballerToolTip (player);
	}

	public void handler_pointerUp() {
		ToolTipLink.HideToolTip ();
	}
}
