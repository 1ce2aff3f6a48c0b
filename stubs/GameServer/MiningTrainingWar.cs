// Plain stand-in of the game's server: mining, training and the war (arena).
using System.Xml.Linq;

namespace GameServer
{
    public partial class GameState
    {
        #region Mining

        XElement MiningSession => Mining.Element("MiningSession");

        int IterationMinutes => (int)float.Parse((string)Setting("mining_iteration_min")?.Attribute("Value") ?? "10", System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>
        /// The running session as the client reads it: time left, the heroes, and what the finished
        /// iterations have gathered so far.
        /// </summary>
        XElement MiningSessionNode()
        {
            var node = new XElement("MiningSession", new XAttribute("TimeLeft", MiningSession.Attribute("TimeLeft").Value), MiningSession.Elements().Where(e => e.Name != "Results"));
            var cave = Mining.Element("Minings").Elements().FirstOrDefault(m => I(m, "Id") == A(MiningSession, "MiningId"));
            var rewards = Mining.Element("Minings").Elements().First().Element("IterationRewards").Elements().Select(r => (A(r, "ItemId"), 0));
            if (cave != null)
            {
                var spent = A(cave, "IterationCount") * IterationMinutes - float.Parse(MiningSession.Attribute("TimeLeft").Value, System.Globalization.CultureInfo.InvariantCulture);
                var done = Math.Min(A(cave, "IterationCount"), (int)(spent / IterationMinutes));
                rewards = Costs(cave.Element("IterationRewards"), "Count").Select(r => (r.id, r.count * done));
            }
            node.Add(RewardList("Results", rewards));
            return node;
        }

        /// <summary>
        /// The caves and the default miners; the session only while one runs.
        /// </summary>
        XElement MiningReply()
        {
            return Reply(Mining.Element("Minings"), Mining.Element("MiningPlayer"), A(MiningSession, "MiningId") != 0 ? MiningSessionNode() : null, ChangedItems(), PlayerNode());
        }

        XElement MiningLoad(Args a)
        {
            return MiningReply();
        }

        /// <summary>
        /// Sends the heroes (heroIds, else the default miners) to a cave the player's premium level
        /// opens, for the cave's iterations.
        /// </summary>
        XElement MiningStart(Args a)
        {
            if (A(MiningSession, "MiningId") != 0)
                throw new ServerError("Mining is running");
            var cave = ById(Mining.Element("Minings"), a.Int("id"), "Mine not found");
            var required = ById(Auth.Element("PremuimLevels"), A(cave, "RequiredPremiumLevelId"), "Premium level not found");
            if (A(PremiumLevel, "Level") < A(required, "Level"))
                throw new ServerError("Premium level too low");
            var ids = a.Ids("heroIds");
            if (ids.Length == 0)
                ids = Mining.Element("MiningPlayer").Element("DefaultMiningHeroIds").Value.Split(',').Select(int.Parse).ToArray();
            var heroes = TeamHeroes(ids);
            Mining.Element("MiningPlayer").SetElementValue("DefaultMiningHeroIds", string.Join(",", ids));
            MiningSession.ReplaceAll(new XAttribute("TimeLeft", A(cave, "IterationCount") * IterationMinutes), new XAttribute("MiningId", I(cave, "Id")),
                heroes.Select((h, i) => new XElement("Hero" + (i + 1) + "Id", I(h, "Id"))));
            return MiningReply();
        }

        /// <summary>
        /// Ends the session (early or not): the finished iterations' results go to the player.
        /// </summary>
        XElement MiningFinish(Args a)
        {
            if (A(MiningSession, "MiningId") == 0)
                throw new ServerError("No mining session");
            var session = MiningSessionNode();
            Give(session.Element("Results").Elements());
            MiningSession.ReplaceAll(new XAttribute("TimeLeft", 0), new XAttribute("MiningId", 0));
            session.SetAttributeValue("TimeLeft", 0);
            return Reply(Mining.Element("Minings"), Mining.Element("MiningPlayer"), session, ChangedItems(), PlayerNode());
        }

        #endregion

        #region Training

        XElement TrainingSessions => Training.Element("TrainingSessions");

        /// <summary>
        /// A training's results so far: hero xp and the hero's contracts for every whole hour.
        /// </summary>
        XElement TrainingNode(XElement session)
        {
            var hours = (int)(float.Parse(session.Attribute("TimeSpent").Value, System.Globalization.CultureInfo.InvariantCulture) / 60);
            return new XElement("TrainingSession", session.Attribute("TimeSpent"), session.Element("HeroId"),
                RewardList("Results", new[] { (5, hours * A(Training, "XpPerHour")), (ContractItem(Hero(I(session, "HeroId"))), hours * A(Training, "ContractsPerHour")) }));
        }

        XElement TrainingReply(params object[] nodes)
        {
            return Reply(new XElement("TrainingSessions", TrainingSessions.Elements().Select(TrainingNode)), nodes, ChangedItems(), PlayerNode());
        }

        XElement TrainingLoad(Args a)
        {
            return TrainingReply();
        }

        /// <summary>
        /// A hero starts training in a free slot; the premium level gives the slots (TrainingCount).
        /// </summary>
        XElement TrainingStart(Args a)
        {
            var hero = OwnedHero(a.Int("heroId"));
            if (TrainingSessions.Elements().Any(s => I(s, "HeroId") == I(hero, "Id")))
                throw new ServerError("Hero is training");
            if (TrainingSessions.Elements().Count() >= A(PremiumLevel, "TrainingCount"))
                throw new ServerError("No free training slot");
            TrainingSessions.Add(new XElement("TrainingSession", new XAttribute("TimeSpent", 0), new XElement("HeroId", I(hero, "Id"))));
            return TrainingReply();
        }

        XElement TrainingFinish(Args a)
        {
            var hero = OwnedHero(a.Int("heroId"));
            var session = TrainingSessions.Elements().FirstOrDefault(s => I(s, "HeroId") == I(hero, "Id")) ?? throw new ServerError("Hero is not training");
            foreach (var r in TrainingNode(session).Element("Results").Elements())
                if (A(r, "ItemId") == 5)
                    AddHeroXp(hero, A(r, "Count"));
                else
                    Add(A(r, "ItemId"), A(r, "Count"));
            session.Remove();
            return TrainingReply(new XElement("PlayerHeroes", hero));
        }

        #endregion

        #region War

        XElement WarPlayer => War.Element("WarPlayer");

        int SettingValue(string id)
        {
            return (int)float.Parse((string)Setting(id).Attribute("Value"), System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The player as a rated war player: its defenders are its heroes.
        /// </summary>
        XElement WarMe()
        {
            return new XElement("WarRatingPlayer", new XElement("Id", 0), Player.Element("Nickname"), WarPlayer.Element("Place"), Player.Element("Experience"), Player.Element("Icon"),
                new XElement("WarEnemyPlayerHeroes", Enumerable.Range(1, 5).Select(i => Hero(I(WarPlayer, "DefHero" + i + "Id"))).Select(h =>
                    new XElement("WarEnemyPlayerHero", new XElement("EnemyId", I(h, "Id")), h.Element("Experience"), h.Element("ColourId"), h.Element("ContractLevel")))));
        }

        IEnumerable<XElement> WarRivals => War.Element("WarRatingPlayers").Elements();

        /// <summary>
        /// Three rivals placed above the player, nearest first; each refresh shows the next three.
        /// </summary>
        XElement WarEnemies()
        {
            var above = WarRivals.Where(r => I(r, "Place") < I(WarPlayer, "Place")).OrderByDescending(r => I(r, "Place")).ToList();
            var start = above.Count == 0 ? 0 : A(War, "EnemyOffset") * 3 % above.Count;
            return new XElement("WarEnemyPlayers", above.Skip(start).Concat(above.Take(start)).Take(3).Select(r => new XElement("WarEnemyPlayer", r.Elements())));
        }

        XElement WarReply()
        {
            return Reply(WarPlayer, WarEnemies(), War.Element("WarShopItems"), ChangedItems(), PlayerNode());
        }

        XElement WarLoad(Args a)
        {
            return WarReply();
        }

        /// <summary>
        /// Sets the five defenders (heroIds); without heroIds the defenders stay as they are.
        /// </summary>
        XElement WarSetDefenders(Args a)
        {
            var heroes = TeamHeroes(a.Ids("heroIds"));
            if (heroes.Count != 0 && heroes.Count != 5)
                throw new ServerError("The team needs 5 heroes");
            for (int i = 0; i < heroes.Count; i++)
                Set(WarPlayer, "DefHero" + (i + 1) + "Id", I(heroes[i], "Id"));
            return WarReply();
        }

        XElement WarResetMatchDelay(Args a)
        {
            Pay(new[] { (3, SettingValue("war_refresh_price")) });
            Set(WarPlayer, "TimeToNextFightLeft", 0);
            return WarReply();
        }

        XElement WarRefreshEnemies(Args a)
        {
            War.SetAttributeValue("EnemyOffset", A(War, "EnemyOffset") + 1);
            return WarReply();
        }

        /// <summary>
        /// Buys a new day of fights (as many as the premium level's WarFightCount).
        /// </summary>
        XElement WarResetFightPurchases(Args a)
        {
            if (I(WarPlayer, "WarFightPurchasesLeft") <= 0)
                throw new ServerError("No fight purchases left");
            Pay(new[] { (3, SettingValue("war_fights_refresh_price")) });
            Set(WarPlayer, "WarFightPurchasesLeft", I(WarPlayer, "WarFightPurchasesLeft") - 1);
            Set(WarPlayer, "TodayFightsLeft", A(PremiumLevel, "WarFightCount"));
            return WarReply();
        }

        IEnumerable<XElement> WarTable()
        {
            return WarRivals.Append(WarMe()).OrderBy(r => I(r, "Place"));
        }

        /// <summary>
        /// The rated players around the player's place, the player included.
        /// </summary>
        XElement WarRating(Args a)
        {
            var place = I(WarPlayer, "Place");
            return Reply(new XElement("WarRatingPlayers", WarTable().Where(r => Math.Abs(I(r, "Place") - place) <= 5)));
        }

        XElement WarRatingTop(Args a)
        {
            return Reply(new XElement("WarRatingPlayers", WarTable().Take(10)));
        }

        XElement WarStat(Args a)
        {
            return Reply(War.Element("WarLogMatches"));
        }

        XElement WarChange(Args a)
        {
            BuyStoreItem(War.Element("WarShopItems"), a.Int("exchangerateid"));
            return WarReply();
        }

        #endregion
    }
}
