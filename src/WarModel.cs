/*
 * Holds the war-mode state parsed from server XML: defender and battle team membership on TeamData
 * players, fight counters, place, timer, enemy list, shop and the last match result. InitFromXML
 * builds everything from a full response and recreates the enemy and shop dictionaries.
 * UpdateFromXML applies later responses and changes only the fields whose nodes are present.
 * Timers are shifted by the minutes elapsed since TeamData.initServerTime, and team changes go
 * through kickDefenders and inviteInCommand.
 */
using System.Collections.Generic;
using XControls.Xml;
using System;
using UnityEngine;

public class WarModel
{
    public int TodayFightsLeft;
    public int FightPurchasesLeft;
    public int Place;
    /// <summary>
    /// Server timer plus minutes since TeamData.initServerTime; see UpdateFromXML for the zero
    /// case.
    /// </summary>
    public float TimeToNextFightLeft;
    /// <summary>
    /// Keyed by WarEnemyPlayer.Id. InitFromXML recreates it, and UpdateFromXML either rebuilds it
    /// or updates it in place.
    /// </summary>
    public Dictionary<int,WarEnemyPlayer> WarEnemyes;
    public Dictionary<int,StoreItem>ShopItems;
    public bool WarStarted;
    public int WinCount;
    public int LossCount;
    public bool IsInWar;
    public WarEnemyPlayer SelectedPlayer;
    /// <summary>
    /// Count of the first reward when that reward's ItemId is 10; it is set only in UpdateFromXML.
    /// </summary>
    public int matchReward;
    public bool isWin;
    /// <summary>
    /// Old place minus new place from the last update that carried Place, e.g. 10 then 7 gives 3.
    /// </summary>
    public int PlaceDiff;
    
    /// <summary>
    /// Reads a full response. Every DefHeroNId and HeroNId is added to its team without clearing
    /// existing members first.
    /// </summary>
    public void InitFromXML(XMLParser doc)
    {
        var minutesSinceInit = (DateTime.Now - TeamData.initServerTime).TotalMinutes;

        var warPlayer = doc.MainNode["WarPlayer"];
        //DefenderData
        inviteInCommand(warPlayer.GetInnerTextValue<int>("DefHero1Id"), TeamType.WarDefender);
        inviteInCommand(warPlayer.GetInnerTextValue<int>("DefHero2Id"), TeamType.WarDefender);
        inviteInCommand(warPlayer.GetInnerTextValue<int>("DefHero3Id"), TeamType.WarDefender);
        inviteInCommand(warPlayer.GetInnerTextValue<int>("DefHero4Id"), TeamType.WarDefender);
        inviteInCommand(warPlayer.GetInnerTextValue<int>("DefHero5Id"), TeamType.WarDefender);
        //BattleTeam
        inviteInCommand(warPlayer.GetInnerTextValue<int>("Hero1Id"), TeamType.WarBattle);
        inviteInCommand(warPlayer.GetInnerTextValue<int>("Hero2Id"), TeamType.WarBattle);
        inviteInCommand(warPlayer.GetInnerTextValue<int>("Hero3Id"), TeamType.WarBattle);
        inviteInCommand(warPlayer.GetInnerTextValue<int>("Hero4Id"), TeamType.WarBattle);
        inviteInCommand(warPlayer.GetInnerTextValue<int>("Hero5Id"), TeamType.WarBattle);

        TodayFightsLeft = warPlayer.GetInnerTextValue<int>("TodayFightsLeft");
        FightPurchasesLeft = warPlayer.GetInnerTextValue<int>("WarFightPurchasesLeft");
        Place = warPlayer.GetInnerTextValue<int>("Place");

        TimeToNextFightLeft = warPlayer.GetInnerTextValue<float>("TimeToNextFightLeft")+ (float)minutesSinceInit;

        WarEnemyes = new Dictionary<int, WarEnemyPlayer>();
        var enemiesNode = doc.MainNode["WarEnemyPlayers"];
        if (enemiesNode != null)
        {
            foreach (XmlParserNode node in enemiesNode)
            {
                var enemy = new WarEnemyPlayer();
                enemy.InitFromXML(node);
                // Dictionary.Add throws if two enemies share an Id.
                WarEnemyes.Add(enemy.Id, enemy);
            }
        }

        var shopItemsNode = doc.MainNode["WarShopItems"];
        ShopItems = new Dictionary<int, StoreItem>();
        foreach (XmlParserNode node in shopItemsNode)
        {
            var storeItem = new StoreItem(node);
            ShopItems.Add(storeItem.Id, storeItem);
        }
    }


    /// <summary>
    /// isPrematch selects how WarEnemyPlayers is applied: true updates known enemies only, false
    /// replaces the whole list. The battle team is not touched here.
    /// </summary>
    public void UpdateFromXML(XMLParser doc,bool isPrematch=false)
    {
        var minutesSinceInit = (DateTime.Now - TeamData.initServerTime).TotalMinutes;
        if (doc.MainNode["WarPlayer"] != null)
        {
            XmlParserNode war_data = doc.MainNode["WarPlayer"];

            // The presence of DefHero1Id signals a full defender list, so the old defenders are
            // cleared first and the five ids replace them.
            if (war_data["DefHero1Id"] != null)
            {
                kickDefenders();
                inviteInCommand(war_data.GetInnerTextValue<int>("DefHero1Id"), TeamType.WarDefender);
                inviteInCommand(war_data.GetInnerTextValue<int>("DefHero2Id"), TeamType.WarDefender);
                inviteInCommand(war_data.GetInnerTextValue<int>("DefHero3Id"), TeamType.WarDefender);
                inviteInCommand(war_data.GetInnerTextValue<int>("DefHero4Id"), TeamType.WarDefender);
                inviteInCommand(war_data.GetInnerTextValue<int>("DefHero5Id"), TeamType.WarDefender);
            }
            if (war_data["TodayFightsLeft"] != null)
                TodayFightsLeft = war_data.GetInnerTextValue<int>("TodayFightsLeft");
            if (war_data["WarFightPurchasesLeft"] != null)
                FightPurchasesLeft = war_data.GetInnerTextValue<int>("WarFightPurchasesLeft");
            if (war_data["Place"] != null)
            {
                // Computed before Place is overwritten, since it needs the old value.
                PlaceDiff = Place - war_data.GetInnerTextValue<int>("Place");
                Place = war_data.GetInnerTextValue<int>("Place");
            }
            if (war_data["TimeToNextFightLeft"] != null)
            {
                TimeToNextFightLeft = war_data.GetInnerTextValue<float>("TimeToNextFightLeft");
                Debug.Log("TimeToNextFightLeft "+TimeToNextFightLeft+", tro lo lo: "+war_data.GetInnerTextValue<float>("TimeToNextFightLeft"));
                // A zero timer stays zero. Other values get the elapsed-minutes shift, e.g. 12
                // read 4 minutes after init gives 16.
                if (TimeToNextFightLeft != 0)
                    TimeToNextFightLeft += (float)minutesSinceInit;
            }
        }
        if (doc.MainNode["WarEnemyPlayers"] != null)
        {
            var enemiesNode = doc.MainNode["WarEnemyPlayers"];
            if (isPrematch)
            {
                // Enemies are matched by Id and updated in place. Ids not already known are logged
                // as errors and not added.
                foreach (XmlParserNode node in enemiesNode)
                {
                    var enemyId = node.GetInnerTextValue<int>("Id");
                    WarEnemyPlayer enemy;
                    if (WarEnemyes.TryGetValue(enemyId, out enemy))
                    {
                        enemy.UpdateFromXml(node);
                    }else
                    {
                        Debug.LogError("WarModel, inconsistent enemy, i can't add new enemy in update method");
                    }
                }
            }
            else
            {
                // Cleared and refilled, so enemies missing from the document are dropped.
                WarEnemyes.Clear();
                foreach (XmlParserNode node in enemiesNode)
                {
                    var enemy = new WarEnemyPlayer();
                    enemy.InitFromXML(node);
                    WarEnemyes.Add(enemy.Id, enemy);
                }
            }
        }

        var shopItemsNode = doc.MainNode["WarShopItems"];
        if (shopItemsNode != null)
        {
            foreach (XmlParserNode node in shopItemsNode)
            {
                StoreItem shopItem;
                var itemId = node.GetInnerTextValue<int>("Id");
                // Only items already in ShopItems are updated and new ids are ignored, so the set
                // of shop items comes from InitFromXML.
                if(ShopItems.TryGetValue(itemId,out shopItem))                
                    shopItem.UpdateItem(node);
            }
        }

        if (doc.MainNode["Win"] != null)
        {
            isWin = doc.MainNode.GetInnerTextValue<bool>("Win");
            Debug.Log("isWin " + isWin);
        }
        if (doc.MainNode["Rewards"] != null)
        {
            var rewards = doc.MainNode["Rewards"];
            // Only the first reward is checked. When its ItemId is 10, its Count becomes
            // matchReward and is shown as a WarCoins informer.
            if (rewards[0].GetValue<int>("ItemId") == 10)
            {
                matchReward = rewards[0].GetValue<int>("Count");
                InformerScreen.AddInformer(InformerScreen.InformerType.WarCoins, matchReward);
            }
        }
    }

    /// <summary>
    /// Removes every player currently in the WarDefender team, so the invites that follow replace
    /// it.
    /// </summary>
    private void kickDefenders()
    {
        var defenders = TeamData.TeamPlayers(TeamType.WarDefender);
        foreach (var player in defenders)
            player.SetInTeam(TeamType.WarDefender, false);
    }

    /// <summary>
    /// Adds the player to the given team. Ids not in TeamData.players are ignored.
    /// </summary>
    private void inviteInCommand(int playerId, TeamType type)
    {
        PlayerData player;
        if (TeamData.players.TryGetValue(playerId, out player))
            player.SetInTeam(type, true);
    }
}
