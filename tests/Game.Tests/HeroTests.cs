/*
 * Drives the hero, storage, exchange-shop and player-profile screens end to end against the
 * in-process server that GameHost starts, with a fresh host in each test. A test edits host.State
 * where it needs other starting data, then boots, builds the lobby with Ui and builds the screen
 * through helpers. The helpers call GameHost.Prefab and then use GameHost.At to add the child
 * objects that the screen finds by path, because Fill does not recurse into the components it
 * creates. The test then calls a handler as a button would and uses RunUntil to run frames until
 * the reply shows in TeamData, before it checks texts, buttons and the server's own state. Screens
 * built under the inactive Assets holder stay asleep while their slots are set, and they wake only
 * when a helper moves them to the root.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Heroes, storage, exchange and the player's profile: each screen's handler against the server stand-in.
    /// </summary>
    public class HeroTests
    {
        /// <summary>
        /// Hero 17 starts locked. Setting it up from the card unlocks it on the server's reply, and
        /// the card then hides its contract block and shows an unlock screen made from its prefab
        /// slot.
        /// </summary>
        [Fact]
        public void CardUnlocksHeroWithEnoughContracts()
        {
            // Dispose resets the engine, stops the server and deletes the data folder even when an
            // assertion throws, so the next test starts from nothing.
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Ui();
                // Prefab gives each empty slot of the card a blank child, so the texts and blocks
                // it writes to exist without a real prefab.
                PlayerCardInfoSetting card = GameHost.Prefab<PlayerCardInfoSetting>();
                // Fill would have left a blank object in this slot. An UnlockScreen kept asleep
                // under Assets replaces it, so the object the card creates carries that component
                // and the "(Clone)" name looked up at the end.
                GameHost.Slot(card, "unlockHeroPref", GameHost.Prefab<UnlockScreen>(GameHost.Assets()).gameObject);
                card.SetParam(null, 17, false, null);
                Assert.Equal("10/10", GameHost.Get<Text>(card, "lockedBlockContractText").text);

                // The unlock goes through the server, so the checks wait for the reply rather than
                // following the call at once.
                card.SetupSelectedPlayer();
                // RunUntil gives up after 2000 frames and returns false, so a reply that never
                // comes fails the assertion instead of hanging the run.
                Assert.True(GameHost.RunUntil(() => TeamData.players[17].IsAvailable));
                Assert.Equal(1, TeamData.players[17].ContractLevel);
                Assert.Equal(0, TeamData.items[47].Count);
                Assert.False(GameHost.Get<GameObject>(card, "ContractBlock").activeSelf);
                // GameObject.Find returns only active objects, so this also shows that the clone
                // is on screen and that its card field points back at the card that opened it.
                Assert.Equal(card, GameObject.Find("UnlockScreen(Clone)").GetComponent<UnlockScreen>().card);
            }
        }

        /// <summary>
        /// Hero 11's first set is rewritten before boot. Opening the profile, with no button
        /// pressed, raises the colour to green_1, and the server then stores ColourId "2".
        /// </summary>
        [Fact]
        public void ProfileRaisesColourOnceTheNextSetIsOn()
        {
            using (GameHost host = new GameHost())
            {
                host.State.Hero(11).Element("Sets").Elements().First().Value = "24,1;25,1;26,1;27,1;28,1;29,1";
                host.Boot();
                Ui();
                // The profile opens on the default Portrait tab, and no handler is called, so the
                // rise comes from the screen waking.
                PlayerProfileController profile = Profile(11);
                Assert.True(GameHost.RunUntil(() => TeamData.players[11].CurrentColor == PlayerData.PlayerColor.green_1));
                Assert.Equal("2", host.State.Hero(11).Element("ColourId").Value);
                Assert.Equal(GameLanguage.GetText("green_1"), GameHost.Get<Text>(profile, "playerTypeName").text);
            }
        }

        /// <summary>
        /// Raises hero 11's contract level to 2 from the profile. The contract window shows row 0's
        /// bonus as +1 before the raise and +1.1 after it.
        /// </summary>
        [Fact]
        public void ProfileRaisesContractLevel()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Ui();
                PlayerProfileController profile = Profile(11, PlayerProfileController.CurrentPlayerInfo.Params);
                // Fill made this slot a blank child that carries a PlayerProfileContractUp.
                PlayerProfileContractUp window = GameHost.Get<PlayerProfileContractUp>(profile, "ContractUp");
                // Builds eight rows, Lines/0 to Lines/7, each with Desc, Value and Bonus texts.
                // ToArray runs the Select at once, so the rows exist and an array reaches the
                // slot.
                GameHost.Slot(window, "playerInfoLines", Enumerable.Range(0, 8).Select(i => { Texts(window, "Lines/" + i + "/", "Desc", "Value", "Bonus"); return window.transform.Find("Lines/" + i); }).ToArray());
                // This opens the ContractUp window as well as sending the request. The wait is for
                // the new level in TeamData.
                profile.UpgradeContracts();
                Assert.True(GameHost.RunUntil(() => TeamData.players[11].ContractLevel == 2));
                Assert.True(window.gameObject.activeSelf);
                Assert.Equal("+1.1", profile.transform.Find("playerInfoLinesGrid/0/Bonus").GetComponent<Text>().text);
                // The window's animation shows the bonus before the contract, then after it.
                window.ShowOldParams();
                Assert.Equal("+1", window.transform.Find("Lines/0/Bonus").GetComponent<Text>().text);
                window.ShowNewParams();
                Assert.Equal("+1.1", window.transform.Find("Lines/0/Bonus").GetComponent<Text>().text);
            }
        }

        /// <summary>
        /// With 3 skill energy, raising skill 5 of hero 11 to level 2 costs 2 and leaves 1. That is
        /// less than the next cost of 3, so the cost text turns red and the button turns off.
        /// </summary>
        [Fact]
        public void SkillPlateRaisesSkillUpToTheHeroLevel()
        {
            using (GameHost host = new GameHost())
            {
                // 3 skill energy: the upgrade for 2 leaves less than the next cost.
                host.State.Player.SetElementValue("FullSkillEnergyTimeLeft", 85);
                host.Boot();
                Ui();
                PlayerProfileController profile = Profile(11, PlayerProfileController.CurrentPlayerInfo.Skills);
                // This is the second plate. The wait below shows that it drives skill 5.
                SkillPlate plate = GameHost.Get<SkillPlate[]>(profile, "plates")[1];
                Assert.True(GameHost.Get<Button>(plate, "upgBtn").interactable);
                plate.UpgradeSkill();
                Assert.True(GameHost.RunUntil(() => TeamData.players[11].playerSkills[5].level == 2));
                // 3 − 2 = 1 left of item 8.
                Assert.Equal(1, TeamData.items[8].Count);
                Assert.Equal("2", GameHost.Get<Text>(plate, "SkillLevelText").text);
                // The cost viewer redraws the short cost from the current skill.
                EngineHost.RunFrame();
                // The next cost is 3, which is more than the 1 left, hence the red text and the
                // disabled button below.
                Assert.Equal("3", GameHost.Get<Text>(plate, "costText").text);
                Assert.Equal(Color.red, GameHost.Get<Text>(plate, "costText").color);
                Assert.False(GameHost.Get<Button>(plate, "upgBtn").interactable);
            }
        }

        /// <summary>
        /// A team screen that is shown, hidden and shown again lists packs 2 and 3 once each, and
        /// every starting hero's pack is among them.
        /// </summary>
        [Fact]
        public void TeamScreenShowsEachPackOnceWithTheStartingHeroes()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Ui();
                // The pack block prefab sleeps under Assets. Its three images are added by path,
                // because Fill covers only slots.
                PackInfoScreen block = GameHost.Prefab<PackInfoScreen>(GameHost.Assets());
                foreach (string image in new[] { "Left_Part/CharacterCard_def_plr1", "Left_Part/CharacterCard_def_plr2", "Button/Image" })
                    GameHost.At<Image>(block, image);
                // The setup runs while the object is inactive and before Fill and Awake. Fill
                // skips slots that already hold an object, so these two keep the values given
                // here.
                TeamCarddLoader team = GameHost.Prefab<TeamCarddLoader>(null, t =>
                {
                    GameHost.Slot(t, "PlayerPacksPrefab", block);
                    GameHost.Slot(t, "scroller", GameHost.At<DragController>(t, "scroller"));
                });
                // Shown again on the way back from a hero's profile.
                team.gameObject.SetActive(false);
                // OnDisable and OnEnable run again here. Blocks added a second time would show up
                // as extra entries in the array below.
                team.gameObject.SetActive(true);
                // Collects the PackID of each block, in child order.
                int[] shown = GameHost.Get<Transform>(team, "parentBlocks").GetComponentsInChildren<PackInfoScreen>().Select(b => b.PackID).ToArray();
                Assert.Equal(new[] { 2, 3 }, shown);
                Assert.All(TeamData.TeamPlayers(), p => Assert.Contains(p.packID, shown));
            }
        }

        /// <summary>
        /// The item window equips hero 12's first green_1 item. After the reply the window closes
        /// and the first slot loses its empty image.
        /// </summary>
        [Fact]
        public void ItemWindowEquipsItemOnHero()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Ui();
                PlayerProfileController profile = Profile(12);
                // EquipItem opens the item window on its try-equip panel, and that panel's button
                // starts out interactable.
                profile.EquipItem(1);
                PlayerProfileItemInfoWnd wnd = GameHost.Get<Transform>(profile, "ItemInfoWnd").GetComponent<PlayerProfileItemInfoWnd>();
                Assert.True(wnd.transform.Find("Panel_TryEquip/EquipBtn").GetComponent<Button>().interactable);
                wnd.OnEquipItem();
                Assert.True(GameHost.RunUntil(() => TeamData.players[12].levelUpgReqItems[PlayerData.PlayerColor.green_1].itemsID[0].equiped));
                Assert.False(wnd.gameObject.activeSelf);
                Assert.False(GameHost.Get<Image[]>(profile, "slots")[0].transform.Find("EmptyImg").gameObject.activeSelf);
            }
        }

        /// <summary>
        /// Uses the second book (item 37, as Profile wires it) with none in storage. The first tap
        /// buys one and the second applies it. Item 3 falls from 200 to 190, and hero 12 goes from
        /// 150 to 299 XP with level label "2".
        /// </summary>
        [Fact]
        public void XpBookBuysABookThenGivesItsExperience()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Ui();
                PlayerProfileController profile = Profile(12, PlayerProfileController.CurrentPlayerInfo.XPBooks);
                PlayerXPBook book = GameHost.Get<PlayerXPBook[]>(profile, "XPBooks")[1];
                book.ApplyXP();
                // Buying comes first: the count becomes 1, and item 3 drops by 10 from the 200
                // that the server holds at the start.
                Assert.True(GameHost.RunUntil(() => TeamData.items[37].Count == 1));
                Assert.Equal(190, TeamData.items[3].Count);
                Assert.Equal("1", book.BooksCount.text);

                book.ApplyXP();
                Assert.True(GameHost.RunUntil(() => TeamData.items[37].Count == 0));
                // 299 is one below the 300 shown in the card's "150 / 300".
                // XpBooksStopAtTheTeamLevel starts hero 12 at 299 and finds its level locked.
                Assert.Equal(299, TeamData.players[12].XP);
                Assert.Equal("2", GameHost.Get<Text>(profile, "level_lbl").text);
            }
        }

        /// <summary>
        /// Picking item 36 in storage makes the hero card apply that book. One of three is spent,
        /// and hero 12 goes from 150 to 200 XP.
        /// </summary>
        [Fact]
        public void CardGivesExperienceOfTheBookPickedInStorage()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Ui();
                // Storage() wakes the screen, but its Start needs a frame, so the test waits for a
                // selected item before making its own pick.
                StorageController storage = Storage();
                GameHost.RunUntil(() => StorageController.SelectedItem != null);
                storage.SetSelectedItem(TeamData.items[36]);
                PlayerCardInfoSetting card = GameHost.Prefab<PlayerCardInfoSetting>();
                // These are paths, not slots, so Fill does not make them.
                Texts(card, "", "XPText", "ProgressInfo/Text");
                // Filled is the Image type whose fill amount changes what is drawn.
                GameHost.At<ProgressBarExtension>(card, "ProgressInfo/ProgressBar/Progress").GetComponent<Image>().type = Image.Type.Filled;
                card.SetParam(null, 12, true, null);
                Assert.Equal("150 / 300", card.transform.Find("XPText").GetComponent<Text>().text);

                // No item is passed: the card uses the book picked in storage.
                card.ApplyXP();
                // 3 − 1 = 2 books left; 150 + 50 = 200 XP.
                Assert.True(GameHost.RunUntil(() => TeamData.items[36].Count == 2));
                Assert.Equal(200, TeamData.players[12].XP);
                Assert.Equal("200 / 300", card.transform.Find("XPText").GetComponent<Text>().text);
            }
        }

        /// <summary>
        /// Sells one of item 28 for 50. Its count falls to 1, item 2 rises from 5000 to 5050, and
        /// the sell button stays on.
        /// </summary>
        [Fact]
        public void StorageSellsTheSelectedItem()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Ui();
                StorageController storage = Storage();
                GameHost.RunUntil(() => StorageController.SelectedItem != null);
                Transform grid = GameHost.Get<Transform>(storage, "grid");
                // Finds the grid cell for item 28. First throws if the storage listed none, which
                // fails the test.
                StorageElementButton cell = Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i).GetComponent<StorageElementButton>()).First(b => b.ItemID == 28);
                cell.OnSelect();
                // Selecting the cell shows its sell price, 50, which is the amount item 2 grows by
                // below.
                Assert.Equal("50", GameHost.Get<Text>(storage, "itemCost").text);

                storage.SellItem();
                Assert.True(GameHost.RunUntil(() => TeamData.items[28].Count == 1));
                Assert.Equal(5050, TeamData.items[2].Count);
                Assert.True(GameHost.Get<Button>(storage, "itemSellBtn").interactable);
            }
        }

        /// <summary>
        /// Each of the three exchange screens buys once. The results show as item 2 reaching 6000,
        /// then two energy purchases left with item 7 at 100, then item 8 at 20 with item 3 at 175.
        /// </summary>
        [Fact]
        public void ShopsExchangeCrystalsForGoldEnergyAndSkillEnergy()
        {
            using (GameHost host = new GameHost())
            {
                host.State.Player.SetElementValue("FullEnergyTimeLeft", 250);
                host.State.Player.SetElementValue("FullSkillEnergyTimeLeft", 50);
                host.Boot();
                // Each Shop prefab is tagged with its type name and waits under Assets for
                // UIController to create it.
                UIController ui = Ui(Shop<ExchangeShop>(), Shop<ExchangeEnergyShop>(), Shop<ExchangeSkillEnergyShop>());
                // GotoScreen and then one frame, so the new screen's Start has run before the buy.
                ui.GotoScreen(Screens.ExchangeShop);
                EngineHost.RunFrame();
                // True means the exchange went ahead.
                // ShopsSendForCrystalsWhenShortAndCloseWhenFull gets false instead.
                Assert.True(ui.CurrentScreen.GetComponent<ExchangeShop>().Exchange(3));
                Assert.True(GameHost.RunUntil(() => TeamData.items[2].Count == 6000));

                ui.GotoScreen(Screens.ExchangeEnergyShop);
                EngineHost.RunFrame();
                ui.CurrentScreen.GetComponent<ExchangeEnergyShop>().handler_buyClick();
                Assert.True(GameHost.RunUntil(() => TeamData.EnergyPurchasesLeft == 2));
                Assert.Equal(100, TeamData.items[7].Count);

                ui.GotoScreen(Screens.ExchangeSkillEnergyShop);
                EngineHost.RunFrame();
                ui.CurrentScreen.GetComponent<ExchangeSkillEnergyShop>().handler_buyClick();
                Assert.True(GameHost.RunUntil(() => TeamData.items[8].Count == 20));
                Assert.Equal(175, TeamData.items[3].Count);
                Assert.Equal("ExchangeShop", ui.CurrentScreen.tag);
            }
        }

        /// <summary>
        /// On reply, the rename sets both TeamData.UserName and the shown name to "Striker", while
        /// the level XP text stays "50/150".
        /// </summary>
        [Fact]
        public void GameProfileRenamesPlayer()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Ui();
                GameProfileController profile = GameProfile();
                Assert.Equal("50/150", GameHost.Get<Text>(profile, "imgLevelXPText").text);
                // The handler reads the new name from the input field.
                GameHost.Get<InputField>(profile, "inField").text = "Striker";
                profile.ChangeNickName();
                Assert.True(GameHost.RunUntil(() => TeamData.UserName == "Striker"));
                Assert.Equal("Striker", GameHost.Get<Text>(profile, "userName").text);
                Assert.Equal("50/150", GameHost.Get<Text>(profile, "imgLevelXPText").text);
            }
        }

        /// <summary>
        /// Clicking the third selector in the avatar grid sets icon 3 on both client and server.
        /// The profile's checks and the grid's boxes then mark that icon alone.
        /// </summary>
        [Fact]
        public void IconSelectorChangesPlayerIcon()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Ui();
                GameProfileController profile = GameProfile();
                // This is built under the profile, which is at the root and awake, so the
                // controller wakes inside Prefab.
                ChangeIconController icons = GameHost.Prefab<ChangeIconController>(profile.transform);
                // The selector prefab sleeps under Assets. Fill made playerIcon but did not fill
                // that component's own slots, so its Icon image is set by hand.
                PlayerIconSelector selector = GameHost.Prefab<PlayerIconSelector>(GameHost.Assets());
                selector.playerIcon.Icon = GameHost.At<Image>(selector.playerIcon, "Icon");
                icons.PlayerIconSelectorPrefab = selector.gameObject;
                // Fill gave gpController a blank GameProfileController of its own. It is destroyed
                // at once, before a frame can start it, and the real profile takes its place.
                UnityEngine.Object.DestroyImmediate(icons.gpController.gameObject);
                icons.gpController = profile;
                // One frame runs the controller's Start, after which the grid holds the selectors
                // clicked below.
                EngineHost.RunFrame();
                icons.AvatarsGrid.GetChild(2).GetComponent<PlayerIconSelector>().handler_click();
                // Grid child 2 stands for icon 3, and for selectUserIconCheck index 2.
                Assert.True(GameHost.RunUntil(() => TeamData.TeamIconID == 3));
                Assert.Equal("3", host.State.Player.Element("Icon").Value);
                Assert.True(GameHost.Get<GameObject[]>(profile, "selectUserIconCheck")[2].activeSelf);
                Assert.False(GameHost.Get<GameObject[]>(profile, "selectUserIconCheck")[0].activeSelf);
                // The grid marks the new icon only.
                Assert.Equal(new[] { false, false, true }, Enumerable.Range(0, 3).Select(i => icons.AvatarsGrid.GetChild(i).GetComponent<PlayerIconSelector>().CheckBox.activeSelf));
            }
        }

        /// <summary>
        /// With "volume" at 0 in PlayerPrefs, the profile shows sound off and music on. Toggling
        /// music and calling CheckMusic leaves UIController reporting both off.
        /// </summary>
        [Fact]
        public void GameProfileKeepsSoundAndMusicSettings()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                // This is written before the lobby and the profile are built, so both find it when
                // they wake.
                PlayerPrefs.SetInt("volume", 0);
                Ui();
                GameProfileController profile = GameProfile();
                Assert.False(GameHost.Get<ToggleButton>(profile, "volBtn").IsOn);
                Assert.True(GameHost.Get<ToggleButton>(profile, "musicBtn").IsOn);
                // The music button reads the "music" key, which GameProfile() sets.
                GameHost.Get<ToggleButton>(profile, "musicBtn").OnToggle();
                profile.CheckMusic();
                Assert.False(UIController.MusicEnabled());
                Assert.False(UIController.VolumeEnabled());
            }
        }

        /// <summary>
        /// Hero 14 has 600 XP, contract 3, colour 2 and rewritten first and last sets. It shows
        /// level 4, attack 23 and power 47.
        /// </summary>
        [Fact]
        public void ProfileShowsStatsFromLevelColourContractAndItems()
        {
            using (GameHost host = new GameHost())
            {
                var hero = host.State.Hero(14);
                hero.SetElementValue("Experience", 600);
                hero.SetElementValue("ContractLevel", 3);
                hero.SetElementValue("ColourId", 2);
                hero.Element("Sets").Elements().First().Value = "24,1;25,1;26,1;27,1;28,1;29,1";
                hero.Element("Sets").Elements().Last().Value = "30,1;31,0;32,0;33,0;34,0;35,0";
                host.Boot();
                Ui();
                PlayerProfileController profile = Profile(14, PlayerProfileController.CurrentPlayerInfo.Params);
                Assert.Equal("4", GameHost.Get<Text>(profile, "level_lbl").text);
                // attack 14 + items 1+1+2 + grow 1*(1+0.25)*level 4 = 23; defence 6+2+5; save 4+2+5; power 47
                Assert.Equal("23", profile.transform.Find("playerInfoLinesGrid/0/Value").GetComponent<Text>().text);
                // 23 + (6+2+5) + (4+2+5) = 23 + 13 + 11 = 47.
                Assert.Equal("47", GameHost.Get<Text>(profile, "playerPowerText").text);
                // 47 × 4^(1/3) ≈ 47 × 1.5874 = 74.608, and × 10 = 746.08, rounded up to 747. The
                // expected value is computed the same way, in float.
                Assert.Equal(Mathf.CeilToInt(47 * Mathf.Pow(4, 1f / 3f) * 10).ToString(), GameHost.Get<Text>(profile, "Endurance").text);
            }
        }

        /// <summary>
        /// With too few contracts, the upgrade opens the item window on its where-to-find panel,
        /// titled with item 42's name. The checks follow the call with no frames run.
        /// </summary>
        [Fact]
        public void TooFewContractsShowWhereToFindThem()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Ui();
                PlayerProfileController profile = Profile(12);
                profile.UpgradeContracts();
                PlayerProfileItemInfoWnd wnd = GameHost.Get<Transform>(profile, "ItemInfoWnd").GetComponent<PlayerProfileItemInfoWnd>();
                Assert.True(wnd.transform.Find("Panel_WhereFind").gameObject.activeSelf);
                Assert.Equal(TeamData.items[42].name, wnd.transform.Find("Panel_WhereFind/Title/Text").GetComponent<Text>().text);
            }
        }

        /// <summary>
        /// Hero 12 at 299 XP cannot take the first book. Tapping the second with only 5 of item 3,
        /// where buying a book took 10 in the XP book test, opens the CristalShop screen and buys
        /// nothing.
        /// </summary>
        [Fact]
        public void XpBooksStopAtTheTeamLevelAndShortCrystalsOpenTheShop()
        {
            using (GameHost host = new GameHost())
            {
                host.State.Hero(12).SetElementValue("Experience", 299);
                host.State.Item(3).SetElementValue("Quantity", 5);
                host.Boot();
                // "CristalShop" becomes a blank tagged screen, because the test only checks which
                // screen opens.
                UIController ui = Ui("CristalShop");
                PlayerProfileController profile = Profile(12, PlayerProfileController.CurrentPlayerInfo.XPBooks);
                // One frame so that the book buttons reflect the locked level.
                EngineHost.RunFrame();
                Assert.True(TeamData.players[12].IsLockedUpgradeLevel);
                Assert.False(GameHost.Get<PlayerXPBook[]>(profile, "XPBooks")[0].applyBtn.interactable);

                GameHost.Get<PlayerXPBook[]>(profile, "XPBooks")[1].ApplyXP();
                Assert.True(GameHost.RunUntil(() => ui.CurrentScreen != null && ui.CurrentScreen.tag == "CristalShop"));
                Assert.Equal(0, TeamData.items[37].Count);
            }
        }

        /// <summary>
        /// With no energy purchases left, the exchanges lead to the CristalShop screen instead of
        /// buying, and the server's item 3 stays at its starting 200.
        /// </summary>
        [Fact]
        public void ShopsSendForCrystalsWhenShortAndCloseWhenFull()
        {
            using (GameHost host = new GameHost())
            {
                host.State.Player.SetElementValue("FullEnergyTimeLeft", 250);
                host.State.Player.SetElementValue("EnergyPurchasesLeft", 0);
                host.Boot();
                UIController ui = Ui("CristalShop", Shop<ExchangeShop>(), Shop<ExchangeEnergyShop>(), Shop<ExchangeSkillEnergyShop>());
                ui.GotoScreen(Screens.ExchangeShop);
                EngineHost.RunFrame();
                // False: the exchange does not go ahead, and the crystal shop opens instead.
                Assert.False(ui.CurrentScreen.GetComponent<ExchangeShop>().Exchange(6));
                Assert.Equal("CristalShop", ui.CurrentScreen.tag);

                ui.GotoScreen(Screens.ExchangeEnergyShop);
                EngineHost.RunFrame();
                ui.CurrentScreen.GetComponent<ExchangeEnergyShop>().handler_buyClick();
                Assert.Equal("CristalShop", ui.CurrentScreen.tag);

                ui.GotoScreen(Screens.ExchangeSkillEnergyShop);
                EngineHost.RunFrame();
                Assert.Equal("CristalShop", ui.CurrentScreen.tag);
                // The condition never holds, so exactly 30 frames run. Any request sent by the
                // steps above has that time to reach the server before its count is read.
                GameHost.RunUntil(() => false, 30);
                // host.State.Count reads the server's own count, not TeamData's.
                Assert.Equal(200, host.State.Count(3));
            }
        }

        /// <summary>
        /// A reply's item data sets effects and sell prices. EffectId 1, 2 and 3 come out as
        /// attack, defence and save.
        /// </summary>
        [Fact]
        public void ItemUpdatesChangeAndAddEffectsAndSellPrice()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                TeamData.UpdateServerData(new XControls.Xml.XMLParser("<Response><Items>"
                    + "<Item><Id>24</Id><SellPrice ItemId=\"2\" Count=\"60\" /><Effects><Effect EffectId=\"1\" Count=\"3\" /><Effect EffectId=\"2\" Count=\"1\" /></Effects></Item>"
                    + "<Item><Id>36</Id><Effects><Effect EffectId=\"3\" Count=\"2\" /></Effects></Item>"
                    + "</Items></Response>"));
                // After the update, item 24 has exactly these effects, in this order.
                Assert.Equal(new[] { "attack:3", "defence:1" }, TeamData.items[24].effects.Select(e => e.ItemID + ":" + e.Count));
                Assert.Equal(60, TeamData.items[24].sell_cost.Count);
                Assert.Equal(new[] { "save:2" }, TeamData.items[36].effects.Select(e => e.ItemID + ":" + e.Count));
            }
        }

        /// <summary>
        /// With the server stopped, every handler's request fails. No unlock screen appears, the
        /// energy count stays as it was, and the second book's button is usable again.
        /// </summary>
        [Fact]
        public void NetworkFailureIsNoSuccess()
        {
            using (GameHost host = new GameHost())
            {
                host.State.Player.SetElementValue("FullEnergyTimeLeft", 250);
                host.Boot();
                UIController ui = Ui(Shop<ExchangeShop>());
                PlayerCardInfoSetting card = GameHost.Prefab<PlayerCardInfoSetting>();
                GameHost.Slot(card, "unlockHeroPref", GameHost.Prefab<UnlockScreen>(GameHost.Assets()).gameObject);
                Texts(card, "", "XPText", "ProgressInfo/Text");
                GameHost.At<ProgressBarExtension>(card, "ProgressInfo/ProgressBar/Progress").GetComponent<Image>().type = Image.Type.Filled;
                card.SetParam(null, 17, false, null);
                StorageController storage = Storage();
                GameHost.RunUntil(() => StorageController.SelectedItem != null);
                GameProfileController profile = GameProfile();
                PlayerXPBook[] books = GameHost.Get<PlayerXPBook[]>(Profile(12, PlayerProfileController.CurrentPlayerInfo.XPBooks), "XPBooks");
                ui.GotoScreen(Screens.ExchangeShop);
                EngineHost.RunFrame();
                // The server stops after every screen is set up, so only the calls below meet the
                // failure.
                host.Server.StopAsync().Wait();
                // Energy came back in the 30 minutes since the last reply; a failed request keeps it.
                TeamData.initServerTime = System.DateTime.Now.AddMinutes(-30);
                // The count before the failing calls, as TeamData shows it once the 30 minutes
                // have passed.
                int energy = TeamData.items[7].Count;

                // The calls go out back to back without waiting, and their failures arrive over
                // the frames of the wait below.
                card.SetupSelectedPlayer();
                card.ApplyXP();
                ui.CurrentScreen.GetComponent<ExchangeShop>().Exchange(3);
                profile.ChangeNickName();
                profile.ChooseIcon(3);
                storage.SellItem();
                books[0].ApplyXP();
                books[1].ApplyXP();
                // Waits until the second book's apply button is interactable after its failed
                // request.
                Assert.True(GameHost.RunUntil(() => books[1].applyBtn.interactable));
                Assert.Null(GameObject.Find("UnlockScreen(Clone)"));
                Assert.Equal(energy, TeamData.items[7].Count);
            }
        }

        // The hero profile screen as its prefab holds it, shown for this hero on this tab.
        static PlayerProfileController Profile(int heroId, PlayerProfileController.CurrentPlayerInfo tab = PlayerProfileController.CurrentPlayerInfo.Portrait)
        {
            // The static selected hero is set before the screen is built, so it is in place when
            // the screen wakes.
            PlayerCardInfoSetting.selectedPlayer = TeamData.players[heroId];
            // Under the inactive Assets holder the profile stays asleep while the slots below are
            // set, and it wakes when moved to the root at the end.
            PlayerProfileController p = GameHost.Prefab<PlayerProfileController>(GameHost.Assets());
            p.curInfo = tab;
            p.gameObject.AddComponent<Animator>();
            // Six slots, Slots/0 to Slots/5, each with EmptyImg and PlusImg images.
            GameHost.Slot(p, "slots", Enumerable.Range(0, 6).Select(i => { Image slot = GameHost.At<Image>(p, "Slots/" + i); GameHost.At<Image>(slot, "EmptyImg"); GameHost.At<Image>(slot, "PlusImg"); return slot; }).ToArray());
            GameHost.Slot(p, "stars", Enumerable.Range(0, 5).Select(i => GameHost.At<Image>(p, "Stars/" + i)).ToArray());
            // Four skill plates. Plate gives each of them this profile as its controller.
            GameHost.Slot(p, "plates", Enumerable.Range(0, 4).Select(i => Plate(p)).ToArray());
            // XPBooks[0] uses item 36 and XPBooks[1] uses item 37, the order the book tests depend
            // on.
            GameHost.Slot(p, "XPBooks", new[] { Book(p, 36), Book(p, 37) });
            // Rows 0 to 2 of playerInfoLinesGrid, each with Desc, Value and Bonus texts.
            for (int i = 0; i < 3; i++)
                Texts(p, "playerInfoLinesGrid/" + i + "/", "Desc", "Value", "Bonus");
            // Fill put only a Button on this slot's object, so the image is added here.
            GameHost.Get<Button>(p, "ContractUpUpgradeBtn").gameObject.AddComponent<Image>();
            // The contract window shares the profile's stars array.
            GameHost.Slot(GameHost.Get<PlayerProfileContractUp>(p, "ContractUp"), "stars", GameHost.Get<Image[]>(p, "stars"));
            // Hidden until UpgradeContracts opens it.
            GameHost.Get<PlayerProfileContractUp>(p, "ContractUp").gameObject.SetActive(false);
            PlayerProfileItemInfoWnd wnd = GameHost.Prefab<PlayerProfileItemInfoWnd>(p.transform);
            // Both panels get the same child paths. The tests read Panel_TryEquip/EquipBtn and
            // Panel_WhereFind/Title/Text.
            foreach (string panel in new[] { "Panel_TryEquip/", "Panel_WhereFind/" })
            {
                Texts(wnd, panel, "Title/Text", "ItemPlate/Desc", "ItemPlate/Icon/Count_Back/Text", "ItemPlate/LevelReq", "ItemPlate/State_text", "EquipBtn/Text", "FindBtn/Text");
                GameHost.At<Image>(wnd, panel + "ItemPlate/Icon");
                GameHost.At<Button>(wnd, panel + "EquipBtn");
                GameHost.At<Button>(wnd, panel + "FindBtn");
            }
            wnd.gameObject.SetActive(false);
            // Replaces the blank child that Fill put in this Transform slot.
            GameHost.Slot(p, "ItemInfoWnd", wnd.transform);
            // Moving to the root makes the profile and its children active in the hierarchy, so
            // they wake now with every slot set.
            p.transform.SetParent(null);
            return p;
        }

        static SkillPlate Plate(PlayerProfileController p)
        {
            // Created under the sleeping profile, so its Awake waits as well.
            SkillPlate plate = GameHost.Prefab<SkillPlate>(p.transform);
            // SkillPlateRaisesSkillUpToTheHeroLevel runs one frame so that this viewer redraws the
            // cost text.
            GameHost.Get<Text>(plate, "costText").gameObject.AddComponent<TeamDataTextViewer>();
            // Fill gave controller a blank PlayerProfileController. It is destroyed at once and
            // the real profile takes its place.
            UnityEngine.Object.DestroyImmediate(plate.controller.gameObject);
            plate.controller = p;
            return plate;
        }

        static PlayerXPBook Book(PlayerProfileController p, int itemId)
        {
            PlayerXPBook book = GameHost.Prefab<PlayerXPBook>(p.transform);
            UnityEngine.Object.DestroyImmediate(book.controller.gameObject);
            book.controller = p;
            book.icon.itemID = itemId;
            // Fill made costPanel but did not fill that component's own slots. It gets an empty
            // icon list, and the panel itself as parent.
            GameHost.Slot(book.costPanel, "itemsIcons", new Sprite[0]);
            GameHost.Slot(book.costPanel, "parentElement", book.costPanel.transform);
            return book;
        }

        // The storage screen, shown: its Start lists the items.
        static StorageController Storage()
        {
            // The storage and its cell prefab both sleep under Assets while they are set up.
            StorageController storage = GameHost.Prefab<StorageController>(GameHost.Assets());
            StorageElementButton cell = GameHost.Prefab<StorageElementButton>(GameHost.Assets());
            cell.gameObject.AddComponent<Image>();
            GameHost.At<RectTransform>(cell, "LevelBack");
            GameHost.At<Text>(cell, "LevelBack/Text");
            // The storage builds its grid cells from this object.
            storage.itemBtnPref = cell.gameObject;
            storage.gameObject.AddComponent<ScrollRect>();
            // All four toggles are turned on before the screen wakes.
            foreach (string toggle in new[] { "toggle_contracts", "toggle_exp", "toggle_equip", "toggle_ticket" })
                GameHost.Get<Toggle>(storage, toggle).isOn = true;
            // Gives the DescIconImg slot a RectTransform child named DescIcon.
            GameHost.Slot(storage, "DescIconImg", GameHost.At<RectTransform>(storage, "DescIcon"));
            GameHost.At<Text>(GameHost.Get<Button>(storage, "WhereFind_Btn"), "Text");
            // Wakes the storage. Its Start lists the items on a later frame, hence the waits for
            // SelectedItem in the tests.
            storage.transform.SetParent(null);
            return storage;
        }

        // An exchange screen's prefab: the preset rows that its Start fills.
        static GameObject Shop<T>() where T : ExchangeShop
        {
            // Stays under Assets as a prefab for UIController to create, and is never woken here.
            T shop = GameHost.Prefab<T>(GameHost.Assets());
            // Rows preset3 to preset6, each with two count texts and two images.
            for (int i = 3; i < 7; i++)
            {
                Texts(shop, "Back/Mask/RectScroll/Grid/preset" + i + "/", "CristallCount", "GoldCount");
                GameHost.At<Image>(shop, "Back/Mask/RectScroll/Grid/preset" + i + "/Icon");
                GameHost.At<Image>(shop, "Back/Mask/RectScroll/Grid/preset" + i + "/goldIcon");
            }
            Texts(shop, "BackBackgroundBtn/preset1/Button/", "Text");
            GameHost.At<Image>(shop, "BackBackgroundBtn/preset1/Button/Image");
            GameHost.At<Image>(shop, "BackBackgroundBtn/preset1/Button/Image 1");
            GameHost.At<Button>(shop, "BackBackgroundBtn/preset1/Button");
            // The tag is the type name, for example "ExchangeShop", which is the value the tag
            // checks compare against.
            shop.gameObject.tag = typeof(T).Name;
            return shop.gameObject;
        }

        // The player's profile screen, shown.
        static GameProfileController GameProfile()
        {
            GameProfileController profile = GameHost.Prefab<GameProfileController>(GameHost.Assets());
            // Four plain check objects, active at the root. The icon test reads indices 0 and 2.
            GameHost.Slot(profile, "selectUserIconCheck", Enumerable.Range(0, 4).Select(i => new GameObject("check" + i)).ToArray());
            // The profile creates its language buttons from this sleeping prefab with a Text
            // child.
            LangButton lang = GameHost.Prefab<LangButton>(GameHost.Assets());
            GameHost.At<Text>(lang, "Text");
            GameHost.Slot(profile, "langButtonPref", lang.gameObject);
            foreach (string toggle in new[] { "volBtn", "musicBtn" })
            {
                GameHost.At<Image>(GameHost.Get<ToggleButton>(profile, toggle), "toggleLeft");
                GameHost.At<Image>(GameHost.Get<ToggleButton>(profile, toggle), "toggleRight");
            }
            // Only the music button's key is set here.
            GameHost.Get<ToggleButton>(profile, "musicBtn").playerPrefsKey = "music";
            profile.transform.SetParent(null);
            // One frame runs the woken profile's Start.
            EngineHost.RunFrame();
            return profile;
        }

        // The lobby's controller, tagged as in the scene, with these screen prefabs (a tag stands for a blank screen).
        static UIController Ui(params object[] screens)
        {
            // Created at the root, so it wakes inside Prefab while screenPrefabs is still the
            // empty array Fill gave it. The list set below is in place for Start on the frame
            // after.
            UIController ui = GameHost.Prefab<UIController>();
            ui.gameObject.tag = "UIController";
            // Each argument is either a screen object from Shop<T> or a tag string, for which
            // Screen makes a blank screen.
            GameHost.Slot(ui, "screenPrefabs", screens.Select(s => s as GameObject ?? Screen((string)s)).ToArray());
            EngineHost.RunFrame();
            return ui;
        }

        /// <summary>
        /// A blank screen: an empty object carrying only the tag, asleep under Assets.
        /// </summary>
        static GameObject Screen(string tag)
        {
            GameObject go = new GameObject(tag);
            go.tag = tag;
            go.transform.SetParent(GameHost.Assets());
            return go;
        }

        /// <summary>
        /// The prefix is joined to each path with no separator, so it is either empty or ends in
        /// "/".
        /// </summary>
        static void Texts(Component c, string prefix, params string[] paths)
        {
            foreach (string path in paths)
                GameHost.At<Text>(c, prefix + path);
        }

        /// <summary>
        /// A tab switch within two seconds still sends the colour request once: the log holds
        /// exactly one "hero/colourup" after the queue empties. Without a model prefab, the preview
        /// calls must not throw.
        /// </summary>
        [Fact]
        public void ProfileAsksForTheColourOnceAndLeavesAMissingPreviewAlone()
        {
            using (GameHost host = new GameHost())
            {
                host.State.Hero(11).Element("Sets").Elements().First().Value = "24,1;25,1;26,1;27,1;28,1;29,1";
                host.Boot();
                Ui();
                PlayerProfileController profile = Profile(11);
                string log = GameHost.ConsoleOf(() =>
                {
                    // Another tab within the two seconds before the request.
                    profile.FillInfo((int)PlayerProfileController.CurrentPlayerInfo.Params);
                    Assert.True(GameHost.RunUntil(() => TeamData.players[11].CurrentColor == PlayerData.PlayerColor.green_1));
                    // Waiting until ServerSide's "list" is empty means that a late second request
                    // would be in the log too.
                    Assert.True(GameHost.RunUntil(() => GameHost.Get<System.Collections.IList>(ServerSide.GetServerSide(), "list").Count == 0));
                });
                // Matches counts each occurrence, and Single demands exactly one.
                Assert.Single(System.Text.RegularExpressions.Regex.Matches(log, "hero/colourup"));

                // No model prefab for this hero: dragging and tapping the preview do nothing.
                profile.BeginRotatePersonage();
                profile.RotatePersonage();
                profile.EndRotate();
                profile.PlayerPreviewClick();
            }
        }

        /// <summary>
        /// In isApplyXP mode, the team screen's bottom item cell follows the storage's pick: item
        /// 37 first, then item 30 after a new pick.
        /// </summary>
        [Fact]
        public void TeamScreenCellShowsEachPickedItem()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Ui();
                StorageController storage = Storage();
                GameHost.RunUntil(() => StorageController.SelectedItem != null);
                storage.SetSelectedItem(TeamData.items[37]);
                PackInfoScreen block = GameHost.Prefab<PackInfoScreen>(GameHost.Assets());
                foreach (string image in new[] { "Left_Part/CharacterCard_def_plr1", "Left_Part/CharacterCard_def_plr2", "Button/Image" })
                    GameHost.At<Image>(block, image);
                StorageElementButton cell = null;
                GameHost.Prefab<TeamCarddLoader>(null, t =>
                {
                    // Set in setup, so the team screen wakes with it already on.
                    t.isApplyXP = true;
                    GameHost.Slot(t, "PlayerPacksPrefab", block);
                    GameHost.Slot(t, "scroller", GameHost.At<DragController>(t, "scroller"));
                    // The cell at bottom/ItemBtn gets an Image and a LevelBack/Text, like the
                    // storage's cell prefab.
                    cell = GameHost.At<StorageElementButton>(t, "bottom/ItemBtn");
                    cell.gameObject.AddComponent<Image>();
                    GameHost.At<Text>(cell, "LevelBack/Text");
                });
                // None of either book or fine helmet: the same count each time.
                EngineHost.RunFrame();
                Assert.Equal(37, cell.ItemID);
                storage.SetSelectedItem(TeamData.items[30]);
                // One frame is enough for the cell to follow a new pick.
                EngineHost.RunFrame();
                Assert.Equal(30, cell.ItemID);
            }
        }

        [Fact]
        public void TeamScrollerArrowsMoveOnePageWithinTheList()
        {
            using (GameHost host = new GameHost())
            {
                // Cells of 200 in a 500 wide view: the half shown third cell is one page on.
                DragController half = Scroller(true, 500, 3);
                // Content of 3 × 200 = 600 sits in a 500 view. The right arrow ends on page 1, at
                // normalized position 1, the far end.
                Assert.Equal(1, Click(half, "rightButton"));
                Assert.Equal(1f, half.GetComponent<ScrollRect>().horizontalNormalizedPosition);

                // Seventeen cells, three shown: fourteen pages, one a click.
                DragController pages = Scroller(true, 600, 17);
                // Scrolls to child 7, then runs 10 frames for the move to settle, with no
                // assertion on the wait.
                pages.SetScrollOnChild(7);
                GameHost.RunUntil(() => false, 10);
                // From child 7, one right click ends on page 8.
                Assert.Equal(8, Click(pages, "rightButton"));
                pages.SetScrollOnChild(14);
                GameHost.RunUntil(() => false, 10);
                // From 14, which is the last page (17 − 3), a left click ends on 13.
                Assert.Equal(13, Click(pages, "leftButton"));

                // Dragged less than a page from the start.
                DragController free = Scroller(false, 600, 5);
                // Content of 5 × 200 = 1000 in a 600 view leaves 400 to scroll, so 0.2 is 80, less
                // than one 200 cell.
                free.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0.2f;
                // Left from 80 ends on page 0 at position 0 instead of a page further back.
                Assert.Equal(0, Click(free, "leftButton"));
                Assert.Equal(0f, free.GetComponent<ScrollRect>().horizontalNormalizedPosition);
            }
        }

        // A horizontal scroller of cells 200 wide, started.
        static DragController Scroller(bool snapping, float view, int cells)
        {
            // Setup adds the RectTransform at the view width and sets snapping and cell size
            // before the controller wakes inside Prefab.
            DragController d = GameHost.Prefab<DragController>(null, c =>
            {
                c.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(view, 100);
                c.snapping = snapping;
                c.cellSize = new Vector2(200, 100);
            });
            // The content width is cells × 200, matching the cell size.
            RectTransform list = GameHost.Get<LayoutGroup>(d, "scrolledContainner").GetComponent<RectTransform>();
            list.sizeDelta = new Vector2(cells * 200, 100);
            for (int i = 0; i < cells; i++)
                new GameObject("cell" + i).transform.SetParent(list);
            // One frame to run the scroller's Start.
            EngineHost.RunFrame();
            return d;
        }

        // The page index that the move started by this arrow ends on.
        static float Click(DragController d, string arrow)
        {
            // Stays null until the move ends, then holds the end value's x, the page index.
            float? end = null;
            // A listener is added on each call and never removed. Each one writes only the
            // variable of its own call.
            d.OnScrollEnd.AddListener(v => end = v.x);
            GameHost.Get<Button>(d, arrow).onClick.Invoke();
            // Allows at most 30 frames for the move to end.
            Assert.True(GameHost.RunUntil(() => end != null, 30));
            return end.Value;
        }
    }
}
