/*
 * Turns one level marker on a campaign map into a button whose look depends on the level's state.
 * A click records the level as current and sends the player to a match or to the prematch screen.
 * Init adds Image and Button components only for big levels, or for levels that are available and
 * not yet passed. Close removes those two components again.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelInfoRenderer : MonoBehaviour
{
    public int Id;

    LevelInfo levelInfo;
    Button clickButton;
    Image image;
    GameObject bannerGO;

    public void Init(LevelInfo level)
    {
        levelInfo = level;
        // Small levels that are already passed, or not yet available, get no image and no button.
        // Big levels always get both, whatever their state.
        if ((!levelInfo.isPassed && levelInfo.available) || levelInfo.IsBig)
        {
            image = gameObject.GetComponent<Image>();
            // Reuses an existing Image, so calling Init again on the same object adds no second
            // one.
            if (image == null)
            {
                image = gameObject.AddComponent<Image>();
            }

            if (!levelInfo.IsBig)
            {
                image.sprite = AssetBundleLoader.GetMapItem("m_little_0");
            }
            else
            {
                // The sprite key is built from the campaign code and the level code: campaign code
                // "c1" with level code 5 gives "c1_big_5".
                image.sprite = AssetBundleLoader.GetMapItem(level.campaign.Code + "_big_" + level.Code.ToString());
            }

            if (levelInfo.IsBig && levelInfo.available)
            {
                if (bannerGO == null)
                {
                    // The banner child is created only once. Later Init calls reuse it and only
                    // swap its sprite and size.
                    bannerGO = new GameObject("banner", typeof(Image));
                }
                bannerGO.transform.SetParent(transform, false);
                Image bannerImage = bannerGO.GetComponent<Image>();
                (bannerGO.transform as RectTransform).pivot = new Vector2(0f, 0.1f);
                if (levelInfo.isPassed)
                {
                    bannerImage.sprite = AssetBundleLoader.GetMapItem("banner2");
                }
                else
                {
                    bannerImage.sprite = AssetBundleLoader.GetMapItem("banner1");
                }
                bannerImage.SetNativeSize();
            }

            clickButton = gameObject.GetComponent<Button>();
            if (clickButton == null)
            {
                clickButton = gameObject.AddComponent<Button>();
            }
            // The button tints the level image, so the disabled colour set below shows on the
            // marker itself.
            clickButton.targetGraphic = image;

            if (levelInfo.available)
            {
                clickButton.onClick.AddListener(handler_click);
                clickButton.interactable = true;
            }
            else
            {
                ColorBlock colors = clickButton.colors;
                // Levels that are not available get a grey disabled tint (0.4 per channel) and no
                // click listener.
                colors.disabledColor = new Color(0.4f, 0.4f, 0.4f);
                clickButton.colors = colors;
                clickButton.interactable = false;
            }
        }
    }

    public void handler_click()
    {
        // The campaign is looked up by the level's campaign id in TeamData.companies.
        CampaignInfo.Current = TeamData.companies[levelInfo.campaign.id];
        LevelInfo.Current = levelInfo;
        // While the tutorial is unfinished, a click starts the match at once and skips the
        // prematch screen.
        if (TutorialController.GetStep() < TutorialStep.Step_End)
        {
            UIController.GetController().OnMatchStart();
        }
        else
        {
            UIController.GetController().GotoScreen(Screens.Prematch1);
        }
    }

    public void Close()
    {
        // Only the Image and Button components are destroyed; the banner child is left as it is.
        DestroyImmediate(image);
        DestroyImmediate(clickButton);
    }
}
