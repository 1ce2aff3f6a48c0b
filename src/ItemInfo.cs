/*
 * Models one item read from XML: its type, localized texts, quantity, level requirement,
 * experience, cost and sell price, stat effects and an optional hero id. Prices and effects use
 * the nested ItemValue triples of id, count and price. UpdateItem merges later nodes into the same
 * object, changing only what each node carries. For energy items, Count is recomputed from
 * TeamData on every read and queues an InformerScreen notice when it reaches its maximum.
 */
using System;
using UnityEngine;
using XControls;
using XControls.Xml;

public class ItemInfo {
    public enum ItemType
    {
        Undefined = 0,
        Currency = 1,
        Equip = 2,
        Exp = 3,
        Contract = 4,
        Ticket = 5,
        Energy = 6
    }

    /// <summary>
    /// The int-keyed form used for costs; Item resolves ItemID in TeamData.items.
    /// </summary>
    public class ItemValue : ItemValue<int, int>
    {
        public ItemValue(int id, int c, int price = 0) : base(id,c,price) 
        {

        }

        public ItemInfo Item { get { return TeamData.items[ItemID]; } }
    }

    public class ItemValue<itemID, count>
    {
        public ItemValue(itemID id, count c, int price = 0)
        {
            Price = price;
            ItemID = id;
            Count = c;
        }

        /// <summary>
        /// Each argument left null keeps its field. id and c are unboxed to the type parameters, so
        /// they must be boxed values of exactly those types. A null int? boxes to null, which is
        /// how UpdateItem passes attributes that are absent.
        /// </summary>
        public void UpdateValue(object id, object c, int? price = null)
        {
            if (id != null)
                ItemID = (itemID)id;
            if (price != null)
                Price = price.Value;
            if (c != null)
                Count = (count)c;
        }

        public int Price { get; private set; }
        public itemID ItemID { get; private set; }
        public count Count { get; private set; }
    }



    int count;
    
    public ItemInfo(XmlParserNode node)
    {
        name = new Localized();
        description = new Localized();
        id = node.GetInnerTextValue<int>("Id");
        type = node.GetInnerTextValue<ItemType>("ItemType");
        GameLanguage.RegisterName(node.GetInnerTextValue("Name"), name);
        GameLanguage.RegisterName(node.GetInnerTextValue("Desc"), description);
        // Goes through the Count setter, which only stores the value; for energy items the next
        // read replaces it.
        Count = node.GetInnerTextValue<int>("Quantity");
        RequiredUserLvl = node.GetInnerTextValue<int>("ReqUserLvl");
        Exp = node.GetInnerTextValue<int>("Exp");
        // Built from the attributes of the SellPrice child, and of the Cost entry under Costs,
        // where BaseCost fills Count.
        if (node["SellPrice"] != null)
        sell_cost = new ItemValue(node.GetValue<int>("SellPrice", "ItemId"), node.GetValue<int>("SellPrice", "Count"), node.GetValue<int>("SellPrice", "Price"));

        if (node["Costs"] != null)
            cost = new ItemValue(node["Costs"].GetValue<int>("Cost", "ItemId"), node["Costs"].GetValue<int>("Cost", "BaseCost"), node["Costs"].GetValue<int>("Cost", "Price"));

        // A NotImplementedException is logged, not thrown, and requiredItems is null in both
        // branches.
        if (node.ChildNodes["required_items"] != null)
        {
            Debug.LogException(new NotImplementedException());
        }
        else
        {
            requiredItems = null;
        }
    

        if (node.ChildNodes["HeroId"] != null)
            playerID = node.GetInnerTextValue<int>("HeroId");


        if (node["Effects"] != null)
        {
            // The array has one slot per child; a child not named Effect is logged and leaves its
            // slot null.
            _effects = new ItemValue<PlayerStatEffect, int>[node["Effects"].ChildNodes.Count];
            for (int i = 0; i < effects.Length; ++i)
            {
                XmlParserNode effectNode = node["Effects"][i];
                if (effectNode.Name != "Effect")
                {
                    Debug.LogError("item effect is not stat: " + effectNode.Name);
                }
                else
                {
                    _effects[i] = new ItemValue<PlayerStatEffect, int>((PlayerStatEffect)effectNode.GetValue<int>("EffectId"), effectNode.GetValue<int>("Count"), effectNode.GetValue<int>("Price"));
                }
            }
        }
    }


    
    public int id { get; private set; }

    public ItemType type { get; private set; }

    public Localized name { get; private set; }

    public Localized description { get; private set; }

    public ItemValue cost
    {
        get;
        private set;
    }

    public ItemValue sell_cost
    {
        get;
        private set;
    }

    public ItemValue[] requiredItems { get; private set; }

    ItemValue<PlayerStatEffect, int>[] _effects;
    public ItemValue<PlayerStatEffect, int>[] effects
    {
        get { return _effects; }
    }

    public int Count
    {
        get
        {
            if (type == ItemType.Energy)
            {
                // oldCount is the value seen at the previous read, so a notice fires only on the
                // read that first sees a new count.
                oldCount = count;
                count = TeamData.GetEnergyTimeCount(id);
                if (oldCount != count)
                {
                    // A notice is queued only when the count reaches the energy maximum or the id
                    // 8 maximum; the first such notice for this item is skipped.
                    if ((id == (int)Currency.Energy && count == TeamData.MaxCountEnergy) ||
                        (id == 8 && count == TeamData.MaxCountSkillUpgrade))
                    {
                        if (isFirstEnergyInformer)
                            isFirstEnergyInformer = false;
                        else InformerScreen.AddInformer(InformerScreen.InformerType.SetItem, id, count);
                    }
                }
            }
            return count;
        }
        set
        {
            count = value;
        }
    }

    public PlayerData  player
    {
        get
        {
            PlayerData data;
            // TryGetValue leaves data null when no player has this playerID.
            TeamData.players.TryGetValue(playerID, out data);
            return data;    
        }
    }

    public int playerID { get; private set; }

    public int RequiredUserLvl { get; private set; }

    public int Exp { get; private set; }

    public void UpdateItem(XmlParserNode node)
    {
        // Each field changes only when its element is present; absent elements keep their values.
        if (node["Id"] != null)
            id = node.GetInnerTextValue<int>("Id");
        if (node["ItemType"] != null)
            type = node.GetInnerTextValue<ItemType>("ItemType");
        if (node["Name"] != null)
        {
            GameLanguage.UnregisterNameAction(name);
            GameLanguage.RegisterName(node.GetInnerTextValue("Name"), name);
        }
        if (node["Desc"] != null)
        {
            GameLanguage.UnregisterNameAction(description);
            GameLanguage.RegisterName(node.GetInnerTextValue("Desc"), description);
        }
        if (node["Quantity"] != null)
            Count = node.GetInnerTextValue<int>("Quantity");
        if (node["ReqUserLvl"] != null)
            RequiredUserLvl = node.GetInnerTextValue<int>("ReqUserLvl");
        if (node["Exp"] != null)
            Exp = node.GetInnerTextValue<int>("Exp");
        if (node.ChildNodes["required_items"] != null)
        {
            Debug.LogException(new NotImplementedException());
        }
        if (node["Effects"] != null)
        {
            // The array is created empty on the first update; effects not seen before are appended.
            if (effects == null)
                _effects = new ItemValue<PlayerStatEffect, int>[0];
            for (int i = 0; i < node["Effects"].ChildNodes.Count; ++i)
            {
                XmlParserNode effectNode = node["Effects"][i];
                if (effectNode.Name != "Effect")
                {
                    Debug.LogError("item effect is not stat: " + effectNode.Name);
                }
                else
                {
                    PlayerStatEffect effectId = (PlayerStatEffect)effectNode.GetValue<int>("EffectId");
                    // Effects are matched by EffectId. An unknown effect is appended with all
                    // three attributes; a known one updates only the Count and Price attributes
                    // present and keeps its id.
                    ItemValue<PlayerStatEffect, int> existingEffect = Array.Find(effects, val=>val.ItemID == effectId);
                    if (existingEffect == null)
                    {
                        // Array.Resize replaces _effects with a copy one element longer, so arrays
                        // returned by effects earlier do not see the new effect.
                        Array.Resize(ref _effects, effects.Length + 1);
                        effects[effects.Length - 1] = new ItemValue<PlayerStatEffect, int>((PlayerStatEffect)effectNode.GetValue<int>("EffectId"), effectNode.GetValue<int>("Count"), effectNode.GetValue<int>("Price"));
                    }
                    else
                    {
                        int? effectCount = null;
                        if (effectNode.Attributes["Count"] != null)
                            effectCount = effectNode.GetValue<int>("Count");
                        int? effectPrice = null;
                        if (effectNode.Attributes["Price"] != null)
                            effectPrice = effectNode.GetValue<int>("Price");

                        existingEffect.UpdateValue(null, effectCount, effectPrice);
                    }
                }
            }
        }
        if (node["SellPrice"] != null)
        {
            // The first SellPrice creates the value from all its attributes; later ones update
            // only the attributes present.
            if (sell_cost == null)
                sell_cost = new ItemValue(node.GetValue<int>("SellPrice", "ItemId"), node.GetValue<int>("SellPrice", "Count"), node.GetValue<int>("SellPrice", "Price"));
            else
            {
                XmlParserNode sellPrice = node["SellPrice"];
                int? itemID = null;
                if (sellPrice.Attributes["ItemId"] != null)
                    itemID = sellPrice.GetValue<int>("ItemId");
                int? itemCount = null;
                if (sellPrice.Attributes["Count"] != null)
                    itemCount = sellPrice.GetValue<int>("Count");
                int? price = null;
                if (sellPrice.Attributes["Price"] != null)
                    price = sellPrice.GetValue<int>("Price");

                sell_cost.UpdateValue(itemID, itemCount, price);

            }
        }
    }
    /// <summary>
    /// Starts true, so the first max-count notice of this item is swallowed.
    /// </summary>
    bool isFirstEnergyInformer = true;
    int oldCount;
}
