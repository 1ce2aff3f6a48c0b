/*
 * Fills one row of the war log from a WarLogMatch: stripe, attack or defence title, new place,
 * opponent name, win or loss mark, a place-change indicator, player icon and up to five hero
 * cards. WarStatWindow creates one row per match and calls Init with alternating even values, so
 * Init is the only entry point and sets every part of the row in a single pass.
 */
using UnityEngine;
using UnityEngine.UI;

public class WarStatRenderer : MonoBehaviour 
{
    public GameObject EvenImage;
    public Text TitleText;
    public GameObject WinImage;
    public GameObject LoseImage;
    public GameObject UpArrow;
    public GameObject DownArrow;
    public Text PlaceText;
    public GameObject NoChangeText;
    public Text PlayerName;
    public PlayerIcon playerIcon;
    public PlayerCardInfoSetting[] Footballers;


    public void Init(WarLogMatch item, bool even)
    {
        if (even)
        {
            EvenImage.SetActive(true);
        } 
        else
        {
            EvenImage.SetActive(false);
        }
        if (item.IsDefender)
        {
            TitleText.text = GameLanguage.GetText("war_stat_defence");
        } 
        else
        {
            TitleText.text = GameLanguage.GetText("war_stat_attack");
        }

        PlaceText.text = item.NewPlace.ToString();
        PlayerName.text = item.Nickname;

        if (item.IsWin)
        {
            WinImage.SetActive(true);
            LoseImage.SetActive(false);
        }
        else
        {
            WinImage.SetActive(false);
            LoseImage.SetActive(true);
        }
        // A win shows the up arrow and a lost defence shows the down arrow. A lost attack hides
        // the place number and shows NoChangeText instead.
        if (item.IsWin)
        {
            UpArrow.SetActive(true);
            DownArrow.SetActive(false);
            NoChangeText.SetActive(false);
        }
        else if (!item.IsWin && item.IsDefender)
        {
            UpArrow.SetActive(false);
            DownArrow.SetActive(true);
            NoChangeText.SetActive(false);
        }
        else
        {
            PlaceText.text = string.Empty;
            NoChangeText.SetActive(true);
            UpArrow.SetActive(false);
            DownArrow.SetActive(false);
        }

        playerIcon.SetPlayer(item);

        if (item.heroes != null)
        {
            // At most five heroes are shown. With seven heroes, indexes 0 to 4 fill the
            // Footballers slots and the rest are dropped.
            for (int i = 0; i < item.heroes.Count; i++)
            {
                if (i >= 5) { break; }
                Footballers[i].SetPlayerData(item.heroes[i].Player, false);
            }
        }

    }
}
