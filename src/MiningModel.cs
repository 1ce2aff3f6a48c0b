/*
 * Turns server XML into the mining state: cave definitions in Caves, which TeamData players are in
 * the Mining team, the current session's TimeLeft and reward counts, and the iteration length.
 * InityFromXML builds the state from a first response and also reads the iteration setting from
 * TeamData.settings. UpdateFromXML applies a later response: it merges caves into the existing
 * dictionary and re-reads only the blocks that are present. Both methods share the same team and
 * session logic, and they write team membership onto TeamData players instead of keeping their own
 * list.
 */
using UnityEngine;
using XControls.Xml;
using System;
using System.Collections.Generic;

public class MiningModel
{
    /// <summary>
    /// Minutes per iteration. It stays 10 unless the mining_iteration_min setting is found at the
    /// end of InityFromXML. A cave's session length is IterationCount times this value, e.g. 6 × 10
    /// = 60 minutes.
    /// </summary>
    public int IterationTime=10;

    /// <summary>
    /// Keyed by cave Id. It is created only inside the Minings loop, so it stays null when the
    /// first document has no Minings rows.
    /// </summary>
    public Dictionary<int, Mining> Caves;
    public List<PlayerData> InUsePlayers;

    public void InityFromXML(XMLParser doc)
    {
        var minings = doc.MainNode["Minings"];
        foreach (var row in minings)
        {
            if (Caves == null)
                Caves = new Dictionary<int, Mining>();
            var mining = new Mining()
            {
                Id=row.GetInnerTextValue<int>("Id"),
                IterationCount = row.GetValue<int>("IterationCount"),
                RequiredPremiumLevelId=row.GetValue<int>("RequiredPremiumLevelId")
            };
            // Indexer assignment, so a repeated Id in one document keeps the last row instead of
            // throwing.
            Caves[mining.Id] = mining;
        }

        if (doc.MainNode["MiningPlayer"] != null)
        {
            XmlParserNode minerNode = doc.MainNode["MiningPlayer"];
            if (minerNode["DefaultMiningHeroIds"] != null)
            {
                // The whole Mining team is cleared before the listed ids are marked, so the list
                // replaces membership rather than adding to it.
                var players = TeamData.TeamPlayers(TeamType.Mining);
                foreach (var p in players)
                    p.SetInTeam(TeamType.Mining, false);
                var ids = minerNode.GetInnerTextValue<string>("DefaultMiningHeroIds");
                // Each comma-separated part is parsed with Convert.ToInt32, e.g. "3,7" marks
                // players 3 and 7. Ids not in TeamData.players are skipped.
                var sIds = ids.Split(',');
                foreach (var sid in sIds)
                {
                    PlayerData player;
                    if (TeamData.players.TryGetValue(Convert.ToInt32(sid), out player))
                        player.SetInTeam(TeamType.Mining, true);
                }
            }
        }

        // Runs after the MiningPlayer block, so heroes listed in a session override the default
        // ids set above.
        if (doc.MainNode["MiningSession"] != null)
        {
            XmlParserNode miningSession = doc.MainNode["MiningSession"];
           
            // TimeLeft is stored as the server value plus the minutes elapsed since
            // TeamData.initServerTime, e.g. a TimeLeft of 30 read 5 minutes after init gives 35.
            var minutesSinceInit = (DateTime.Now - TeamData.initServerTime).TotalMinutes;

            TimeLeft = miningSession.GetValue<float>("TimeLeft")+ (float)minutesSinceInit;
            // Only Hero1Id is tested. Once it exists, all five HeroNId entries are read, and any
            // id missing from TeamData.players is skipped.
            if (miningSession["Hero1Id"] != null)
            {
                var players = TeamData.TeamPlayers(TeamType.Mining);
                foreach (var p in players)
                    p.SetInTeam(TeamType.Mining, false);
                for (var i = 0; i < 5; i++)
                {
                    var pId = miningSession.GetInnerTextValue<int>("Hero" + (i + 1) + "Id");
                    PlayerData player;
                    if (TeamData.players.TryGetValue(pId, out player))
                        player.SetInTeam(TeamType.Mining, true);
                }
            }
            if (miningSession["Results"] != null)
            {
                // A fresh dictionary replaces the old one only when Results is present; otherwise
                // the previous rewards stay. Dictionary.Add throws on a repeated ItemId.
                rewards = new Dictionary<int, int>();
                foreach (XmlParserNode result in miningSession["Results"])
                {
                    rewards.Add(result.GetValue<int>("ItemId"), result.GetValue<int>("Count"));
                }
            }
        }

        Setting iterationSetting;
        if (TeamData.settings.TryGetValue("mining_iteration_min", out iterationSetting))
        {
            // Read only here, so UpdateFromXML never changes IterationTime.
            IterationTime = (int) iterationSetting.Value;
        }
    }

    /// <summary>
    /// Item id to count, taken from the session's Results. It is null until a document with Results
    /// arrives.
    /// </summary>
    public Dictionary<int, int> rewards;

    public float TimeLeft;
    /// <summary>
    /// Unlike InityFromXML, the Minings block is optional here, and existing Mining objects are
    /// updated in place, so references held elsewhere see the new values.
    /// </summary>
    public void UpdateFromXML(XMLParser doc)
    {
        var minings = doc.MainNode["Minings"];
        if (minings != null)
        {
            foreach (var row in minings)
            {

                var id = row.GetInnerTextValue<int>("Id");
                Mining mining;
                // Known ids are updated and unknown ids are created and added, so caves missing
                // from the document remain in Caves.
                if (Caves.TryGetValue(id, out mining))
                {
                    mining.IterationCount = row.GetValue<int>("IterationCount");
                    mining.RequiredPremiumLevelId=row.GetValue<int>("RequiredPremiumLevelId");
                }else
                {
                    mining = new Mining()
                    {
                        Id = row.GetInnerTextValue<int>("Id"),
                        IterationCount = row.GetValue<int>("IterationCount"),
                        RequiredPremiumLevelId = row.GetValue<int>("RequiredPremiumLevelId")
                    };
                    Caves.Add(mining.Id, mining);
                }
            }
        }

        // Same replace-then-mark team logic as in InityFromXML.
        if (doc.MainNode["MiningPlayer"] != null)
        {
            XmlParserNode minerNode = doc.MainNode["MiningPlayer"];
            if (minerNode["DefaultMiningHeroIds"] != null)
            {
                var players = TeamData.TeamPlayers(TeamType.Mining);
                foreach (var p in players)
                    p.SetInTeam(TeamType.Mining, false);
                var ids = minerNode.GetInnerTextValue<string>("DefaultMiningHeroIds");
                var sIds = ids.Split(',');
                foreach (var sid in sIds)
                {
                    PlayerData player;
                    if (TeamData.players.TryGetValue(Convert.ToInt32(sid), out player))
                        player.SetInTeam(TeamType.Mining, true);
                }
            }
        }

        if (doc.MainNode["MiningSession"] != null)
        {
            XmlParserNode miningSession = doc.MainNode["MiningSession"];

            var minutesSinceInit = (DateTime.Now - TeamData.initServerTime).TotalMinutes;

            // Same elapsed-minutes adjustment as in InityFromXML.
            TimeLeft = miningSession.GetValue<float>("TimeLeft") + (float)minutesSinceInit;

            if (miningSession["Hero1Id"] != null)
            {
                var players = TeamData.TeamPlayers(TeamType.Mining);
                foreach (var p in players)
                    p.SetInTeam(TeamType.Mining, false);
                for (var i = 0; i < 5; i++)
                {
                    var pId = miningSession.GetInnerTextValue<int>("Hero" + (i + 1) + "Id");
                    PlayerData player;
                    if (TeamData.players.TryGetValue(pId, out player))
                        player.SetInTeam(TeamType.Mining, true);
                }
            }
            if (miningSession["Results"] != null)
            {
                rewards = new Dictionary<int, int>();
                foreach (XmlParserNode result in miningSession["Results"])
                {
                    rewards.Add(result.GetValue<int>("ItemId"), result.GetValue<int>("Count"));
                }
            }
        }
    }
}
