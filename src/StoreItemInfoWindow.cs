using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup with a store item's icon, name and description; its buy button runs the buy handler
/// given to Show and closes the popup.
/// </summary>
public class StoreItemInfoWindow : MonoBehaviour
{
    public Image Icon;
    public Text Name;
    public Text Description;

    System.Action handlerBuy;

    public void Show(StoreItem storeItem, System.Action _handlerBuy)
    {
        handlerBuy = _handlerBuy;
        Icon.sprite = UIController.GetController().GetItemIcon(storeItem.dest.ItemID);
        Name.text = storeItem.Name.Text;
        Description.text = storeItem.Description.Text;
        gameObject.SetActive(true);
    }

    public void handler_buyClick()
    {
        gameObject.SetActive(false);
        if (handlerBuy != null)
            handlerBuy();
    }
}
