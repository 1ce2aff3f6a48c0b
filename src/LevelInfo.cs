/*
 * Builds mission and PvP league level records from XML nodes and applies later partial XML updates
 * to them. A mission keeps an array of EnemyInfo structs. Each struct holds raw enemy values (id,
 * experience, colour, contract level, optional skill and set overrides) until Player is first
 * read. The getter then builds a PlayerData from a team template and applies those values.
 * UpdateInfo matches incoming enemies by EnemyId and hands each node to UpdateLevel, which edits
 * either the stored values or the built player. The static Current and Last properties track the
 * selected level and the one before it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XControls.Xml;

[System.Serializable]
public class LevelInfo
{
	/// <summary>
	/// Because EnemyInfo is a struct, the lazily built player and the cleared overrides persist
	/// only when Player and UpdateLevel are used through the enemies array element itself, not
	/// through a copy.
	/// </summary>
	public struct EnemyInfo
	{
		private int id;

		private float xp;

		private int colorID;

		private PlayerData player;

		private int contractLevel;

		private Dictionary<int, int> skills;

		private Dictionary<PlayerData.PlayerColor, PlayerData.RequiredItems> levelUpgReqItems;

		public int ID => id;

		public PlayerData Player
		{
			get
			{
				if (player == null)
				{
					Dictionary<int, PlayerData> templates = TeamData.enemies;
					// Enemy templates are tried first and player templates second; an ID found in
					// neither makes the dictionary indexer throw KeyNotFoundException.
					if (!templates.ContainsKey(ID))
					{
						templates = TeamData.players;
					}
					player = templates[ID].Copy();
					if (skills != null)
					{
						// Template skills are cleared so the built player has exactly the listed
						// skills, each at its stored level.
						player.playerSkills.Clear();
						foreach (KeyValuePair<int, int> skill in skills)
						{
							player.playerSkills[skill.Key] = new PlayerData.PlayerSkill(player, skill.Key, skill.Value);
						}
						// Pending overrides are dropped once applied; later updates go straight to
						// player.
						skills.Clear();
						skills = null;
					}
					if (levelUpgReqItems != null)
					{
						// The upgrade sets are replaced the same way: every colour from the Sets
						// data gets a new RequiredItems built from the stored colour and item
						// list.
						player.levelUpgReqItems.Clear();
						foreach (KeyValuePair<PlayerData.PlayerColor, PlayerData.RequiredItems> levelUpgReqItem in levelUpgReqItems)
						{
							player.levelUpgReqItems[levelUpgReqItem.Key] = new PlayerData.RequiredItems(levelUpgReqItem.Value.PlayerColor, levelUpgReqItem.Value.itemsID);
						}
						levelUpgReqItems.Clear();
						levelUpgReqItems = null;
					}
					// These values are applied after the overrides, so they win over the
					// template's own values; colorID is cast straight to PlayerColor.
					player.XP = xp;
					player.CurrentColor = (PlayerData.PlayerColor)colorID;
					player.ContractLevel = contractLevel;
				}
				return player;
			}
		}

		public EnemyInfo(XmlParserNode node)
		{
			player = null;
			// The id comes from EnemyId when that element exists and otherwise from Id, so both
			// node shapes are accepted.
			id = ((node["EnemyId"] != null) ? node.GetInnerTextValue<int>("EnemyId") : node.GetInnerTextValue<int>("Id"));
			xp = node.GetInnerTextValue<float>("Experience");
			colorID = node.GetInnerTextValue<int>("ColourId");
			contractLevel = node.GetInnerTextValue<int>("ContractLevel");
			if (node.ChildNodes["Skills"] != null)
			{
				skills = new Dictionary<int, int>();
				foreach (XmlParserNode skillNode in node.ChildNodes["Skills"].ChildNodes)
				{
					// Dictionary.Add throws ArgumentException if the same SkillId appears twice.
					skills.Add(skillNode.GetValue<int>("SkillId"), skillNode.GetValue<int>("Level"));
				}
			}
			else
			{
				skills = null;
			}
			if (node.ChildNodes["Sets"] != null)
			{
				levelUpgReqItems = new Dictionary<PlayerData.PlayerColor, PlayerData.RequiredItems>();
				XmlParserNode setsNode = node["Sets"];
				{
					foreach (XmlParserNode item in setsNode)
					{
						PlayerData.PlayerColor playerColor = (PlayerData.PlayerColor)item.GetValue<int>("ColourId");
						// Each set's inner text is a list of "itemId,flag" pairs separated by ';',
						// with empty entries dropped. For example, "12,1;15,0" gives item 12
						// equipped and item 15 not equipped. Each pair needs both fields, and only
						// a flag of exactly 1 means equipped.
						string[] pairs = item.InnerText.Split(new char[1]
						{
							';'
						}, StringSplitOptions.RemoveEmptyEntries);
						PlayerData.RequiredItems.ItemInfo[] setItems = new PlayerData.RequiredItems.ItemInfo[pairs.Length];
						for (int i = 0; i < setItems.Length; i++)
						{
							string[] fields = pairs[i].Split(new char[1]
							{
								','
							}, StringSplitOptions.RemoveEmptyEntries);
							setItems[i] = new PlayerData.RequiredItems.ItemInfo
							{
								itemID = int.Parse(fields[0]),
								equiped = (int.Parse(fields[1]) == 1)
							};
						}
						// A second set with the same ColourId makes Add throw.
						levelUpgReqItems.Add(playerColor, new PlayerData.RequiredItems(playerColor, setItems));
					}
					// Returning here stops the null assignment below, which covers the path
					// without Sets, from erasing the parsed sets; a struct constructor has to
					// assign levelUpgReqItems on every path.
					return;
				}
			}
			levelUpgReqItems = null;
		}

		public static EnemyInfo CreateEnemy(XmlParserNode node)
		{
			return new EnemyInfo(node);
		}

		/// <summary>
		/// Applies a partial update: only elements present in the node change. Before the player is
		/// built, values are stored for the lazy build; afterwards they are written onto player
		/// directly.
		/// </summary>
		public void UpdateLevel(XmlParserNode node)
		{
			if (player == null)
			{
				if (node["ColourId"] != null)
				{
					colorID = node.GetInnerTextValue<int>("ColourId");
				}
				if (node["Experience"] != null)
				{
					xp = node.GetInnerTextValue<float>("Experience");
				}
				if (node["ContractLevel"] != null)
				{
					contractLevel = node.GetInnerTextValue<int>("ContractLevel");
				}
				if (node.ChildNodes["Skills"] != null)
				{
					// Before the build, a Skills element replaces the pending skill overrides as a
					// whole rather than merging with them.
					skills = new Dictionary<int, int>();
					foreach (XmlParserNode skillNode in node.ChildNodes["Skills"].ChildNodes)
					{
						skills.Add(skillNode.GetValue<int>("SkillId"), skillNode.GetValue<int>("Level"));
					}
					player = null;
				}
			}
			else
			{
				if (node["ColourId"] != null)
				{
					player.CurrentColor = (PlayerData.PlayerColor)node.GetInnerTextValue<int>("ColourId");
				}
				if (node["Experience"] != null)
				{
					player.XP = node.GetInnerTextValue<float>("Experience");
				}
				if (node["ContractLevel"] != null)
				{
					player.ContractLevel = node.GetInnerTextValue<int>("ContractLevel");
				}
				if (node.ChildNodes["Skills"] != null)
				{
					// After the build, a Skills element likewise replaces every skill on the
					// player; Sets elements are not read by this method.
					player.playerSkills.Clear();
					foreach (XmlParserNode skillNode in node.ChildNodes["Skills"].ChildNodes)
					{
						PlayerData.PlayerSkill playerSkill = new PlayerData.PlayerSkill(player, skillNode.GetValue<int>("SkillId"), skillNode.GetValue<int>("Level"));
						player.playerSkills[playerSkill.id] = playerSkill;
					}
				}
			}
		}
	}

	public enum AreaType
	{
		Undefined,
		Castle,
		Forest,
		Winter,
		Volcano,
		Ruins,
		Swamp
	}

	public static int lastLevelId = 0;

	public int ID
	{
		get;
		private set;
	}

	public Localized levelName;

	public Localized description;

	public ItemInfo.ItemValue[] cost;

	private static LevelInfo _current;

	public EnemyInfo[] enemies;

	public int[] rewardID;

	public int openedStars;

	public bool available;

	public bool isPassed;

	public float EnemyGatesMaxHpBonus;

	public int ContractDropsLeft;

	public int AutoFightsLeft;

	public static LevelInfo Last
	{
		get;
		private set;
	}

	public static LevelInfo Current
	{
		get
		{
			return _current;
		}
		set
		{
			// Last changes only when the new value is null or has a different ID. With Current at
			// level 5, setting level 7 makes Last 5, setting 7 again leaves Last at 5, and setting
			// null makes Last 7.
			if (_current != null && (value == null || value.ID != _current.ID))
			{
				Last = _current;
			}
			_current = value;
			Debug.LogWarning("SET CURRENT LEVEL: " + ((_current != null) ? _current.ID.ToString() : "NULL"));
		}
	}

	public CampaignInfo campaign
	{
		get;
		private set;
	}

	public AreaType Area
	{
		get;
		private set;
	}

	public bool IsBig
	{
		get;
		private set;
	}

	public int Index
	{
		get
		{
			// Returns the 1-based position in the campaign's missions, or 0 when the level is not
			// listed; SetCampaign must have been called first, or campaign is null.
			return Array.FindIndex(campaign.missions, (LevelInfo val) => val.ID == ID) + 1;
		}
	}

	public int EnergyCost
	{
		get
		{
			int result = 0;
			// The cost read here is that of the static Current level, whichever instance this is
			// called on; the last Energy entry wins, and 0 means there is none.
			if (Current.cost != null)
			{
				foreach (ItemInfo.ItemValue itemValue in Current.cost)
				{
					if (itemValue.ItemID == (int)Currency.Energy)
					{
						result = itemValue.Count;
					}
				}
			}
			return result;
		}
	}

	public LevelInfo(XmlParserNode node)
	{
		ID = node.GetInnerTextValue<int>("Id");
		// Only PlayerMission and PvpLeague nodes are parsed. A league sets just the name and
		// costs, and any other node name sets only ID, leaving enemies and rewardID null.
		if (node.Name.Equals("PlayerMission", StringComparison.OrdinalIgnoreCase))
		{
			XmlParserNode enemiesNode = node["MissionEnemies"];
			enemies = new EnemyInfo[enemiesNode.ChildNodes.Count];
			for (int i = 0; i < enemies.Length; i++)
			{
				enemies[i] = new EnemyInfo(enemiesNode.ChildNodes[i]);
			}
			XmlParserNode rewardsNode = node["MissionRewards"];
			if (rewardsNode != null && !string.IsNullOrEmpty(rewardsNode.InnerText))
			{
				// Rewards are comma-separated ids, so "3,7" gives [3, 7]; a missing or empty
				// element gives an empty array.
				string[] ids = rewardsNode.InnerText.Split(new char[1]
				{
					','
				}, StringSplitOptions.RemoveEmptyEntries);
				rewardID = new int[ids.Length];
				for (int j = 0; j < rewardID.Length; j++)
				{
					rewardID[j] = int.Parse(ids[j]);
				}
			}
			else
			{
				rewardID = new int[0];
			}
			levelName = new Localized();
			GameLanguage.RegisterName(node.GetInnerTextValue("Name"), levelName);
			description = new Localized();
			GameLanguage.RegisterName(node.GetInnerTextValue("Desc"), description);
			openedStars = node.GetInnerTextValue<int>("Stars");
			if (node["Costs"] != null)
			{
				XmlParserNode costsNode = node["Costs"];
				cost = new ItemInfo.ItemValue[costsNode.ChildNodes.Count];
				for (int k = 0; k < costsNode.ChildNodes.Count; k++)
				{
					XmlParserNode costNode = costsNode.ChildNodes[k];
					cost[k] = new ItemInfo.ItemValue(costNode.GetValue<int>("ItemId"), costNode.GetValue<int>("BaseCost"), 0);
				}
			}
			isPassed = node.GetInnerTextValue<bool>("IsPassed");
			available = node.GetInnerTextValue<bool>("IsAvailable");
			Area = node.GetInnerTextValue<AreaType>("Area");
			// float.TryParse uses the current culture; on failure the error is logged and
			// EnemyGatesMaxHpBonus stays 0.
			if (!float.TryParse(node.GetInnerTextValue("EnemyHpBonus"), out EnemyGatesMaxHpBonus))
			{
				Debug.LogError("Can not parse EnemyHpBonus");
			}
			IsBig = node.GetInnerTextValue<bool>("IsBig");
			// These counters are set only when present and otherwise stay at their default of 0.
			if (node["ContractDropsLeft"] != null)
			{
				ContractDropsLeft = node.GetInnerTextValue<int>("ContractDropsLeft");
			}
			if (node["AutoFightsLeft"] != null)
			{
				AutoFightsLeft = node.GetInnerTextValue<int>("AutoFightsLeft");
			}
		}
		else if (node.Name.Equals("PvpLeague", StringComparison.OrdinalIgnoreCase))
		{
			levelName = new Localized();
			GameLanguage.RegisterName(node.GetInnerTextValue("Name"), levelName);
			if (node["Costs"] != null)
			{
				XmlParserNode costsNode = node["Costs"];
				cost = new ItemInfo.ItemValue[costsNode.ChildNodes.Count];
				for (int l = 0; l < costsNode.ChildNodes.Count; l++)
				{
					XmlParserNode costNode = costsNode.ChildNodes[l];
					cost[l] = new ItemInfo.ItemValue(costNode.GetValue<int>("ItemId"), costNode.GetValue<int>("BaseCost"), 0);
				}
			}
		}
	}

	public void SetCampaign(CampaignInfo camp)
	{
		campaign = camp;
	}

	/// <summary>
	/// Each element is applied only when present, so absent elements leave fields unchanged;
	/// EnemyHpBonus and IsBig are set only by the constructor.
	/// </summary>
	public virtual void UpdateInfo(XmlParserNode node)
	{
		XmlParserNode enemyNode = node["MissionEnemies"];
		if (enemyNode != null)
		{
			if (enemies == null)
			{
				enemies = new EnemyInfo[enemyNode.ChildNodes.Count];
			}
			for (int i = 0; i < enemyNode.ChildNodes.Count; i++)
			{
				// Enemies are matched by the EnemyId element only, without the constructor's Id
				// fallback; nodes with no matching enemy are skipped, and no enemies are added.
				int enemyIndex = Array.FindIndex(enemies, (EnemyInfo val) => val.ID == enemyNode[i].GetInnerTextValue<int>("EnemyId"));
				if (enemyIndex >= 0)
				{
					// Calling UpdateLevel on the array element updates the stored struct in place;
					// a copy taken into a local would lose the change.
					enemies[enemyIndex].UpdateLevel(enemyNode[i]);
				}
			}
		}
		XmlParserNode rewardsNode = node["MissionRewards"];
		if (rewardsNode != null)
		{
			// A present but empty MissionRewards element clears the reward list.
			if (!string.IsNullOrEmpty(rewardsNode.InnerText))
			{
				string[] ids = rewardsNode.InnerText.Split(new char[1]
				{
					','
				}, StringSplitOptions.RemoveEmptyEntries);
				rewardID = new int[ids.Length];
				for (int j = 0; j < rewardID.Length; j++)
				{
					rewardID[j] = int.Parse(ids[j]);
				}
			}
			else
			{
				rewardID = new int[0];
			}
		}
		if (node["Name"] != null)
		{
			// The existing Localized instances are unregistered and then registered again with the
			// new key, so levelName and description stay the same objects.
			GameLanguage.UnregisterNameAction(levelName);
			GameLanguage.RegisterName(node.GetInnerTextValue("Name"), levelName);
		}
		if (node["Desc"] != null)
		{
			GameLanguage.UnregisterNameAction(description);
			GameLanguage.RegisterName(node.GetInnerTextValue("Desc"), description);
		}
		if (node["Stars"] != null)
		{
			openedStars = node.GetInnerTextValue<int>("Stars");
		}
		if (node["Costs"] != null)
		{
			XmlParserNode costsNode = node["Costs"];
			// A Costs element replaces the whole cost array.
			cost = new ItemInfo.ItemValue[costsNode.ChildNodes.Count];
			for (int k = 0; k < costsNode.ChildNodes.Count; k++)
			{
				XmlParserNode costNode = costsNode.ChildNodes[k];
				cost[k] = new ItemInfo.ItemValue(costNode.GetValue<int>("ItemId"), costNode.GetValue<int>("BaseCost"), 0);
			}
		}
		if (node["IsPassed"] != null)
		{
			isPassed = node.GetInnerTextValue<bool>("IsPassed");
		}
		if (node["IsAvailable"] != null)
		{
			available = node.GetInnerTextValue<bool>("IsAvailable");
		}
		if (node["Area"] != null)
		{
			Area = node.GetInnerTextValue<AreaType>("Area");
		}
		if (node["ContractDropsLeft"] != null)
		{
			ContractDropsLeft = node.GetInnerTextValue<int>("ContractDropsLeft");
		}
		if (node["AutoFightsLeft"] != null)
		{
			AutoFightsLeft = node.GetInnerTextValue<int>("AutoFightsLeft");
		}
	}
}
