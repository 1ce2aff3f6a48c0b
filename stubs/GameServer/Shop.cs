// Plain stand-in of the game's server: offers and payments, quests and chests.
using System.Xml.Linq;

namespace GameServer
{
    public partial class GameState
    {
        IEnumerable<XElement> ActiveAds => Ads.Elements().Where(ad => F(ad, "ActiveTimeLeft") > 0);

        /// <summary>
        /// The purchase tokens of the payments received, in order.
        /// </summary>
        public readonly List<string> Receipts = new List<string>();

        /// <summary>
        /// Refreshes the counters the auth reply carries: AdsInfo (active offers) and QuestsInfo
        /// (quests, and how many can be claimed).
        /// </summary>
        void UpdateInfoNodes()
        {
            var ads = ActiveAds.ToList();
            Auth.SetElementValue("AdsInfo", null);
            Auth.Add(new XElement("AdsInfo", new XElement("MinActiveTimeLeft", ads.Count == 0 ? "0" : Num(ads.Min(ad => F(ad, "ActiveTimeLeft")))), new XElement("Count", ads.Count)));
            Auth.SetElementValue("QuestsInfo", null);
            Auth.Add(QuestsInfo());
        }

        XElement QuestsInfo()
        {
            return new XElement("QuestsInfo", new XElement("NewCount", Quests.Elements().Count(q => QuestProgress(q) >= 1)), new XElement("Count", Quests.Elements().Count()));
        }

        #region Offers and payments

        XElement AdLoad(Args a)
        {
            return Reply(new XElement("Ads", ActiveAds));
        }

        /// <summary>
        /// A confirmed purchase: a product gives its crystals, an offer's product code its rewards.
        /// </summary>
        XElement BankPayment(Args a)
        {
            if (string.IsNullOrEmpty(a.Str("receipt")))
                throw new ServerError("No receipt");
            Receipts.Add(a.Str("receipt"));
            var productId = a.Str("productid");
            var product = Auth.Element("Products").Elements().FirstOrDefault(p => p.Element("ItunesProductId").Value == productId);
            if (product != null)
            {
                Add(3, I(product, "Quantity"));
                return Reply(ChangedItems(), PlayerNode());
            }
            return BuyAd(ActiveAds.FirstOrDefault(ad => (string)ad.Attribute("ProductCode") == productId));
        }

        XElement AdPayment(Args a)
        {
            if (string.IsNullOrEmpty(a.Str("transactionid")))
                throw new ServerError("No receipt");
            Receipts.Add(a.Str("transactionid"));
            return BuyAd(ActiveAds.FirstOrDefault(ad => I(ad, "Id") == a.Int("adid")));
        }

        XElement BuyAd(XElement ad)
        {
            if (ad == null)
                throw new ServerError("Unknown product");
            var rewards = Give(ad.Element("Rewards").Elements());
            ad.Remove();
            UpdateInfoNodes();
            return Reply(rewards, ChangedItems(), PlayerNode(), Auth.Element("AdsInfo"));
        }

        #endregion

        #region Quests

        /// <summary>
        /// How far the player is in a quest (1 = done), from the state where it can be seen there;
        /// other quests keep the Progress their data gives.
        /// </summary>
        float QuestProgress(XElement quest)
        {
            var heroes = Auth.Element("PlayerHeroes").Elements();
            Func<XElement, bool> owned = h => bool.Parse(h.Element("IsOwned").Value);
            switch ((string)quest.Attribute("QuestType"))
            {
                case "PassMission":
                    return bool.Parse(Mission(I(quest, "MissionId")).Element("IsPassed").Value) ? 1 : 0;
                case "GetItems":
                    return Math.Min(1f, (float)Count(I(quest, "ItemId")) / I(quest, "ItemCount"));
                case "UnlockHeroes":
                    return Math.Min(1f, (float)heroes.Count(owned) / I(quest, "ItemCount"));
                case "GatherPack":
                    var pack = heroes.Where(h => I(h, "HeroPackId") == I(quest, "HeroPackId")).ToList();
                    return (float)pack.Count(owned) / pack.Count;
                default:
                    return float.Parse((string)quest.Attribute("Progress"), System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        XElement QuestNode(XElement quest)
        {
            var node = new XElement(quest);
            node.SetAttributeValue("Progress", Num(QuestProgress(quest)));
            if ((string)quest.Attribute("QuestType") == "GetItems")
                Set(node, "GatheredCount", Count(I(quest, "ItemId")));
            return node;
        }

        XElement QuestLoad(Args a)
        {
            return Reply(new XElement("Quests", Quests.Elements().Select(QuestNode)), QuestsInfo());
        }

        /// <summary>
        /// A done quest gives its rewards and leaves the list.
        /// </summary>
        XElement QuestFinish(Args a)
        {
            var quest = ById(Quests, a.Int("questid"), "Quest not found");
            if (QuestProgress(quest) < 1)
                throw new ServerError("Quest not done");
            var rewards = Give(quest.Element("Rewards").Elements());
            quest.Remove();
            return Reply(rewards, ChangedItems(), PlayerNode(), QuestsInfo(),
                new XElement("CompletedQuests", new XElement("Quest", new XElement("Name", quest.Element("Name").Value))));
        }

        #endregion

        #region Chests

        XElement Chest(int id)
        {
            return ById(Auth.Element("Chests"), id, "Chest not found");
        }

        XElement ChestBuy(Args a)
        {
            var chest = Chest(a.Int("chestid"));
            Pay(Costs(chest.Element("Costs")).Take(1));
            return OpenChest(chest);
        }

        XElement ChestGetFree(Args a)
        {
            var chest = Chest(a.Int("chestid"));
            if (A(chest, "CountLeft") <= 0 || float.Parse(chest.Attribute("TimeToNextLeft").Value, System.Globalization.CultureInfo.InvariantCulture) > 0)
                throw new ServerError("Chest is not free");
            chest.SetAttributeValue("CountLeft", A(chest, "CountLeft") - 1);
            chest.SetAttributeValue("TimeToNextLeft", A(chest, "Cooldown"));
            return OpenChest(chest);
        }

        /// <summary>
        /// A chest gives its content: items, and heroes the player does not own yet.
        /// </summary>
        XElement OpenChest(XElement chest)
        {
            var got = new XElement("ChestRewards");
            var heroes = new XElement("PlayerHeroes");
            foreach (var r in chest.Element("Content").Elements())
            {
                int id = A(r, "EntityId"), count = A(r, "Count");
                if ((string)r.Attribute("EntityType") == "Hero")
                {
                    var hero = Hero(id);
                    if (bool.Parse(hero.Element("IsOwned").Value))
                        continue;
                    Set(hero, "IsOwned", "true");
                    Set(hero, "ContractLevel", Math.Max(1, I(hero, "ContractLevel")));
                    heroes.Add(hero);
                }
                else
                    Add(id, count);
                got.Add(new XElement(r));
            }
            return Reply(heroes.HasElements ? heroes : null, got, ChangedItems(), PlayerNode(), Auth.Element("Chests"));
        }

        #endregion
    }
}
