/*
 * Describes one item exchange read from an XML node: an Id, a localized name and description, and
 * a source and a destination item, each given as an id with a quantity.
 */
using XControls.Xml;

public class ExchangeRate
{
    public ExchangeRate(XmlParserNode node)
    {
        // Both Localized objects must exist before RegisterName receives them.
        name = new Localized();
        desc = new Localized();
        id = node.GetInnerTextValue<int>("Id");
        GameLanguage.RegisterName(node.GetInnerTextValue("Name"), name);
        GameLanguage.RegisterName(node.GetInnerTextValue("Desc"), desc);
        this.source = new ItemInfo.ItemValue<int, int>(
            node.GetValue<int>("SourceItem","Id"), 
            node.GetValue<int>("SourceItem","Quantity"));
        this.dest = new ItemInfo.ItemValue<int, int>(
            node.GetValue<int>("DestinationItem","Id"), 
            node.GetValue<int>("DestinationItem","Quantity"));
    }
    public int id{private set; get;}
    public Localized name { private set; get; }
    public Localized desc { private set; get; }
    public ItemInfo.ItemValue<int, int> source { private set; get; }
    public ItemInfo.ItemValue<int, int> dest { private set; get; }
    /// <summary>
    /// Refreshes everything except id from a new node; the same Localized objects are unregistered
    /// first and then registered again under the new text keys.
    /// </summary>
    public void UpdateItem(XmlParserNode node)
    {
        GameLanguage.UnregisterNameAction(name);
        GameLanguage.UnregisterNameAction(desc);

        GameLanguage.RegisterName(node.GetInnerTextValue("Name"), name);
        GameLanguage.RegisterName(node.GetInnerTextValue("Desc"), desc);
        this.source = new ItemInfo.ItemValue<int, int>(
            node.GetValue<int>("SourceItem", "Id"),
            node.GetValue<int>("SourceItem", "Quantity"));
        this.dest = new ItemInfo.ItemValue<int, int>(
            node.GetValue<int>("DestinationItem", "Id"),
            node.GetValue<int>("DestinationItem", "Quantity"));        
    }
}
