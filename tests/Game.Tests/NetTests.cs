/*
 * Checks the game's network side with local servers: ProxyNetData's fetches and paged news from
 * ContentServer, CmdNetStageWarring's no-network tip window, the feedback panel's mail sent to a
 * MailServer receiver, and ShareTool's answers on the share broadcast. Each server lives only
 * inside its using block. The phone's network and installed packages are switched through
 * Device.Phone and put back in a finally block or at the test's end. Tests that touch
 * ProxyNetData's shared fields restore the values they replace.
 */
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
        [Fact]
        public void InitNetDataFetchesEveryListFromTheContentServer()
        {
            TestHost.Game();
            using (ContentServer.Server.Start())
            {
                ProxyNetData net = ProxyNetData.Instance;
                net.InitNetData();
                TestHost.RunUntil(() => net.PrivacyInfo != null && net.Navigation != null && net.AppRecommend != null && net.ShareData != null && net.ParentCenterAd != null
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
                // Clearing DiscoveryValue makes InitDiscover fill an empty page table. The
                // listener counts Discovery_TablePage broadcasts, and the wait ends at the first
                // one.
                net.DiscoveryValue = null;
                int told = 0;
                Callback onPage = () => told++;
                BroadcastManager.AddListener((ushort)EBROADCASTEVENT_UI.Discovery_TablePage, onPage);
                net.InitDiscover();
                TestHost.RunUntil(() => told > 0);
                BroadcastManager.RemoveListener((ushort)EBROADCASTEVENT_UI.Discovery_TablePage, onPage);

                // Pages hold six entries each: page 0 is full, page 1 holds ids 7 and 8, and no
                // page 2 is made.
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
            // With the network off, CheckNetStage reports false and the tip window opens with a
            // refresh callback and a no-network callback.
            Phone.SetNetwork("none");
            Engine.Step();
            try
            {
                Assert.False(CmdNetStageWarring.CheckNetStage());
                bool fresh = false, noNet = false;
                CmdNetStageWarring.ShowNoneNetWorkTipWindow(() => fresh = true, () => noNet = true);
                Engine.Run(0.1f);
                var tip = (UITipWindow)UIManager.Instance.GetLoadedUI(EUITYPE.TipWindow);
                // The first OK press retries without the no-network callback. The second calls it,
                // never calls refresh, and closes the tip window.
                tip.BtnOK.onClick.Invoke();
                Engine.Run(0.1f);
                Assert.False(noNet);
                tip.BtnOK.onClick.Invoke();
                Engine.Run(0.1f);
                Assert.True(noNet);
                Assert.False(fresh);
                Assert.Null(UIManager.Instance.GetLoadedUI(EUITYPE.TipWindow));

                // Tapping news offline brings up the tip window again. Once the server is up, wifi
                // is back and the discovery ad is fetched, OK must lead to the news window.
                TestHost.Tap(menu, "NewsBtn");
                using (ContentServer.Server.Start())
                {
                    Phone.SetNetwork("wifi");
                    Engine.Step();
                    TestHost.RunUntil(() => ProxyNetData.Instance.DiscoveryAd != null);
                    ((UITipWindow)UIManager.Instance.GetLoadedUI(EUITYPE.TipWindow)).BtnOK.onClick.Invoke();
                    Engine.Run(0.3f);
                }
                Assert.NotNull(UIManager.Instance.GetLoadedUI(EUITYPE.Discovery));
            }
            finally
            {
                // Restores wifi even when an assertion fails, since the phone's network state is
                // shared with later tests.
                Phone.SetNetwork("wifi");
            }
        }

        [Fact]
        public void FeedbackMailArrivesWithTheContactTheMessageAndTheDeviceLines()
        {
            // The single received mail must carry the contact address, the message, the device's
            // brand and model joined by a space, and its OS version. The message box is cleared
            // after sending.
            using (var receiver = MailServer.Receiver.Start())
            {
                var feedback = TestHost.Panel<FeedBackPanel>();
                feedback.gameObject.SetActive(true);
                feedback.Open();
                feedback.Address.text = "parent@home.example";
                feedback.Message.text = "More fruit please";
                feedback.SubmitBtn.onClick.Invoke();
                TestHost.RunUntil(() => !feedback.MailSent);

                MailServer.Mail mail = receiver.Mails.Single();
                Assert.Contains("parent@home.example", mail.Body);
                Assert.Contains("More fruit please", mail.Body);
                DeviceInfo device = DeviceManager.Instance.CurrentDevice;
                Assert.Contains(device.Brand + " " + device.Model, mail.Body);
                Assert.Contains(device.OSVersion, mail.Body);
                Assert.Equal("", feedback.Message.text);

                // A listener that never answers now holds the SMTP port, so the second send gets
                // no reply. After 31 s of real-time stepping, the loading mask must be hidden and
                // no mail marked sent.
                receiver.Dispose();
                var silent = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, ConfigManager.Instance.SmtpPort);
                silent.Start();
                feedback.Message.text = "Still there?";
                feedback.SubmitBtn.onClick.Invoke();
                for (float end = Time.realtimeSinceStartup + 31f; Time.realtimeSinceStartup < end;) Engine.Step();
                Assert.False(feedback.LoadingMask.gameObject.activeSelf);
                Assert.False(feedback.MailSent);
                silent.Stop();
                UnityEngine.Object.Destroy(feedback.gameObject);
            }
        }

        [Fact]
        public void ShareAnswersBackThroughBroadcast1015()
        {
            // A ShareSDK component sits beside the share tool, and one engine step runs their
            // start-up before any share.
            var shareObj = new GameObject("share");
            shareObj.AddComponent<cn.sharesdk.unity3d.ShareSDK>();
            var tool = shareObj.AddComponent<ShareTool>();
            Engine.Step();
            var answers = new System.Collections.Generic.List<bool>();
            Callback<bool> onShare = answers.Add;
            BroadcastManager.AddListener((ushort)EBROADCASTEVENT_UI.ShareBackKey, onShare);

            var info = new ShareInfo { Info = "Supermarket game", Title = "Play", URL = "http://127.0.0.1/page" };
            // Without the chat app's package installed, ShareWebToWeChat answers true at once and
            // shows the expected toast. With it installed, the answer arrives only after engine
            // time.
            tool.ShareWebToWeChat(info);
            Assert.Equal(new[] { true }, answers);
            Assert.Equal("请安装微信", Phone.Toast);
            Phone.InstalledPackages.Add("com.tencent.mm");
            tool.ShareWebToWeChat(info);
            Assert.Equal(new[] { true }, answers);
            Engine.Run(0.1f);
            Assert.Equal(new[] { true, true }, answers);

            // The fetched share data and its flag are saved and cleared while the friends panel
            // opens. The test's info is then set for the panel's button, and the saved pair is put
            // back afterwards.
            ProxyNetData net = ProxyNetData.Instance;
            (ShareInfo fetched, bool fetchedInited) = (net.ShareData, net.ShareDataInited);
            (net.ShareData, net.ShareDataInited) = (null, false);
            var friends = TestHost.Panel<RecFriendPanel>();
            friends.Open();
            (net.ShareData, net.ShareDataInited) = (info, true);
            ((UnityEngine.UI.Button)TestHost.Get(friends, "_btnWeChat")).onClick.Invoke();
            // The panel's button must produce the third true answer after engine time.
            Engine.Run(0.1f);
            Assert.Equal(new[] { true, true, true }, answers);
            (net.ShareData, net.ShareDataInited) = (fetched, fetchedInited);
            UnityEngine.Object.Destroy(friends.gameObject);
            Phone.InstalledPackages.Remove("com.tencent.mm");
            BroadcastManager.RemoveListener((ushort)EBROADCASTEVENT_UI.ShareBackKey, onShare);
            UnityEngine.Object.Destroy(shareObj);
            Engine.Step();
        }
    }
}
