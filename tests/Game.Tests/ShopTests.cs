/*
 * Exercises the in-game purchase flows on a booted GameHost: the crystal shop, the offer windows
 * and the offers button against GoogleIAB's test price and payment hooks, the store manager's
 * replay of unconsumed purchases, and quests and chests against the server data in host.State.
 * Each test boots its own host inside a using block and builds its window with GameHost.Prefab. It
 * then waits on RunUntil conditions and checks texts, balances and receipts. Private helpers
 * assemble the prefabs each window needs, set the UI controller's screens and read the billing
 * manager's unconsumed list by reflection. Tests that change the process culture or TZ restore
 * them in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Crystal shop, offers and the billing handler against the billing stand-in (unpaid unless the
    /// test pays), quests and chests against the server stand-in.
    /// </summary>
    public class ShopTests
    {
        [Fact]
        public void CrystalShopShowsStoreProductsAndCreditsOnlyAPaidPurchase()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                // The plate is named after product preset3 and starts hidden, so the wait below
                // passes only once the shop has activated it.
                CristallShop shop = Shop(out GameObject plate);
                Assert.True(GameHost.RunUntil(() => plate.activeSelf));
                // The helper pre-fills Button/Text with "Button", and the shop adds the store
                // price after that label. No price was set for preset3, so it reads 0.00 USD.
                Assert.Equal("Button 0.00 USD", GameHost.At<Text>(plate.transform, "Button/Text").text);
                Assert.Equal("+550", GameHost.At<Text>(plate.transform, "CountText").text);

                // The crystal balance is taken before buying so the credit can be checked as a
                // difference rather than as an absolute count.
                int crystals = TeamData.items[3].Count;
                // No payment has been queued, so this purchase ends unpaid: the loading text
                // reports it and no receipt reaches the server state.
                shop.Buy(plate);
                Assert.True(GameHost.RunUntil(() => GameHost.At<Text>(shop, "loadingText").text.Contains("not paid")));
                Assert.Empty(host.State.Receipts);

                // This marks the next purchase as paid with token-1. ConsoleOf collects what the
                // block writes, so the second Buy must log the MATBinding purchase event, credit
                // 550 crystals and send the token as a receipt.
                GoogleIAB.TestCompleteNextPurchase("token-1");
                Assert.Contains("MATBinding.MeasureEvent: purchase", GameHost.ConsoleOf(() =>
                {
                    shop.Buy(plate);
                    Assert.True(GameHost.RunUntil(() => TeamData.items[3].Count == crystals + 550));
                }));
                Assert.Equal(new[] { "token-1" }, host.State.Receipts);
                // The paid purchase must also be consumed, which empties the billing manager's
                // owned list.
                Assert.True(GameHost.RunUntil(() => Owned().Count == 0));
            }
        }

        [Fact]
        public void PaymentKeepsItsTokenWhereThePriceHasADecimalComma()
        {
            // CurrentCulture is shared by the thread, so it is saved here and restored in finally
            // to keep the de-DE number format out of later tests.
            CultureInfo culture = CultureInfo.CurrentCulture;
            using (GameHost host = new GameHost())
                try
                {
                    host.Boot();
                    // de-DE writes decimals with a comma, so the 0.99 price below formats as 0,99.
                    // The purchase must still carry token-2 through to the receipts.
                    CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                    GoogleIAB.TestSetPrice("preset3", 0.99f);
                    CristallShop shop = Shop(out GameObject plate);
                    Assert.True(GameHost.RunUntil(() => plate.activeSelf));
                    GoogleIAB.TestCompleteNextPurchase("token-2");
                    shop.Buy(plate);
                    // This waits for any receipt, then checks that exactly token-2 arrived.
                    Assert.True(GameHost.RunUntil(() => host.State.Receipts.Count > 0));
                    Assert.Equal(new[] { "token-2" }, host.State.Receipts);
                }
                finally
                {
                    CultureInfo.CurrentCulture = culture;
                }
        }

        [Fact]
        public void OffersLoadWithStorePricesAndAPaidOfferGivesItsRewards()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Ui();
                // Only offer_starter gets a store price. With its 50% discount the renderer shows
                // 5 as the discount value, which is 2.50 doubled.
                GoogleIAB.TestSetPrice("offer_starter", 2.5f);
                OffersWnd wnd = GameHost.Prefab<OffersWnd>(null, w => w.offerPrefab = OfferPrefab());
                // Two offers come from the server data, and the three further updates let each
                // renderer fill in its texts and rewards before they are read.
                Assert.True(GameHost.RunUntil(() => wnd.offersContainer.transform.childCount == 2));
                GameHost.RunUntil(() => false, 3);

                OffersWndOfferRenderer starter = wnd.offersContainer.GetComponentsInChildren<OffersWndOfferRenderer>()[0];
                Assert.Equal("Starter offer", starter.titleText.text);
                Assert.Equal("2.50 USD", starter.priseText.text);
                Assert.Equal("5", starter.discountValueText.text);
                Assert.Equal("50%", starter.discountPercentText.text);
                Assert.Equal(2, starter.rewardContainer.transform.childCount);
                // Loading the offers records each ad id's product code in completeAdsIds; here ad
                // 1 maps to offer_starter.
                Assert.Equal("offer_starter", TeamData.completeAdsIds[1]);

                // The first press has no queued payment and ends in a not-paid message. The second
                // press is paid with token-3 and must credit 300 crystals.
                starter.handler_buyButton();
                Assert.True(GameHost.RunUntil(() => wnd.connectionText.text.Contains("not paid")));
                int crystals = TeamData.items[3].Count;
                GoogleIAB.TestCompleteNextPurchase("token-3");
                starter.handler_buyButton();
                Assert.True(GameHost.RunUntil(() => TeamData.items[3].Count == crystals + 300));
                // The paid offer leaves a single ad in the server state, then the purchase is
                // consumed and the loading view hides.
                Assert.Single(host.State.Ads.Elements());
                Assert.True(GameHost.RunUntil(() => Owned().Count == 0 && !wnd.loadingView.activeSelf));
            }
        }

        [Fact]
        public void SingleOfferPricesTheOffersOfTheLastReplyAndGoesBackWithoutAny()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                UIController ui = Ui("Lobby", "SingleOffer");
                // Lobby is opened first and SingleOffer on top of it without hiding it, so the
                // single view has a previous screen to return to.
                ui.GotoScreen("Lobby");
                ui.GotoScreenNotHidePrev("SingleOffer");
                // With an empty NewAds reply, a single view that finds no offers must go back to
                // Lobby by itself.
                TeamData.UpdateServerData(new XControls.Xml.XMLParser("<Response><NewAds /></Response>"));
                GameHost.Prefab<OffersWnd>(ui.CurrentScreen.transform, w => w.singleView = true);
                Assert.True(GameHost.RunUntil(() => ui.CurrentScreen.tag == "Lobby"));

                // The second reply has one ad, product b with id 8 and 90 left. The new window
                // must show only that offer and keep its back button.
                TeamData.UpdateServerData(new XControls.Xml.XMLParser("<Response><NewAds><Ad ProductCode=\"b\"><Id>8</Id><ActiveTimeLeft>90</ActiveTimeLeft></Ad></NewAds></Response>"));
                TeamData.showOffers = false;
                OffersWnd wnd = GameHost.Prefab<OffersWnd>(null, w => { w.singleView = true; w.offerPrefab = OfferPrefab(); w.gameObject.AddComponent<Canvas>(); });
                Assert.True(GameHost.RunUntil(() => wnd.offersContainer.transform.childCount == 1));
                GameHost.RunUntil(() => false, 2);
                Assert.True(wnd.BtnBack.activeSelf);
                // No store price was set for b, so it shows as 0.00 USD.
                Assert.Equal("0.00 USD", wnd.offersContainer.GetComponentInChildren<OffersWndOfferRenderer>().priseText.text);
                Assert.Equal("b", TeamData.completeAdsIds[8]);
            }
        }

        [Fact]
        public void OffersButtonCountsDownToTheNextOfferAndShowsAgainWhenOffersCome()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                OffersButton button = GameHost.Prefab<OffersButton>();
                // With zero time left, the countdown text is hidden.
                TeamData.offersTimeLeft = 0;
                GameHost.RunUntil(() => false, 2);
                Assert.False(button.timeRemainText.enabled);

                // The reply lists two ads ending at 30 and 90. The button counts down from
                // MinActiveTimeLeft, 30, so after a moment its text starts with 29.
                TeamData.UpdateServerData(new XControls.Xml.XMLParser("<Response><AdsInfo><MinActiveTimeLeft>30</MinActiveTimeLeft><Count>2</Count></AdsInfo><NewAds>"
                    + "<Ad ProductCode=\"a\"><Id>7</Id><ActiveTimeLeft>30</ActiveTimeLeft></Ad><Ad ProductCode=\"b\"><Id>8</Id><ActiveTimeLeft>90</ActiveTimeLeft></Ad></NewAds></Response>"));
                TeamData.showOffers = false;
                GameHost.RunUntil(() => false, 2);
                Assert.True(button.timeRemainText.enabled);
                Assert.StartsWith("29", button.timeRemainText.text);

                // Moving initServerTime 31 minutes back puts the clock past the first ad. The time
                // left then moves on to the second ad's 90, and the text stays shown.
                TeamData.initServerTime = DateTime.Now.AddMinutes(-31);
                GameHost.RunUntil(() => false, 2);
                Assert.Equal(90, TeamData.offersTimeLeft);
                Assert.True(button.timeRemainText.enabled);

                // At 91 minutes back both ads are over, and the text hides again.
                TeamData.initServerTime = DateTime.Now.AddMinutes(-91);
                GameHost.RunUntil(() => false, 2);
                Assert.False(button.timeRemainText.enabled);
            }
        }

        [Fact]
        public void StoreManagerReplaysUnconsumedPurchasesOnItsRoutes()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                // This maps ad id 2 to offer_hero, so a purchase of that product is tied to that
                // ad.
                TeamData.completeAdsIds[2] = "offer_hero";
                int crystals = TeamData.items[3].Count, cards = TeamData.items[48].Count;
                // Both purchases are paid before any StoreManager exists, so they stay unconsumed
                // until one starts.
                GoogleIAB.TestCompleteNextPurchase("token-4");
                GoogleIAB.purchaseProduct("preset2");
                GoogleIAB.TestCompleteNextPurchase("token-5");
                GoogleIAB.purchaseProduct("offer_hero");
                GameHost.RunUntil(() => false, 2);

                // Starting StoreManager replays them in purchase order: preset2 and offer_hero
                // each add 100 crystals and offer_hero also adds 10 cards. Both tokens go to the
                // receipts, and ad 2 is dropped from the server's ads.
                GameHost.Prefab<StoreManager>();
                Assert.True(GameHost.RunUntil(() => Owned().Count == 0));
                Assert.Equal(new[] { "token-4", "token-5" }, host.State.Receipts);
                Assert.Equal(crystals + 100 + 100, TeamData.items[3].Count);
                Assert.Equal(cards + 10, TeamData.items[48].Count);
                Assert.DoesNotContain(host.State.Ads.Elements(), ad => ad.Element("Id").Value == "2");
            }
        }

        [Fact]
        public void QuestsLoadWithProgressAndTimersAndADoneQuestGivesItsReward()
        {
            using (GameHost host = new GameHost())
            {
                // The server gets one of item 28 before boot; with it, the collector quest (id 2)
                // reads 100% and offers Get.
                host.State.Add(28, 1);
                host.Boot();
                Ui();
                QuestItemRenderer[] cards = Quests(out ToolTip tip);
                QuestItemRenderer evening = cards.Single(c => c.quest.Id == 5), collector = cards.Single(c => c.quest.Id == 2);
                Assert.Equal("Evening match", evening.TitleText.text);
                // The evening quest's timer runs from just under 24 hours.
                Assert.StartsWith("23:59:", evening.TimerText.text);
                Assert.Equal("100%", collector.RightCircleText.text);
                Assert.Equal("Get", collector.GetButton.GetComponentInChildren<Text>().text);
                // Pressing the timer puts the time-left text into the shared tooltip.
                evening.handler_timerDown();
                Assert.Equal("Time left for this quest", tip.text.text);

                int crystals = TeamData.items[3].Count;
                // Claiming the done quest must credit 20 crystals and enable the card's Animator,
                // which the helper left disabled. It must also leave four quests in the server
                // data.
                collector.handler_searchGetButton();
                Assert.True(GameHost.RunUntil(() => TeamData.items[3].Count == crystals + 20));
                Assert.True(collector.GetComponent<Animator>().enabled);
                Assert.Equal(4, host.State.Quests.Elements().Count());
            }
        }

        [Fact]
        public void UnfinishedQuestsShowTheirKindAndLeadWhereTheyAreDone()
        {
            using (GameHost host = new GameHost())
            {
                // Mission 2 is changed before boot (IsBig and rewards 25,28), so the collector
                // quest is unfinished at 67%.
                var passed = host.State.Auth.Element("Missions").Elements().First(m => m.Element("Id").Value == "2");
                passed.SetElementValue("IsBig", "true");
                passed.SetElementValue("MissionRewards", "25,28");
                host.Boot();
                UIController ui = Ui("Lobby");
                QuestItemRenderer[] cards = Quests(out ToolTip tip);
                // The evening quest's Get button is not interactable.
                Assert.False(cards.Single(c => c.quest.Id == 5).GetButton.interactable);
                QuestHeroRenderer[] pack = cards.Single(c => c.quest.Id == 4).BottomListContent.GetComponentsInChildren<QuestHeroRenderer>();
                // Quest 4's hero pack marks only its first hero.
                Assert.Equal(new[] { true, false, false }, pack.Select(h => h.marker.activeSelf));

                QuestItemRenderer collector = cards.Single(c => c.quest.Id == 2);
                Assert.Equal("67%", collector.RightCircleText.text);
                // On an unfinished quest the same button leads to where the quest is done: it
                // selects level 2 and stays on Lobby.
                collector.handler_searchGetButton();
                Assert.Equal(2, LevelInfo.Current.ID);
                Assert.Equal("Lobby", ui.CurrentScreen.tag);
            }
        }

        [Fact]
        public void ChestIsFreeWhenItsTimerAllowsThenBoughtAndGivesItemsOrAHero()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                ChestsWnd wnd = Chests(out UIController ui);
                int gold = TeamData.items[2].Count;
                // The first press is free because the timer allows it: it gives 200 gold, shows
                // the after-buy window and two rewards, and leaves two free chests on chests[1].
                wnd.LeftChest.handler_button_get();
                Assert.True(GameHost.RunUntil(() => TeamData.items[2].Count == gold + 200));
                Assert.True(wnd.AfterBuyWnd.activeSelf);
                Assert.Equal(2, TeamData.chests[1].CountLeft);
                GameHost.RunUntil(() => false, 2);
                Assert.Equal(2, wnd.RewardsListCont.childCount);

                // The second press must pay. The 500 price is taken and 200 is given, while
                // CountLeft stays at 2.
                wnd.LeftChest.handler_button_get();
                Assert.True(GameHost.RunUntil(() => TeamData.items[2].Count == gold + 200 - 500 + 200));
                Assert.Equal(2, TeamData.chests[1].CountLeft);

                // 20 minutes on, the other chest: the first one's countdown goes on (240 - 20).
                host.Pass(20);
                // The right chest must unlock hero 18 and open an UnlockScreen for that player.
                wnd.RightChest.handler_button_get();
                Assert.True(GameHost.RunUntil(() => TeamData.players[18].IsAvailable));
                Assert.True(GameHost.RunUntil(() => GameObject.Find("UnlockScreen(Clone)") != null));
                Assert.Equal(TeamData.players[18], GameObject.Find("UnlockScreen(Clone)").GetComponent<UnlockScreen>().player);
                Assert.InRange(Helper.GetCurrentTimeLeft(TeamData.chests[1].TimeToNextLeft).TotalMinutes, 219, 220);

                // Its cooldown over, the first chest is free again.
                host.Pass(220);
                wnd.LeftChest.handler_button_get();
                // CountLeft falling to 1 shows the chest was taken free, and the gold rises by
                // another 200 with no price paid.
                Assert.True(GameHost.RunUntil(() => TeamData.chests[1].CountLeft == 1));
                Assert.Equal(gold + 200 - 500 + 200 + 200, TeamData.items[2].Count);
            }
        }

        [Fact]
        public void ChestShortOfItsPriceOpensTheShopThatSellsIt()
        {
            using (GameHost host = new GameHost())
            {
                // A 60-minute countdown on every chest means neither chest is free.
                foreach (var chest in host.State.Auth.Element("Chests").Elements())
                    chest.SetAttributeValue("TimeToNextLeft", "60");
                // Gold and crystals are lowered so neither chest is affordable. The final checks
                // find 400 and 50 left, so nothing was spent.
                host.State.Add(2, -4600);
                host.State.Add(3, -150);
                host.Boot();
                ChestsWnd wnd = Chests(out UIController ui);
                // Short of the right chest's price, the window opens CristalShop at once with no
                // loading screen; the left chest likewise opens ExchangeShop.
                wnd.RightChest.handler_button_get();
                Assert.Equal("CristalShop", ui.CurrentScreen.tag);
                Assert.False(wnd.LoadingScreen.activeSelf);
                wnd.LeftChest.handler_button_get();
                Assert.Equal("ExchangeShop", ui.CurrentScreen.tag);
                // Even after ten updates, no currency has been taken and no hero unlocked.
                GameHost.RunUntil(() => false, 10);
                Assert.Equal(50, host.State.Count(3));
                Assert.Equal(400, host.State.Count(2));
                Assert.False(TeamData.players[18].IsAvailable);
            }
        }

        /// <summary>
        /// Builds the crystal shop with one hidden plate under its grid. Each of the plate's texts
        /// starts as the first segment of its path, so Button/Text reads "Button" until the shop
        /// writes the price.
        /// </summary>
        static CristallShop Shop(out GameObject plate)
        {
            CristallShop shop = GameHost.Prefab<CristallShop>();
            plate = new GameObject("preset3");
            plate.transform.SetParent(GameHost.At<Transform>(shop, "Back/Mask/RectScroll/Grid"));
            foreach (string path in new[] { "Name", "Desc", "Button/Text", "CountText" })
                GameHost.At<Text>(plate.transform, path).text = path.Split('/')[0];
            plate.SetActive(false);
            return shop;
        }

        /// <summary>The quest window with its card prefab, once the cards are made.</summary>
        static QuestItemRenderer[] Quests(out ToolTip tip)
        {
            // shown copies the out parameter because a C# lambda cannot capture an out parameter.
            ToolTip shown = tip = new GameObject("ToolTip", typeof(RectTransform), typeof(Animator)).AddComponent<ToolTip>();
            tip.text = new GameObject("Text", typeof(Text)).GetComponent<Text>();
            QuestsWnd wnd = GameHost.Prefab<QuestsWnd>(null, w => w.ToolTip = shown);
            QuestItemRenderer card = GameHost.Prefab<QuestItemRenderer>(GameHost.Assets(), c => c.questWind = wnd);
            wnd.QuestPrefab = card.gameObject;
            // The Animator starts disabled so a test can see the card enable it after a reward is
            // claimed.
            card.gameObject.AddComponent<Animator>().enabled = false;
            // A Text under the Get button gives GetComponentInChildren<Text> a label to read.
            new GameObject("Text", typeof(Text)).transform.SetParent(card.GetButton.transform);
            GameHost.Fill(card.CostPanelView);
            GameHost.Fill(card.leftBottomCostPanel);
            card.HeroRendererPrefab = GameHost.Prefab<QuestHeroRenderer>(GameHost.Assets()).gameObject;
            card.HeroRendererPrefab.AddComponent<Image>();
            card.ItemRendererPrefab = new GameObject("Item", typeof(RectTransform), typeof(Image));
            // The window makes five quest cards, and two more updates let them fill in.
            Assert.True(GameHost.RunUntil(() => wnd.QuestListGO.transform.childCount == 5));
            GameHost.RunUntil(() => false, 2);
            return wnd.QuestListGO.GetComponentsInChildren<QuestItemRenderer>();
        }

        static GameObject OfferPrefab()
        {
            // The reward prefab gets an Image and then becomes the offer prefab's reward renderer.
            OffersWndRewardRenderer reward = GameHost.Prefab<OffersWndRewardRenderer>(GameHost.Assets());
            reward.gameObject.AddComponent<Image>();
            return GameHost.Prefab<OffersWndOfferRenderer>(GameHost.Assets(), o => o.rewardRendererPrefab = reward.gameObject).gameObject;
        }

        static ChestsWnd Chests(out UIController ui)
        {
            // The CristalShop and ExchangeShop screens exist so that a chest the player is short
            // for can navigate to a shop.
            ui = Ui("CristalShop", "ExchangeShop");
            OffersWndRewardRenderer reward = GameHost.Prefab<OffersWndRewardRenderer>(GameHost.Assets());
            reward.gameObject.AddComponent<Image>();
            GameObject unlock = GameHost.Prefab<UnlockScreen>(GameHost.Assets()).gameObject;
            ChestsWnd wnd = GameHost.Prefab<ChestsWnd>(null, w =>
            {
                w.RewardRenderer = reward.gameObject;
                // Both chests share the window and the unlock-screen prefab, and their cost panels
                // are filled.
                w.LeftChest = GameHost.Prefab<ChestRenderer>(w.transform, c => { c.chestWind = w; c.unlockHeroPref = unlock; });
                w.RightChest = GameHost.Prefab<ChestRenderer>(w.transform, c => { c.chestWind = w; c.unlockHeroPref = unlock; });
                GameHost.Fill(w.LeftChest.cPanel);
                GameHost.Fill(w.RightChest.cPanel);
            });
            GameHost.RunUntil(() => false, 2);
            return wnd;
        }

        /// <summary>The lobby's controller, tagged as in the scene, with blank screens of these tags.</summary>
        static UIController Ui(params string[] screens)
        {
            UIController ui = GameHost.Prefab<UIController>();
            ui.gameObject.tag = "UIController";
            // screenPrefabs is private, so it is set by reflection. Each blank screen is named and
            // tagged with its tag, and Unity's tag setter throws for a tag the project does not
            // define.
            typeof(UIController).GetField("screenPrefabs", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(ui, screens.Select(tag => new GameObject(tag) { tag = tag }).ToArray());
            // One update lets the controller start with those screens.
            GameHost.RunUntil(() => false, 1);
            return ui;
        }

        /// <summary>The purchases the billing stand-in holds unconsumed.</summary>
        static List<GooglePurchase> Owned()
        {
            // This reads the private static instance and then its private owned list. If either
            // field is renamed, GetField returns null and the call throws.
            object manager = typeof(GoogleIABManager).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            return (List<GooglePurchase>)typeof(GoogleIABManager).GetField("owned", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager);
        }

        [Fact]
        public void ChestWithNoCostAsksForAFreeChestWhileItsCountdownRuns()
        {
            using (GameHost host = new GameHost())
            {
                foreach (var chest in host.State.Auth.Element("Chests").Elements())
                    chest.SetAttributeValue("TimeToNextLeft", "60");
                // The first chest loses its Costs element and the last gets an empty one. With the
                // countdown running, both presses must still finish loading and leave chests[1] at
                // 3.
                host.State.Auth.Element("Chests").Elements().First().Element("Costs").Remove();
                host.State.Auth.Element("Chests").Elements().Last().Element("Costs").RemoveNodes();
                host.Boot();
                ChestsWnd wnd = Chests(out UIController ui);
                foreach (ChestRenderer chest in new[] { wnd.LeftChest, wnd.RightChest })
                {
                    chest.handler_button_get();
                    Assert.True(GameHost.RunUntil(() => !wnd.LoadingScreen.activeSelf));
                }
                Assert.Equal(3, TeamData.chests[1].CountLeft);
            }
        }

        [Fact]
        public void QuestHoursShowInTheLocalDayWestOfUtc()
        {
            // TZ is process-wide, so it is saved here and restored in finally. The cache is
            // cleared both times so TimeZoneInfo.Local reads it again.
            string zone = Environment.GetEnvironmentVariable("TZ");
            // Etc/GMT+5 is UTC-5, because these zone names invert the sign.
            Environment.SetEnvironmentVariable("TZ", "Etc/GMT+5");
            TimeZoneInfo.ClearCachedData();
            try
            {
                using (GameHost host = new GameHost())
                {
                    var quest = host.State.Quests.Elements().Single(q => q.Element("Id").Value == "5");
                    // Read as minutes, 90 and 600 are 01:30 and 10:00 UTC. At UTC-5 that is the
                    // 20:30 to 05:00 the description must show.
                    quest.SetElementValue("FromTime", 90);
                    quest.SetElementValue("ToTime", 600);
                    host.Boot();
                    Ui();
                    Assert.Equal("Play a match between 20:30 and 05:00", Quests(out ToolTip tip).Single(c => c.quest.Id == 5).DescriptionText.text);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }
    }
}
