/*
 * Sets up a cave's start button from MiningLobby.Model. It gates the button on the player's
 * premium level, labels it with the session length in whole hours, and on a click passes MId back
 * to the lobby. Init must run after the model's Caves are filled.
 */
using UnityEngine;
using UnityEngine.UI;

public class MiningStartButton : MonoBehaviour
{

    public Text PremiumText, ButtonText;
    public GameObject PremiumObject;

    public int MId;
    public MiningLobby MLobby;

    public Button selfButton;

    public void Init()
    {
        Mining caveMining;
        if (MLobby.Model.Caves.TryGetValue(MId, out caveMining))
        {
            PremiumLevel requiredLevel;
            // If the required premium level id is not found, the badge and button are left
            // unchanged, but the label is still set below.
            if (TeamData.premiumLevels.TryGetValue(caveMining.RequiredPremiumLevelId, out requiredLevel))
            {
                // Level 0 means there is no requirement, so the badge is hidden and the button is
                // left as it is.
                if (requiredLevel.Level == 0)
                {
                    PremiumObject.SetActive(false);
                }
                else
                {
                    // A current level below the required one disables the button and shows the
                    // required level on the badge.
                    if (TeamData.GetPremiumLevel().Level < requiredLevel.Level)
                    {
                        selfButton.interactable = false;
                        PremiumObject.SetActive(true);
                        PremiumText.text = requiredLevel.Level.ToString();
                    }
                    else
                    {
                        PremiumObject.SetActive(false);
                    }
                }
            }
            // The label shows whole hours only (see GetIntervalTime), e.g. 6 iterations × 10 min =
            // 60 min shows "1", and 25 hours show "25".
            ButtonText.text = GetIntervalTime(caveMining.IterationCount * MLobby.Model.IterationTime);
        }
    }

    private string GetIntervalTime(int value)
    {
        return (int)new System.TimeSpan(0, value, 0).TotalHours + " " + GameLanguage.GetText("hour");
    }

    public void handlerClick()
    {
        MLobby.StartButtonClicked(MId);
    }
}
