/*
 * Shows the tooltip for item itemId while the pointer is held on this object and hides it on
 * release.
 */
using UnityEngine;
using UnityEngine.EventSystems; // Required when using Event data.

public class ContractTooltip : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public int itemId;

    public ToolTip ItemToolTip;

    public void OnPointerUp(PointerEventData eventData)
    {
        ItemToolTip.HideToolTip();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        ItemToolTip.ShowItemToolTip(itemId);
    }
}
