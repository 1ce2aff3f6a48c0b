/*
 * Reads a chest from an XML node: id, count left and time to next, plus one item cost per child of
 * a Costs node; costs stays null when there is no Costs child.
 */
using System.Collections.Generic;
using XControls.Xml;

public class Chest {
	public int Id;
	public int CountLeft;
	public float TimeToNextLeft;
	public List<ItemInfo.ItemValue> costs;

	public Chest(XmlParserNode doc) {
		Id = doc.GetInnerTextValue<int>("Id");
		CountLeft = doc.GetValue<int>("CountLeft");
		TimeToNextLeft = doc.GetValue<float>("TimeToNextLeft");

		var costsNode = doc["Costs"];
		if(costsNode != null) {
			costs = new List<ItemInfo.ItemValue>();
			foreach(XmlParserNode node in costsNode) {
				costs.Add(new ItemInfo.ItemValue(node.GetValue<int>("ItemId"), node.GetValue<int>("BaseCost"), 0));
			}
		}
	}
}
