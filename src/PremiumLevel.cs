/*
 * Holds one premium level read from an XML node. The constructor copies the id, name, description,
 * level, premium exp, war-fight count and training count, and ToString formats most of them into
 * one line.
 */
using XControls.Xml;


public class PremiumLevel
{
    public int Id;
    public string Name = string.Empty;
    public string Desc = string.Empty;
    public int Level;
    public int PremiumExp;
    public int WarFightCount;
    public int TrainingCount;

    public PremiumLevel(XmlParserNode doc)
    {
        Id = doc.GetInnerTextValue<int>("Id");
        Name = doc.GetInnerTextValue<string>("Name");
        Desc = doc.GetInnerTextValue<string>("Desc");
        Level = doc.GetValue<int>("Level");
        PremiumExp = doc.GetValue<int>("PremiumExp");
        WarFightCount = doc.GetValue<int>("WarFightCount");
        TrainingCount = doc.GetValue<int>("TrainingCount");
    }

    public override string ToString ()
    {
        return "[PremiumLevel Id:" + Id + ", Name:" + Name + ", Desc:" + Desc + ", Level:" + Level + ", PremiumExp:" + PremiumExp + " ]";
    }
}
