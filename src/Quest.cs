using System.Collections.Generic;
using XControls.Xml;

public class Quest {
    public int Id;
    public bool IsDaily;
    public float Progress;
    public QuestType QType;
    public string Name;
    public string Description;
    public float ActiveTimeLeft; //через сколько (часов) от запроса заканчивается квест
    public float FromTime;
    public float ToTime;

    public int HeroPackId; //если квест на покупку героя

    public int ItemCount;
    public int ItemId;

    public int MissionId;

    public float GatheredCount;

    public Dictionary<int, int> Rewards;
    public List<ItemInfo.ItemValue> CostsItems;

    public enum QuestType {
        Pvp,   
        AtTime,           //проиграть игру в заданный период по времени (поле FromTime, ToTime)
        WearItems,        //одеть одновременно предметы ItemId в количестве ItemCount
        PlayDifferent,    //играть игры разными командами ItemCount раз
        GatherPack,       //собрать Heropack HeroPackId целиком
        GetCoins,         //получить очки
        GetItems,         //получить предметы ItemId в количестве ItemCount
        PassMission,      //пройти миссию MissionId (true или false)
        UnlockHeroes
    }

    /// <summary>
    /// Reads the quest type, flags and fields from one server node; the Rewards list is split by
    /// item id into cost items and reward items.
    /// </summary>
    public Quest(XmlParserNode doc) {
        // Enum.Parse throws when the QuestType text matches no member, so a server name that is
        // unknown here fails the whole quest.
        QType = (QuestType)System.Enum.Parse(typeof(QuestType), doc.GetValue<string>("QuestType"));
        IsDaily = doc.GetValue<bool>("IsDaily");

        Progress = doc.GetValue<float>("Progress");

        Id = doc.GetInnerTextValue<int>("Id");
        Name = doc.GetInnerTextValue<string>("Name");
        Description = doc.GetInnerTextValue<string>("Desc");
        ActiveTimeLeft = doc.GetInnerTextValue<float>("ActiveTimeLeft");
        FromTime = doc.GetInnerTextValue<float>("FromTime");
        ToTime = doc.GetInnerTextValue<float>("ToTime");
        
        HeroPackId = doc.GetInnerTextValue<int>("HeroPackId");

        ItemCount = doc.GetInnerTextValue<int>("ItemCount");
        ItemId = doc.GetInnerTextValue<int>("ItemId");

        MissionId = doc.GetInnerTextValue<int>("MissionId");
        
        // This is read as an int and widened into the float field, so a fractional gathered count
        // cannot arrive through it.
        GatheredCount = doc.GetInnerTextValue<int>("GatheredCount");

        var rewardsNode = doc["Rewards"];
        if (rewardsNode != null) {
            foreach (XmlParserNode node in rewardsNode) {
                var itemId = node.GetValue<int>("ItemId");

                // Ids below 10 go into CostsItems and the rest into Rewards. Either collection
                // stays null when no node falls on its side.
                if (itemId < 10) {
                    if (CostsItems == null) {
                        CostsItems = new List<ItemInfo.ItemValue>();
                    }

                    CostsItems.Add(new ItemInfo.ItemValue(node.GetValue<int>("ItemId"),
                        node.GetValue<int>("Count")));
                } else {
                    if (Rewards == null) {
                        Rewards = new Dictionary<int, int>();
                    }

                    // Dictionary.Add throws on a repeated ItemId, so each reward id may appear
                    // only once among the ids of 10 and up.
                    Rewards.Add(node.GetValue<int>("ItemId"), node.GetValue<int>("Count"));
                }
            }
        }
    }
}
