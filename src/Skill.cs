/*
 * Holds one skill's definition parsed from an XML node: id, effect type, cost values, required
 * colour and the float values M and N, with name and description bound through GameLanguage to
 * Localized objects. The constructor reads every field, while Update changes only the fields whose
 * child node is present.
 */
using UnityEngine;
using XControls.Xml;

public class Skill 
{
    /// <summary>
    /// Name and Desc hold text keys, and RegisterName binds each key to its Localized object in
    /// GameLanguage. Cost data comes from the Costs child through GetValue with Cost and BaseCost,
    /// Grow or ItemId. RequiredColourId is read as an int and cast to PlayerColor.
    /// </summary>
    public Skill(XmlParserNode node)
    {
        name = new Localized();
        desc = new Localized();

        id = node.GetInnerTextValue<int>("Id");
        effect = node.GetInnerTextValue<PlayerSkillEffect>("SkillType");
        GameLanguage.RegisterName(node.GetInnerTextValue("Name"), name);
        GameLanguage.RegisterName(node.GetInnerTextValue("Desc"), desc);
        baseCost = node["Costs"].GetValue<int>("Cost", "BaseCost");
        grow = node["Costs"].GetValue<float>("Cost", "Grow");
        cost_itemID = node["Costs"].GetValue<int>("Cost", "ItemId");
        requiredColor = (PlayerData.PlayerColor)node.GetInnerTextValue<int>("RequiredColourId");

        M = node.GetInnerTextValue<float>("M");
        N = node.GetInnerTextValue<float>("N");
    }

    public PlayerData.PlayerColor requiredColor { get; private set; }

    public PlayerSkillEffect effect { get; private set; }
    public int id { get; private set; }
    public float N { get; set; }
    public float M { get; set; }
    public Localized name { get; private set; }
    public Localized desc { get; private set; }
    public int baseCost { get; private set; }
    public float grow { get; private set; }
    public int cost_itemID { get; private set; }
    

    /// <summary>
    /// Missing children leave the current values unchanged. A new Name or Desc first unregisters
    /// the old binding, so the Localized object is not registered twice. BaseCost, Grow and itemID
    /// are looked up as direct children of the node rather than under Costs, and requiredColor is
    /// never changed here.
    /// </summary>
    public void Update(XmlParserNode node)
    {
        if (node["Id"] != null)
        {
            id = node.GetInnerTextValue<int>("Id");
        }
        
        if (node["SkillType"] != null)
        {
            effect = node.GetInnerTextValue<PlayerSkillEffect>("SkillType");
        }
        
        if (node["Name"] != null)
        {
            GameLanguage.UnregisterNameAction(name);
            GameLanguage.RegisterName(node.GetInnerTextValue("Name"), name);
        }
        
        if (node["Desc"] != null)
        {
            GameLanguage.UnregisterNameAction(desc);
            GameLanguage.RegisterName(node.GetInnerTextValue("Desc"), desc);
        }

        if (node["BaseCost"] != null)
        {
            baseCost = node.GetInnerTextValue<int>("BaseCost");
        }
        
        if (node["Grow"] != null)
        {
            grow = node.GetInnerTextValue<float>("Grow");
        }

        if (node["itemID"] != null)
        {
            cost_itemID = node.GetInnerTextValue<int>("itemID");
        }

        if(node["M"] != null)
        {
            M = node.GetInnerTextValue<float>("M");
        }

        if(node["N"] != null)
        {
            N = node.GetInnerTextValue<float>("N");
        }
    }
}
