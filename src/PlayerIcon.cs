/*
 * Shows a player's icon and level on an icon widget. Each overload pulls an icon id and a level
 * from its source and funnels into SetPlayer(int, int).
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerIcon : MonoBehaviour
{
    public Image Icon;
    public Text Level;

    public Image LevelPane;

    public void SetPlayer(WarLogMatch matchLog)
    {
        SetPlayer(matchLog.Icon, matchLog.Level);
    }

    public void SetPlayer(WarEnemyPlayer player)
    {
        SetPlayer(player.Icon, player.Level);
    }

    public void SetPlayer(PlayerData player)
    {
        SetPlayer(player.playerIconID,player.CurrentLevel);
    }

    public void SetPlayer(int iconId,int level)
    {
        // Ids below 10, e.g. 3, come from AssetBundleLoader.GetUserIcon; ids of 10 and up, e.g.
        // 12, come from GetPlayerIcon.
        if(iconId<10)
            Icon.sprite = AssetBundleLoader.GetUserIcon(iconId);
        else
            Icon.sprite = AssetBundleLoader.GetPlayerIcon(iconId, true);
        // Level is optional, so widgets without a level label only get the sprite.
        if (Level != null)
            Level.text = level.ToString();
    }
}
