/*
 * Drives one chest slot in the chest window. Each frame it refreshes the remaining-free-attempts
 * text and the countdown, and switches between a cost panel and a free-pickup label. On tap it
 * asks the server to buy or open the chest. A server reply is applied to TeamData, may pop an
 * unlock screen for a gained hero, and is turned into ChestReward entries that ChestsWnd displays.
 * Init must run before the first Update, because Update reads the chest without a null check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XControls.Xml;

public class ChestRenderer : MonoBehaviour
{
    public Text getButtonText;
    public CostPanel cPanel;
    public Text TimeText;
    public Text AttemptRemainText;
    public ChestsWnd chestWind;
    public GameObject unlockHeroPref;

    Chest chest;
    /// <summary>
    /// Set by Init and by an expired countdown. While it is true, Update still owes a one-time
    /// switch of the cost panel and the label, so the panel is not rebuilt every frame.
    /// </summary>
    bool mustUpdate = true;

    public void Init(Chest _chest, ChestsWnd cWindow) {        
        chest = _chest;
        chestWind = cWindow;
        mustUpdate = true;
    }

	void Update () {
        AttemptRemainText.text = GameLanguage.GetText("chest_free_remain") + " " + chest.CountLeft;
        // While time remains and the chest has costs, the cost panel replaces the free label once.
        // When the remaining time reaches zero, the chest's timer is cleared and the flag is set,
        // so the block below resets the view to 0:0:0 with the free label.
        if (chest.TimeToNextLeft > 0)
        {
            var ts = getDiffTime();
            if (ts.TotalSeconds > 0)
            {
                TimeText.text = string.Format(GameLanguage.GetText("chest_time_remain"), ts.Hours, ts.Minutes, ts.Seconds);
                if (chest.costs != null && chest.costs.Count > 0 && mustUpdate)
                {
                    mustUpdate = false;
                    cPanel.SetCost(chest.costs.ToArray());
                    cPanel.gameObject.SetActive(true);
                    getButtonText.gameObject.SetActive(false);                    
                }
            }
            else
            {
                chest.TimeToNextLeft = 0;
                mustUpdate = true;
            }
        }

        // Runs when nothing above consumed the flag. Examples are the frame after Init for a chest
        // with no running countdown or no costs, and the frame the countdown ends.
        if (mustUpdate)
        {
            mustUpdate = false;
            TimeText.text = string.Format(GameLanguage.GetText("chest_time_remain"), 0, 0, 0);
            cPanel.gameObject.SetActive(false);
            getButtonText.gameObject.SetActive(true);           
        }

	}

    /// <summary>
    /// Returns a zero span when no chest is set, so callers see no time left and take the free
    /// path.
    /// </summary>
    TimeSpan getDiffTime() {
        if (chest == null)
            return new TimeSpan();
        return Helper.GetCurrentTimeLeft(chest.TimeToNextLeft);
    }

    /// <summary>
    /// While the countdown is running a chest with a cost is bought with its first cost; otherwise a
    /// free pickup is requested, as the free label shows. The loading screen is shown first and hidden again on every error path.
    /// </summary>
    public void handler_button_get() {
        chestWind.ShowLodingScreen();
        // This matches the condition for showing the cost panel: a running countdown plus at least
        // one cost means a purchase, and only the first cost is checked and paid.
        if (getDiffTime().TotalSeconds > 0 && chest.costs != null && chest.costs.Count > 0)
        {
            //buy chest logic

            // checking money
            if (chest.costs[0].Count > TeamData.items[chest.costs[0].ItemID].Count)
            {
                // When there is not enough of the first cost's item, gold redirects to the
                // exchange shop and crystals to the crystal shop. Any other item only closes the
                // loading screen.
                if (chest.costs[0].ItemID == (int)Currency.Gold)
                {
                    UIController.GetController().GotoScreen(Screens.ExchangeShop);
                }
                else if (chest.costs[0].ItemID == (int)Currency.Crystalls)
                {
                    UIController.GetController().GotoScreen(Screens.CristalShop);
                }

                chestWind.HideLodingScreen();
                return;
            }

            // Both server callbacks end either in HideLodingScreen on error or in SuccessHandler,
            // which reaches ChestsWnd.OpenReward and hides the loading screen there.
            ServerSide.GetServerSide().Chest_Buy(chest.Id, (XMLParser response, string error) =>
            {
                if (error != null)
                {
                    Debug.Log("error in buy chest " + error);
                    chestWind.HideLodingScreen();
                }
                else
                {
                    SuccessHandler(response);
                }
            });
        }
        else
        {
            ServerSide.GetServerSide().Chest_Getfree(chest.Id, (XMLParser response, string error) =>
            {               
                if (error != null)
                {
                    Debug.Log("error in GetFree chest " + error);
                    chestWind.HideLodingScreen();
                }
                else
                {
                    SuccessHandler(response);
                }
            });
        }

    }

    /// <summary>
    /// Applies a successful buy or free-pickup response and hands its rewards to the window.
    /// </summary>
    void SuccessHandler(XMLParser response)
    {
        // Runs before the hero lookup below, which reads TeamData.players.
        TeamData.UpdateServerData(response);

        #region unlock Hero modal
        XmlParserNode heroResponse = response["PlayerHeroes"];
        if (heroResponse != null)
        {
            // Only the first child of PlayerHeroes is read, and the unlock screen appears only if
            // that hero id is found in TeamData.players.
            var node = heroResponse.ChildNodes[0];
            int id = node.GetInnerTextValue<int>("Id");
            PlayerData player;
            if (TeamData.players.TryGetValue(id, out player))
            {
                UnlockScreen screen = Instantiate(unlockHeroPref).GetComponent<UnlockScreen>();
                screen.player = player;
                screen.IsGain = true;
            }
        }
        #endregion

        // With no ChestRewards node, OpenReward gets null and keeps whatever reward rows it showed
        // before.
        XmlParserNode chRewards = response["ChestRewards"];

        if (chRewards != null)
        {
            List<ChestReward> chestRewards = new List<ChestReward>();
            foreach (var r in chRewards)
            {
                // Any EntityType value other than "Item" is taken as a hero.
                ChestReward cr = new ChestReward()
                {
                    Type = r.GetValue<string>("EntityType") == "Item" ? ChestReward.EntityType.Item : ChestReward.EntityType.Hero,
                    EntityId = r.GetValue<int>("EntityId"),
                    Count = r.GetValue<int>("Count")
                };
                chestRewards.Add(cr);
            }
            chestWind.OpenReward(chest, chestRewards);
        }
        else
            chestWind.OpenReward(chest, null);
    }
}

/// <summary>
/// Plain data for one reward row, holding an item or hero, its id and its count, as read by
/// ChestsWnd.OpenReward.
/// </summary>
public class ChestReward
{
    public enum EntityType
    {
        Item, Hero
    }

    public EntityType Type;
    public int EntityId;
    public int Count;

    public override string ToString()
    {
        return "[ChestReward, "
            + " Type: " + Type.ToString()
            + ", EntityId: " + EntityId.ToString()
            + ", Count " + Count + " ]";
    }
}
