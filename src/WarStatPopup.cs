/*
 * Shows the war win and loss counters from TeamData.WarData when enabled. The stat button opens
 * the WarStat screen, and closing zeroes both counters before going back.
 */
using UnityEngine;
using UnityEngine.UI;

public class WarStatPopup : MonoBehaviour 
{
    public Text WinCountText;
    public Text LoseCountText;

    void OnEnable()
    {
        WinCountText.text = TeamData.WarData.WinCount.ToString();
        LoseCountText.text = TeamData.WarData.LossCount.ToString();
    }
    public void handler_openStatButton()
    {
        UIController.GetController().GotoScreen(Screens.WarStat);
    }

    public void handler_closeButton()
    {
        TeamData.WarData.WinCount = 0;
        TeamData.WarData.LossCount = 0;
        UIController.GetController().Back();
    }
}
