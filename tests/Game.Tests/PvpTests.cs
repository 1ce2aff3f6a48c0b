/*
 * Xunit tests drive the PvP flow through a GameHost that boots the game against a server whose
 * state the tests seed and read back as XML. Ui assembles the lobby's UIController by filling
 * prefab fields by name: Screen and Nested do this for each screen's CostPanel fields, and the
 * screens are tagged and inactive. Each test then opens the PvP main screen, plays or reports
 * matches, and checks the static PVP_LeagueData and TeamData against the server-side XML. Lobby
 * must boot and reset PVP_LeagueData.IsInit before Ui builds the screens, and OpenPvpMain waits
 * for the leagues to load before returning.
 */
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using ru.lorroto;
using UnityEngine;
using UnityEngine.UI;
using Welradex.Controller;
using Xunit;

namespace Game.Tests
{
    public class PvpTests
    {
        /// <summary>
        /// Public and non-public instance fields, so Screen also finds private CostPanel fields.
        /// Static fields are left out.
        /// </summary>
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>The prefab, its CostPanels nested prefabs with no icons.</summary>
        static T Screen<T>(Transform parent = null) where T : Component
        {
            // Builds the component; each CostPanel field is then replaced by a fresh CostPanel
            // parented under it, with an empty itemsIcons array.
            T c = GameHost.Prefab<T>(parent);
            // Nested calls back into Screen, so a nested type's own CostPanel fields get the same
            // treatment, one level at a time.
            foreach (FieldInfo f in typeof(T).GetFields(Fields).Where(f => f.FieldType == typeof(CostPanel)))
                GameHost.Slot(Nested<CostPanel>(c, f.Name), "itemsIcons", new Sprite[0]);
            return c;
        }

        static T Nested<T>(Component owner, string field) where T : Component
        {
            // The object the field already holds is destroyed at once, not at frame end, so only
            // the replacement stays in the hierarchy.
            Object.DestroyImmediate(GameHost.Get<T>(owner, field).gameObject);
            // The replacement is parented under the owner, so it moves and deactivates with it.
            T c = Screen<T>(owner.transform);
            // The field now points at the new component, which is also the value returned.
            GameHost.Slot(owner, field, c);
            return c;
        }

        static GameObject Asset(Component c, string tag)
        {
            // The tag is what Screen() compares against, so tests look up screens by these exact
            // strings.
            c.gameObject.tag = tag;
            // Kept inactive so it stays an unshown template in the scene rather than a live
            // screen.
            c.gameObject.SetActive(false);
            return c.gameObject;
        }

        static Image[] Images(int n)
        {
            // Makes n unparented GameObjects named Image0 to Image(n-1), each with an Image, and
            // returns those Images.
            return Enumerable.Range(0, n).Select(i => new GameObject("Image" + i, typeof(Image)).GetComponent<Image>()).ToArray();
        }

        /// <summary>The lobby scene's UIController with the PvP screens, an error box and blank screens.</summary>
        static UIController Ui(int[] requiredTeamLevels)
        {
            PVP_Main main = Screen<PVP_Main>();
            // DragController is replaced with a fresh one and given a RectTransform.
            Nested<DragController>(main, "LeaguesRect").gameObject.AddComponent<RectTransform>();
            GameHost.Get<RatingsWnd>(main, "RatingWndPrefab").gameObject.SetActive(false);
            // The sprite arrays hold only nulls; just their lengths matter to the screens that
            // read them.
            GameHost.Slot(main, "divisionFlags", new Sprite[3]);
            GameHost.Slot(main, "divisionChevrones", new Sprite[4]);
            // Indexed per league; OpenPvpMain(host, 1, 5, 10) makes the second league need level
            // 5.
            main.requiredTeamLevels = requiredTeamLevels;
            PVP_AfterMatch afterMatch = Screen<PVP_AfterMatch>();
            GameHost.Slot(afterMatch, "hearts", new Image[0]);
            PVP_SessionEnd sessionEnd = Screen<PVP_SessionEnd>();
            // The session-end test reads this bar's label through GetComponentInChildren<Text>,
            // expecting "630/630".
            GameHost.At<Text>(GameHost.Get<ProgressBarExtension>(sessionEnd, "scoreProgressBar"), "Text");
            foreach (string f in new[] { "divisionChevroneImg", "divisionFlagImg" })
                GameHost.Slot(sessionEnd, f, new Image[0]);
            foreach (string f in new[] { "divisionFlags", "full_divisionFlags", "divisionChevrones" })
                GameHost.Slot(sessionEnd, f, new Sprite[4]);

            UIController ui = GameHost.Prefab<UIController>();
            ui.gameObject.tag = "UIController";
            // The required-level test reads the play button's child Text and expects "5" from it.
            new GameObject("Text", typeof(Text)).transform.SetParent(ui.RequiredLevelPrefab.transform);
            ui.RequiredLevelPrefab.SetActive(false);
            GameHost.Slot(ui, "buttonClicks", new AudioClip[0]);
            // Five templates, each tagged with the name the tests compare; the energy exchange one
            // is a bare GameObject, enough to be opened and recognised by tag.
            GameHost.Slot(ui, "screenPrefabs", new[] { Asset(main, "PVP_Main"), Asset(afterMatch, "PVP_AfterMatch"), Asset(sessionEnd, "PVP_SessionEnd"),
                Asset(GameHost.Prefab<StandartErrorScreenScript>(), "StandartErrorScreen"), Asset(new GameObject("Exchange").transform, "ExchangeEnergyShop") });
            // One frame lets the controller's startup code run before the tests call GotoScreen.
            EngineHost.RunFrame();
            return ui;
        }

        /// <summary>Boots as a fresh start (no PvP data yet) into the lobby scene.</summary>
        static UIController Lobby(GameHost host, params int[] requiredTeamLevels)
        {
            host.Boot();
            // The boot load must be finished before the lobby UI is built.
            Assert.True(GameHost.RunUntil(() => !AsyncLoader.isLoading));
            // IsInit is static and is set through reflection; clearing it makes each test start
            // with no PvP data loaded, whatever an earlier test left.
            typeof(PVP_LeagueData).GetProperty("IsInit").SetValue(null, false);
            // With no levels given, every league needs team level 1, so the play button starts
            // unlocked.
            return Ui(requiredTeamLevels.Length > 0 ? requiredTeamLevels : new[] { 1, 1, 1 });
        }

        /// <summary>Opens the PvP main screen from the lobby and waits until it shows the leagues (pvp/load).</summary>
        static PVP_Main OpenPvpMain(GameHost host, params int[] requiredTeamLevels)
        {
            UIController ui = Lobby(host, requiredTeamLevels);
            ui.GotoScreen(Screens.PVP_Main);
            PVP_Main main = ui.CurrentScreen.GetComponent<PVP_Main>();
            // Waits up to 500 for loadedBlock to hide; the result isn't checked, so a failed load
            // shows up only in the caller's later asserts.
            GameHost.RunUntil(() => !GameHost.Get<GameObject>(main, "loadedBlock").activeSelf, 500);
            return main;
        }

        static string Screen()
        {
            // Tags come from Asset, e.g. "PVP_AfterMatch".
            return UIController.GetController().CurrentScreen.tag;
        }

        /// <summary>The lobby scene loaded after a match: it opens the screen the match asked for.</summary>
        static UIController BackToLobby()
        {
            // A new UIController stands for the lobby scene being reloaded after a match.
            UIController ui = Ui(new[] { 1, 1, 1 });
            // LobbyController.LoadedScreenTag carries the screen the match asked to return to.
            ui.GotoScreen(LobbyController.LoadedScreenTag);
            return ui;
        }

        static XElement Session(GameHost host)
        {
            // This is the server-side session, which the tests set or read apart from the client's
            // PVP_LeagueData.PvpSession.
            return host.State.Pvp.Element("PvpSession");
        }

        static bool PlayMatch()
        {
            UIController.GetController().OnMatchStart();
            // True once the "Match" level is requested and loading has ended; callers assert on
            // it.
            return GameHost.RunUntil(() => EngineHost.RequestedLevel == "Match" && !AsyncLoader.isLoading);
        }

        [Fact]
        public void LoadingTheLeaguesFillsTheLeagueDataAndTheRunningSession()
        {
            using (GameHost host = new GameHost())
            {
                // League 2 with one win and one loss; current rewards are 20 of item 1 and 100 of
                // item 2.
                Session(host).ReplaceWith(XElement.Parse("<PvpSession PvpLeagueId='2' WinCount='1' LossCount='1' ScoreDiff='5'><CurrentRewards>" +
                    "<Reward ItemId='1' Count='20' /><Reward ItemId='2' Count='100' /></CurrentRewards></PvpSession>"));
                PVP_Main main = OpenPvpMain(host);
                // Division thresholds 0, 100, 300 and 600; a score of 630 falls in the last one.
                Assert.Equal(new[] { 0, 100, 300, 600 }, PVP_LeagueData.divisiones.Select(d => d.MinScore));
                Assert.Equal(new[] { 1, 2, 3 }, PVP_LeagueData.leagues.missions.Select(l => l.ID));
                Assert.Equal(4, PVP_LeagueData.shopItems.Length);
                Assert.Equal(new[] { 2, 1, 1 }, new[] { PVP_LeagueData.PvpSession.PvpLeagueId, PVP_LeagueData.PvpSession.WinCount, PVP_LeagueData.PvpSession.LossCount });
                // With current rewards of 20 and 100, the win rewards are expected at 40 and 200.
                Assert.Equal(new[] { 40, 200 }, PVP_LeagueData.PvpRewards.winItems.Select(r => r.Count));
                // A running session changes the start button's label to "Next".
                Assert.Equal("Next", GameHost.Get<Text>(main, "StartSessionBtnText").text);
                // League ids are 1, 2, 3, so the running league 2 is missions[1].
                Assert.Same(PVP_LeagueData.leagues.missions[1], LevelInfo.Current);
            }
        }

        [Fact]
        public void StartingALeagueMatchOpensASessionAndLoadsTheMatch()
        {
            using (GameHost host = new GameHost())
            {
                // The league's last session was played with hero 16 for 15; the new one with the team.
                host.State.Pvp.Element("PvpLeagues").Elements().First().Add(Enumerable.Range(1, 5).Select(i => new XElement("Hero" + i + "Id", i == 5 ? 16 : 10 + i)));
                // The fifth hero stored for the league is 16, while the team's fifth is 15.
                OpenPvpMain(host);
                Assert.True(PlayMatch());
                Assert.Equal(1, (int)Session(host).Attribute("PvpLeagueId"));
                // Item 7 is expected at 90 once the match starts.
                Assert.Equal(90, host.State.Count(7));
                // Both teams match the current team 11 to 15, not the stored 16.
                Assert.Equal(new[] { 11, 12, 13, 14, 15 }, GameController.team1.Select(p => p.ID));
                Assert.Equal(new[] { 11, 12, 13, 14, 15 }, GameController.team2.Select(p => p.ID));
            }
        }

        [Fact]
        public void ReportingAMatchAndEndingTheSessionGivesItsRewards()
        {
            using (GameHost host = new GameHost())
            {
                // In the top division (600 and up).
                host.State.Pvp.Element("PvpLeagues").Elements().First().Add(new XElement("Score", 630));
                OpenPvpMain(host);
                Assert.True(PlayMatch());
                // A 3 to 1 win with 90f as the third argument.
                TeamData.PVP_MatchEnded(3, 1, 90f);
                // Waits for both the session's win and the end of loading, so the scene change has
                // finished.
                Assert.True(GameHost.RunUntil(() => PVP_LeagueData.PvpSession.WinCount == 1 && !AsyncLoader.isLoading));
                // The win raised the league score from 630 to 640.
                Assert.Equal(640, ((PVP_LeagueData.LeagueInfo)PVP_LeagueData.leagues.missions[0]).Score);

                // Back in the lobby scene, the PvP screen goes on to the running session.
                UIController ui = BackToLobby();
                Assert.True(GameHost.RunUntil(() => Screen() == "PVP_AfterMatch"));
                PVP_AfterMatch afterMatch = ui.CurrentScreen.GetComponent<PVP_AfterMatch>();
                EngineHost.RunFrame();
                // After one win the after-match screen shows round 1, one win and the reward
                // button.
                Assert.Equal(new[] { "Round 1", "1", "Get reward" }, new[] { "roundTitle", "gerbWinText", "getRewTextBtn" }.Select(f => GameHost.Get<Text>(afterMatch, f).text));

                // Finishing moves on to the session's end screen.
                afterMatch.OnFinish();
                Assert.True(GameHost.RunUntil(() => Screen() == "PVP_SessionEnd"));
                EngineHost.RunFrame();
                Transform rewards = GameHost.Get<CostPanel>(ui.CurrentScreen.GetComponent<PVP_SessionEnd>(), "rewards").transform.GetChild(0);
                // The first child of the rewards panel shows 10 of item 1.
                Assert.Equal("10", rewards.Find("1_count").GetComponent<Text>().text);
                // The score's bar is full at the top division.
                Assert.Equal("630/630", GameHost.Get<ProgressBarExtension>(ui.CurrentScreen.GetComponent<PVP_SessionEnd>(), "scoreProgressBar").GetComponentInChildren<Text>().text);
                // Ending the session clears the league id on the client here and on the server
                // below.
                Assert.Equal(0, PVP_LeagueData.PvpSession.PvpLeagueId);
                // Item 1 comes to 110 once the end-of-session reward of 10 is paid.
                Assert.Equal(110, TeamData.items[1].Count);
                Assert.Equal(10, PVP_LeagueData.PvpRewards.endSessionRewards.Single(r => r.ItemID == 1).Count);
                Assert.Equal(0, (int)Session(host).Attribute("PvpLeagueId"));
            }
        }

        [Fact]
        public void RatingsOfALeagueListItsPlayersByScore()
        {
            using (GameHost host = new GameHost())
            {
                XElement league = host.State.Pvp.Element("PvpLeagues").Elements().First();
                // 95 is below the second division's 100, so the player is in the first division
                // with heroes 11 to 15.
                league.Add(new XElement("Score", 95), Enumerable.Range(1, 5).Select(i => new XElement("Hero" + i + "Id", 10 + i)));
                OpenPvpMain(host);
                RatingsWnd ratings = GameHost.Prefab<RatingsWnd>();
                RatingWndItem row = Nested<RatingWndItem>(ratings, "RatingItemPrefab");
                row.gameObject.AddComponent<LayoutElement>();
                GameHost.Slot(row, "Divisions", new Sprite[4]);
                // Three league toggles and three division images, each image given a child Image.
                ratings.Leagues = Enumerable.Range(0, 3).Select(i => new GameObject("League" + i, typeof(Toggle)).GetComponent<Toggle>()).ToArray();
                ratings.divisiones = Images(3);
                foreach (Image flag in ratings.divisiones)
                    Images(1)[0].transform.SetParent(flag.transform);
                ratings.divisionChevrones = new Sprite[4];
                EngineHost.RunFrame();
                // Only the first league's toggle is on and usable.
                Assert.Equal(new[] { true, false, false }, ratings.Leagues.Select(t => t.isOn && t.interactable));

                ratings.LeagueSelected(1);
                // League 1 lists four players; the player ranks second, between rivals 1 and 2.
                Assert.True(GameHost.RunUntil(() => ratings.Container.transform.childCount == 4));
                RatingWndItem[] rows = ratings.Container.GetComponentsInChildren<RatingWndItem>();
                Assert.Equal(new[] { "Rival 1", "Player", "Rival 2", "Rival 3" }, rows.Select(r => GameHost.Get<Text>(r, "PlayerNickname").text));
                Assert.Equal(new[] { false, true, false, false }, rows.Select(r => GameHost.Get<Image>(r, "CurrentPlayerSign").enabled));

                // Another league chosen before the first one's reply: the later league's list comes too.
                ratings.LeagueSelected(2);
                ratings.LeagueSelected(3);
                // League 3 was picked while league 2's list could still be loading; the list shown
                // must be league 3's rivals 7 to 9.
                Assert.True(GameHost.RunUntil(() => ratings.Container.GetComponentsInChildren<RatingWndItem>().Select(r => GameHost.Get<Text>(r, "PlayerNickname").text).SequenceEqual(new[] { "Rival 7", "Rival 8", "Rival 9" })));
            }
        }

        [Fact]
        public void PvpShopRefreshesWhenItsTimerEndsAndSellsForPvpCoins()
        {
            using (GameHost host = new GameHost())
            {
                // A refresh time of 0 makes the shop refresh as soon as it opens.
                host.State.Player.SetElementValue("PvpShopRefreshTimeLeft", 0);
                // The first item starts unavailable, so its turning available shows the refresh
                // came through.
                host.State.Pvp.Element("PvpShopItems").Elements().First().SetElementValue("IsAvailable", "false");
                OpenPvpMain(host);
                PVP_Shop shop = GameHost.Prefab<PVP_Shop>();
                // Four item buttons, each with an Image; the shop object each button's own prefab
                // made is destroyed.
                shop.items = Enumerable.Range(0, 4).Select(i => GameHost.Prefab<PVP_StorageElementButton>(shop.transform)).ToArray();
                foreach (PVP_StorageElementButton button in shop.items)
                {
                    button.gameObject.AddComponent<Image>();
                    Object.DestroyImmediate(button.shop.gameObject);
                }
                Assert.True(GameHost.RunUntil(() => PVP_LeagueData.shopItems[0].IsAvailable));
                // The refresh restarts the timer at 1440.
                Assert.Equal(1440, TeamData.PvpShopRefreshTimeLeft);

                shop.items[0].OnSelect();
                shop.BuySelected();
                // Buying the first item gives one of item 30, leaves 50 of item 1 and marks the
                // item unavailable.
                Assert.True(GameHost.RunUntil(() => TeamData.items[30].Count == 1));
                Assert.Equal(50, TeamData.items[1].Count);
                Assert.False(PVP_LeagueData.shopItems[0].IsAvailable);

                // 50 coins left, the fourth item costs 120: a message box, no purchase.
                shop.items[3].OnSelect();
                shop.BuySelected();
                Assert.Equal("StandartErrorScreen", Screen());
                Assert.Equal("Not enough PvP coins", UIController.GetController().CurrentScreen.GetComponent<StandartErrorScreenScript>().connectionLostText.text);
                // The server still holds 50, so no request went out.
                Assert.Equal(50, host.State.Count(1));

                // A failed refresh or purchase restarts no clock: the refresh stays due.
                host.Server.StopAsync().Wait();
                // 1441 minutes back is one past the 1440 timer, so the refresh is due.
                System.DateTime due = TeamData.initServerTime = System.DateTime.Now.AddMinutes(-1441);
                shop.items[0].OnSelect();
                shop.BuySelected();
                // The condition is never true; this only waits out 100 so the failed calls can
                // finish.
                GameHost.RunUntil(() => false, 100);
                // The clock base stays where the test set it.
                Assert.Equal(due, TeamData.initServerTime);
            }
        }

        [Fact]
        public void RequiredLevelLocksThePlayButtonBelowTheLeaguesTeamLevel()
        {
            using (GameHost host = new GameHost())
            {
                // The three leagues need team levels 1, 5 and 10.
                PVP_Main main = OpenPvpMain(host, 1, 5, 10);
                Button play = GameHost.Get<Button>(main, "PlayBtn");
                Assert.True(play.interactable);
                // The button's RequiredLevel starts at the first league's level, 1.
                Assert.Equal(1, play.GetComponent<RequiredLevel>().Level);

                // With x = 1 the second league is chosen; its level 5 locks the button and shows
                // "5" on it.
                main.SetCost(new Vector2(1, 0));
                Assert.False(play.interactable);
                Text shown = play.GetComponentInChildren<Text>();
                Assert.Equal("5", shown.text);
                Assert.True(shown.gameObject.activeInHierarchy);

                // Back at x = 0, level 1 unlocks the button and hides the level text.
                main.SetCost(new Vector2(0, 0));
                Assert.True(play.interactable);
                Assert.False(shown.gameObject.activeInHierarchy);
            }
        }

        [Fact]
        public void LeagueMatchStartErrorsGoToTheEnergyExchangeOrOnIntoTheRunningSession()
        {
            using (GameHost host = new GameHost())
            {
                OpenPvpMain(host);
                // A FullEnergyTimeLeft of 480 makes the match start go to the energy exchange
                // screen.
                host.State.Player.SetElementValue("FullEnergyTimeLeft", 480);
                UIController.GetController().OnMatchStart();
                Assert.True(GameHost.RunUntil(() => Screen() == "ExchangeEnergyShop"));

                // Energy refilled, and the server already runs a session (1006): the match goes on in it.
                host.State.Player.SetElementValue("FullEnergyTimeLeft", 0);
                Session(host).SetAttributeValue("PvpLeagueId", 1);
                Assert.True(PlayMatch());
                // Item 7 stays at 100 when the match continues the running session, unlike the 90
                // after starting a new one.
                Assert.Equal(100, host.State.Count(7));
            }
        }

        [Fact]
        public void ANetworkFailureLeavesTheLeaguesUnloaded()
        {
            using (GameHost host = new GameHost())
            {
                UIController ui = Lobby(host);
                // The server stops after boot, so only the PvP load fails.
                host.Server.StopAsync().Wait();
                ui.GotoScreen(Screens.PVP_Main);
                // Within 300 the league data is never marked loaded.
                Assert.False(GameHost.RunUntil(() => PVP_LeagueData.IsInit, 300));
                // The loading block stays visible over the main screen.
                Assert.True(GameHost.Get<GameObject>(ui.CurrentScreen.GetComponent<PVP_Main>(), "loadedBlock").activeSelf);
            }
        }

        [Fact]
        public void TheSessionKeepsWinsAndLossesAndEndsAtTheThirdLoss()
        {
            using (GameHost host = new GameHost())
            {
                OpenPvpMain(host);
                // Our score is 1 in every match, so the first match is a win and the next three
                // are losses.
                int[] enemyScores = { 0, 2, 2, 2 };
                for (int i = 0; i < enemyScores.Length; i++)
                {
                    Assert.True(PlayMatch());
                    TeamData.PVP_MatchEnded(1, enemyScores[i], 90f);
                    // Waits until this match is counted as a win or a loss and loading has ended.
                    Assert.True(GameHost.RunUntil(() => PVP_LeagueData.PvpSession.WinCount + PVP_LeagueData.PvpSession.LossCount == i + 1 && !AsyncLoader.isLoading));
                    BackToLobby();
                    // The lobby first shows PVP_Main, then moves to the screen the match set.
                    GameHost.RunUntil(() => Screen() != "PVP_Main");
                }
                // The third loss ended the session with what it held; the next one can start.
                Assert.Equal("PVP_SessionEnd", Screen());
                Assert.Equal(new[] { 1, 3 }, new[] { PVP_LeagueData.PvpSession.WinCount, PVP_LeagueData.PvpSession.LossCount });
                // The league score is expected at 0 after the session ended on its third loss.
                Assert.Equal(0, ((PVP_LeagueData.LeagueInfo)PVP_LeagueData.leagues.missions[0]).Score);
                Assert.Equal(110, TeamData.items[1].Count);
                // A frame lets the end screen set up before the next match starts.
                EngineHost.RunFrame();
                // The ended session doesn't block a new match from starting.
                Assert.True(PlayMatch());
            }
        }
    }
}
