// Plain stand-in of the game's server: the campaign's missions (start, auto-win, finish).
using System.Xml.Linq;

namespace GameServer
{
    public partial class GameState
    {
        /// <summary>
        /// The mission whose energy mission/start took, which mission/finish ends.
        /// </summary>
        int startedMission;

        IEnumerable<XElement> Missions => Auth.Element("Missions").Elements();

        XElement Mission(int id)
        {
            return ById(Auth.Element("Missions"), id, "Mission not found");
        }

        XElement MissionStart(Args a)
        {
            var mission = Mission(a.Int("id"));
            if (!bool.Parse(mission.Element("IsAvailable").Value))
                throw new ServerError("Mission not available");
            Pay(Costs(mission.Element("Costs")), "Not enough energy");
            startedMission = I(mission, "Id");
            return Reply(PlayerNode(), ChangedItems());
        }

        XElement MissionAutowin(Args a)
        {
            var mission = Mission(a.Int("id"));
            if (!bool.Parse(mission.Element("IsPassed").Value))
                throw new ServerError("Mission not passed");
            if (I(mission, "AutoFightsLeft") <= 0)
                throw new ServerError("No auto fights left");
            var heroes = MatchTeam(a);
            Pay(Costs(mission.Element("Costs")));
            Set(mission, "AutoFightsLeft", I(mission, "AutoFightsLeft") - 1);
            return MissionResult(mission, true, 0, heroes);
        }

        /// <summary>
        /// A fallen keeper decides: the enemy's fallen is a win, the player's a loss; when neither
        /// fell, the player wins with more shields left than the enemy.
        /// </summary>
        XElement MissionFinish(Args a)
        {
            var mission = Mission(a.Int("id"));
            if (startedMission != I(mission, "Id"))
                throw new ServerError("Mission not started");
            var heroes = MatchTeam(a);
            var win = a.Int("isenemygkdead") == 1 || a.Int("isplayergkdead") != 1 && a.Int("playerscore") > a.Int("enemyscore");
            var seconds = a.Int("secondsplayed");
            startedMission = 0;
            return MissionResult(mission, win, seconds <= 60 ? 3 : seconds <= 120 ? 2 : 1, heroes);
        }

        /// <summary>
        /// A won mission gives its WinRewards (gold, hero xp to each hero, team xp) and one of each
        /// MissionRewards item (a contract only while ContractDropsLeft lasts), gets its stars and
        /// opens the next mission.
        /// </summary>
        XElement MissionResult(XElement mission, bool win, int stars, List<XElement> heroes)
        {
            var rewards = new XElement("Rewards");
            var changedMissions = new List<XElement> { mission };
            if (win)
            {
                foreach (var r in mission.Element("WinRewards").Elements())
                {
                    int id = A(r, "ItemId"), count = A(r, "Count");
                    if (id == 5)
                        heroes.ForEach(h => AddHeroXp(h, count));
                    else if (id == 6)
                        Set(Player, "Experience", I(Player, "Experience") + count);
                    else
                        Add(id, count);
                    rewards.Add(new XElement("Reward", new XAttribute("ItemId", id), new XAttribute("Count", count)));
                }
                foreach (var id in mission.Element("MissionRewards").Value.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse))
                {
                    if (Item(id).Element("ItemType").Value == "Contract")
                    {
                        if (I(mission, "ContractDropsLeft") <= 0)
                            continue;
                        Set(mission, "ContractDropsLeft", I(mission, "ContractDropsLeft") - 1);
                    }
                    Add(id, 1);
                    rewards.Add(new XElement("Reward", new XAttribute("ItemId", id), new XAttribute("Count", 1)));
                }
                Set(mission, "Stars", Math.Max(I(mission, "Stars"), stars));
                var next = Missions.SkipWhile(m => m != mission).Skip(1).FirstOrDefault();
                if (!bool.Parse(mission.Element("IsPassed").Value) && next != null)
                {
                    Set(next, "IsAvailable", "true");
                    changedMissions.Add(next);
                }
                Set(mission, "IsPassed", "true");
            }
            return Reply(new XElement("Win", Bool(win)), rewards, PlayerNode(), ChangedItems(),
                new XElement("Missions", changedMissions), new XElement("PlayerHeroes", heroes));
        }

        /// <summary>
        /// The heroes a match is played with (heroIds) become the team, which the client reads at
        /// sign-in.
        /// </summary>
        List<XElement> MatchTeam(Args a)
        {
            var heroes = TeamHeroes(a.Ids("heroIds"));
            foreach (var hero in Auth.Element("PlayerHeroes").Elements())
                Set(hero, "InTeam", Bool(heroes.Contains(hero)));
            return heroes;
        }

        /// <summary>
        /// The heroes of heroIds, each owned by the player.
        /// </summary>
        List<XElement> TeamHeroes(int[] ids)
        {
            return ids.Select(OwnedHero).ToList();
        }
    }
}
