/*
 * Runs menu navigation as a stack of screen instances, with the last entry being the visible
 * screen. The GotoScreen variants move an existing instance to the top or create one from the
 * prefab whose tag matches, then play a click sound and raise OnWindowChanged. Back and GoBackTo
 * pop it again. The class also returns shared icons and colours, reads the sound settings, and
 * starts matches. For a match it asks the server first and only calls LoadMatch when the reply
 * allows it; LoadMatch tears down the menu and loads the match scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welradex;
using Welradex.Controller;
using UnityEngine;
using UnityEngine.UI;
using XControls.Xml;

/// <summary>
/// Основной класс. Управляет отображением всех остальных экранов
/// </summary>
public class UIController : MonoBehaviour
{
    /// <summary>
    /// Префаб первого открывающегося экрана
    /// </summary>
    public string firstScreenTag;
    public GameObject RequiredLevelPrefab;

    [SerializeField] Sprite crystallIcon;
    [SerializeField] Sprite goldIcon;
    [SerializeField] Sprite xpIcon;
    [SerializeField] Sprite warIcon;
    [SerializeField] Sprite[] playerTypeIcons;
    [SerializeField] Sprite emptyIcon;
    [SerializeField] Sprite[] emptyIconsPack;
    [SerializeField] Color contractColorWhite;
    [SerializeField] Color contractColorGreen_1;
    [SerializeField] Color contractColorGreen_2;
    [SerializeField] Color contractColorBlue_1;
    [SerializeField] Color contractColorBlue_2;
    [SerializeField] Color contractColorBlue_3;
    [SerializeField] Color contractColorPurple_1;
    [SerializeField] Color contractColorPurple_2;
    /// <summary>
    /// Звук нажатия кнопок
    /// </summary>
    [SerializeField] AudioClip[] buttonClicks;
    /// <summary>
    /// Список всех экранов
    /// </summary>
    [SerializeField] GameObject[] screenPrefabs;
    [SerializeField] AudioSource volumeSource;
    [SerializeField] AudioSource musicSource;
    GameObject menu;
    /// <summary>
    /// Static, so it outlives this component and is shared by every instance; Start and OnDestroy
    /// clear it.
    /// </summary>
    static List<GameObject> screenStack = new List<GameObject>();
    /// <summary>
    /// Returns the stack list itself, so callers that change it change navigation state.
    /// </summary>
    public static List<GameObject> sreensList { get { return screenStack; } }
    /// <summary>
    /// Raised with the tag of the new top screen whenever the stack changes.
    /// </summary>
    public event Action<string> OnWindowChanged;
    /// <summary>
    /// Set by LoadMatch once the menu objects are destroyed, so MenuInterfaceIsShow stops reading
    /// menu.
    /// </summary>
    bool releaseAll = false;
    Dictionary<PlayerData.PlayerColor, Color> ContractColors;

    void Awake()
    {
        ContractColors = new Dictionary<PlayerData.PlayerColor, Color>();

        // Undefined gets white at half brightness with full alpha: (1,1,1,1)/2 is
        // (0.5,0.5,0.5,0.5), and the alpha is reset to 1.
        Color color = contractColorWhite / 2;
        color.a = 1;
        ContractColors[PlayerData.PlayerColor.Undefined] = color;
        ContractColors[PlayerData.PlayerColor.white] = contractColorWhite;
        ContractColors[PlayerData.PlayerColor.green_1] = contractColorGreen_1;
        ContractColors[PlayerData.PlayerColor.green_2] = contractColorGreen_2;
        ContractColors[PlayerData.PlayerColor.blue_1] = contractColorBlue_1;
        ContractColors[PlayerData.PlayerColor.blue_2] = contractColorBlue_2;
        ContractColors[PlayerData.PlayerColor.blue_3] = contractColorBlue_3;
        ContractColors[PlayerData.PlayerColor.purple_1] = contractColorPurple_1;
        ContractColors[PlayerData.PlayerColor.purple_2] = contractColorPurple_2;
    }


    void Start()
    {
        menu = GameObject.FindGameObjectWithTag("MenuInterface");
        screenStack.Clear();

        if (!string.IsNullOrEmpty(firstScreenTag))
        {
            // The first screen is created and pushed without SetActive, the Activated message or
            // WindowChanged. Instantiate throws when no prefab carries the tag.
            screenStack.Add(Instantiate(System.Array.Find(screenPrefabs, prefab => prefab.tag == firstScreenTag)));
        }


        if (musicSource != null)
        {
            if (MusicEnabled())
                musicSource.Play();
            else
                musicSource.Stop();
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (CurrentScreen != null)
            {
                // Unity appends "(Clone)" to instantiated names, so this matches the lobby
                // instance: Escape quits from the lobby and goes back everywhere else.
                if (CurrentScreen.name == "Lobby_New(Clone)")
                {
                    Application.Quit();
                }
                else
                {
                    Back();
                }
            }
        }
    }

    public GameObject CurrentScreen
    {
        get { return screenStack.Count > 0 ? screenStack[screenStack.Count - 1] : null; }
    }

    public T GotoScreenType<T>(Screens screen) where T : Component
    {
        return GotoScreenType<T>(screen.ToString());
    }

    /// <summary>
    /// Загружает следующее окно
    /// </summary>
    /// <param name="screenTag">Prefab экрана</param>
    public T GotoScreenType<T>(string screenTag) where T : Component
    {
        // A screen already in the stack is pulled out and pushed again rather than created twice,
        // so each tag appears once.
        GameObject screen = screenStack.Find(s => s.tag == screenTag);

        if (screen == null)
        {
            screen = Instantiate(System.Array.Find(screenPrefabs, prefab => prefab.tag == screenTag));
        }
        else
        {
            screenStack.Remove(screen);
        }

        if (screen != null)
        {
            bool fromLobby = false;

            // The target was already removed from the stack, so CurrentScreen here is the screen
            // being hidden, and fromLobby tells the new screen whether it came from the lobby.
            if (CurrentScreen != null)
            {
                CurrentScreen.SetActive(false);
                fromLobby = (CurrentScreen.GetComponent<LobbyController>() != null);
            }

            screenStack.Add(screen);

            screen.SetActive(true);
            // DontRequireReceiver lets screens that have no Activated method ignore the call.
            screen.SendMessage("Activated", fromLobby, SendMessageOptions.DontRequireReceiver);

            // Puts the screen last among its siblings so it draws above them.
            screen.transform.SetAsLastSibling();
            OnPlayClick();
            WindowChanged();
            // The double cast lets the generic type pass through the non-generic GetComponent; the
            // result is null when the screen lacks a T component.
            return (T)(object)screen.GetComponent(typeof(T));
        }

        return null;
    }


    /// <summary>
    /// Same steps as GotoScreenType but returns nothing; keep the two in step when changing either.
    /// </summary>
    public void GotoScreen(string screenTag)
    {
        GameObject screen = screenStack.Find(s => s.tag == screenTag);

        if (screen == null)
        {
            screen = Instantiate(System.Array.Find(screenPrefabs, prefab => prefab.tag == screenTag));
        }
        else
        {
            screenStack.Remove(screen);
        }

        if (screen != null)
        {
            bool fromLobby = false;

            if (CurrentScreen != null)
            {
                CurrentScreen.SetActive(false);
                fromLobby = (CurrentScreen.GetComponent<LobbyController>() != null);
            }

            screenStack.Add(screen);

            screen.SetActive(true);
            screen.SendMessage("Activated", fromLobby, SendMessageOptions.DontRequireReceiver);

            screen.transform.SetAsLastSibling();
            OnPlayClick();
            WindowChanged();
        }
    }

    public void LogButtonPress(string screenTag)
    {
        // Only these three tags write an analytics event; any other tag does nothing.
        switch (screenTag)
        {
            case "Company" :
                AnalyticsManager.WriteAnalyticData("main_campaing_open");
                break;
            case "TeamScreen" :
                AnalyticsManager.WriteAnalyticData("main_team_open");
                break;
            case "Storage" :
                AnalyticsManager.WriteAnalyticData("main_inventory_open");
                break;
        }
    }

    /// <summary>
    /// Загружает следующее окно
    /// </summary>
    /// <param name="screenTag">Prefab экрана</param>
    public void GotoScreenNotHidePrev(string screenTag)
    {
        // Unlike GotoScreen, the previous top stays active, so the new screen shows as an overlay.
        // It gets no Activated message and no sibling reordering.
        Debug.Log($"GotoScreenNotHidePrev with tag: {screenTag}");
        GameObject screen = screenStack.Find(s => s.tag == screenTag);
        if (screen == null)
        {
            screen = Instantiate(System.Array.Find(screenPrefabs, prefab => prefab.tag == screenTag));
        }
        else
        {
            screenStack.Remove(screen);
        }

        screen.SetActive(true);
        screenStack.Add(screen);

        OnPlayClick();
        WindowChanged();
    }

    public void GotoScreen(Screens screen)
    {
        this.GotoScreen(screen.ToString());
    }

    public void GotoScreenNotHidePrev(Screens screen)
    {
        this.GotoScreenNotHidePrev(screen.ToString());
    }


    void LoadMatch(string sceneName)
    {
        // Set before the menu is destroyed so MenuInterfaceIsShow cannot touch the destroyed
        // object.
        releaseAll = true;

        DestroyImmediate(GameObject.FindGameObjectWithTag("MenuInterface"));
        // Stack screens are separate instances, so each is destroyed here and the list is cleared.
        screenStack.ForEach(s => DestroyImmediate(s));
        screenStack.Clear();
        LevelInfo.EnemyInfo[] enemies = LevelInfo.Current.enemies;
        Debug.Log("LOAD MATCH ID: " + LevelInfo.Current.ID, gameObject);
        // Takes exactly the first five enemies of the current level, so the level must define at
        // least five.
        PlayerData[] enemyPlayers =
            {
                enemies[0].Player,
                enemies[1].Player,
                enemies[2].Player,
                enemies[3].Player,
                enemies[4].Player,
            };        
        
        // In tutorial step 4 each enemy is replaced by its Copy() result with LevelAddition set to
        // 4 before the match starts.
        if (LobbyTutorial.s_GetStep() == TutorialStep.Step_4)
        {
            for (int idx = 0; idx < enemyPlayers.Length; ++idx)
            {
                PlayerData enemyData = enemyPlayers[idx].Copy();
                enemyData.LevelAddition = 4;
                enemyPlayers[idx] = enemyData;
            }
        }
        
        // Match data is set up before the scene load begins.
        GameController.InitMatch(TeamData.TeamPlayers(), enemyPlayers);

        AsyncLoader.LoadLevel(sceneName, true, true);
    }

    /// <summary>
    /// Return to the previous screen
    /// </summary>
    public void Back()
    {
        // Does nothing to the stack when only one screen is left, but the click sound still plays.
        if (screenStack.Count > 1)
        {
            int currentIndex = screenStack.IndexOf(CurrentScreen);
            if(currentIndex == (screenStack.Count - 1)){
                Destroy(CurrentScreen);
            }
            else
            {
                CurrentScreen.SetActive(false);
            }

            screenStack.RemoveAt(screenStack.Count - 1);

            // A destroyed GameObject compares equal to null in Unity, so a dead entry under the
            // popped screen is skipped by popping again.
            if (CurrentScreen != null)
                {
                    CurrentScreen.SetActive(true);
                    CurrentScreen.SendMessage("Activated", false, SendMessageOptions.DontRequireReceiver);
                    WindowChanged();
                }
                else
                {
                    Back();
                }
        }

        OnPlayClick();
    }

    public void GoBackTo(string screen)
    {
        print("GOback");
        // Destroys only the top screen, then GotoScreen reuses the target if it is still stacked
        // or creates it. Nothing happens when the target is already on top.
        if (screenStack.Count > 1 && CurrentScreen != null && CurrentScreen.tag != screen)
        {
            Debug.Log($"destroy screen {CurrentScreen}");
            Destroy(CurrentScreen);
            screenStack.RemoveAt(screenStack.Count - 1);
            GotoScreen(screen);
        }

        OnPlayClick();
    }

    public void GoBackTo(Screens screen)
    {
        this.GoBackTo(screen.ToString());
    }

    /// <summary>
    /// Searches for the controller in anywhere of scene
    /// </summary>
    /// <returns></returns>
    public static UIController GetController()
    {
        try
        {
            // FindGameObjectWithTag throws when the tag is not defined; that error is logged here
            // and null is returned.
            GameObject go = GameObject.FindGameObjectWithTag("UIController");
            if (go != null)
            {
                return go.GetComponent<UIController>();
            }
            return null;
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
            return null;
        }
    }

    public bool MenuInterfaceIsShow()
    {
        // False after LoadMatch or when no "MenuInterface" object was found in Start.
        return (!this.releaseAll && this.menu != null) ? this.menu.activeSelf : false;
    }

    /// <summary>
    /// Set the latest league to main screen
    /// </summary>
    public void GoToCurrentCompany()
    {
        // Picks the mission to show first, then opens the lobby.
        SetCurrentMission();

        GotoScreen(Screens.Lobby);
    }


    public Sprite GetPlayerIcon(int id, bool bigPortrait)
    {
        // Enemy ids map to the portrait id stored on that enemy before the lookup.
        if (TeamData.enemies.ContainsKey(id))
            id = ((Dictionary<int, PlayerData>)TeamData.enemies)[id].playerIconID;

        Sprite sprite = AssetBundleLoader.GetPlayerIcon(id, bigPortrait);
        if (sprite == null)
        {
            Debug.LogWarning("unknown player id: " + id + (bigPortrait ? "_big" : string.Empty));

            // Team players fall back to the icon named "player_pack_" plus their packID, or to
            // null when none matches. Other ids get emptyIcon.
            if (TeamData.players.ContainsKey(id))
                sprite = Array.Find(emptyIconsPack, icon => icon.name == "player_pack_" + TeamData.players[id].packID);
            else
                sprite = emptyIcon;
        }

        return sprite;
    }

    public Sprite GetPlayerTypeIcon(string name)
    {
        // Compares names without regard to case.
        Sprite sprite = Array.Find(playerTypeIcons, icon => icon.name.ToLower() == name.ToLower());
        if (sprite == null)
        {
            Debug.LogWarning("unknown type: " + name);
            sprite = emptyIcon;
        }

        return sprite;
    }

    /// <summary>
    /// Searches and returns an icon of item by ID
    /// </summary>
    /// <returns>The item icon</returns>
    /// <param name="id">ID of item</param>
    public Sprite GetItemIcon(int id)
    {
        Sprite sprite = AssetBundleLoader.GetItemIcon(id);

        if (sprite == null)
        {
            Debug.LogWarning("unknown item id: " + id);
            // Loaded from a Resources path on every miss, not cached here.
            sprite = Resources.Load<Sprite>("ItemIcons/emptyIcon");
        }

        return sprite;
    }

    /// <summary>
    /// Searches and returns an icon of contract by ID
    /// </summary>
    /// <returns>The contract icon.</returns>
    /// <param name="id">ID of contract</param>
    public Sprite GetContractIcon(int id)
    {
        Sprite sprite = AssetBundleLoader.GetContractIcon(id);

        if (sprite == null)
        {
            Debug.LogWarning("unknown contract id: " + id);
            sprite = Resources.Load<Sprite>("ContractIcons/emptyIcon");
        }

        return sprite;
    }

    public Sprite GetUserIcon(int id)
    {
        Sprite sprite = AssetBundleLoader.GetUserIcon(id);

        if (sprite == null)
        {
            Debug.LogWarning("unknown user icon id: " + id);
            sprite = Resources.Load<Sprite>("Users/defaultIcon");
        }

        return sprite;
    }

    public Sprite GetEmptyIcon()
    {
        return Resources.Load<Sprite>("ItemIcons/emptyIcon");
    }

    public Sprite GetCrystalIcon()
    {
        return crystallIcon;
    }

    public Sprite GetGoldIcon()
    {
        return goldIcon;
    }

    public Sprite GetXpIcon()
    {
        return xpIcon;
    }

    public Sprite GetWarIcon()
    {
        return warIcon;
    }

    public Color GetColor(PlayerData.PlayerColor type)
    {
        // Colours not in the table fall back to the Undefined entry set in Awake.
        return ContractColors.ContainsKey(type)
               ? ContractColors[type]
               : ContractColors[PlayerData.PlayerColor.Undefined];
    }


    public void OnAutoMatchStart()
    {
        // Without auto fights left the crystal shop opens; without enough energy the energy shop
        // opens. Only after both checks does the server request go out.
        if (LevelInfo.Current.AutoFightsLeft <= 0)
        {
            GotoScreen(Screens.CristalShop);
            return;
        }

        var energyTimeCount = TeamData.GetEnergyTimeCount();

        if (energyTimeCount < LevelInfo.Current.EnergyCost)
        {
            GetController().GotoScreen(Screens.ExchangeEnergyShop);
            return;
        }
        // The callback runs later. Only "connecterror" and "1004" get a screen; any other error
        // code shows nothing.
        ServerSide.GetServerSide().MissionAutowin(LevelInfo.Current.ID, (XMLParser resp, string error) =>
        {
            if (error != null)
            {
                if (error == "connecterror")
                {
                    StandartErrorScreenScript errorScreen =
                       GetController().GotoScreenType<StandartErrorScreenScript>(Screens.StandartErrorScreen);
                    if (errorScreen != null)
                        errorScreen.SetMessage(GameLanguage.GetText("connectionTimeout"));
                }

                else if (error == "1004")
                {
                    GetController().GotoScreen(Screens.ExchangeEnergyShop);
                }
            }
            else if (resp != null)
            {
                // Static state for the after-match screen is filled in before the "Main" scene
                // loads.
                AftermatchWnd.isAutomach = true;
                LobbyController.LoadedScreenTag = Screens.AftermatchWnd;
                LevelInfo.lastLevelId = LevelInfo.Current.ID;
                CampaignInfo.lastCompainghId = CampaignInfo.Current.id;
                AftermatchWnd.Init(error == null ? resp : null);

                AsyncLoader.LoadLevel("Main", true, false);
                return;
            }
            else
                GotoScreen(Screens.Lobby);
        });
    }
    /// <summary>
    /// Guards against starting a second match request while one is waiting; every branch that ends
    /// the attempt clears it.
    /// </summary>
    bool matchStartPending;

    public void OnMatchStart()
    {
        if (matchStartPending)
            return;
        matchStartPending = true;

        // PvP leagues skip the energy check here and go through the PvP session requests.
        bool pvpLeague = (CampaignInfo.Current is PVP_LeagueData.CampaignLeagueInfo);

        if (!pvpLeague)
        {
            var energyTimeCount = TeamData.GetEnergyTimeCount();

            if (energyTimeCount < LevelInfo.Current.EnergyCost)
            {
                matchStartPending = false;
                GetController().GotoScreen(Screens.ExchangeEnergyShop);
                return;
            }
            // The event name includes the campaign id, so campaign 3 gives
            // "campaing3_match_start", with the level index as "level_id".
            AnalyticsManager.WriteAnalyticData("campaing" + CampaignInfo.Current.id.ToString() + "_match_start","level_id",LevelInfo.Current.Index.ToString());
            ServerSide.GetServerSide().StartMission(LevelInfo.Current.ID, (XMLParser resp, string error) =>
            {
                // Cleared first so a new start can be tried whatever the reply was.
                matchStartPending = false;

                if (error != null)
                {
                    if (error == "connecterror")
                    {
                        StandartErrorScreenScript errorScreen =
                            GetController().GotoScreenType<StandartErrorScreenScript>(Screens.StandartErrorScreen);
                        if (errorScreen != null)
                            errorScreen.SetMessage(GameLanguage.GetText("connectionTimeout"));
                    }
                    else if (error == "Not enough energy")
                    {
                        GetController().GotoScreen(Screens.ExchangeEnergyShop);
                    }
                }
                else if (resp != null)
                {
                    // The match loads both with a reply and with an empty reply.
                    LoadMatch("Match");
                }
                else
                    LoadMatch("Match");
            });
        }
        else
        {
            // A league id of 0 means no session is open yet, so one is requested before the
            // mission.
            if (PVP_LeagueData.PvpSession.PvpLeagueId == 0)
            {
                ServerSide.GetServerSide().PVP_StartSession((XMLParser resp, string error) =>
                {
                    if (error != null)
                    {
                        // Only 1006 goes on to a request of its own; any other error ends the start here.
                        matchStartPending = error == "1006";
                        if (error == "connecterror")
                        {
                            StandartErrorScreenScript errorScreen =
                                GetController().GotoScreenType<StandartErrorScreenScript>(Screens.StandartErrorScreen);
                            if (errorScreen != null)
                                errorScreen.SetMessage(GameLanguage.GetText("connectionTimeout"));
                        }
                        else if (error == "Not enough energy")
                        {
                            GetController().GotoScreen(Screens.ExchangeEnergyShop);
                        }
                        else if (error == "1006")
                        {
                            ServerSide.GetServerSide().PVP_StartMission(_PVP_StartMissionResponce);
                        }
                    }
                    else if (resp != null)
                    {
                        // A successful session reply is handled like a mission reply and loads the
                        // match directly.
                        _PVP_StartMissionResponce(resp, error);
                    }
                });
            }
            else
            {
                // With a session already open, the mission is requested directly.
                ServerSide.GetServerSide().PVP_StartMission(_PVP_StartMissionResponce);
            }
        }
    }
    /// <summary>
    /// Shared reply handler for every PvP start path. An error shows its raw text on the error
    /// screen, and success rebuilds the enemy list, marks the team and loads the match.
    /// </summary>
    private void _PVP_StartMissionResponce(XMLParser resp, string error)
    {
        matchStartPending = false;
        if (error != null)
        {
            StandartErrorScreenScript errorScreen = GetController().GotoScreenType<StandartErrorScreenScript>(Screens.StandartErrorScreen.ToString());
            if (errorScreen != null)
                errorScreen.SetMessage(error);
        }
        else
        {
            // The reply's league (the session's heroes) and session; it ends in UpdateServerData.
            PVP_LeagueData.UpdateInfo(resp);

            // A reply with no enemies stops here before any match setup, leaving the current team
            // untouched.
            if (resp["PvpEnemies"] == null)
            {
                Debug.LogError("node 'PvpEnemies' is empty");
                return;
            }

            // The cast requires LevelInfo.Current to be a PvP league entry at this point.
            PVP_LeagueData.LeagueInfo league = (PVP_LeagueData.LeagueInfo)LevelInfo.Current;
            league.enemies = new LevelInfo.EnemyInfo[resp["PvpEnemies"].ChildNodes.Count];

            for (int i = 0; i < league.enemies.Length; i++)
            {
                league.enemies[i] = new LevelInfo.EnemyInfo(resp["PvpEnemies"].ChildNodes[i]);
            }

            // Apply teams
            if (league.players != null && league.players.Length > 0)
            {
                // Everyone is dropped from the team first, so only the ids listed by the league
                // end up in it.
                foreach (var player in TeamData.players.Values)
                {
                    player.InTeam = false;
                }
                for (int i = 0; i < league.players.Length; i++)
                {
                    TeamData.players[league.players[i]].InTeam = true;
                }
            }
            LoadMatch("Match");
        }
    }

    void WindowChanged()
    {
        // Passes the tag of the screen now on top; it is raised only when someone has subscribed.
        if (OnWindowChanged != null)
            OnWindowChanged(CurrentScreen.tag);
    }

    public static void OnPlayClick()
    {
        UIController uiController = GetController();
        if (uiController != null && uiController.buttonClicks.Length > 0 && VolumeEnabled())
        {
            // Random.Range with ints excludes the upper bound, so three clips give index 0, 1 or
            // 2.
            int index = UnityEngine.Random.Range(0, uiController.buttonClicks.Length);
            uiController.volumeSource.PlayOneShot(uiController.buttonClicks[index]);
        }
    }

    public static bool MusicEnabled()
    {
        // A missing key counts as enabled; a stored value counts only when it is exactly 1.
        if (PlayerPrefs.HasKey("music"))
            return PlayerPrefs.GetInt("music") == 1;
        return true;
    }

    public static bool VolumeEnabled()
    {
        if (PlayerPrefs.HasKey("volume"))
            return PlayerPrefs.GetInt("volume") == 1;
        return true;
    }

    void OnDestroy()
    {
        if (screenStack != null)
        {
            // Stacked screens are not children of this object, so they are destroyed explicitly
            // and the static list emptied.
            screenStack.ForEach(s => DestroyImmediate(s));
            screenStack.Clear();
        }
    }

    /// <summary>
    /// Вкл/выкл звуков
    /// </summary>
    public static void ToggleMusic()
    {
        // Only applies the stored "music" setting; the caller must write the preference before
        // calling for the switch to take effect.
        UIController uiController = GetController();
        if (uiController != null && uiController.musicSource != null)
        {
            if (MusicEnabled())
                uiController.musicSource.Play();
            else
                uiController.musicSource.Stop();
        }
    }

    public void SetCurrentMission()
    {
        // Tracks the highest campaign key as a fallback when no open mission exists.
        int maxCampaignId = -1000;
        foreach (var company in TeamData.levels)
        {
            maxCampaignId = Mathf.Max(maxCampaignId, company.Key);

            for (int mission = 0; mission < company.Value.missions.Length; mission++)
            {
                LevelInfo level = company.Value.missions[mission];
                // Each later match overwrites the earlier one, so the last available, unpassed
                // mission in enumeration order becomes current.
                if (level.available && !level.isPassed)
                {
                    CampaignInfo.Current = company.Value;
                    LevelInfo.Current = level;
                }
            }
        }

        // Both fallbacks apply only to values still null: the highest campaign, then its last
        // mission.
        if (CampaignInfo.Current == null)
            CampaignInfo.Current = TeamData.levels[maxCampaignId];
        if (LevelInfo.Current == null)
            LevelInfo.Current = CampaignInfo.Current.missions[CampaignInfo.Current.missions.Length-1];
    }

    public static bool CanFindMission(ItemInfo item)
    {
        if (item == null)
            return false;
        
        foreach (var campaign in TeamData.levels)
        {
            var levels = campaign.Value.missions;
            
            foreach (var level in levels)
            {
                // Only big missions count, and only when available and listing the item among
                // their rewards.
                if (!level.IsBig)
                    continue;
                
                var rewards = level.rewardID;
                
                foreach (var rewardId in rewards) 
                    if(level.available && rewardId == item.id)
                        return true;
            }
        }
        
        return false;
    }

    public static void FindMission(ItemInfo item, ref KeyValuePair<int, int>[] missions)
    {
        if (item == null)
            return;
        
        var found = new List<KeyValuePair<int, int>>();
        
        foreach (var campaign in TeamData.levels)
        {
            var levels = campaign.Value.missions;
            
            foreach (var level in levels)
            {
                if (!level.IsBig)
                    continue;
                
                var rewards = level.rewardID;
                    
                foreach (var rewardId in rewards)
                    if(level.available && rewardId == item.id)
                        found.Add(new KeyValuePair<int, int>(campaign.Key, level.ID));
            }
        }

        // List.Sort is not stable, so the final order is by level ID, and pairs with equal IDs
        // keep no set campaign order.
        found.Sort((a, b) => a.Key.CompareTo(b.Key));
        found.Sort((a, b) => a.Value.CompareTo(b.Value));

        // Array.Resize creates a new array when missions is null, so the copy always fits.
        Array.Resize(ref missions, found.Count);
        found.CopyTo(0, missions, 0, Mathf.Min(found.Count, missions.Length));
    }
}
