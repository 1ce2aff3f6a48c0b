using System;
using System.Linq;
using System.Reflection;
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
        [Fact]
        public void CardUnlocksHeroWithEnoughContracts()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Ui();
                PlayerCardInfoSetting card = GameHost.Prefab<PlayerCardInfoSetting>();
                Slot(card, "unlockHeroPref", Arrays(GameHost.Prefab<UnlockScreen>(Assets())).gameObject);
                card.SetParam(null, 17, false, null);
                Assert.Equal("10/10", Field<Text>(card, "lockedBlockContractText").text);

                card.SetupSelectedPlayer();
                Assert.True(GameHost.RunUntil(() => TeamData.players[17].IsAvailable));
                Assert.Equal(1, TeamData.players[17].ContractLevel);
                Assert.Equal(0, TeamData.items[47].Count);
                Assert.False(Field<GameObject>(card, "ContractBlock").activeSelf);
                Assert.Equal(card, GameObject.Find("UnlockScreen(Clone)").GetComponent<UnlockScreen>().card);
            }
        }

        [Fact]
        public void ProfileRaisesColourOnceTheNextSetIsOn()
        {
            using (GameHost host = new GameHost())
            {
                host.State.Hero(11).Element("Sets").Elements().First().Value = "24,1;25,1;26,1;27,1;28,1;29,1";
                host.Boot();
                Ui();
                PlayerProfileController profile = Profile(11);
                Assert.True(GameHost.RunUntil(() => TeamData.players[11].CurrentColor == PlayerData.PlayerColor.green_1));
                Assert.Equal("2", host.State.Hero(11).Element("ColourId").Value);
                Assert.Equal(GameLanguage.GetText("green_1"), Field<Text>(profile, "playerTypeName").text);
            }
        }

        [Fact]
        public void ProfileRaisesContractLevel()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Ui();
                PlayerProfileController profile = Profile(11, PlayerProfileController.CurrentPlayerInfo.Params);
                profile.UpgradeContracts();
                Assert.True(GameHost.RunUntil(() => TeamData.players[11].ContractLevel == 2));
                Assert.True(Field<PlayerProfileContractUp>(profile, "ContractUp").gameObject.activeSelf);
                Assert.Equal("+1.1", profile.transform.Find("playerInfoLinesGrid/0/Bonus").GetComponent<Text>().text);
            }
        }

        [Fact]
        public void SkillPlateRaisesSkillUpToTheHeroLevel()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Ui();
                PlayerProfileController profile = Profile(11, PlayerProfileController.CurrentPlayerInfo.Skills);
                SkillPlate plate = Field<SkillPlate[]>(profile, "plates")[1];
                Assert.True(Field<Button>(plate, "upgBtn").interactable);
                plate.UpgradeSkill();
                Assert.True(GameHost.RunUntil(() => TeamData.players[11].playerSkills[5].level == 2));
                Assert.Equal(18, TeamData.items[8].Count);
                Assert.Equal("2", Field<Text>(plate, "SkillLevelText").text);
                Assert.Equal("3", Field<Text>(plate, "costText").text);
                Assert.False(Field<Button>(plate, "upgBtn").interactable);
            }
        }

        [Fact]
        public void ItemWindowEquipsItemOnHero()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Ui();
                PlayerProfileController profile = Profile(12);
                profile.EquipItem(1);
                PlayerProfileItemInfoWnd wnd = Field<Transform>(profile, "ItemInfoWnd").GetComponent<PlayerProfileItemInfoWnd>();
                Assert.True(wnd.transform.Find("Panel_TryEquip/EquipBtn").GetComponent<Button>().interactable);
                wnd.OnEquipItem();
                Assert.True(GameHost.RunUntil(() => TeamData.players[12].levelUpgReqItems[PlayerData.PlayerColor.green_1].itemsID[0].equiped));
                Assert.False(wnd.gameObject.activeSelf);
                Assert.False(Field<Image[]>(profile, "slots")[0].transform.Find("EmptyImg").gameObject.activeSelf);
            }
        }

        [Fact]
        public void XpBookBuysABookThenGivesItsExperience()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Ui();
                PlayerProfileController profile = Profile(12, PlayerProfileController.CurrentPlayerInfo.XPBooks);
                PlayerXPBook book = Field<PlayerXPBook[]>(profile, "XPBooks")[1];
                book.ApplyXP();
                Assert.True(GameHost.RunUntil(() => TeamData.items[37].Count == 1));
                Assert.Equal(190, TeamData.items[3].Count);
                Assert.Equal("1", book.BooksCount.text);

                book.ApplyXP();
                Assert.True(GameHost.RunUntil(() => TeamData.items[37].Count == 0));
                Assert.Equal(299, TeamData.players[12].XP);
                Assert.Equal("2", Field<Text>(profile, "level_lbl").text);
            }
        }

        [Fact]
        public void CardGivesExperienceOfTheBookPickedInStorage()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Ui();
                StorageController storage = Storage();
                GameHost.RunUntil(() => StorageController.SelectedItem != null);
                storage.SetSelectedItem(TeamData.items[36]);
                PlayerCardInfoSetting card = GameHost.Prefab<PlayerCardInfoSetting>();
                Texts(card, "", "XPText", "ProgressInfo/Text");
                At<ProgressBarExtension>(card, "ProgressInfo/ProgressBar/Progress").GetComponent<Image>().type = Image.Type.Filled;
                card.SetParam(null, 12, true, null);
                Assert.Equal("150 / 300", card.transform.Find("XPText").GetComponent<Text>().text);

                card.ApplyXP();
                Assert.True(GameHost.RunUntil(() => TeamData.items[36].Count == 2));
                Assert.Equal(200, TeamData.players[12].XP);
                Assert.Equal("200 / 300", card.transform.Find("XPText").GetComponent<Text>().text);
            }
        }

        [Fact]
        public void StorageSellsTheSelectedItem()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Ui();
                StorageController storage = Storage();
                GameHost.RunUntil(() => StorageController.SelectedItem != null);
                Transform grid = Field<Transform>(storage, "grid");
                StorageElementButton cell = Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i).GetComponent<StorageElementButton>()).First(b => b.ItemID == 28);
                cell.OnSelect();
                Assert.Equal("50", Field<Text>(storage, "itemCost").text);

                storage.SellItem();
                Assert.True(GameHost.RunUntil(() => TeamData.items[28].Count == 1));
                Assert.Equal(5050, TeamData.items[2].Count);
                Assert.True(Field<Button>(storage, "itemSellBtn").interactable);
            }
        }

        [Fact]
        public void ShopsExchangeCrystalsForGoldEnergyAndSkillEnergy()
        {
            using (GameHost host = new GameHost())
            {
                host.State.Player.SetElementValue("FullEnergyTimeLeft", 250);
                host.State.Player.SetElementValue("FullSkillEnergyTimeLeft", 50);
                host.Boot();
                UIController ui = Ui(Shop<ExchangeShop>(), Shop<ExchangeEnergyShop>(), Shop<ExchangeSkillEnergyShop>());
                ui.GotoScreen(Screens.ExchangeShop);
                EngineHost.RunFrame();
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

        [Fact]
        public void GameProfileRenamesPlayer()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Ui();
                GameProfileController profile = GameProfile();
                Assert.Equal("50/150", Field<Text>(profile, "imgLevelXPText").text);
                Field<InputField>(profile, "inField").text = "Striker";
                profile.ChangeNickName();
                Assert.True(GameHost.RunUntil(() => TeamData.UserName == "Striker"));
                Assert.Equal("Striker", Field<Text>(profile, "userName").text);
                Assert.Equal("50/150", Field<Text>(profile, "imgLevelXPText").text);
            }
        }

        [Fact]
        public void IconSelectorChangesPlayerIcon()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Ui();
                GameProfileController profile = GameProfile();
                ChangeIconController icons = GameHost.Prefab<ChangeIconController>(profile.transform);
                PlayerIconSelector selector = GameHost.Prefab<PlayerIconSelector>(Assets());
                selector.playerIcon.Icon = At<Image>(selector.playerIcon, "Icon");
                icons.PlayerIconSelectorPrefab = selector.gameObject;
                UnityEngine.Object.DestroyImmediate(icons.gpController.gameObject);
                icons.gpController = profile;
                EngineHost.RunFrame();
                icons.AvatarsGrid.GetChild(2).GetComponent<PlayerIconSelector>().handler_click();
                Assert.True(GameHost.RunUntil(() => TeamData.TeamIconID == 3));
                Assert.Equal("3", host.State.Player.Element("Icon").Value);
                Assert.True(Field<GameObject[]>(profile, "selectUserIconCheck")[2].activeSelf);
                Assert.False(Field<GameObject[]>(profile, "selectUserIconCheck")[0].activeSelf);
            }
        }

        [Fact]
        public void GameProfileKeepsSoundAndMusicSettings()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                PlayerPrefs.SetInt("volume", 0);
                Ui();
                GameProfileController profile = GameProfile();
                Assert.False(Field<ToggleButton>(profile, "volBtn").IsOn);
                Assert.True(Field<ToggleButton>(profile, "musicBtn").IsOn);
                Field<ToggleButton>(profile, "musicBtn").OnToggle();
                profile.CheckMusic();
                Assert.False(UIController.MusicEnabled());
                Assert.False(UIController.VolumeEnabled());
            }
        }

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
                Assert.Equal("4", Field<Text>(profile, "level_lbl").text);
                // attack 14 + items 1+1+2 + grow 1*(1+0.25)*level 4 = 23; defence 6+2+5; save 4+2+5; power 47
                Assert.Equal("23", profile.transform.Find("playerInfoLinesGrid/0/Value").GetComponent<Text>().text);
                Assert.Equal("47", Field<Text>(profile, "playerPowerText").text);
                Assert.Equal(Mathf.CeilToInt(47 * Mathf.Pow(4, 1f / 3f) * 10).ToString(), Field<Text>(profile, "Endurance").text);
            }
        }

        [Fact]
        public void TooFewContractsShowWhereToFindThem()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Ui();
                PlayerProfileController profile = Profile(12);
                profile.UpgradeContracts();
                PlayerProfileItemInfoWnd wnd = Field<Transform>(profile, "ItemInfoWnd").GetComponent<PlayerProfileItemInfoWnd>();
                Assert.True(wnd.transform.Find("Panel_WhereFind").gameObject.activeSelf);
                Assert.Equal(TeamData.items[42].name, wnd.transform.Find("Panel_WhereFind/Title/Text").GetComponent<Text>().text);
            }
        }

        [Fact]
        public void XpBooksStopAtTheTeamLevelAndShortCrystalsOpenTheShop()
        {
            using (GameHost host = new GameHost())
            {
                host.State.Hero(12).SetElementValue("Experience", 299);
                host.State.Item(3).SetElementValue("Quantity", 5);
                host.Boot();
                UIController ui = Ui("CristalShop");
                PlayerProfileController profile = Profile(12, PlayerProfileController.CurrentPlayerInfo.XPBooks);
                EngineHost.RunFrame();
                Assert.True(TeamData.players[12].IsLockedUpgradeLevel);
                Assert.False(Field<PlayerXPBook[]>(profile, "XPBooks")[0].applyBtn.interactable);

                Field<PlayerXPBook[]>(profile, "XPBooks")[1].ApplyXP();
                Assert.True(GameHost.RunUntil(() => ui.CurrentScreen != null && ui.CurrentScreen.tag == "CristalShop"));
                Assert.Equal(0, TeamData.items[37].Count);
            }
        }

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
                Assert.False(ui.CurrentScreen.GetComponent<ExchangeShop>().Exchange(6));
                Assert.Equal("CristalShop", ui.CurrentScreen.tag);

                ui.GotoScreen(Screens.ExchangeEnergyShop);
                EngineHost.RunFrame();
                ui.CurrentScreen.GetComponent<ExchangeEnergyShop>().handler_buyClick();
                Assert.Equal("CristalShop", ui.CurrentScreen.tag);

                ui.GotoScreen(Screens.ExchangeSkillEnergyShop);
                EngineHost.RunFrame();
                Assert.Equal("CristalShop", ui.CurrentScreen.tag);
                GameHost.RunUntil(() => false, 30);
                Assert.Equal(200, host.State.Count(3));
            }
        }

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
                Assert.Equal(new[] { "attack:3", "defence:1" }, TeamData.items[24].effects.Select(e => e.ItemID + ":" + e.Count));
                Assert.Equal(60, TeamData.items[24].sell_cost.Count);
                Assert.Equal(new[] { "save:2" }, TeamData.items[36].effects.Select(e => e.ItemID + ":" + e.Count));
            }
        }

        // The hero profile screen as its prefab holds it, shown for this hero on this tab.
        static PlayerProfileController Profile(int heroId, PlayerProfileController.CurrentPlayerInfo tab = PlayerProfileController.CurrentPlayerInfo.Portrait)
        {
            PlayerCardInfoSetting.selectedPlayer = TeamData.players[heroId];
            PlayerProfileController p = Arrays(GameHost.Prefab<PlayerProfileController>(Assets()));
            p.curInfo = tab;
            p.gameObject.AddComponent<Animator>();
            Slot(p, "slots", Enumerable.Range(0, 6).Select(i => { Image slot = At<Image>(p, "Slots/" + i); At<Image>(slot, "EmptyImg"); At<Image>(slot, "PlusImg"); return slot; }).ToArray());
            Slot(p, "stars", Enumerable.Range(0, 5).Select(i => At<Image>(p, "Stars/" + i)).ToArray());
            Slot(p, "plates", Enumerable.Range(0, 4).Select(i => Plate(p)).ToArray());
            Slot(p, "XPBooks", new[] { Book(p, 36), Book(p, 37) });
            for (int i = 0; i < 3; i++)
                Texts(p, "playerInfoLinesGrid/" + i + "/", "Desc", "Value", "Bonus");
            Field<Button>(p, "ContractUpUpgradeBtn").gameObject.AddComponent<Image>();
            Slot(Field<PlayerProfileContractUp>(p, "ContractUp"), "stars", Field<Image[]>(p, "stars"));
            Field<PlayerProfileContractUp>(p, "ContractUp").gameObject.SetActive(false);
            PlayerProfileItemInfoWnd wnd = GameHost.Prefab<PlayerProfileItemInfoWnd>(p.transform);
            foreach (string panel in new[] { "Panel_TryEquip/", "Panel_WhereFind/" })
            {
                Texts(wnd, panel, "Title/Text", "ItemPlate/Desc", "ItemPlate/Icon/Count_Back/Text", "ItemPlate/LevelReq", "ItemPlate/State_text", "EquipBtn/Text", "FindBtn/Text");
                At<Image>(wnd, panel + "ItemPlate/Icon");
                At<Button>(wnd, panel + "EquipBtn");
                At<Button>(wnd, panel + "FindBtn");
            }
            wnd.gameObject.SetActive(false);
            Slot(p, "ItemInfoWnd", wnd.transform);
            p.transform.SetParent(null);
            return p;
        }

        static SkillPlate Plate(PlayerProfileController p)
        {
            SkillPlate plate = GameHost.Prefab<SkillPlate>(p.transform);
            Field<Text>(plate, "costText").gameObject.AddComponent<TeamDataTextViewer>();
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
            Slot(Arrays(book.costPanel), "parentElement", book.costPanel.transform);
            return book;
        }

        // The storage screen, shown: its Start lists the items.
        static StorageController Storage()
        {
            StorageController storage = GameHost.Prefab<StorageController>(Assets());
            StorageElementButton cell = GameHost.Prefab<StorageElementButton>(Assets());
            cell.gameObject.AddComponent<Image>();
            At<RectTransform>(cell, "LevelBack");
            At<Text>(cell, "LevelBack/Text");
            storage.itemBtnPref = cell.gameObject;
            storage.gameObject.AddComponent<ScrollRect>();
            foreach (string toggle in new[] { "toggle_contracts", "toggle_exp", "toggle_equip", "toggle_ticket" })
                Field<Toggle>(storage, toggle).isOn = true;
            Slot(storage, "DescIconImg", At<RectTransform>(storage, "DescIcon"));
            At<Text>(Field<Button>(storage, "WhereFind_Btn"), "Text");
            storage.transform.SetParent(null);
            return storage;
        }

        // An exchange screen's prefab: the preset rows that its Start fills.
        static GameObject Shop<T>() where T : ExchangeShop
        {
            T shop = Arrays(GameHost.Prefab<T>(Assets()));
            for (int i = 3; i < 7; i++)
            {
                Texts(shop, "Back/Mask/RectScroll/Grid/preset" + i + "/", "CristallCount", "GoldCount");
                At<Image>(shop, "Back/Mask/RectScroll/Grid/preset" + i + "/Icon");
                At<Image>(shop, "Back/Mask/RectScroll/Grid/preset" + i + "/goldIcon");
            }
            Texts(shop, "BackBackgroundBtn/preset1/Button/", "Text");
            At<Image>(shop, "BackBackgroundBtn/preset1/Button/Image");
            At<Image>(shop, "BackBackgroundBtn/preset1/Button/Image 1");
            At<Button>(shop, "BackBackgroundBtn/preset1/Button");
            shop.gameObject.tag = typeof(T).Name;
            return shop.gameObject;
        }

        // The player's profile screen, shown.
        static GameProfileController GameProfile()
        {
            GameProfileController profile = Arrays(GameHost.Prefab<GameProfileController>(Assets()));
            Slot(profile, "selectUserIconCheck", Enumerable.Range(0, 4).Select(i => new GameObject("check" + i)).ToArray());
            LangButton lang = GameHost.Prefab<LangButton>(Assets());
            At<Text>(lang, "Text");
            Slot(profile, "langButtonPref", lang.gameObject);
            foreach (string toggle in new[] { "volBtn", "musicBtn" })
            {
                At<Image>(Field<ToggleButton>(profile, toggle), "toggleLeft");
                At<Image>(Field<ToggleButton>(profile, toggle), "toggleRight");
            }
            Field<ToggleButton>(profile, "musicBtn").playerPrefsKey = "music";
            profile.transform.SetParent(null);
            EngineHost.RunFrame();
            return profile;
        }

        // The lobby's controller, tagged as in the scene, with these screen prefabs (a tag stands for a blank screen).
        static UIController Ui(params object[] screens)
        {
            UIController ui = Arrays(GameHost.Prefab<UIController>());
            ui.gameObject.tag = "UIController";
            Slot(ui, "screenPrefabs", screens.Select(s => s as GameObject ?? Screen((string)s)).ToArray());
            EngineHost.RunFrame();
            return ui;
        }

        static GameObject Screen(string tag)
        {
            GameObject go = new GameObject(tag);
            go.tag = tag;
            go.transform.SetParent(Assets());
            return go;
        }

        static Transform assets;

        // Prefabs live under an inactive root: they wake only when instantiated.
        static Transform Assets()
        {
            if (assets == null)
            {
                assets = new GameObject("Assets").transform;
                assets.gameObject.SetActive(false);
            }
            return assets;
        }

        // Unity gives serialized arrays that the inspector leaves empty as empty arrays.
        static T Arrays<T>(T c) where T : Component
        {
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (f.FieldType.IsArray && f.GetValue(c) == null)
                    f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
            return c;
        }

        // The child at this path under c (made where missing) with a T.
        static T At<T>(Component c, string path) where T : Component
        {
            Transform t = c.transform;
            foreach (string name in path.Split('/'))
            {
                Transform next = t.Find(name);
                if (next == null)
                {
                    next = new GameObject(name).transform;
                    next.SetParent(t);
                }
                t = next;
            }
            return t.GetComponent<T>() ?? t.gameObject.AddComponent<T>();
        }

        static void Texts(Component c, string prefix, params string[] paths)
        {
            foreach (string path in paths)
                At<Text>(c, prefix + path);
        }

        static void Slot(object c, string name, object value)
        {
            c.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(c, value);
        }

        static T Field<T>(object c, string name)
        {
            return (T)c.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(c);
        }
    }
}
