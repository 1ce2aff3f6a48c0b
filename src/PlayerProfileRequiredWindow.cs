/*
 * Each time the window is enabled, it fills item icons showing what
 * PlayerCardInfoSetting.selectedPlayer needs for each color upgrade, with one grid row per color.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerProfileRequiredWindow : MonoBehaviour
{

    public Transform ItemRequiredGrid;



    private void OnEnable()
    {
        var selectedPlayer = PlayerCardInfoSetting.selectedPlayer;
        for (var i = 0; i < ItemRequiredGrid.childCount; i++)
        {
            // Row i maps to color value i + 2, e.g. the first row maps to color 2.
            var selectedColor = (PlayerData.PlayerColor) (i + 2);

            var gridRequired = ItemRequiredGrid.GetChild(i).GetComponentInChildren<GridLayoutGroup>().transform;
            for(var j=0; j < gridRequired.childCount;j++)
            {
                // Children without an Image are skipped but still use up index j, so icon j always
                // shows the j-th required item of that color.
                var icon = gridRequired.GetChild(j).GetComponent<Image>();

                if(icon!=null)
                {
                    var itemId = selectedPlayer.levelUpgReqItems[selectedColor].itemsID[j].itemID;
                    icon.sprite = UIController.GetController().GetItemIcon(itemId);

                }
            }
        }
    }
}
