/*
 * Builds one shop offer from a parsed XML node. The constructor copies the product code, discount,
 * image, id, title and remaining active time from the node. When a Rewards child exists, it also
 * fills a map from each reward's ItemId to its Count.
 */
using System.Collections.Generic;
using UnityEngine;
using XControls.Xml;


public class OfferItem
{
    public string productCode;
    public float discount;
    public string imageUrl;
    public int id;
    public string title;
    public float activeTimeLeft;
    /// <summary>
    /// Maps each reward ItemId to its Count. It stays null when the node has no Rewards child.
    /// </summary>
    public Dictionary<int, int> rewards;
    public string discountText = string.Empty;
    public string priceText = string.Empty;

    public OfferItem(XmlParserNode doc)
    {
        productCode = doc.GetValue<string> ("ProductCode");
        discount    = doc.GetValue<float> ("Discount");
        imageUrl    = doc.GetValue<string> ("ImageUrl");
        id          = doc.GetInnerTextValue<int> ("Id");
        title       = doc.GetInnerTextValue<string> ("Name");
        activeTimeLeft = doc.GetInnerTextValue<float>("ActiveTimeLeft");
        var rewardsNode = doc["Rewards"];
        if(rewardsNode != null)
        {
            if(rewards == null) rewards = new Dictionary<int, int>();
            else rewards.Clear();
            foreach(XmlParserNode node in rewardsNode)
            {
                // Dictionary.Add throws on a repeated key, so two rewards with the same ItemId
                // make the constructor fail.
                rewards.Add(node.GetValue<int>("ItemId"), node.GetValue<int>("Count"));
            }
        }
    }

    public void UpdateItem(XmlParserNode node)
    {
        Debug.Log("OfferItem UpdateItem " + node);
    }
}
