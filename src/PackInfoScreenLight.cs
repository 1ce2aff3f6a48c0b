/*
 * Fills a pack panel with cards for the players of one pack. SetParam matches each card's type
 * slot to a not-yet-used player of that type. It shows the player when available or
 * contract-findable and the default portrait otherwise. A locked pack is only greyed. The teamType
 * setter pushes its value to every card.
 */
using UnityEngine;
using UnityEngine.UI;

public class PackInfoScreenLight : MonoBehaviour {

    public PlayerCardInfoSetting[] cards;
    public int PackID;

    public TeamType teamType
    {
        get
        {
            return _teamType;
        }
        set
        {
            _teamType = value;
            
            if (cards != null)
            foreach (var item in cards)
            {
                item.teamType = _teamType;
            }
        }
    }
    private TeamType _teamType;

    public Image packImage;

    [SerializeField] private Material shineMaterial;

    public void SetParam(HeroPackData pack, PlayerData[] playersArr, Sprite packIcon, Sprite defPlayersIcon)
    {
        if (!pack.HasLocked)
        {
            var players = System.Array.FindAll(playersArr, hero => hero.packID == pack.ID);
            System.Array.Sort(players, (x, y) => x.playerType.CompareTo(y.playerType));

            // Players already matched to a card, so two cards with the same type slot take
            // different players.
            var usedID = new System.Collections.Generic.List<int>();
            for (int i = 0; i < cards.Length; i++)
            {
                var player = System.Array.Find(players, hero => hero.playerType == cards[i].PlayerTypeCell && !usedID.Contains(hero.ID));
                if (player != null && (player.IsAvailable || !player.IsAvailable && player.CanFindContract))
                {
                    usedID.Add(player.ID);
                    cards[i].SetParamTrainingSelector(player.ID);
                }
                else
                {
                    // A player that cannot be shown is still marked used, so the next card of that
                    // type moves on to the next player.
                    if (player != null)
                        usedID.Add(player.ID);

                    cards[i].Icon.sprite = defPlayersIcon;
                }
            }
        }
        else 
            packImage.color = Color.gray;

        packImage.sprite = packIcon;

    }
}
