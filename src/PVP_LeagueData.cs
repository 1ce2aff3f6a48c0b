/*
 * Holds the game's PvP state as static data parsed from server XML: division score thresholds, the
 * leagues as missions of one campaign, shop items, the running session's counters and its reward
 * lists. Init rebuilds this state from a full load reply and disposes old name registrations and
 * shop items first. UpdateInfo merges a partial reply: it replaces divisions, updates leagues by
 * Id or appends new ones, and replaces shop items in place when the count is unchanged. Both
 * methods end by passing the reply to TeamData.UpdateServerData. The score lookups read
 * divisiones, so they need a reply that carried PvpDivisions.
 */
using System;
using System.Collections.Generic;
using XControls.Xml;
using Extension;
using UnityEngine;

public class PVP_LeagueData
{
    /// <summary>
    /// Ordered by rising MinScore for the score lookups; null after Init when the reply has no
    /// PvpDivisions.
    /// </summary>
    public static PVP_LeagueData.Division[] divisiones;
    public static PVP_LeagueData.CampaignLeagueInfo leagues;
    public static DateTime shopItemsUpdDate;
    public static StoreItem[] shopItems;

    public class CampaignLeagueInfo : CampaignInfo
    {
        /// <summary>
        /// Builds its base from a constant inline node, so no server data is needed to create it;
        /// league missions are added afterwards with AddMission.
        /// </summary>
        public CampaignLeagueInfo() : base(new XmlParserNode("<PVP_Campaign><Id>-1000</Id></PVP_Campaign>")) { }
    }

    /// <summary>
    /// A league as a level, plus the player's Score and the ids of up to five heroes.
    /// </summary>
    public class LeagueInfo : LevelInfo
    {
        public int Score;

        public int[] players;

        public LeagueInfo(XmlParserNode node) : base(node)
        {
            this.Score = node.GetInnerTextValue<int>("Score");
            // The presence of the Score tag sets involvement, not its value, so a stored score of
            // 0 still counts as involved.
            IsInvolved = node["Score"] != null;

            // Hero ids are read only when Hero1Id exists, and then Hero1Id to Hero5Id are all
            // read; otherwise players stays null.
            if (node["Hero1Id"] != null)
            {
                players = new int[5];
                for (int i = 0; i < players.Length; i++)
                    players[i] = node.GetInnerTextValue<int>("Hero" + (i + 1) + "Id");
            }
        }

        public bool IsInvolved { get; private set; }

        /// <summary>
        /// Unlike the constructor, this leaves Score, IsInvolved and players unchanged when their
        /// tags are missing, so a partial reply keeps earlier values.
        /// </summary>
        public override void UpdateInfo(XmlParserNode node)
        {
            base.UpdateInfo(node);
            if(node["Score"] != null )
            {
                this.Score = node.GetInnerTextValue<int>("Score");
                IsInvolved = true;
            }

            if (node["Hero1Id"] != null)
            {
                players = new int[5];
                for (int i = 0; i < players.Length; i++)
                    players[i] = node.GetInnerTextValue<int>("Hero" + (i + 1) + "Id");
            }
        }

        /// <summary>
        /// Unregisters the localized name and nulls it, so a second call returns early; Init calls
        /// this on every old league before replacing the campaign.
        /// </summary>
        public void Dispose()
        {
            if (levelName == null)
                return;

            GameLanguage.UnregisterNameAction(levelName);
            levelName = null;
        }
    }

    public class Division
    {
        public Division(XmlParserNode node)
        {
            // Name must exist before NameID is assigned, because the NameID setter registers Name
            // with GameLanguage and would otherwise pass null.
            Name = new Localized();
            NameID = node.GetValue("Name");
            MinScore = node.GetValue<int>("MinScore");
        }

        private string nameID;
        public string NameID { get { return nameID; } set { nameID = value; GameLanguage.RegisterName(nameID, Name); } }
        public Localized Name;
        public int MinScore;

        /// <summary>
        /// The null check makes repeated calls harmless after the first one has unregistered the
        /// name.
        /// </summary>
        public void Dispose()
        {
            if (Name == null)
                return;

            GameLanguage.UnregisterNameAction(Name);
            Name = null;
        }
    }

    /// <summary>
    /// Static counters of the running session; a PvpLeagueId of 0 is treated by the screens as no
    /// session running.
    /// </summary>
    public class PvpSession
    {
        public static int PvpLeagueId;
        public static int WinCount;
        public static int LossCount;
        public static int ScoreDiff;

        /// <summary>
        /// Reads the four counters, then hands the same node to PvpRewards, so one session reply
        /// refreshes both the counters and the reward lists.
        /// </summary>
        public static void UpdateInf(XmlParserNode resp)
        {
            PvpLeagueId = resp.GetValue<int>("PvpLeagueId");
            WinCount = resp.GetValue<int>("WinCount");
            LossCount = resp.GetValue<int>("LossCount");
            ScoreDiff = resp.GetValue<int>("ScoreDiff");

            PvpRewards.UpdateInf(resp);
        }
    }

    public class PvpRewards
    {
        public static ItemInfo.ItemValue[] currentItems;
        public static ItemInfo.ItemValue[] looseItems;
        public static ItemInfo.ItemValue[] winItems;
        public static ItemInfo.ItemValue[] endSessionRewards;

        /// <summary>
        /// Parses the win, current and loss lists, then fills any missing list with zero-count
        /// copies of the item ids from a list that is present. Example: a reply with only
        /// WinRewards of gold 10 and gems 2 gives currentItems and looseItems of gold 0 and gems 0.
        /// If all three tags are absent, all three lists stay null.
        /// </summary>
        public static void UpdateInf(XmlParserNode node)
        {
            if (node["WinRewards"] != null)
            {
                // Each child node is read as one item with ItemId and Count.
                winItems = new ItemInfo.ItemValue[node["WinRewards"]?.ChildNodes.Count ?? 0];
                for (int i = 0; i < winItems.Length; i++)
                    winItems[i] = new ItemInfo.ItemValue(node["WinRewards"][i].GetValue<int>("ItemId"), node["WinRewards"][i].GetValue<int>("Count"));
            }
            else
                winItems = null;

            if (node["CurrentRewards"] != null)
            {
                currentItems = new ItemInfo.ItemValue[node["CurrentRewards"]?.ChildNodes.Count ?? 0];
                for (int i = 0; i < currentItems.Length; i++)
                    currentItems[i] = new ItemInfo.ItemValue(node["CurrentRewards"][i].GetValue<int>("ItemId"), node["CurrentRewards"][i].GetValue<int>("Count"));
            }
            else
                currentItems = null;

            if (node["LossRewards"] != null)
            {
                looseItems = new ItemInfo.ItemValue[node["LossRewards"]?.ChildNodes.Count ?? 0];
                for (int i = 0; i < looseItems.Length; i++)
                    looseItems[i] = new ItemInfo.ItemValue(node["LossRewards"][i].GetValue<int>("ItemId"), node["LossRewards"][i].GetValue<int>("Count"));
            }
            else
                looseItems = null;

            if (winItems != null && currentItems == null)//If first match results
            {
                currentItems = new ItemInfo.ItemValue[winItems.Length];
                for (int i = 0; i < currentItems.Length; i++)
                    currentItems[i] = new ItemInfo.ItemValue(winItems[i].ItemID, 0);
            }

            // Current rewards are present without win rewards: the win list reuses the current ids
            // with zero counts.
            if (winItems == null && currentItems != null)
            {
                winItems = new ItemInfo.ItemValue[currentItems.Length];
                for (int i = 0; i < winItems.Length; i++)
                    winItems[i] = new ItemInfo.ItemValue(currentItems[i].ItemID, 0);
            }

            // Only the loss list was sent: the win and current lists both copy its ids.
            if (winItems == null && currentItems == null && looseItems != null)
            {
                winItems = new ItemInfo.ItemValue[looseItems.Length];
                currentItems = new ItemInfo.ItemValue[winItems.Length];
                for (int i = 0; i < winItems.Length; i++)
                {
                    winItems[i] = new ItemInfo.ItemValue(looseItems[i].ItemID, 0);
                    currentItems[i] = new ItemInfo.ItemValue(looseItems[i].ItemID, 0);
                }
            }

            // The current list is tried first; when it fills looseItems, the next check finds
            // looseItems set and skips the win-based copy.
            if (looseItems == null && currentItems != null)
            {
                looseItems = new ItemInfo.ItemValue[currentItems.Length];
                for (int i = 0; i < looseItems.Length; i++)
                    looseItems[i] = new ItemInfo.ItemValue(currentItems[i].ItemID, 0);
            }

            if (looseItems == null && winItems != null)
            {
                looseItems = new ItemInfo.ItemValue[winItems.Length];
                for (int i = 0; i < looseItems.Length; i++)
                    looseItems[i] = new ItemInfo.ItemValue(winItems[i].ItemID, 0);
            }
        }
    }

    public class PvpRatings
    {
        public class PvpRatingItem
        {
            public string NickName;
            public int Place;
            public int Score;
            public int Wins;
            public int Hero1Id;
            public int Hero2Id;
            public int Hero3Id;
            public int Hero4Id;
            public int Hero5Id;
            public int PlayerIconId;
        }
         
        /// <summary>
        /// A single list is shared by all requests and cleared on each reply; listeners receive
        /// this same instance, so a handler that keeps it will see it emptied and refilled by the
        /// next reply.
        /// </summary>
        static List<PvpRatingItem> Ratings = new List<PvpRatingItem>();
        public static event Action<List<PvpRatingItem>> RatingsReceived;

        /// <summary>
        /// Raises the event only when at least one handler is subscribed.
        /// </summary>
        public static void OnRatingsReceived(List<PvpRatingItem> ratings)
        {
            if (RatingsReceived != null)
                RatingsReceived(ratings);
        }

        /// <summary>
        /// Asynchronous: the callback clears the list even when resp is null, but raises
        /// RatingsReceived only for a non-null reply, so a failed request leaves an empty list and
        /// notifies no one.
        /// </summary>
        public static void GetRatings(int leagueId)
        {
            ServerSide.GetServerSide().PVP_GetRates(leagueId,
                (resp, error) =>
                {
                    Ratings.Clear();

                    if (resp != null)
                    {
                        // Each child of PvpRates becomes one entry; the Icon tag fills
                        // PlayerIconId.
                        foreach (var node in resp.MainNode["PvpRates"])
                        {
                            var rating = new PvpRatingItem
                            {
                                NickName = node.GetValue("Nickname"),
                                Place = node.GetValue<int>("Place"),
                                Score = node.GetValue<int>("Score"),
                                Wins = node.GetValue<int>("Wins"),
                                Hero1Id = node.GetValue<int>("Hero1Id"),
                                Hero2Id = node.GetValue<int>("Hero2Id"),
                                Hero3Id = node.GetValue<int>("Hero3Id"),
                                Hero4Id = node.GetValue<int>("Hero4Id"),
                                Hero5Id = node.GetValue<int>("Hero5Id"),
                                PlayerIconId = node.GetValue<int>("Icon")
                            };
                            Ratings.Add(rating);
                        }
                        OnRatingsReceived(Ratings);
                    }
                });
        }
    }

    /// <summary>
    /// Set only at the end of Init; PVP_Main reads it to skip a second load.
    /// </summary>
    public static bool IsInit { get; private set; }
    /// <summary>
    /// Divisions and shop items are cleared even when the reply lacks them, while the old leagues
    /// are kept when PvpLeagues is missing. Old objects are disposed before they are replaced, so
    /// their localized names are unregistered first.
    /// </summary>
    public static void Init(XMLParser resp)
    {
        if (divisiones != null)
            Array.ForEach(divisiones, val => val.Dispose());

        divisiones = null;

        var node = resp["PvpDivisions"];
        if (node != null)
        {
            divisiones = new Division[node?.ChildNodes.Count ?? 0];
            for (int i = 0; i < divisiones.Length; i++)
                divisiones[i] = new Division(node.ChildNodes[i]);
        }

        node = resp["PvpLeagues"];
        if (node != null)
        {
            // The cast expects every mission in the old campaign to be a LeagueInfo.
            if (leagues != null)
                Array.ForEach(leagues.missions, val => ((LeagueInfo)val).Dispose());

            // A fresh campaign replaces the old one instead of clearing it, and every league node
            // is added in reply order.
            leagues = new CampaignLeagueInfo();
            for (int i = 0; i < node.ChildNodes.Count; i++)
                leagues.AddMission(new LeagueInfo(node.ChildNodes[i]));
        }

        if (shopItems != null)
            Array.ForEach(shopItems, val => val.Dispose());
        shopItems = null;
        node = resp["PvpShopItems"];
        if (node != null)
        {
            shopItems = new StoreItem[node?.ChildNodes.Count ?? 0];
            for (int i = 0; i < shopItems.Length; i++)
                shopItems[i] = new StoreItem(node.ChildNodes[i]);
        }

        node = resp["PvpSession"];
        if (node != null)
            PvpSession.UpdateInf(node);


        TeamData.UpdateServerData(resp);
        IsInit = true;
    }

    /// <summary>
    /// Divisions must be sorted by rising MinScore. With minimums 0, 100, 300 a score of 150 gives
    /// index 1. A score at or above the last minimum is in the last division; an empty array
    /// returns 0 and a null array throws.
    /// </summary>
    public static int GetDivision(int score)
    {
        for (int i = 0; i < divisiones.Length; i++)
            if (divisiones[i].MinScore > score)
                return Mathf.Max(i - 1, 0);
        return Mathf.Max(divisiones.Length - 1, 0);
    }

    /// <summary>
    /// Lower bound of the division for this score, e.g. 100 for score 150 with minimums 0, 100,
    /// 300; the last minimum when no minimum exceeds the score.
    /// </summary>
    public static int GetMinScoreDivision(int score)
    {
        for (int i = 0; i < divisiones.Length; i++)
            if (divisiones[i].MinScore > score)
                return divisiones[Mathf.Max(i - 1, 0)].MinScore;
        return divisiones[divisiones.Length - 1].MinScore;
    }

    /// <summary>
    /// Upper bound: the first MinScore above the score, e.g. 300 for score 150; the score itself
    /// (a full bar) when the score is in the top division.
    /// </summary>
    public static int GetMaxScoreDivision(int score)
    {
        for (int i = 0; i < divisiones.Length; i++)
            if (divisiones[i].MinScore > score)
                return divisiones[Mathf.Max(i, 0)].MinScore;
        return score;
    }

    /// <summary>
    /// Merges a partial reply: sections that are absent are left untouched. Updating leagues needs
    /// leagues to exist already from Init, because GetLevelByID is called on it.
    /// </summary>
    internal static void UpdateInfo(XMLParser resp)
    {
        XmlParserNode node = resp["PvpDivisions"];
        if (node != null)
        {
            if (PVP_LeagueData.divisiones != null)
                Array.ForEach(PVP_LeagueData.divisiones, val => val.Dispose());

            PVP_LeagueData.divisiones = new PVP_LeagueData.Division[node?.ChildNodes.Count ?? 0];
            for (int i = 0; i < PVP_LeagueData.divisiones.Length; i++)
                PVP_LeagueData.divisiones[i] = new PVP_LeagueData.Division(node.ChildNodes[i]);
        }

        node = resp["PvpLeagues"];
        if (node != null)
            for (int i = 0; i < node.ChildNodes.Count; i++)
            {
                XmlParserNode leagueNode = node.ChildNodes[i];
                // An existing league is found by its Id and updated in place; an unknown Id is
                // appended as a new mission.
                var league = (LeagueInfo)leagues.GetLevelByID(leagueNode.GetInnerTextValue<int>("Id"));

                if (league != null)
                    league.UpdateInfo(leagueNode);
                else
                    leagues.AddMission(new LeagueInfo(leagueNode));
            }

        node = resp["PvpShopItems"];
        if (node != null)
        {
            // A different item count rebuilds the whole array in reply order. With the same count,
            // each incoming item replaces the entry with the same Id and keeps its slot. Example:
            // shop 5, 7, 9 and a reply of 9, 5, 7 still leaves the order 5, 7, 9. An Id that is
            // not found is logged as an error.
            if (shopItems == null || shopItems.Length != node.ChildNodes.Count)
            {
                shopItems = new StoreItem[node?.ChildNodes.Count ?? 0];
                for (int i = 0; i < shopItems.Length; i++)
                    shopItems[i] = new StoreItem(node.ChildNodes[i]);
            }
            else
            {
                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    XmlParserNode itemNode = node.ChildNodes[i];
                    int itemIndex = Array.FindIndex(shopItems, val => val.Id == itemNode.GetInnerTextValue<int>("Id"));
                    if (itemIndex >= 0)
                        shopItems[itemIndex] = new StoreItem(itemNode);
                    else
                        Debug.LogErrorFormat("В списке товаров не найен товар id:'{0}'", itemNode["Id"].InnerText);
                }
            }
        }

        // Обновляем инфу о pvp-розыгрыше
        node = resp["PvpSession"];
        if (node != null)
            PvpSession.UpdateInf(node);

        // Награды по умолчанию (при окончании сессии)
        if (resp["Rewards"] != null)
        {
            // endSessionRewards is set only here, not in Init, and keeps its previous value when a
            // reply has no Rewards tag.
            var rewardsXml = resp["Rewards"];
            PvpRewards.endSessionRewards = new ItemInfo.ItemValue[rewardsXml.ChildNodes.Count];
            for (int i = 0; i < PvpRewards.endSessionRewards.Length; i++)
            {
                PvpRewards.endSessionRewards[i] = new ItemInfo.ItemValue(rewardsXml[i].GetValue<int>("ItemId"), rewardsXml[i].GetValue<int>("Count"));
            }
        }

        // As in Init, the whole reply is passed on to TeamData.
        TeamData.UpdateServerData(resp);
    }
}
