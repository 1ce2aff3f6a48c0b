/*
 * Runs the war lobby screen. On start it either sends the defenders or loads an already started
 * war. It then fills the place, the defenders, the fights-left text and one card per enemy. Update
 * counts down the wait before the next fight and unlocks the cards when the wait ends. Resetting
 * the wait, refreshing enemies and buying fights each call the server, merge the response into
 * shared team and war data, and rebuild the view through UpdateMe.
 */
using UnityEngine;
using UnityEngine.UI;
using XControls.Xml;

public class WarLobby : LoadingWindow {

    public GameObject WarEnemyPrefab;

    public Transform EnemiesBack;

    public PlayerCardInfoSetting[] DefendersList;

    public Text PowerText;

    public Text PlaceText;
    public Text WarsRemain;
    public Text TimeRemain;

    public GameObject CrystalPlate;

    public GameObject ResetButton;

    public GameObject RefreshEnemiesButton;

    public GameObject BuyAttemptsButton;

    public Text BuyAttemptsText;

    public Text CrystalText;

    public GameObject RulesPopUp;

	public GameObject ShieldIcon;
	public GameObject ShieldText;

	public ToolTip PlayersTooltip;

	/// <summary>
	/// Set when leaving for the defenders' editor, so coming back sends the edited team.
	/// </summary>
	bool isPrematchOpen;

	/// <summary>
	/// The first visit sets defenders and starts the war. Later visits only load state. Either path
	/// ends in Init, or on an error in the loader showing it for a while.
	/// </summary>
	void Start () {
        showLoader("loading");
        if (TeamData.WarData.WarStarted) {
            ServerSide.GetServerSide().WarLoad((response, error) => { 
			if (error != null) {
                    Debug.LogError("error while loading");
                    hideLoderWithTimer(error);
                    return;
                }
                // set new data
                TeamData.WarData.InitFromXML(response);
                Init();
            });
        } else if (!TeamData.WarData.WarStarted) {
            ServerSide.GetServerSide().WarSetDefenders((response, error) => { 
			if (error != null) {
                    Debug.LogError("error while set defenders");
                    hideLoderWithTimer(error);
                    return;
                }
                Debug.Log("war started");
                // Setting the started flag here makes every later Start take the load branch.
                TeamData.WarData.WarStarted = true;
                // Team-wide data is merged first, and then the war section is parsed from the same
                // response.
                TeamData.UpdateServerData(response);
                TeamData.WarData.InitFromXML(response);
                Init();
            });
        }
    }
	
	/// <summary>
	/// OnEnable also runs before Start on the first showing, when the flag is still false, so
	/// defenders are resent only on the return from the settings handler.
	/// </summary>
	void OnEnable () {
		if (isPrematchOpen) {
			isPrematchOpen = false;
			UpdateDefenders();
		}
	}

	void Update () {
        // inLoadingState and loadingBallImg come from LoadingWindow; while loading, the ball turns
        // at 100 degrees per second.
        if (inLoadingState) {
            loadingBallImg.rectTransform.Rotate(new Vector3(0, 0, 1), Time.deltaTime * 100);
        }
        // The countdown runs only while a wait is set and fights remain. The stored value goes
        // through Helper.GetCurrentTimeLeft, and when the span reaches zero the wait is cleared,
        // the cards unlock and the reset button hides.
        if (TeamData.WarData.TimeToNextFightLeft > 0 && TeamData.WarData.TodayFightsLeft > 0) {
            if (!TimeRemain.gameObject.activeSelf) {
                TimeRemain.gameObject.SetActive(true);
            }
            var timespan = Helper.GetCurrentTimeLeft(TeamData.WarData.TimeToNextFightLeft);
            if (timespan.TotalSeconds <= 0) {
                TeamData.WarData.TimeToNextFightLeft = 0;
                TimeRemain.gameObject.SetActive(false);
                EnableAllEnemyButtons();
                DisableResetTimeButton();
            } else {
                TimeRemain.text = (string)GameLanguage.GetText("war_lobby_battle_waiting") + " " + Helper.GetShortTimeString3(timespan, string.Empty);
            }
        }

		// This is checked every frame. Place 1 shows the shield and hides the refresh button.
		// Other places only hide the shield and leave the refresh button to the button logic.
		if (TeamData.WarData.Place == 1) {
			ShieldIcon.SetActive(true);
			ShieldText.SetActive(true);
			RefreshEnemiesButton.SetActive(false);
		} else {
			ShieldIcon.SetActive(false);
			ShieldText.SetActive(false);
		}
    }

    /// <summary>
    /// Sends the edited defenders and redraws only the defenders panel; the enemy cards and fight
    /// counts are not rebuilt.
    /// </summary>
    public void UpdateDefenders() {
        showLoader("loading");
        ServerSide.GetServerSide().WarUpdateDefenders((response, error) => {
            if (error != null) {
                hideLoderWithTimer("error");
                return;
			}
            TeamData.UpdateServerData(response);
            TeamData.WarData.UpdateFromXML(response, false);
            hideLoder();
            SetDefendersView();
        });
    }

    private void Init() {
        // Clearing the flag stops Update from spinning the loading ball.
        inLoadingState = false;
        hideLoder();
        PlaceText.text = TeamData.WarData.Place.ToString();
        SetDefendersView();
        UpdateMe();
    }
    
    private void UpdateMe() {
		var premiumLevel = TeamData.GetPremiumLevel ();

		// The limit is the premium level's fights a day.
		WarsRemain.text = (string)GameLanguage.GetText("war_lobby_battle_remain") + " <color=#F7941EFF>" + TeamData.WarData.TodayFightsLeft + "/" + premiumLevel.WarFightCount + " </color>";

		// DestroyImmediate removes the child at once, so childCount drops on each pass. Destroy is
		// deferred to the end of the frame, which would leave the count unchanged and keep this
		// loop from ending.
		while(EnemiesBack.childCount > 0) {
			DestroyImmediate(EnemiesBack.GetChild(0).gameObject);
		}
		if (TeamData.WarData.WarEnemyes != null) {
			foreach(WarEnemyPlayer enemy in TeamData.WarData.WarEnemyes.Values) {
				// Each card is parented without keeping its world position and gets the shared
				// tooltip for its pointer handlers.
				GameObject enemyInst = Instantiate(WarEnemyPrefab);
				enemyInst.transform.SetParent(EnemiesBack, false);
				EnemyCard enemyCard = enemyInst.GetComponent<EnemyCard>();
				enemyCard.SetPlayer(enemy);
				enemyCard.ToolTipLink = PlayersTooltip;
			}
		}
		// With no fights left, every card is locked, the wait and reset are hidden, and buying
		// fights is offered instead; nothing below runs.
		if (TeamData.WarData.TodayFightsLeft == 0) {
			DisableAllEnemyButtons();
			DisableResetTimeButton();
			EnableBuyAttemptsButton();
			return;
		}
		DisableBuyAttemptsButton();
		// After the early return above, only a pending wait locks the cards.
		if (TeamData.WarData.TodayFightsLeft == 0 || TeamData.WarData.TimeToNextFightLeft > 0) {	
			DisableAllEnemyButtons();
		} else {
			EnableAllEnemyButtons();
		}
		// The reset button needs a pending wait and a place other than 1. A 300 s wait with 2
		// fights left at place 4 shows the reset price; the same at place 1 hides it.
		if (TeamData.WarData.TimeToNextFightLeft > 0 && TeamData.WarData.TodayFightsLeft > 0 && TeamData.WarData.Place != 1 && TeamData.WarData.TodayFightsLeft != 0) {
			EnableResetTimeButton();
		} else {
			DisableResetTimeButton();
		}
    }

    private void SetDefendersView() {
        var players = TeamData.TeamPlayers(TeamType.WarDefender);
        // Only a team of exactly five defenders is drawn; any other count leaves the panel and the
        // power text as they were.
        if (players.Length == 5) {
            for (int i = 0; i < 5; i++) {
                DefendersList[i].SetPlayerData(players[i], true);
            }
            PowerText.text = (string)GameLanguage.GetText("war_lobby_power") + ": " + TeamData.TeamPlayersPower(players);
        }
    }

	private void DisableAllEnemyButtons() {
        foreach(Transform child in EnemiesBack) {
            EnemyCard card = child.gameObject.GetComponent<EnemyCard>();
            card.DisableButton();
        }
    }

    private void EnableAllEnemyButtons() {
        foreach(Transform child in EnemiesBack) {
            EnemyCard card = child.gameObject.GetComponent<EnemyCard>();
            card.EnableButton();
        }
    }

	private void DisableResetTimeButton() {
		// Also zeroes the wait in shared data, which stops Update's countdown. Hiding reset at
		// place 1 therefore drops any pending wait.
		TeamData.WarData.TimeToNextFightLeft = 0;
		CrystalPlate.SetActive(false);
		ResetButton.gameObject.SetActive(false);
		CrystalText.text = string.Empty;
		TimeRemain.gameObject.SetActive(false);
		// The refresh button shows only while fights remain today.
		if (TeamData.WarData.TodayFightsLeft > 0) {
			RefreshEnemiesButton.SetActive(true);
		} else {
			RefreshEnemiesButton.SetActive(false);
		}
	}
	
	/// <summary>
	/// Showing the reset price hides refresh, so the two are never offered together here.
	/// </summary>
	private void EnableResetTimeButton() {
		CrystalPlate.SetActive(true);
		ResetButton.gameObject.SetActive(true);
		RefreshEnemiesButton.SetActive(false);
		CrystalText.text = GetResetTimerPrice().ToString();
	}

    private void DisableBuyAttemptsButton() {
		CrystalPlate.SetActive(false);
        BuyAttemptsButton.SetActive(false);
    }

    private void EnableBuyAttemptsButton() {
        BuyAttemptsButton.SetActive(true);
        // Shows how many fight purchases remain, next to the crystal price of one purchase.
        BuyAttemptsText.text = TeamData.WarData.FightPurchasesLeft.ToString();
		CrystalPlate.SetActive(true);
		CrystalText.text = GetFightRefreshPrice().ToString();
    }

    public void hander_rulesButton() {
        RulesPopUp.SetActive(true);
    }

    public void hander_rateButton() {
        UIController.GetController().GotoScreen(Screens.WarRating);
    }

    public void hander_shopButton() {
        UIController.GetController().GotoScreen(Screens.WarStore);
    }

    public void hander_statButton() {
		UIController.GetController().GotoScreen(Screens.WarStat);
    }

    public void handler_settingsButton() {
        isPrematchOpen = true;
        PrematchWnd2.teamType = TeamType.WarDefender;
		UIController.GetController().GotoScreen(Screens.Prematch2);
    }

    /// <summary>
    /// With too few crystals in items[3], it opens the crystal shop instead.
    /// </summary>
    public void handler_resetButton() {
        // The crystal count is compared with the reset price from settings. A missing setting
        // makes the price 0, so any non-negative count passes.
        if (TeamData.items[(int)Currency.Crystalls].Count < GetResetTimerPrice()) {
            UIController.GetController().GotoScreen(Screens.CristalShop);
            return;
        }
        showLoader("loading");
        ServerSide.GetServerSide().WarResetMatchDeley((responce, error)=> {
            if (error != null) {
                hideLoderWithTimer(error);
                return;
            }
            hideLoder();
            TeamData.UpdateServerData(responce);
            TeamData.WarData.UpdateFromXML(responce, false);
            UpdateMe();
        });
    }

    public void handler_refreshEnemyesButton() {
        showLoader("loading");
        // Cards are removed before the request is sent, so an error leaves the list empty until
        // the next UpdateMe.
        while(EnemiesBack.childCount > 0) {
            DestroyImmediate(EnemiesBack.GetChild(0).gameObject);
        }
        ServerSide.GetServerSide().WarRefreshEnemies((responce, error)=> {
            if (error != null) {
                hideLoderWithTimer(error);
                return;
            }
            hideLoder();
            TeamData.UpdateServerData(responce);
            TeamData.WarData.UpdateFromXML(responce, false);
            UpdateMe();
        });
    }

    public void handler_buyAttemptsButton() {
        // Having no purchases left also routes to the crystal shop, the same as having too few
        // crystals.
        if (TeamData.items[(int)Currency.Crystalls].Count < GetFightRefreshPrice() || TeamData.WarData.FightPurchasesLeft == 0) {
            UIController.GetController().GotoScreen(Screens.CristalShop);
            return;
        }
        showLoader((string)GameLanguage.GetText("loading"));
        ServerSide.GetServerSide().WarResetFightPurchases((response, error)=> {
            if (error != null) {
                hideLoderWithTimer(error);
                return;
            }
            // A null response with no error does nothing, and the loader stays shown.
            if (response != null) {
                hideLoder();
                TeamData.UpdateServerData(response);
                TeamData.WarData.UpdateFromXML(response, false);
                UpdateMe();
            }
        });
    }

    public void handler_backButtonClick() {
        bool shouldGoBack = false;
        // Back is used only if some window in the screen list has a name containing Lobby_New;
        // otherwise the lobby is opened directly.
        foreach(GameObject wnd in UIController.sreensList) {
            if (wnd.name.Contains("Lobby_New")) {
                shouldGoBack = true;
                break;
            }
        }
        if (shouldGoBack) {
            UIController.GetController().Back();
        } else {
            UIController.GetController().GotoScreen(Screens.Lobby);
        }
    }

	/// <summary>
	/// Prices are read from the settings table by key and fall back to 0 when the key is absent.
	/// </summary>
	private int GetResetTimerPrice() {
		Setting setting;
		if (TeamData.settings.TryGetValue ("war_refresh_price", out setting)) {
			return (int)setting.Value;
		}
		return 0;
	}
	
	private int GetFightRefreshPrice() {
		Setting setting;
		if (TeamData.settings.TryGetValue ("war_fights_refresh_price", out setting)) {
			return (int)setting.Value;
		}
		return 0;
	}
}
