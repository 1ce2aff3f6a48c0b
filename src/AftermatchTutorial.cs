/*
 * Drives the post-match part of the tutorial: Awake may advance the stored step and keeps this
 * object only at Step_7, and the public methods aim a tutorial pointer at a contract reward or
 * complete the current step.
 */
using UnityEngine;

public class AftermatchTutorial : MonoBehaviour {

    public RectTransform rewardsGrid;

    void Awake () {
        // Advances on any step except Step_End and Step_0, or on Step_0 at level Index 3;
        // s_SetStep writes TeamData.TutorialStep at once, so the check below sees the new step.
        if (TeamData.TutorialStep != (int)TutorialStep.Step_End && TeamData.TutorialStep != (int)TutorialStep.Step_0
          || TeamData.TutorialStep != (int)TutorialStep.Step_End 
            && (TeamData.TutorialStep == (int)TutorialStep.Step_0 && LevelInfo.Current.Index == 3))
        {
            LobbyTutorial.s_SetStep(TeamData.TutorialStep + 1);
        }
        if (LobbyTutorial.s_GetStep() != TutorialStep.Step_7)
        {
            Destroy (gameObject);
        }
    }
	
    public void SetTargetOnContract(GetUIPos uiPos)
    {
        foreach (int itemId in AftermatchWnd.itemsReward.Keys)
        {
            if (TeamData.items[itemId].type == ItemInfo.ItemType.Contract)
            {
                // Targets the rewards-grid child named by the first Contract item id found; with
                // none, uiPos is left unchanged.
                uiPos.source_ui = rewardsGrid.Find(itemId.ToString()).GetComponent<RectTransform>();
                break;
            }
        } 
    }
	
    public void SetComplete()
    {   
        LobbyTutorial.s_CompleteStep();
    }
}
