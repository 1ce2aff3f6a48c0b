/*
 * Fills the between-rounds PvP screen from the static session and reward data. OnFinish ends the
 * session on the server and returns to the matching screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class PVP_AfterMatch : MonoBehaviour {
	
	[SerializeField] private Text roundTitle;
	[SerializeField] private Text leagueName;
	[SerializeField] private Text gerbWinText;
	[SerializeField] private Text getRewTextBtn; 


	[SerializeField] private Button toBattleBtn;
	[SerializeField] private Image[] hearts;

	[SerializeField] private CostPanel existRewardsPanel;
	[SerializeField] private CostPanel looseRewardsPanel;
	[SerializeField] private CostPanel winRewardsPanel;

	[SerializeField] private Sprite HeartOpen;


	void Start () {
		// The round number is wins plus losses, e.g. 2 wins and 1 loss shows round 3.
		roundTitle.text = string.Format((string)GameLanguage.GetText("round_n"), (PVP_LeagueData.PvpSession.WinCount + PVP_LeagueData.PvpSession.LossCount));
	    getRewTextBtn.text = (PVP_LeagueData.PvpRewards.currentItems == null || PVP_LeagueData.PvpRewards.currentItems.Length == 0) ? (string)GameLanguage.GetText("leave") : (string)GameLanguage.GetText("getreward");
        

		gerbWinText.text = PVP_LeagueData.PvpSession.WinCount.ToString();
		// Opens the first hearts.Length minus losses hearts: 3 hearts and 1 loss open two, and
		// with as many losses as hearts none open.
		for (int i = 0; i < hearts.Length - PVP_LeagueData.PvpSession.LossCount; i++) {
			hearts[i].sprite = HeartOpen;
		}

		existRewardsPanel.SetCost(PVP_LeagueData.PvpRewards.currentItems);
		looseRewardsPanel.SetCost(PVP_LeagueData.PvpRewards.looseItems);
		winRewardsPanel.SetCost(PVP_LeagueData.PvpRewards.winItems);

		leagueName.text = PVP_LeagueData.leagues.GetLevelByID(PVP_LeagueData.PvpSession.PvpLeagueId).levelName.Text;

		// Three or more losses block another battle.
		if (PVP_LeagueData.PvpSession.LossCount >= 3) {
			toBattleBtn.interactable = false;
		}

	}

    public void OnFinish() {
        ServerSide.GetServerSide().PVP_EndSession((resp, error) => {
            // Without a response the player is sent to the PvP main screen instead of the session
            // end screen.
            if (resp != null) {
			    PVP_LeagueData.UpdateInfo(resp);
                UIController.GetController().GoBackTo(Screens.PVP_SessionEnd);
			} else
			{
                UIController.GetController().GoBackTo(Screens.PVP_Main);
			}
        });
    }
	
	

}
