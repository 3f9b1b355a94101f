/*
 * Drives the main menu and the windows and web pages it leads to, with a local ContentServer
 * running inside each using block. The first test hand-wires a learning-card scroll view and
 * checks three things: each menu button opens its window, the cards' home button returns at once,
 * and the network buttons hide offline. The second covers the cartoon-city page holding the rest
 * timer, the more-apps icons that open an app or a page, and the daily cap on the pop-up ad. The
 * third walks from the street into the store, leaves and comes back to the waiting first customer.
 * Phone state such as the network and installed packages is changed through Device.Phone and set
 * back within the test that changes it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using Xunit;

namespace Game.Tests
{
    /// <summary>The street and the main menu with the windows it opens.</summary>
    public class MenuTests
    {
        [Fact]
        public void MainMenuButtonsOpenTheirWindowsTheCardsGoHomeAtOnceAndOfflineTheNetworkItemsHide()
        {
            TestHost.Game();
            TestHost.PlaceMainMenu();
            // The learning-card scroll view needs a ScrollRect whose content has a grid layout,
            // and its private template needs an _items array of three inactive card items parented
            // under it. All of these are built before the window is ever opened.
            var view = (LearningCardScrollView)TestHost.Get(TestHost.PlaceWindow<UILearningCard>(EUITYPE.LearningCard), "_scrollView");
            var content = new GameObject("content");
            content.AddComponent<GridLayoutGroup>();
            content.transform.SetParent(view.transform, false);
            view.gameObject.AddComponent<ScrollRect>().content = (RectTransform)content.transform;
            var items = new UILearningCardItem[3];
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = new GameObject("card" + i).AddComponent<UILearningCardItem>();
                TestHost.Fill(items[i]);
                items[i].transform.SetParent(((Component)TestHost.Get(view, "_template")).transform, false);
                items[i].gameObject.SetActive(false);
            }
            TestHost.Set(TestHost.Get(view, "_template"), "_items", items);
            TestHost.PlaceNews();
            TestHost.PlaceParentLock();
            // The server stops when this block ends, so the menu's three buttons are checked only
            // while it runs.
            using (ContentServer.Server.Start())
            {
                ProxyNetData.Instance.InitNetData();
                // Waits until the discovery ad has been fetched before the menu opens.
                TestHost.RunUntil(() => ProxyNetData.Instance.DiscoveryAd != null);
                UIManager.Instance.OpenUI(EUITYPE.MainMenu);
                Engine.Run(0.3f);
                var menu = TestHost.Window<UIMainMenu>(EUITYPE.MainMenu);
                // Each pair is a private button field of the menu and the window its tap must
                // open. The button must be visible, and the opened window is closed and given 0.3
                // s before the next tap.
                foreach (var (button, window) in new[] { ("NewsBtn", EUITYPE.Discovery), ("SettingBtn", EUITYPE.ParentLock), ("CardBtn", EUITYPE.LearningCard) })
                {
                    Assert.True(((Button)TestHost.Get(menu, button)).gameObject.activeSelf);
                    TestHost.Tap(menu, button);
                    UIBase opened = TestHost.Window<UIBase>(window);
                    Assert.NotNull(opened);
                    UIManager.Instance.CloseUI(opened);
                    Engine.Run(0.3f);
                }
            }

            ((Button)TestHost.Get(TestHost.Window<UIMainMenu>(EUITYPE.MainMenu), "CardBtn")).onClick.Invoke();
            // One engine step after the direct onClick lets the cards window open. The home tap
            // must unload it at once and leave the menu's _handelAble flag true.
            Engine.Step();
            TestHost.Tap(TestHost.Window<UILearningCard>(EUITYPE.LearningCard), "_homeBtn");
            Assert.Null(UIManager.Instance.GetLoadedUI(EUITYPE.LearningCard));
            Assert.True((bool)TestHost.Get(TestHost.Window<UIMainMenu>(EUITYPE.MainMenu), "_handelAble"));

            UIManager.Instance.OpenUI(EUITYPE.LearningCard);
            var cards = (LearningCardScrollView)TestHost.Get(TestHost.Window<UILearningCard>(EUITYPE.LearningCard), "_scrollView");
            // The load dictionary holds one entry, fruit_none. After LoadCardMesh and 0.2 s, the
            // _loadCnt counter must be 0 again even for that entry.
            TestHost.Set(cards, "_loadGoodsDic", new Dictionary<string, List<string>> { { "fruit", new List<string> { "fruit_none" } } });
            cards.LoadCardMesh();
            Engine.Run(0.2f);
            Assert.Equal(0, TestHost.Get(cards, "_loadCnt"));
            UIManager.Instance.CloseUI(EUITYPE.LearningCard);

            // The menu is closed before the network is set to none and reopened afterwards. Its
            // three network buttons must then all be hidden, and wifi is restored at the end.
            UIManager.Instance.CloseUI(EUITYPE.MainMenu);
            Device.Phone.SetNetwork("none");
            Engine.Run(0.1f);
            UIManager.Instance.OpenUI(EUITYPE.MainMenu);
            Engine.Run(0.3f);
            foreach (string button in new[] { "NewsBtn", "AnimaCityBtn", "AppRecommendBtn" })
            {
                Assert.False(((Button)TestHost.Get(TestHost.Window<UIMainMenu>(EUITYPE.MainMenu), button)).gameObject.activeSelf);
            }
            Device.Phone.SetNetwork("wifi");
        }

        [Fact]
        public void CartoonCityHoldsTheRestTimerWhileItsPageIsOpenMoreAppsOpensAnAppOrItsPageAndThePopUpAdCountsItsShowsADay()
        {
            // Places the menu, the cartoon-city window, the more-apps window, whose two icon
            // templates each get a filled UIMoreAppRecIcon, and the tip ad.
            GameManager game = TestHost.Game();
            TestHost.PlaceMainMenu();
            TestHost.PlaceWindow<UIAnimaCity>(EUITYPE.AnimaCity);
            UIMoreApp moreApp = TestHost.PlaceWindow<UIMoreApp>(EUITYPE.MoreApp);
            foreach (string template in new[] { "AppTemp1", "AppTemp2" })
            {
                TestHost.Fill(((Component)TestHost.Get(moreApp, template)).gameObject.AddComponent<UIMoreAppRecIcon>());
            }
            TestHost.PlaceWindow<UITipAd>(EUITYPE.TipAd);
            // Deletes today's counter, keyed by the fixed prefix plus the current short date, so
            // the day's show count starts at zero.
            PlayerPrefs.DeleteKey("tipAdShowTimesKey" + System.DateTime.Now.ToShortDateString());
            using (ContentServer.Server.Start())
            {
                ProxyNetData.Instance.InitNetData();
                TestHost.RunUntil(() => ProxyNetData.Instance.AppRecommend != null && ProxyNetData.Instance.PopAdInfo != null);
                // Reflection reaches the menu's private static _tipAdShowed and _isMoreAppShowed
                // fields. Each loop pass clears them before opening the menu, so every opening
                // behaves like a new launch.
                var launch = System.Array.ConvertAll(new[] { "_tipAdShowed", "_isMoreAppShowed" }, f => typeof(UIMainMenu).GetField(f, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static));
                // Expected daily counts after three openings: 1, then 2, then still 2. The pop-up
                // ad is therefore not shown a third time on the same day.
                foreach (int shown in new[] { 1, 2, 2 })
                {
                    foreach (var flag in launch) flag.SetValue(null, false);
                    UIManager.Instance.OpenUI(EUITYPE.MainMenu);
                    Engine.Run(0.3f);
                    Assert.Equal(shown, UITipAd.TodayShowedTimes());
                    UIManager.Instance.CloseUI(EUITYPE.TipAd);
                    UIManager.Instance.CloseUI(EUITYPE.MoreApp);
                    UIManager.Instance.CloseUI(EUITYPE.MainMenu);
                    Engine.Run(0.1f);
                }
                UIManager.Instance.OpenUI(EUITYPE.MainMenu);
                Engine.Run(0.3f);
                var menu = TestHost.Window<UIMainMenu>(EUITYPE.MainMenu);

                // Cartoon city opens UIAnimaCity.URL in the phone's web view and sets
                // _isIgnoreRestTime. Closing the web view must unload the window and clear the
                // flag again.
                TestHost.Tap(menu, "AnimaCityBtn");
                Assert.Equal(UIAnimaCity.URL, Device.Phone.WebView);
                Assert.True(game._isIgnoreRestTime);
                Device.Phone.CloseWebView();
                Engine.Run(0.1f);
                Assert.Null(UIManager.Instance.GetLoadedUI(EUITYPE.AnimaCity));
                Assert.False(game._isIgnoreRestTime);

                // With example.counting installed, its icon opens that app directly. The
                // example.colour icon, whose package is not installed, opens a web page ending in
                // /page/colour.
                Device.Phone.InstalledPackages.Add("example.counting");
                TestHost.Tap(menu, "AppRecommendBtn");
                var icons = TestHost.Window<UIMoreApp>(EUITYPE.MoreApp).GetComponentsInChildren<UIMoreAppRecIcon>();
                TestHost.Call(System.Array.Find(icons, i => i.PackageName == "example.counting"), "OnButtonClick");
                Assert.Equal("example.counting", Device.Phone.OpenedApp);
                TestHost.Call(System.Array.Find(icons, i => i.PackageName == "example.colour"), "OnButtonClick");
                Assert.EndsWith("/page/colour", Device.Phone.WebView);
                Device.Phone.InstalledPackages.Remove("example.counting");
                Device.Phone.CloseWebView();
            }
        }

        [Fact]
        public void StreetOpensTheMainMenuOnceTheWelcomeHasPlayedAndPlayWalksIntoTheStoreWhereTheFirstCustomerWaitsAcrossALeave()
        {
            // The score is set for the store's shelves, the click-customer guide is marked not
            // done so it can show, and the outside step is flagged as a first entry.
            TestHost.FreshScore(9, 1);
            GameManager game = TestHost.Game();
            TestHost.PlaceWindow<UIMainMenu>(EUITYPE.MainMenu);
            TestHost.PlaceWindow<UISupermarketFar>(EUITYPE.SupermarketFar);
            TestHost.PlaceWindow<UIShoppingListWin>(EUITYPE.ShoppingListWin);
            TestHost.PlaceWindow<UIGuide>(EUITYPE.Guide);
            GuideManager guide = GuideManager.Instance;
            guide.SetGuideState(EGUIDENAME.Guide_ClickCustomer, false);
            TestHost.Set(game.GetGameStep(EGAMESTEP.Outside), "_isFirstEnter", true);
            TestHost.GoStep(EGAMESTEP.Outside);
            // After 4 s of the welcome the menu is still not loaded; another half second lets it
            // open.
            Engine.Run(4f);
            Assert.Null(UIManager.Instance.GetLoadedUI(EUITYPE.MainMenu));
            Engine.Run(0.5f);

            // PlayGameBtn closes the menu at once, but the step stays Outside until the walk into
            // the store finishes within 3 s.
            TestHost.Tap(TestHost.Window<UIMainMenu>(EUITYPE.MainMenu), "PlayGameBtn");
            Assert.Null(UIManager.Instance.GetLoadedUI(EUITYPE.MainMenu));
            Assert.Equal(EGAMESTEP.Outside, ProxyGame.Instance.CurrentGameStep);
            Engine.Run(3f);
            Assert.Equal(EGAMESTEP.Inside, ProxyGame.Instance.CurrentGameStep);
            var inside = (InsideManager)game.GetGameStep(EGAMESTEP.Inside);
            var customers = (Dictionary<string, Customer>)TestHost.Get(inside, "_customerDic");
            inside.Reset(); // as on a new phone, no customer has come in yet
            // Waits for the first customer to arrive and the guide to appear.
            TestHost.RunUntil(() => customers.Count > 0 && guide.GuideShow);
            Engine.Run(0.5f); // the shelves finish building

            // Leaves by the return button and walks back in. The click-customer guide must still
            // show and customers must still be clickable after the leave.
            TestHost.Tap(TestHost.Window<UISupermarketFar>(EUITYPE.SupermarketFar), "_returnBtn");
            TestHost.WaitStep(EGAMESTEP.Outside);
            TestHost.Tap(TestHost.Window<UIMainMenu>(EUITYPE.MainMenu), "PlayGameBtn");
            TestHost.WaitStep(EGAMESTEP.Inside);
            Engine.Run(0.5f);
            Assert.True(guide.GuideShow);
            Assert.Equal(EGUIDENAME.Guide_ClickCustomer, guide.CurGuideName);
            Assert.True((bool)TestHost.Get(inside, "_canClickCustomer"));
            // Selecting the only customer opens the shopping-list window, which is cancelled. The
            // guide is then marked done again before the test returns to the street.
            TestHost.Call(inside, "SelectCustomer", System.Linq.Enumerable.Single(customers.Values));
            TestHost.Tap(TestHost.Window<UIShoppingListWin>(EUITYPE.ShoppingListWin), "_cancelBtn");

            guide.SetGuideState(EGUIDENAME.Guide_ClickCustomer, true);
            TestHost.GoStep(EGAMESTEP.Outside);
        }
    }
}
