/*
 * One war opponent parsed from server XML: id, nickname, place, experience, icon and heroes.
 * InitFromXML reads every field and builds a new hero list. UpdateFromXml overwrites only the
 * fields that are present, but always refills the heroes, so it needs the list that InitFromXML
 * created. Power and Level are computed on every read.
 */
using System.Collections.Generic;
using UnityEngine;
using XControls.Xml;

public class WarEnemyPlayer {
    public int Id;
    public string Nickname;
    public int Place;
	public List<LevelInfo.EnemyInfo> heroes;
	public int Experience;
	public int Icon;

	/// <summary>
	/// Sums each hero's player power. Heroes with 120, 95 and 80 give 295; an empty list gives 0.
	/// </summary>
	public float Power {
		get { 
			float power = 0;
			foreach (var hero in heroes) {
				power += hero.Player.Power;
			}
			return power;
		}
	}

	public int Level {
		get { return TeamData.CalculateLevel(Experience); }
	}

	public void InitFromXML(XmlParserNode doc) {
		Id = doc.GetInnerTextValue<int>("Id");
		Nickname = doc.GetInnerTextValue<string>("Nickname");
		Place = doc.GetInnerTextValue<int>("Place");
		Experience = doc.GetInnerTextValue<int>("Experience");
		Icon = doc.GetInnerTextValue<int>("Icon");

		var playersNode = doc["WarEnemyPlayerHeroes"];
		heroes = new List<LevelInfo.EnemyInfo>();
		foreach (XmlParserNode playerNode in playersNode) {
			LevelInfo.EnemyInfo player = new LevelInfo.EnemyInfo(playerNode);
			heroes.Add(player);
		}
	}

	public void UpdateFromXml(XmlParserNode doc) {
		if (doc["Id"]!=null) {
			Id = doc.GetInnerTextValue<int>("Id");
		}
		if (doc["Nickname"]!=null) {
			Nickname = doc.GetInnerTextValue<string>("Nickname");
		}
		if (doc["Place"]!=null) {
			Place = doc.GetInnerTextValue<int>("Place");
		}
		if (doc["Experience"]!=null) {
			Experience = doc.GetInnerTextValue<int>("Experience");
		}
		if (doc["Icon"] != null) {
						Icon = doc.GetInnerTextValue<int>("Icon");
				}
		// The hero list is always cleared and refilled from this node. The scalar fields above, by
		// contrast, keep their old values when their nodes are absent.
		XmlParserNode playersNode = doc["WarEnemyPlayerHeroes"];
		heroes.Clear();

		foreach (XmlParserNode playerNode in playersNode) {
			LevelInfo.EnemyInfo player = new LevelInfo.EnemyInfo(playerNode);
			heroes.Add(player);
		}
	}
}
