using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Line-up window: lists the unlocked player packs and fills two defender, two forward and one
/// goalkeeper slot from the team.
/// </summary>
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
        // A snapshot of all players taken once and given to every pack screen.
        PlayerData[] array = new PlayerData[TeamData.players.Count];
        TeamData.players.Values.CopyTo(array, 0);
        foreach (HeroPackData value in TeamData.playerPacks.Values)
        {
            HeroPackData pack = value;
            if (pack.HasLocked)
            {
                continue;
            }
            PackInfoScreen packInfoScreen = UnityEngine.Object.Instantiate(PlayerPacksPrefab);
            packInfoScreen.gameObject.name = "playerPack:(" + pack.ID + ")";
            packInfoScreen.transform.SetParent(playersPanel, true);
            packInfoScreen.transform.localScale = Vector3.one;
            // Pack button sprites are found by name: the pack id for the button, "player_pack_"
            // plus id for the default player.
            packInfoScreen.SetParam(pack, array, this, Array.Find(packsImgBtns, (Sprite val) => val.name == pack.ID.ToString()), Array.Find(packsImgDefPlayers, (Sprite val) => val.name == "player_pack_" + pack.ID));
        }
        autoPlayCountLabel.text = LevelInfo.Current.AutoFightsLeft.ToString();
        // Auto play is offered only on a passed level; the play button moves to leave room for it.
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
	/// Rebuilds the line-up from TeamData.TeamPlayers and returns whether pd is still in the team,
	/// or true when pd is null.
	/// </summary>
	public bool UpdateMatchPlayersIcons(PlayerData pd, bool set_check = false)
	{
        print("UpdateMatchPlayersIcons");
        // All slots are emptied first (id -1) so each is filled again in team order.
        goalkeeperPlayersPlace.SetParams(this, -1);
        defender1PlayersPlace.SetParams(this, -1);
        defender2PlayersPlace.SetParams(this, -1);
        forward1PlayersPlace.SetParams(this, -1);
        forward2PlayersPlace.SetParams(this, -1);
        foreach (PlayerData teamPlayer in TeamData.TeamPlayers(teamType))
        {
            if (teamPlayer.IsAvailable && teamPlayer.IsInTeam(teamType))
            {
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
                    // A player in the team with no free slot for his type is taken out, so the
                    // line-up never holds more than 1 GK, 2 DEF and 2 FW.
                    teamPlayer.SetInTeam(teamType, false);
                }
            }
        }
        // Play needs all five slots filled.
        playMatchBtn.interactable = (goalkeeperPlayersPlace.playerData != null && defender1PlayersPlace.playerData != null && defender2PlayersPlace.playerData != null && forward1PlayersPlace.playerData != null && forward2PlayersPlace.playerData != null);
        fullPowerText.text = TeamData.TeamPlayersPower(TeamData.TeamPlayers(teamType)).ToString();
        // These flags are true when that position is full; cards not in the team of a full
        // position get a colour tint transition.
        bool addGK = goalkeeperPlayersPlace.playerData != null;
        bool addDEF = defender1PlayersPlace.playerData != null && defender2PlayersPlace.playerData != null;
        bool addFOR = forward1PlayersPlace.playerData != null && forward2PlayersPlace.playerData != null;
        // Both branches run the same card update, so set_check does not change the outcome.
        if (set_check)
        {
            PackInfoScreen[] componentsInChildren = playersPanel.GetComponentsInChildren<PackInfoScreen>();
            foreach (PackInfoScreen packInfoScreen in componentsInChildren)
            {
                PlayerCardInfoSetting[] cards = packInfoScreen.cards;
                foreach (PlayerCardInfoSetting playerCardInfoSetting in cards)
                {
                    if (!playerCardInfoSetting.HasPlayer)
                    {
                        continue;
                    }
                    // Cards already in the team lose their press transition.
                    if (playerCardInfoSetting.player.IsInTeam(teamType))
                    {
                        playerCardInfoSetting.GetComponentInChildren<Button>().transition = Selectable.Transition.None;
                    }
                    else if ((playerCardInfoSetting.player.playerType == PlayerData.PlayerType.Goalkeeper && addGK) || (playerCardInfoSetting.player.playerType == PlayerData.PlayerType.Defender && addDEF) || (playerCardInfoSetting.player.playerType == PlayerData.PlayerType.Forward && addFOR))
                    {
                        playerCardInfoSetting.GetComponentInChildren<Button>().transition = Selectable.Transition.ColorTint;
                    }
                    playerCardInfoSetting.UpdateCheck();
                }
            }
        }
        else
        {
            PackInfoScreen[] componentsInChildren2 = playersPanel.GetComponentsInChildren<PackInfoScreen>();
            foreach (PackInfoScreen packInfoScreen2 in componentsInChildren2)
            {
                PlayerCardInfoSetting[] cards2 = packInfoScreen2.cards;
                foreach (PlayerCardInfoSetting playerCardInfoSetting2 in cards2)
                {
                    if (!playerCardInfoSetting2.HasPlayer)
                    {
                        continue;
                    }
                    if (playerCardInfoSetting2.player.IsInTeam(teamType))
                    {
                        playerCardInfoSetting2.GetComponentInChildren<Button>().transition = Selectable.Transition.None;
                    }
                    else if ((playerCardInfoSetting2.player.playerType == PlayerData.PlayerType.Goalkeeper && addGK) || (playerCardInfoSetting2.player.playerType == PlayerData.PlayerType.Defender && addDEF) || (playerCardInfoSetting2.player.playerType == PlayerData.PlayerType.Forward && addFOR))
                    {
                        playerCardInfoSetting2.GetComponentInChildren<Button>().transition = Selectable.Transition.ColorTint;
                    }
                    playerCardInfoSetting2.UpdateCheck();
                }
            }
        }
        if (pd != null)
        {
            return pd.IsInTeam(teamType);
        }
        return true;
    }

    private void OnDestroy()
    {
        teamType = TeamType.Regular;
    }

    /// <summary>
    /// Opens the shared item window straight on the "where to find" panel for the contract.
    /// </summary>
    public void ShowFindWindow(ItemInfo contract)
    {
        whereFindWnd.gameObject.SetActive(true);
        whereFindWnd.FillItemInfo(contract, true);
    }
}
