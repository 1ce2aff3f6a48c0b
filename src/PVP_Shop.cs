using UnityEngine;
using XControls.Xml;
using System.Linq;
using System;
using UnityEngine.UI;
using Extension;

/// <summary>
/// League shop: fills the item buttons and reloads the items when the server refresh timer runs
/// out.
/// </summary>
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

    float time_span;
    bool sendRequest;

    // Use this for initialization
    void Start()
    {
        // PvpShopRefreshTimeLeft is taken as minutes, counted from TeamData.initServerTime.
        time_span = (float)TimeSpan.FromMinutes(TeamData.PvpShopRefreshTimeLeft).TotalMinutes;

        for (int i = 0; i < PVP_LeagueData.shopItems.Length && i < items.Length; i++)
        {
            items[i].PVP_Item = PVP_LeagueData.shopItems[i];
            items[i].shop = this;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // sendRequest blocks new requests until the reply comes back, whether it succeeded or
        // failed.
        if (!sendRequest)
        {
            var dt = DateTime.Now - TeamData.initServerTime;
            float time_pass = (float)dt.TotalMinutes;
            float t_left = Mathf.Clamp(time_span - time_pass, 0, float.MaxValue);
            if (t_left <= 0f)
            {
                sendRequest = true;
                ServerSide.GetServerSide().PVP_GetShopItems((resp, error) =>
                {
                    if (resp != null && error == null)
                    {
                        PVP_LeagueData.UpdateInfo(resp);
                        time_span = (float)TimeSpan.FromMinutes(TeamData.PvpShopRefreshTimeLeft).TotalMinutes;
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
        PVP_StorageElementButton btn = PVP_StorageElementButton.pvp_selected;
        StoreItem SItem = btn.PVP_Item;

        BuyInfoPanel_Icon.PVP_Item = SItem;
        BuyInfoPanel_Name.text = SItem.Name.Text;
        BuyInfoPanel_Desc.text = SItem.Description.Text;

        BuyInfoPanel.SetActive(true);
    }

    /// <summary>
    /// When the player has too few of the price item, a screen chosen by the price item id is
    /// opened instead of buying; only when enough is held is the exchange sent.
    /// </summary>
    public void BuySelected()
    {
        PVP_StorageElementButton btn = PVP_StorageElementButton.pvp_selected;
        StoreItem SItem = btn.PVP_Item;
        if (TeamData.items[SItem.source.ItemID].Count < SItem.source.Count)
        {
            if (SItem.source.ItemID == 1)
            {
                var sc = UIController.GetController().GotoScreenType<StandartErrorScreenScript>(Screens.StandartErrorScreen);
                sc.type = StandartErrorScreenScript.ErrorType.MessageBox;
                sc.SetMessage(GameLanguage.GetText("notenoughpvploot"));
            }
            else if (SItem.source.ItemID == 2)
            {
                UIController.GetController().GotoScreen("ExchangeShop");
            }
            else if (SItem.source.ItemID == 3)
            {
                UIController.GetController().GotoScreen("CristalShop");
            }
            else if (SItem.source.ItemID == 7)
            {
                UIController.GetController().GotoScreen("ExchangeEnergyShop");
            }
            return;
        }
        Exchange(SItem.ExchangeRateId);

    }

    void Exchange(int rateId)
    {
        ServerSide.GetServerSide().PVP_Change(rateId.ToString(), (resp, error) =>
        {
            if (resp != null && error == null)
                PVP_LeagueData.UpdateInfo(resp);
        });
    }
}
