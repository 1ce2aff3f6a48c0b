/*
 * Shows an item tooltip while the pointer is held and hides it on release; itemId is an index into
 * the current level's rewardID list, not an item id.
 */
using UnityEngine;
using UnityEngine.EventSystems; // Required when using Event data.

public class ButtonEvent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public int itemId;

    public ToolTip ItemToolTip;

    public void OnPointerUp(PointerEventData eventData)
    {
        ItemToolTip.HideToolTip();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        ItemToolTip.ShowItemToolTip(LevelInfo.Current.rewardID[itemId]);
    }
}
