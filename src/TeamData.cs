/*
 * Holds the game's client-side copy of player, team and catalogue data as static state, filled
 * from server XML. InitServerData runs a full load that rebuilds every table and picks the current
 * campaign and mission. UpdateServerData applies partial responses later: only sections present in
 * the XML are touched, and most entries are updated in place by id. Team level, energy timers and
 * premium level are worked out from this shared state on each read, so they rely on a full load
 * having run first. MatchEnded and PVP_MatchEnded send match results to the server and, for
 * non-null responses, reload the Main scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using XControls.Xml;

public class TeamData
{
    /// <summary>
    /// Items keyed by item id. The full load builds this table and UpdateServerData merges into it,
    /// which raises ItemsUpdated after each Items section.
    /// </summary>
    public static Dictionary<int, ItemInfo> items { get; private set; }
    public static Dictionary<int, CampaignInfo> levels { get; private set; }
    public static Dictionary<int, PlayerData> players { get; private set; }
    public static Dictionary<int, HeroPackData> playerPacks { get; private set; }
    public static float offersTimeLeft;
    public static List<OfferItem> newOfferItems;
    public static Dictionary<int, Chest> chests;
    public static Dictionary<int, PremiumLevel> premiumLevels;
    /// <summary>
    /// Maps an offer id to its ProductCode. Both loads write to it by id, and nothing in this class
    /// removes entries, so ids from earlier responses stay.
    /// </summary>
    public static Dictionary<int, string> completeAdsIds = new Dictionary<int, string>();
    public static WarModel WarData = new WarModel();
    /// <summary>
    /// Raised once after UpdateServerData has processed a whole Items section, not once per item.
    /// It is not raised by the full load.
    /// </summary>
    public static event Action ItemsUpdated;
    /// <summary>
    /// Maps a level number to the cumulative XP needed to reach it. The full load always seeds key
    /// 1 with 0. TeamLevel and CalculateLevel walk it in ascending key order.
    /// </summary>
    public static SortedDictionary<int, int> expTab { get; private set; }//опыт команды
    public static SortedDictionary<int, int> playersExpTab { get; private set; }//опыт игроков
    public static SortedDictionary<int, float> contractsMultiplicator { get; private set; }//мульплеер контрактов
    /// <summary>
    /// Enemy heroes keyed by id, built from the Enemies section like players but held in EnemyData.
    /// </summary>
    public static EnemyData enemies { get; private set; }
    public static Dictionary<int, Skill> skills { get; private set; }
    public static Dictionary<string, Setting> settings { get; private set; }
    public static Dictionary<PlayerStatEffect, Stat> stats { get; private set; }
    public static Dictionary<int, ExchangeRate> exchangeRates { get; private set; }
    public static Dictionary<int, StoreItem> storeItems { get; private set; }
    public static bool showOffers = false;
    public static int newQuestsCount;
    public static int questCount;
	public static bool mustUpdateChest = true;
    /// <summary>
    /// The local time when the last server response was applied. GetEnergyTimeCount measures
    /// elapsed time from here to count the server-sent timers down locally.
    /// </summary>
    public static DateTime initServerTime;
	//Сколько осталось до полного восстановления энергии
    public static float FullEnergyTimeLeft = 0;
	//Сколько осталось до полного восстановления энергии прокачки
    public static float FullSkillEnergyTimeLeft = 0;
	//Сколько осталось до того, как обновится office
	public static float ShopRefreshTimeLeft = 0;
	//Сколько осталось до того, как обновится pvp office
	public static float PvpShopRefreshTimeLeft = 0;
	//Сколько осталось до конца премиум аккаунта
	public static int PremiumDaysLeft = 0;
	//Сколько еще можно купить энергии за виртики
	public static int EnergyPurchasesLeft = 0;
	//Сколько максимально можно пополнять энергии прокачки
	public static int MaxCountSkillUpgrade = 20;
	//Сколько максимально можно пополнять энергии
	public static int MaxCountEnergy = 100;

    static ServerSide.ServerResponce<XMLParser, string> mv;
    #region Premium info

    /// <summary>
    /// Текущий премиум уровень по накопленному опыту
    /// </summary>
    public static PremiumLevel GetPremiumLevel()
    {
        // Uses the count of item 9 as accumulated premium experience. Returns null when that item
        // is absent or premiumLevels has no id 1.
        PremiumLevel result = null;
        if (items.ContainsKey(9))
        {
            float premiumExp = items[9].Count;
            if (!premiumLevels.TryGetValue(1, out result))
                return null;
            // Experience at or below level 1's threshold stays at level 1 without scanning the
            // rest.
            if (premiumExp <= result.PremiumExp)
                return result;
            // Each pass compares against the previous level's threshold, because result is
            // reassigned at the end of every iteration. This relies on Values enumerating in
            // ascending threshold order. Example: thresholds 100, 300, 600 and experience 350:
            // level 1 fails (350 > 100 but not <= 100), level 2 fails (not <= 300), and level 3
            // matches (350 > 300 and <= 600). Experience above every threshold ends on the last
            // level enumerated.
            foreach (PremiumLevel premiumLevel in premiumLevels.Values)
            {
                if (premiumExp > result.PremiumExp && premiumExp <= premiumLevel.PremiumExp)
                {
                    result = premiumLevel;
                    break;
                }
                result = premiumLevel;
            }
        }
        return result;
    }

    /// <summary>
    /// A direct lookup by premium level id, with null when the id is not in the table.
    /// </summary>
    public static PremiumLevel GetPremiumLevel(int id)
    {
        PremiumLevel pl;
        if (premiumLevels.TryGetValue(id, out pl))
            return pl;
        return null;
    }

    /// <summary>
    /// Returns the level whose id is one lower, or null for the first id or a gap in the ids.
    /// </summary>
    public static PremiumLevel GetPrevPremiumLevel(int id)
    {
        PremiumLevel pl;
        if (premiumLevels.TryGetValue(id - 1, out pl))
            return pl;
        return null;
    }

    #endregion

    public static Dictionary<string, int> products { get; private set; }
    public static Dictionary<string, LanguageInfo> languages { get; private set; }
    public static int TutorialStep { get; set; }
    /// <summary>
    /// Counts missions that are both available and passed across every campaign. It is recomputed
    /// on each read.
    /// </summary>
    public static int OpenedMissionCount
    {
        get
        {
            int count = 0;
            foreach (CampaignInfo campaignInfo in levels.Values)
            {
                foreach (LevelInfo levelInfo in campaignInfo.missions)
                {
                    if (levelInfo.available && levelInfo.isPassed)
                        count++;
                }
            }

            return count;
        }
    }

    /// <summary>
    /// Walks expTab in ascending level order. It returns the key before the first threshold that
    /// TeamXP has not yet reached, and as a side effect sets TeamMinXP and TeamMaxXP to that
    /// level's bounds. Example: table {1:0, 2:100, 3:250} with TeamXP 120 returns 2, Min 100, Max
    /// 250. If TeamXP is at or above every threshold, it returns the last level, with Min and Max
    /// both its threshold.
    /// </summary>
    public static int TeamLevel
    {
        get
        {
            TeamMinXP = 0;
            // expTab[1] is read before the loop, so a table without level 1 throws
            // KeyNotFoundException.
            TeamMaxXP = expTab[1];
            foreach (var row in expTab)
            {
                TeamMaxXP = row.Value;
                if (row.Value > TeamXP)
                {
                    TeamMaxXP = row.Value;
                    return row.Key - 1;
                }
                TeamMinXP = TeamMaxXP;
            }

            // Past the last row the level is the last row's key.
            return expTab.Keys.Last();
        }
    }

    /// <summary>
    /// Runs the same walk as TeamLevel for any XP value, without touching TeamMinXP or TeamMaxXP.
    /// Example: table {1:0, 2:100, 3:250} gives 1 for exp 99, 2 for exp 100, and 3 for exp 300.
    /// </summary>
    public static int CalculateLevel(int exp)
    {
        foreach (var row in expTab)
        {
            if (row.Value > exp)
                return row.Key - 1;
        }
        return expTab.Keys.Last();
    }

    public static int TeamXP { get; private set; }
    public static int TeamMaxXP { get; private set; }
    public static int TeamMinXP { get; private set; }
    /// <summary>
    /// Progress inside the current level. Example: TeamXP 120, TeamMinXP 100, TeamMaxXP 250 gives
    /// 20 here and 150 for CurrentLevelMaxXP. Both values depend on the bounds set by the last
    /// TeamLevel read or UpdateServerData.
    /// </summary>
    public static int CurrentLevelMinXP { get { return TeamXP - TeamMinXP; } }
    public static int CurrentLevelMaxXP { get { return TeamMaxXP - TeamMinXP; } }
    public static int TeamIconID { get; private set; }

    /// <summary>
    /// Returns the stored first-launch value, a DateTime.ToBinary number kept as a string in
    /// PlayerPrefs, or 0 when the key is absent. A value that does not parse is logged and replaced
    /// with the current time, and this call returns 0 because TryParse leaves launchTime at 0.
    /// </summary>
    public static long FirstTimeLaunch {
        get {
            if (UnityEngine.PlayerPrefs.HasKey("FirstTimeLaunch"))
            {
                long launchTime;
                if (!long.TryParse(PlayerPrefs.GetString("FirstTimeLaunch"), out launchTime))
                {
                    Debug.LogErrorFormat("error parse string first time launcher '{0}'", PlayerPrefs.GetString("FirstTimeLaunch"));
                    PlayerPrefs.SetString("FirstTimeLaunch", DateTime.Now.ToBinary().ToString());
                }
                
                return launchTime;
            }
            else
                return 0;
        }
    }
    public static string UserID { get; private set; }
    public static string UserName { get; private set; }
    public static bool IsInitServerData { get; private set; }

    /// <summary>
    /// Collects heroes that are available and belong to the given team type, in players'
    /// enumeration order.
    /// </summary>
    public static PlayerData[] TeamPlayers(TeamType team = TeamType.Regular)
    {
        {
            List<PlayerData> teamPlayers = new List<PlayerData>();
            foreach (PlayerData player in players.Values)
            {
                if (player.IsAvailable && player.IsInTeam(team))
                {
                    teamPlayers.Add(player);
                }
            }
            // More than five members only logs an error. All matching players are still returned.
            if (teamPlayers.Count > 5)
                Debug.LogError("TeamPlayers.Count > 5");
            return teamPlayers.ToArray();
        }
    }
    /// <summary>
    /// Sums Power over the array, so an empty array gives 0.
    /// </summary>
    public static float TeamPlayersPower(PlayerData[] teamPlayers)
    {
        {
            float power = 0;
            for (int i = 0; i < teamPlayers.Length; i++)
            {
                power += teamPlayers[i].Power;
            }
            return power;
        }
    }

    #region Server commands

    /// <summary>
    /// League matches do not report through EndMission here. They just return to Main.
    /// </summary>
    public static void MatchEnded(int team1Score, int team2Score, bool isTeam1Dead_GK, bool isTeqm2Dead_GK, float matchTime)
    {
        if (LevelInfo.Current is PVP_LeagueData.LeagueInfo)
        {
            AsyncLoader.LoadLevel("Main", true, false);
            return;
        }

		// The last level and campaign ids are saved before the asynchronous call, while
		// LevelInfo.Current and CampaignInfo.Current still point at the finished match.
		LevelInfo.lastLevelId = LevelInfo.Current.ID;
		CampaignInfo.lastCompainghId = CampaignInfo.Current.id;
        ServerSide.GetServerSide().EndMission(team1Score, team2Score, isTeam1Dead_GK, isTeqm2Dead_GK, (int)matchTime, (resp, error) =>
        {
            if (resp != null)
            {
                LobbyController.LoadedScreenTag = Screens.AftermatchWnd;
                // When the server reports an error, the after-match window gets null instead of
                // the response, but the scene still reloads.
                AftermatchWnd.Init(error == null ? resp : null, matchTime);

                AsyncLoader.LoadLevel("Main", true, false);
            }
        });
    }

    /// <summary>
    /// Only acts for league matches. It loads Main at once, sends the score, and on a non-null
    /// response updates league data and loads Main again with the PVP screen selected.
    /// </summary>
    public static void PVP_MatchEnded(int team1Score, int team2Score, float matchTime)
    {
        if (LevelInfo.Current is PVP_LeagueData.LeagueInfo)
        {
            AsyncLoader.LoadLevel("Main", true, false);
            ServerSide.GetServerSide().PVP_EndMission(team1Score, team2Score, (int)matchTime, (resp, error) =>
            {
                if (resp != null)
                {
                    LobbyController.LoadedScreenTag = Screens.PVP_Main;
                    PVP_LeagueData.UpdateInfo(resp);

                    AsyncLoader.LoadLevel("Main", true, false);
                }
            });
        }

    }

    /// <summary>
    /// The XML is parsed before IsInitServerData is set, and the asset bundle loader is initialised
    /// last with the raw response.
    /// </summary>
    public static void InitServerData(XMLParser xml, ServerSide.ServerResponce responce)
    {
        InitServerDataWithXML(xml);
        IsInitServerData = true;
        AssetBundleLoader.Init(responce);
    }

    /// <summary>
    /// Performs the full load. Every table below is recreated, so objects from any earlier load are
    /// dropped from these fields. Sections read with a plain foreach must be present in the XML.
    /// </summary>
    private static void InitServerDataWithXML(XMLParser doc)
    {
        initServerTime = DateTime.Now;
        // The first start, from which the rate prompt counts a day.
        if (FirstTimeLaunch == 0)
            PlayerPrefs.SetString("FirstTimeLaunch", DateTime.Now.ToBinary().ToString());

        Debug.Log("init server data");
        XmlParserNode playerNode = doc.MainNode["Player"];

        // Player scalars come straight from the Player node. The energy and refresh timers are
        // minutes, counted from initServerTime set above.
        TeamXP = playerNode.GetInnerTextValue<int>("Experience");
		
        FullEnergyTimeLeft = playerNode.GetInnerTextValue<float>("FullEnergyTimeLeft");
        FullSkillEnergyTimeLeft = playerNode.GetInnerTextValue<float>("FullSkillEnergyTimeLeft");
        ShopRefreshTimeLeft = playerNode.GetInnerTextValue<float>("ShopRefreshTimeLeft");
        PvpShopRefreshTimeLeft = playerNode.GetInnerTextValue<float>("PvpShopRefreshTimeLeft");

        TeamIconID = playerNode.GetInnerTextValue<int>("Icon");
        UserName = playerNode["Nickname"].InnerText;

        PremiumDaysLeft = playerNode.GetInnerTextValue<int>("PremiumDaysLeft");

        MaxCountSkillUpgrade = playerNode.GetInnerTextValue<int>("MaxSkillEnergy");

        TutorialStep = playerNode.GetInnerTextValue<int>("TutorialStep");

        // A team with zero XP restarts the lobby tutorial at step 0. Otherwise a stored
        // TutorialStep of 8 moves it to step 10000, and any other value leaves it untouched.
        if (TeamXP == 0)
        {
            LobbyTutorial.s_SetStep(0);
        }
        else
        {
            if (TutorialStep == 8)
                LobbyTutorial.s_SetStep(10000);
        }

		// EnergyPurchasesLeft is optional and keeps its previous value when the node is missing.
		if (playerNode["EnergyPurchasesLeft"] != null)
			EnergyPurchasesLeft = playerNode.GetInnerTextValue<int>("EnergyPurchasesLeft");

        // The user id comes from the platform's local user, not from the server XML.
        UserID = Social.localUser.id;

        // Key 1 is seeded with 0 so level 1 always starts at zero XP. A Levels row for level 1
        // overwrites it through the indexer instead of throwing.
        expTab = new SortedDictionary<int, int>();
        expTab.Add(1, 0);
        foreach (XmlParserNode a in doc.MainNode["Levels"])
        {
            expTab[a.GetInnerTextValue<int>("LevelNumber")] = a.GetInnerTextValue<int>("Experience");
        }

        // The hero level table follows the same rule as expTab, seeded with level 1 at 0.
        playersExpTab = new SortedDictionary<int, int>();
        playersExpTab.Add(1, 0);
        foreach (XmlParserNode a in doc.MainNode["HeroLevels"])
        {
            playersExpTab[a.GetInnerTextValue<int>("LevelNumber")] = a.GetInnerTextValue<int>("Experience");
        }

        levels = new Dictionary<int, CampaignInfo>();
        foreach (XmlParserNode a in doc.MainNode["Campaigns"])
        {
            // Add throws on a duplicate campaign Id.
            levels.Add(a.GetInnerTextValue<int>("Id"), new CampaignInfo(a));
        }
        int highestCampaignId = -1000;
        // The last mission that is available and not passed becomes the current mission, along
        // with its campaign. highestCampaignId tracks the highest campaign id so there is a
        // fallback when every mission is passed. Each mission's CampaignId must exist in
        // Campaigns, or the indexer throws.
        foreach (XmlParserNode a in doc.MainNode["Missions"])
        {
            int campaignId = a.GetInnerTextValue<int>("CampaignId");
            highestCampaignId = Mathf.Max(highestCampaignId, campaignId);
            var mission = new LevelInfo(a);
            // When several missions are open, each later one overwrites the earlier choice, so the
            // last one in XML order wins.
            if (mission.available && !mission.isPassed)
            {
                CampaignInfo.Current = levels[campaignId];
                LevelInfo.Current = mission;
            }
            // Every mission is attached to its campaign whether or not it became current.
            levels[campaignId].AddMission(mission);
        }

        // If no mission was open, this falls back to the highest-numbered campaign and its last
        // mission. That campaign needs at least one mission, and Missions must not be empty, or
        // highestCampaignId stays -1000 and the lookup throws.
        if (CampaignInfo.Current == null)
        {
            CampaignInfo.Current = levels[highestCampaignId];
        }
        if (LevelInfo.Current == null)
        {
            LevelInfo.Current = CampaignInfo.Current.missions[CampaignInfo.Current.missions.Length - 1];
        }

        skills = new Dictionary<int, Skill>();
        foreach (XmlParserNode a in doc.MainNode["Skills"])
        {
            Skill skill = new Skill(a);

            skills.Add(skill.id, skill);
        }

        stats = new Dictionary<PlayerStatEffect, Stat>();
        foreach (XmlParserNode a in doc.MainNode["Effects"])
        {
            Stat stat = new Stat(a);
            // When several effects share the same PlayerStatEffect, only the first one kept.
            if (!stats.ContainsKey(stat.effect))
            {
                stats.Add(stat.effect, stat);
            }
        }

        players = new Dictionary<int, PlayerData>();
        foreach (XmlParserNode a in doc.MainNode["PlayerHeroes"])
        {
            PlayerData player = new PlayerData(a);
            // Add throws if two heroes share an id.
            players.Add(player.ID, player);
        }

        enemies = new EnemyData();
        foreach (XmlParserNode a in doc.MainNode["Enemies"])
        {
            PlayerData enemy = new PlayerData(a);
            enemies.Add(enemy.ID, enemy);
        }

        items = new Dictionary<int, ItemInfo>();
        foreach (XmlParserNode a in doc.MainNode["Items"])
        {
            ItemInfo item = new ItemInfo(a);
            // Duplicate item ids are only logged by id, and the first entry is kept.
            if (items.ContainsKey(item.id))
            {
                Debug.LogError(item.id);
            }
            else
                items.Add(item.id, item);
        }
        exchangeRates = new Dictionary<int, ExchangeRate>();
        foreach (XmlParserNode a in doc.MainNode["ExchangeRates"])
        {
            int ID = a.GetInnerTextValue<int>("Id");
            exchangeRates.Add(ID, new ExchangeRate(a));
        }
        storeItems = new Dictionary<int, StoreItem>();
        foreach (XmlParserNode a in doc.MainNode["ShopItems"])
        {
            int ID = a.GetInnerTextValue<int>("Id");
            storeItems.Add(ID, new StoreItem(a));
        }

        // The sections from here on are optional and are skipped when their node is missing.
        if (doc.MainNode["AdsInfo"] != null)
        {
            XmlParserNode adsInfo = doc.MainNode["AdsInfo"];
            offersTimeLeft = adsInfo.GetInnerTextValue<float>("MinActiveTimeLeft");
        }

        // A NewAds section turns offers on and builds a fresh list. Each ad also records its
        // product code by id.
        if (doc.MainNode["NewAds"] != null)
        {
            showOffers = true;
            newOfferItems = new List<OfferItem>();

            foreach (XmlParserNode a in doc.MainNode["NewAds"])
            {
                newOfferItems.Add(new OfferItem(a));
                completeAdsIds[a.GetInnerTextValue<int>("Id")] = a.GetValue<string>("ProductCode");
            }
        }

        if (doc.MainNode["QuestsInfo"] != null)
        {
            XmlParserNode questsInfo = doc.MainNode["QuestsInfo"];

            if (questsInfo["NewCount"] != null)
                newQuestsCount = questsInfo.GetInnerTextValue<int>("NewCount");
            if (questsInfo["Count"] != null)
                questCount = questsInfo.GetInnerTextValue<int>("Count");
        }
        // Each completed quest queues a quest notification by name. Nothing is stored in this
        // class.
        if (doc.MainNode["CompletedQuests"] != null)
        {
            foreach (XmlParserNode a in doc.MainNode["CompletedQuests"])
            {
                InformerScreen.AddInformer(InformerScreen.InformerType.SetQuest,
                    a.GetInnerTextValue<string>("Name"));
            }
        }

        // Chests and premium levels are rebuilt only when their sections appear. Otherwise the
        // fields keep whatever they held before, possibly null.
        if (doc.MainNode["Chests"] != null)
        {
            mustUpdateChest = true;
            chests = new Dictionary<int, Chest>();
            foreach (XmlParserNode a in doc.MainNode["Chests"])
            {
                int ID = a.GetInnerTextValue<int>("Id");
                chests.Add(ID, new Chest(a));
            }
        }

        if (doc.MainNode["PremuimLevels"] != null)
        {
            premiumLevels = new Dictionary<int, PremiumLevel>();
            foreach (XmlParserNode a in doc.MainNode["PremuimLevels"])
            {
                int ID = a.GetInnerTextValue<int>("Id");
                premiumLevels.Add(ID, new PremiumLevel(a));
            }
        }

        // Product quantities are keyed by the store product id. A duplicate id throws.
        products = new Dictionary<string, int>();

        foreach (XmlParserNode a in doc.MainNode["Products"])
        {
            products.Add(a.GetInnerTextValue("ItunesProductId"), a.GetInnerTextValue<int>("Quantity"));
        }

        settings = new Dictionary<string, Setting>();
        foreach (XmlParserNode a in doc.MainNode["Settings"])
        {
            Setting setting = new Setting(a);
            settings.Add(setting.ID, setting);
        }

        languages = new Dictionary<string, LanguageInfo>();
        foreach (XmlParserNode a in doc.MainNode["Languages"])
        {
            var lang = new LanguageInfo() { code = a.GetValue("Code"), caption = a.GetValue("Caption"), version = a.GetValue("Version") };
            languages.Add(lang.code, lang);
        }
        // Contract multipliers keyed by level. Add throws on a repeated level.
        contractsMultiplicator = new SortedDictionary<int, float>();
        foreach (XmlParserNode a in doc.MainNode["Contracts"])
        {
            contractsMultiplicator.Add(a.GetValue<int>("Level"), a.GetValue<float>("Multiplicator"));
        }

        playerPacks = new Dictionary<int, HeroPackData>();
        foreach (XmlParserNode a in doc.MainNode["HeroPacks"])
        {
            var pack = new HeroPackData(a);
            playerPacks.Add(pack.ID, pack);
        }

        // Each NotifyModel entry queues an item notification with its id and quantity.
        if (doc.MainNode["NotifyModel"] != null)
        {
            foreach (XmlParserNode a in doc.MainNode["NotifyModel"])
            {
                InformerScreen.AddInformer(InformerScreen.InformerType.SetItem, a.GetInnerTextValue<int>("Id"),
                    a.GetInnerTextValue<int>("Quantity"));
            }
        }
    }

    /* обновление данных игрока c сервера
     */
    public static void UpdateServerData(XMLParser doc)
    {
        // Performs a partial update. Each section, and each Player child node, is applied only
        // when present, so absent values keep their current state.
        initServerTime = DateTime.Now;
        XmlParserNode playerNode = doc.MainNode["Player"];
        if (playerNode != null)
        {
            if (playerNode["Nickname"] != null)
                UserName = playerNode["Nickname"].InnerText;
            if (playerNode["Experience"] != null)
                TeamXP = playerNode.GetInnerTextValue<int>("Experience");
            if (playerNode["FullEnergyTimeLeft"] != null)
                FullEnergyTimeLeft = playerNode.GetInnerTextValue<float>("FullEnergyTimeLeft");
            if (playerNode["FullSkillEnergyTimeLeft"] != null)
                FullSkillEnergyTimeLeft = playerNode.GetInnerTextValue<float>("FullSkillEnergyTimeLeft");
            if (playerNode["PvpShopRefreshTimeLeft"] != null)
                PvpShopRefreshTimeLeft = playerNode.GetInnerTextValue<float>("PvpShopRefreshTimeLeft");
            if (playerNode["Icon"] != null)
                TeamIconID = playerNode.GetInnerTextValue<int>("Icon");
            if (playerNode["PremiumDaysLeft"] != null)
                PremiumDaysLeft = playerNode.GetInnerTextValue<int>("PremiumDaysLeft");
			if (playerNode["EnergyPurchasesLeft"] != null)
				EnergyPurchasesLeft = playerNode.GetInnerTextValue<int>("EnergyPurchasesLeft");
            if (playerNode["MaxSkillEnergy"] != null)
                MaxCountSkillUpgrade = playerNode.GetInnerTextValue<int>("MaxSkillEnergy");
            if (playerNode["TutorialStep"] != null)
                TutorialStep = playerNode.GetInnerTextValue<int>("TutorialStep");
        }

        // Level rows are added or overwritten by number, and existing rows that are not sent stay
        // as they are.
        if (doc.MainNode["Levels"] != null)
        {
            if (expTab == null)
            {
                expTab = new SortedDictionary<int, int>();
            }
            foreach (XmlParserNode a in doc.MainNode["Levels"])
            {
                int levelNumber = a.GetInnerTextValue<int>("LevelNumber");
                if (!expTab.ContainsKey(levelNumber))
                    expTab.Add(levelNumber, a.GetInnerTextValue<int>("Experience"));
                else
                    expTab[levelNumber] = a.GetInnerTextValue<int>("Experience");
            }
        }
        // Reading TeamLevel runs its walk and sets the bounds, and this block then overrides them.
        // At level 1 the range is 0 to expTab[2], so key 2 must exist. Below the top level the
        // range is the current to next threshold. At the top it is previous to current. Example:
        // table {1:0, 2:100, 3:250} with TeamXP 300 gives level 3, no key 4, so Min 100 and Max
        // 250. expTab must be non-null here, either from the full load or a Levels section.
        if (TeamLevel == 1)
        {
            TeamMinXP = 0;
            TeamMaxXP = expTab[2];
        }
        else
            if (expTab.ContainsKey(TeamLevel + 1))
        {
            TeamMinXP = expTab[TeamLevel];
            TeamMaxXP = expTab[TeamLevel + 1];
        }
        else
        {
            TeamMinXP = expTab[TeamLevel - 1];
            TeamMaxXP = expTab[TeamLevel];
        }

        if (doc.MainNode["HeroLevels"] != null)
        {
            if (playersExpTab == null)
            {
                playersExpTab = new SortedDictionary<int, int>();
            }
            foreach (XmlParserNode a in doc.MainNode["HeroLevels"])
            {
                int levelNumber = a.GetInnerTextValue<int>("LevelNumber");
                if (!playersExpTab.ContainsKey(levelNumber))
                    playersExpTab.Add(levelNumber, a.GetInnerTextValue<int>("Experience"));
                else
                    playersExpTab[levelNumber] = a.GetInnerTextValue<int>("Experience");
            }
        }

        // Campaigns are replaced by new CampaignInfo objects, not updated in place. References
        // held elsewhere, such as CampaignInfo.Current, keep pointing at the earlier object.
        if (doc.MainNode["Campaigns"] != null)
        {
            if (levels == null)
            {
                levels = new Dictionary<int, CampaignInfo>();
            }

            foreach (XmlParserNode a in doc.MainNode["Campaigns"])
            {
                int campaignId = a.GetInnerTextValue<int>("Id");

                if (!levels.ContainsKey(campaignId))
                    levels.Add(campaignId, new CampaignInfo(a));
                else
                    levels[campaignId] = new CampaignInfo(a);
            }

        }

        // levels must already exist, because this block never creates it. A mission of a campaign
        // not in levels gets that campaign, known by its id.
        if (doc.MainNode["Missions"] != null)
        {

            // Missions are matched by campaign and then by mission Id. A known mission is updated
            // in place, and an unknown one is appended.
            foreach (XmlParserNode a in doc.MainNode["Missions"])
            {

                int CampaignId = a.GetInnerTextValue<int>("CampaignId");
                LevelInfo mission = null;
                // A mission whose campaign is missing gets a bare CampaignInfo built from the
                // campaign id alone.
                if (!levels.ContainsKey(CampaignId))
                {
                    mission = new LevelInfo(a);
                    levels[CampaignId] = new CampaignInfo(CampaignId);
                    levels[CampaignId].AddMission(mission);
                }
                else
                {
                    int missionId = a.GetInnerTextValue<int>("Id");
                    // A campaign with no missions array yet takes the mission directly, because
                    // Array.Find needs a non-null array.
                    if (levels[CampaignId].missions == null)
                    {
                        mission = new LevelInfo(a);
                        levels[CampaignId].AddMission(mission);
                    }
                    else
                    {
                        mission = Array.Find(levels[CampaignId].missions, (val) => val.ID == missionId);

                        if (mission != null)
                        {
                            mission.UpdateInfo(a);
                        }
                        else
                        {
                            mission = new LevelInfo(a);
                            levels[CampaignId].AddMission(mission);
                        }
                    }
                }
            }
        }

        if (doc.MainNode["Skills"] != null)
        {
            if (skills == null)
            {
                skills = new Dictionary<int, Skill>();
            }
            foreach (XmlParserNode a in doc.MainNode["Skills"])
            {
                int skillId = a.GetInnerTextValue<int>("Id");
                // New skills are added under skill.id, while the lookup uses the XML Id, so the
                // two should agree.
                if (!skills.ContainsKey(skillId))
                {
                    Skill skill = new Skill(a);

                    skills.Add(skill.id, skill);
                }
                else
                    skills[skillId].Update(a);
            }
        }

        if (doc.MainNode["Effects"] != null)
        {
            if (stats == null)
            {
                stats = new Dictionary<PlayerStatEffect, Stat>();
            }
            foreach (XmlParserNode a in doc.MainNode["Effects"])
            {
                // A Stat is built for every row just to get its effect key. An existing entry is
                // then updated from the XML instead of being replaced.
                Stat stat = new Stat(a);
                if (!stats.ContainsKey(stat.effect))
                {
                    stats.Add(stat.effect, stat);
                }
                else
                {
                    stats[stat.effect].Update(a);
                }
            }
        }

        if (doc.MainNode["PlayerHeroes"] != null)
        {
            if (players == null)
            {
                players = new Dictionary<int, PlayerData>();
            }

            foreach (XmlParserNode a in doc.MainNode["PlayerHeroes"])
            {
                // Heroes are updated in place by id, so references held to a PlayerData stay
                // current.
                int heroId = a.GetInnerTextValue<int>("Id");
                if (!players.ContainsKey(heroId))
                {
                    PlayerData player = new PlayerData(a);
                    players.Add(player.ID, player);
                }
                else
                {
                    players[heroId].UpdatePlayerData(a);
                }
            }

        }

        if (doc.MainNode["Enemies"] != null)
        {
            if (enemies == null)
            {
                enemies = new EnemyData();
            }

            foreach (XmlParserNode a in doc.MainNode["Enemies"])
            {
                int enemyId = a.GetInnerTextValue<int>("Id");

                // Enemies follow the same rule. The update indexes them through Dictionary<int,
                // PlayerData>.
                if (!enemies.ContainsKey(enemyId))
                {
                    PlayerData enemy = new PlayerData(a);
                    enemies.Add(enemy.ID, enemy);
                }
                else
                {
                    ((Dictionary<int, PlayerData>)enemies)[enemyId].UpdatePlayerData(a);
                }
            }

        }

        if (doc.MainNode["Items"] != null)
        {
            if (items == null)
            {
                items = new Dictionary<int, ItemInfo>();
            }
            foreach (XmlParserNode a in doc.MainNode["Items"])
            {
                int itemId = a.GetInnerTextValue<int>("Id");
                if (items.ContainsKey(itemId))
                {
                    // The count before the update is kept so only an increase raises a
                    // notification with the difference. Example: 5 becoming 8 queues an informer
                    // with 3, while 8 becoming 5 queues nothing.
                    int currCount = items[itemId].Count;
                    items[itemId].UpdateItem(a);
                    if (currCount < items[itemId].Count)
                    {
                        InformerScreen.AddInformer(InformerScreen.InformerType.SetItem, itemId, items[itemId].Count - currCount);
                    }
                }
                else
                {
                    // A newly seen item always queues a notification with its full count.
                    items.Add(itemId, new ItemInfo(a));
                    InformerScreen.AddInformer(InformerScreen.InformerType.SetItem, itemId, items[itemId].Count);
                }
            }
            if (ItemsUpdated != null)
                ItemsUpdated();
        }

        // Exchange rates and shop items are updated in place by Id, and new ids are added.
        if (doc.MainNode["ExchangeRates"] != null)
        {
            if (exchangeRates == null)
            {
                exchangeRates = new Dictionary<int, ExchangeRate>();
            }
            foreach (XmlParserNode a in doc.MainNode["ExchangeRates"])
            {
                int rateId = a.GetInnerTextValue<int>("Id");
                if (exchangeRates.ContainsKey(rateId))
                {
                    exchangeRates[rateId].UpdateItem(a);
                }
                else
                {
                    exchangeRates.Add(rateId, new ExchangeRate(a));
                }
            }
        }

        if (doc.MainNode["ShopItems"] != null)
        {
            if (storeItems == null)
            {
                storeItems = new Dictionary<int, StoreItem>();
            }
            foreach (XmlParserNode a in doc.MainNode["ShopItems"])
            {
                int shopItemId = a.GetInnerTextValue<int>("Id");
                if (storeItems.ContainsKey(shopItemId))
                {
                    storeItems[shopItemId].UpdateItem(a);
                }
                else
                {
                    storeItems.Add(shopItemId, new StoreItem(a));
                }
            }
        }

        if (doc.MainNode["AdsInfo"] != null)
        {
            XmlParserNode adsInfo = doc.MainNode["AdsInfo"];

            offersTimeLeft = adsInfo.GetInnerTextValue<float>("MinActiveTimeLeft");
            // A Count of 0 forces the offer timer to 0 whatever MinActiveTimeLeft says.
            int count = adsInfo.GetInnerTextValue<int>("Count");

            if (count == 0)
                offersTimeLeft = 0;
        }

        if (doc.MainNode["NewAds"] != null)
        {
            showOffers = true;

            // Unlike the id-keyed tables, the offer list is replaced completely each time a NewAds
            // section arrives.
            if (newOfferItems == null)
                newOfferItems = new List<OfferItem>();
            else
                newOfferItems.Clear();

            foreach (XmlParserNode a in doc.MainNode["NewAds"])
            {
                int ID = a.GetInnerTextValue<int>("Id");

                newOfferItems.Add(new OfferItem(a));
                completeAdsIds[ID] = a.GetValue<string>("ProductCode");
            }
        }
        if (doc.MainNode["Chests"] != null)
        {
            if (chests == null)
                chests = new Dictionary<int, Chest>();

            mustUpdateChest = true;
            // Only chests already known from the full load are refreshed. Ids not in chests are
            // ignored, and only CountLeft and TimeToNextLeft change.
            foreach (XmlParserNode a in doc.MainNode["Chests"])
            {
                int ID = a.GetInnerTextValue<int>("Id");
                Chest chest;
                if (chests.TryGetValue(ID, out chest))
                {
                    chest.CountLeft = a.GetValue<int>("CountLeft");
                    chest.TimeToNextLeft = a.GetValue<float>("TimeToNextLeft");
                }
            }
        }

        if (doc.MainNode["Products"] != null)
        {
            // Products, settings, languages and contracts are cleared and rebuilt whole when sent,
            // so entries missing from the response disappear. Duplicate keys throw through Add.
            if (products == null)
                products = new Dictionary<string, int>();
            else
                products.Clear();

            foreach (XmlParserNode a in doc.MainNode["Products"])
            {
                products.Add(a.GetInnerTextValue("ItunesProductId"), a.GetInnerTextValue<int>("Quantity"));
            }
        }

        if (doc.MainNode["Settings"] != null)
        {
            if (settings == null)
                settings = new Dictionary<string, Setting>();
            else
                settings.Clear();

            foreach (XmlParserNode a in doc.MainNode["Settings"])
            {
                Setting setting = new Setting(a);
                settings.Add(setting.ID, setting);
            }
        }

        if (doc.MainNode["Languages"] != null)
        {
            if (languages == null)
                languages = new Dictionary<string, LanguageInfo>();
            else
                languages.Clear();

            foreach (XmlParserNode a in doc.MainNode["Languages"])
            {
                var lang = new LanguageInfo() { code = a.GetValue("Code"), caption = a.GetValue("Caption"), version = a.GetValue("Version") };
                languages.Add(lang.code, lang);
            }
        }
        if (doc.MainNode["Contracts"] != null)
        {
            if (contractsMultiplicator == null)
                contractsMultiplicator = new SortedDictionary<int, float>();
            else
                contractsMultiplicator.Clear();

            foreach (XmlParserNode a in doc.MainNode["Contracts"])
            {
                contractsMultiplicator.Add(a.GetValue<int>("Level"), a.GetValue<float>("Multiplicator"));
            }
        }
        if (doc.MainNode["QuestsInfo"] != null)
        {
            XmlParserNode questsInfo = doc.MainNode["QuestsInfo"];

            if (questsInfo["NewCount"] != null)
                newQuestsCount = questsInfo.GetInnerTextValue<int>("NewCount");
            if (questsInfo["Count"] != null)
                questCount = questsInfo.GetInnerTextValue<int>("Count");
        }
        if (doc.MainNode["CompletedQuests"] != null)
        {
            foreach (XmlParserNode a in doc.MainNode["CompletedQuests"])
            {
                InformerScreen.AddInformer(InformerScreen.InformerType.SetQuest,
                    a.GetInnerTextValue<string>("Name"));
            }
        }

        // Hero packs are updated through UpdateResponce when known and added otherwise.
        if (doc.MainNode["HeroPacks"] != null)
        {
            if (playerPacks == null)
                playerPacks = new Dictionary<int, HeroPackData>();

            foreach (XmlParserNode a in doc.MainNode["HeroPacks"])
            {
                int id = a.GetInnerTextValue<int>("Id");
                if (playerPacks.ContainsKey(id))
                    playerPacks[id].UpdateResponce(a);
                else
                {
                    var pack = new HeroPackData(a);
                    playerPacks.Add(pack.ID, pack);
                }
            }
        }
        // Notifications are only queued for display. No item counts change here.
        if (doc.MainNode["NotifyModel"] != null)
        {
            foreach (XmlParserNode a in doc.MainNode["NotifyModel"])
            {
                InformerScreen.AddInformer(InformerScreen.InformerType.SetItem, a.GetInnerTextValue<int>("Id"),
                    a.GetInnerTextValue<int>("Quantity"));
            }
        }
    }

    public static LevelInfo GetLevelInfoByIndex(int companyNum, int arrayIndex)
    {
        // Throws when the campaign is unknown or the index is outside its missions array.
        return levels[companyNum].missions[arrayIndex];
    }
    public static LevelInfo GetLevelInfo(int companyNum, int id)
    {

        // Returns null for an unknown campaign or a mission id that is not found. The campaign's
        // missions array must be non-null.
        if (levels.ContainsKey(companyNum))
        {
            return Array.Find(levels[companyNum].missions, (val) => val.ID == id);
        }
        else
            return null;
    }

    public CampaignInfo GetLastAvailibleCompaign()
    {
        CampaignInfo resultCompaign = null;

        foreach (var compaign in levels.Values)
        {
        }

        return resultCompaign;
    }

    /// <summary>
    /// Turns the server's time-until-full value into the current energy amount, assuming one unit
    /// comes back every 5 minutes.
    /// </summary>
    internal static int GetEnergyTimeCount(int id = (int)Currency.Energy)
    {
		if (id == (int)Currency.Energy)
        {
            // The timer is in minutes and is reduced by the local time elapsed since the last
            // server response, clamped at zero.
            TimeSpan ts = TimeSpan.FromMinutes(FullEnergyTimeLeft);
            TimeSpan current = DateTime.Now - initServerTime;

            // Example: 23 minutes to full and 3 minutes elapsed leaves 20 minutes, so 4 units are
            // missing and 100 - 4 = 96 is returned. The result reaches the maximum once the timer
            // runs out. CeilToInt means a partly recovered unit still counts as missing.
            float missingUnits = Mathf.Clamp((float)(ts.TotalMinutes - current.TotalMinutes), 0, float.MaxValue) / 5f;
            
            return MaxCountEnergy - Mathf.CeilToInt(missingUnits);
        }
		else if (id == 8)
        {
            // Id 8 uses the skill-energy timer and MaxCountSkillUpgrade with the same 5-minute
            // rule.
            TimeSpan ts = TimeSpan.FromMinutes(FullSkillEnergyTimeLeft);
            TimeSpan current = DateTime.Now - initServerTime;

            float missingUnits = Mathf.Clamp((float)(ts.TotalMinutes - current.TotalMinutes), 0, float.MaxValue) / 5f;
            return MaxCountSkillUpgrade - Mathf.CeilToInt(missingUnits);
        }
        // Any other id yields 0.
        return 0;
    }

    #endregion
}
