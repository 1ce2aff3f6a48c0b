/*
 * Describes a store exchange parsed from XML: a source item and quantity, a destination item and
 * quantity, a localized name and description, and an availability flag. Name and Description are
 * Localized objects registered with GameLanguage using the node's text. UpdateItem re-registers
 * them when new text arrives, and Dispose unregisters both and clears the references.
 */
using System;
using XControls.Xml;

public class StoreItem {
    public int Id { get; private set; }
    public int ExchangeRateId { get; private set; }
    public Localized Name { get; private set; }
    public Localized Description { get; private set; }

    public ItemInfo.ItemValue source { get; private set; }
    public ItemInfo.ItemValue dest { get; private set; }

    public bool IsAvailable { get; private set; }

    public StoreItem(XmlParserNode node) {
        // The objects are created before parsing, so both properties are non-null even when the
        // Name or Desc element is absent.
        Name = new Localized();
        Description = new Localized();

        if (node["Id"] != null) {
            this.Id = node.GetInnerTextValue<Int32>("Id");
        }
        if (node["ExchangeRateId"] != null) {
            this.ExchangeRateId = node.GetInnerTextValue<Int32>("ExchangeRateId");
        }
        if (node["Name"] != null) {
            GameLanguage.RegisterName( node.GetInnerTextValue("Name"),Name );
        }
        if (node["Desc"] != null) {
            GameLanguage.RegisterName( node.GetInnerTextValue("Desc"), Description);
        }
        // Unlike the other fields, source and dest have no presence check; each is built from the
        // Id and Quantity of its child element.
        source = new ItemInfo.ItemValue(node.GetValue<Int32>("SourceItem", "Id"), node.GetValue<Int32>("SourceItem", "Quantity"));
        dest = new ItemInfo.ItemValue(node.GetValue<Int32>("DestinationItem", "Id"), node.GetValue<Int32>("DestinationItem", "Quantity"));
        if (node["IsAvailable"] != null) {
            this.IsAvailable = node.GetInnerTextValue<bool>("IsAvailable");
        }

    }

    public void UpdateItem(XmlParserNode node) {
		if (node["Id"] != null) {
			this.Id = node.GetInnerTextValue<Int32>("Id");
		}
		if (node["ExchangeRateId"] != null) {
			this.ExchangeRateId = node.GetInnerTextValue<Int32>("ExchangeRateId");
		}
		if (node["Name"] != null) {
			// The existing Localized object is unregistered and then registered again with the new
			// text rather than replaced, so anything holding Name keeps the same instance.
			GameLanguage.UnregisterNameAction(this.Name);
            GameLanguage.RegisterName(node.GetInnerTextValue("Name"), Name);
		}
		if (node["Desc"] != null) {
			GameLanguage.UnregisterNameAction(this.Description);
            GameLanguage.RegisterName(node.GetInnerTextValue("Desc"), Description);
		}
		if (node["SourceItem"] != null) {
			// Updates the existing ItemValue in place instead of building a new one, as the
			// constructor does.
			this.source.UpdateValue(node.GetValue<Int32>("SourceItem", "Id"), node.GetValue<Int32>("SourceItem", "Quantity"));
		}
		if (node["DestinationItem"] != null) {
			this.dest.UpdateValue(node.GetValue<Int32>("DestinationItem", "Id"), node.GetValue<Int32>("DestinationItem", "Quantity"));
		}
		if (node["IsAvailable"] != null) {
			this.IsAvailable = node.GetInnerTextValue<bool>("IsAvailable");
		}
    }

	public void Dispose(){
		GameLanguage.UnregisterNameAction (this.Name);
		GameLanguage.UnregisterNameAction (this.Description);
		// After Dispose, Name and Description are null, so the item's text must not be read again.
		this.Name = null;
		this.Description = null;
	}
}
