using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>The game's own animation and motion components running on the engine stand-in's frame loop.</summary>
    public class EngineTests
    {
        [Fact]
        public void MoveAnimationTweensToTheValueThenCallsBackAndRecyclesItself()
        {
            var go = new GameObject("mover");
            var move = go.AddComponent<MoveAnimationComponent>();
            bool called = false;
            move.GoStep(new Hashtable { { "value", "3,0,-2" }, { "time", "0.5" }, { "callback", (Callback)(() => called = true) } });

            Engine.Run(0.3f);
            Assert.False(called);
            Assert.InRange(go.transform.position.x, 0.5f, 2.9f);

            Engine.Run(0.3f);
            Assert.True(called);
            Assert.True(go.transform.position == new Vector3(3f, 0f, -2f));
            Assert.True(move != null);

            Engine.Run(1.1f);
            Assert.True(move == null);
            Assert.Null(go.GetComponent<MoveAnimationComponent>());
        }

        [Fact]
        public void DelayedStepWaitsThroughTheCoroutineBeforeTheAnimationRuns()
        {
            var go = new GameObject("parent");
            var child = new GameObject("lamp");
            child.transform.SetParent(go.transform);
            var anim = go.AddComponent<AnimationComponent>();
            var table = new Hashtable { { "delay", "0.4" }, { "name", "lamp" }, { "value", "false" } };

            bool finished = false;
            var runner = go.AddComponent<Runner>();
            runner.StartCoroutine(runner.Wrap(anim.IEGoStep(table), () => finished = true));

            Engine.Run(0.3f);
            Assert.True(child.activeSelf);
            Engine.Run(0.2f);
            Assert.False(child.activeSelf);
            Assert.True(finished);
        }

        [Fact]
        public void InstantiateCopiesTheHierarchyAndPointsSerializedFieldsAtTheCopy()
        {
            var coin = new GameObject("coin");
            coin.SetActive(false);
            var hit = new GameObject("hit");
            hit.transform.SetParent(coin.transform);
            var image = hit.AddComponent<Image>();
            var motion = coin.AddComponent<MoneyMotion>();
            typeof(MoneyMotion).GetField("_hitImage", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(motion, image);
            coin.transform.position = new Vector3(1f, 2f, 3f);

            var copy = Object.Instantiate(motion);
            copy.gameObject.SetActive(true);
            Assert.NotSame(motion, copy);
            Assert.Same(copy.transform.Find("hit").GetComponent<Image>(), copy.HitImage);
            Assert.True(copy.transform.position == new Vector3(1f, 2f, 3f));

            copy.SetBreath(true);
            Engine.Run(0.25f);
            Assert.True(copy.transform.localScale.x > 1.01f);
            copy.SetBreath(false);
            Vector3 stopped = copy.transform.localScale;
            Engine.Run(0.25f);
            Assert.True(copy.transform.localScale == stopped);

            Object.Destroy(copy.gameObject);
            Engine.Step();
            Assert.True(copy == null);
            Assert.True(copy.HitImage == null);
        }

        class Runner : MonoBehaviour
        {
            public IEnumerator Wrap(IEnumerator inner, System.Action done)
            {
                yield return inner;
                done();
            }
        }
    }
}
