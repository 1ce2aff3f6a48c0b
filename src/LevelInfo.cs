using System;
using System.Collections.Generic;
using UnityEngine;
using XControls.Xml;

[System.Serializable]
public class LevelInfo
{
	public struct EnemyInfo
	{
		private int id;

		private float xp;

		private int colorID;

		private PlayerData p;

		private int contractLevel;

		private Dictionary<int, int> skills;

		private Dictionary<PlayerData.PlayerColor, PlayerData.RequiredItems> levelUpgReqItems;

		public int ID => id;

		public PlayerData Player
		{
			get
			{
				if (p == null)
				{
					// Lazily builds the enemy from the shared template on first access; ids absent
					// from the enemy table fall back to the player table, and an id in neither
					// throws.
					Dictionary<int, PlayerData> dictionary = TeamData.enemies;
					if (!dictionary.ContainsKey(ID))
					{
						dictionary = TeamData.players;
					}
					// Copy so per-mission skills, sets and levels never touch the shared template.
					p = dictionary[ID].Copy();
					if (skills != null)
					{
						// Skill overrides from XML replace the template's skills entirely, not
						// merge with them.
						p.playerSkills.Clear();
						foreach (KeyValuePair<int, int> skill in skills)
						{
							p.playerSkills[skill.Key] = new PlayerData.PlayerSkill(p, skill.Key, skill.Value);
						}
						// Pending overrides are dropped once applied; later updates go straight to
						// p.
						skills.Clear();
						skills = null;
					}
					if (levelUpgReqItems != null)
					{
						p.levelUpgReqItems.Clear();
						foreach (KeyValuePair<PlayerData.PlayerColor, PlayerData.RequiredItems> levelUpgReqItem in levelUpgReqItems)
						{
							p.levelUpgReqItems[levelUpgReqItem.Key] = new PlayerData.RequiredItems(levelUpgReqItem.Value.PlayerColor, levelUpgReqItem.Value.itemsID);
						}
						levelUpgReqItems.Clear();
						levelUpgReqItems = null;
					}
					// XP, colour and contract level are applied after the overrides and always
					// overwrite the template values.
					p.XP = xp;
					p.CurrentColor = (PlayerData.PlayerColor)colorID;
					p.ContractLevel = contractLevel;
				}
				return p;
			}
		}

		public EnemyInfo(XmlParserNode node)
		{
			p = null;
			// Mission enemy nodes may carry the id as EnemyId or as Id; EnemyId wins when both
			// exist.
			id = ((node["EnemyId"] != null) ? node.GetInnerTextValue<int>("EnemyId") : node.GetInnerTextValue<int>("Id"));
			xp = node.GetInnerTextValue<float>("Experience");
			colorID = node.GetInnerTextValue<int>("ColourId");
			contractLevel = node.GetInnerTextValue<int>("ContractLevel");
			if (node.ChildNodes["Skills"] != null)
			{
				skills = new Dictionary<int, int>();
				foreach (XmlParserNode childNode in node.ChildNodes["Skills"].ChildNodes)
				{
					// Add throws on a repeated SkillId within one Skills node.
					skills.Add(childNode.GetValue<int>("SkillId"), childNode.GetValue<int>("Level"));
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
						// Set text is a ';'-separated list of "itemId,equipped" pairs, e.g.
						// "12,1;15,0" gives item 12 equipped and 15 not; a pair missing its second
						// field throws.
						string[] array = item.InnerText.Split(new char[1]
						{
							';'
						}, StringSplitOptions.RemoveEmptyEntries);
						PlayerData.RequiredItems.ItemInfo[] array2 = new PlayerData.RequiredItems.ItemInfo[array.Length];
						for (int i = 0; i < array2.Length; i++)
						{
							string[] array3 = array[i].Split(new char[1]
							{
								','
							}, StringSplitOptions.RemoveEmptyEntries);
							array2[i] = new PlayerData.RequiredItems.ItemInfo
							{
								itemID = int.Parse(array3[0]),
								equiped = (int.Parse(array3[1]) == 1)
							};
						}
						// Add throws if two sets share a ColourId.
						levelUpgReqItems.Add(playerColor, new PlayerData.RequiredItems(playerColor, array2));
					}
					// Returns early so the null assignment below only runs when there is no Sets
					// node.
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
		/// built, values are stored for the lazy build; afterwards they are written onto p
		/// directly.
		/// </summary>
		public void UpdateLevel(XmlParserNode node)
		{
			if (p == null)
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
					skills = new Dictionary<int, int>();
					foreach (XmlParserNode childNode in node.ChildNodes["Skills"].ChildNodes)
					{
						skills.Add(childNode.GetValue<int>("SkillId"), childNode.GetValue<int>("Level"));
					}
					p = null;
				}
			}
			else
			{
				if (node["ColourId"] != null)
				{
					p.CurrentColor = (PlayerData.PlayerColor)node.GetInnerTextValue<int>("ColourId");
				}
				if (node["Experience"] != null)
				{
					p.XP = node.GetInnerTextValue<float>("Experience");
				}
				if (node["ContractLevel"] != null)
				{
					p.ContractLevel = node.GetInnerTextValue<int>("ContractLevel");
				}
				if (node.ChildNodes["Skills"] != null)
				{
					p.playerSkills.Clear();
					foreach (XmlParserNode childNode2 in node.ChildNodes["Skills"].ChildNodes)
					{
						PlayerData.PlayerSkill playerSkill = new PlayerData.PlayerSkill(p, childNode2.GetValue<int>("SkillId"), childNode2.GetValue<int>("Level"));
						p.playerSkills[playerSkill.id] = playerSkill;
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
			// Last keeps the previous distinct level; reassigning the same level again leaves Last
			// unchanged.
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

	/// <summary>
	/// One-based position within the campaign's missions; 0 when not found. Needs SetCampaign to
	/// have been called.
	/// </summary>
	public int Index
	{
		get
		{
			return Array.FindIndex(campaign.missions, (LevelInfo val) => val.ID == ID) + 1;
		}
	}

	/// <summary>
	/// Reads Current's cost, not this instance's; the count of item 7 is used, last match wins, 0
	/// when absent.
	/// </summary>
	public int EnergyCost
	{
		get
		{
			int result = 0;
			if (Current.cost != null)
			{
				ItemInfo.ItemValue[] array = Current.cost;
				foreach (ItemInfo.ItemValue itemValue in array)
				{
					if (itemValue.ItemID == 7)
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
		// Only PlayerMission and PvpLeague nodes are parsed; any other name leaves everything but
		// ID at defaults, and a league gets only name and cost.
		if (node.Name.Equals("PlayerMission", StringComparison.OrdinalIgnoreCase))
		{
			XmlParserNode xmlParserNode = node["MissionEnemies"];
			enemies = new EnemyInfo[xmlParserNode.ChildNodes.Count];
			for (int i = 0; i < enemies.Length; i++)
			{
				enemies[i] = new EnemyInfo(xmlParserNode.ChildNodes[i]);
			}
			XmlParserNode xmlParserNode2 = node["MissionRewards"];
			// Rewards are a comma list of ids, e.g. "3,8" gives [3, 8]; missing or empty yields an
			// empty array, never null.
			if (xmlParserNode2 != null && !string.IsNullOrEmpty(xmlParserNode2.InnerText))
			{
				string[] array = xmlParserNode2.InnerText.Split(new char[1]
				{
					','
				}, StringSplitOptions.RemoveEmptyEntries);
				rewardID = new int[array.Length];
				for (int j = 0; j < rewardID.Length; j++)
				{
					rewardID[j] = int.Parse(array[j]);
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
				XmlParserNode xmlParserNode3 = node["Costs"];
				cost = new ItemInfo.ItemValue[xmlParserNode3.ChildNodes.Count];
				for (int k = 0; k < xmlParserNode3.ChildNodes.Count; k++)
				{
					XmlParserNode xmlParserNode4 = xmlParserNode3.ChildNodes[k];
					cost[k] = new ItemInfo.ItemValue(xmlParserNode4.GetValue<int>("ItemId"), xmlParserNode4.GetValue<int>("BaseCost"), 0);
				}
			}
			isPassed = node.GetInnerTextValue<bool>("IsPassed");
			available = node.GetInnerTextValue<bool>("IsAvailable");
			Area = node.GetInnerTextValue<AreaType>("Area");
			// On a parse failure the bonus stays 0 and only an error is logged.
			if (!float.TryParse(node.GetInnerTextValue("EnemyHpBonus"), out EnemyGatesMaxHpBonus))
			{
				Debug.LogError("Can not parse EnemyHpBonus");
			}
			IsBig = node.GetInnerTextValue<bool>("IsBig");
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
				XmlParserNode xmlParserNode5 = node["Costs"];
				cost = new ItemInfo.ItemValue[xmlParserNode5.ChildNodes.Count];
				for (int l = 0; l < xmlParserNode5.ChildNodes.Count; l++)
				{
					XmlParserNode xmlParserNode6 = xmlParserNode5.ChildNodes[l];
					cost[l] = new ItemInfo.ItemValue(xmlParserNode6.GetValue<int>("ItemId"), xmlParserNode6.GetValue<int>("BaseCost"), 0);
				}
			}
		}
	}

	public void SetCampaign(CampaignInfo camp)
	{
		campaign = camp;
	}

	/// <summary>
	/// Partial update: fields absent from the node keep their current values.
	/// </summary>
	public virtual void UpdateInfo(XmlParserNode node)
	{
		XmlParserNode enemyNode = node["MissionEnemies"];
		if (enemyNode != null)
		{
			if (enemies == null)
			{
				// When enemies were null, the new array holds default entries whose ID is 0, so
				// only EnemyId 0 can match below.
				enemies = new EnemyInfo[enemyNode.ChildNodes.Count];
			}
			for (int i = 0; i < enemyNode.ChildNodes.Count; i++)
			{
				// Matching is by EnemyId only; enemies not already present are ignored, never
				// added.
				int enemyIndex = Array.FindIndex(enemies, (EnemyInfo val) => val.ID == enemyNode[i].GetInnerTextValue<int>("EnemyId"));
				if (enemyIndex >= 0)
				{
					// Indexed through the array so the struct is updated in place rather than on a
					// copy.
					enemies[enemyIndex].UpdateLevel(enemyNode[i]);
				}
			}
		}
		XmlParserNode xmlParserNode = node["MissionRewards"];
		if (xmlParserNode != null)
		{
			if (!string.IsNullOrEmpty(xmlParserNode.InnerText))
			{
				string[] array = xmlParserNode.InnerText.Split(new char[1]
				{
					','
				}, StringSplitOptions.RemoveEmptyEntries);
				rewardID = new int[array.Length];
				for (int j = 0; j < rewardID.Length; j++)
				{
					rewardID[j] = int.Parse(array[j]);
				}
			}
			else
			{
				rewardID = new int[0];
			}
		}
		if (node["Name"] != null)
		{
			// Re-registration needs the old binding removed first so the same Localized is not
			// registered twice.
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
			XmlParserNode xmlParserNode2 = node["Costs"];
			// Costs are replaced wholesale, not merged.
			cost = new ItemInfo.ItemValue[xmlParserNode2.ChildNodes.Count];
			for (int k = 0; k < xmlParserNode2.ChildNodes.Count; k++)
			{
				XmlParserNode xmlParserNode3 = xmlParserNode2.ChildNodes[k];
				cost[k] = new ItemInfo.ItemValue(xmlParserNode3.GetValue<int>("ItemId"), xmlParserNode3.GetValue<int>("BaseCost"), 0);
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
