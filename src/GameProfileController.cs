/*
 * Fills the profile screen from TeamData and handles its edits. Start shows level, experience,
 * name, ID and icon, and brings the sound and music toggles in line with UIController. It also
 * builds one language button per entry in TeamData.languages and loads the selectable icons.
 * ChooseIcon and ChangeNickName send the change to the server. On a response with no error, they
 * apply the returned data and refresh the shown fields.
 */
using UnityEngine;
using UnityEngine.UI;
using XControls.Xml;

public class GameProfileController : MonoBehaviour 
{
	[SerializeField]
	private Text userName;
	[SerializeField]
	private InputField inField;
	[SerializeField]
	private Text userID;

	[SerializeField]
	private ProgressBarExtension xp_progress;

	[SerializeField]
	private Image userIcon;
	[SerializeField]
	private Image[] choose_userIcons;
	[SerializeField]
	private Text imgLevelText;
	[SerializeField]
	private Text imgLevelXPText;
	[SerializeField]
	private RectTransform checkLang;
	[SerializeField]
	private Button languageButton;
	[SerializeField]
	private RectTransform langPanel;
	[SerializeField]
	private ScrollRect langButtonParent;
	[SerializeField]
	private RectTransform langButtonGrid;
	[SerializeField]
	private GameObject langButtonPref;

	[SerializeField]
	private GameObject[] selectUserIconCheck;
	[SerializeField]
	private ToggleButton volBtn;
	[SerializeField]
	private ToggleButton musicBtn;

	void Start () 
	{
		// Example: a CurrentLevelMinXP of 30 and a CurrentLevelMaxXP of 120 give a bar at 0.25 and
		// the label 30/120.
		var xp = (float)TeamData.CurrentLevelMinXP/(float)TeamData.CurrentLevelMaxXP;
		xp_progress.Progress = xp;
		imgLevelXPText.text = TeamData.CurrentLevelMinXP + "/" + TeamData.CurrentLevelMaxXP;
		imgLevelText.text = TeamData.TeamLevel.ToString();
		userName.text = TeamData.UserName;

		userID.text = "ID: "+TeamData.UserID;

		userIcon.sprite = UIController.GetController ().GetUserIcon (TeamData.TeamIconID);

		SetIconSelection ();

		// A missing key defaults to 1, and the toggle is flipped only when its state differs.
		// Flipping also writes the toggle's own PlayerPrefs key.
		if (!PlayerPrefs.HasKey ("volume")) 
		{
			PlayerPrefs.SetInt ("volume", 1);
		}
		if (volBtn.IsOn != UIController.VolumeEnabled ()) 
		{
			volBtn.OnToggle ();
		}

		if (!PlayerPrefs.HasKey ("music")) 
		{
			PlayerPrefs.SetInt ("music", 1);
		}
		if (musicBtn.IsOn != UIController.MusicEnabled ()) 
		{
			musicBtn.OnToggle ();
		}

		foreach (var language in TeamData.languages) 
		{
			var btn = Instantiate (langButtonPref);
			btn.transform.GetChild(0).GetComponent<Text> ().text = language.Value.caption;
			btn.transform.SetParent (langButtonGrid);
			btn.transform.localScale = Vector3.one;
			var langButton = btn.GetComponent<LangButton> ();
			langButton.Code = language.Value.code;
			langButton.root = this;
		}
		// More than six languages turns on scrolling and pins the grid to its top edge, so it
		// grows downward.
		if (TeamData.languages.Count > 6) 
		{
			langButtonParent.enabled = true;
			langButtonGrid.pivot = new Vector2 (0.5f, 1.0f);
		}
		if (TeamData.languages.Count <= 1) 
		{
			languageButton.gameObject.SetActive (false);
		} 
		else 
		{
			SetCheckLangIcon ();
		}

		for (var i = 0; i < choose_userIcons.Length; i++) 
		{
			// Icon IDs start at 1, so slot i shows icon i + 1, matching SetIconSelection.
			choose_userIcons [i].sprite = AssetBundleLoader.GetUserIcon (i + 1);
		}
	}

	public void SetCheckLangIcon()
	{
		var lname = PlayerPrefs.GetString ("lang");
		SetCheckLangIcon (lname);
	}
	/// <summary>
	/// The button code is upper-cased but langName is not, so only an upper-case name matches: code
	/// en matches EN. The check mark moves under that button and the name is saved. With no match,
	/// nothing changes.
	/// </summary>
	public void SetCheckLangIcon(string langName)
	{
		var btns = langButtonParent.GetComponentsInChildren<LangButton> ();
		for (int i = 0; i < btns.Length; i++) 
		{
			if (btns [i].Code.ToUpper () == langName) 
			{
				checkLang.SetParent (btns [i].transform);
				checkLang.anchoredPosition = new Vector2 (106f, 30f);
				checkLang.localScale = Vector3.one;
				PlayerPrefs.SetString ("lang", langName);
				break;
			}
		}
	}

	public void ChooseIcon(int id)
	{
		ServerSide.GetServerSide().ChangeUserIcon(id.ToString(),(resp,error)=>
			{
			if(resp != null && error == null)
			{
				TeamData.UpdateServerData(resp);
				userIcon.sprite = UIController.GetController().GetUserIcon(TeamData.TeamIconID);
					SetIconSelection ();
				// The icon grid marks the new icon too.
				foreach (ChangeIconController grid in GetComponentsInChildren<ChangeIconController>())
					grid.Refresh();
			}
		});
	}

	private void SetIconSelection()
	{
		for (int i = 0; i < selectUserIconCheck.Length; i++) 
		{
			// Example: a TeamIconID of 3 activates only the mark at index 2.
			selectUserIconCheck [i].SetActive (TeamData.TeamIconID == i + 1);
		}
	}

	public void ChangeNickName()
	{
		ServerSide.GetServerSide().RenameNickName(inField.text,(resp,error)=>
			{
			if(resp != null && error == null)
			{
				TeamData.UpdateServerData(resp);

				// Here the bar shows the team's position between its level bounds: a TeamXP of 150
				// with bounds 100 and 200 gives 0.5.
				var xp = ((float)TeamData.TeamXP - (float)TeamData.TeamMinXP)/((float)TeamData.TeamMaxXP-(float)TeamData.TeamMinXP);
				xp_progress.Progress = xp;
				imgLevelXPText.text = TeamData.CurrentLevelMinXP + "/" + TeamData.CurrentLevelMaxXP;
				imgLevelText.text = TeamData.TeamLevel.ToString();
				userName.text = TeamData.UserName;
					userID.text = "ID: "+TeamData.UserID;
			}
		});

		// The input field closes as soon as the request is sent, not when the reply arrives.
		inField.DeactivateInputField ();
		inField.gameObject.SetActive (false);
	}

	public void ShowTutorial()
	{
	}

	public void CheckMusic()
	{
		UIController.ToggleMusic ();
	}
}
