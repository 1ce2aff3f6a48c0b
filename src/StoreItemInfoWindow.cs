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

    public void Show(StoreItem sItem, System.Action _handlerBuy)
    {
        handlerBuy = _handlerBuy;
        Icon.sprite = UIController.GetController().GetItemIcon(sItem.dest.ItemID);
        Name.text = sItem.Name.Text;
        Description.text = sItem.Description.Text;
        gameObject.SetActive(true);
    }

    public void handler_buyClick()
    {
        gameObject.SetActive(false);
        if (handlerBuy != null)
            handlerBuy();
    }
}
