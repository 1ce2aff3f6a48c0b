/*
 * Fills one pack tile from a hero pack. A locked pack shows only its name and remaining time; an
 * unlocked one matches the pack's heroes to the tile's card slots by hero type. The team-screen
 * SetParam grays the pack image when a slot is empty or its hero is unavailable. The prematch
 * SetParam instead records in fullPack whether every slot holds an available hero, and only then
 * enables the pack button. CheckFullPack reads that flag and the stored prematch window, so it
 * depends on the prematch setup having run first.
 */
using XControls.Xml;
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;

public class PackInfoScreen : MonoBehaviour
{
	public PlayerCardInfoSetting[] cards;
	public int PackID;
	[SerializeField] private Image packImage;
	[SerializeField] private GameObject packPanel;
	[SerializeField] private GameObject lockPanel;
	[SerializeField] private Text packName;
	[SerializeField] private Text packTimeLeft;
	[SerializeField] private Material shineMaterial;

	private PrematchWnd2 prematch;

    private bool fullPack = false;
    
	private Action<int> _tooltipActionOpen;
	private Action _tooltipActionClose;

	public void SetParam(TeamCarddLoader _teamScreen, HeroPackData pack, PlayerData[] playersArr, Sprite packIcon, Sprite defPlayersIcon)
	{
        // Only this overload stores PackID, which handler_tooltipShow passes to the open handler.
        PackID = pack.ID;
		if (!pack.HasLocked)
		{
			// Keeps only the heroes of this pack, ordered by type.
			var playersArray = Array.FindAll(playersArr, hero => { return hero.packID == pack.ID; });
			Array.Sort(playersArray, (x, y) => { return x.playerType.CompareTo(y.playerType); });
			packPanel.SetActive(true);
			lockPanel.SetActive(false);

			var usedID = new List<int>();
			var full = true;
			// Starts white because the branches below can only gray it, and a tile set up again
			// must not keep an earlier gray.
			packImage.color = Color.white;
			for (int i = 0; i < cards.Length; ++i)
			{
				// Each slot takes the first hero of its type not yet used, so two slots of one
				// type get different heroes. With two such slots and one matching hero, the first
				// slot gets the hero and the second gets the default icon, which also grays the
				// pack.
				var player = Array.Find(playersArray, hero => { return hero.playerType == cards[i].PlayerTypeCell && !usedID.Contains(hero.ID); });
				if (player != null)
				{
					usedID.Add(player.ID);
					cards[i].SetParam(_teamScreen, player.ID, false, shineMaterial);
					if (!player.IsAvailable)
					{
						packImage.color = Color.gray;
						full = false;
					}
				}
				else
				{
					cards[i].Icon.sprite = defPlayersIcon;
					packImage.color = Color.gray;
					full = false;
				}
			}
			// The shine appears only if no slot cleared full, i.e. every slot got an available
			// hero.
			if (full)
				packImage.material = shineMaterial;
		}
		else
		{
			packPanel.SetActive(false);
			lockPanel.SetActive(true);
			packName.text = pack.Name.Text;
			packTimeLeft.text = pack.TimeLeftString;
			packImage.color = Color.gray;
		}
		packImage.sprite = packIcon;
	}

	public void SetParam(HeroPackData pack, PlayerData[] playersArr, PrematchWnd2 _prematch, Sprite packIcon, Sprite defPlayersIcon)
	{
		prematch = _prematch;

		if (!pack.HasLocked)
		{
			var playersArray = Array.FindAll(playersArr, hero => { return hero.packID == pack.ID; });
			Array.Sort(playersArray, (x, y) => { return x.playerType.CompareTo(y.playerType); });
				
			packPanel.SetActive(true);
			lockPanel.SetActive(false);

			var usedID = new List<int>();

			fullPack = true;
			for (int i = 0; i < cards.Length; ++i)
			{
                var player = Array.Find(playersArray, hero => { return hero.playerType == cards[i].PlayerTypeCell && !usedID.Contains(hero.ID); });
				// A hero is shown when it is available or a contract can still be found for it;
				// others are treated like an empty slot.
				if (player != null && (player.IsAvailable || (!player.IsAvailable && player.CanFindContract)))
				{
					usedID.Add(player.ID);
					cards[i].SetParam(prematch, player.ID,  shineMaterial);
					// A shown hero that still needs unlocking keeps the pack from counting as
					// full.
					if (!player.IsAvailable)
					{ 
						fullPack = false;
					}
				}
				else
				{
					// An unusable hero still marks its ID as used, so a later slot of the same
					// type moves on to another hero.
					if(player != null) { 
						usedID.Add(player.ID);	
					}
					cards[i].Icon.sprite = defPlayersIcon;
					fullPack = false;
				}
			}

			// The pack's button is switched on here; this method never switches it off.
			if (fullPack)
			{ 
				var button = packImage.GetComponent<UnityEngine.UI.Button>();

				if (button != null)
				{
					button.enabled = true;
					button.interactable = true;
				}
				packImage.material = shineMaterial;
			}
		}
		else
		{
			packPanel.SetActive(false);
			lockPanel.SetActive(true);
			packName.text = pack.Name.Text;
			packTimeLeft.text = pack.TimeLeftString;
			packImage.color = Color.gray;
		}
		packImage.sprite = packIcon;
	}

	/// <summary>
	/// Invoking a delegate that was never set throws NullReferenceException, so
	/// SetTooltipHandlerOpen must be called first.
	/// </summary>
	public void handler_tooltipShow()
	{
		_tooltipActionOpen(PackID);
	}

	public void handler_tooltipClose()
	{
		// Likewise needs SetTooltipHandlerClose to have been called.
		_tooltipActionClose();
	}

	public void SetTooltipHandlerOpen(Action<int> act)
	{
		_tooltipActionOpen = act;
	}

	public void SetTooltipHandlerClose(Action act)
	{
		_tooltipActionClose = act;
	}

    /// <summary>
    /// Makes the pack's heroes the whole team being lined up: every owned hero is cleared from it
    /// first, then each card that holds a hero is added back. Does nothing unless the last prematch
    /// setup found the pack full.
    /// </summary>
    public void CheckFullPack()
    {
        if (!fullPack)
            return;
        foreach (var player in TeamData.players.Values)
        {
            player.SetInTeam(PrematchWnd2.teamType, false);
        }

        foreach (var card in cards)
        {
            if (card.HasPlayer)
                card.player.SetInTeam(PrematchWnd2.teamType, true);
        }
        // Refreshes the prematch team icons after the bulk change, with no single hero passed.
        prematch.UpdateMatchPlayersIcons(null, false);
    }
}
