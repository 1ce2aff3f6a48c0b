/*
 * Shows one training slot in one of three states: a running training with progress timer and
 * rewards, a chosen but unstarted player, or an empty slot that invites a choice. UpdateMe picks
 * the state from TrainigInstance and selectedPlayer. It also shows premium tooltips when the team
 * level is below the slot's. While a training runs, a coroutine calls UpdateProgress every second,
 * which advances TimeSpent locally and asks the lobby to reload when an hour boundary passes.
 * Button handlers forward start, stop and player choice to the lobby.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TrainingRenderer : MonoBehaviour {
	public PlayerCardInfoSetting Icon;
	public CircleProgressBar ProgressBar;
	public Button FinishButton;
	public Text FinishButtonText;
    public GameObject AttractionPanel;
    public GameObject ToolTipButton1;
	public Text ToolTipButton1Text;
	public Text ToolTipButton2Text;
    public GameObject ToolTipButton2;
	[HideInInspector]
    public int PremiumLevel = 0;
    [HideInInspector]
    public ToolTip ToolTipItem;
    [HideInInspector]
    public TrainingLobby Lobby;
    public Training TrainigInstance;
	public GameObject RewardPanel;
	public Image Reward1Image;
	public Text Reward1Text;
	public Image Reward2Image;
	public Text Reward2Text;
	private PlayerData selectedPlayer;

    public PlayerData SelectedPlayer {
        set {
            selectedPlayer = value;
            UpdateMe();
        }
    }

    public void handler_getButtonClick()
    {
        if (TrainigInstance != null)
        {
            // For a running training, selectedPlayer is the hero that UpdateMe loaded from
            // TeamData.
            Lobby.StopTraining(selectedPlayer.ID);
        }
        else 
        {
            Lobby.StartTraining(selectedPlayer.ID);
        }
    }

    public void handler_iconClick()
    {
        PremiumLevel teamLevel = TeamData.GetPremiumLevel();

        // Slot 2 opens for team level 2 or higher; locked slots ignore the click.
        if (this.PremiumLevel <= teamLevel.Level)
        {
            UIController.GetController().GotoScreen(Screens.TrainigPlayerSelectScreen);
            this.Lobby.LastRendererClicked = this.PremiumLevel;
        }
    }

	private void Start () {
		UpdateMe();	
	}
	
	private IEnumerator TimerCoroutine()
	{
		while (true)
		{
			yield return new WaitForSeconds(1);
			if (TrainigInstance != null)
			{
				UpdateProgress();
			}
			else 
			{
				// Training gone: reset the bar and end the loop.
				ProgressBar.Progress = 0;
				break;
			}
		}
	}

	public void UpdateMe()
	{
		if (TrainigInstance != null)
		{
			ProgressBar.gameObject.SetActive(true);
			FinishButtonText.text = GameLanguage.GetText("training_finish");
			selectedPlayer = TeamData.players[TrainigInstance.HeroId];
			Icon.SetPlayerData(selectedPlayer, true);
			FinishButton.interactable = true;
			UpdateProgress();
            AttractionPanel.SetActive(false);
            // Stopping first keeps a single timer when UpdateMe runs again.
            StopAllCoroutines();
            StartCoroutine("TimerCoroutine");

			if (TrainigInstance.Results != null)
			{
				RewardPanel.SetActive(true);
				foreach (var item in TrainigInstance.Results)
				{
						// Key 5 is shown with the XP icon; any other key fills the second slot, so
						// with several such keys the last one iterated stays.
						if (item.Key == 5)
						{
							Reward1Image.sprite = UIController.GetController().GetXpIcon();
							Reward1Text.text    = item.Value.ToString();
						}
						else 
						{
							Reward2Image.sprite = AssetBundleLoader.GetContractIcon(item.Key);
							Reward2Text.text    = item.Value.ToString();
						}
				}
			}
			else 
			{
				RewardPanel.SetActive(false);
			}
		}
		else if(selectedPlayer != null)
		{
			FinishButtonText.text = GameLanguage.GetText("training_start");
			FinishButton.interactable = true;

			Icon.SetPlayerData(selectedPlayer, true);
			ProgressBar.gameObject.SetActive(false);
			ProgressBar.ProgressText.text = string.Empty;
		}
		else 
		{
			FinishButtonText.text = GameLanguage.GetText("training_start");
			FinishButton.interactable = false;
			Icon.SetPlayerData(null, true);
            AttractionPanel.SetActive(true);
			RewardPanel.SetActive(false);
			ProgressBar.gameObject.SetActive(false);
			ProgressBar.ProgressText.text = string.Empty;
		}

        // Example: slot 3 with team level 2 is locked and shows the Level of premium level 4.
        PremiumLevel slotLevel = TeamData.GetPremiumLevel(this.PremiumLevel + 1);
        PremiumLevel teamLevel = TeamData.GetPremiumLevel();

        if (slotLevel != null && this.PremiumLevel > teamLevel.Level)
        {
            ToolTipButton1.SetActive(true);
            ToolTipButton1Text.text = slotLevel.Level.ToString();
            var premiumCircle1 = ToolTipButton1.GetComponent<GreenPremiumCircleScript>();
            premiumCircle1.ItemToolTip = this.ToolTipItem;
            ToolTipButton2.SetActive(true);
            ToolTipButton2Text.text = slotLevel.Level.ToString();
            var premiumCircle2 = ToolTipButton2.GetComponent<GreenPremiumCircleScript>();
            premiumCircle2.ItemToolTip = this.ToolTipItem;
        }
        else 
        {
            ToolTipButton1.SetActive(false);
            ToolTipButton2.SetActive(false);

        }
	}

	public void TryUnselect()
	{
		// Only an unstarted selection is dropped; a running training keeps its hero.
		if (selectedPlayer != null && TrainigInstance == null)
		{
			selectedPlayer = null;
			Icon.SetPlayerData(null, true);
		}
	}

	private void UpdateProgress()
	{
		// TimeSpent counts minutes: 150 gives rest 30, a half-full bar and the text 2 hour.
		var rest     = TrainigInstance.TimeSpent % 60;
		var progress = rest / 60;
		ProgressBar.Progress = progress;
		ProgressBar.ProgressText.text = Mathf.Floor(TrainigInstance.TimeSpent / 60).ToString() + " " + GameLanguage.GetText("hour");
		var hour = Mathf.Floor(TrainigInstance.TimeSpent / 60);
		// Each one-second tick adds about 1/60 of a minute.
		TrainigInstance.TimeSpent += 0.0166f;

		// A new whole hour asks the server for fresh data; the 5 s cooldown keeps repeated ticks
		// from flooding it.
		if (Mathf.Floor(TrainigInstance.TimeSpent / 60) != hour)
			Lobby.LoadData(true);
	}
}
