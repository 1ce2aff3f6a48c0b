/*
 * Drives the lobby header: player name, icon, team level, experience bar, premium bar, quest
 * button and chest animation. Start fills these once and runs any one-shot navigation queued in
 * static or TeamData flags. Update then polls TeamData every frame and redraws only what differs
 * from the values cached in curIconID, xp and premiumCashedExp. OnEnable restyles the quest button
 * each time the lobby is shown.
 */
using System.Linq;
using Welradex;
using UnityEngine;
using UnityEngine.UI;

public class LobbyController : MonoBehaviour
{
	[SerializeField]
	private Button storeButton;
	[SerializeField]
	private Button teamButton;
	[SerializeField]
	private Text PlayerNamePanel;
	[SerializeField]
	private Image PlayerIcon;
	private int curIconID;

	[SerializeField]
	private GameObject offersButton;
	[SerializeField]
	private TeamDataTextViewer userLevel;
	[SerializeField]
	private ProgressBarExtension xp_progressBar;
	private float xp;
	[SerializeField]
	private ProgressBarExtension premiumProgressBar;
	[SerializeField]
	private Text premiumLevelText;
	[SerializeField]
	private Image questBtn;
	[SerializeField]
	private Material questNewMat;
	[SerializeField]
	private Sprite questNewIcon;
	[SerializeField]
	private Sprite questNormIcon;
	[SerializeField]
	private GameObject chestAnimation;
	private float premiumCashedExp;

	/// <summary>
	/// Screen to open on the next Start. It is cleared after use, so the lobby opens it only once.
	/// </summary>
	public static Screens LoadedScreenTag = Screens.None;

	private void Start()
	{
		if(userLevel == null)
		{
			var levelViewer = transform.Find("PlayerProfile/Text").GetComponent<TeamDataTextViewer>();
			levelViewer.OnGetValue = () => TeamData.TeamLevel;
		}
		else
		{
			userLevel.OnGetValue = () => TeamData.TeamLevel;
		}

		if(PlayerNamePanel == null)
		{
			PlayerNamePanel = transform.Find("PlayerNamePanel/Text").GetComponent<Text>();
		}

		PlayerNamePanel.text = TeamData.UserName;

		if(LoadedScreenTag != Screens.None)
		{
			UIController.GetController().GotoScreen(LoadedScreenTag);
		}
		LoadedScreenTag = Screens.None;

		// The offers flag is reset before navigating, so the offer screen opens only once.
		if(TeamData.showOffers)
		{
			TeamData.showOffers = false;
			UIController.GetController().GotoScreenNotHidePrev(Screens.SingleOffer);
		}


		curIconID = TeamData.TeamIconID;
		if(PlayerIcon == null)
		{
			transform.Find("PlayerProfile").GetComponent<Image>().sprite = UIController.GetController().GetUserIcon(TeamData.TeamIconID);
		}
		else
		{
			PlayerIcon.sprite = UIController.GetController().GetUserIcon(TeamData.TeamIconID);
		}


		// The store button is made non-interactive when there are no store items.
		if(TeamData.storeItems == null || TeamData.storeItems.Count == 0)
		{
			storeButton.interactable = false;
		}

		//xp level update
		xp = (float)TeamData.CurrentLevelMinXP/(float)TeamData.CurrentLevelMaxXP;
		// Example: 30 of 120 gives a bar at 0.25.
		xp_progressBar.SetProgress(xp,TeamData.CurrentLevelMinXP,TeamData.CurrentLevelMaxXP);
	}

	void OnEnable()
	{
		if(TeamData.newQuestsCount > 0)
		{
			questBtn.sprite = questNewIcon;
			questBtn.material = questNewMat;
		}
		else
		{
			// A null material returns the button to the default UI material.
			questBtn.material =  null;
			questBtn.sprite = questNormIcon;
		}
	}

	void OnDisable()
	{
	}

	private void Update()
	{
		// Polled every frame, so icon and name changes made by other screens show up without
		// events.
		if(curIconID != TeamData.TeamIconID)
		{
			if(PlayerIcon == null)
			{
				transform.Find("PlayerProfile").GetComponent<Image>().sprite = UIController.GetController().GetUserIcon(TeamData.TeamIconID);
			}
			else
			{
				PlayerIcon.sprite = UIController.GetController().GetUserIcon(TeamData.TeamIconID);
			}
			curIconID = TeamData.TeamIconID;
		}

		if(PlayerNamePanel.text != TeamData.UserName)
		{
			PlayerNamePanel.text = TeamData.UserName;
		}

		// Sets the bar only when the team's ratio differs from the cached one, so the bar is not
		// reset every frame.
		float teamXp = (float)TeamData.CurrentLevelMinXP/(float)TeamData.CurrentLevelMaxXP;
		if(xp != teamXp)
		{
			xp = teamXp;
			xp_progressBar.SetProgress(xp,TeamData.CurrentLevelMinXP,TeamData.CurrentLevelMaxXP);
		}

		// Recomputes only when the item 9 count has changed and is not zero; with a count of 0 the
		// bar keeps its last value. The ratio follows the same steps as in the crystal shop: 250
		// between levels at 100 and 300 gives 0.75.
		if(TeamData.items.ContainsKey(9) && premiumCashedExp != TeamData.items[9].Count && TeamData.items[9].Count != 0)
		{//пересчёт PremiumLevel,progressBar,PremiumExp
			premiumCashedExp = TeamData.items[9].Count;
			var premiumLevel = TeamData.GetPremiumLevel();
			PremiumLevel premiumPrevLevel = null;
			float prog = 0;
			if(premiumLevel != null)
			{
				premiumLevelText.text = premiumLevel.Level.ToString();
				premiumPrevLevel = TeamData.GetPrevPremiumLevel(premiumLevel.Id);
				float curExp = TeamData.items[9].Count;
				if(premiumPrevLevel != null)
				{
					float levelExp = premiumLevel.PremiumExp - premiumPrevLevel.PremiumExp;
					float curLevelExp = (curExp-premiumPrevLevel.PremiumExp);
					prog = curLevelExp/levelExp;
				}
				else
				{
					prog = curExp/premiumLevel.PremiumExp;
				}

			}
			premiumProgressBar.Progress = prog;
		}
		// mustUpdateChest is consumed here, so the chest check runs once for each raised flag
		// rather than every frame.
		if(TeamData.chests != null && TeamData.mustUpdateChest)
		{
			TeamData.mustUpdateChest = false;
			// The animation shows while any chest is ready.
			bool ready = TeamData.chests.Values.Any(c => c.TimeToNextLeft == 0);
			if(chestAnimation.activeSelf != ready)
			{
				chestAnimation.SetActive(ready);
			}
		}
	}
}
