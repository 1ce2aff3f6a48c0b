/*
 * Controls the PvP main screen. Start shows the loading block and loads PvP data from the server
 * unless it is already initialized, then picks a state. With no session (league id 0) it selects
 * the first league and shows the "pvprun" label. With three or more losses it goes to the session
 * end screen. Otherwise it focuses the session's league and locks scrolling. SetCost fills the
 * cost, flag, score, chevron and required team level for the selected league and sets it as
 * CampaignInfo.Current and LevelInfo.Current.
 */
using UnityEngine;
using UnityEngine.UI;
using XControls.Xml;
using ru.lorroto;
using System;

public class PVP_Main : MonoBehaviour
{
    [SerializeField]
    private GameObject loadedBlock;
    [SerializeField]
    private GameObject leftBlock;
    [SerializeField]
    private GameObject rightBlock;
    [SerializeField]
    private CostPanel leagueCostPanel;
    [SerializeField]
    private Image divisionFlag;
    [SerializeField]
    private Sprite[] divisionFlags;
    [SerializeField]
    private Image divisionChevrone;
    [SerializeField]
    private Sprite[] divisionChevrones;
    [SerializeField]
    private Text divisionScore;
    [SerializeField]
    private Text StartSessionBtnText;
    [SerializeField]
    private Button ScrollLeagueBtn_Left, ScrollLeagueBtn_Right;
    [SerializeField]
    private DragController LeaguesRect;

    [SerializeField]
    private Button PlayBtn;

    [SerializeField]
    private Button ShopBtn;

    [SerializeField]
    private RatingsWnd RatingWndPrefab;
    private RatingsWnd RatingWndInstance;
    [SerializeField]
    private GameObject rulesWndPref;

    /// <summary>
    /// Indexed by league position, the same as divisionFlags; it needs an entry for every league
    /// that SetCost can select.
    /// </summary>
    public int[] requiredTeamLevels;

    void Start()
    {
        loadedBlock.SetActive(true);
        leftBlock.SetActive(false);
        rightBlock.SetActive(false);

        if (!PVP_LeagueData.IsInit)
        {
            ServerSide.GetServerSide().PVP_Load((resp, error) =>
            {
                // A network failure comes with an empty reply and "connecterror".
                if (resp != null && error == null)
                {
                    PVP_LeagueData.Init(resp);

                    // A league id of 0 means no session is running, so the first league is
                    // selected and the start label is shown.
                    if (PVP_LeagueData.PvpSession.PvpLeagueId == 0)
                    {
                        SetHandledCost(0);
                        StartSessionBtnText.text = GameLanguage.GetText("pvprun");
                    }
                    else
                        if (PVP_LeagueData.PvpSession.LossCount >= 3)
                        {
                            // Subtracts 1 to turn the league's Index into the zero-based child
                            // position; for example, Index 2 scrolls to child 1.
                            SetHandledCost((PVP_LeagueData.leagues.GetLevelByID(PVP_LeagueData.PvpSession.PvpLeagueId).Index - 1));
                            UIController.GetController().GotoScreen(Screens.PVP_SessionEnd);
                        }
                        else
                        {
                            SetHandledCost((PVP_LeagueData.leagues.GetLevelByID(PVP_LeagueData.PvpSession.PvpLeagueId).Index - 1));
                            // Both scroll buttons are disabled, so the player stays on the league
                            // of the running session.
                            ScrollLeagueBtn_Left.interactable = ScrollLeagueBtn_Right.interactable = false;
                            StartSessionBtnText.text = GameLanguage.GetText("next");
                        }

                    loadedBlock.SetActive(false);
                    leftBlock.SetActive(true);
                    rightBlock.SetActive(true);

                    ShopBtn.interactable = PVP_LeagueData.shopItems != null && PVP_LeagueData.shopItems.Length > 0;
                }
            });
        }
        else
        {
            // With data already loaded, a running session skips this screen and goes straight to
            // the after-match or session end screen.
            if (PVP_LeagueData.PvpSession.PvpLeagueId != 0)
            {
                SetHandledCost((PVP_LeagueData.leagues.GetLevelByID(PVP_LeagueData.PvpSession.PvpLeagueId).Index - 1));

                if (PVP_LeagueData.PvpSession.LossCount >= 3)
                    UIController.GetController().GotoScreen(Screens.PVP_SessionEnd);
                else
                    UIController.GetController().GotoScreen(Screens.PVP_AfterMatch);
            }
            else
            {
                SetHandledCost(0);
                StartSessionBtnText.text = GameLanguage.GetText("pvprun");
            }

            loadedBlock.SetActive(false);
            leftBlock.SetActive(true);
            rightBlock.SetActive(true);
        }
        ShopBtn.interactable = PVP_LeagueData.shopItems != null && PVP_LeagueData.shopItems.Length > 0;

    }

    /// <summary>
    /// Updates the panels and then scrolls LeaguesRect to the same child, so the view and the shown
    /// league match.
    /// </summary>
    void SetHandledCost(int child)
    {
        SetCost(new Vector2(child, 0));
        LeaguesRect.SetScrollOnChild(child);
    }

    public void SetCost(Vector2 targetChild)
    {
        // The float is clamped and then truncated by the int cast; a value such as 1.7 selects
        // league 1.
        int leagueIndex = (int)Mathf.Clamp(targetChild.x, 0, (PVP_LeagueData.leagues.missions.Length));
        // The RequiredLevel component is added the first time it is needed if the Play button has
        // none.
        RequiredLevel reqLevel = PlayBtn.GetComponent<RequiredLevel>();
        if (PVP_LeagueData.leagues.missions.Length > 0)
        {
            PlayBtn.interactable = true;
            PVP_LeagueData.LeagueInfo mission = (PVP_LeagueData.LeagueInfo)PVP_LeagueData.leagues.missions[leagueIndex];
            // The entry cost is shown only when no session is running; during a session the cost
            // panel is cleared.
            if (PVP_LeagueData.PvpSession.PvpLeagueId == 0)
                leagueCostPanel.SetCost(mission.cost);
            else
                leagueCostPanel.SetCost(null);
            CampaignInfo.Current = PVP_LeagueData.leagues;
            LevelInfo.Current = mission;

            divisionFlag.gameObject.SetActive(true);
            divisionFlag.sprite = divisionFlags[leagueIndex];
            divisionScore.text = mission.Score.ToString();
            // The chevron comes from the division of the league's own stored score, through
            // PVP_LeagueData.GetDivision.
            divisionChevrone.sprite = divisionChevrones[PVP_LeagueData.GetDivision(mission.Score)];
            if (reqLevel == null)
                reqLevel = PlayBtn.gameObject.AddComponent<RequiredLevel>();
            reqLevel.Level = requiredTeamLevels[leagueIndex];
        }
        else
        {
            // This branch runs when there are no leagues: Play is disabled and the cost and flag
            // are hidden.
            Debug.LogError("count league not out of range: " + leagueIndex);
            PlayBtn.interactable = false;
            leagueCostPanel.SetCost(null);
            divisionFlag.gameObject.SetActive(false);
        }
    }

    public void ShowRatingWnd()
    {
        // Opens the ratings screen by its name.
        UIController.GetController().GotoScreen("PVP_Rating");

    }

    public void HideRatingWnd()
    {
        // Hides the instance only if one was assigned.
        if (RatingWndInstance != null)
            RatingWndInstance.gameObject.SetActive(false);
    }

    public void OnStartMission()
    {
        // With no session the player goes to the prematch screen; with a running session the
        // player goes to the after-match screen.
        if (PVP_LeagueData.PvpSession.PvpLeagueId == 0)
            UIController.GetController().GotoScreen(Screens.Prematch2);
        else
            UIController.GetController().GotoScreen(Screens.PVP_AfterMatch);
    }

    public void OnShowRules()
    {
        // Each call creates a new copy of the rules window from the prefab.
        Instantiate(rulesWndPref);
    }
}
