/*
 * Models one player: it is built from an XML node and holds identity, XP, contract progress,
 * colour, skills, stats and the item sets for each colour. PlayerStat and PlayerSkill keep a
 * reference to their owning PlayerData and compute their live values through it, together with the
 * shared TeamData tables for stats, skills, items, experience thresholds, contract multipliers and
 * settings. UpdatePlayerData merges a partial node, and only the elements that are present
 * overwrite existing state. Copy builds a new instance whose skills and stats are rebuilt and
 * bound to the copy, while RequiredItems and Localized objects are shared with the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using XControls.Xml;

[Serializable]
public class PlayerData
{
    public enum PlayerType
    {
        Undefined = 0,
        Goalkeeper = 1,
        Defender = 2,
        Forward = 3
    }

    /// <summary>
    /// The code treats colours as an ordered ladder: AvailableColorStatus compares their integer
    /// values, and HasEquipedItem and CurrentCount step to the next colour with +1. The consecutive
    /// numbering is therefore part of the logic.
    /// </summary>
    public enum PlayerColor
    {
        Undefined = 0,
        white = 1,
        green_1 = 2,
        green_2 = 3,
        blue_1 = 4,
        blue_2 = 5,
        blue_3 = 6,
        purple_1 = 7,
        purple_2 = 8
    }

    /// <summary>
    /// Read from "HeroPackId" in the constructor and in UpdatePlayerData; the copy constructor does
    /// not assign it.
    /// </summary>
    public int packID { get; private set; }

    /// <summary>
    /// One stat of one player. The stored count and grow come from XML, and the shared Stat
    /// definition is found in TeamData.stats by effect id. CurrentCount derives the value actually
    /// shown.
    /// </summary>
    public class PlayerStat
    {
        public PlayerStat(XmlParserNode node, PlayerData _player)
        {
            player = _player;
            count = node.GetInnerTextValue<float>("Count");
            base_grow = node.GetInnerTextValue<float>("Grow");
            Stat = TeamData.stats[(PlayerStatEffect)node.GetInnerTextValue<int>("EffectId")];
        }

        /// <summary>
        /// Rebinds the stat to a new owner, so values that depend on the player use the copy's
        /// level, colour and item sets.
        /// </summary>
        private PlayerStat(PlayerData _player, PlayerStat copy)
        {
            player = _player;
            count = copy.count;
            base_grow = copy.base_grow;
            Stat = copy.Stat;
        }

        public Stat Stat { get; private set; }

        public float count { get; private set; }

        public float countMax { get { return Stat.countMax; } }

        public PlayerStatEffect effect { get { return Stat.effect; } }

        public float base_grow { get; private set; }

        /// <summary>
        /// The multiplier for the current contract level is a fraction added on top of the base.
        /// Example: base 2, multiplier 0.25 gives 2.5. A missing level leaves multiplier at 0, so the
        /// grow is the base alone.
        /// </summary>
        public float CurrentGrow { get { float multiplier; TeamData.contractsMultiplicator.TryGetValue(player.ContractLevel, out multiplier); return base_grow + (base_grow * multiplier); } }

        public PlayerData player { get; private set; }

        /// <summary>
        /// Clamps to the definition's maximum and zeroes the grow, so the value stops rising with
        /// level. Example: countMax 50 and SetCount(80) store 50.
        /// </summary>
        public void SetCount(float cnt)
        {
            count = Mathf.Min(cnt, countMax);
            base_grow = 0;
        }

        public void SetMaxCount()
        {
            count = countMax;
            base_grow = 0;
        }

        /// <summary>
        /// Starts from count, adds the effects of equipped items from the colour sets, adds grow
        /// times level, and then either truncates the total or derives it from a base stat,
        /// depending on the effect.
        /// </summary>
        public float CurrentCount
        {
            get
            {
                var countWithItems = count;
                // Visits colours from 2 up to one above the current colour. Example: CurrentColor
                // green_2 (3) visits 2, 3 and 4, so items marked equipped in the next colour's set
                // already count.
                for (int lastColor = 2; lastColor <= (int)player.CurrentColor + 1; lastColor++)
                {
                    RequiredItems requiredItems;
                    if (player.levelUpgReqItems.TryGetValue((PlayerColor)lastColor, out requiredItems))
                        for (int itemIndex = 0; itemIndex < requiredItems.itemsID.Length; itemIndex++)
                        {
                            var requiredItem = requiredItems.itemsID[itemIndex];
                            if (requiredItem.equiped)
                            {
                                // An item can carry several effects; every one matching this
                                // stat's effect is added.
                                var effects = Array.FindAll(requiredItem.Item.effects, val => val.ItemID == effect);
                                foreach (var eff in effects)
                                    countWithItems += eff.Count;
                            }
                        }
                }

                // Used only by the attack/defence/save branch. Example: count 10 plus items 2,
                // CurrentGrow 1.5 and level 4 give 18.
                float grownCount = countWithItems + CurrentGrow * player.CurrentLevel;

                switch (effect)
                {
                    case PlayerStatEffect.attack:
                    case PlayerStatEffect.defence:
                    case PlayerStatEffect.save:
                        // The cast truncates toward zero: 18.9 becomes 18.
                        return (int)grownCount;
                    case PlayerStatEffect.kick:
                    case PlayerStatEffect.aim:
                    case PlayerStatEffect.dribble:
                        {
                            // Derived from attack's CurrentCount and not from this stat's own
                            // count, as attack*(N + M*ln(level)*level). Example: attack 20, N 1,
                            // level 1 gives ln 1 = 0, so the result is 20. A missing attack entry
                            // makes the Dictionary indexer throw.
                            float attack = player.playerStats[PlayerStatEffect.attack].CurrentCount;
                            return (int)(attack * Stat.N + attack * Stat.M * Mathf.Log(player.CurrentLevel) * player.CurrentLevel);
                        }
                    case PlayerStatEffect.pass:
                    case PlayerStatEffect.overtake:
                    case PlayerStatEffect.take_pass:
                        {
                            // Same formula as the attack branch, driven by defence.
                            float defence = player.playerStats[PlayerStatEffect.defence].CurrentCount;
                            return (int)(defence * Stat.N + defence * Stat.M * Mathf.Log(player.CurrentLevel) * player.CurrentLevel);
                        }
                    case PlayerStatEffect.goal_save:
                        {
                            // Same formula again, driven by save.
                            float save = player.playerStats[PlayerStatEffect.save].CurrentCount;
                            return (int)(save * Stat.N + save * Stat.M * Mathf.Log(player.CurrentLevel) * player.CurrentLevel);
                        }
                    // Luck and equip ignore grow and level: only the base count plus item effects.
                    case PlayerStatEffect.luck:
                        return (int)countWithItems;
                    case PlayerStatEffect.equip:
                        return (int)countWithItems;
                    case PlayerStatEffect.Endurance:
                        {
                            float attack = player.playerStats[PlayerStatEffect.attack].CurrentCount;
                            float defence = player.playerStats[PlayerStatEffect.defence].CurrentCount;
                            float save = player.playerStats[PlayerStatEffect.save].CurrentCount;

                            // Cube root of the level: level 8 gives 2.
                            float levelCubeRoot = Mathf.Pow(player.CurrentLevel, 1f / 3f);
                            // Returned without truncation. Example: attack 10, defence 6, save 4,
                            // level 8 and a setting of 1.5 give 20*2*1.5 = 60.
                            return (attack + defence + save) * levelCubeRoot * TeamData.settings["endurance"].Value;
                        }
                    case PlayerStatEffect.EnduranceRegen:
                        {
                            float defence = player.playerStats[PlayerStatEffect.defence].CurrentCount;
                            float levelCubeRoot = Mathf.Pow(player.CurrentLevel, 1f / 3f);
                            // Example: defence 10, level 27 (cube root 3) and a setting of 0.2
                            // give 6.
                            return (defence) * TeamData.settings["regeneration"].Value * levelCubeRoot;
                        }
                    case PlayerStatEffect.Might:
                        {
                            float attack = player.playerStats[PlayerStatEffect.attack].CurrentCount;
                            float levelCubeRoot = Mathf.Pow(player.CurrentLevel, 1f / 3f);
                            return (attack) * TeamData.settings["might"].Value * levelCubeRoot;
                        }
                    case PlayerStatEffect.Magic:
                        {
                            float save = player.playerStats[PlayerStatEffect.save].CurrentCount;
                            float levelCubeRoot = Mathf.Pow(player.CurrentLevel, 1f / 3f);
                            return (save) * TeamData.settings["magic"].Value * levelCubeRoot;
                        }
                    default:
                        return (int)countWithItems;
                }
            }
        }

        public PlayerStat Copy(PlayerData _player)
        {
            return new PlayerStat(_player, this);
        }

        /// <summary>
        /// Only the elements present overwrite. A new EffectId swaps the Stat definition, but the
        /// key this object has in playerStats stays as it was.
        /// </summary>
        public void UpdateData(XmlParserNode node)
        {
            if (node["Count"] != null)
                this.count = node.GetInnerTextValue<float>("Count");
            if (node["Grow"] != null)
                this.base_grow = node.GetInnerTextValue<float>("Grow");
            if (node["EffectId"] != null)
                this.Stat = TeamData.stats[(PlayerStatEffect)node.GetInnerTextValue<int>("EffectId")];
        }
    }

    /// <summary>
    /// One learned skill: only id and level are stored. Name, cost and other data are looked up in
    /// TeamData.skills on every access.
    /// </summary>
    public class PlayerSkill
    {
        public int level;
        public readonly PlayerData player;
        readonly int _id;

        public PlayerSkill(PlayerData _player, int id, int _level)
        {
            this.player = _player;
            this._id = id;
            this.level = _level;
        }

        public PlayerSkill(XmlParserNode node, PlayerData _player)
        {
            this.player = _player;
            this._id = node.GetValue<int>("SkillId");
            this.level = node.GetValue<int>("Level");
        }

        PlayerSkill(PlayerData _player, PlayerSkill copy)
        {
            this.player = _player;
            this._id = copy._id;
            this.level = copy.level;
        }

        /// <summary>
        /// Truncates only the growth part. Example: baseCost 100, grow 12.5 and level 3 give 100 +
        /// 37 = 137.
        /// </summary>
        public int CurrentCost { get { return baseCost + (int)(grow * level); } }

        public Skill skill { get { return TeamData.skills[id]; } }

        public PlayerSkillEffect effect { get { return skill.effect; } }

        public int id { get { return _id; } }

        public string name { get { return skill.name; } }

        public string desc { get { return skill.desc; } }

        public int baseCost { get { return skill.baseCost; } }

        public float grow { get { return skill.grow; } }

        public int cost_itemID { get { return skill.cost_itemID; } }

        public PlayerSkill Copy(PlayerData _player)
        {
            return new PlayerSkill(_player, this);
        }

        /// <summary>
        /// Compares colours numerically. Example: current blue_1 (4) against a required green_2 (3)
        /// gives true.
        /// </summary>
        public bool AvailableColorStatus { get { return (int)player.CurrentColor >= (int)skill.requiredColor; } }
    }

    /// <summary>
    /// Maps slot number to loot id. The public Add accepts only slots 1–6 and logs an error instead
    /// of throwing for an out-of-range or already used slot.
    /// </summary>
    public class EquipedSlot : IDictionary<int, int>
    {
        private Dictionary<int, int> dict = new Dictionary<int, int>();

        /// <summary>
        /// The explicit interface Add goes straight to the dictionary without the 1–6 check, and
        /// throws on a duplicate key as Dictionary does.
        /// </summary>
        void ICollection<KeyValuePair<int, int>>.Add(KeyValuePair<int, int> item)
        {
            dict.Add(item.Key, item.Value);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return dict.GetEnumerator();
        }

        void ICollection<KeyValuePair<int, int>>.CopyTo(KeyValuePair<int, int>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<int, int>>)dict).CopyTo(array, arrayIndex);
        }

        bool ICollection<KeyValuePair<int, int>>.IsReadOnly
        {
            get { return false; }
        }

        bool ICollection<KeyValuePair<int, int>>.Remove(KeyValuePair<int, int> item)
        {
            return false;
        }

        /// <summary>
        /// Example: Add(7, x) and a second Add(2, y) after Add(2, x) both log an error and leave
        /// the map unchanged.
        /// </summary>
        public void Add(int slot, int loot)
        {
            if (slot < 1 || slot > 6)
            {
                Debug.LogError("slot number must be in range 1-6");
                return;
            }

            if (dict.ContainsKey(slot))
            {
                Debug.LogError("slot number '" + slot + "' has exist");
                return;
            }

            dict.Add(slot, loot);
        }

        public bool ContainsKey(int slot)
        {
            return dict.ContainsKey(slot);
        }

        public bool ContainsValue(int loot)
        {
            return dict.ContainsValue(loot);
        }

        public ICollection<int> Keys
        {
            get { return dict.Keys; }
        }

        public bool Remove(int slot)
        {
            return dict.Remove(slot);
        }

        public bool TryGetValue(int slot, out int loot)
        {
            return dict.TryGetValue(slot, out loot);
        }

        public ICollection<int> Values
        {
            get { return dict.Values; }
        }

        /// <summary>
        /// The setter adds or overwrites any key with no range check.
        /// </summary>
        public int this[int slot]
        {
            get { return dict[slot]; }
            set { dict[slot] = value; }
        }

        public void Clear()
        {
            dict.Clear();
        }

        public bool Contains(KeyValuePair<int, int> item)
        {
            return dict.ContainsKey(item.Key) && dict.ContainsValue(item.Value);
        }

        public int Count
        {
            get { return dict.Count; }
        }

        public IEnumerator<KeyValuePair<int, int>> GetEnumerator()
        {
            return dict.GetEnumerator();
        }
    }

    /// <summary>
    /// The items needed for one colour upgrade, each with a flag saying whether it is equipped.
    /// </summary>
    public class RequiredItems
    {
        /// <summary>
        /// Holds an item id and its equipped flag. Item resolves the id through TeamData.items and
        /// gives the default value, null, when the id is absent.
        /// </summary>
        public struct ItemInfo
        {
            public int itemID;
            public bool equiped;

            public global::ItemInfo Item
            {
                get
                {
                    global::ItemInfo res;
                    TeamData.items.TryGetValue(itemID, out res);
                    return res;
                }
            }
        }

        /// <summary>
        /// Copies the incoming array, so later writes to the caller's array do not reach this set.
        /// The itemsID getter still returns the internal array itself.
        /// </summary>
        public RequiredItems(PlayerColor _color, ItemInfo[] _itemsID)
        {
            this.PlayerColor = _color;
            this.itemsID = new ItemInfo[_itemsID.Length];
            Array.Copy(_itemsID, this.itemsID, this.itemsID.Length);
        }

        public ItemInfo[] itemsID { get; private set; }
        public PlayerColor PlayerColor { get; private set; }
    }

    /// <summary>
    /// Period in minutes of the skill energy countdown shown by SkillUpgTimer.
    /// </summary>
    public const float MaxTimeUpgSkillCounter = 5;
    public int playerIconID;
    /// <summary>
    /// Index into contractData, whose keys start at 1.
    /// </summary>
    public int ContractLevel;
    public float XP;
    /// <summary>
    /// Offset added to the level found from XP.
    /// </summary>
    public int LevelAddition;

    /// <summary>
    /// Sums the Count of every item whose playerID is this player, plus the requirements of
    /// contract levels 1..ContractLevel. Example: contractData {1:10, 2:20, 3:40}, ContractLevel 2
    /// and items worth 5 give 35.
    /// </summary>
    public int FullCountContract
    {
        get
        {
            var heroItems = TeamData.items.Where(val => val.Value.playerID == ID);
            int res = 0;
            foreach (var item in heroItems)
            {
                res += item.Value.Count;
            }
            for (int i = 1; i < ContractLevel + 1; i++)
            {
                if (contractData.ContainsKey(i))
                    res += contractData[i];
            }
            return res;
        }
    }

    /// <summary>
    /// Only the owned item counts, without the requirements already met.
    /// </summary>
    public int ContractCount
    {
        get
        {
            var heroItems = TeamData.items.Where(val => val.Value.playerID == ID);
            int res = 0;
            foreach (var item in heroItems)
            {
                res += item.Value.Count;
            }
            return res;
        }
    }

    public int ContractCountRequired
    {
        get
        {
            // Gives the next level's requirement, or the current one at the last level. Example:
            // ContractLevel 3 out of 3 gives contractData[3]. If neither key exists, the
            // Dictionary indexer throws.
            return contractData.ContainsKey(ContractLevel + 1) ? contractData[ContractLevel + 1] : contractData[ContractLevel];
        }
    }

    public bool IsMaxContracts
    {
        get
        {
            // True only when there is no next level and the owned count covers the last
            // requirement.
            return !contractData.ContainsKey(ContractLevel + 1) && ContractCountRequired <= ContractCount;
        }
    }

    /// <summary>
    /// Cache for ContractItem; -1 means not found yet.
    /// </summary>
    int contractItemID = -1;
    public ItemInfo ContractItem
    {
        get
        {
            // The search runs until a match is found and the id is cached. After that, changes to
            // TeamData.items do not trigger a new search. When nothing matches, null is returned
            // and the search repeats on the next access.
            if (contractItemID == -1)
                if (TeamData.items != null)
                {
                    var items = TeamData.items.Values.Where(item => item != null && item.type == ItemInfo.ItemType.Contract && item.playerID == this.ID).ToArray();
                    if (items != null && items.Length > 0)
                    {
                        if (items.Length > 1)
                        {
                            // With several matching contract items, the first in enumeration order
                            // is used.
                            contractItemID = items[0].id;
                            Debug.LogErrorFormat("contract item with playerID: '{0}', more than 1", ID);
                        }
                        else
                            contractItemID = items[0].id;
                    }
                    else
                        if (items != null && items.Length == 0)
                        return null;
                }
                else
                    return null;
            return TeamData.items[contractItemID];
        }
    }

    public int NextXP
    {
        get
        {
            // At the maximum level there is no next threshold, so the current level's threshold is
            // returned.
            return IsMaxLevel ? TeamData.playersExpTab[CurrentLevel] : TeamData.playersExpTab[CurrentLevel + 1];
        }
    }

    public int PrevXP
    {
        get
        {
            // Gives 0 at level 1 or below, or when the table has no threshold for the current
            // level.
            return CurrentLevel > 1 ? TeamData.playersExpTab.ContainsKey(CurrentLevel) ? TeamData.playersExpTab[CurrentLevel] : 0 : 0;
        }
    }

    public bool IsMaxLevel
    {
        get
        {
            // The maximum level is reached when the table holds no threshold for the level above.
            return !TeamData.playersExpTab.ContainsKey(CurrentLevel + 1);
        }
    }

    public int CurrentLevel
    {
        get
        {
            // Walks the thresholds in the table's enumeration order up to the first one above XP;
            // the level is the last key whose threshold XP reached. Example: thresholds
            // {1:0, 2:100, 3:250} with XP 120 give level 2, with XP 300 level 3. An empty table
            // leaves int.MinValue. LevelAddition is added after the lookup.
            var level = int.MinValue;
            foreach (var item in TeamData.playersExpTab)
            {
                if (item.Value > XP)
                    break;
                level = item.Key;
            }
            return level + LevelAddition;
        }
    }

    public float XP_Progress
    {
        get
        {
            // At the maximum level there is no next threshold: the bar is full, as NextXP shows it.
            if (IsMaxLevel)
                return 1;
            // Only reached when a next threshold exists, so the lookup one level above is present.
            // A level of 0 or below gives 0.
            if (CurrentLevel > 0)
            {
                var nextLevelXP = (float)TeamData.playersExpTab[CurrentLevel + 1];
                var levelXP = (float)(TeamData.playersExpTab.ContainsKey(CurrentLevel) ? TeamData.playersExpTab[CurrentLevel] : 0);

                return Helper.GetProgress(this.XP, nextLevelXP, levelXP);
            }
            return 0;
        }
    }

    public bool IsLockedUpgradeLevel
    {
        get
        {
            if (IsMaxLevel)
                return true;

            var currentLvl = CurrentLevel;
            // Outside the maximum level, locked means XP sits exactly one below the next threshold
            // and the next level is above TeamLevel. Example: threshold 250, XP 249, next level 3
            // and TeamLevel 2 give true.
            return TeamData.playersExpTab[currentLvl + 1] == XP + 1 && currentLvl + 1 > TeamData.TeamLevel;
        }
    }

    /// <summary>
    /// Reset to playerQuality by both constructors and by every UpdatePlayerData call.
    /// </summary>
    public PlayerColor CurrentColor { get; set; }

    public string SkillUpgTimer
    {
        get
        {
            // Remaining minutes are FullSkillEnergyTimeLeft minus the local time elapsed since
            // initServerTime, clamped at 0 and wrapped into a 5-minute cycle. Example: 12.5
            // minutes left gives Repeat(12.5, 5) = 2.5, shown as "02:30".
            var fullSkillEnergyTime = TimeSpan.FromMinutes(TeamData.FullSkillEnergyTimeLeft);
            var sinceSync = (DateTime.Now - TeamData.initServerTime);
            float targetTimeUpgSkillCounter = Mathf.Clamp((float)(fullSkillEnergyTime.TotalMinutes - sinceSync.TotalMinutes), 0, float.MaxValue);

            var energyInterval = TimeSpan.FromMinutes(Mathf.Repeat(targetTimeUpgSkillCounter, MaxTimeUpgSkillCounter));
            return string.Format("{0:00}:{1:00}", energyInterval.Minutes, energyInterval.Seconds);
        }
    }

    public float Power
    {
        get
        {
            // True when all three base stats are present; any missing one makes Power 0.
            bool hasBaseStats = true;
            if (!playerStats.ContainsKey(PlayerStatEffect.attack))
            {
                Debug.LogError("playerStats not exists effect 'attack'");
                hasBaseStats = false;
            }
            if (!playerStats.ContainsKey(PlayerStatEffect.defence))
            {
                Debug.LogError("playerStats not exists effect 'defence'");
                hasBaseStats = false;
            }
            if (!playerStats.ContainsKey(PlayerStatEffect.save))
            {
                Debug.LogError("playerStats not exists effect 'save'");
                hasBaseStats = false;
            }

            if (!hasBaseStats)
                return 0;

            return playerStats[PlayerStatEffect.attack].CurrentCount +
                playerStats[PlayerStatEffect.defence].CurrentCount +
                playerStats[PlayerStatEffect.save].CurrentCount;
        }
    }

    public bool CanFindContract { get { return UIController.CanFindMission(ContractItem); } }

    /// <summary>
    /// Bit flags of TeamType, so a player can be in several teams at once.
    /// </summary>
    TeamType inTeam;
    public bool InTeam
    {
        get
        {
            return IsInTeam(TeamType.Regular);
        }
        set
        {
            SetInTeam(TeamType.Regular, value);
        }
    }

    public bool IsInTeam(TeamType team)
    {
        return (inTeam & team) != 0;
    }

    public void SetInTeam(TeamType team, bool value)
    {
        // OR sets the team's bits and AND with the complement clears them, leaving the other
        // memberships as they were.
        inTeam = value ? inTeam | team : inTeam & ~team;
    }

    public bool IsAvailable { get; private set; }

    public PlayerType playerType { get; private set; }

    public PlayerColor playerQuality { get; private set; }

    public int ID { get; private set; }

    public Dictionary<PlayerStatEffect, PlayerStat> playerStats { get; private set; }

    public SortedDictionary<int, PlayerSkill> playerSkills { get; private set; }

    public Localized name { get; private set; }

    public Localized description { get; private set; }

    public Dictionary<PlayerColor, RequiredItems> levelUpgReqItems { get; private set; }

    /// <summary>
    /// Contract requirement per level, keyed 1..n in the order of the "ContractLevels" list.
    /// </summary>
    public Dictionary<int, int> contractData { get; private set; }

    /// <summary>
    /// Reads the fixed fields first, then fills contracts, skills, stats and colour sets. Names are
    /// registered only when GameLanguage is initialised; otherwise the Localized objects stay
    /// unregistered.
    /// </summary>
    public PlayerData(XmlParserNode node)
    {
        name = new Localized();
        description = new Localized();

        ID = node.GetInnerTextValue<int>("Id");
        playerQuality = (PlayerColor)node.GetInnerTextValue<int>("ColourId");
        playerType = node.GetInnerTextValue<PlayerType>("FootballerType");
        XP = node.GetInnerTextValue<float>("Experience");
        ContractLevel = node.GetInnerTextValue<int>("ContractLevel");

        if (GameLanguage.IsInit)
        {
            GameLanguage.RegisterName(node.GetInnerTextValue("Name"), name);
            GameLanguage.RegisterName(node.GetInnerTextValue("Desc"), description);
        }
        // Without "ProtoHeroId" the player's own ID is used as the icon.
        if (node["ProtoHeroId"] != null)
            playerIconID = node.GetInnerTextValue<int>("ProtoHeroId");
        else
            playerIconID = ID;
        IsAvailable = node.GetInnerTextValue<bool>("IsOwned");
        // Through the InTeam setter this sets only the Regular team bit.
        InTeam = node.GetInnerTextValue<bool>("InTeam");

        CurrentColor = playerQuality;

        packID = node.GetInnerTextValue<int>("HeroPackId");

        contractData = new Dictionary<int, int>();
        if (node["ContractLevels"] != null)
        {
            var text = node.GetInnerTextValue("ContractLevels");
            // A comma list maps to levels by position: "10,,20" gives {1:10, 2:20} because empty
            // entries are dropped. A non-numeric entry makes int.Parse throw.
            var requirements = text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < requirements.Length; i++)
            {
                contractData.Add(i + 1, int.Parse(requirements[i]));
            }
        }

        playerSkills = new SortedDictionary<int, PlayerSkill>();
        if (node["Skills"] != null)
        {
            foreach (var childNode in node["Skills"])
            {
                var playerSkill = new PlayerSkill(childNode, this);
                // Keyed by the id of the definition resolved in TeamData.skills. A duplicate id
                // makes SortedDictionary.Add throw.
                playerSkills.Add(playerSkill.skill.id, playerSkill);
            }
        }

        playerStats = new Dictionary<PlayerStatEffect, PlayerStat>();
        if (node["Effects"] != null)
        {
            foreach (var childNode in node["Effects"])
            {
                var stat = new PlayerStat(childNode, this);
                // Keyed by effect, so two entries with the same effect make Add throw.
                playerStats.Add(stat.effect, stat);
            }
        }

        levelUpgReqItems = new Dictionary<PlayerColor, RequiredItems>();
        if (node.ChildNodes["Sets"] != null)
        {
            foreach (var childNode in node["Sets"])
            {
                var colorType = (PlayerColor)childNode.GetValue<int>("ColourId");

                // The inner text lists "id,flag" pairs separated by semicolons. Example:
                // "101,1;102,0" marks item 101 as equipped and 102 as not. An entry without two
                // numbers throws.
                string[] items = childNode.InnerText.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                var infos = new RequiredItems.ItemInfo[items.Length];
                for (int i = 0; i < infos.Length; i++)
                {
                    string[] idEquiped = items[i].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    infos[i] = new RequiredItems.ItemInfo() { itemID = int.Parse(idEquiped[0]), equiped = (int.Parse(idEquiped[1]) == 1) };
                }

                levelUpgReqItems.Add(colorType, new RequiredItems(colorType, infos));
            }
        }
    }

    /// <summary>
    /// Contracts are copied, and skills and stats are rebuilt and bound to the copy. The
    /// RequiredItems, name and description objects are shared with the source. CurrentColor is
    /// reset to the quality rather than taken from the source.
    /// </summary>
    private PlayerData(PlayerData playerData)
    {
        this.ID = playerData.ID;
        this.playerQuality = playerData.playerQuality;
        this.playerType = playerData.playerType;
        this.XP = playerData.XP;
        this.ContractLevel = playerData.ContractLevel;
        this.name = playerData.name;
        this.description = playerData.description;
        this.playerIconID = playerData.playerIconID;
        this.IsAvailable = playerData.IsAvailable;
        this.inTeam = playerData.inTeam;

        this.CurrentColor = this.playerQuality;

        contractData = new Dictionary<int, int>();
        foreach (var item in playerData.contractData)
        {
            contractData.Add(item.Key, item.Value);
        }

        playerSkills = new SortedDictionary<int, PlayerSkill>();
        foreach (var item in playerData.playerSkills)
        {
            this.playerSkills.Add(item.Key, item.Value.Copy(this));
        }

        playerStats = new Dictionary<PlayerStatEffect, PlayerStat>();
        foreach (var item in playerData.playerStats)
        {
            this.playerStats.Add(item.Key, item.Value.Copy(this));
        }

        levelUpgReqItems = new Dictionary<PlayerColor, RequiredItems>();
        foreach (var item in playerData.levelUpgReqItems)
        {
            levelUpgReqItems.Add(item.Key, item.Value);
        }
    }

    /// <summary>
    /// Merges a partial node: each field changes only when its element is present, and collections
    /// are created if they are missing.
    /// </summary>
    public void UpdatePlayerData(XmlParserNode node)
    {
        if (node["Id"] != null)
            ID = node.GetInnerTextValue<int>("Id");
        if (node["ColourId"] != null)
            playerQuality = (PlayerColor)node.GetInnerTextValue<int>("ColourId");
        if (node["FootballerType"] != null)
            playerType = node.GetInnerTextValue<PlayerType>("FootballerType");
        if (node["Experience"] != null)
            XP = node.GetInnerTextValue<float>("Experience");
        if (node["ContractLevel"] != null)
            ContractLevel = node.GetInnerTextValue<int>("ContractLevel");
        if (node["HeroPackId"] != null)
            packID = node.GetInnerTextValue<int>("HeroPackId");

        if (node["Name"] != null)
        {
            // Drops the previous registration of this Localized before registering the new key.
            GameLanguage.UnregisterNameAction(name);
            GameLanguage.RegisterName(node.GetInnerTextValue("Name"), name);
        }
        if (node["Desc"] != null)
        {
            GameLanguage.UnregisterNameAction(description);
            GameLanguage.RegisterName(node.GetInnerTextValue("Desc"), description);
        }
        if (node["ProtoHeroId"] != null)
            playerIconID = node.GetInnerTextValue<int>("ProtoHeroId");
        if (node["IsOwned"] != null)
            IsAvailable = node.GetInnerTextValue<bool>("IsOwned");

        // Runs even without "ColourId", so any colour set through the CurrentColor setter is
        // replaced by playerQuality.
        CurrentColor = playerQuality;

        // Overwrites by position and keeps higher levels that are not listed. Example: {1:10,
        // 2:20, 3:40} with "15,25" becomes {1:15, 2:25, 3:40}.
        if (node["ContractLevels"] != null)
        {
            if (contractData == null)
                contractData = new Dictionary<int, int>();

            var text = node.GetInnerTextValue("ContractLevels");
            var requirements = text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < requirements.Length; i++)
            {
                contractData[i + 1] = int.Parse(requirements[i]);
            }
        }

        if (node["Skills"] != null)
        {
            if (playerSkills == null)
                playerSkills = new SortedDictionary<int, PlayerSkill>();

            // A listed skill replaces the stored object for its id; skills that are not listed
            // stay.
            foreach (var childNode in node["Skills"])
            {
                var playerSkill = new PlayerSkill(childNode, this);
                if (!playerSkills.ContainsKey(playerSkill.skill.id))
                {
                    playerSkills.Add(playerSkill.skill.id, playerSkill);
                }
                else
                    playerSkills[playerSkill.skill.id] = playerSkill;
            }
        }

        if (node["Effects"] != null)
        {
            if (playerStats == null)
                playerStats = new Dictionary<PlayerStatEffect, PlayerStat>();

            // Existing stats are updated in place, so PlayerStat objects held elsewhere stay
            // current; unknown effects are added.
            foreach (var childNode in node["Effects"])
            {
                // The effect id is read first to choose between updating a stat and creating one.
                var effectID = (PlayerStatEffect)childNode.GetInnerTextValue<int>("EffectId");
                if (!playerStats.ContainsKey(effectID))
                {
                    var stat = new PlayerStat(childNode, this);
                    playerStats.Add(stat.effect, stat);
                }
                else
                    playerStats[effectID].UpdateData(childNode);
            }
        }

        if (node.ChildNodes["Sets"] != null)
        {
            if (levelUpgReqItems == null)
                levelUpgReqItems = new Dictionary<PlayerColor, RequiredItems>();

            foreach (var childNode in node["Sets"])
            {
                var colorType = (PlayerColor)childNode.GetValue<int>("ColourId");

                string[] items = childNode.InnerText.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                var infos = new RequiredItems.ItemInfo[items.Length];
                for (int i = 0; i < infos.Length; i++)
                {
                    string[] idEquiped = items[i].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    infos[i] = new RequiredItems.ItemInfo() { itemID = int.Parse(idEquiped[0]), equiped = (int.Parse(idEquiped[1]) == 1) };
                }

                // Each listed colour's set is replaced as a whole; unlisted colours stay.
                if (!levelUpgReqItems.ContainsKey(colorType))
                    levelUpgReqItems.Add(colorType, new RequiredItems(colorType, infos));
                else
                    levelUpgReqItems[colorType] = new RequiredItems(colorType, infos);
            }
        }
    }

    public PlayerData Copy()
    {
        return new PlayerData(this);
    }

    /// <summary>
    /// Checks the set of the colour above the current one.
    /// </summary>
    public bool HasEquipedItem(int itemID, int slotNum)
    {
        return HasEquipedItem((PlayerColor)((int)CurrentColor + 1), itemID, slotNum);
    }

    /// <summary>
    /// slotNum indexes the colour set from 0. A negative slot gives false, and the current colour
    /// always gives true. Otherwise the colour needs a set, and the entry must resolve to a known
    /// item and be equipped. A slot past the array's end throws IndexOutOfRangeException.
    /// </summary>
    public bool HasEquipedItem(PlayerColor color, int itemID, int slotNum)
    {
        if (slotNum < 0)
            return false;

        if (color == CurrentColor)
            return true;

        if (!levelUpgReqItems.ContainsKey(color))
            return false;

        var req = levelUpgReqItems[color];
        var itemReq = req.itemsID[slotNum];
        return itemReq.Item != null && itemReq.equiped;
    }

}
