/*
 * Renders one quest row in the quest window, and its button either claims the reward or sends the
 * player where the quest can progress. Start fills the texts, colors, timer and reward or cost
 * widgets once from the assigned quest, so the quest field must be set before Unity runs Start, as
 * QuestsWnd does right after Instantiate. Update keeps the countdown going with the same formula
 * Start uses, and calls closeMe when time runs out. Claiming sends Quests_Finish, hands any quests
 * in the reply back to the owning QuestsWnd and starts the closing animation, and
 * handler_animationComplete destroys the row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using XControls.Xml;
using UnityEngine.UI;

public class QuestItemRenderer : MonoBehaviour
{

	/// <summary>
	/// Start skips all setup while this is null, and Update does nothing while it is null.
	/// </summary>
	public Quest quest;

    public GameObject RightCircleGold;

    public GameObject RightCircleGreen;

    public GameObject LeftCircle;

    public Text RightCircleText;

    public Text TitleText;

    public Text DescriptionText;

    public Button GetButton;

    public GameObject GreenBorder;

    public GameObject GoldBorder;

    public GameObject GreenTitleImage;

    public GameObject GoldTitleImage;

    public GameObject OkImage;

    public GameObject TimeBg;

    public Text TimerText;

    public CostPanel CostPanelView;

    public Image RewardImage;

    public Text RewardCount;

    public GameObject RewardCountCont;

    public GameObject ButtomList;

    public GameObject BottomListContent;

    public CostPanel leftBottomCostPanel;

    public GameObject HeroRendererPrefab;

    public GameObject ItemRendererPrefab;

    /// <summary>
    /// Taken in Start and enabled only in closeMe, which starts the closing animation; closeMe
    /// relies on an Animator on the same object.
    /// </summary>
    private Animator anim;

    /// <summary>
    /// Set by QuestsWnd when it creates the row; it receives the quests that come back with a
    /// successful claim.
    /// </summary>
    public QuestsWnd questWind;

    /// <summary>
    /// Injected by the window through SetTooltipHandlerOpen; the pointer handlers call it directly,
    /// so it must be set before any of them fire.
    /// </summary>
    private Action<string> tooltipHandlerOpen;

    private Action tooltipHandlerClose;

    void Start()
    {
        anim = GetComponent<Animator>();
        if (quest != null)
        {
            TitleText.text = (string)GameLanguage.GetText(quest.Name);

        


            // Progress is read as a fraction where 1 means complete: 0.456 becomes 45.6, rounds to
            // 46 and shows "46%".
            RightCircleText.text = Mathf.Round(quest.Progress * 100).ToString() + "%";



            if (quest.QType == Quest.QuestType.AtTime) {
				
                // FromTime and ToTime are minutes since midnight UTC; adding the local UTC offset
                // (the zone's, taken once, plus a day so a zone west of UTC stays in the day) turns
                // them into local clock hours and minutes for the description's format slots.
                TimeSpan fromTime = TimeSpan.FromMinutes( quest.FromTime);
                var localOffset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now) + TimeSpan.FromDays(1);
				System.TimeSpan fromLocal = fromTime + localOffset;

                TimeSpan toTime = TimeSpan.FromMinutes(quest.ToTime);
				System.TimeSpan toLocal = toTime + localOffset;

                // With FromTime 600 (10:00 UTC) and an offset of +3 hours, fromLocal is 1 day
                // 13:00, so Hours is 13; the extra day never shows because only Hours and Minutes
                // go to the format.
                DescriptionText.text = string.Format((string)GameLanguage.GetText(quest.Description),fromLocal.Hours,fromLocal.Minutes, toLocal.Hours,toLocal.Minutes);
			} else {
				DescriptionText.text = (string)GameLanguage.GetText (quest.Description);
			}

            Text buttonText = GetButton.gameObject.GetComponentInChildren<Text>();
            // Only exact equality with 1 counts as complete. Below that the search label shows,
            // except for timed quests, which get the claim label on a disabled button.
            if (quest.Progress == 1f)
            {
                buttonText.text = (string)GameLanguage.GetText("quest_get_button");
                OkImage.SetActive(true);

            }
            else
            {
                buttonText.text = (string)GameLanguage.GetText("quest_search_button");
                OkImage.SetActive(false);
                if (quest.QType == Quest.QuestType.AtTime)
                {
                    GetButton.interactable = false;
                    buttonText.text = (string)GameLanguage.GetText("quest_get_button");
                }

            }
            // Daily quests show the green variants and the left circle, and all others show the
            // gold variants; the GetCoins branch below may hide both right circles again.
            if (quest.IsDaily)
            {
                LeftCircle.SetActive(true);
                GreenBorder.SetActive(true);
                GoldBorder.SetActive(false);
                GreenTitleImage.SetActive(true);
                GoldTitleImage.SetActive(false);
                RightCircleGreen.SetActive(true);
                RightCircleGold.SetActive(false);
            }
            else
            {
                LeftCircle.SetActive(false);
                GreenBorder.SetActive(false);
                GoldBorder.SetActive(true);
                GreenTitleImage.SetActive(false);
                GoldTitleImage.SetActive(true);
                RightCircleGreen.SetActive(false);
                RightCircleGold.SetActive(true);
            }

            if (quest.ActiveTimeLeft > 0)
            {
                TimeBg.SetActive(true);
                TimerText.gameObject.SetActive(true);

                TimeSpan activeTime = TimeSpan.FromMinutes(quest.ActiveTimeLeft);
                // ActiveTimeLeft is minutes counted from TeamData.initServerTime, so the minutes
                // elapsed since then are taken off. With 90 minutes and 30.5 elapsed, 59.5 remain,
                // shown as hours 0, minutes 59 and seconds 30.
                var sinceInit = DateTime.Now - TeamData.initServerTime;

                TimeSpan timeLeft = TimeSpan.FromMinutes(activeTime.TotalMinutes - sinceInit.TotalMinutes);
                TimerText.text= string.Format((string)GameLanguage.GetText("quest_time_format"),(int)timeLeft.TotalHours, timeLeft.Minutes, timeLeft.Seconds);
            }
            else
            {
                TimeBg.SetActive(false);
                TimerText.gameObject.SetActive(false);

            }
            // A cost takes priority over a reward: when both exist only the cost panel shows, and
            // with neither the reward widgets keep their prefab state.
            if (quest.CostsItems != null && quest.CostsItems.Count > 0)
            {
                CostPanelView.gameObject.SetActive(true);
                CostPanelView.SetCost(quest.CostsItems.ToArray());
                RewardImage.gameObject.SetActive(false);
                RewardCount.gameObject.SetActive(false);
                RewardCountCont.SetActive(false);

            }
            else if (quest.Rewards != null && quest.Rewards.Count > 0)
            {
                // Only the first pair is shown because the loop breaks after one entry; Key
                // selects the icon and Value is the count.
                foreach (KeyValuePair<int, int> r in quest.Rewards)
                {
                    RewardImage.gameObject.SetActive(true);
                    RewardCount.gameObject.SetActive(true);
                    RewardCountCont.SetActive(true);
                    RewardImage.sprite = UIController.GetController().GetItemIcon(r.Key);
                    RewardCount.text = r.Value.ToString();
                    break;
                }


            }

            // Type-specific extras: GatherPack lists the pack's heroes, GetCoins shows the gold
            // still to collect, and GetItems adds the target item's icon and moves the description
            // beside it.
            if (quest.QType == Quest.QuestType.GatherPack)
            {
                ButtomList.SetActive(true);

                HeroPackData pack;
                // An unknown pack id or a null player list leaves the bottom list visible but
                // empty.
                if (TeamData.playerPacks.TryGetValue(quest.HeroPackId, out pack))
                {
                    if (pack.Players != null)
                    {
                        foreach (var p in pack.Players)
                        {
                            GameObject go = Instantiate(HeroRendererPrefab);
                            go.transform.SetParent(BottomListContent.transform, false);
                            QuestHeroRenderer heroRenderer = go.GetComponent<QuestHeroRenderer>();
                            heroRenderer.pData = p;

                        }
                    }
                }


            }
            else if (quest.QType == Quest.QuestType.GetCoins)
            {
                leftBottomCostPanel.gameObject.SetActive(true);
                // The remaining gold is ItemCount minus GatheredCount, floored at zero: with 500
                // needed and 620 gathered it shows 0, not -120.
                var cost = new ItemInfo.ItemValue[] { new ItemInfo.ItemValue((int)Currency.Gold, Mathf.Max(0, (int)(quest.ItemCount - quest.GatheredCount)), 0) };
                leftBottomCostPanel.SetCost(cost);
                RightCircleText.gameObject.SetActive(false);

                // Unfinished coin quests hide both right circles, so the cost panel alone shows
                // progress; finished ones keep the circle picked above, with its text hidden.
                if (quest.Progress < 1)
                {
                    RightCircleGold.SetActive(false);
                    RightCircleGreen.SetActive(false);
                }
            }
            else if (quest.QType == Quest.QuestType.GetItems)
            {
                GameObject itemGo = UnityEngine.Object.Instantiate(ItemRendererPrefab);
                itemGo.transform.SetParent(transform, false);
                Image itemImage = itemGo.GetComponent<Image>();
                itemImage.sprite = UIController.GetController().GetItemIcon(quest.ItemId);
                RectTransform imgRect = itemGo.transform as RectTransform;
                // Parenting with worldPositionStays false makes these fixed values local to this
                // row.
                imgRect.anchoredPosition = new Vector2(464f, 86f);
                imgRect.sizeDelta = new Vector2(110f, 110f);


                RectTransform txtRect = DescriptionText.transform as RectTransform;
                txtRect.anchoredPosition = new Vector2(260f, -148f);
                txtRect.sizeDelta = new Vector2(300f, 121f);

            }

        }
    }

    public void handler_searchGetButton()
    {
        // Exact completion claims the reward; any other value leads to the place where the quest
        // can advance.
        if (quest.Progress == 1f) //get
        {

            // The button stays disabled while the request is out, so repeated clicks cannot send
            // Quests_Finish twice; the callback enables it again whether or not the call failed.
            GetButton.interactable = false;
            ServerSide.GetServerSide().Quests_Finish(quest.Id, delegate (XMLParser response, string error)
            {
                GetButton.interactable = true;
                if (error != null)
                {
                    Debug.Log("Quests_Finish error " + error);
                }
                else
                {
                    // Starts the closing animation; the row itself goes later, in
                    // handler_animationComplete.
                    closeMe();

                    // Quests that come back in the finish reply are appended to the window as new
                    // rows before the team data is updated from the same response.
                    if (response.MainNode["Quests"] != null)
                    {
                        var questsList = new List<Quest>();

                        foreach (var questData in response.MainNode["Quests"])
                        {
                            questsList.Add(new Quest(questData));
                        }
                        questWind.SingleQuestAdded( questsList);
                    }
                    TeamData.UpdateServerData(response);

                }
            });
        }
        else
        {

            // Types without a case here, AtTime among them, do nothing; for an unfinished AtTime
            // quest Start has already disabled the button.
            switch (quest.QType)
            {

                case Quest.QuestType.Pvp:
                    UIController.GetController().GotoScreen(Screens.PVP_Main);
                    break;
                case Quest.QuestType.WearItems:
                    UIController.GetController().GotoScreen(Screens.TeamScreen);
                    break;
                case Quest.QuestType.PlayDifferent:
                    UIController.GetController().GotoScreen(Screens.Lobby);
                    break;
                case Quest.QuestType.GatherPack:
                    GatherPack(quest.HeroPackId);
                    break;
				case Quest.QuestType.GetCoins:                    
                    UIController.GetController().GotoScreen(Screens.Lobby);
                    break;
                case Quest.QuestType.GetItems:
                    GotoLevelFindItem(quest.ItemId);
                    break;
                case Quest.QuestType.PassMission:
					UIController.GetController().GotoScreen(Screens.Lobby);
					break;
                case Quest.QuestType.UnlockHeroes:
					UIController.GetController().GotoScreen(Screens.Lobby);
					break;
            }

        }

    }

    /// <summary>
    /// Enables the Animator so the closing animation plays, and hides the row's texts. It runs
    /// after a successful claim and from Update once the countdown reaches zero.
    /// </summary>
    private void closeMe()
    {
        anim.enabled = true;
        RightCircleText.gameObject.SetActive(false);
        TitleText.gameObject.SetActive(false);
        DescriptionText.gameObject.SetActive(false);
        TimerText.gameObject.SetActive(false);
        RewardCount.gameObject.SetActive(false);

    }

    /// <summary>
    /// Destroys the whole row; nothing in this class calls it.
    /// </summary>
    public void handler_animationComplete()
    {
        UnityEngine.Object.Destroy(this.gameObject);
    }


    /// <summary>
    /// Finds the first hero in the pack who is not yet available, and makes the last mission
    /// FindMission lists for that hero's contract item the current one, falling back to
    /// SetCurrentMission when none is found. The lobby opens in every case, including when every
    /// hero is already available.
    /// </summary>
    private void GatherPack(int packId)
    {

        HeroPackData pack;
        PlayerData lockedHero = null;
        if (TeamData.playerPacks.TryGetValue(quest.HeroPackId, out pack))
        {
            if (pack.Players != null)
            {
                foreach (var p in pack.Players)
                {
                    if (!p.IsAvailable)
                    {
                        lockedHero = p;
                        break;
                    }
                }
            }

        }


        if (lockedHero != null)
        {
            // FindMission fills this through ref; each pair is read as a key into TeamData.levels
            // and a level id within that campaign, and only the last pair is used.
            var missions = new KeyValuePair<int, int>[] { };
            UIController.FindMission(lockedHero.ContractItem, ref missions);

            if (missions.Length > 0)
            {
                CampaignInfo.Current = TeamData.levels[missions[missions.Length - 1].Key];
                LevelInfo.Current = CampaignInfo.Current.GetLevelByID(missions[missions.Length - 1].Value);
            }
            else
            {
                UIController.GetController().SetCurrentMission();
            }

        }

        UIController.GetController().GotoScreen(Screens.Lobby);

    }

    /// <summary>
    /// Picks the current mission the same way as GatherPack, but from the item, then regenerates
    /// the current map before opening the lobby; an item id not found in TeamData.items does
    /// nothing.
    /// </summary>
    public void GotoLevelFindItem(int itemId)
    {

        ItemInfo itemInfo;
        if (TeamData.items.TryGetValue(itemId, out itemInfo))
        {
            var missions = new KeyValuePair<int, int>[] { };
            UIController.FindMission(itemInfo, ref missions);

            if (missions.Length > 0)
            {
                CampaignInfo.Current = TeamData.levels[missions[missions.Length - 1].Key];
                LevelInfo.Current = CampaignInfo.Current.GetLevelByID(missions[missions.Length - 1].Value);
            }
            else
            {
                UIController.GetController().SetCurrentMission();
            }
            MapGenController.GenerateCurrentMap();
            UIController.GetController().GotoScreen(Screens.Lobby);

        }


    }


    /// <summary>
    /// Recomputes the remaining time every frame with the same formula as Start; once it is zero or
    /// less the timer text keeps its last value and closeMe runs.
    /// </summary>
    void Update()
    {
        if (quest == null)
            return;

        if (quest.ActiveTimeLeft > 0)
        {
            TimeSpan activeTime = TimeSpan.FromMinutes(quest.ActiveTimeLeft);
            var sinceInit = DateTime.Now - TeamData.initServerTime;

			TimeSpan timeLeft = TimeSpan.FromMinutes(activeTime.TotalMinutes - sinceInit.TotalMinutes);
            if (timeLeft.TotalSeconds > 0)
                TimerText.text = string.Format((string)GameLanguage.GetText("quest_time_format"), (int)timeLeft.TotalHours, timeLeft.Minutes, timeLeft.Seconds);
            else
            {
                closeMe();

            }
        }


    }

    public void SetTooltipHandlerOpen(Action<string> act)
    {
        tooltipHandlerOpen = act;
    }

    public void SetTooltipHandlerClose(Action act)
    {
        tooltipHandlerClose = act;
    }

    public void handler_timerDown()
    {

        // Always opens the same timer tooltip key, whatever the quest.
        tooltipHandlerOpen("tooltip_quest_0");

    }

    public void handler_bonusDown()
    {

        // Reads only the first cost item, so CostsItems must be non-empty; item ids outside the
        // four cases open no tooltip.
        int itemID = quest.CostsItems[0].ItemID;//Сереброи, Хрусталь, Ключи, Печати

        switch (itemID)
        {
            case (int)Currency.Gold: //Сереброи
                tooltipHandlerOpen("tooltip_quest_1_0");
                break;
            case (int)Currency.Crystalls://Хрусталь
                tooltipHandlerOpen("tooltip_quest_1_1");
                break;
            case (int)Currency.Energy://Ключи
                tooltipHandlerOpen("tooltip_quest_1_2");
                break;
            case 5://Печати
                tooltipHandlerOpen("tooltip_quest_1_3");
                break;
        }

    }

    public void handler_pointerOutDown()
    {
        // Hides whichever tooltip the open handlers showed.
        tooltipHandlerClose();
    }

}
