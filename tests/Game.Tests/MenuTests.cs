using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using Xunit;

namespace Game.Tests
{
    /// <summary>The street and the main menu with the windows it opens.</summary>
    public class MenuTests
    {
        static T Window<T>(EUITYPE type) where T : UIBase
        {
            return (T)UIManager.Instance.GetLoadedUI(type);
        }

        static void Tap(UIBase window, string button)
        {
            ((Button)TestHost.Get(window, button)).onClick.Invoke();
            Engine.Run(0.2f);
        }

        /// <summary>Places the more-apps window with an app icon in each of its two templates.</summary>
        static void PlaceMoreApps()
        {
            UIMoreApp moreApp = TestHost.PlaceWindow<UIMoreApp>(EUITYPE.MoreApp);
            foreach (string template in new[] { "AppTemp1", "AppTemp2" })
            {
                TestHost.Fill(((Component)TestHost.Get(moreApp, template)).gameObject.AddComponent<UIMoreAppRecIcon>());
            }
        }

        [Fact]
        public void MainMenuButtonsOpenTheirWindowsTheCardsGoHomeAtOnceAndOfflineTheNetworkItemsHide()
        {
            TestHost.Game();
            TestHost.PlaceMainMenu();
            TestHost.PlaceLearningCards();
            TestHost.PlaceNews();
            TestHost.PlaceWindow<UIAnimaCity>(EUITYPE.AnimaCity);
            PlaceMoreApps();
            TestHost.PlaceParentLock();
            using (ContentServer.Server.Start())
            {
                ProxyNetData.Instance.InitNetData();
                for (int i = 0; i < 100 && ProxyNetData.Instance.DiscoveryAd == null; i++) Engine.Run(0.05f);
                UIManager.Instance.OpenUI(EUITYPE.MainMenu);
                Engine.Run(0.3f);
                var menu = Window<UIMainMenu>(EUITYPE.MainMenu);
                foreach (var (button, window) in new[] { ("NewsBtn", EUITYPE.Discovery), ("AnimaCityBtn", EUITYPE.AnimaCity), ("AppRecommendBtn", EUITYPE.MoreApp),
                    ("SettingBtn", EUITYPE.ParentLock), ("CardBtn", EUITYPE.LearningCard) })
                {
                    Assert.True(((Button)TestHost.Get(menu, button)).gameObject.activeSelf);
                    Tap(menu, button);
                    UIBase opened = UIManager.Instance.GetLoadedUI(window);
                    Assert.NotNull(opened);
                    UIManager.Instance.CloseUI(opened);
                    Engine.Run(0.3f);
                }
            }

            ((Button)TestHost.Get(Window<UIMainMenu>(EUITYPE.MainMenu), "CardBtn")).onClick.Invoke();
            Engine.Step();
            Tap(Window<UILearningCard>(EUITYPE.LearningCard), "_homeBtn");
            Assert.Null(Window<UILearningCard>(EUITYPE.LearningCard));
            Assert.True((bool)TestHost.Get(Window<UIMainMenu>(EUITYPE.MainMenu), "_handelAble"));

            UIManager.Instance.CloseUI(EUITYPE.MainMenu);
            Device.Phone.SetNetwork("none");
            Engine.Run(0.1f);
            UIManager.Instance.OpenUI(EUITYPE.MainMenu);
            Engine.Run(0.3f);
            foreach (string button in new[] { "NewsBtn", "AnimaCityBtn", "AppRecommendBtn" })
            {
                Assert.False(((Button)TestHost.Get(Window<UIMainMenu>(EUITYPE.MainMenu), button)).gameObject.activeSelf);
            }
            Device.Phone.SetNetwork("wifi");
            UIManager.Instance.CloseUI(EUITYPE.MainMenu);
            Engine.Run(0.1f);
        }

        [Fact]
        public void CartoonCityHoldsTheRestTimerWhileItsPageIsOpenMoreAppsOpensAnAppOrItsPageAndThePopUpAdCountsItsShowsADay()
        {
            GameManager game = TestHost.Game();
            TestHost.PlaceMainMenu();
            TestHost.PlaceWindow<UIAnimaCity>(EUITYPE.AnimaCity);
            PlaceMoreApps();
            TestHost.PlaceWindow<UITipAd>(EUITYPE.TipAd);
            PlayerPrefs.DeleteKey("tipAdShowTimesKey" + System.DateTime.Now.ToShortDateString());
            using (ContentServer.Server.Start())
            {
                ProxyNetData.Instance.InitNetData();
                for (int i = 0; i < 100 && (ProxyNetData.Instance.AppRecommend == null || ProxyNetData.Instance.PopAdInfo == null); i++) Engine.Run(0.05f);
                var launch = System.Array.ConvertAll(new[] { "_tipAdShowed", "_isMoreAppShowed" }, f => typeof(UIMainMenu).GetField(f, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static));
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
                var menu = Window<UIMainMenu>(EUITYPE.MainMenu);

                Tap(menu, "AnimaCityBtn");
                Assert.Equal(UIAnimaCity.URL, Device.Phone.WebView);
                Assert.True(game._isIgnoreRestTime);
                Device.Phone.CloseWebView();
                Engine.Run(0.1f);
                Assert.Null(Window<UIAnimaCity>(EUITYPE.AnimaCity));
                Assert.False(game._isIgnoreRestTime);

                Device.Phone.InstalledPackages.Add("example.counting");
                Tap(menu, "AppRecommendBtn");
                var icons = Window<UIMoreApp>(EUITYPE.MoreApp).GetComponentsInChildren<UIMoreAppRecIcon>();
                var click = typeof(UIMoreAppRecIcon).GetMethod("OnButtonClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                click.Invoke(System.Array.Find(icons, i => i.PackageName == "example.counting"), null);
                Assert.Equal("example.counting", Device.Phone.OpenedApp);
                click.Invoke(System.Array.Find(icons, i => i.PackageName == "example.colour"), null);
                Assert.EndsWith("/page/colour", Device.Phone.WebView);
                Device.Phone.InstalledPackages.Remove("example.counting");
                Device.Phone.CloseWebView();
                UIManager.Instance.CloseUI(EUITYPE.MoreApp);
                UIManager.Instance.CloseUI(EUITYPE.MainMenu);
                Engine.Run(0.1f);
            }
        }

        [Fact]
        public void StreetOpensTheMainMenuOnceTheWelcomeHasPlayedAndPlayWalksIntoTheStore()
        {
            DataTests.FreshScore(9, 1);
            GameManager game = TestHost.Game();
            TestHost.PlaceWindow<UIMainMenu>(EUITYPE.MainMenu);
            TestHost.Set(game.GetGameStep(EGAMESTEP.Outside), "_isFirstEnter", true);
            TestHost.GoStep(EGAMESTEP.Outside);
            Engine.Run(4f);
            Assert.Null(Window<UIMainMenu>(EUITYPE.MainMenu));
            Engine.Run(0.5f);

            Tap(Window<UIMainMenu>(EUITYPE.MainMenu), "PlayGameBtn");
            Assert.Null(Window<UIMainMenu>(EUITYPE.MainMenu));
            Assert.Equal(EGAMESTEP.Outside, ProxyGame.Instance.CurrentGameStep);
            Engine.Run(3f);
            Assert.Equal(EGAMESTEP.Inside, ProxyGame.Instance.CurrentGameStep);
            Engine.Run(0.5f);
            TestHost.GoStep(EGAMESTEP.Outside);
            UIManager.Instance.CloseUI(EUITYPE.MainMenu);
            Engine.Step();
        }
    }
}
