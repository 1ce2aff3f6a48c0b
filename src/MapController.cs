/*
 * Scrolls a horizontal strip of campaign maps so that the current campaign is centred, with left
 * and right buttons stepping between campaigns. Each campaign takes hardcodedWidth units, so
 * campaign number n sits at x = -1365·n - leftShift. Update eases the container toward that x.
 * When it arrives, Update closes the map shown before and sets the buttons again. If
 * CampaignInfo.Current is changed elsewhere, Update sees the mismatch and jumps to it through
 * SetCurrentMap.
 */
using System;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MapController : MonoBehaviour {

    private const int hardcodedWidth = 1365; //map.png with + 2x autumn boar width

    public Button ScrollLeftButton;
    public Button ScrollRightButton;

    public RectTransform CampaignCoitainer;
    MapItem prevMapItem;
    MapItem curentMap;

    float leftShift;

    void Awake()
    {
        // leftShift is half the amount by which a page is wider than the view, so the page is
        // centred. A view 1165 wide gives (1365 - 1165) / 2 = 100.
        leftShift = Mathf.Round((hardcodedWidth - ((transform as RectTransform).rect.width)) / 2);
        ScrollLeftButton.onClick.AddListener(handler_leftButtonClick);
        ScrollRightButton.onClick.AddListener(handler_rightButtonClick);
    }

    void Start()
    {
        SetCurrentMap();
    }

    public void SetCurrentMap()
    {
        // FocusOnComp returns null when no child matches the code. Update then calls SetCurrentMap
        // again on each frame while it stays null.
        curentMap = FocusOnComp(CampaignInfo.Current);
        updateButtonsState();
        // PosContainer jumps straight to the target with no easing, unlike the scroll in Update.
        PosContainer();
    }



    MapItem FocusOnComp(CampaignInfo campaign)
    {
        MapItem map = GetMapItemByCompId(campaign.Code);
        if (map != null)
        {
            map.Init(campaign);
            return map;
        }
        else
        {
            Debug.LogError("the are no compaigh for id: " + campaign.id);
            return null;
        }
    }

    MapItem GetMapItemByCompId(String id)
    {
        // The first child MapItem whose CampId matches is returned. Children without a MapItem are
        // skipped.
        foreach (Transform child in CampaignCoitainer)
        {
            MapItem mapItem = child.GetComponent<MapItem>();
            if (mapItem != null)
            {
                if (mapItem.CampId == id)
                {
                    return mapItem;
                }
            }
        }
        return null;
    }

    void updateButtonsState()
    {
        if (CampaignInfo.Current.SerialNumber > 0)
        {
            ScrollLeftButton.interactable = true;
        }
        else
        {
            ScrollLeftButton.interactable = false;
        }

        // The right button is enabled below the last index. With 3 campaigns it works for serial
        // numbers 0 and 1.
        if (CampaignInfo.Current.SerialNumber < TeamData.companies.Count - 1)
        {
            ScrollRightButton.interactable = true;
        }
        else
        {
            ScrollRightButton.interactable = false;
        }
    }

    void handler_leftButtonClick()
    {
        // Both buttons stay disabled during the scroll. Update turns them back on through
        // updateButtonsState after the container arrives and the previous map is closed.
        ScrollLeftButton.interactable = false;
        ScrollRightButton.interactable = false;

        CampaignInfo prev = CampaignInfo.Current.GetPrevCompaign();
        if (prev != null)
        {
            CampaignInfo.Current = prev;
            // The old map is kept so it can be closed once the scroll has finished, not before.
            prevMapItem = curentMap;
            // Current is set before FocusOnComp, so Update's mismatch check sees the new map as
            // current and eases toward it instead of jumping.
            curentMap = FocusOnComp(CampaignInfo.Current);
        }
    }

    void handler_rightButtonClick()
    {
        ScrollRightButton.interactable = false;
        ScrollLeftButton.interactable = false;

        CampaignInfo next = CampaignInfo.Current.GetNextCompaign();
        if (next != null)
        {
            CampaignInfo.Current = next;
            prevMapItem = curentMap;
            curentMap = FocusOnComp(CampaignInfo.Current);
        }
    }

    void Update()
    {
        if (curentMap == null || CampaignInfo.Current.Code != curentMap.CampId)
        {
            SetCurrentMap();
            return;
        }

        // Rounding the position lets it equal the target exactly. The target is a whole number,
        // because leftShift is rounded too.
        float currentX = Mathf.Round(CampaignCoitainer.anchoredPosition.x);
        float targetX = 0 - hardcodedWidth * CampaignInfo.Current.SerialNumber - leftShift;
        float dif = targetX - currentX;

        if (dif > 0) //moving right
        {
            // The step is a tenth of the remaining distance but at least 1 unit, and it never
            // passes the target. A gap of 500 moves 50; a gap of 5 moves 1.
            float newValX = Mathf.Min(currentX + Mathf.Max((dif / 10), 1), targetX);
            Vector3 newPos = CampaignCoitainer.anchoredPosition;
            newPos.x = newValX;
            CampaignCoitainer.anchoredPosition = newPos;
        }
        else if (dif < 0) // moving left
        {
            float newValX = Mathf.Max(currentX - Mathf.Max((dif * -1 / 10), 1), targetX);
            Vector3 newPos = CampaignCoitainer.anchoredPosition;
            newPos.x = newValX;
            CampaignCoitainer.anchoredPosition = newPos;
        }
        else if (prevMapItem != null && prevMapItem.CampId != curentMap.CampId)
        {
            // The scroll has finished, so the map that slid out of view drops its sprites and
            // level components.
            prevMapItem.Close();
            prevMapItem = null;
            updateButtonsState();
        }
    }

    void PosContainer()
    {
        float alignedX = 0 - hardcodedWidth * CampaignInfo.Current.SerialNumber - leftShift;
        Vector3 newPos = CampaignCoitainer.anchoredPosition;
        newPos.x = alignedX;
        CampaignCoitainer.anchoredPosition = newPos;
    }
}
