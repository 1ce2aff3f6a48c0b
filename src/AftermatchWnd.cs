/*
 * Shows the result window after a match. The static Init parses the server's result XML into
 * static fields (win flag, gold and XP strings, an item-to-count reward map, a star count) and
 * passes the document on to TeamData. It has to run before the window activates, since Start only
 * reads those fields to fill the header, player rows and reward grid. Next clears the reward map,
 * hides the window and returns to the lobby or the campaign.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using XControls.Xml;

public class AftermatchWnd : MonoBehaviour
{
    #region consts

    /// <summary>
    /// Display strings such as "+150", reset to "+0" by every Init and filled from the rewards with
    /// ItemId 2, 5 and 6.
    /// </summary>
    private static string gold;
    private static string xp;
    private static string team_xp;
    #endregion
    /// <summary>
    /// Item id to count for the rewards left after Init strips gold and XP; null until Init sees a
    /// Rewards node, and set back to null by Next.
    /// </summary>
    public static Dictionary<int, int> itemsReward = null;

    [SerializeField]
    private GameObject 
        itemPref;
    [SerializeField]
    private Sprite unknownRewIcon;
    [SerializeField]
    private Button continueBtn;
    [SerializeField]
    private Transform topWinPan, midWinPan;
    [SerializeField]
    private GameObject MidLoosePanel;
    [SerializeField]
    private Text titleText, goldText, xpText,teamXpText;
    [SerializeField]
    private AfterMatchPlayerIcon[] players;
    [SerializeField]
    private Transform rewardgrid;
    [SerializeField]
    private GameObject looseFAQ;

    [SerializeField]
    private Image userIcon;
    [SerializeField]
    private Text imgLevelText;
    [SerializeField]
    private Text userNameText;
    [SerializeField]
    private ProgressBarExtension xp_progress;
    [SerializeField]
    private Text progressBarText;
    [SerializeField]
    private Button againstButton;

    private static bool winner = false;

    /// <summary>
    /// While true, Next goes to the lobby instead of the campaign, and it turns this off once the
    /// current level has no automatic fights left.
    /// </summary>
    public static bool isAutomach = false;


    private static int starsCount;

    private void Start()
    {
        userIcon.sprite = UIController.GetController().GetUserIcon(TeamData.TeamIconID);
        imgLevelText.text = TeamData.TeamLevel.ToString();
        userNameText.text = TeamData.UserName;

        float currentXp = TeamData.CurrentLevelMinXP;
        float levelXp = TeamData.CurrentLevelMaxXP;

        // Float division, so min 30 and max 120 show 0.25; a zero max gives infinity or NaN rather
        // than an exception.
        float progress = currentXp / levelXp;
        xp_progress.Progress =  progress;
        progressBarText.text = TeamData.CurrentLevelMinXP + "/" + TeamData.CurrentLevelMaxXP;


        if (winner)
        {
            midWinPan.gameObject.SetActive(true);
            topWinPan.gameObject.SetActive(true);
            MidLoosePanel.SetActive(false);

            goldText.text = gold;
            xpText.text = xp;
            teamXpText.text = team_xp;
            PlayerData[] playerData = TeamData.TeamPlayers();
            // Each row is paired with the team player at the same index, so TeamPlayers must
            // return at least players.Length entries or this loop throws.
            for (int i = 0; i < players.Length; ++i)
            {
                players[i].SetPlayer(playerData[i]);
            }
            if (itemsReward != null)
            {
                foreach (var item in itemsReward)
                {
                    // Reward tiles come from itemPref with its StorageElementButton and Button
                    // removed, so they are display-only; Destroy takes effect at the end of the
                    // frame.
                    GameObject rewardItem = Instantiate(itemPref);
                    rewardItem.name = item.Key.ToString();
                    Destroy(rewardItem.GetComponent<StorageElementButton>());
                    Destroy(rewardItem.GetComponent<Button>());
                    rewardItem.transform.SetParent(rewardgrid, true);
                    rewardItem.transform.localScale = Vector3.one;
                    rewardItem.GetComponent<Image>().sprite = GetRewardIcon(item.Key);
                    var levelBack = rewardItem.transform.Find("LevelBack");
                    if (item.Value > 1)
                    {
                        levelBack.gameObject.SetActive(true);
                        levelBack.Find("Text").GetComponent<Text>().text = item.Value.ToString();
                    }
                    else
                    {
                        levelBack.gameObject.SetActive(false);
                    }
                }
            }
            titleText.text = GameLanguage.GetText("winmatch");
            var levelInfo = TeamData.GetLevelInfo(CampaignInfo.Current.id, LevelInfo.lastLevelId);
            // After a win only a level that exists and is marked IsBig enables this button; after
            // a loss it is always enabled.
            if (levelInfo != null && levelInfo.IsBig)
                againstButton.interactable = true;
            else
                againstButton.interactable = false;
        }
        else
        {
            midWinPan.gameObject.SetActive(false);
            MidLoosePanel.SetActive(true);
            looseFAQ.SetActive(true);
            titleText.text = GameLanguage.GetText("loosematch");
            againstButton.interactable = true;
            goldText.text = "+0";
            xpText.text = "+0";
            teamXpText.text = "+0";
            PlayerData[] playerData = TeamData.TeamPlayers();
            for (int i = 0; i < players.Length; ++i)
            {
                players[i].SetPlayer(playerData[i]);
            }
           
        }

        // The flag is cleared before navigating, so the offer screen opens once each time the flag
        // is set.
        if (TeamData.showOffers)
        {
            TeamData.showOffers = false;
            UIController.GetController().GotoScreenNotHidePrev(Screens.SingleOffer);
        }
    }

    private Sprite GetRewardIcon(int id)
    {
        Debug.Log("GetRewardIcon: " + id);
        return UIController.GetController().GetItemIcon(id);
    }

    /// <summary>
    /// instantiate static var from doc
    /// </summary>
    /// <param name="doc"></param>
    /// <param name="lastMatchTime"></param>
    public static void Init(XMLParser doc, float lastMatchTime = 0)
    {
        // Reset first so a null document or a missing reward entry shows "+0"; with a null
        // document, winner, itemsReward and starsCount keep their previous values.
        gold = "+0";
        xp = "+0";
        team_xp = "+0";
        if (doc == null) return;
        Debug.LogWarning("Init aftermatch wnd lastMatchTime: " + lastMatchTime);

        winner = doc.MainNode.GetInnerTextValue<bool>("Win");

        XmlParserNode nodeRew = doc.MainNode["Rewards"];
        if (nodeRew != null)
        {
            // sepatare gold xp dota
            XmlParserNode rew;
            // Gold, XP and team XP nodes are removed after reading, so the loop below fills
            // itemsReward with the other items only, and the document later given to
            // TeamData.UpdateServerData no longer holds these three.
            if (nodeRew.TrySelectNode("Reward[@ItemId='2']", out rew))
            {
                gold = "+" + rew.GetValue("Count");
                if (!rew.Parent.ChildNodes.Remove(rew))
                {
                    Debug.LogError("wtf!!!");
                }
            }
            if (nodeRew.TrySelectNode("Reward[@ItemId='5']", out rew))
            {
                xp = "+" + rew.GetValue("Count");
                if (!rew.Parent.ChildNodes.Remove(rew))
                {
                    Debug.LogError("wtf!!!");
                }
            }
            if (nodeRew.TrySelectNode("Reward[@ItemId='6']", out rew))
            {
                team_xp = "+" + rew.GetValue("Count");
                if (!rew.Parent.ChildNodes.Remove(rew))
                {
                    Debug.LogError("wtf!!!");
                }
            }
            if (itemsReward == null)
                itemsReward = new Dictionary<int, int>();
            else
                itemsReward.Clear();

            foreach (XmlParserNode item in nodeRew)
            {
                // Add throws if the server lists the same ItemId twice.
                itemsReward.Add(item.GetValue<int>("ItemId"), item.GetValue<int>("Count"));
            }
        }

        // Stars by match duration in seconds: up to 60 gives 3, up to 120 gives 2, longer gives 1,
        // and zero or negative (the default) gives 0; e.g. 90 seconds gives 2.
        if (lastMatchTime <= 60 && lastMatchTime > 0)
        {
            starsCount = 3;
        }
        else if (lastMatchTime <= 2 * 60 && lastMatchTime > 0)
        {
            starsCount = 2;
        }
        else if (lastMatchTime > 0)
        {
            starsCount = 1;
        }
        else
        {
            starsCount = 0;
        }

        // Runs after the three reward nodes are removed, and only for a non-null document.
        TeamData.UpdateServerData(doc);
    }

    public void Next()
    {
        // The level is looked up with CampaignInfo.lastCompainghId while the event name uses
        // CampaignInfo.Current.id, e.g. campaign 3 logs "campaing3_match_end" with the level index
        // as "level_id".
        var lvl = TeamData.GetLevelInfo(CampaignInfo.lastCompainghId, LevelInfo.lastLevelId);
        if(lvl!=null)
            Welradex.AnalyticsManager.WriteAnalyticData(string.Format("campaing{0}_match_end", CampaignInfo.Current.id), "level_id", lvl.Index.ToString());

        if (itemsReward != null)
        {
            itemsReward.Clear();
        }
        itemsReward = null;
        gameObject.SetActive(false);
        // if this is automatch then announce results and continue automatch if possible
        if (isAutomach)
        {
            if (LevelInfo.Current.AutoFightsLeft == 0)
                isAutomach = false;
            UIController.GetController().GotoScreen(Screens.Lobby);
        }
        else
        {
            UIController controller = UIController.GetController();
            controller.Back();
            controller.GoToCurrentCompany();
        }
    }
}
