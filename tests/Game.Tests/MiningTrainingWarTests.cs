/*
 * Drives the mining, training and war screens end to end inside a GameHost. Each test boots the
 * host, installs a UIController with the screen prefabs it needs, builds a lobby from prefabs,
 * then runs frames with GameHost.RunUntil until the lobby's requests have been answered. Between
 * steps the tests edit the XML in host.State (time left, place, fights left, quantities) or move
 * TeamData.initServerTime, then check both the lobby's widgets and TeamData's item counts and
 * teams. UIController.sreensList, TeamData.WarData and TrainingLobby.SelectedPlayer are static, so
 * tests reset or add to them by hand before building a lobby.
 */
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Mining, training and the war lobby, rating, log and shop against the server stand-in.</summary>
    public class MiningTrainingWarTests
    {
        /// <summary>The scene's UIController with these screen prefabs (each inactive and tagged with its screen name).</summary>
        static void Ui(params GameObject[] screens)
        {
            // When no controller exists yet, one is made from its prefab, tagged and advanced one
            // frame before its screen list is replaced.
            UIController ui = UIController.GetController();
            if (ui == null)
            {
                ui = GameHost.Prefab<UIController>();
                ui.gameObject.tag = "UIController";
                EngineHost.RunFrame();
            }
            // The private screenPrefabs field is overwritten by reflection, so calling Ui() with
            // no arguments stores an empty array and drops any screens registered earlier.
            typeof(UIController).GetField("screenPrefabs", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ui, screens);
        }

        static GameObject Screen(Component c, string tag)
        {
            // A null component gives a bare GameObject named after the tag, which is enough for
            // screens the tests only open and check by tag. Every screen starts inactive so that
            // only the controller shows it.
            GameObject go = c == null ? new GameObject(tag) : c.gameObject;
            go.SetActive(false);
            go.tag = tag;
            return go;
        }

        static PlayerCardInfoSetting Card(Transform parent, PlayerData.PlayerType type = PlayerData.PlayerType.Forward)
        {
            // Each card gets a Button on its icon so a test can tap it through onClick, as the
            // training test does with hero 16.
            PlayerCardInfoSetting card = GameHost.Prefab<PlayerCardInfoSetting>(parent, c => c.PlayerTypeCell = type);
            card.Icon.gameObject.AddComponent<Button>();
            return card;
        }

        static ToolTip Tip()
        {
            // Builds a bare ToolTip on a new UI object, used as the tooltip for the training and
            // war lobbies.
            return new GameObject("ToolTip", typeof(RectTransform), typeof(ToolTip)).GetComponent<ToolTip>();
        }

        static int Count(int item)
        {
            // Reads one item id's count from TeamData.items, so tests compare it before and after
            // a reward or purchase.
            return TeamData.items[item].Count;
        }

        static int[] Team(TeamType type)
        {
            // Hero ids in the order TeamData returns them; tests compare exact arrays, so the
            // order matters.
            return TeamData.TeamPlayers(type).Select(p => p.ID).ToArray();
        }

        #region Mining

        static MiningLobby Mining()
        {
            // Five miner cards and two start buttons are built inside the lobby's prefab callback.
            // StartButtons[0] has MId 1 and StartButtons[1] has MId 2, and each button points back
            // at the lobby. The finish popup starts hidden so tests can wait for it to appear.
            MiningLobby lobby = GameHost.Prefab<MiningLobby>(null, l =>
            {
                l.Miners = Enumerable.Range(0, 5).Select(i => Card(l.transform)).ToArray();
                l.StartButtons = new[] { 1, 2 }.Select(id => GameHost.Prefab<MiningStartButton>(l.transform, b => { b.MLobby = l; b.MId = id; })).ToArray();
                l.MinigFinishPopUp = GameHost.Prefab<MiningFinish>(l.transform, f => f.mLobby = l).gameObject;
                l.MinigFinishPopUp.SetActive(false);
            });
            // Hidden after creation, so the early-stop test can see the first click switch it on.
            lobby.ConfirmPopUp.SetActive(false);
            return lobby;
        }

        XElement MiningSession(GameHost host)
        {
            // The session element whose MiningId and TimeLeft attributes the tests read and
            // overwrite.
            return host.State.Mining.Element("MiningSession");
        }

        [Fact]
        public void MiningLoadsStartsACaveAndCollectsWhenItEnds()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Ui();
                MiningLobby lobby = Mining();
                // The second button's label being filled in is the sign that the caves have
                // loaded.
                Assert.True(GameHost.RunUntil(() => !string.IsNullOrEmpty(lobby.StartButtons[1].ButtonText.text)));
                Assert.Equal(new[] { 1, 2, 3 }, lobby.Model.Caves.Keys.OrderBy(k => k));
                Assert.Equal(new[] { 11, 12, 13, 14, 15 }, Team(TeamType.Mining));
                Assert.True(lobby.StartButtons[0].selfButton.interactable);
                // Mine 2 cannot be started at the boot-time premium level, and its PremiumText
                // shows the level it needs.
                Assert.False(lobby.StartButtons[1].selfButton.interactable); // premium level 1 needed
                Assert.Equal("1", lobby.StartButtons[1].PremiumText.text);

                // Starting mine 1 hides the start panel and writes MiningId "1" into the session.
                // The time left compares as 60 minutes when rounded to zero decimal places.
                lobby.StartButtons[0].handlerClick();
                Assert.True(GameHost.RunUntil(() => !lobby.StartButtonPanel.activeSelf));
                Assert.Equal("1", (string)MiningSession(host).Attribute("MiningId"));
                Assert.Equal(60, Helper.GetCurrentTimeLeft(lobby.Model.TimeLeft).TotalMinutes, 0);

                // the hour passes: six iterations of gold 20, crystals 1 ...
                MiningSession(host).SetAttributeValue("TimeLeft", 0);
                // The session's TimeLeft is zeroed and the client clock is moved 61 minutes, past
                // the 60-minute run.
                TeamData.initServerTime = TeamData.initServerTime.AddMinutes(-61);
                // Item 2 is the gold counted before collection.
                int gold = Count(2);
                Assert.True(GameHost.RunUntil(() => lobby.MinigFinishPopUp.activeSelf));
                EngineHost.RunFrame();
                // Six iterations of 20 gold gives 6 × 20 = 120, added to the count and shown on
                // the finish popup.
                Assert.Equal(gold + 120, Count(2));
                Assert.Equal("120", lobby.MinigFinishPopUp.GetComponent<MiningFinish>().Reward_2_text.text);
            }
        }

        [Fact]
        public void MiningTimerCountsFromTheReplyAndAReshownScreenAndAnEarlyStopShowTheirOwnState()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Ui();
                MiningLobby lobby = Mining();
                Assert.True(GameHost.RunUntil(() => !string.IsNullOrEmpty(lobby.StartButtons[1].ButtonText.text)));
                // The clock is moved 30 minutes before starting, yet the timer still reads 60,
                // because it counts from the start reply.
                TeamData.initServerTime = TeamData.initServerTime.AddMinutes(-30); // half an hour on the screen
                lobby.StartButtonClicked(1);
                Assert.True(GameHost.RunUntil(() => !lobby.StartButtonPanel.activeSelf));
                Assert.Equal(60, Helper.GetCurrentTimeLeft(lobby.Model.TimeLeft).TotalMinutes, 0);

                // all done, collected; the screen is hidden and shown again
                MiningSession(host).SetAttributeValue("TimeLeft", 0);
                TeamData.initServerTime = TeamData.initServerTime.AddMinutes(-61);
                Assert.True(GameHost.RunUntil(() => lobby.MinigFinishPopUp.activeSelf));
                EngineHost.RunFrame();
                // Closing the popup and toggling the lobby off and on makes it reload. The test
                // waits for the loader to hide before clicking start again.
                lobby.handler_miningFinishClose();
                lobby.gameObject.SetActive(false);
                lobby.gameObject.SetActive(true);
                Assert.True(GameHost.RunUntil(() => !lobby.LoadingCanvas.activeSelf));
                lobby.StartButtonClicked(1);
                Assert.True(GameHost.RunUntil(() => !lobby.StartButtonPanel.activeSelf));

                // stopped early: the first click asks, the second collects what is done (nothing yet)
                lobby.handler_getButtonClicked();
                Assert.True(lobby.ConfirmPopUp.activeSelf);
                // The second click collects at once. No time has passed, so the reward is "0" and
                // MiningId resets to "0".
                lobby.handler_getButtonClicked();
                Assert.True(GameHost.RunUntil(() => lobby.MinigFinishPopUp.activeSelf));
                EngineHost.RunFrame();
                Assert.Equal("0", lobby.MinigFinishPopUp.GetComponent<MiningFinish>().Reward_2_text.text);
                Assert.Equal("0", (string)MiningSession(host).Attribute("MiningId"));
            }
        }

        #endregion

        #region Training

        static TrainingLobby Training()
        {
            // The slot prefab gets an empty AnimationCurve on its progress bar and a
            // GreenPremiumCircleScript on each tooltip button before the lobby copies it into its
            // renderers.
            TrainingRenderer slot = GameHost.Prefab<TrainingRenderer>();
            GameHost.Fill(slot.ProgressBar).Curve = new AnimationCurve();
            slot.ToolTipButton1.AddComponent<GreenPremiumCircleScript>();
            slot.ToolTipButton2.AddComponent<GreenPremiumCircleScript>();
            TrainingLobby lobby = GameHost.Prefab<TrainingLobby>(null, l => { l.TrainingRendererPrefab = slot; l.ToolTipItem = Tip(); });
            // Registers the lobby as the screen currently open in the static list.
            UIController.sreensList.Add(lobby.gameObject); // the training screen is open
            return lobby;
        }

        [Fact]
        public void TrainingStartsTheHeroChosenInTheSelectionScreenAndFinishesWithItsResults()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Ui();
                // A one-card pack prefab and an empty sprite array for the selection window, which
                // is registered under the tag "TrainigPlayerSelectScreen".
                PackInfoScreenLight pack = GameHost.Prefab<PackInfoScreenLight>(null, p => p.cards = new[] { Card(p.transform) });
                TrainingSelectionWindow select = GameHost.Prefab<TrainingSelectionWindow>(null, w => { w.PlayerPacksPrefab = pack; w.packsImgBtns = new Sprite[0]; });
                Ui(Screen(select, "TrainigPlayerSelectScreen"));
                TrainingLobby lobby = Training();
                // Trainings stays null until the lobby's first reply arrives.
                Assert.True(GameHost.RunUntil(() => lobby.Model.Trainings != null));

                // Slot 1 needs a higher premium level, so tapping it opens nothing and the lobby
                // stays the only listed screen.
                lobby.Renderers[1].handler_iconClick(); // a slot above the premium level
                Assert.Single(UIController.sreensList);
                lobby.Renderers[0].handler_iconClick();
                TrainingSelectionWindow shown = UIController.GetController().CurrentScreen.GetComponent<TrainingSelectionWindow>();
                PlayerCardInfoSetting card = null;
                // Hero cards are built after the window opens, so the test waits until the card
                // named "16" exists, capturing it in the closure.
                Assert.True(GameHost.RunUntil(() => (card = shown.GetComponentsInChildren<PlayerCardInfoSetting>().FirstOrDefault(c => c.name == "16")) != null));
                card.Icon.GetComponent<Button>().onClick.Invoke();
                // Tapping the card stores that same TeamData player as the static selection and
                // enables the slot's finish button.
                Assert.Same(TeamData.players[16], TrainingLobby.SelectedPlayer);
                Assert.True(lobby.Renderers[0].FinishButton.interactable);

                // The first get-button click starts the training. The server state then holds
                // exactly one session, for hero 16.
                lobby.Renderers[0].handler_getButtonClick();
                Assert.True(GameHost.RunUntil(() => lobby.Renderers[0].TrainigInstance != null));
                XElement session = host.State.Training.Element("TrainingSessions").Elements().Single();
                Assert.Equal("16", session.Element("HeroId").Value);

                // two hours later: 2 x 60 xp and 2 contracts
                session.SetAttributeValue("TimeSpent", 120);
                // TimeSpent 120 stands for two hours: 2 × 60 = 120 xp and 2 of the hero's contract
                // item.
                float xp = TeamData.players[16].XP;
                int contract = TeamData.players[16].ContractItem.id, contracts = Count(contract);
                // A second click on the same button finishes the training. The wait requires both
                // the cleared instance and the hidden loader before the results are read.
                lobby.Renderers[0].handler_getButtonClick();
                Assert.True(GameHost.RunUntil(() => lobby.Renderers[0].TrainigInstance == null && !lobby.LoadingCanvas.activeSelf));
                Assert.Equal(xp + 120, TeamData.players[16].XP);
                Assert.Equal(contracts + 2, Count(contract));
            }
        }

        #endregion

        #region War

        static WarLobby War()
        {
            // The enemy card prefab becomes WarEnemyPrefab. The five defender cards are assigned
            // after the lobby is created rather than in its callback.
            EnemyCard enemy = GameHost.Prefab<EnemyCard>();
            GameHost.Fill(enemy.PlayerIconComponent);
            WarLobby lobby = GameHost.Prefab<WarLobby>(null, l => { l.WarEnemyPrefab = enemy.gameObject; l.PlayersTooltip = Tip(); });
            lobby.DefendersList = Enumerable.Range(0, 5).Select(i => Card(lobby.transform)).ToArray();
            UIController.sreensList.Add(lobby.gameObject); // the war screen is open
            return lobby;
        }

        XElement WarPlayer(GameHost host)
        {
            return host.State.War.Element("WarPlayer");
        }

        int[] Enemies()
        {
            return TeamData.WarData.WarEnemyes.Keys.ToArray();
        }

        [Fact]
        public void WarLobbySetsDefendersThenLoadsRefreshesEnemiesResetsTheWaitAndBuysFights()
        {
            using (GameHost host = new GameHost())
            {
                // State changes are made before Boot so the client loads them.
                host.State.Add(9, 500); // premium level 2: 7 fights a day
                host.Boot();
                Ui();
                // A fresh WarModel makes the lobby take its first-visit path, which sets the war
                // defenders and starts the war.
                TeamData.WarData = new WarModel(); // a new run of the game: the first visit
                WarLobby lobby = War();
                Assert.True(GameHost.RunUntil(() => TeamData.WarData.WarStarted && lobby.PlaceText.text == "11"));
                Assert.Equal(new[] { 11, 12, 13, 14, 15 }, Team(TeamType.WarDefender));
                // Enemies are the three places just above the player: place 11 gives 10, 9, 8,
                // with one card under EnemiesBack for each.
                Assert.Equal(new[] { 10, 9, 8 }, Enemies());
                Assert.Equal(3, lobby.EnemiesBack.childCount);

                // Place 9 is written to the server state, and the lobby is rebuilt with a cleared
                // screen list. The new lobby shows 9 and the three places above it: 8, 7, 6.
                WarPlayer(host).SetElementValue("Place", 9);
                UnityEngine.Object.Destroy(lobby.gameObject);
                UIController.sreensList.Clear();
                lobby = War();
                Assert.True(GameHost.RunUntil(() => lobby.PlaceText.text == "9"));
                Assert.Equal(new[] { 8, 7, 6 }, Enemies());

                // A refresh moves to the next three places down, from 8, 7, 6 to 5, 4, 3.
                lobby.handler_refreshEnemyesButton();
                Assert.True(GameHost.RunUntil(() => Enemies().Contains(5)));
                Assert.Equal(new[] { 5, 4, 3 }, Enemies());

                // after a fight: half an hour to wait, paid away with 10 crystals
                WarPlayer(host).SetElementValue("TimeToNextFightLeft", 30);
                // The refresh picks up the 30-minute wait and shows the reset button.
                lobby.handler_refreshEnemyesButton();
                Assert.True(GameHost.RunUntil(() => lobby.ResetButton.activeSelf));
                int crystals = Count(3);
                // Resetting costs 10 crystals (item 3) and zeroes the wait on the server.
                lobby.handler_resetButton();
                Assert.True(GameHost.RunUntil(() => !lobby.ResetButton.activeSelf));
                Assert.Equal(crystals - 10, Count(3));
                Assert.Equal("0", WarPlayer(host).Element("TimeToNextFightLeft").Value);

                // no fights left today: more bought with 20 crystals
                WarPlayer(host).SetElementValue("TodayFightsLeft", 0);
                // With no fights left the refresh shows the buy button. Buying restores 7 of 7
                // fights for 20 more crystals, 10 + 20 = 30 in total, leaving 2 purchases.
                lobby.handler_refreshEnemyesButton();
                Assert.True(GameHost.RunUntil(() => lobby.BuyAttemptsButton.activeSelf));
                lobby.handler_buyAttemptsButton();
                Assert.True(GameHost.RunUntil(() => TeamData.WarData.TodayFightsLeft == 7));
                Assert.EndsWith("7/7 </color>", lobby.WarsRemain.text);
                Assert.Equal(crystals - 30, Count(3));
                Assert.Equal(2, TeamData.WarData.FightPurchasesLeft);
            }
        }

        static PrematchWnd2 Prematch()
        {
            // Each prematch place gets an empty star array and an Icon child with an Image. The
            // pack gets five cards: a goalkeeper, two defenders and two forwards.
            PrematchWnd2 editor = GameHost.Prefab<PrematchWnd2>();
            foreach (TeamPlayerPrematch_2 place in editor.GetComponentsInChildren<TeamPlayerPrematch_2>())
            {
                GameHost.Fill(place).stars = new Image[0];
                new GameObject("Icon", typeof(Image)).transform.SetParent(place.transform);
            }
            PackInfoScreen pack = GameHost.Fill(editor.GetComponentInChildren<PackInfoScreen>());
            pack.cards = new[] { PlayerData.PlayerType.Goalkeeper, PlayerData.PlayerType.Defender, PlayerData.PlayerType.Defender, PlayerData.PlayerType.Forward, PlayerData.PlayerType.Forward }
                .Select(t => Card(pack.transform, t)).ToArray();
            return editor;
        }

        static void Toggle(int hero)
        {
            GameObject screen = UIController.GetController().CurrentScreen;
            // Toggles the hero's card on the current screen. First throws if the card is absent,
            // so callers wait for the card before toggling.
            screen.GetComponentsInChildren<PlayerCardInfoSetting>().First(c => c.name == hero.ToString()).ToggleCheck();
        }

        [Fact]
        public void WarDefendersEditedInPrematch2ReachTheServerAndARefusedTeamLeavesTheLobbyWorking()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                // The Prematch2 editor is the only registered screen, opened by the lobby's
                // settings button.
                Ui(Screen(Prematch(), "Prematch2"));
                TeamData.WarData = new WarModel();
                WarLobby lobby = War();
                Assert.True(GameHost.RunUntil(() => TeamData.WarData.WarStarted && !lobby.LoadingCanvas.activeSelf));

                lobby.handler_settingsButton();
                // The editor fills its cards after opening, so the test waits until hero 16 is
                // present.
                Assert.True(GameHost.RunUntil(() => UIController.GetController().CurrentScreen.GetComponentsInChildren<PlayerCardInfoSetting>().Any(c => c.name == "16")));
                // Swapping 15 for 16 and going back closes the editor and sends the war defenders.
                // The test waits until the fifth defender on the server is 16.
                Toggle(15);
                Toggle(16);
                UIController.GetController().Back();
                Assert.True(GameHost.RunUntil(() => WarPlayer(host).Element("DefHero5Id").Value == "16" && !lobby.LoadingCanvas.activeSelf));
                // Only the war team changes; the regular team keeps 15.
                Assert.Equal(new[] { 11, 12, 13, 14, 16 }, Team(TeamType.WarDefender));
                Assert.Equal(new[] { 11, 12, 13, 14, 15 }, Team(TeamType.Regular));
                Assert.Equal(TeamType.Regular, PrematchWnd2.teamType); // the editor closed

                // four defenders: the server refuses, the lobby goes on
                lobby.handler_settingsButton();
                Assert.True(GameHost.RunUntil(() => UIController.GetController().CurrentScreen.GetComponentsInChildren<PlayerCardInfoSetting>().Any(c => c.name == "16")));
                // Dropping 16 leaves four defenders. The server answers "error", and the stored
                // fifth defender stays 16.
                Toggle(16);
                UIController.GetController().Back();
                Assert.True(GameHost.RunUntil(() => lobby.loadingText.text == "error"));
                // The refresh still works: after place 11's first three enemies (10, 9, 8), the
                // next list includes 7.
                lobby.handler_refreshEnemyesButton();
                Assert.True(GameHost.RunUntil(() => Enemies().Contains(7)));
                Assert.Equal("16", WarPlayer(host).Element("DefHero5Id").Value);
            }
        }

        [Fact]
        public void WarWithTooFewCrystalsGoesToTheCrystalShopAndSendsNothing()
        {
            using (GameHost host = new GameHost())
            {
                // Only 5 crystals, fewer than the 10 a reset costs and the 20 extra fights cost.
                host.State.Item(3).SetElementValue("Quantity", 5);
                host.Boot();
                Ui(Screen(null, "CristalShop"));
                TeamData.WarData = new WarModel();
                // Set after Boot but before the lobby is built, so the lobby's first load sees the
                // wait and shows the reset button.
                WarPlayer(host).SetElementValue("TimeToNextFightLeft", 30);
                WarLobby lobby = War();
                Assert.True(GameHost.RunUntil(() => lobby.ResetButton.activeSelf && !lobby.LoadingCanvas.activeSelf));

                // With too few crystals the reset opens the crystal shop screen straight away.
                // Going back leaves the loader hidden.
                lobby.handler_resetButton();
                Assert.Equal("CristalShop", UIController.GetController().CurrentScreen.tag);
                UIController.GetController().Back();
                Assert.False(lobby.LoadingCanvas.activeSelf);

                WarPlayer(host).SetElementValue("TodayFightsLeft", 0);
                lobby.handler_refreshEnemyesButton();
                Assert.True(GameHost.RunUntil(() => lobby.BuyAttemptsButton.activeSelf));
                lobby.handler_buyAttemptsButton();
                Assert.Equal("CristalShop", UIController.GetController().CurrentScreen.tag);
                // Runs frames with a condition that never holds, up to the given limit, so any
                // request sent would have changed the quantity by now.
                GameHost.RunUntil(() => false, 30); // a request would be answered by now
                Assert.Equal("5", host.State.Item(3).Element("Quantity").Value);
            }
        }

        #endregion

        #region War rating, log and shop

        [Fact]
        public void WarRatingTopLogAndShopShowTheServersListsAndBuyWithWarCoins()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Ui();
                // The rating row prefab gets five footballer cards and a filled player icon. The
                // window gets a Scroller object with a ScrollRect.
                WarRateItemRenderer rate = GameHost.Prefab<WarRateItemRenderer>(null, r => r.Footballers = Enumerable.Range(0, 5).Select(i => Card(r.transform)).ToArray());
                GameHost.Fill(rate.playerIcon);
                WarRatingWindow rating = GameHost.Prefab<WarRatingWindow>(null, w => { w.RateItemPrefab = rate.gameObject; w.ScrollerObject = new GameObject("Scroller", typeof(ScrollRect)); });
                // The first view lists places 6 to 11, with the player's own row last and marked.
                Assert.True(GameHost.RunUntil(() => rating.GridObject.childCount == 6)); // places 6 to 11, the player last
                Assert.True(rating.GridObject.GetComponentsInChildren<WarRateItemRenderer>().Last().PlayerMarker.activeSelf);
                // The toggle switches to the top list, whose first row is place 1, ten rows in
                // all.
                rating.handler_toggleButton();
                Assert.True(GameHost.RunUntil(() => rating.GridObject.childCount == 10));
                Assert.Equal("1", rating.GridObject.GetComponentsInChildren<WarRateItemRenderer>().First().PlaceText.text);

                // A log row prefab built the same way as the rating row, with five cards and a
                // filled icon.
                WarStatRenderer row = GameHost.Prefab<WarStatRenderer>(null, r => r.Footballers = Enumerable.Range(0, 5).Select(i => Card(r.transform)).ToArray());
                GameHost.Fill(row.playerIcon);
                WarStatWindow log = GameHost.Prefab<WarStatWindow>(null, w => w.WarStatRendererPrefab = row.gameObject);
                // The log shows two matches, newest name first. The second row's down arrow marks
                // a lost defence.
                Assert.True(GameHost.RunUntil(() => log.ScrollGrid.childCount == 2));
                WarStatRenderer[] rows = log.ScrollGrid.GetComponentsInChildren<WarStatRenderer>();
                Assert.Equal(new[] { "Juliet", "India" }, rows.Select(r => r.PlayerName.text));
                Assert.True(rows[1].DownArrow.activeSelf); // a lost defence
                // Showing the log again reloads it without duplicating rows.
                log.gameObject.SetActive(false);
                log.gameObject.SetActive(true); // shown again: each match once
                Assert.True(GameHost.RunUntil(() => !log.LoadingCanvas.activeSelf));
                Assert.Equal(2, log.ScrollGrid.childCount);

                // the shop (its items come with the lobby): item 33 for 30 of the 50 war coins
                TeamData.WarData = new WarModel();
                War();
                Assert.True(GameHost.RunUntil(() => TeamData.WarData.WarStarted));
                // One item renderer with a Button and a hidden info window. Tapping the item opens
                // the window.
                WarStore store = GameHost.Prefab<WarStore>(null, s =>
                {
                    s.Items = new[] { GameHost.Prefab<WarStoreItemRenderer>(s.transform) };
                    s.Items[0].gameObject.AddComponent<Button>();
                    s.ItemInfoWindow = GameHost.Prefab<StoreItemInfoWindow>(s.transform);
                    s.ItemInfoWindow.gameObject.SetActive(false);
                });
                Assert.Equal("30", store.Items[0].Price.text);
                // Item 10 holds the war coins and item 33 the shirt.
                int coins = Count(10), shirts = Count(33);
                store.Items[0].GetComponent<Button>().onClick.Invoke();
                Assert.True(store.ItemInfoWindow.gameObject.activeSelf);
                // Buying spends the 30-coin price and adds one shirt, after which the item's
                // button is disabled.
                store.ItemInfoWindow.handler_buyClick();
                Assert.True(GameHost.RunUntil(() => Count(10) == coins - 30));
                Assert.Equal(shirts + 1, Count(33));
                // Sold: no longer buyable.
                Assert.False(store.Items[0].GetComponent<Button>().interactable);
            }
        }

        #endregion

        [Fact]
        public void WarLobbyThatCannotReachTheServerShowsTheErrorAndHidesItsLoader()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Ui();
                // The server is stopped before any lobby loads, so every request fails to connect.
                host.Server.StopAsync().Wait();
                // Both values of WarStarted are tried, so each of the lobby's load paths must show
                // "connecterror" and hide its loader.
                foreach (bool started in new[] { false, true })
                {
                    TeamData.WarData = new WarModel { WarStarted = started };
                    WarLobby lobby = War();
                    Assert.True(GameHost.RunUntil(() => lobby.loadingText.text == "connecterror"));
                    Assert.True(GameHost.RunUntil(() => !lobby.LoadingCanvas.activeSelf));
                }
            }
        }

        [Fact]
        public void MiningStartsNoMineLeftFromAnEarlierTripToTheEditor()
        {
            using (GameHost host = new GameHost())
            {
                // A single "0" id leaves the mining team empty.
                host.State.Mining.Element("MiningPlayer").SetElementValue("DefaultMiningHeroIds", "0"); // no miners yet
                host.Boot();
                Ui(Screen(Prematch(), "Prematch2"));
                MiningLobby lobby = Mining();
                // The mining screen is registered as open so that the editor can be pushed on top
                // of it.
                UIController.sreensList.Add(lobby.gameObject); // the mining screen is open
                Assert.True(GameHost.RunUntil(() => !lobby.LoadingCanvas.activeSelf && lobby.Model.Caves.Count == 3));

                // a mine chosen with no team: the editor, left with one hero
                lobby.StartButtonClicked(1);
                Assert.True(GameHost.RunUntil(() => UIController.GetController().CurrentScreen.GetComponentsInChildren<PlayerCardInfoSetting>().Any(c => c.name == "11")));
                Toggle(11);
                UIController.GetController().Back();
                GameHost.RunUntil(() => false, 30);

                // later the team is filled through the edit button: no mine starts
                lobby.handler_editButton();
                Assert.True(GameHost.RunUntil(() => UIController.GetController().CurrentScreen.GetComponentsInChildren<PlayerCardInfoSetting>().Any(c => c.name == "15")));
                foreach (int hero in new[] { 12, 13, 14, 15 })
                    Toggle(hero);
                UIController.GetController().Back();
                GameHost.RunUntil(() => false, 30);
                // After going back, the mining team has five heroes, yet MiningId is still "0" and
                // the start panel is shown: the earlier choice of mine 1 did not start a session.
                Assert.Equal(5, TeamData.TeamPlayers(TeamType.Mining).Length);
                Assert.Equal("0", (string)MiningSession(host).Attribute("MiningId"));
                Assert.True(lobby.StartButtonPanel.activeSelf);
            }
        }
    }
}
