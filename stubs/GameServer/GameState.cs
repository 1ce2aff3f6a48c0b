// Plain stand-in of the game's server: one player's state, read from the data files and kept as XML.
using System.Globalization;
using System.Xml.Linq;

namespace GameServer
{
    /// <summary>
    /// A request the state refuses: the client receives &lt;ErrorMessage&gt; with this text.
    /// </summary>
    public class ServerError : Exception
    {
        public ServerError(string code) : base(code) { }
    }

    /// <summary>
    /// The request's query and form fields, names in any case.
    /// </summary>
    public class Args
    {
        readonly Dictionary<string, string> values;

        public Args(Dictionary<string, string> values)
        {
            this.values = values;
        }

        public string Str(string name)
        {
            string v;
            return values.TryGetValue(name, out v) ? v : null;
        }

        public int Int(string name)
        {
            int v;
            if (!int.TryParse(Str(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out v))
                throw new ServerError("Wrong parameter " + name);
            return v;
        }

        public int[] Ids(string name)
        {
            var ids = new List<int>();
            foreach (var s in (Str(name) ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                int v;
                if (!int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v))
                    throw new ServerError("Wrong parameter " + name);
                ids.Add(v);
            }
            return ids.ToArray();
        }
    }

    public partial class GameState
    {
        public const string BuildServerUrl = "http://build-server.example/";
        /// <summary>
        /// The client's full energy (TeamData.MaxCountEnergy); one unit comes back every 5 minutes.
        /// </summary>
        public const int MaxEnergy = 100;
        const float MinutesPerEnergy = 5;

        readonly string dataDir;
        public readonly XElement Auth, Pvp, War, Mining, Training, Quests, Ads;
        readonly HashSet<string> tokens = new HashSet<string>();
        readonly Dictionary<string, Func<Args, XElement>> routes;
        readonly HashSet<int> changedItems = new HashSet<int>();
        DateTime stamp = DateTime.UtcNow;

        public GameState(string dataDir)
        {
            this.dataDir = dataDir;
            Auth = Load("auth.xml");
            Pvp = Load("pvp.xml");
            War = Load("war.xml");
            Mining = Load("mining.xml");
            Training = Load("training.xml");
            Quests = Load("quests.xml");
            Ads = Load("ads.xml");
            routes = new Dictionary<string, Func<Args, XElement>>
            {
                ["auth/login"] = Login,
                ["versions/getlatest"] = GetLatest,
                ["mission/start"] = MissionStart,
                ["mission/autowin"] = MissionAutowin,
                ["mission/finish"] = MissionFinish,
                ["tutorial/progress"] = TutorialProgress,
                ["profile/changenick"] = ChangeNick,
                ["profile/changeicon"] = ChangeIcon,
                ["hero/unlock"] = HeroUnlock,
                ["hero/colourup"] = HeroColourUp,
                ["hero/contractup"] = HeroContractUp,
                ["hero/skillup"] = HeroSkillUp,
                ["hero/wearitem"] = HeroWearItem,
                ["warehouse/applyexppot"] = ApplyExpPot,
                ["item/buy"] = ItemBuy,
                ["warehouse/sell"] = Sell,
                ["bank/change"] = BankChange,
                ["pvp/load"] = PvpLoad,
                ["pvpsession/start"] = PvpSessionStart,
                ["pvpmatch/start"] = PvpMatchStart,
                ["pvpmatch/finish"] = PvpMatchFinish,
                ["pvpsession/finish"] = PvpSessionFinish,
                ["pvp/getrates"] = PvpGetRates,
                ["pvp/getshopitems"] = PvpGetShopItems,
                ["pvp/change"] = PvpChange,
                ["ad/load"] = AdLoad,
                ["bank/androidpayment"] = BankPayment,
                ["ad/androidpayment"] = AdPayment,
                ["quest/load"] = QuestLoad,
                ["quest/finish"] = QuestFinish,
                ["chest/buy"] = ChestBuy,
                ["chest/getfree"] = ChestGetFree,
                ["mining/load"] = MiningLoad,
                ["mining/start"] = MiningStart,
                ["mining/finish"] = MiningFinish,
                ["training/load"] = TrainingLoad,
                ["training/start"] = TrainingStart,
                ["training/finish"] = TrainingFinish,
                ["war/load"] = WarLoad,
                ["war/setdefenders"] = WarSetDefenders,
                ["war/updatedefenders"] = WarSetDefenders,
                ["war/resetmatchdeley"] = WarResetMatchDelay,
                ["war/refreshenemies"] = WarRefreshEnemies,
                ["war/resetfightpurchases"] = WarResetFightPurchases,
                ["war/rating"] = WarRating,
                ["war/ratingtop"] = WarRatingTop,
                ["war/stat"] = WarStat,
                ["war/change"] = WarChange,
            };
        }

        XElement Load(string name)
        {
            return XDocument.Load(Path.Combine(dataDir, name)).Root;
        }

        /// <summary>
        /// Answers one request: the reply's text, or null for an unknown path (HTTP 404).
        /// </summary>
        public string Handle(string path, Dictionary<string, string> query)
        {
            Tick();
            changedItems.Clear();
            var args = new Args(query);
            if (path.StartsWith("localisation/") || path.StartsWith("files/"))
            {
                var file = Path.Combine(dataDir, path.Substring(0, path.IndexOf('/')), Path.GetFileName(path));
                return File.Exists(file) ? File.ReadAllText(file) : null;
            }

            XElement reply;
            Func<Args, XElement> route;
            if (path == "auth")
                reply = Authorize(args);
            else if (!routes.TryGetValue(path, out route))
                return null;
            else if (path != "auth/login" && path != "versions/getlatest" && !tokens.Contains(args.Str("token") ?? string.Empty))
                reply = Error("1");
            else
            {
                try
                {
                    reply = route(args);
                }
                catch (ServerError e)
                {
                    reply = Error(e.Message);
                }
            }
            return reply.ToString(SaveOptions.DisableFormatting);
        }

        static XElement Error(string code)
        {
            return Reply(new XElement("ErrorMessage", code));
        }

        static XElement Reply(params object[] nodes)
        {
            return new XElement("Response", nodes);
        }

        /// <summary>
        /// Moves every countdown (names ending in TimeLeft or starting with TimeToNext) and every
        /// count-up (TimeSpent) by the minutes passed since the last request.
        /// </summary>
        void Tick()
        {
            var now = DateTime.UtcNow;
            var minutes = (float)(now - stamp).TotalMinutes;
            stamp = now;
            foreach (var root in new[] { Auth, Pvp, War, Mining, Training, Quests, Ads })
            {
                foreach (var e in root.Descendants().Where(d => !d.HasElements))
                    Advance(e.Name.LocalName, () => e.Value, v => e.Value = v, minutes);
                foreach (var a in root.Descendants().Attributes())
                    Advance(a.Name.LocalName, () => a.Value, v => a.Value = v, minutes);
            }
        }

        static void Advance(string name, Func<string> get, Action<string> set, float minutes)
        {
            float v;
            if (!(name.EndsWith("TimeLeft") || name.StartsWith("TimeToNext") || name == "TimeSpent") || !float.TryParse(get(), NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                return;
            set(Num(name == "TimeSpent" ? v + minutes : Math.Max(0, v - minutes)));
        }

        static string Num(float v)
        {
            return Math.Round(v, 3).ToString(CultureInfo.InvariantCulture);
        }

        static int I(XElement e, string child)
        {
            return e.Element(child) == null ? 0 : int.Parse(e.Element(child).Value, CultureInfo.InvariantCulture);
        }

        static float F(XElement e, string child)
        {
            return e.Element(child) == null ? 0 : float.Parse(e.Element(child).Value, CultureInfo.InvariantCulture);
        }

        static int A(XElement e, string attr)
        {
            return e.Attribute(attr) == null ? 0 : int.Parse(e.Attribute(attr).Value, CultureInfo.InvariantCulture);
        }

        static void Set(XElement e, string child, object value)
        {
            e.SetElementValue(child, value is float f ? Num(f) : value);
        }

        static XElement ById(XElement list, int id, string error)
        {
            return list.Elements().FirstOrDefault(e => I(e, "Id") == id) ?? throw new ServerError(error);
        }

        static string Bool(bool b)
        {
            return b ? "true" : "false";
        }

        public XElement Player => Auth.Element("Player");

        public XElement Setting(string id)
        {
            return Auth.Element("Settings").Elements().FirstOrDefault(e => (string)e.Attribute("Id") == id);
        }

        #region Items and energy

        public XElement Item(int id)
        {
            return ById(Auth.Element("Items"), id, "Unknown item " + id);
        }

        /// <summary>
        /// What the player holds. Energy (7) and skill energy (8) are counted from their full-refill
        /// timers, as the client does.
        /// </summary>
        public int Count(int id)
        {
            if (id == 7)
                return MaxEnergy - (int)Math.Ceiling(F(Player, "FullEnergyTimeLeft") / MinutesPerEnergy);
            if (id == 8)
                return I(Player, "MaxSkillEnergy") - (int)Math.Ceiling(F(Player, "FullSkillEnergyTimeLeft") / MinutesPerEnergy);
            return I(Item(id), "Quantity");
        }

        public void Add(int id, int n)
        {
            changedItems.Add(id);
            if (id == 7 || id == 8)
            {
                var timer = id == 7 ? "FullEnergyTimeLeft" : "FullSkillEnergyTimeLeft";
                Set(Player, timer, Math.Max(0, F(Player, timer) - n * MinutesPerEnergy));
                Set(Item(id), "Quantity", Count(id));
            }
            else
                Set(Item(id), "Quantity", Count(id) + n);
        }

        /// <summary>
        /// Takes every cost, or none when one of them is short: energy short gives energyError, any
        /// other item "1004".
        /// </summary>
        void Pay(IEnumerable<(int id, int count)> costs, string energyError = "1004")
        {
            var list = costs.ToList();
            foreach (var c in list)
                if (Count(c.id) < c.count)
                    throw new ServerError(c.id == 7 ? energyError : "1004");
            foreach (var c in list)
                Add(c.id, -c.count);
        }

        static IEnumerable<(int id, int count)> Costs(XElement costs, string countAttr = "BaseCost")
        {
            return costs == null ? Enumerable.Empty<(int, int)>() : costs.Elements().Select(c => (A(c, "ItemId"), A(c, countAttr)));
        }

        /// <summary>
        /// Gives each reward (children with ItemId and Count) and returns them as a Rewards node.
        /// </summary>
        XElement Give(IEnumerable<XElement> rewards)
        {
            var node = new XElement("Rewards");
            foreach (var r in rewards)
            {
                Add(A(r, "ItemId"), A(r, "Count"));
                node.Add(new XElement("Reward", new XAttribute("ItemId", A(r, "ItemId")), new XAttribute("Count", A(r, "Count"))));
            }
            return node;
        }

        XElement ChangedItems()
        {
            return new XElement("Items", changedItems.OrderBy(id => id).Select(Item));
        }

        XElement PlayerNode()
        {
            return new XElement(Player);
        }

        #endregion

        #region Levels

        /// <summary>
        /// The level of experience xp in a table of LevelNumber/Experience rows (level 1 at 0).
        /// </summary>
        static int LevelOf(XElement table, float xp)
        {
            int level = 1;
            foreach (var row in table.Elements())
                if (I(row, "Experience") <= xp)
                    level = Math.Max(level, I(row, "LevelNumber"));
            return level;
        }

        int TeamLevel => LevelOf(Auth.Element("Levels"), I(Player, "Experience"));

        /// <summary>
        /// The premium level as the client finds it from the premium exp (item 9): the first level
        /// whose PremiumExp is not below it, else the last.
        /// </summary>
        public XElement PremiumLevel
        {
            get
            {
                var levels = Auth.Element("PremuimLevels").Elements().ToList();
                var exp = Count(9);
                return levels.FirstOrDefault(l => exp <= A(l, "PremiumExp")) ?? levels.Last();
            }
        }

        #endregion

        #region Sign-in and content

        XElement Authorize(Args a)
        {
            Set(Player, "Token", NewToken());
            Set(Item(7), "Quantity", Count(7));
            Set(Item(8), "Quantity", Count(8));
            UpdateInfoNodes();
            return new XElement(Auth);
        }

        XElement Login(Args a)
        {
            Set(Player, "Token", NewToken());
            return Reply(PlayerNode());
        }

        string NewToken()
        {
            var token = Guid.NewGuid().ToString("N");
            tokens.Add(token);
            return token;
        }

        /// <summary>
        /// The build server lists the files under Data/files.
        /// </summary>
        XElement GetLatest(Args a)
        {
            if (a.Str("app") != "gh")
                throw new ServerError("Files for the app not found");
            var files = Directory.GetFiles(Path.Combine(dataDir, "files")).OrderBy(f => f);
            return Reply(new XElement("Files", files.Select(f => new XElement("File",
                new XElement("Url", BuildServerUrl + "files/" + Path.GetFileName(f)),
                new XElement("PatchNumber", 1),
                new XElement("BundleName", Path.GetFileNameWithoutExtension(f))))));
        }

        #endregion

        #region Profile and tutorial

        XElement TutorialProgress(Args a)
        {
            Set(Player, "TutorialStep", a.Int("step"));
            return Reply(PlayerNode());
        }

        XElement ChangeNick(Args a)
        {
            var nick = (a.Str("nick") ?? string.Empty).Trim();
            if (nick.Length == 0)
                throw new ServerError("Wrong nickname");
            Set(Player, "Nickname", nick);
            return Reply(PlayerNode());
        }

        XElement ChangeIcon(Args a)
        {
            Set(Player, "Icon", a.Int("icon"));
            return Reply(PlayerNode());
        }

        #endregion
    }
}
