/*
 * Crosses the joins between separately built parts inside the running game: the parent-lock window
 * with the rest and main-menu windows beneath it, the settlement step with its window and the
 * cash-payment broadcast, and the cake tidy step driven by raw broadcasts. Each test builds its
 * scene objects by hand and writes private fields through the TestHost reflection helpers. It then
 * drives UIManager and BroadcastManager and advances time with Engine.Run so queued clicks and
 * coroutines finish before the assertions. Every BroadcastManager listener a test adds is removed
 * at that test's end so later tests do not count its events.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityFramework;
using Xunit;

namespace Game.Tests
{
    /// <summary>Paths the jobs cross between parts written apart: the parent lock, the till, the cake counter.</summary>
    public class JoinTests
    {
        /// <summary>
        /// Opens the lock through UIManager and then fetches the loaded instance, so callers hold
        /// the window UIManager manages.
        /// </summary>
        static UIParentLock OpenParentLock()
        {
            UIManager.Instance.OpenUI(EUITYPE.ParentLock);
            return TestHost.Window<UIParentLock>(EUITYPE.ParentLock);
        }

        static void Tap(UIParentLock shapeLock, bool right)
        {
            // Tap assumes the answer image is named _right + 1. With _right 3, a right tap picks
            // the image named "4".
            int answer = (int)TestHost.Get(shapeLock, "_right") + 1;
            // Find returns the first image whose name test equals the wanted outcome, so a wrong
            // tap takes the first non-answer image in ImageList order.
            Image image = shapeLock.ImageList.Find(i => (i.name == answer.ToString()) == right);
            shapeLock.OnClick(image.gameObject);
            // A tenth of a second of engine time lets the click's follow-up work finish before the
            // caller asserts.
            Engine.Run(0.1f);
        }

        [Fact]
        public void ParentLockAsksForOneShapeAndItsAnswerReachesTheRestScreenAndTheMainMenu()
        {
            // Places the three windows the test will open, then counts every StopOutsideAudio
            // broadcast through a listener removed at the end.
            TestHost.Game();
            TestHost.PlaceParentLock();
            TestHost.PlaceWindow<UIRest>(EUITYPE.Rest);
            TestHost.PlaceMainMenu();
            int stopOutsideAudio = 0;
            Callback onStop = () => stopOutsideAudio++;
            BroadcastManager.AddListener((ushort)EBROADCASTEVENT_GAME.StopOutsideAudio, onStop);

            // The main menu and the rest screen are open beneath the lock, so each of the three
            // taps shows which window its answer reaches.
            UIManager.Instance.OpenUI(EUITYPE.MainMenu);
            UIManager.Instance.OpenUI(EUITYPE.Rest);
            UIParentLock shapeLock = OpenParentLock();
            List<Shapedata> shapes = XmlManager.Instance.ShapeData.List;
            // The private answer index must name the question's shape, and one of the lock's
            // images must carry that shape's Id.
            int answer = (int)TestHost.Get(shapeLock, "_right");
            Assert.Equal(shapes[answer].Shape, shapeLock.QuestionT.text);
            Assert.Contains(shapeLock.ImageList, i => i.name == shapes[answer].Id.ToString());

            // A wrong answer closes the lock and leaves the rest screen open.
            Tap(shapeLock, false);
            Assert.Null(UIManager.Instance.GetLoadedUI(EUITYPE.ParentLock));
            Assert.NotNull(UIManager.Instance.GetLoadedUI(EUITYPE.Rest));

            // While the rest screen is open, a right answer closes it without broadcasting
            // StopOutsideAudio.
            Tap(OpenParentLock(), true);
            Assert.Null(UIManager.Instance.GetLoadedUI(EUITYPE.Rest));
            Assert.Equal(0, stopOutsideAudio);

            // With the rest screen gone, the next right answer takes the main-menu path:
            // StopOutsideAudio fires exactly once and the lock closes.
            Tap(OpenParentLock(), true);
            Assert.Equal(1, stopOutsideAudio);
            Assert.Null(UIManager.Instance.GetLoadedUI(EUITYPE.ParentLock));
            BroadcastManager.RemoveListener((ushort)EBROADCASTEVENT_GAME.StopOutsideAudio, onStop);
        }

        [Fact]
        public void CashPaymentReachesTheTillStepWhoseMoneyReachesTheSettlementWindow()
        {
            // The settlement scene is a root holding a child named SettlementCamera and a
            // StepScreenArchor, plus a filled shopkeeper. Both go into the step's private fields
            // before BeginStep reads them.
            GameManager game = TestHost.Game();
            var step = (SettlementStepManager)game.GetGameStep(EGAMESTEP.Settlement);
            var sceneObj = new GameObject("settlement");
            new GameObject("SettlementCamera").AddComponent<Camera>().transform.SetParent(sceneObj.transform);
            var scene = sceneObj.AddComponent<StepScreenArchor>();
            TestHost.Set(step, "_settlementScene", scene);
            var shopowner = new GameObject("shopowner").AddComponent<ShopownerMotion>();
            TestHost.Fill(shopowner);
            TestHost.Set(step, "_shopowner", shopowner);
            UISettlement prefab = TestHost.PlaceWindow<UISettlement>(EUITYPE.Settlement);
            // The money template gets a mesh child, and the prefab gets one money position at
            // local (1, 2, 10). Both are set on the prefab so the window opened later carries
            // them.
            var money = (MoneyMotion)TestHost.Get(prefab, "_moneyTemplate");
            new GameObject("mesh").AddComponent<MeshRenderer>().transform.SetParent(money.transform);
            var moneyPos = new GameObject("moneyPos").transform;
            moneyPos.SetParent(prefab.transform, false);
            moneyPos.localPosition = new Vector3(1f, 2f, 10f);
            TestHost.Set(prefab, "_moneyPos", new[] { moneyPos });

            // BeginStep opens the settlement window. The cash-payment broadcast must then leave
            // two notes in its money list, and the position-effect broadcast with true turns the
            // effect object on.
            step.BeginStep();
            Engine.Run(0.1f);
            var window = (UISettlement)UIManager.Instance.GetLoadedUI(EUITYPE.Settlement);
            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_GAME.SelectCashPayment);
            Assert.Equal(2, ((List<MoneyMotion>)TestHost.Get(window, "_moneyList")).Count);
            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UISettlement_SetMoneyPosEff, true);
            Assert.True(((GameObject)TestHost.Get(window, "_moneyPosEff")).activeSelf);

            // The UI camera is moved 5 units back for the drag and restored afterwards. The drag
            // point is the note's start plus the grab offset, projected through that moved camera,
            // so a correct drag leaves the note within 0.01 of its start.
            Camera camera = UIManager.Instance.UICamera();
            Vector3 cameraAt = camera.transform.position;
            camera.transform.position = cameraAt + new Vector3(0f, 0f, -5f);
            MoneyMotion note = ((List<MoneyMotion>)TestHost.Get(window, "_moneyList"))[0];
            Vector3 start = note.transform.position;
            // Pressing on the note's hit image makes the window hold the note and its _offset,
            // which the drag position below is built from.
            window.OnPointerDown(new PointerEventData { pointerPressRaycast = new RaycastResult { gameObject = note.HitImage.gameObject } });
            Vector3 held = camera.WorldToScreenPoint(start + (Vector3)TestHost.Get(window, "_offset"));
            window.OnDrag(new PointerEventData { position = new Vector2(held.x, held.y) });
            camera.transform.position = cameraAt;
            Assert.True(Vector3.Distance(start, note.transform.position) < 0.01f);
        }

        [Fact]
        public void CompletedCakePartReachesTheCakeTidyStep()
        {
            // The tidy step gets a scene root with a TidyCamera child and an empty cake list
            // before BeginStep.
            GameManager game = TestHost.Game();
            var step = (CakeTidyStepManager)game.GetGameStep(EGAMESTEP.CakeTidy);
            var sceneObj = new GameObject("cake");
            new GameObject("TidyCamera").AddComponent<Camera>().transform.SetParent(sceneObj.transform);
            var scene = sceneObj.AddComponent<StepScreenArchor>();
            TestHost.Set(step, "_shelvesScene", scene);
            TestHost.Set(step, "_cakeList", new List<GoodsData>());
            var stages = new List<EGAMESTEPSTAGE>();
            Callback<EGAMESTEPSTAGE> onStage = s => stages.Add(s);
            BroadcastManager.AddListener((ushort)EBROADCASTEVENT_UI.UICakeIceTidy_ShowNextGoodsList, onStage);

            step.BeginStep();
            // The stage is forced to WaitBaseClick after BeginStep. Two broadcasts of event number
            // 2025 must then announce WaitMiddleClick and WaitTopClick, in that order.
            TestHost.Set(step, "_stage", EGAMESTEPSTAGE.WaitBaseClick);
            BroadcastManager.Broadcast(2025);
            BroadcastManager.Broadcast(2025);
            Assert.Equal(new[] { EGAMESTEPSTAGE.WaitMiddleClick, EGAMESTEPSTAGE.WaitTopClick }, stages);

            // After QuitStep, one more 2025 broadcast adds no stage, so the step listens only
            // between BeginStep and QuitStep.
            step.QuitStep();
            BroadcastManager.Broadcast(2025);
            Assert.Equal(2, stages.Count);
            BroadcastManager.RemoveListener((ushort)EBROADCASTEVENT_UI.UICakeIceTidy_ShowNextGoodsList, onStage);
        }
    }
}
