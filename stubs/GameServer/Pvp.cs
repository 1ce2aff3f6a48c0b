// Plain stand-in of the game's server: PvP leagues (sessions of matches, scores, ratings, the PvP shop).
using System.Xml.Linq;

namespace GameServer
{
    public partial class GameState
    {
        /// <summary>
        /// Set when a PvP match starts (with its session or after it); pvpmatch/finish ends it.
        /// </summary>
        bool pvpMatchRunning;

        XElement PvpSession => Pvp.Element("PvpSession");

        int SessionLeague => A(PvpSession, "PvpLeagueId");

        XElement League(int id)
        {
            return ById(Pvp.Element("PvpLeagues"), id, "League not found");
        }

        XElement RunningLeague()
        {
            if (SessionLeague == 0)
                throw new ServerError("No pvp session");
            return League(SessionLeague);
        }

        static XElement RewardList(string name, IEnumerable<(int id, int count)> rewards)
        {
            return new XElement(name, rewards.Select(r => new XElement("Reward", new XAttribute("ItemId", r.id), new XAttribute("Count", r.count))));
        }

        /// <summary>
        /// The session as the client reads it: what the player holds now, what a win adds, and what
        /// a loss keeps. Only rewards won are held.
        /// </summary>
        XElement SessionNode()
        {
            var node = new XElement("PvpSession", PvpSession.Attributes());
            if (SessionLeague == 0)
                return node;
            var current = Costs(PvpSession.Element("CurrentRewards"), "Count").ToList();
            var perWin = Costs(League(SessionLeague).Element("RewardPerWin"), "Count").ToList();
            var won = current.Where(c => c.count > 0).ToList();
            node.Add(RewardList("WinRewards", current.Select(c => (c.id, c.count + perWin.First(w => w.id == c.id).count))),
                RewardList("CurrentRewards", won), RewardList("LossRewards", won));
            return node;
        }

        /// <summary>
        /// The next opponent of the running session: the league's rated players in turn, their heroes
        /// with their own colour and contract at the league's enemy experience.
        /// </summary>
        XElement PvpEnemies()
        {
            var league = League(SessionLeague);
            var rivals = Pvp.Element("PvpRates").Elements().Where(r => A(r, "LeagueId") == SessionLeague).ToList();
            var rival = rivals[(A(PvpSession, "WinCount") + A(PvpSession, "LossCount")) % rivals.Count];
            pvpMatchRunning = true;
            return new XElement("PvpEnemies", Enumerable.Range(1, 5).Select(i => Hero(A(rival, "Hero" + i + "Id"))).Select(h => new XElement("PvpEnemy",
                new XElement("EnemyId", I(h, "Id")), new XElement("Experience", I(league, "EnemyExperience")), h.Element("ColourId"), h.Element("ContractLevel"))));
        }

        XElement PvpLoad(Args a)
        {
            return Reply(Pvp.Element("PvpDivisions"), Pvp.Element("PvpLeagues"), Pvp.Element("PvpShopItems"), SessionNode(), PlayerNode());
        }

        XElement PvpSessionStart(Args a)
        {
            if (SessionLeague != 0)
                throw new ServerError("1006");
            var league = League(a.Int("leagueid"));
            var heroes = TeamHeroes(a.Ids("heroIds"));
            if (heroes.Count != 5)
                throw new ServerError("The team needs 5 heroes");
            Pay(Costs(league.Element("Costs")), "Not enough energy");
            if (league.Element("Score") == null)
                Set(league, "Score", 0);
            for (int i = 0; i < 5; i++)
                Set(league, "Hero" + (i + 1) + "Id", I(heroes[i], "Id"));
            PvpSession.ReplaceAll(new XAttribute("PvpLeagueId", I(league, "Id")), new XAttribute("WinCount", 0), new XAttribute("LossCount", 0), new XAttribute("ScoreDiff", 0),
                RewardList("CurrentRewards", Costs(league.Element("RewardPerWin"), "Count").Select(r => (r.id, 0))));
            return Reply(PlayerNode(), ChangedItems(), PvpEnemies(), SessionNode(), new XElement("PvpLeagues", league));
        }

        XElement PvpMatchStart(Args a)
        {
            RunningLeague();
            if (A(PvpSession, "LossCount") >= 3)
                throw new ServerError("Pvp session is over");
            return Reply(PlayerNode(), PvpEnemies());
        }

        /// <summary>
        /// A win adds the league's reward to the session and raises the league score; a loss lowers it.
        /// </summary>
        XElement PvpMatchFinish(Args a)
        {
            var league = RunningLeague();
            var win = a.Int("playerScore") > a.Int("enemyScore");
            if (!pvpMatchRunning)
                throw new ServerError("Match not started");
            pvpMatchRunning = false;
            var score = I(league, "Score");
            var delta = win ? A(Pvp, "WinScore") : -Math.Min(score, A(Pvp, "LossScore"));
            Set(league, "Score", score + delta);
            PvpSession.SetAttributeValue("ScoreDiff", A(PvpSession, "ScoreDiff") + delta);
            if (win)
            {
                PvpSession.SetAttributeValue("WinCount", A(PvpSession, "WinCount") + 1);
                Set(league, "Wins", I(league, "Wins") + 1);
                foreach (var r in PvpSession.Element("CurrentRewards").Elements())
                    r.SetAttributeValue("Count", A(r, "Count") + Costs(league.Element("RewardPerWin"), "Count").First(w => w.id == A(r, "ItemId")).count);
            }
            else
                PvpSession.SetAttributeValue("LossCount", A(PvpSession, "LossCount") + 1);
            var reply = Reply(SessionNode(), new XElement("PvpLeagues", league), PlayerNode());
            // The third loss ends the session: the client goes to its end screen with no request of its own.
            if (A(PvpSession, "LossCount") >= 3)
                reply.Add(EndSession(), ChangedItems());
            return reply;
        }

        /// <summary>
        /// Ends the session on the player's request. The reply leaves PvpSession out: the client's
        /// session-end screen still reads the finished session's league and score change.
        /// </summary>
        XElement PvpSessionFinish(Args a)
        {
            var league = RunningLeague();
            return Reply(EndSession(), ChangedItems(), PlayerNode(), new XElement("PvpLeagues", league));
        }

        /// <summary>
        /// Gives what the session holds (as Rewards) and ends it.
        /// </summary>
        XElement EndSession()
        {
            var rewards = Give(PvpSession.Element("CurrentRewards").Elements().Where(r => A(r, "Count") > 0));
            PvpSession.ReplaceAll(new XAttribute("PvpLeagueId", 0), new XAttribute("WinCount", 0), new XAttribute("LossCount", 0), new XAttribute("ScoreDiff", 0));
            pvpMatchRunning = false;
            return rewards;
        }

        /// <summary>
        /// The league's rated players, and the player once it has played there, by falling score.
        /// </summary>
        XElement PvpGetRates(Args a)
        {
            var league = League(a.Int("leagueid"));
            var rows = Pvp.Element("PvpRates").Elements().Where(r => A(r, "LeagueId") == I(league, "Id"))
                .Select(r => new XElement("PvpRate", r.Attributes().Where(at => at.Name != "LeagueId"))).ToList();
            if (league.Element("Score") != null)
                rows.Add(new XElement("PvpRate", new XAttribute("Nickname", Player.Element("Nickname").Value), new XAttribute("Score", I(league, "Score")),
                    new XAttribute("Wins", I(league, "Wins")), new XAttribute("Icon", I(Player, "Icon")),
                    Enumerable.Range(1, 5).Select(i => new XAttribute("Hero" + i + "Id", I(league, "Hero" + i + "Id")))));
            rows = rows.OrderByDescending(r => A(r, "Score")).ToList();
            for (int i = 0; i < rows.Count; i++)
                rows[i].SetAttributeValue("Place", i + 1);
            return Reply(new XElement("PvpRates", rows));
        }

        /// <summary>
        /// Once the PvP shop's timer has run out, every item is on sale again and the timer restarts.
        /// </summary>
        XElement PvpGetShopItems(Args a)
        {
            if (F(Player, "PvpShopRefreshTimeLeft") <= 0)
            {
                foreach (var item in Pvp.Element("PvpShopItems").Elements())
                    Set(item, "IsAvailable", "true");
                Set(Player, "PvpShopRefreshTimeLeft", A(Pvp, "ShopRefreshMinutes"));
            }
            return Reply(Pvp.Element("PvpShopItems"), PlayerNode());
        }

        XElement PvpChange(Args a)
        {
            BuyStoreItem(Pvp.Element("PvpShopItems"), a.Int("exchangerateid"));
            return Reply(Pvp.Element("PvpShopItems"), ChangedItems(), PlayerNode());
        }

        /// <summary>
        /// A shop item (found by its ExchangeRateId) sells once: its source for its destination.
        /// </summary>
        void BuyStoreItem(XElement shop, int rateId)
        {
            var item = shop.Elements().FirstOrDefault(s => I(s, "ExchangeRateId") == rateId) ?? throw new ServerError("Shop item not found");
            if (!bool.Parse(item.Element("IsAvailable").Value))
                throw new ServerError("Shop item sold");
            XElement source = item.Element("SourceItem"), dest = item.Element("DestinationItem");
            Pay(new[] { (A(source, "Id"), A(source, "Quantity")) });
            Add(A(dest, "Id"), A(dest, "Quantity"));
            Set(item, "IsAvailable", "false");
        }
    }
}
