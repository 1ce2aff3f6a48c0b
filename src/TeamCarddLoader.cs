using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// Builds one block per hero pack and opens pack tooltips. When isApplyXP is set, it keeps the
/// applied item's count in step.
/// </summary>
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
    private void OnEnable()
    {
        StartCoroutine(_LoadPlayers());
    }
    private void handlerTooltipOpen( int packId )
    {
        // Tooltip sprites are matched by the bare pack id, while pack buttons use "player_pack_" +
        // id.
        Sprite sprPack = Array.Find( packsImgBtns, ( Sprite val ) => { return val.name == packId.ToString(); } );
        HeroPackData[] params_arr = new HeroPackData[ TeamData.playerPacks.Count ];
        TeamData.playerPacks.Values.CopyTo( params_arr, 0 );

        HeroPackData packF = Array.Find( params_arr, ( HeroPackData va ) => { return va.ID == packId; } );
        PackToolTip.ShowPackTooltip( packF.Name, packF.Desc, sprPack );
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

        PlayerData[] players = new PlayerData[TeamData.players.Count];
        TeamData.players.Values.CopyTo(players, 0);

        HeroPackData[] params_arr = new HeroPackData[ TeamData.playerPacks.Count ];
        TeamData.playerPacks.Values.CopyTo( params_arr, 0 );

        // Strongest active skill first.
        HeroPackData[] params_arr_sort = ( from va in params_arr orderby (float)va.ActiveSkillPower descending select va ).ToArray();
        // For equal neighbouring powers, the later pack gets the earlier one's decOrderPower + 1
        // and the earlier one is lowered by 1. For example, with 0 and 0 and five packs, this
        // gives -1 and 1. Values at or above the pack count are handled by the other branch.
        for( int i = 1; i < params_arr_sort.Length; ++i )
        {
            if( params_arr_sort[ i ].ActiveSkillPower == params_arr_sort[ i - 1 ].ActiveSkillPower )
            {
                params_arr_sort[ i ].decOrderPower = ( params_arr_sort[ i ].decOrderPower < params_arr_sort.Length ) ? ( params_arr_sort[ i - 1 ].decOrderPower + 1 ) : params_arr_sort[ i ].decOrderPower;
                params_arr_sort[ i - 1 ].decOrderPower = ( params_arr_sort[ i - 1 ].decOrderPower < params_arr_sort.Length ) ? ( params_arr_sort[ i - 1 ].decOrderPower - 1 ) : params_arr_sort[ i ].decOrderPower;
            }
        }

        PackInfoScreen lastScreen = null;
        for( int i = 0; i < params_arr_sort.Length; ++i )
        {
            HeroPackData packDatos = params_arr_sort[ i ];
            // Pack with ID 1 is never shown.
            if( packDatos.ID == 1 )
                continue;
            PackInfoScreen pack = (Instantiate( PlayerPacksPrefab.gameObject ) as GameObject).GetComponent<PackInfoScreen>();
            pack.transform.SetParent( parentBlocks );
            pack.transform.localScale = Vector3.one;

            Transform leftPart = pack.transform.Find("Left_Part");

            // Card sprites are matched by name against the selected player ids. If none matches,
            // the sprite is left null.
            Sprite playerSpr1 = Array.Find( packsImgDefPlayers, ( Sprite val ) => { return val.name == packDatos.selectedPlayer1.ToString(); } );
            Image player1 = leftPart.FindChild("CharacterCard_def_plr1").GetComponent<Image>();
            player1.sprite = playerSpr1;

            Sprite playerSpr2 = Array.Find( packsImgDefPlayers, ( Sprite val ) => { return val.name == packDatos.selectedPlayer2.ToString(); } );
            Image player2 = leftPart.FindChild("CharacterCard_def_plr2").GetComponent<Image>();
            player2.sprite = playerSpr2;

            Image packBtn = pack.transform.Find("Button/Image").GetComponent<Image>();
            packBtn.sprite = Array.Find( packsImgBtns, ( Sprite val ) => { return val.name == ("player_pack_" + packDatos.ID); } );
            pack.SetParam(this, packDatos, players, packBtn.sprite, playerSpr1);
            lastScreen = pack;
            pack.SetTooltipHandlerOpen(handlerTooltipOpen);
            pack.SetTooltipHandlerClose(handlerTooltipClose);
        }
        ScrollRect scrollR = scroller.GetComponent<ScrollRect>();
        scrollR.verticalNormalizedPosition = 1f;
        // Nothing here yields, so the whole build runs within the StartCoroutine call.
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
        Sprite spr = UIController.GetController().GetItemIcon(id);

        return spr;
    }

    void Update()
    {
        // Polls the static selection. Reassigning ItemID re-runs FillInfo to redraw the count.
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
