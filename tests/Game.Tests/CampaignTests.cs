using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;
using Welradex.Controller;
using Xunit;

namespace Game.Tests
{
    /// <summary>The campaign's lobby jobs, each from its entry point against the server stand-in.</summary>
    public class CampaignTests
    {
        [Fact]
        public void MissionStartsTheMatchAndItsReportOpensTheNextMission()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                // Lobby waits for the boot's level load to end and then builds the lobby; mission
                // 3 becomes current, and item 27 cannot yet be traced to a mission.
                UIController ui = Lobby();
                Assert.Equal(3, LevelInfo.Current.ID);
                Assert.False(UIController.CanFindMission(TeamData.items[27]));

                // The event reaches each registered analytics system.
                Assert.Contains("NerdFlurry.LogEvent: campaing1_match_start", GameHost.ConsoleOf(ui.OnMatchStart));
                // The Match level is asked for asynchronously, so the test steps frames until it
                // is requested.
                Assert.True(GameHost.RunUntil(() => EngineHost.RequestedLevel == "Match"));
                Assert.Equal(TeamData.TeamPlayers().Select(p => p.ID), GameController.team1.Select(p => p.ID));
                Assert.Equal(new[] { 1004, 1005, 1006, 1007, 1008 }, GameController.team2.Select(p => p.ID));
                // This is read from the server's own state, so it checks that the start reached
                // the server and changed its count of item 7.
                Assert.Equal(94, host.State.Count(7));

                Assert.True(GameHost.RunUntil(() => !AsyncLoader.isLoading));
                // The match is not played: once its level has loaded, the result goes straight to
                // TeamData.MatchEnded, which must bring the client back to Main with the
                // after-match screen loaded.
                TeamData.MatchEnded(3, 1, false, true, 50);
                Loads("Main");
                Assert.Equal(Screens.AftermatchWnd, LobbyController.LoadedScreenTag);
                // The rewards are items 26 and 44, in that key order, and two of item 26 are now
                // held; mission 3 is passed with three stars.
                Assert.Equal(new[] { 26, 44 }, AftermatchWnd.itemsReward.Keys);
                Assert.Equal(2, TeamData.items[26].Count);
                Assert.True(TeamData.GetLevelInfo(1, 3).isPassed);
                Assert.Equal(3, TeamData.GetLevelInfo(1, 3).openedStars);

                // The reloaded lobby picks the newly opened mission, now a source of its rewards.
                Lobby().SetCurrentMission();
                Assert.Equal(4, LevelInfo.Current.ID);
                KeyValuePair<int, int>[] found = null;
                // found is filled with one pair, (1, 4), the same numbers that GetLevelInfo takes
                // for mission 4 in these tests; item 24 still has no mission.
                UIController.FindMission(TeamData.items[27], ref found);
                Assert.Equal(new[] { new KeyValuePair<int, int>(1, 4) }, found);
                Assert.False(UIController.CanFindMission(TeamData.items[24]));
            }
        }

        [Fact]
        public void AutoFightShowsItsRewardsAndReceivedNotices()
        {
            using (GameHost host = new GameHost())
            {
                // Mission 4 is opened and passed on the server before Boot, so the client signs in
                // already holding it that way.
                Mission(host, 4).SetElementValue("IsAvailable", "true");
                Mission(host, 4).SetElementValue("IsPassed", "true");
                host.Boot();
                UIController ui = Lobby();
                InformerPlate plate = Informer();
                // The plate is drained once before the fight, so the later Notices call returns
                // only what the fight queued.
                Notices(plate);
                LevelInfo.Current = TeamData.GetLevelInfo(1, 4);
                // Another forward plays: the server keeps that line-up.
                TeamData.players[15].InTeam = false;
                TeamData.players[16].InTeam = true;

                ui.OnAutoMatchStart();
                Loads("Main");
                // The server's InTeam flags now hold hero 16 in place of 15, so the changed
                // line-up went out with the auto-fight request.
                Assert.Equal(new[] { 11, 12, 13, 14, 16 }, host.State.Auth.Element("PlayerHeroes").Elements().Where(h => (bool)h.Element("InTeam")).Select(h => (int)h.Element("Id")));
                // After the fight the mission has 4 auto fights left, item 2 stands at 5120, team
                // experience at 200, and the server's count of item 7 at 92.
                Assert.Equal(4, LevelInfo.Current.AutoFightsLeft);
                Assert.Equal(5120, TeamData.items[2].Count);
                Assert.Equal(200, TeamData.TeamXP);
                Assert.Equal(92, host.State.Count(7));

                Lobby();
                // The after-match window gets the reward prefab in its itemPref field; one frame
                // lets it fill its gold and experience texts, list rewards 27 and 45 and leave the
                // replay button usable.
                AftermatchWnd wnd = GameHost.Prefab<AftermatchWnd>(null, w => GameHost.Slot(w, "itemPref", RewardItem()));
                EngineHost.RunFrame();
                Assert.Equal("+120", GameHost.Get<Text>(wnd, "goldText").text);
                Assert.Equal("+50", GameHost.Get<Text>(wnd, "teamXpText").text);
                Assert.Equal(new[] { 27, 45 }, AftermatchWnd.itemsReward.Keys);
                Assert.True(GameHost.Get<Button>(wnd, "againstButton").interactable);

                // The notices come in order: first the coins line built from the f_coins text with
                // 120, then the names of items 27 and 45.
                string coins = string.Format((string)GameLanguage.GetText("f_coins"), 120);
                Assert.Equal(new[] { coins, TeamData.items[27].name.Text, TeamData.items[45].name.Text }, Notices(plate));
            }
        }

        [Fact]
        public void TutorialStepsAndRenameReachTheServer()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Lobby();
                // Step 0 is set through the static entry, and both the server and the client must
                // hold it before the tutorial object is built.
                LobbyTutorial.s_SetStep(0);
                Assert.True(GameHost.RunUntil(() => Stepped(host, 0)));
                LobbyTutorial tutorial = GameHost.Prefab<LobbyTutorial>(null, t =>
                {
                    t.StepObjects = new[] { new GameObject("Step0"), new GameObject("Step1"), new GameObject("Step2") };
                    t.elementsInterfaces = new[] { new GameObject("QuestButton") };
                    t.nameField = new GameObject("Name", typeof(InputField)).GetComponent<InputField>();
                    t.nameField.transform.SetParent(new GameObject("NamePanel").transform);
                });
                // At step 0 only the first step object is shown, the quest button is hidden and
                // the name field starts as "Player".
                Assert.True(tutorial.StepObjects[0].activeSelf && !tutorial.StepObjects[1].activeSelf);
                Assert.False(tutorial.elementsInterfaces[0].activeSelf);
                Assert.Equal("Player", tutorial.nameField.text);

                // The instance's CompleteStep and the static TutorialController.CompleteStep each
                // move the step on by one, 0 to 1 to 2, on both sides.
                tutorial.CompleteStep();
                Assert.True(GameHost.RunUntil(() => Stepped(host, 1)));
                TutorialController.CompleteStep();
                Assert.True(GameHost.RunUntil(() => Stepped(host, 2)));

                GameObject next = new GameObject("Next");
                next.SetActive(false);
                tutorial.nameField.text = "Striker";
                // SetName sends the name typed in the field and shows next when the reply comes;
                // waiting on next.activeSelf is how the test knows the rename went through.
                tutorial.SetName(next);
                Assert.True(GameHost.RunUntil(() => next.activeSelf));
                Assert.Equal("Striker", (string)host.State.Player.Element("Nickname"));
                Assert.Equal("Striker", TeamData.UserName);

                // EndOfTutorial brings both sides to step 10000, shows the hidden interface again
                // and destroys the tutorial; the == null check uses Unity's equality, which treats
                // a destroyed object as null.
                tutorial.EndOfTutorial();
                Assert.True(GameHost.RunUntil(() => Stepped(host, 10000)));
                Assert.True(tutorial.elementsInterfaces[0].activeSelf);
                Assert.True(tutorial == null);
            }
        }

        [Fact]
        public void LanguageButtonsLoadTheTextsAndRetextRegisteredNames()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Lobby();
                GameProfileController profile = GameHost.Prefab<GameProfileController>(null, p =>
                {
                    // One ScrollRect serves as both the button parent and the grid, and the button
                    // prefab carries a LangButton with a child Text.
                    ScrollRect list = new GameObject("LangList", typeof(RectTransform), typeof(ScrollRect)).GetComponent<ScrollRect>();
                    list.transform.SetParent(p.transform);
                    GameHost.Slot(p, "langButtonParent", list);
                    GameHost.Slot(p, "langButtonGrid", list.transform);
                    GameObject button = new GameObject("LangButton", typeof(LangButton));
                    new GameObject("Text", typeof(Text)).transform.SetParent(button.transform);
                    GameHost.Slot(p, "langButtonPref", button);
                });
                EngineHost.RunFrame();

                // RU comes first so that the switch is a real change from the English the boot
                // loaded, and EN then proves the way back.
                foreach (var lang in new[] { ("RU", "Опушка леса"), ("EN", "Forest Edge") })
                {
                    LangButton button = profile.GetComponentsInChildren<LangButton>().Single(b => b.Code == lang.Item1);
                    button.OnLoadLang();
                    Assert.True(GameHost.RunUntil(() => GameLanguage.CurrentLang == lang.Item1));
                    // The current level's name follows the language, and the checkLang mark moves
                    // under the button that was pressed.
                    Assert.Equal(lang.Item2, (string)LevelInfo.Current.levelName);
                    Assert.Equal(button.transform, GameHost.Get<RectTransform>(profile, "checkLang").parent);
                }
            }
        }

        [Fact]
        public void EnergyAndPremiumLevelFollowTheServerAndShortEnergyStaysInTheLobby()
        {
            using (GameHost host = new GameHost())
            {
                host.State.Player.SetElementValue("FullEnergyTimeLeft", 490);
                host.State.Player.SetElementValue("FullSkillEnergyTimeLeft", 50);
                host.State.Item(9).SetElementValue("Quantity", 150);
                // With these values at sign-in, the client must hold 2 of item 7, 10 of item 8 and
                // premium level 3.
                host.Boot();
                Assert.Equal(2, TeamData.items[7].Count);
                Assert.Equal(10, TeamData.items[8].Count);
                Assert.Equal(3, TeamData.GetPremiumLevel().Id);

                // Too little energy as the client knows it (the server has refilled meanwhile): the
                // exchange screen opens at once and nothing is sent.
                host.State.Player.SetElementValue("FullEnergyTimeLeft", 0);
                UIController ui = Lobby();
                ui.OnMatchStart();
                Assert.Equal("ExchangeEnergyShop", ui.CurrentScreen.tag);
                ui.Back();
                LevelInfo.Current = TeamData.GetLevelInfo(1, 1);
                ui.OnAutoMatchStart();
                Assert.Equal("ExchangeEnergyShop", ui.CurrentScreen.tag);
                // With a limit of 50 frames RunUntil stays false, so no level load starts, and the
                // server still counts 100 of item 7.
                Assert.False(GameHost.RunUntil(() => AsyncLoader.isLoading, 50));
                Assert.Equal(100, host.State.Count(7));
            }
        }

        [Fact]
        public void RefusedFightsGoToTheShops()
        {
            using (GameHost host = new GameHost())
            {
                // Mission 1 has no auto fights left, so its auto fight opens the crystal shop at
                // once, with no wait for the server.
                Mission(host, 1).SetElementValue("AutoFightsLeft", 0);
                host.Boot();
                UIController ui = Lobby();
                LevelInfo.Current = TeamData.GetLevelInfo(1, 1);
                ui.OnAutoMatchStart();
                Assert.Equal("CristalShop", ui.CurrentScreen.tag);

                // The energy went elsewhere since the client last heard: the server refuses.
                host.State.Player.SetElementValue("FullEnergyTimeLeft", 490);
                LevelInfo.Current = TeamData.GetLevelInfo(1, 3);
                ui.OnMatchStart();
                // Here the request goes out and the server refuses, so the shop opens only when
                // the reply arrives; the auto fight on mission 2 below goes the same way.
                Assert.True(GameHost.RunUntil(() => ui.CurrentScreen.tag == "ExchangeEnergyShop"));
                ui.Back();
                LevelInfo.Current = TeamData.GetLevelInfo(1, 2);
                ui.OnAutoMatchStart();
                Assert.True(GameHost.RunUntil(() => ui.CurrentScreen.tag == "ExchangeEnergyShop"));
                // Neither refusal starts a load, and the last requested level is still Main.
                Assert.False(AsyncLoader.isLoading);
                Assert.Equal("Main", EngineHost.RequestedLevel);
            }
        }

        [Fact]
        public void RatePromptWaitsForTheTutorialAndADayAndSocialLinksOpen()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                // The boot stored the first launch time, and right after it the prompt stays
                // hidden.
                Assert.True(PlayerPrefs.HasKey("FirstTimeLaunch"));
                RateSystem rate = GameHost.Prefab<RateSystem>(null, r =>
                {
                    r.ui = new GameObject("Prompt");
                    r.ui.SetActive(false);
                    r.ui.transform.SetParent(r.transform);
                });
                Assert.False(rate.ui.activeSelf);

                // The first launch is moved back 25 hours, in the ToBinary form the key holds.
                // That is past a day, yet at tutorial step 5 the prompt stays hidden, and it shows
                // only at 10000.
                PlayerPrefs.SetString("FirstTimeLaunch", DateTime.Now.AddHours(-25).ToBinary().ToString());
                LobbyTutorial.s_SetStep(5);
                // Reenable takes the component through disable and enable, so it checks the prompt
                // conditions again.
                Reenable(rate);
                Assert.False(rate.ui.activeSelf);
                LobbyTutorial.s_SetStep(10000);
                Reenable(rate);
                Assert.True(rate.ui.activeSelf);

                // SendEmail opens exactly one mailto URL; after the next enable and one frame, the
                // rate object is gone.
                rate.SendEmail();
                Assert.StartsWith("mailto:feedback@game.example?subject=Player%20", EngineHost.OpenedURLs.Single());
                Reenable(rate);
                EngineHost.RunFrame();
                Assert.True(rate == null);

                // The "vk" handler opens the community link and stores socshown as 1.
                new GameObject("Social").AddComponent<SocialPopUp>().handler_buttonClick("vk");
                Assert.Equal("https://vk.com/samplegame", EngineHost.OpenedURLs.Last());
                Assert.Equal(1, PlayerPrefs.GetInt("socshown"));
            }
        }

        /// <summary>The lobby scene's controller and menu once the level has loaded; screens are blank prefabs.</summary>
        internal static UIController Lobby()
        {
            // Waits for any running level load to end before the lobby objects are made.
            Assert.True(GameHost.RunUntil(() => !AsyncLoader.isLoading));
            new GameObject("MenuInterface").tag = "MenuInterface";
            UIController lobby = GameHost.Prefab<UIController>(null, ui =>
            {
                ui.gameObject.tag = "UIController";
                ui.firstScreenTag = "Lobby";
                // There are three screen prefabs, each inactive and tagged with its own name, so
                // CurrentScreen.tag tells which screen is open; firstScreenTag picks Lobby.
                GameHost.Slot(ui, "screenPrefabs", new[] { "ExchangeEnergyShop", "CristalShop", "Lobby" }.Select(tag =>
                {
                    GameObject screen = new GameObject(tag);
                    screen.tag = tag;
                    screen.SetActive(false);
                    return screen;
                }).ToArray());
            });
            // One frame lets the new controller run its start-up before it is returned.
            EngineHost.RunFrame();
            return lobby;
        }

        /// <summary>Waits for a level load to start and end on the given level.</summary>
        static void Loads(string level)
        {
            // The load has to be seen starting and then ending; a load that both began and ended
            // before this call leaves the first wait to time out and fail.
            Assert.True(GameHost.RunUntil(() => AsyncLoader.isLoading));
            Assert.True(GameHost.RunUntil(() => !AsyncLoader.isLoading));
            Assert.Equal(level, EngineHost.RequestedLevel);
        }

        /// <summary>The notice screen kept across levels, with one plate.</summary>
        static InformerPlate Informer()
        {
            InformerScreen screen = GameHost.Prefab<InformerScreen>();
            InformerPlate plate = GameHost.Prefab<InformerPlate>(screen.transform);
            // The plate starts hidden, since Notices takes an active plate to be one showing a
            // notice.
            plate.gameObject.SetActive(false);
            GameHost.Slot(screen, "plates", new[] { plate });
            return plate;
        }

        /// <summary>Every queued notice as the plate shows it, each plate animation run to its end.</summary>
        static List<string> Notices(InformerPlate plate)
        {
            List<string> shown = new List<string>();
            // Each round waits up to 3 frames for the plate to show, reads its text and ends its
            // animation so the next notice can come. The loop stops at the first wait that times
            // out, so it gives an empty list when nothing is queued.
            while (GameHost.RunUntil(() => plate.gameObject.activeSelf, 3))
            {
                shown.Add(plate.text.text);
                plate.OnAnimationEnd();
            }
            return shown;
        }

        /// <summary>The storage item prefab that the after-match screen lists rewards with.</summary>
        static GameObject RewardItem()
        {
            GameObject item = new GameObject("Item", typeof(Image));
            item.SetActive(false);
            GameObject back = new GameObject("LevelBack");
            back.transform.SetParent(item.transform);
            new GameObject("Text", typeof(Text)).transform.SetParent(back.transform);
            return item;
        }

        static XElement Mission(GameHost host, int id)
        {
            // Single throws when the Id is missing or listed twice.
            return host.State.Auth.Element("Missions").Elements().Single(m => (int)m.Element("Id") == id);
        }

        /// <summary>The server holds the step and the client has its reply (replies carry the step too).</summary>
        static bool Stepped(GameHost host, int step)
        {
            return (int)host.State.Player.Element("TutorialStep") == step && TeamData.TutorialStep == step;
        }

        static void Reenable(Component c)
        {
            // Going inactive and then active again makes the component's disable and enable
            // handlers run once more.
            c.gameObject.SetActive(false);
            c.gameObject.SetActive(true);
        }

        [Fact]
        public void MissionOfACampaignNotYetKnownIsAddedWithItsMapPage()
        {
            using (GameHost host = new GameHost())
            {
                Mission(host, 6).SetElementValue("IsAvailable", "true");
                host.Boot();
                // The server has opened a third campaign since the sign-in: passing mission 6 opens its first mission.
                XElement next = new XElement(Mission(host, 6));
                // A copy of mission 6 becomes mission 7 of campaign 3, not yet available. It is
                // added on the server only and after Boot, so the client has never heard of that
                // campaign.
                next.SetElementValue("Id", 7);
                next.SetElementValue("CampaignId", 3);
                next.SetElementValue("IsAvailable", "false");
                Mission(host, 6).AddAfterSelf(next);
                UIController ui = Lobby();
                LevelInfo.Current = TeamData.GetLevelInfo(2, 6);
                ui.OnMatchStart();
                Assert.True(GameHost.RunUntil(() => EngineHost.RequestedLevel == "Match"));
                Assert.True(GameHost.RunUntil(() => !AsyncLoader.isLoading));
                TeamData.MatchEnded(3, 1, false, true, 50);
                Loads("Main");
                Assert.True(TeamData.GetLevelInfo(2, 6).isPassed);
                // After the match, mission 6 of campaign 2 is passed and mission 7 of campaign 3
                // is available, so the client has taken in the new mission.
                Assert.True(TeamData.GetLevelInfo(3, 7).available);

                // The new mission chosen twice: the last level stays the one before it.
                LevelInfo.Current = TeamData.GetLevelInfo(3, 7);
                LevelInfo.Current = TeamData.GetLevelInfo(3, 7);
                // The first assignment moves Last to mission 6, and the repeat of 7 leaves it
                // there instead of setting it to 7.
                Assert.Equal(6, LevelInfo.Last.ID);

                // Its map page holds a child that is neither element nor mission.
                MapGen.Init("<maps><map id=\"3\" imageId=\"map_3\" gridRow=\"0\" gridColumn=\"2\" ContractID=\"44\">"
                    + "<element type=\"element\"><coord>0;0</coord><size>1024;768</size><iconId>map_3_back</iconId></element><note />"
                    + "<element type=\"mission\" id=\"7\" order=\"1\"><coord>150;300</coord><size>96;96</size><iconId>mission_icon</iconId></element></map></maps>");
                // The page has three children (background element, note and mission) but gives
                // only two elements: the note is skipped, and the mission comes second with
                // MissionID 7.
                MapGen.MapElement[] elements = MapGen.GetMap(3, 7).Elements;
                Assert.Equal(2, elements.Length);
                Assert.Equal(7, ((MapGen.MissionInfo)elements[1]).MissionID);
            }
        }

        [Fact]
        public void MapPageShowsLevelsOpenedLaterAndTheTutorialWaitsForIt()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Lobby();
                LobbyTutorial.s_SetStep(1);
                LobbyTutorial tutorial = GameHost.Prefab<LobbyTutorial>(null, t => t.StepObjects = new[] { new GameObject("Step0"), new GameObject("Step1") });
                GetUIPos pointer = GameHost.Prefab<GetUIPos>();
                MapGenController.CurrentCompanyMap = null;
                // At tutorial step 1 the tutorial is asked for the active mission while no map
                // page exists, and three frames pass with nothing to point at.
                tutorial.GetActiveMission(pointer);
                GameHost.RunUntil(() => false, 3);

                // The page starts with mission 4 locked and a seventh mission not yet known.
                CompanyLevels page = GameHost.Prefab<CompanyLevels>(null, p => p.levels = new[] { 3, 4, 7 }.Select(id => Node(p, id)).ToArray());
                // The page has nodes for missions 3, 4 and 7; one frame after it becomes the
                // current map, the pointer's source is the first node, mission 3.
                MapGenController.CurrentCompanyMap = page;
                EngineHost.RunFrame();
                Assert.Equal(page.levels[0].transform, pointer.source_ui);
                page.UpdateMissionsInfo();
                // Updating hides node 4, which the server still holds locked, within 10 frames.
                Assert.True(GameHost.RunUntil(() => !page.levels[1].gameObject.activeSelf, 10));

                XElement fourth = Mission(host, 4);
                fourth.SetElementValue("IsAvailable", "true");
                XElement seventh = new XElement(fourth);
                seventh.SetElementValue("Id", 7);
                // Mission 4, now open on the server, and the new mission 7 reach the client as a
                // hand-made server response, with each mission's XML written on one line.
                TeamData.UpdateServerData(new XControls.Xml.XMLParser("<Response><Missions>" + fourth.ToString(SaveOptions.DisableFormatting) + seventh.ToString(SaveOptions.DisableFormatting) + "</Missions></Response>"));
                page.UpdateMissionsInfo();
                // After the next update every node is shown and every node's Button is enabled.
                Assert.True(GameHost.RunUntil(() => page.levels.All(l => l.gameObject.activeInHierarchy), 10));
                Assert.All(page.levels, l => Assert.True(l.GetComponent<Button>().enabled));
            }
        }

        [Fact]
        public void LobbyHeaderFollowsTeamExperienceAndAClosedLootCanvasHearsNoMore()
        {
            using (GameHost host = new GameHost())
            {
                // The first chest is ready, the last still counts down.
                host.State.Auth.Element("Chests").Elements().Last().SetAttributeValue("TimeToNextLeft", 100);
                host.Boot();
                UIController ui = Lobby();
                LobbyController header = GameHost.Prefab<LobbyController>(null, l =>
                {
                    foreach (string bar in new[] { "xp_progressBar", "premiumProgressBar" })
                    {
                        // Each bar named here gets a filled Image and is set into the controller's
                        // field of the same name.
                        GameHost.At<ProgressBarExtension>(l, bar).GetComponent<Image>().type = Image.Type.Filled;
                        GameHost.Slot(l, bar, GameHost.At<ProgressBarExtension>(l, bar));
                    }
                });
                ProgressBarExtension xp = GameHost.Get<ProgressBarExtension>(header, "xp_progressBar");
                EngineHost.RunFrame();
                // The first chest is ready, so the chest animation shows.
                Assert.True(GameHost.Get<GameObject>(header, "chestAnimation").activeSelf);
                // The bar stands at 50/150 after the first frames and moves to 100/150 once
                // experience 200 arrives. RunUntil compares the floats with ==, so the bar must
                // land on exactly those quotients.
                Assert.True(GameHost.RunUntil(() => xp.Progress == 50f / 150f));
                TeamData.UpdateServerData(new XControls.Xml.XMLParser("<Response><Player><Experience>200</Experience></Player></Response>"));
                Assert.True(GameHost.RunUntil(() => xp.Progress == 100f / 150f, 100));

                // A loot canvas closed while the controller lives on: a later window change leaves it alone.
                LootsCanvas loots = GameHost.Prefab<LootsCanvas>();
                // The loot canvas lives one frame and is then destroyed at once. A new PVP_Main
                // screen replaces the prefab list, and the window change must still complete and
                // show it.
                EngineHost.RunFrame();
                UnityEngine.Object.DestroyImmediate(loots.gameObject);
                GameObject pvp = new GameObject("PVP_Main") { tag = "PVP_Main" };
                pvp.SetActive(false);
                GameHost.Slot(ui, "screenPrefabs", new[] { pvp });
                ui.GotoScreen(Screens.PVP_Main);
                Assert.Equal("PVP_Main", ui.CurrentScreen.tag);
            }
        }

        [Fact]
        public void ContractStripStartsOnItsModesIconAndKeepsItsCentre()
        {
            using (GameHost host = new GameHost())
            {
                // Half of 400 holds three icons of 62 on each side of the centre.
                RectScroller strip = GameHost.Prefab<RectScroller>(null, s =>
                {
                    // Seven icons are centred on index 3; with Right activation the last, index 6,
                    // ends active three steps of 62 to the right, at (186, 0).
                    s.typeActivation = RectScroller.ActivityType.Right;
                    s.parentRect = new GameObject("Icons", typeof(RectTransform)).GetComponent<RectTransform>();
                    s.parentRect.sizeDelta = new Vector2(400, 80);
                    for (int i = 0; i < 7; i++)
                        new GameObject(i.ToString(), typeof(RectTransform)).transform.SetParent(s.parentRect);
                });
                // RunUntil with a condition that is never true simply runs 40 frames.
                GameHost.RunUntil(() => false, 40);
                Assert.Equal(6, strip.activeIndx);
                Assert.Equal(new Vector2(186, 0), strip.rects[6].anchoredPosition);

                // Each map page built sets the strip up again.
                strip.typeActivation = RectScroller.ActivityType.Center;
                // Centre activation with offset (0, 10) is set up twice, as two map pages would do
                // it; icon 2 must end at the offset itself, (0, 10), after both setups.
                strip.offset = new Vector2(0, 10);
                for (int page = 0; page < 2; page++)
                {
                    strip.CreateActivePos();
                    strip.SetActive(2);
                }
                GameHost.RunUntil(() => false, 40);
                Assert.Equal(new Vector2(0, 10), strip.rects[2].anchoredPosition);
            }
        }

        [Fact]
        public void TutorialHoleWithoutSpriteStillGetsItsMaterial()
        {
            using (GameHost host = new GameHost())
            {
                TextureHole hole = GameHost.Prefab<TextureHole>(null, h => new GameObject("Hole", typeof(Image)).transform.SetParent(h.transform));
                // The panel names its child "Hole" instead of setting holeObj.
                hole.holeObj = null;
                // holeObj is cleared after the prefab is built. One frame later it has been found
                // by the child's name, and the panel's Image has a material even though no sprite
                // was set.
                EngineHost.RunFrame();
                Assert.Equal("Hole", hole.holeObj.name);
                Assert.NotNull(hole.GetComponent<Image>().material);
            }
        }

        /// <summary>A level node as the map builds it: named by its mission, with an image and a button.</summary>
        static CompanyLevelInfo Node(CompanyLevels page, int id)
        {
            // The node is named by its mission id, carries an Image and a Button, sits under the
            // page, and gets the fixed values 1 and "map_gui_level" in SetID.
            CompanyLevelInfo node = new GameObject(id.ToString(), typeof(Image), typeof(Button)).AddComponent<CompanyLevelInfo>();
            node.transform.SetParent(page.transform);
            node.SetID(id, 1, "map_gui_level", page);
            return node;
        }
    }
}
