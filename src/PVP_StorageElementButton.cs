/*
 * A shop slot button for one StoreItem. Setting PVP_Item also sets the base ItemID to the item's
 * dest id. Selecting the button stores it in the static pvp_selected, which PVP_Shop reads.
 * FillInfo draws the icon, the count and the price.
 */
using UnityEngine;
using UnityEngine.UI;
using XControls.Xml;
using Extension;


public class PVP_StorageElementButton : StorageElementButton
{
    public static PVP_StorageElementButton pvp_selected;

    public PVP_Shop shop;
    StoreItem _PVP_Item;

    public StoreItem PVP_Item
    {
        get
        {
            return _PVP_Item;
        }
        set
        {
            _PVP_Item = value;
            // The setter reads value.dest, so PVP_Item must not be set to null.
            ItemID = _PVP_Item.dest.ItemID;
        }
    }

    public override void OnSelect()
    {
        pvp_selected = this;
    }

    public override void FillInfo()
    {
        // Contracts take their icon from the contract set by the base Item's id; all other items
        // use the dest item icon.
        if (Item.type != ItemInfo.ItemType.Contract)
            GetComponent<Image>().sprite = UIController.GetController().GetItemIcon(_PVP_Item.dest.ItemID);
        else
            GetComponent<Image>().sprite = UIController.GetController().GetContractIcon(Item.id);

        transform.FindAndSet<Text>("LevelBack/Text", label => label.text = _PVP_Item.dest.Count.ToString());
        transform.FindAndSet<CostPanel>("CostPanel", panel => panel.SetCost(new[] { _PVP_Item.source }));
    }
}
