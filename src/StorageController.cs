/*
 * Shows the team's stored items as a grid of buttons, with a description panel for the selected
 * one. _loadItems rebuilds the grid from TeamData.items, filtered by the category toggles, and
 * selects a cell through StorageElementButton.OnSelect, which calls back into SetSelectedItem to
 * fill the panel. SetSelectedItem also asks UIController.FindMission for levels where the item can
 * be found and keeps them in missions for GotoLevelFindItem. SellItem sends a one-unit sale to the
 * server and, on success, rebuilds the grid and refreshes the panel. The selection is static, so
 * other components can read it, and it is cleared when this object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class StorageController : MonoBehaviour
{
    /// <summary>
    /// Pairs filled by UIController.FindMission for the selected item; GotoLevelFindItem reads the
    /// last one. Reset to empty on every non-null selection.
    /// </summary>
    private KeyValuePair<int, int>[] missions;
    /// <summary>
    /// Shared by all instances and read by TeamCarddLoader; null means nothing is selected.
    /// </summary>
    public static ItemInfo SelectedItem { get; private set; }

    /// <summary>
    /// Prefab carrying a StorageElementButton, used both for grid cells and for the icon copy in
    /// the description panel.
    /// </summary>
    public GameObject itemBtnPref;

    [SerializeField]
    private Transform grid;

    [SerializeField]
    private Toggle toggle_contracts;

    [SerializeField]
    private Toggle toggle_exp;

    [SerializeField]
    private Toggle toggle_equip;

    [SerializeField]
    private Toggle toggle_ticket;

    /* description panel */

    [SerializeField]
    private Transform leftPanel;
    [SerializeField]
    private Transform DescIconImg;

    [SerializeField]
    private Text itemNameText;

    [SerializeField]
    private Text itemDescText;

    [SerializeField]
    private Text itemCost;

    [SerializeField]
    private Button itemSellBtn;
    [SerializeField]
    private Button Apply_Btn;

    [SerializeField]
    private Button WhereFind_Btn;

    #region Start/Destroy

    void Start()
    {
        _loadItems();
    }

    #endregion

    #region Public Members

    /// <summary>
    /// Fills the description panel for item. With null it shows the not-selected text and hides the
    /// icon, cost and sell button, but leaves the description text and leftPanel as they were.
    /// </summary>
    public void SetSelectedItem( ItemInfo item )
    {
        
        SelectedItem = item;

        if( SelectedItem == null )
        {
            itemNameText.text = GameLanguage.GetText("item_not_select");
            DescIconImg.gameObject.SetActive(false);
            itemCost.gameObject.SetActive(false);
            itemSellBtn.gameObject.SetActive(false);
            return;
        }

        DescIconImg.gameObject.SetActive(true);
        itemCost.gameObject.SetActive(true);
        itemSellBtn.gameObject.SetActive(true);

        // Emptied before the search, so levels found for an earlier item can't set the where-find
        // button for this one.
        missions = new KeyValuePair<int, int>[0];
        itemNameText.text = item.name;
        itemDescText.text = item.description;
        leftPanel.gameObject.SetActive( true );

        // The shown cost is sell_cost.Count. Selling needs at least one unit in stock, and items
        // without a sell_cost can't be sold.
        if (item.sell_cost != null)
        {
            itemCost.gameObject.SetActive(true);
            itemCost.text = item.sell_cost.Count.ToString();
            itemSellBtn.interactable = item.Count > 0;
        }
        else
        {
            itemCost.gameObject.SetActive(false);
            itemSellBtn.interactable = false;
        }

        // DestroyImmediate removes the old copy at once, so only one child named portrait is ever
        // in the container.
        Transform oldPortrait = DescIconImg.Find("portrait");
        if (oldPortrait != null)
            DestroyImmediate(oldPortrait.gameObject);

        // The copy loses its Button so it can't be clicked, and setting ItemID runs FillInfo to
        // draw the icon and count. Its controller stays null, so it never drives the selection.
        GameObject portrait = Instantiate(itemBtnPref);
        portrait.name = "portrait";
        Destroy(portrait.GetComponent<Button>());
        portrait.GetComponent<StorageElementButton>().ItemID = item.id;
        portrait.transform.SetParent(DescIconImg, true);
        portrait.transform.localScale = Vector3.one;
        // The inner image is fixed at 53 by 47, while the copy itself takes the container's size
        // and is centered in it.
        portrait.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(53f, 47f);
        (portrait.transform as RectTransform).sizeDelta = DescIconImg.GetComponent<RectTransform>().sizeDelta;
        (portrait.transform as RectTransform).anchoredPosition = Vector2.zero;
        FindMission(item);
        // With no levels found, the button stays visible but disabled, with grey semi-transparent
        // text; otherwise it is enabled with opaque text.
        if (missions.Length == 0)
        {
            WhereFind_Btn.gameObject.SetActive(true);
            WhereFind_Btn.interactable = false;
            WhereFind_Btn.GetComponentInChildren<Text>().color = new Color32(64, 64, 64, 192);
        }
        else
        {
            WhereFind_Btn.gameObject.SetActive(true);
            WhereFind_Btn.interactable = true;
            WhereFind_Btn.GetComponentInChildren<Text>().color = new Color32(55, 68, 42, 255);
        }
        Apply_Btn.gameObject.SetActive(false);
    }

    void FindMission(ItemInfo item)
    {
        UIController.FindMission(item,ref missions);
    }

    /// <summary>
    /// Sells one unit of SelectedItem, so a selection must exist when this is called.
    /// </summary>
    public void SellItem()
    {
        ServerSide.GetServerSide().SellItem(
            SelectedItem.id.ToString(), 
            1,
            (resp, error) =>
             {
                // A failed request leaves the list and the panel unchanged.
                if (resp != null && error == null)
                {
                    TeamData.UpdateServerData(resp);
                    // UpdateItems may change SelectedItem through OnSelect, so the check below
                    // reads the selection left by the rebuild. When that item has no units left,
                    // the panel switches to the not-selected state.
                    UpdateItems();
                    if (SelectedItem.Count > 0)
                    {
                        SetSelectedItem(SelectedItem);
                    }
                    else
                    {
                        SelectedItem = null;
                        SetSelectedItem(SelectedItem);
                    }
                }
             });
    } 

    /// <summary>
    /// Clearing the static selection makes the next storage screen start with none, and stops
    /// readers such as TeamCarddLoader from seeing an item from this screen.
    /// </summary>
    private void OnDestroy()
    {
        SelectedItem = null;
    }

    #endregion

    public void GotoLevelFindItem()
    {
        // Uses the last entry found. Key indexes TeamData.levels and Value is a level id in that
        // campaign. missions must not be empty, or the index is -1.
        CampaignInfo.Current = TeamData.levels[missions[missions.Length - 1].Key];
        // Must come after the campaign assignment, since the level is looked up in
        // CampaignInfo.Current.
        LevelInfo.Current = CampaignInfo.Current.GetLevelByID(missions[missions.Length -1].Value);
        // Builds the map once both current values are set, then switches to the lobby screen.
        MapGenController.GenerateCurrentMap();
        UIController.GetController().GotoScreen(Screens.Lobby);
    }
    public void handler_filterItemClick( uint iType )
    {
        for( int i = 0; i < grid.childCount; ++i )
        {
            Transform child = grid.GetChild(i);
            StorageElementButton btn = child.GetComponent< StorageElementButton >();

            ItemInfo.ItemType itemType = btn.Item.type;
            Debug.Log("ItemType " + itemType);
        }
    }

    public void UpdateItems()
    {
        _loadItems();
    }

    /// <summary>
    /// Rebuilds every cell. Currency, Energy and type 0 items are never listed, and other items are
    /// skipped when their count is zero or their category toggle is off.
    /// </summary>
    private void _loadItems()
    {
        // DestroyImmediate is needed here: with a deferred Destroy, childCount would not drop and
        // the loop would not end.
        while( grid.childCount != 0 )
            DestroyImmediate( grid.GetChild( 0 ).gameObject );
        // A selected item with zero units counts as no selection, so the first listed cell takes
        // over. Example: after the last unit of A is sold and the grid lists B then C, B becomes
        // selected.
        bool hasSelection = SelectedItem != null && SelectedItem.Count > 0;

        foreach( var item in TeamData.items )
        {
            if (item.Value.type == ItemInfo.ItemType.Currency || item.Value.type == ItemInfo.ItemType.Energy || item.Value.type == 0)
                continue;

            if (item.Value.Count == 0 ||
                (item.Value.type == ItemInfo.ItemType.Equip && !toggle_equip.isOn)
                || (item.Value.type == ItemInfo.ItemType.Exp && !toggle_exp.isOn)
                || (item.Value.type == ItemInfo.ItemType.Ticket && !toggle_ticket.isOn)
                || (item.Value.type == ItemInfo.ItemType.Contract && !toggle_contracts.isOn)) continue;

            GameObject cell = Instantiate(itemBtnPref);
            StorageElementButton cellButton = cell.GetComponent<StorageElementButton>();
            cellButton.ItemID = item.Value.id;
            // The cell needs its controller before OnSelect, so that selecting it calls back into
            // SetSelectedItem.
            cellButton.controller = this;
            cell.transform.SetParent(grid, true);
            cell.transform.localScale = Vector3.one;
            // Selects the first button when there is no live selection, otherwise the button whose
            // id matches. Setting hasSelection stops later buttons from taking the first-button path.
            if (!hasSelection || (( SelectedItem != null ) && ( item.Value.id == SelectedItem.id )))
            {
                hasSelection = true;
                cellButton.OnSelect();
            }
        }

        // Still null only when no cell was created, as with an empty grid, so the panel shows the
        // not-selected state.
        if (SelectedItem == null)
        {
            SetSelectedItem(SelectedItem);
        }

        ScrollRect scrollRect = grid.parent.GetComponent<ScrollRect>();
        // A value of 1 scrolls the list back to the top.
        scrollRect.verticalNormalizedPosition = 1f;
    }
}
