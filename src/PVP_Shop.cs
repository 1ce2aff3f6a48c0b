/*
 * Runs the PvP shop window: it binds the server's shop items to the slot buttons and checks the
 * time every frame. When the refresh time, measured from TeamData.initServerTime, has passed, it
 * requests new items, merges them with PVP_LeagueData.UpdateInfo and binds the slots again. To
 * buy, it compares the price with the player's balance of the cost currency and either opens a
 * message or a currency shop, or sends an exchange request with the item's rate id.
 */
using UnityEngine;
using XControls.Xml;
using System.Linq;
using System;
using UnityEngine.UI;
using Extension;

public class PVP_Shop : MonoBehaviour
{
    public PVP_StorageElementButton[] items;

    [SerializeField]
    private GameObject BuyInfoPanel;
    [SerializeField]
    private PVP_StorageElementButton BuyInfoPanel_Icon;
    [SerializeField]
    private Text BuyInfoPanel_Name;
    [SerializeField]
    private Text BuyInfoPanel_Desc;

    float refreshTime;
    bool sendRequest;

    // Use this for initialization
    void Start()
    {
        // refreshTime is a number of minutes counted from TeamData.initServerTime, not from when
        // this window opened.
        refreshTime = (float)TimeSpan.FromMinutes(TeamData.PvpShopRefreshTimeLeft).TotalMinutes;

        // Binds as many slots as both arrays allow; slots beyond the item count keep whatever they
        // held before.
        for (int i = 0; i < PVP_LeagueData.shopItems.Length && i < items.Length; i++)
        {
            items[i].PVP_Item = PVP_LeagueData.shopItems[i];
            items[i].shop = this;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // sendRequest blocks new requests while one is pending. It is cleared in the callback
        // whether or not the request succeeded, so a failed request is retried on the next frame.
        if (!sendRequest)
        {
            var sinceInit = DateTime.Now - TeamData.initServerTime;
            float timePassed = (float)sinceInit.TotalMinutes;
            float timeLeft = Mathf.Clamp(refreshTime - timePassed, 0, float.MaxValue);
            // Example: with refreshTime 30 and 31 minutes passed, the clamp gives 0 and the
            // request is sent.
            if (timeLeft <= 0f)
            {
                sendRequest = true;
                ServerSide.GetServerSide().PVP_GetShopItems((resp, error) =>
                {
                    if (resp != null && error == null)
                    {
                        PVP_LeagueData.UpdateInfo(resp);
                        refreshTime = (float)TimeSpan.FromMinutes(TeamData.PvpShopRefreshTimeLeft).TotalMinutes;
                        for (int i = 0; i < PVP_LeagueData.shopItems.Length && i < items.Length; i++)
                        {
                            items[i].PVP_Item = PVP_LeagueData.shopItems[i];
                            items[i].shop = this;
                        }
                    }

                    sendRequest = false;
                });
            }
        }
    }

    public void ShowInfo()
    {
        // Reads the button that was last selected through its OnSelect.
        PVP_StorageElementButton btn = PVP_StorageElementButton.pvp_selected;
        StoreItem storeItem = btn.PVP_Item;

        BuyInfoPanel_Icon.PVP_Item = storeItem;
        BuyInfoPanel_Name.text = storeItem.Name.Text;
        BuyInfoPanel_Desc.text = storeItem.Description.Text;

        BuyInfoPanel.SetActive(true);
    }

    public void BuySelected()
    {
        PVP_StorageElementButton btn = PVP_StorageElementButton.pvp_selected;
        StoreItem storeItem = btn.PVP_Item;
        // TeamData.items is indexed by the cost item's id, and the owned count is compared with
        // the price.
        if (TeamData.items[storeItem.source.ItemID].Count < storeItem.source.Count)
        {
            if (storeItem.source.ItemID == (int)Currency.PvP)
            {
                var errorScreen = UIController.GetController().GotoScreenType<StandartErrorScreenScript>(Screens.StandartErrorScreen);
                errorScreen.type = StandartErrorScreenScript.ErrorType.MessageBox;
                errorScreen.SetMessage(GameLanguage.GetText("notenoughpvploot"));
            }
            else if (storeItem.source.ItemID == (int)Currency.Gold)
            {
                UIController.GetController().GotoScreen("ExchangeShop");
            }
            else if (storeItem.source.ItemID == (int)Currency.Crystalls)
            {
                UIController.GetController().GotoScreen("CristalShop");
            }
            else if (storeItem.source.ItemID == (int)Currency.Energy)
            {
                UIController.GetController().GotoScreen("ExchangeEnergyShop");
            }
            // A shortfall in any other currency returns without action.
            return;
        }
        Exchange(storeItem.ExchangeRateId);

    }

    void Exchange(int rateId)
    {
        // On success only the data is merged; the slots are bound again only by the refresh path
        // in Update.
        ServerSide.GetServerSide().PVP_Change(rateId.ToString(), (resp, error) =>
        {
            if (resp != null && error == null)
                PVP_LeagueData.UpdateInfo(resp);
        });
    }
}
