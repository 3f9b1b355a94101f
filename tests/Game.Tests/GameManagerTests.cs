using System.Collections;
using System.Collections.Generic;
using UnityEngine;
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
        public void StepSwitchQuitsTheCurrentStepPreparesTheNextWithItsParameterThenBeginsItAndTouchesReachIt()
        {
            GameManager game = TestHost.Game();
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
                Input.Touch(new Vector3(100f, 200f, 0f), true);
                Engine.Step();
                Input.Touch(new Vector3(100f, 200f, 0f), false);
                Engine.Step();
                BroadcastManager.Broadcast<EGAMESTEP, object>((ushort)EBROADCASTEVENT_GAME.GoStep, EGAMESTEP.FruitTidy, null);
                Engine.Run(0.1f);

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
            Assert.Equal(EGAMESTEP.FruitTidy, GameManager.ShelvesTypeToGameStep(ESHELVESTYPE.Fruit, EINSIDETYPE.Far));
            Assert.Equal(EGAMESTEP.ToyBuy, GameManager.ShelvesTypeToGameStep(ESHELVESTYPE.Toy, EINSIDETYPE.Near));
            Assert.Equal(EGAMESTEP.ClothesBuy, GameManager.ShelvesTypeToGameStep(ESHELVESTYPE.Shoeshats, EINSIDETYPE.Near));
            Assert.Equal(EGAMESTEP.DailyTidy, GameManager.ShelvesTypeToGameStep(ESHELVESTYPE.DailyUse, EINSIDETYPE.Far));
            Assert.Equal(EGAMESTEP.DailyBuy, GameManager.ShelvesTypeToGameStep(ESHELVESTYPE.DailyUse, EINSIDETYPE.Near));
            Assert.Equal(EGAMESTEP.None, GameManager.ShelvesTypeToGameStep(ESHELVESTYPE.Meat, EINSIDETYPE.Far));
        }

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
