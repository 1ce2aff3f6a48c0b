// Plain stand-in of the game's server: heroes, items and the storage (unlock, colour, contracts, skills, gear, xp, buy, sell, exchange).
using System.Xml.Linq;

namespace GameServer
{
    public partial class GameState
    {
        public XElement Hero(int id)
        {
            return ById(Auth.Element("PlayerHeroes"), id, "Hero not found");
        }

        XElement OwnedHero(int id)
        {
            var hero = Hero(id);
            if (!bool.Parse(hero.Element("IsOwned").Value))
                throw new ServerError("Hero not owned");
            return hero;
        }

        XElement HeroReply(XElement hero)
        {
            return Reply(new XElement("PlayerHeroes", hero), ChangedItems(), PlayerNode());
        }

        /// <summary>
        /// The contract item of the hero (type Contract with its HeroId).
        /// </summary>
        int ContractItem(XElement hero)
        {
            var item = Auth.Element("Items").Elements().FirstOrDefault(i => i.Element("ItemType").Value == "Contract" && I(i, "HeroId") == I(hero, "Id"))
                ?? throw new ServerError("No contract item");
            return I(item, "Id");
        }

        /// <summary>
        /// Contracts that take the hero from contract level `level` to the next (CSV ContractLevels).
        /// </summary>
        static int ContractsFor(XElement hero, int level)
        {
            var levels = hero.Element("ContractLevels").Value.Split(',', StringSplitOptions.RemoveEmptyEntries);
            if (level >= levels.Length)
                throw new ServerError("Max contract level");
            return int.Parse(levels[level]);
        }

        /// <summary>
        /// A hero's level may not pass the team's level: its xp stops one short of the next hero level.
        /// </summary>
        void AddHeroXp(XElement hero, int xp)
        {
            var next = Auth.Element("HeroLevels").Elements().Where(l => I(l, "LevelNumber") == TeamLevel + 1).Select(l => I(l, "Experience") - 1);
            var max = next.Any() ? next.First() : Auth.Element("HeroLevels").Elements().Max(l => I(l, "Experience"));
            var xpNow = I(hero, "Experience");
            Set(hero, "Experience", Math.Max(xpNow, Math.Min(max, xpNow + xp)));
        }

        /// <summary>
        /// The hero's set of the colour above its own: entries "itemId,equipped".
        /// </summary>
        static XElement NextSet(XElement hero)
        {
            return hero.Element("Sets")?.Elements().FirstOrDefault(s => A(s, "ColourId") == I(hero, "ColourId") + 1)
                ?? throw new ServerError("No next colour");
        }

        XElement HeroUnlock(Args a)
        {
            var hero = Hero(a.Int("heroId"));
            if (bool.Parse(hero.Element("IsOwned").Value))
                throw new ServerError("Hero already owned");
            Pay(new[] { (ContractItem(hero), ContractsFor(hero, 0)) });
            Set(hero, "IsOwned", "true");
            Set(hero, "ContractLevel", 1);
            return HeroReply(hero);
        }

        XElement HeroContractUp(Args a)
        {
            var hero = OwnedHero(a.Int("heroId"));
            Pay(new[] { (ContractItem(hero), ContractsFor(hero, I(hero, "ContractLevel"))) });
            Set(hero, "ContractLevel", I(hero, "ContractLevel") + 1);
            return HeroReply(hero);
        }

        XElement HeroColourUp(Args a)
        {
            var hero = OwnedHero(a.Int("heroId"));
            if (NextSet(hero).Value.Split(';', StringSplitOptions.RemoveEmptyEntries).Any(e => !e.EndsWith(",1")))
                throw new ServerError("Items not equipped");
            Set(hero, "ColourId", I(hero, "ColourId") + 1);
            return HeroReply(hero);
        }

        XElement HeroWearItem(Args a)
        {
            var hero = OwnedHero(a.Int("heroId"));
            var itemId = a.Int("itemId");
            var set = NextSet(hero);
            var entries = set.Value.Split(';', StringSplitOptions.RemoveEmptyEntries).ToList();
            var slot = entries.IndexOf(itemId + ",0");
            if (slot < 0)
                throw new ServerError("Item not needed");
            Pay(new[] { (itemId, 1) });
            entries[slot] = itemId + ",1";
            set.Value = string.Join(";", entries);
            return HeroReply(hero);
        }

        /// <summary>
        /// A skill rises one level, up to the hero's level, when the hero's colour allows it; it
        /// costs BaseCost + Grow * level of the skill's cost item.
        /// </summary>
        XElement HeroSkillUp(Args a)
        {
            var hero = OwnedHero(a.Int("heroId"));
            var skillId = a.Int("skillId");
            var heroSkill = hero.Element("Skills").Elements().FirstOrDefault(s => A(s, "SkillId") == skillId) ?? throw new ServerError("Skill not found");
            var skill = ById(Auth.Element("Skills"), skillId, "Skill not found");
            var level = A(heroSkill, "Level");
            if (I(skill, "RequiredColourId") > I(hero, "ColourId"))
                throw new ServerError("Colour too low");
            if (level >= LevelOf(Auth.Element("HeroLevels"), I(hero, "Experience")))
                throw new ServerError("Hero level too low");
            var cost = skill.Element("Costs").Element("Cost");
            Pay(new[] { (A(cost, "ItemId"), A(cost, "BaseCost") + (int)(float.Parse(cost.Attribute("Grow").Value, System.Globalization.CultureInfo.InvariantCulture) * level)) });
            heroSkill.SetAttributeValue("Level", level + 1);
            return HeroReply(hero);
        }

        XElement ApplyExpPot(Args a)
        {
            var hero = OwnedHero(a.Int("heroid"));
            var item = Item(a.Int("itemid"));
            if (item.Element("ItemType").Value != "Exp")
                throw new ServerError("Not an experience item");
            Pay(new[] { (I(item, "Id"), 1) });
            AddHeroXp(hero, I(item, "Exp"));
            return HeroReply(hero);
        }

        XElement ItemBuy(Args a)
        {
            var item = Item(a.Int("itemid"));
            var count = a.Int("count");
            var cost = item.Element("Costs")?.Element("Cost") ?? throw new ServerError("Item not for sale");
            Pay(new[] { (A(cost, "ItemId"), A(cost, "BaseCost") * count) });
            Add(I(item, "Id"), count);
            return Reply(ChangedItems(), PlayerNode());
        }

        XElement Sell(Args a)
        {
            var item = Item(a.Int("itemid"));
            var count = a.Int("count");
            var price = item.Element("SellPrice") ?? throw new ServerError("Item not for sale");
            if (count <= 0 || Count(I(item, "Id")) < count)
                throw new ServerError("Not enough items");
            Add(I(item, "Id"), -count);
            Add(A(price, "ItemId"), A(price, "Count") * count);
            return Reply(ChangedItems(), PlayerNode());
        }

        /// <summary>
        /// Source for destination at the rate's quantities; energy bought this way spends one of the
        /// player's energy purchases.
        /// </summary>
        XElement BankChange(Args a)
        {
            var rate = ById(Auth.Element("ExchangeRates"), a.Int("exchangerateid"), "Exchange rate not found");
            XElement source = rate.Element("SourceItem"), dest = rate.Element("DestinationItem");
            if (A(dest, "Id") == 7 && I(Player, "EnergyPurchasesLeft") <= 0)
                throw new ServerError("No energy purchases left");
            Pay(new[] { (A(source, "Id"), A(source, "Quantity")) });
            Add(A(dest, "Id"), A(dest, "Quantity"));
            if (A(dest, "Id") == 7)
                Set(Player, "EnergyPurchasesLeft", I(Player, "EnergyPurchasesLeft") - 1);
            return Reply(ChangedItems(), PlayerNode());
        }
    }
}
