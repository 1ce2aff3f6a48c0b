/*
 * Binds war shop items to fixed renderer slots in enumeration order on each enable and passes info
 * requests on to ItemInfoWindow.
 */
using UnityEngine;

public class WarStore : MonoBehaviour 
{
    public WarStoreItemRenderer[] Items;
    public StoreItemInfoWindow ItemInfoWindow;

    void OnEnable()
    {
        int i = 0;
        foreach (StoreItem item in TeamData.WarData.ShopItems.Values)
        {
            // Items beyond the number of slots are skipped.
            if (i < Items.Length)
            {
                Items[i].Init(item, this);
            }
            i++;
        }
    }

    public void OpenInfoWindow(StoreItem sItem, System.Action handlerBuy)
    {
        ItemInfoWindow.Show(sItem, handlerBuy);
    }
}
