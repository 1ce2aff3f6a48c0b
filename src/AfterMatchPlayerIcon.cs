/*
 * Fills one player's row on the after-match screen from a PlayerData: portrait, type icon, quality
 * color and level come from UIController, then the XP bar and its text.
 */
using UnityEngine;
using UnityEngine.UI;

public class AfterMatchPlayerIcon : MonoBehaviour
{
    [SerializeField]
    private Image icon;
    [SerializeField]
    private Image qualityColor;
    [SerializeField]
    private Image playerType;
    [SerializeField]
    private Text LevelText;
    [SerializeField]
    private ProgressBarExtension ProgressBar;
    [SerializeField]
    private Text ProgressText;

    public void SetPlayer(PlayerData player)
    {
        icon.sprite = UIController.GetController().GetPlayerIcon(player.ID, false);
        playerType.sprite = UIController.GetController().GetPlayerTypeIcon(player.playerType.ToString());
        qualityColor.color = UIController.GetController().GetColor(player.CurrentColor);
        LevelText.text = player.CurrentLevel.ToString();
        ProgressBar.Progress = player.XP_Progress;

        // The text counts XP within the current level, e.g. XP 250, PrevXP 200 and NextXP 300 give
        // "50/100".
        float currentXp = player.XP - player.PrevXP;
        float levelXp = player.NextXP - player.PrevXP;
        ProgressText.text = currentXp.ToString() + "/" + levelXp.ToString();
    }
}
