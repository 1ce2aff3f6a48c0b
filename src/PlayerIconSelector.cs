/*
 * One entry in an icon picker. Init binds an icon id and the profile controller, the check mark
 * shows whether that id equals TeamData.TeamIconID, and a click asks the controller to choose the
 * icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerIconSelector : MonoBehaviour
{
    public PlayerIcon playerIcon;
    public GameObject CheckBox;
    private int iconId;

    GameProfileController gameProfileControllerSrc;



    public void Init(int id, GameProfileController gameProfileController)
    {
        iconId = id;
        this.gameProfileControllerSrc = gameProfileController;

        if (TeamData.TeamIconID == id)
        {
            CheckBox.SetActive(true);
        }
        else
        {
            CheckBox.SetActive(false);
        }
        // The level label, if present, shows 0.
        playerIcon.SetPlayer(id, 0);
    }


  public  void handler_click()
    {
        // Unity's object truth check, so a click does nothing before Init or after the controller
        // has been destroyed.
        if (gameProfileControllerSrc)
        {
            gameProfileControllerSrc.ChooseIcon(iconId);
        }
    }

    /// <summary>
    /// Re-syncs the check mark after TeamData.TeamIconID changes, since Init sets it only once.
    /// </summary>
    public void UpdateMe()
    {
        if (TeamData.TeamIconID == iconId)
        {
            CheckBox.SetActive(true);
        }
        else
        {
            CheckBox.SetActive(false);
        }
    }
}
