/*
 * Holds a hero pack parsed from XML: its id, release timer, skill power, two selected player ids,
 * and a localized name and description. The timer properties compare ReleaseTimeLeft with the time
 * elapsed since TeamData.initServerTime. Players filters the team's players by pack id, and
 * UpdateResponce applies partial updates.
 */
using UnityEngine;
using System;
using XControls.Xml;

public class HeroPackData
{
    public HeroPackData(XmlParserNode node)
    {
        ID = node.GetInnerTextValue<int>("Id");
        ReleaseTimeLeft = node.GetInnerTextValue<float>("ReleaseTimeLeft");
        ActiveSkillPower = node.GetInnerTextValue<int>("ActiveSkillPower");
        selectedPlayer1 = node.GetInnerTextValue<int>("SelectedPlayer1");
        selectedPlayer2 = node.GetInnerTextValue<int>("SelectedPlayer2");
        Name = new Localized();
        Desc = new Localized();
        GameLanguage.RegisterName(node.GetInnerTextValue("Name"), Name);
        GameLanguage.RegisterName(node.GetInnerTextValue("Desc"), Desc);
    }

    public int ID { get; private set; }
    public Localized Name { get; private set; }
    public Localized Desc { get; private set; }
    public float ReleaseTimeLeft { get; private set; }
    public int ActiveSkillPower { get; private set; }
    public int decOrderPower { get; set; }
    public int selectedPlayer1 { get; private set; }
    public int selectedPlayer2 { get; private set; }
    public string TimeLeftString
    {
        get
        {
            return Helper.GetShortTimeString3(Helper.GetCurrentTimeLeft(ReleaseTimeLeft), string.Empty); 
        }
    }
    public bool HasLocked
    {
        get
        {
            TimeSpan time = TimeSpan.FromMinutes(ReleaseTimeLeft);
            TimeSpan curTime = (DateTime.Now - TeamData.initServerTime);
            // Remaining seconds are clamped at zero, so the pack counts as locked only while its
            // release moment is still ahead.
            double secondsLeft = Math.Max(time.TotalSeconds - curTime.TotalSeconds, 0);
            return secondsLeft > 0; 
        }
    }

    public PlayerData[] Players
    {
        get
        {
            System.Collections.Generic.List<PlayerData> list = new System.Collections.Generic.List<PlayerData>();
            // Scans every team player on each read and returns a new array.
            foreach (var player in TeamData.players.Values)
                if (player.packID == ID)
                    list.Add(player);
            return list.ToArray();
        }
    }

    public void UpdateResponce(XmlParserNode node)
    {
        // Only the elements present in the node change anything. For the name and description, the
        // old registration of the same Localized object is removed before the new key is
        // registered.
        if (node["ReleaseTimeLeft"] != null)
            ReleaseTimeLeft = node.GetInnerTextValue<float>("ReleaseTimeLeft");

        if (node["Name"] != null)
        {
            GameLanguage.UnregisterNameAction(Name);
            GameLanguage.RegisterName(node.GetInnerTextValue("Name"),Name);
        }

        if (node["Desc"] != null)
        {
            GameLanguage.UnregisterNameAction(Desc);
            GameLanguage.RegisterName(node.GetInnerTextValue("Desc"), Desc);
        }
    }
}
