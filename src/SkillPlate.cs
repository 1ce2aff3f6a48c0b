/*
 * Shows one player skill as a UI row and runs its upgrade. SetSkill must be called first, because
 * it stores the player and skill indexes that every later step uses to look the skill up in
 * TeamData again. SetSkillGUI reads the skill fresh on each call, so UpgradeSkill refreshes the
 * row by rerunning it after the server reply.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillPlate : MonoBehaviour {

	#region UI
	public PlayerProfileController controller;
	[SerializeField] Image IconSkill;
	[SerializeField] Image IconSkillLevelImg;
	[SerializeField] Text skillName;
	[SerializeField] Text SkillLevelText;
	[SerializeField] Button upgBtn;
	[SerializeField] Text costText;
	[SerializeField] Text NeedColorDesc;
	[SerializeField] GameObject CostIcon;
	[SerializeField] Transform ItemInfoWnd;

	#endregion
	int playerID;
	int skillID;

	public void SetSkill(int _playerID, int _skillID) {
		playerID = _playerID;
		skillID = _skillID;

		SetSkillGUI();
	}

	private void SetSkillGUI() {
		PlayerData.PlayerSkill skill = TeamData.players[playerID].playerSkills[skillID];

		// Upgrade is allowed only when the color requirement is met, the cost item is owned in at
		// least CurrentCost units and the skill level is below the player's level; for example, a
		// cost of 5 with 4 owned disables the button.
		bool available = skill.AvailableColorStatus && TeamData.items.ContainsKey(skill.cost_itemID) && TeamData.items[skill.cost_itemID].Count >= skill.CurrentCost && skill.level < skill.player.CurrentLevel
			;

		IconSkill.sprite = AssetBundleLoader.GetSkillIcon(skill.id);
		// Only skills that are both unavailable and at level 0 are dimmed, to alpha 0.6 for the
		// icon and 0.8 for the level badge.
		IconSkill.color = new Color(1, 1, 1, available || skill.level > 0 ? 1 : 0.6f);
		IconSkillLevelImg.color = new Color(1, 1, 1, available || skill.level > 0 ? 1 : 0.8f);
		skillName.text = skill.skill.name;
		SkillLevelText.text = skill.level.ToString();

		upgBtn.interactable = available;
		if (!available)
		{
			bool hasCostItem = TeamData.items.ContainsKey(skill.cost_itemID);
			// When the item is missing, its count is logged as 0 so the dictionary is never
			// indexed with an absent key.
			Debug.LogFormat("AvailableColorStatus:{0}, TeamData.items.Contains cost({1}):{2}, cost.Count:{3}, skill.level < skill.player.CurrentLevel={4}", skill.AvailableColorStatus, skill.cost_itemID, hasCostItem, hasCostItem ? TeamData.items[skill.cost_itemID].Count : 0, skill.level < skill.player.CurrentLevel);
		}
		costText.text = skill.CurrentCost.ToString();
		var costViewer = costText.GetComponent<TeamDataTextViewer>();
		costViewer.TeamItem = skill.cost_itemID;
		// Handlers are set on every refresh, so they read the current skill object.
		// Reports an error when the cost item is missing or its count is below the current
		// cost.
		costViewer.OnError = () =>
		{
			if (TeamData.items.ContainsKey(skill.cost_itemID))
			{
				return TeamData.items[skill.cost_itemID].Count < skill.CurrentCost;
			}
			else
			{
				return true;
			}				
		};

		costViewer.OnGetValue = () =>
		{
            return skill.CurrentCost;
		};
        
		// Without the required color status, the upgrade controls are hidden and replaced by a
		// message naming that color, tinted in it.
		if (!skill.AvailableColorStatus)
		{
			NeedColorDesc.text = string.Format(GameLanguage.GetText("need_color_status"), GameLanguage.GetText(skill.skill.requiredColor.ToString()).fullText.text);
			NeedColorDesc.color = UIController.GetController().GetColor(skill.skill.requiredColor);
			NeedColorDesc.gameObject.SetActive(true);
			upgBtn.gameObject.SetActive(false);
			costText.gameObject.SetActive(false);
			CostIcon.gameObject.SetActive(false);
		}
		else
		{
			NeedColorDesc.gameObject.SetActive(false);
			upgBtn.gameObject.SetActive(true);
			costText.gameObject.SetActive(true);
			CostIcon.gameObject.SetActive(true);
		}
	}


	public void UpgradeSkill() {
		// The row is rebuilt whether or not a response arrives; only a non-null response is merged
		// into TeamData first.
		ServerSide.GetServerSide().UpgradeSkill(playerID.ToString(), skillID.ToString(), delegate (XControls.Xml.XMLParser resp, string error) {
			if (resp != null)
			{
				TeamData.UpdateServerData(resp);
				UpdateCostInfo();
			}
			else
            {
				UpdateCostInfo();
            }
		});
	}

	public void UpdateCostInfo() {
		SetSkillGUI();
	}

	public void ShowInfo() {
		ItemInfoWnd.gameObject.SetActive(true);
		PlayerData.PlayerSkill skill = TeamData.players[playerID].playerSkills[skillID];
		PlayerProfileItemInfoWnd infoWindow = ItemInfoWnd.GetComponent<PlayerProfileItemInfoWnd>();
		infoWindow.FillSkillInfo(skill);
	}
}
