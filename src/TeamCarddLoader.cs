/*
 * Builds one info block per hero pack each time the object is enabled. Each block gets the pack's
 * button image, two player card images and tooltip callbacks, and receives its data through
 * PackInfoScreen.SetParam. Packs are laid out by ActiveSkillPower from highest to lowest, and the
 * pack with ID 1 is left out. Sprites are matched to packs and players by their asset names. When
 * isApplyXP is set, Update keeps a bottom item button in step with StorageController's static
 * selection and redraws it only when the selected id or count changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class TeamCarddLoader : MonoBehaviour
{
    [SerializeField]
    private PackInfoScreen PlayerPacksPrefab;

    [SerializeField]
    private Material shineMaterial;

    [SerializeField]
    private Sprite plus_green;

    [SerializeField]
    private Sprite plus_red;

    [SerializeField]
    private Sprite unknownItem;

    public bool isApplyXP;

    [SerializeField]
    private GameObject tutorialPref;

    [SerializeField]
    private Transform parentBlocks;

    [SerializeField]
    private DragController scroller;

    [SerializeField]
    private Sprite[] packsImgBtns;

    [SerializeField]
    private Sprite[] packsImgDefPlayers;

    [SerializeField]
    private PlayerProfileItemInfoWnd whereFindWnd;
    [SerializeField]
    private GetUIPos tutorial;

    [SerializeField]
    private ToolTip PackToolTip;

    #region Start/Destroy

    /// <summary>
    /// Last item and count shown, so Update refreshes the cell only when the selected item or its
    /// count changes.
    /// </summary>
    private int countSelectedItem;
    private int idSelectedItem;
    /// <summary>
    /// Runs the rebuild as a coroutine, but it reaches no yield before its end, so all the work
    /// happens in the frame it starts.
    /// </summary>
    private void OnEnable()
    {
        StartCoroutine(_LoadPlayers());
    }
    /// <summary>
    /// The tooltip sprite is the one named exactly as the pack id, unlike the button sprite, which
    /// is named player_pack_ plus the id.
    /// </summary>
    private void handlerTooltipOpen( int packId )
    {
        Sprite packSprite = Array.Find( packsImgBtns, ( Sprite sprite ) => { return sprite.name == packId.ToString(); } );
        HeroPackData[] packs = new HeroPackData[ TeamData.playerPacks.Count ];
        TeamData.playerPacks.Values.CopyTo( packs, 0 );

        HeroPackData pack = Array.Find( packs, ( HeroPackData p ) => { return p.ID == packId; } );
        PackToolTip.ShowPackTooltip( pack.Name, pack.Desc, packSprite );
    }
    private void handlerTooltipClose()
    {
        PackToolTip.HideToolTip();
    }
    private IEnumerator _LoadPlayers()
    {
        // The blocks of an earlier showing go first.
        while (parentBlocks.childCount > 0)
        {
            DestroyImmediate(parentBlocks.GetChild(0).gameObject);
        }

        // Dictionary values are copied into arrays, so the blocks get a fixed snapshot of players
        // and packs.
        PlayerData[] players = new PlayerData[TeamData.players.Count];
        TeamData.players.Values.CopyTo(players, 0);

        HeroPackData[] packs = new HeroPackData[ TeamData.playerPacks.Count ];
        TeamData.playerPacks.Values.CopyTo( packs, 0 );

        // Sorted by ActiveSkillPower, highest first. The loop below then adjusts decOrderPower for
        // neighbouring packs whose power is equal.
        HeroPackData[] sortedPacks = ( from p in packs orderby (float)p.ActiveSkillPower descending select p ).ToArray();
        for( int i = 1; i < sortedPacks.Length; ++i )
        {
            if( sortedPacks[ i ].ActiveSkillPower == sortedPacks[ i - 1 ].ActiveSkillPower )
            {
                sortedPacks[ i ].decOrderPower = ( sortedPacks[ i ].decOrderPower < sortedPacks.Length ) ? ( sortedPacks[ i - 1 ].decOrderPower + 1 ) : sortedPacks[ i ].decOrderPower;
                sortedPacks[ i - 1 ].decOrderPower = ( sortedPacks[ i - 1 ].decOrderPower < sortedPacks.Length ) ? ( sortedPacks[ i - 1 ].decOrderPower - 1 ) : sortedPacks[ i ].decOrderPower;
            }
        }

        PackInfoScreen lastScreen = null;
        for( int i = 0; i < sortedPacks.Length; ++i )
        {
            HeroPackData packData = sortedPacks[ i ];
            // Pack 1 gets no block.
            if( packData.ID == 1 )
                continue;
            PackInfoScreen pack = Instantiate( PlayerPacksPrefab.gameObject ).GetComponent<PackInfoScreen>();
            pack.transform.SetParent( parentBlocks );
            pack.transform.localScale = Vector3.one;

            Transform leftPart = pack.transform.Find("Left_Part");

            // The card sprite is the one named as the selected player's id. If none matches,
            // Array.Find returns null and the image is left without a sprite.
            Sprite playerSpr1 = Array.Find( packsImgDefPlayers, ( Sprite sprite ) => { return sprite.name == packData.selectedPlayer1.ToString(); } );
            Image player1 = leftPart.FindChild("CharacterCard_def_plr1").GetComponent<Image>();
            player1.sprite = playerSpr1;

            Sprite playerSpr2 = Array.Find( packsImgDefPlayers, ( Sprite sprite ) => { return sprite.name == packData.selectedPlayer2.ToString(); } );
            Image player2 = leftPart.FindChild("CharacterCard_def_plr2").GetComponent<Image>();
            player2.sprite = playerSpr2;

            Image packBtn = pack.transform.Find("Button/Image").GetComponent<Image>();
            packBtn.sprite = Array.Find( packsImgBtns, ( Sprite sprite ) => { return sprite.name == ("player_pack_" + packData.ID); } );
            // The block gets this loader, its pack, all players, the button sprite and the first
            // player's sprite.
            pack.SetParam(this, packData, players, packBtn.sprite, playerSpr1);
            lastScreen = pack;
            pack.SetTooltipHandlerOpen(handlerTooltipOpen);
            pack.SetTooltipHandlerClose(handlerTooltipClose);
        }
        ScrollRect scrollRect = scroller.GetComponent<ScrollRect>();
        // A value of 1 puts the scroll view at the top.
        scrollRect.verticalNormalizedPosition = 1f;
        yield break;
    }

    public void ShowFindWindow(ItemInfo contract)
    {
        whereFindWnd.gameObject.SetActive(true);
        whereFindWnd.FillItemInfo(contract, true, -1, false);
    }

    #endregion
    
    #region Public Members

    internal Sprite GetItemIcon(int id)
    {
        return UIController.GetController().GetItemIcon(id);
    }

    /// <summary>
    /// Example: with item 7 shown at count 5, selling one makes Count 4. The cell's ItemID is then
    /// set again, which runs FillInfo to redraw the count, and 4 is stored so later frames skip the
    /// refresh.
    /// </summary>
    void Update()
    {
        if (isApplyXP
            && StorageController.SelectedItem != null && (countSelectedItem != StorageController.SelectedItem.Count || idSelectedItem != StorageController.SelectedItem.id))
        {
            transform.Find("bottom/ItemBtn").GetComponent<StorageElementButton>().ItemID = StorageController.SelectedItem.id;
            countSelectedItem = StorageController.SelectedItem.Count;
            idSelectedItem = StorageController.SelectedItem.id;
        }
    }
    #endregion
}
