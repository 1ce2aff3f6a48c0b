/*
 * One war log entry parsed from server XML: id, win and defender flags, new place, nickname,
 * experience, icon and heroes. Every field is read unconditionally, and a new hero list is built
 * each time. Level is derived from experience on every read through TeamData.CalculateLevel.
 */
using System.Collections.Generic;
using UnityEngine;
using XControls.Xml;

public class WarLogMatch {
    public int Id;
    public bool IsWin;
    public bool IsDefender;
    public int NewPlace;
    public string Nickname;
    public int Experience;
    public int Icon;
    public List<LevelInfo.EnemyInfo> heroes;
    public int Level {
        get { return TeamData.CalculateLevel(Experience); }
    }

    public void InitFromXML(XmlParserNode doc) {
        Id = doc.GetInnerTextValue<int>("Id");
        IsWin = doc.GetInnerTextValue<bool>("IsWin");
        IsDefender = doc.GetInnerTextValue<bool>("IsDefender");
        NewPlace = doc.GetInnerTextValue<int>("NewPlace");
        Nickname = doc.GetInnerTextValue<string>("Nickname");
        Experience = doc.GetInnerTextValue<int>("Experience");
        Icon = doc.GetInnerTextValue<int>("Icon");

        var playersNode = doc["WarEnemyPlayerHeroes"];
        heroes = new List<LevelInfo.EnemyInfo>();
        foreach (XmlParserNode playerNode in playersNode) {
            LevelInfo.EnemyInfo player = new LevelInfo.EnemyInfo(playerNode);
            heroes.Add(player);
        }
    }
}
