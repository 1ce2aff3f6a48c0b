/*
 * Holds one campaign: its id and epic flag, read from an XML node or given directly, and the
 * missions added to it. AddMission links each level back to this campaign, and levels are found by
 * ID or by progress state. The static Current holds the campaign shared across the game.
 */
using UnityEngine;
using System;
using XControls.Xml;

[Serializable]
public class CampaignInfo
{
    public CampaignInfo(XmlParserNode node)
    {
        id = node.GetInnerTextValue<int>("Id");
        IsEpic = node.GetInnerTextValue<bool>("IsEpic");
    }

    /// <summary>
    /// A campaign known only by its id, from one of its missions.
    /// </summary>
    public CampaignInfo(int id)
    {
        this.id = id;
    }

    static CampaignInfo _current;
    public static int lastCompainghId;

    public int id { get; private set; }
    public bool IsEpic { get; private set; }
    public LevelInfo[] missions { get; private set; }

    public static CampaignInfo Current
    {
        get
        {
            return _current;
        }

        set
        {
            _current = value;
            Debug.LogWarning("SET CURRENT COMPANY: " + (_current != null ? _current.id.ToString() : "NULL"));
        }
    }

    public LevelInfo this[int id]
    {
        // Array.Find returns the first mission with a matching ID, or null, and throws
        // ArgumentNullException while no mission has been added.
        get { return Array.Find(missions, val => val.ID == id); }
    }

    public void AddMission(LevelInfo level)
    {
        if (missions == null)
            missions = new LevelInfo[0];
        // Each call rebuilds the array with one more element, and a level already in the array is
        // not checked for.
        var list = new System.Collections.Generic.List<LevelInfo>(missions);
        level.SetCampaign(this);
        list.Add(level);
        missions = list.ToArray();
    }

    public LevelInfo GetLevelByID(int id)
    {
        return Array.Find(missions, val => val.ID == id);
    }

    public LevelInfo GetLastAvailibleLevel()
    {
        // Returns the first mission in insertion order that is available and not yet passed, or
        // null when there is none.
        foreach (var mission in missions)
        {
            if (mission.available && !mission.isPassed)
                return mission;
        }
        return null;
    }

}
