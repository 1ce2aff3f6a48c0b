/*
 * Shows an item's details in one of two panels. If the player owns none of the item, or the caller
 * asks to locate it, the "where to find" panel opens. Otherwise the try-equip panel opens, and its
 * equip button depends on the selected player's level and current equipment. FillSkillInfo reuses
 * the same layout for a skill. FillItemInfo stores selectedItem and builds missions, which
 * OnEquipItem and GotoLevelFindItem read later, so a fill must come before either of them. A
 * successful equip refreshes team data and the parent profile, then hides this window.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using XControls.Xml;

public class PlayerProfileItemInfoWnd : MonoBehaviour
{
    public Sprite enableBtn;

    public Sprite disableBtn;

    public Color enableColor;

    public Color disableColor;

    /// <summary>
    /// Results of UIController.FindMission for the item shown in the find panel; they are reset
    /// before each search, so a previous item's missions never carry over.
    /// </summary>
    private KeyValuePair<int, int>[] missions;

    [SerializeField]
    private GameObject Panel_WhereFind;

    [SerializeField]
    private GameObject Panel_TryEquip;

    [SerializeField]
    private GameObject Panel_SkillInfo;

    /// <summary>
    /// Set by every FillItemInfo call; OnEquipItem sends this item's id, so equipping only works
    /// after a fill.
    /// </summary>
    private ItemInfo selectedItem;

    public void FillItemInfo(ItemInfo item, bool needFind = false, int slotNum = -1, bool equiped = false)
    {
        selectedItem = item;
        UIController ui = UIController.GetController();
        // Only one of the three panels is meant to be visible, so the skill panel is hidden before
        // either item panel is shown.
        if (Panel_SkillInfo != null)
        {
            Panel_SkillInfo.SetActive(false);
        }
        // A count of zero always takes this branch: for example, Count 0 with needFind false still
        // opens the find panel rather than the equip panel.
        if (item.Count == 0 || needFind)
        {
            if (Panel_TryEquip != null)
            {
                Panel_TryEquip.SetActive(false);
            }
            Transform panel = Panel_WhereFind.transform;
            panel.gameObject.SetActive(true);
            panel.Find("Title/Text").GetComponent<Text>().text = item.name;
            panel.Find("ItemPlate/Desc").GetComponent<Text>().text = item.description;
            // The state line is shared by both cases; it is shown with the localized
            // "item_equiped" text only when the caller passes equiped.
            if (equiped)
            {
                Text stateText = panel.Find("ItemPlate/State_text").GetComponent<Text>();
                stateText.text = GameLanguage.GetText("item_equiped");
                stateText.gameObject.SetActive(true);
            }
            else
            {
                Text stateText = panel.Find("ItemPlate/State_text").GetComponent<Text>();
                stateText.gameObject.SetActive(false);
            }
            panel.Find("ItemPlate/Icon/Count_Back/Text").GetComponent<Text>().text = item.Count.ToString();
            panel.Find("ItemPlate/Icon").GetComponent<Image>().sprite = ui.GetItemIcon(item.id);
            Button findButton = panel.Find("FindBtn").GetComponent<Button>();
            // The array is emptied before the search because FindMission passes it by ref and may
            // leave it as is when nothing is found.
            missions = new KeyValuePair<int, int>[0];
            FindMission(item);
            // With no missions, the button is disabled and its label greyed; this keeps
            // GotoLevelFindItem from indexing an empty array.
            if (missions.Length == 0)
            {
                findButton.interactable = false;
                findButton.GetComponentInChildren<Text>().color = new Color32(64, 64, 64, 192);
            }
            else
            {
                findButton.interactable = true;
                findButton.GetComponentInChildren<Text>().color = new Color32(55, 68, 42, byte.MaxValue);
            }
        }
        else
        {
            // The equip branch works on the player chosen through PlayerCardInfoSetting; that
            // player must be set before an owned item is shown.
            PlayerData selectedPlayer = PlayerCardInfoSetting.selectedPlayer;
            Panel_WhereFind.SetActive(false);
            if (Panel_TryEquip != null)
            {
                Panel_TryEquip.gameObject.SetActive(true);
                Panel_TryEquip.transform.Find("Title/Text").GetComponent<Text>().text = item.name;
                Panel_TryEquip.transform.Find("ItemPlate/Desc").GetComponent<Text>().text = item.description;
                Panel_TryEquip.transform.Find("ItemPlate/Icon/Count_Back/Text").GetComponent<Text>().text = item.Count.ToString();
                Panel_TryEquip.transform.Find("ItemPlate/Icon").GetComponent<Image>().sprite = ui.GetItemIcon(item.id);
                Button equipButton = Panel_TryEquip.transform.Find("EquipBtn").GetComponent<Button>();
                equipButton.gameObject.SetActive(true);
                // Equipping is allowed only if the player lacks this item in slotNum and meets the
                // level. For example, RequiredUserLvl 5 with CurrentLevel 4 disables the button.
                equipButton.interactable = (!selectedPlayer.HasEquipedItem(item.id, slotNum) && item.RequiredUserLvl <= selectedPlayer.CurrentLevel);
                equipButton.transform.Find("Text").GetComponent<Text>().color = ((!equipButton.interactable) ? disableColor : enableColor);
                Text levelReqText = Panel_TryEquip.transform.Find("ItemPlate/LevelReq").GetComponent<Text>();
                // The red level line uses the same comparison as the button's level condition, so
                // it is visible exactly when the level blocks equipping.
                levelReqText.gameObject.SetActive(item.RequiredUserLvl > selectedPlayer.CurrentLevel);
                levelReqText.text = GameLanguage.GetText("level_req") + item.RequiredUserLvl;
                levelReqText.color = Color.red;
            }
        }
    }

    private void FindMission(ItemInfo item)
    {
        UIController.FindMission(item, ref missions);
    }

    /// <summary>
    /// Reaches all three panels without null checks, so all of them must be assigned for skills to
    /// show; the count badge holds the skill level here.
    /// </summary>
    public void FillSkillInfo(PlayerData.PlayerSkill skill)
    {
        Panel_WhereFind.SetActive(false);
        Panel_TryEquip.SetActive(false);
        Panel_SkillInfo.gameObject.SetActive(true);
        Panel_SkillInfo.transform.Find("Title/Text").GetComponent<Text>().text = skill.name;
        Panel_SkillInfo.transform.Find("ItemPlate/Desc").GetComponent<Text>().text = skill.desc;
        Panel_SkillInfo.transform.Find("ItemPlate/Icon/Count_Back/Text").GetComponent<Text>().text = skill.level.ToString();
        Image icon = Panel_SkillInfo.transform.Find("ItemPlate/Icon").GetComponent<Image>();
        icon.sprite = AssetBundleLoader.GetSkillIcon(skill.id);
    }

    /// <summary>
    /// Jumps to the last entry of missions: Key indexes TeamData.levels, Value is the level id in
    /// that campaign. Only reachable while the find button is interactable, i.e. missions is not
    /// empty.
    /// </summary>
    public void GotoLevelFindItem()
    {
        CampaignInfo.Current = TeamData.levels[missions[missions.Length - 1].Key];
        LevelInfo.Current = CampaignInfo.Current.GetLevelByID(missions[missions.Length - 1].Value);
        MapGenController.GenerateCurrentMap();
        UIController.GetController().GotoScreen(Screens.Lobby);
    }

    public void OnEquipItem()
    {
        // Runs when the server answers; a null response leaves the window open and team data
        // unchanged.
        ServerSide.ServerResponce<XMLParser, string> onComplete = delegate(XMLParser resp, string error)
        {
            if (resp != null)
            {
                TeamData.UpdateServerData(resp);
                // Equipping an item is the action that completes tutorial step 4.
                if (LobbyTutorial.s_GetStep() == TutorialStep.Step_4)
                {
                    LobbyTutorial.s_CompleteStep();
                }
                // A PlayerProfileController must sit above this window in the hierarchy; it
                // redraws from the freshly updated TeamData.
                PlayerProfileController profile = GetComponentInParent<PlayerProfileController>();
                profile.FillInfo();
                base.gameObject.SetActive(false);
            }
        };
        ServerSide.GetServerSide().EquipItem(selectedItem.id, PlayerCardInfoSetting.selectedPlayer.ID, onComplete);
    }
}
