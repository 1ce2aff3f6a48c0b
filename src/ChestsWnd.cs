/*
 * Hosts the two chest slots and the post-purchase reward window. It feeds TeamData chest entries 1
 * and 2 into the left and right ChestRenderer on start and whenever the reward window closes. It
 * shows a loading overlay with a spinning ball while a slot waits for the server. When a slot
 * reports success, it fills the reward list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChestsWnd : MonoBehaviour {
    public GameObject AfterBuyWnd;
    public Image ChestIcon;
    public Transform RewardsListCont;
    public Sprite BronzeChestPrefab;
    public Sprite GoldChestPrefab;
    public GameObject RewardRenderer;
    public ChestRenderer LeftChest;
    public ChestRenderer RightChest;
    public GameObject LoadingScreen;
    public Transform LoaderBall;

    void Start() {
        RenewChest();
    }

    /// <summary>
    /// Drives the loader ball spin in Update, and is false only between ShowLodingScreen and
    /// HideLodingScreen.
    /// </summary>
    bool loadingDone = true;

    public void ShowLodingScreen() {
        loadingDone = false;
        LoadingScreen.SetActive(true);
    }

    public void HideLodingScreen() {
        loadingDone = true;
        LoadingScreen.SetActive(false);
    }

    public void OpenReward(Chest chest, List<ChestReward> rewards) {
        LoadingScreen.SetActive(false);
        AfterBuyWnd.SetActive(true);
        // Chest id 1 gets the bronze icon, and every other id gets the gold one.
        if (chest.Id == 1)
        {
            ChestIcon.sprite = BronzeChestPrefab;
        }
        else
        {
            ChestIcon.sprite = GoldChestPrefab;
        }

        if (rewards != null)
        {
            // Old reward rows are removed only when a new list is given, so a null list leaves the
            // previous rows in place.
            foreach (Transform tr in RewardsListCont.transform) {
               Destroy(tr.gameObject);
            }
            foreach (ChestReward reward in rewards)
            {
                GameObject prefab = Instantiate(RewardRenderer);
                prefab.transform.SetParent(RewardsListCont, false);
                var renderer = prefab.GetComponent<OffersWndRewardRenderer>();
                renderer.count = reward.Count;
                renderer.iconId = reward.EntityId;
                renderer.isHero = reward.Type == ChestReward.EntityType.Hero;
            }
        }
    }

    public void handler_closeModal() {
        AfterBuyWnd.SetActive(false);
        RenewChest();
    }

    public void handler_getRewardClicked() {
        handler_closeModal();
    }

    private void RenewChest()
    {
        // Does nothing while TeamData has no chests, so the slots keep whatever chests they were
        // given earlier.
        if (TeamData.chests != null && TeamData.chests.Count > 0)
        {
            LeftChest.Init(TeamData.chests[1], this);
            RightChest.Init(TeamData.chests[2], this);
        }
    }

    void Update() {
        if (!loadingDone)
        {
            // Spins at 100 degrees per second about Z, so one full turn takes 3.6 seconds.
            LoaderBall.Rotate(new Vector3(0, 0, 100 * Time.deltaTime));
        }
    }
}
