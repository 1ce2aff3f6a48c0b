/*
 * Fills the prematch panel for LevelInfo.Current: mission title, cost, enemy cards and reward
 * icons with tooltips. Before tutorial step 8, the window is skipped: it starts the match and
 * destroys itself at once. At step 8, a tutorial overlay is kept hidden while an UnlockScreen is
 * the current screen, both by a coroutine and by Update. Later steps remove the overlay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PrematchWnd1 : MonoBehaviour
{
    [SerializeField]
    private Text MissionTitle;

    [SerializeField]
    private CostPanel cospPanel;

    [SerializeField]
    private Transform EnemyBlock;

    [SerializeField]
    private Transform RewardBlock;

    [SerializeField]
    private Sprite unknownRewIcon;

    [SerializeField]
    private Sprite lightStar;

    [SerializeField]
    private Button continueBtn;

    [SerializeField]
    private GameObject tutorial;

    [SerializeField]
    private ToolTip ItemToolTip;

    [SerializeField]
    private ToolTip WideToolTip;

    [SerializeField]
    private GameObject GreenPremiumCircle;

    private void Start()
    {
        // DestroyImmediate removes the window before the rest of Start runs, so nothing is filled
        // for early tutorial steps.
        if (LobbyTutorial.s_GetStep() < TutorialStep.Step_8)
        {
            UIController.GetController().OnMatchStart();
            UnityEngine.Object.DestroyImmediate(base.gameObject);
        }
        else
        {
            if (LobbyTutorial.s_GetStep() == TutorialStep.Step_8)
            {
                StartCoroutine(WaitShowTutorWhileUnlockScreenIsShow());
            }
            else
            {
                // After step 8 the overlay is discarded; Update only touches it while the step
                // equals step 8.
                UnityEngine.Object.Destroy(tutorial);
            }
            MissionTitle.text = LevelInfo.Current.levelName;
            cospPanel.SetCost(LevelInfo.Current.cost);
            // EnemyBlock needs at least as many children as there are enemies; child i shows enemy
            // i, and any extra children are left as they are.
            for (int i = 0; i < LevelInfo.Current.enemies.Length; i++)
            {
                Transform child = EnemyBlock.GetChild(i);
                child.gameObject.SetActive(true);
                child.GetComponent<PlayerCardInfoSetting>().SetPlayerData(LevelInfo.Current.enemies[i].Player);
            }
            for (int j = 0; j < LevelInfo.Current.rewardID.Length; j++)
            {
                int rewardId = LevelInfo.Current.rewardID[j];
                // Each reward gets a new object named after its item id, carrying the Image, the
                // trigger and the tooltip handler.
                GameObject reward = new GameObject(rewardId.ToString(), typeof(Image), typeof(EventTrigger), typeof(ButtonEvent));
                reward.transform.SetParent(RewardBlock, true);
                reward.transform.localScale = Vector3.one;
                Image rewardImage = reward.GetComponent<Image>();
                rewardImage.gameObject.SetActive(true);
                rewardImage.sprite = GetRewardIcon(rewardId);
                ItemInfo itemInfo = TeamData.items[rewardId];
                // Contract rewards get a green circle showing ContractDropsLeft, with the wide
                // tooltip instead of the item one.
                if (itemInfo.type == ItemInfo.ItemType.Contract)
                {
                    GameObject circle = UnityEngine.Object.Instantiate(GreenPremiumCircle);
                    circle.transform.SetParent(reward.transform, false);
                    Text dropsLeftText = circle.GetComponentInChildren<Text>();
                    dropsLeftText.text = LevelInfo.Current.ContractDropsLeft.ToString();
                    GreenPremiumCircleScript circleScript = circle.GetComponent<GreenPremiumCircleScript>();
                    circleScript.ItemToolTip = WideToolTip;
                }
                ButtonEvent buttonEvent = reward.GetComponent<ButtonEvent>();
                // itemId receives the reward's position j in rewardID, not the item id itself.
                buttonEvent.itemId = j;
                buttonEvent.ItemToolTip = ItemToolTip;
            }
        }
    }

    private IEnumerator WaitShowTutorWhileUnlockScreenIsShow()
    {
        if (tutorial != null)
        {
            // Hides the overlay every frame while an unlock screen is current, then shows it once
            // that screen is gone.
            while (UIController.GetController().CurrentScreen.GetComponent<UnlockScreen>() != null)
            {
                tutorial.SetActive(false);
                yield return null;
            }
            tutorial.SetActive(true);
        }
    }

    public void EndOfTutorial()
    {
        // Moves the tutorial to its final step, so later windows take the branch that destroys the
        // overlay.
        LobbyTutorial.s_SetStep((int)TutorialStep.Step_End);
        UnityEngine.Object.Destroy(tutorial);
    }

    private void Update()
    {
        // Repeats the coroutine's check every frame during step 8, so the overlay also hides again
        // if an unlock screen opens later.
        if (TeamData.TutorialStep == (int)TutorialStep.Step_8)
        {
            if (UIController.GetController().CurrentScreen.GetComponent<UnlockScreen>() != null)
            {
                tutorial.SetActive(false);
            }
            else
            {
                tutorial.SetActive(true);
            }
        }
    }

    private Sprite GetRewardIcon(int id)
    {
        UIController controller = UIController.GetController();
        return controller.GetItemIcon(id);
    }
}
