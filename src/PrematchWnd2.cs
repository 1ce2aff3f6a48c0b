/*
 * Builds the line-up window for the team chosen by the static teamType. Start adds a pack screen
 * for each unlocked hero pack and sets up the auto-play controls. UpdateMatchPlayersIcons fills
 * five slots from the team's players: one goalkeeper, two defenders and two forwards. It removes
 * any surplus player from the team and enables Play only when every slot is filled. It also
 * updates how each pack card's button reacts. OnDestroy puts teamType back to Regular, so the
 * static setting lasts only for one window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PrematchWnd2 : MonoBehaviour
{
    /// <summary>
    /// The team this window lines up; set by the screen that opens it, back to the match team when
    /// the window closes.
    /// </summary>
    public static TeamType teamType = TeamType.Regular;

    [SerializeField]
    private Transform playersPanel;

    [SerializeField]
    private TeamPlayerPrematch_2 goalkeeperPlayersPlace;

    [SerializeField]
    private TeamPlayerPrematch_2 defender1PlayersPlace;

    [SerializeField]
    private TeamPlayerPrematch_2 defender2PlayersPlace;

    [SerializeField]
    private TeamPlayerPrematch_2 forward1PlayersPlace;

    [SerializeField]
    private TeamPlayerPrematch_2 forward2PlayersPlace;

    [SerializeField]
    private Text fullPowerText;

    [SerializeField]
    private GameObject teamPlayerPrefab;

    [SerializeField]
    private Button playMatchBtn;

    [SerializeField]
    private PackInfoScreen PlayerPacksPrefab;

    [SerializeField]
    private Sprite[] packsImgBtns;

    [SerializeField]
    private Sprite[] packsImgDefPlayers;

    [SerializeField]
    private PlayerProfileItemInfoWnd whereFindWnd;

    [SerializeField]
    public Text autoPlayCountLabel;

    [SerializeField]
    public Button autoPlayButton;

    private void Start()
    {
        // One snapshot of every team player is handed to each pack screen.
        PlayerData[] players = new PlayerData[TeamData.players.Count];
        TeamData.players.Values.CopyTo(players, 0);
        foreach (HeroPackData pack in TeamData.playerPacks.Values)
        {
            if (pack.HasLocked)
            {
                continue;
            }
            PackInfoScreen packInfoScreen = UnityEngine.Object.Instantiate(PlayerPacksPrefab);
            packInfoScreen.gameObject.name = "playerPack:(" + pack.ID + ")";
            packInfoScreen.transform.SetParent(playersPanel, true);
            packInfoScreen.transform.localScale = Vector3.one;
            // Sprites are matched by name: the button sprite is named after the pack ID, and the
            // default-player sprite is "player_pack_" plus the ID; Array.Find gives null when none
            // matches.
            packInfoScreen.SetParam(pack, players, this, Array.Find(packsImgBtns, (Sprite sprite) => sprite.name == pack.ID.ToString()), Array.Find(packsImgDefPlayers, (Sprite sprite) => sprite.name == "player_pack_" + pack.ID));
        }
        autoPlayCountLabel.text = LevelInfo.Current.AutoFightsLeft.ToString();
        // For an unpassed level, auto-play is hidden and Play is centred at x 0; once passed,
        // auto-play shows and Play moves to x 190.
        if (!LevelInfo.Current.isPassed)
        {
            autoPlayButton.gameObject.SetActive(false);
            (playMatchBtn.transform as RectTransform).anchoredPosition = new Vector2(0f, -169f);
        }
        else
        {
            autoPlayButton.gameObject.SetActive(true);
            (playMatchBtn.transform as RectTransform).anchoredPosition = new Vector2(190f, -169f);
        }
        UpdateMatchPlayersIcons(null);
    }

	/// <summary>
	/// Rebuilds the line-up from TeamData.TeamPlayers and returns whether player is still in the
	/// team, or true when player is null.
	/// </summary>
	public bool UpdateMatchPlayersIcons(PlayerData player, bool set_check = false)
	{
        print("UpdateMatchPlayersIcons");
        // Every slot is reset with -1 first; the loop below then treats a slot whose playerData is
        // null as free.
        goalkeeperPlayersPlace.SetParams(this, -1);
        defender1PlayersPlace.SetParams(this, -1);
        defender2PlayersPlace.SetParams(this, -1);
        forward1PlayersPlace.SetParams(this, -1);
        forward2PlayersPlace.SetParams(this, -1);
        foreach (PlayerData teamPlayer in TeamData.TeamPlayers(teamType))
        {
            // Players that are unavailable or not marked for this team are skipped and keep their
            // current team flag.
            if (teamPlayer.IsAvailable && teamPlayer.IsInTeam(teamType))
            {
				// Slots are taken first-come in TeamPlayers order. For example, with three
				// defenders in the team, the first two fill defender1 and defender2, and the third
				// reaches the final else.
				if (teamPlayer.playerType == PlayerData.PlayerType.Goalkeeper && goalkeeperPlayersPlace.playerData == null)
				{
                    goalkeeperPlayersPlace.SetParams(this, teamPlayer.ID);
                }
				else if (teamPlayer.playerType == PlayerData.PlayerType.Defender && defender1PlayersPlace.playerData == null)
				{
                    defender1PlayersPlace.SetParams(this, teamPlayer.ID);
                }
				else if (teamPlayer.playerType == PlayerData.PlayerType.Defender && defender2PlayersPlace.playerData == null)
				{
                    defender2PlayersPlace.SetParams(this, teamPlayer.ID);
                }
				else if (teamPlayer.playerType == PlayerData.PlayerType.Forward && forward1PlayersPlace.playerData == null)
				{
                    forward1PlayersPlace.SetParams(this, teamPlayer.ID);
                }
				else if (teamPlayer.playerType == PlayerData.PlayerType.Forward && forward2PlayersPlace.playerData == null)
				{
                    forward2PlayersPlace.SetParams(this, teamPlayer.ID);
                }
				else
				{
                    // A player with no free slot for their role is taken out of the team, which
                    // changes the stored team data, not just the display.
                    teamPlayer.SetInTeam(teamType, false);
                }
            }
        }
        // Play needs all five slots filled; one empty forward slot keeps it disabled.
        playMatchBtn.interactable = (goalkeeperPlayersPlace.playerData != null && defender1PlayersPlace.playerData != null && defender2PlayersPlace.playerData != null && forward1PlayersPlace.playerData != null && forward2PlayersPlace.playerData != null);
        // Power is summed after the removals above, so surplus players no longer count.
        fullPowerText.text = TeamData.TeamPlayersPower(TeamData.TeamPlayers(teamType)).ToString();
        // Each flag is true when every slot for that role is occupied, not when a slot is open.
        bool addGK = goalkeeperPlayersPlace.playerData != null;
        bool addDEF = defender1PlayersPlace.playerData != null && defender2PlayersPlace.playerData != null;
        bool addFOR = forward1PlayersPlace.playerData != null && forward2PlayersPlace.playerData != null;
        if (set_check)
        {
            PackInfoScreen[] packScreens = playersPanel.GetComponentsInChildren<PackInfoScreen>();
            foreach (PackInfoScreen packScreen in packScreens)
            {
                PlayerCardInfoSetting[] cards = packScreen.cards;
                foreach (PlayerCardInfoSetting card in cards)
                {
                    if (!card.HasPlayer)
                    {
                        continue;
                    }
                    // Team members lose their press tint. Outsiders whose role is full get a
                    // colour tint; outsiders of a role with a free slot keep their current
                    // transition.
                    if (card.player.IsInTeam(teamType))
                    {
                        card.GetComponentInChildren<Button>().transition = Selectable.Transition.None;
                    }
                    else if ((card.player.playerType == PlayerData.PlayerType.Goalkeeper && addGK) || (card.player.playerType == PlayerData.PlayerType.Defender && addDEF) || (card.player.playerType == PlayerData.PlayerType.Forward && addFOR))
                    {
                        card.GetComponentInChildren<Button>().transition = Selectable.Transition.ColorTint;
                    }
                    card.UpdateCheck();
                }
            }
        }
        else
        {
            PackInfoScreen[] packScreens = playersPanel.GetComponentsInChildren<PackInfoScreen>();
            foreach (PackInfoScreen packScreen in packScreens)
            {
                PlayerCardInfoSetting[] cards = packScreen.cards;
                foreach (PlayerCardInfoSetting card in cards)
                {
                    if (!card.HasPlayer)
                    {
                        continue;
                    }
                    if (card.player.IsInTeam(teamType))
                    {
                        card.GetComponentInChildren<Button>().transition = Selectable.Transition.None;
                    }
                    else if ((card.player.playerType == PlayerData.PlayerType.Goalkeeper && addGK) || (card.player.playerType == PlayerData.PlayerType.Defender && addDEF) || (card.player.playerType == PlayerData.PlayerType.Forward && addFOR))
                    {
                        card.GetComponentInChildren<Button>().transition = Selectable.Transition.ColorTint;
                    }
                    card.UpdateCheck();
                }
            }
        }
        // Lets the caller learn whether the player it just added survived the slot check; for
        // example, a third forward returns false.
        if (player != null)
        {
            return player.IsInTeam(teamType);
        }
        return true;
    }

    private void OnDestroy()
    {
        // Resets the static choice so the next window opened without setting it lines up the
        // regular team.
        teamType = TeamType.Regular;
    }

    public void ShowFindWindow(ItemInfo contract)
    {
        whereFindWnd.gameObject.SetActive(true);
        // needFind true forces the find panel even when the contract is owned.
        whereFindWnd.FillItemInfo(contract, true);
    }
}
