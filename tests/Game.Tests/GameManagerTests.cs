/*
 * Checks GameManager. Boot parses the data tables and sets up every step with the main camera and
 * an audio table. A first run on a phone goes through the permission, privacy, start ad and update
 * windows before the tables are reloaded. Broadcast GoStep quits the current step, then prepares
 * and begins the next, with touches passed to whichever step is current. A static rule maps a
 * shelf and a distance to a step.
 */
using System.Collections;
using System.Collections.Generic;
using Device;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using Xunit;

namespace Game.Tests
{
    /// <summary>The start object: the boot, the step machine driven by broadcast 2002, touches and the shelf-to-step rule.</summary>
    public class GameManagerTests
    {
        [Fact]
        public void BootParsesAllSevenTablesAndInitialisesEveryStep()
        {
            GameManager game = TestHost.Game();
            XmlManager xml = XmlManager.Instance;
            Assert.NotEmpty(xml.ShapeData.List);
            Assert.NotEmpty(xml.GoodsData.GoodsDataList);
            Assert.NotEmpty(xml.CharData.CharDataList);
            Assert.NotEmpty(xml.ShelvesData.ShelvesDataList);
            Assert.NotEmpty(xml.PackageData.PackageDataList);
            Assert.NotNull(xml.ScoreData.GetScoreData(0));
            Assert.NotEmpty(xml.CardData.CardDataList);
            // Every enum value except None must have a step object of that type that shares the
            // game's MainCamera.
            foreach (EGAMESTEP step in System.Enum.GetValues(typeof(EGAMESTEP)))
            {
                if (step == EGAMESTEP.None) continue;
                GameStepBase stepBase = game.GetGameStep(step);
                Assert.Equal(step, stepBase.stepType);
                Assert.Same(game.MainCamera, TestHost.Get(stepBase, "_gameCamera"));
                Assert.NotNull(TestHost.Get(stepBase, "_audioEffectDic"));
            }
        }

        [Fact]
        public void NewPhoneGrantsStoragePastAFailTipAndTheSettingsGuideAgreesToPrivacySeesTheStartAdAndInstallsAnOfferedUpdateBeforeTheDataTables()
        {
            GameManager game = TestHost.Game();
            TestHost.PlaceWindow<UIPermitTip>(EUITYPE.PermitTip);
            UIPermitFailTip failTip = TestHost.PlaceWindow<UIPermitFailTip>(EUITYPE.PermitFailTip);
            // The windows are placed bare, so the test adds a Text under the fail tip's close_btn,
            // gives the guide tip a 600 by 120 button panel and puts a countdown Text under the
            // ad's CloseAdBtn.
            new GameObject("label").AddComponent<Text>().transform.SetParent(((Component)TestHost.Get(failTip, "close_btn")).transform);
            ((RectTransform)((Component)TestHost.Get(TestHost.PlaceWindow<UIPermitGuideTip>(EUITYPE.PermitGuideTip), "btnPanel_group")).transform).sizeDelta = new Vector2(600f, 120f);
            TestHost.PlaceWindow<UIPrivacy>(EUITYPE.Privacy);
            UIStartAd startAd = TestHost.PlaceWindow<UIStartAd>(EUITYPE.StartAd);
            new GameObject("countdown").AddComponent<Text>().transform.SetParent(((Component)TestHost.Get(startAd, "CloseAdBtn")).transform);
            TestHost.PlaceWindow<UITipWindow>(EUITYPE.TipWindow);
            TestHost.PlaceWindow<UIDownloadApk>(EUITYPE.DownloadApk);
            // Storage starts refused for good and can only be granted in settings, so asking fails
            // and the flow must pass through the fail tip and the settings guide.
            Phone.Granted.Remove(TestHost.Storage);
            Phone.GrantedWhenAsked.Remove(TestHost.Storage);
            Phone.RefusedForGood.Add(TestHost.Storage);
            Phone.GrantedInSettings.Add(TestHost.Storage);
            // Privacy is marked as not yet agreed, today's download key is removed and any cached
            // 9.0.0.apk is deleted.
            PlayerPrefs.SetInt("Privacy", 0);
            PlayerPrefs.DeleteKey("showDownLoadTimesKey" + System.DateTime.Now.ToShortDateString());
            FileTool.DeleteFile(Define_Path.ApkPath, "9.0.0.apk");
            // This is held so the check at the update offer can show ShapeData is still the same
            // object, that is, not yet reloaded.
            object tables = XmlManager.Instance.ShapeData;
            using (ContentServer.Server.Start())
            {
                ProxyNetData net = ProxyNetData.Instance;
                net.InitNetData();
                // The content server answers the ad, version and privacy requests. The test waits
                // for all three and preloads the ad's big picture before Boot starts through
                // TestHost.Call.
                TestHost.RunUntil(() => net.StartAd != null && net.VerUpInfo != null && net.PrivacyInfo != null);
                net.StartAd.GetPic(net.StartAd.BigPicURL);
                Engine.Run(0.3f);
                Coroutine boot = game.StartCoroutine((IEnumerator)TestHost.Call(game, "Boot"));

                TestHost.Tap(TestHost.Window<UIPermitTip>(EUITYPE.PermitTip), "open_btn");
                TestHost.Tap(TestHost.Window<UIPermitFailTip>(EUITYPE.PermitFailTip), "ok_btn");
                UIPermitGuideTip guideTip = TestHost.Window<UIPermitGuideTip>(EUITYPE.PermitGuideTip);
                // The guide tip's grid cell width follows the 600-wide panel set above.
                Assert.Equal(600f, ((GridLayoutGroup)TestHost.Get(guideTip, "btnPanel_group")).cellSize.x);
                TestHost.Tap(guideTip, "ok_btn");
                // Focus returns as if from the settings screen. By 0.2 s later storage is granted
                // and the permission tip is gone.
                Engine.ApplicationFocus(true);
                Engine.Run(0.2f);
                Assert.True(PermissionManager.Instance.CheckPermission(TestHost.Storage));
                Assert.Null(UIManager.Instance.GetLoadedUI(EUITYPE.PermitTip));

                TestHost.Tap(TestHost.Window<UIPrivacy>(EUITYPE.Privacy), "AgreeBtn");
                Assert.Equal(1, PlayerPrefs.GetInt("Privacy"));
                UIStartAd ad = TestHost.Window<UIStartAd>(EUITYPE.StartAd);
                string version = net.VerUpInfo.Version;
                // The server version is raised to 9.0.0, the same name as the apk deleted above
                // and matched by the install check below.
                net.VerUpInfo.Version = "9.0.0";
                Engine.Run(1f);
                Assert.True(((GameObject)TestHost.Get(ad, "AdRoot")).activeSelf);
                // One second into the ad the skip button shows 4 seconds left, and about 4.2 s
                // later the ad window has closed.
                Assert.Equal("跳过:4秒", ((Component)TestHost.Get(ad, "CloseAdBtn")).GetComponentInChildren<Text>().text);
                Engine.Run(4.2f);
                Assert.Null(UIManager.Instance.GetLoadedUI(EUITYPE.StartAd));

                UITipWindow offer = TestHost.Window<UITipWindow>(EUITYPE.TipWindow);
                Assert.Same(tables, XmlManager.Instance.ShapeData);
                // Accepting the offer downloads and installs the apk, and the Boot coroutine is
                // stopped there.
                offer.BtnOK.onClick.Invoke();
                TestHost.RunUntil(() => Phone.InstalledApk != null);
                game.StopCoroutine(boot);
                Assert.EndsWith("9.0.0.apk", Phone.InstalledApk);

                var installed = typeof(Phone).GetProperty("InstalledApk");
                installed.SetValue(null, null);
                // InstalledApk is reset through reflection. A forced update then shows the tip
                // window and installs again, and after another reset nothing installs within 0.2
                // s.
                UIDownloadApk.AskForUpdate(UIDownloadApk.EAPKUPDATESTATE.forceUpdate);
                TestHost.Window<UITipWindow>(EUITYPE.TipWindow).BtnOK.onClick.Invoke();
                TestHost.RunUntil(() => Phone.InstalledApk != null);
                Assert.NotNull(Phone.InstalledApk);
                installed.SetValue(null, null);
                Engine.Run(0.2f);
                Assert.Null(Phone.InstalledApk);
                net.VerUpInfo.Version = version;
            }
            Phone.RefusedForGood.Remove(TestHost.Storage);
            Phone.GrantedWhenAsked.Add(TestHost.Storage);
            Engine.Run(0.1f);
        }

        [Fact]
        public void StepSwitchQuitsTheCurrentStepPreparesTheNextWithItsParameterThenBeginsItAndTouchesReachIt()
        {
            GameManager game = TestHost.Game();
            // The real FruitBuy and FruitTidy steps in the step table are swapped for recording
            // steps sharing one log. The finally block puts them back and clears _curStep.
            var steps = (Dictionary<EGAMESTEP, GameStepBase>)TestHost.Get(game, "_steps");
            var log = new List<string>();
            var buy = new GameObject("buy").AddComponent<RecordingStep>();
            var tidy = new GameObject("tidy").AddComponent<RecordingStep>();
            buy.Log = tidy.Log = log;
            buy.stepType = EGAMESTEP.FruitBuy;
            tidy.stepType = EGAMESTEP.FruitTidy;
            GameStepBase realBuy = steps[EGAMESTEP.FruitBuy], realTidy = steps[EGAMESTEP.FruitTidy];
            steps[EGAMESTEP.FruitBuy] = buy;
            steps[EGAMESTEP.FruitTidy] = tidy;
            try
            {
                BroadcastManager.Broadcast<EGAMESTEP, object>((ushort)EBROADCASTEVENT_GAME.GoStep, EGAMESTEP.FruitBuy, "customer");
                Engine.Run(0.1f);
                // A touch down and then up at (100,200), one frame each, reaches the current step
                // as OnClick and then OnTouchUp.
                Input.Touch(new Vector3(100f, 200f, 0f), true);
                Engine.Step();
                Input.Touch(new Vector3(100f, 200f, 0f), false);
                Engine.Step();
                BroadcastManager.Broadcast<EGAMESTEP, object>((ushort)EBROADCASTEVENT_GAME.GoStep, EGAMESTEP.FruitTidy, null);
                Engine.Run(0.1f);

                // A null parameter concatenates as empty, which gives the trailing space after
                // FruitTidy Prepare. The old step quits before the new one prepares.
                Assert.Equal(new[] { "FruitBuy Prepare customer", "FruitBuy BeginStep", "FruitBuy OnClick (100.0, 200.0)", "FruitBuy OnTouchUp (100.0, 200.0)",
                    "FruitBuy QuitStep", "FruitTidy Prepare ", "FruitTidy BeginStep" }, log);
                Assert.Equal(EGAMESTEP.FruitTidy, ProxyGame.Instance.CurrentGameStep);
            }
            finally
            {
                steps[EGAMESTEP.FruitBuy] = realBuy;
                steps[EGAMESTEP.FruitTidy] = realTidy;
                TestHost.Set(game, "_curStep", null);
            }
        }

        [Fact]
        public void ShelvesTypeGoesToTheTidyStepFromAfarAndTheBuyStepNearby()
        {
            // Far gives a tidy step and Near a buy step. Shoeshats shares the clothes step, and
            // Meat gives None.
            Assert.Equal(EGAMESTEP.FruitTidy, GameManager.ShelvesTypeToGameStep(ESHELVESTYPE.Fruit, EINSIDETYPE.Far));
            Assert.Equal(EGAMESTEP.ToyBuy, GameManager.ShelvesTypeToGameStep(ESHELVESTYPE.Toy, EINSIDETYPE.Near));
            Assert.Equal(EGAMESTEP.ClothesBuy, GameManager.ShelvesTypeToGameStep(ESHELVESTYPE.Shoeshats, EINSIDETYPE.Near));
            Assert.Equal(EGAMESTEP.DailyTidy, GameManager.ShelvesTypeToGameStep(ESHELVESTYPE.DailyUse, EINSIDETYPE.Far));
            Assert.Equal(EGAMESTEP.DailyBuy, GameManager.ShelvesTypeToGameStep(ESHELVESTYPE.DailyUse, EINSIDETYPE.Near));
            Assert.Equal(EGAMESTEP.None, GameManager.ShelvesTypeToGameStep(ESHELVESTYPE.Meat, EINSIDETYPE.Far));
        }

        /// <summary>
        /// Logs each call with its stepType. Prepare is a coroutine that yields one frame before
        /// finishing.
        /// </summary>
        class RecordingStep : GameStepBase
        {
            public List<string> Log;

            public override IEnumerator Prepare(object customPar = null)
            {
                Log.Add(stepType + " Prepare " + customPar);
                yield return null;
            }

            public override void BeginStep() { Log.Add(stepType + " BeginStep"); }
            public override void QuitStep() { Log.Add(stepType + " QuitStep"); }
            public override void OnClick(Vector2 clickPos) { Log.Add(stepType + " OnClick " + clickPos); }
            public override void OnTouchUp(Vector2 clickPos) { Log.Add(stepType + " OnTouchUp " + clickPos); }
        }
    }
}
