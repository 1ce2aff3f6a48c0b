/*
 * Displays one war shop offer and buys it. Init stores the item and the owning WarStore, wires the
 * button click and draws the offer. A click opens the store's info window with handler_buyClick as
 * the buy action. Buying checks the local balance for crystal and war prices, then sends WarChange
 * with the exchange rate id. On success it refreshes TeamData, WarData and this slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class WarStoreItemRenderer : MonoBehaviour
{

    public Image Icon;

    public Text Quantity;

    public GameObject QuantityBg;


    public Image СurrencyIcon;

    public Text Price;

    Button button;
    

    StoreItem storeItem;
    WarStore storeWindow;
    public GameObject ErrorScreen;


    public void Init(StoreItem sItem, WarStore sWindow)
    {

        storeItem = sItem;
        storeWindow = sWindow;

        // UpdateMe uses button, so Init must run before any redraw.
        button = gameObject.GetComponent<Button>();

        button.onClick.AddListener(
            () =>
            {
                handler_itemClick(storeItem);
            }
        );


        UpdateMe();
    }

    void handler_itemClick(StoreItem storeItem)
    {
        if (storeWindow != null)
        {
            storeWindow.OpenInfoWindow(storeItem, handler_buyClick);
        }
    }

    public void handler_buyClick()
    {
         
        // TeamData.items is indexed by currency id, so a crystal price of 50 with only 30 owned
        // sends the player to the crystal shop.
        if (storeItem.source.ItemID == (int)Currency.Crystalls && storeItem.source.Count > TeamData.items[(int)Currency.Crystalls].Count)
        {
            // NotEnough...
            UIController.GetController().GotoScreen("CristalShop");
            return;
        }

        // Too little war currency shows ErrorScreen instead. Prices in other currencies are not
        // checked here.
        if (storeItem.source.ItemID == (int)Currency.War && storeItem.source.Count > TeamData.items[(int)Currency.War].Count)
        {
            // NotEnough...
            ErrorScreen.SetActive(true);
            return;
        }


        ServerSide.GetServerSide().WarChange(storeItem.ExchangeRateId, (XControls.Xml.XMLParser responce, string error) =>
            {
                if (error != null)
                {
                    // A server error leaves the slot and the local data unchanged.
                    return;
                }

                // update local params ..

                TeamData.UpdateServerData(responce);
                TeamData.WarData.UpdateFromXML(responce, false);
                UpdateMe();
            }
        );
    }

    void UpdateMe()
    {
        Icon.sprite = UIController.GetController().GetItemIcon(storeItem.dest.ItemID);
        Quantity.text = storeItem.dest.Count.ToString();
        QuantityBg.SetActive(true);
        // Availability from the refreshed item decides whether the offer can still be clicked.
        button.interactable = storeItem.IsAvailable;

        Price.text = storeItem.source.Count.ToString();

        // Prices in currencies other than these three keep whatever sprite the icon already had.
        if (storeItem.source.ItemID == (int)Currency.Crystalls)
        {
            СurrencyIcon.sprite = UIController.GetController().GetCrystalIcon();
        }
        else if (storeItem.source.ItemID == (int)Currency.Gold)
        {
            СurrencyIcon.sprite = UIController.GetController().GetGoldIcon();
        }
        else if (storeItem.source.ItemID == (int)Currency.War)
        {
            СurrencyIcon.sprite = UIController.GetController().GetWarIcon();
        }

    }

}
