/*
 * Drives the card for one XP book, chosen by icon.itemID, which either applies an owned book to
 * the selected player or buys one. UpdateInfo shows either the apply text or the cost panel,
 * depending on how many books are owned. ApplyXP calls SetXP or ItemBuy on the server. On success,
 * both paths update TeamData and ask the profile controller to redraw, which in turn can refresh
 * this card.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using XControls.Xml;

public class PlayerXPBook : MonoBehaviour
{
    public GetItemIcon icon;

    public Text ExpCount;

    public Text BooksCount;

    public Text applyText;

    public Button applyBtn;

    public CostPanel costPanel;

    public PlayerProfileController controller;

    /// <summary>
    /// Looked up on every access, so the count reflects TeamData after each server update.
    /// </summary>
    private ItemInfo Item
    {
        get
        {
            return TeamData.items[icon.itemID];
        }
    }

    private void Start()
    {
        UpdateInfo();
    }

    public void UpdateInfo()
    {
        ItemInfo item = Item;
        base.name = icon.itemID.ToString();
        ExpCount.text = "+" + item.Exp;
        BooksCount.text = item.Count.ToString();
        // With no books owned, the cost panel shows the price of a single book, matching the
        // one-unit ItemBuy in ApplyXP.
        if (item.Count <= 0)
        {
            applyText.gameObject.SetActive(false);
            costPanel.gameObject.SetActive(true);
            costPanel.SetCost(new ItemInfo.ItemValue[]
            {
                item.cost
            });
        }
        else
        {
            applyText.gameObject.SetActive(true);
            // Only the owned branch sets interactable, disabling apply while the player's upgrade
            // level is locked.
            applyBtn.interactable = !PlayerCardInfoSetting.selectedPlayer.IsLockedUpgradeLevel;
            costPanel.gameObject.SetActive(false);
        }
    }

    public void ApplyXP()
    {
        if (Item.Count > 0)
        {
            // Disabled while the request is pending so a second tap can't send another; the
            // callback re-enables it whatever the result.
            applyBtn.interactable = false;
            ServerSide.GetServerSide().SetXP(icon.itemID, PlayerCardInfoSetting.selectedPlayer.ID, delegate (XMLParser resp, string error)
            {
                applyBtn.interactable = true;
                if (resp != null && error == null)
                {
                    TeamData.UpdateServerData(resp);
                    controller.FillInfo();
                }
                else
                {
                    Debug.LogError(error);
                }
            });
        }
        else
        {
            applyBtn.interactable = false;
            ServerSide.GetServerSide().ItemBuy(Item.id, 1, delegate (XMLParser resp, string error)
            {
                applyBtn.interactable = true;
                if (resp != null && error == null)
                {
                    TeamData.UpdateServerData(resp);
                    controller.FillInfo();
                }
                else
                {
                    Debug.LogError(error);
                    // The error string "1004" sends the player to the crystal shop screen; other
                    // errors are only logged.
                    if (error == "1004")
                    {
                        UIController.GetController().GotoScreen(Screens.CristalShop);
                    }
                }
            });
        }
    }
}
