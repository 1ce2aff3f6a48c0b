/*
 * Shows the end of a PvP session for the session's league: it sets the flags and the chevron,
 * draws the progress bar at the score from before the session, and after one second animates it to
 * the final score. It then clears the session id and shows the end-session rewards.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using XControls.Xml;

public class PVP_SessionEnd : MonoBehaviour
{
    [SerializeField]
    private ProgressBarExtension scoreProgressBar;
    [SerializeField]
    private Text scoreDiff;
    [SerializeField]
    private Image divisionFlag;
    [SerializeField]
    private Image[] divisionChevroneImg;
    [SerializeField]
    private Image[] divisionFlagImg;
    [SerializeField]
    private CostPanel rewards;
    [SerializeField]
    private Sprite[] divisionFlags;
    [SerializeField]
    private Sprite[] full_divisionFlags;
    [SerializeField]
    private Sprite[] divisionChevrones;

    PVP_LeagueData.LeagueInfo mission;

    void Start()
    {
        mission = (PVP_LeagueData.LeagueInfo)PVP_LeagueData.leagues.GetLevelByID(PVP_LeagueData.PvpSession.PvpLeagueId);
        // Index minus 1 is the zero-based position in the flag arrays.
        int iconIndex = mission.Index - 1;

        for (int i = 0; i < divisionFlagImg.Length; i++)
            divisionFlagImg[i].sprite = divisionFlags[iconIndex];

        divisionFlag.sprite = full_divisionFlags[iconIndex];
        int division = PVP_LeagueData.GetDivision(mission.Score);

        for (int i = 0; i < divisionChevroneImg.Length; i++)
            divisionChevroneImg[i].sprite = divisionChevrones[division];

        // The score before the session is the final score minus the change; for example, a score
        // of 150 with a change of +60 starts the bar at 90.
        int startScore = mission.Score - PVP_LeagueData.PvpSession.ScoreDiff;
        float pMin = PVP_LeagueData.GetMinScoreDivision(startScore);
        float pMax = PVP_LeagueData.GetMaxScoreDivision(startScore);
        float progress = Helper.GetProgress(startScore, pMax, pMin);
        scoreProgressBar.SetProgress(progress, startScore, pMax);

        // Only a positive change gets a "+"; a negative value already carries its minus sign, and
        // zero shows as "0".
        scoreDiff.text = (PVP_LeagueData.PvpSession.ScoreDiff > 0 ? "+" : "") + PVP_LeagueData.PvpSession.ScoreDiff;

        // The delayed animation runs only when the score changed.
        if (PVP_LeagueData.PvpSession.ScoreDiff != 0)
            StartCoroutine(Wait());

        // Resetting the id makes the main screen treat the player as having no session from now
        // on.
        PVP_LeagueData.PvpSession.PvpLeagueId = 0;
        rewards.SetCost(PVP_LeagueData.PvpRewards.endSessionRewards);
    }

    IEnumerator Wait()
    {
        yield return new WaitForSeconds(1f);
        
        float pMin = PVP_LeagueData.GetMinScoreDivision(mission.Score);
        float pMax = PVP_LeagueData.GetMaxScoreDivision(mission.Score);
        float progress = Helper.GetProgress(mission.Score, pMax, pMin);
        
        scoreProgressBar.SetProgress(progress, mission.Score, pMax);
    }
}
