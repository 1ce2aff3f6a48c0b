/*
 * Shows the player's amount of one currency and eases the number toward new values whenever
 * TeamData reports that items changed. The event subscription is tied to enable and disable. A
 * click opens the matching shop on top of the current screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class LootItem : MonoBehaviour
{
    public Text QuantityText;
    public Currency currency;

    float targetCount;
    float shownCount;

    void Start()
    {
        // Both values start equal, so the first display appears without any counting animation.
        shownCount = targetCount = Count;
        QuantityText.text = shownCount.ToString();
    }

    void OnEnable()
    {
        TeamData.ItemsUpdated += ItemsUpdatedHandler;
    }

    void OnDisable()
    {
        TeamData.ItemsUpdated -= ItemsUpdatedHandler;
    }

    void Update()
    {
        if (shownCount != targetCount)
        {
            if (shownCount < targetCount)
            {
                // Each frame covers half of the remaining gap, rounded up, so the count never
                // stalls. Going from 0 to 10 shows 5, then 8, then 9, then 10.
                shownCount = Mathf.Min(targetCount, shownCount + Mathf.Ceil((targetCount - shownCount) / 2f));
            }
            else
            {
                shownCount = Mathf.Max(targetCount, shownCount - Mathf.Ceil((shownCount - targetCount) / 2f));
            }
            QuantityText.text = shownCount.ToString();
        }
    }

    public void handler_click()
    {
        // Any currency other than these three does nothing when clicked.
        switch (currency)
        {
            case Currency.Crystalls:
                UIController.GetController().GotoScreenNotHidePrev(Screens.CristalShop);
                break;
            case Currency.Gold:
                UIController.GetController().GotoScreenNotHidePrev(Screens.ExchangeShop);
                break;
            case Currency.Energy:
                UIController.GetController().GotoScreenNotHidePrev(Screens.ExchangeEnergyShop);
                break;
        }
    }

    void ItemsUpdatedHandler()
    {
        targetCount = Count;
    }

    float Count
    {
        get
        {
            // The currency enum value is used directly as an index into TeamData.items, so the
            // enum order must match the order of the items. Energy items report a count based on
            // time through GetEnergyTimeCount instead of a stored Count.
            int itemIndex = (int)currency;
            if (TeamData.items[itemIndex].type == ItemInfo.ItemType.Energy)
            {
                return TeamData.GetEnergyTimeCount(itemIndex);
            }
            return TeamData.items[itemIndex].Count;
        }
    }

    public void DisableMe()
    {
        Button button = GetComponent<Button>();
        if (button != null)
        {
            button.interactable = false;
        }
    }

    public void EnableMe()
    {
        Button button = GetComponent<Button>();
        if (button != null)
        {
            button.interactable = true;
        }
    }
}
