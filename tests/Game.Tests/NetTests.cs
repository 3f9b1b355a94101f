using System;
using System.Linq;
using Device;
using UnityEngine;
using UnityFramework;
using Xunit;

namespace Game.Tests
{
    /// <summary>The phone and the servers the game reaches: content fetches, news pages, no network, feedback mail, sharing.</summary>
    public class NetTests
    {
        static void RunUntil(Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++) Engine.Run(0.05f);
        }

        [Fact]
        public void InitNetDataFetchesEveryListFromTheContentServer()
        {
            TestHost.Game();
            using (ContentServer.Server.Start())
            {
                ProxyNetData net = ProxyNetData.Instance;
                net.InitNetData();
                RunUntil(() => net.PrivacyInfo != null && net.Navigation != null && net.AppRecommend != null && net.ShareData != null && net.ParentCenterAd != null
                    && net.StartAd != null && net.DiscoveryHot != null && net.PopAdInfo != null && net.VerUpInfo != null && net.AboutusInfo != null);

                Assert.Equal("Spring fair", net.StartAd.Title);
                Assert.Single(net.DiscoveryAd);
                Assert.Equal(2, net.DiscoveryHot[0].Id);
                Assert.Equal("Counting game", net.ParentCenterValue[0].Title);
                Assert.Equal("Play shopping with your child", net.ShareData.Info);
                Assert.Equal(5f, net.PopAdInfo.time);
                Assert.Equal("1.0.0", net.VerUpInfo.Version);
                Assert.EndsWith("/pic/about1.png", net.AboutusInfo.Page1ImageUrl);
                Assert.Equal(2, net.AppRecommend.Apps.Count);
                Assert.True(net.Navigation.DiscoveryShow);
                Assert.True(net.PrivacyInfo.Popup);
            }
        }

        [Fact]
        public void NewsRequestAddsItsPagesOfSixAndTellsTheNewsList()
        {
            TestHost.Game();
            using (ContentServer.Server.Start())
            {
                ProxyNetData net = ProxyNetData.Instance;
                net.DiscoveryValue = null;
                int told = 0;
                Callback onPage = () => told++;
                BroadcastManager.AddListener((ushort)EBROADCASTEVENT_UI.Discovery_TablePage, onPage);
                net.InitDiscover();
                RunUntil(() => told > 0);
                BroadcastManager.RemoveListener((ushort)EBROADCASTEVENT_UI.Discovery_TablePage, onPage);

                Assert.Equal(6, net.DiscoveryValue[0].Count);
                Assert.Equal(new[] { 7, 8 }, net.DiscoveryValue[1].Select(d => d.Id));
                Assert.False(net.DiscoveryValue.ContainsKey(2));
            }
        }

        [Fact]
        public void WithTheNetworkOffTheTipWindowRetriesOnceThenTakesTheNoNetworkPathAndWithItBackRefreshOpensTheNews()
        {
            TestHost.Game();
            TestHost.PlaceWindow<UITipWindow>(EUITYPE.TipWindow);
            TestHost.PlaceMainMenu();
            TestHost.PlaceNews();
            UIMainMenu menu = null;
            UIManager.Instance.OpenUI(EUITYPE.MainMenu, ui => menu = (UIMainMenu)ui);
            Engine.Run(0.3f);
            Phone.SetNetwork("none");
            Engine.Step();
            try
            {
                Assert.False(CmdNetStageWarring.CheckNetStage());
                bool fresh = false, noNet = false;
                CmdNetStageWarring.ShowNoneNetWorkTipWindow(() => fresh = true, () => noNet = true);
                Engine.Run(0.1f);
                var tip = (UITipWindow)UIManager.Instance.GetLoadedUI(EUITYPE.TipWindow);
                tip.BtnOK.onClick.Invoke();
                Engine.Run(0.1f);
                Assert.False(noNet);
                tip.BtnOK.onClick.Invoke();
                Engine.Run(0.1f);
                Assert.True(noNet);
                Assert.False(fresh);
                Assert.Null(UIManager.Instance.GetLoadedUI(EUITYPE.TipWindow));

                ((UnityEngine.UI.Button)TestHost.Get(menu, "NewsBtn")).onClick.Invoke();
                Engine.Run(0.1f);
                using (ContentServer.Server.Start())
                {
                    Phone.SetNetwork("wifi");
                    Engine.Step();
                    RunUntil(() => ProxyNetData.Instance.DiscoveryAd != null);
                    ((UITipWindow)UIManager.Instance.GetLoadedUI(EUITYPE.TipWindow)).BtnOK.onClick.Invoke();
                    Engine.Run(0.3f);
                }
                Assert.NotNull(UIManager.Instance.GetLoadedUI(EUITYPE.Discovery));
            }
            finally
            {
                Phone.SetNetwork("wifi");
                UIManager.Instance.CloseUI(EUITYPE.Discovery);
                UIManager.Instance.CloseUI(EUITYPE.MainMenu);
                Engine.Run(0.1f);
            }
        }

        [Fact]
        public void FeedbackMailArrivesWithTheContactTheMessageAndTheDeviceLines()
        {
            using (var receiver = MailServer.Receiver.Start())
            {
                var panel = new GameObject("feedback");
                panel.SetActive(false);
                var feedback = panel.AddComponent<FeedBackPanel>();
                TestHost.Fill(feedback);
                panel.SetActive(true);
                feedback.Open();
                feedback.Address.text = "parent@home.example";
                feedback.Message.text = "More fruit please";
                feedback.SubmitBtn.onClick.Invoke();
                RunUntil(() => !feedback.MailSent);

                MailServer.Mail mail = receiver.Mails.Single();
                Assert.Contains("parent@home.example", mail.Body);
                Assert.Contains("More fruit please", mail.Body);
                DeviceInfo device = DeviceManager.Instance.CurrentDevice;
                Assert.Contains(device.Brand + " " + device.Model, mail.Body);
                Assert.Contains(device.OSVersion, mail.Body);
                Assert.Equal("", feedback.Message.text);
                UnityEngine.Object.Destroy(panel);
            }
        }

        [Fact]
        public void ShareAnswersBackThroughBroadcast1015()
        {
            var shareObj = new GameObject("share");
            shareObj.AddComponent<cn.sharesdk.unity3d.ShareSDK>();
            var tool = shareObj.AddComponent<ShareTool>();
            Engine.Step();
            int answers = 0;
            Callback<bool> onShare = b => answers++;
            BroadcastManager.AddListener((ushort)EBROADCASTEVENT_UI.ShareBackKey, onShare);

            var info = new ShareInfo { Info = "Supermarket game", Title = "Play", URL = "http://127.0.0.1/page" };
            tool.ShareWebToWeChat(info);
            Assert.Equal(1, answers);
            Phone.InstalledPackages.Add("com.tencent.mm");
            tool.ShareWebToWeChat(info);
            Assert.Equal(1, answers);
            Engine.Run(0.1f);
            Assert.Equal(2, answers);
            Phone.InstalledPackages.Remove("com.tencent.mm");
            BroadcastManager.RemoveListener((ushort)EBROADCASTEVENT_UI.ShareBackKey, onShare);
            UnityEngine.Object.Destroy(shareObj);
            Engine.Step();
        }
    }
}
