/*
 * Draws one hero card and handles taps on it. A card is bound to a hero ID through a public
 * SetParam. The private SetParam resolves the ID against owned heroes, then enemies, and draws
 * either the level with an upgrade hint or the contract progress. SetupSelectedPlayer opens an
 * available hero's screen, unlocks a hero on the server once enough contracts are held, or
 * otherwise opens the contract search. ToggleCheck and UpdateCheck put the hero in or out of the
 * prematch team and mirror that in a check mark.
 */
using XControls.Xml;
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class PlayerCardInfoSetting : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by every card: the last available hero tapped through
    /// SetupSelectedPlayer.
    /// </summary>
    public static PlayerData selectedPlayer;
    private int playerID;
    private bool isApplyXP;
    private Material shineMaterial;
    [SerializeField] private Text playerNameText;
    [SerializeField] private Text levelText;
    [SerializeField] private Text lockedBlockContractText;
    [SerializeField] private GameObject ContractBlock;
    [SerializeField] private GameObject plus;
    [SerializeField] private GameObject unlockHeroPref;

    public PlayerData.PlayerType PlayerTypeCell;
    public TeamType teamType;

    private TeamCarddLoader teamScreen;

    public Sprite StarOpened;
    public Sprite StarClosed;
    public Image Icon;
    public Image TypeIcon;
    public Image BorderColor;
    public Image[] Stars;
    protected PrematchWnd2 prematch;

    [SerializeField] private GameObject checkImg;

    /// <summary>
    /// Missions that give the hero's contract item; starts empty, and FindContract does nothing
    /// while it stays empty.
    /// </summary>
    KeyValuePair<int,int>[] contractMissions  = new KeyValuePair<int, int>[0];

    public bool HasPlayer
    {
        // playerID starts at 0, so before any SetParam this asks about ID 0.
        get { return TeamData.players.ContainsKey(playerID) || TeamData.enemies.ContainsKey(playerID); }
    }

    public PlayerData player
    {
        get
        {
            // -1 means no hero; an ID found in neither dictionary logs an error and also yields
            // null.
            if (playerID == -1) return null;
            if (TeamData.players.ContainsKey(playerID))
                return TeamData.players[playerID];
            if (TeamData.enemies.ContainsKey(playerID))
                return ((Dictionary<int, PlayerData>)TeamData.enemies)[playerID];

            Debug.LogErrorFormat("Player with ID:'{0}' not found", playerID);
            return null;
        }
    }

    public void SetupSelectedPlayer()
    {
        if (player.IsAvailable)
        {
            selectedPlayer = player;
            Debug.Log("Select player: " + selectedPlayer.ID);
            // During tutorial step 8, tapping an available hero leads to the first prematch screen
            // instead of the profile.
            if (LobbyTutorial.s_GetStep() == TutorialStep.Step_8)
                UIController.GetController().GotoScreen(Screens.Prematch1);
            else
                UIController.GetController().GotoScreen(Screens.PlayerProfile);
        }
        else if (player.ContractCount >= player.ContractCountRequired)
        {
            // Enough contracts: the server is asked to unlock the hero. On success, TeamData is
            // refreshed from the reply, the card is redrawn and the unlock screen is opened
            // pointing at this card. An error or missing reply falls back to the contract search.
            ServerSide.GetServerSide().HeroUnlock(playerID.ToString(), (XMLParser resp, string error) =>
            {
                if (resp != null && error == null)
                {
                    TeamData.UpdateServerData(resp);
                    SetPlayerData(player);
                    SetParam();
                    if (unlockHeroPref != null)
                    {
                       var screen = GameObject.Instantiate(unlockHeroPref).GetComponent<UnlockScreen>();
                        screen.card = this;	
                    }
                }
                else
                {
                    FindContract();
                }
            });
        }
        else
        {
            FindContract();
        }
    }

    void SetParam()
    {
        // Re-enables the icon button on every redraw.
        var btn = Icon.GetComponent<Button>();
        if (btn != null)
            btn.interactable = true;
        gameObject.name = playerID.ToString();
        if (playerNameText != null)
            playerNameText.text = player.name;
		
        levelText.text = player.CurrentLevel.ToString();

        // isApplyXP switches the card to the XP view, which writes XP and NextXP into the child
        // named XPText instead of the level or contract blocks.
        if (!isApplyXP)
        {
            PlayerData.RequiredItems requiredItems;
            // Looks up the items for the next color, CurrentColor + 1; a hero at color value 2
            // reads the items for 3. An available hero with no entry for the next color falls
            // through both branches and leaves the blocks as they were.
            if (player.IsAvailable && player.levelUpgReqItems.TryGetValue((PlayerData.PlayerColor)(player.CurrentColor + 1), out requiredItems))
            {
                // The plus marker is considered only on team-screen cards. It turns on at the
                // first required item that is unequipped, in stock and allowed at the current team
                // level.
                if (teamScreen != null)
                {
                    for (int i = 0; i < requiredItems.itemsID.Length; ++i)
                    {
                        var itemInfo = requiredItems.itemsID[i];
                        if (!itemInfo.equiped && itemInfo.Item.Count > 0 && TeamData.TeamLevel >= itemInfo.Item.RequiredUserLvl)
                        {
                            if (plus != null)
                                plus.SetActive(true);
                            break;
                        }
                    }
                }
                ContractBlock.SetActive(false);
                levelText.transform.parent.gameObject.SetActive(true);
            }
            else if (!player.IsAvailable)
            {
                if (plus != null)
                    plus.SetActive(false);
                ContractBlock.SetActive(true);
                levelText.transform.parent.gameObject.SetActive(false);
                // Fills contractMissions with the missions that give this hero's contract item;
                // FindContract does nothing while contractMissions is empty.
                UIController.FindMission(player.ContractItem ,ref contractMissions);
                // Contract progress such as "3/10".
                lockedBlockContractText.text = player.ContractCount + "/" + player.ContractCountRequired;
            }
        }
        else
        {
            var xpText = transform.Find("XPText").gameObject;
            xpText.GetComponent<Text>().text = player.XP + " / " + player.NextXP;
        }

        SetPlayerData(player);
    }

    /// <summary>
    /// Stores every input before drawing, because the private SetParam and FindContract read them
    /// from the fields.
    /// </summary>
    public void SetParam(TeamCarddLoader _teamScreen, int _playerID, bool _isApplyXP, Material _shineMaterial)
    {
        teamScreen = _teamScreen;
        playerID = _playerID;
        isApplyXP = _isApplyXP;
        shineMaterial = _shineMaterial;
        SetParam();
    }

    public void FindContract()
    {
        if (contractMissions.Length <= 0)
            return;

        // The team screen wins if both are set; if neither is set nothing opens.
        if (teamScreen != null)
            teamScreen.ShowFindWindow(player.ContractItem);
        else if (prematch != null)
        {
            prematch.ShowFindWindow(player.ContractItem);
        }

    }

    /// <summary>
    /// Draws a hero; null draws an empty card. Heroes of other players (isOwn false) are never
    /// grayed.
    /// </summary>
    public void SetPlayerData(PlayerData player, bool isOwn = true)
    {
        var controller = UIController.GetController();

        if (player == null)
        {
            if (Icon != null)
            {
                Icon.sprite = controller.GetEmptyIcon();
                Icon.color = Color.white;
            }
            if (TypeIcon != null)
                TypeIcon.gameObject.SetActive(false);
            if (BorderColor != null)
                BorderColor.gameObject.SetActive(false);
            if (Stars != null)
                foreach (var star in Stars)
                    star.gameObject.SetActive(false);
            return;
        }

        if (Icon != null)
        {
            var playerAvatar = controller.GetPlayerIcon(player.playerIconID, false);
            Icon.sprite = playerAvatar;
            // Enemy heroes are never grayed, even when isOwn is true.
            if (!player.IsAvailable && isOwn && !TeamData.enemies.ContainsKey(player.ID))
                Icon.color = Color.gray;
            else
                Icon.color = Color.white;
        }

        if (TypeIcon != null)
        {
            var typeIcon = controller.GetPlayerTypeIcon(player.playerType.ToString().ToLower());
            TypeIcon.gameObject.SetActive(true);
            TypeIcon.sprite = typeIcon;
        }

        if (BorderColor != null)
        {
            BorderColor.color = controller.GetColor(player.CurrentColor);
            BorderColor.gameObject.SetActive(true);
        }
        // Available heroes show every star, with the first ContractLevel opened: ContractLevel 2
        // on five stars gives 2 opened and 3 closed. Unavailable heroes hide all stars.
        if (Stars != null && Stars.Length > 0)
        {
            for (int i = 0; i < Stars.Length; ++i)
            {
                if (player.IsAvailable)
                {
                    Stars[i].gameObject.SetActive(true);
                    if (i < player.ContractLevel)
                    {
                        Stars[i].sprite = StarOpened;
                    }
                    else
                    {
                        Stars[i].sprite = StarClosed;
                    }
                }
                else
                {
                    Stars[i].gameObject.SetActive(false);
                }
            }
        }

        // contractMissions is looked up once per card and kept; it is not refreshed when the card
        // later shows a different hero.
        if (contractMissions.Length == 0)
        {
            UIController.FindMission(player.ContractItem ,ref contractMissions);
        }



    }

    public void ApplyXP()
    {
        // Sends the selected storage item and this hero to the server unless the hero's upgrade
        // level is locked. On success, TeamData is refreshed and the progress bar, level label and
        // XP text are rewritten, found by child path; a failed call leaves the card unchanged.
        if (player.IsLockedUpgradeLevel)
            return;
        ServerSide.GetServerSide().SetXP(StorageController.SelectedItem.id, player.ID, (XMLParser resp, string error) =>
        {
            if (resp != null && error == null)
            {
                TeamData.UpdateServerData(resp);
                ProgressBarExtension xpProgress = transform.Find("ProgressInfo/ProgressBar/Progress").GetComponent <ProgressBarExtension>();
                xpProgress.Progress = player.XP_Progress;

                Text levelLabel = transform.Find("ProgressInfo/Text").GetComponent<Text>();
                levelLabel.text = player.CurrentLevel.ToString();

                var xpText = transform.Find("XPText").gameObject;
                xpText.GetComponent<Text>().text = player.XP + " / " + player.NextXP;
            }
        });
    }

    /// <summary>
    /// Passes a null team screen, so prematch cards never show the plus marker and FindContract
    /// opens the prematch window.
    /// </summary>
    public void SetParam(PrematchWnd2 _prematch, int _playerID, Material _shineMaterial)
    {
        prematch = _prematch;
        SetParam(null, _playerID, false, _shineMaterial);
    }

    /// <summary>
    /// A card of the training selection screen: a tap on an available hero hands it to the
    /// training lobby and goes back there.
    /// </summary>
    public void SetParamTrainingSelector(int _playerID)
    {
        // AddListener adds to any listeners already there, so each call on the same card adds one
        // more handler; the handler acts only on available heroes.
        SetParam(null, _playerID, false, null);
        var btn = Icon.GetComponent<Button>();
        if (btn != null)
            btn.onClick.AddListener(() =>
            {
                if (player.IsAvailable)
                {
                    TrainingLobby.SelectedPlayer = player;
                    UIController.GetController().Back();
                }
            });
    }

    public void UpdateCheck()
    {
        // The check mark follows the hero's membership in the current prematch team.
        if(player != null && checkImg != null)
            checkImg.SetActive(player.IsInTeam(PrematchWnd2.teamType));
    }

    public void ToggleCheck()
    {
        if (player != null && player.IsAvailable)
        {
            // Only available heroes toggle. Removing is always allowed; adding is allowed only
            // while the team has fewer than 5. With 5 already in the team, an unchecked hero stays
            // out but a checked one can leave.
            if ((!player.IsInTeam(PrematchWnd2.teamType) && TeamData.TeamPlayers(PrematchWnd2.teamType).Length < 5) || player.IsInTeam(PrematchWnd2.teamType))
            {
                player.SetInTeam(PrematchWnd2.teamType, !player.IsInTeam(PrematchWnd2.teamType));
                if (checkImg != null)
                {
                    // The check mark shows what UpdateMatchPlayersIcons returns; this needs
                    // prematch, which only the prematch SetParam sets.
                    checkImg.SetActive(prematch.UpdateMatchPlayersIcons(player, false));
                }
                else
                    prematch.UpdateMatchPlayersIcons(player, false);
            }
        }
    }
}
