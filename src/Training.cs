/*
 * Holds one training session parsed from a server XML node: elapsed time, hero id and optional
 * reward counts.
 */
using System.Collections.Generic;
using UnityEngine;
using XControls.Xml;

public class Training {
    public float TimeSpent;
    public int HeroId;
    public Dictionary<int, int> Results;

    public void InitFromXML(XmlParserNode node)
    {
        TimeSpent = node.GetValue<float>("TimeSpent");
        HeroId    = node.GetInnerTextValue<int>("HeroId");

        // Results stays null when the node has no Results child; a repeated ItemId would make Add
        // throw.
        if (node["Results"] != null)
        {
            Results = new Dictionary<int, int>();
            foreach (var item in node["Results"])
            {
                Results.Add(item.GetValue<int>("ItemId"), item.GetValue<int>("Count"));
            }
        }
    }
}
