using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;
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
            // This is a half-second tween to (3,0,-2). At 0.3 s x is partway, and at 0.6 s the
            // callback has run and the object sits exactly on the target.
            move.GoStep(new Hashtable { { "value", "3,0,-2" }, { "time", "0.5" }, { "callback", (Callback)(() => called = true) } });

            Engine.Run(0.3f);
            Assert.False(called);
            Assert.InRange(go.transform.position.x, 0.5f, 2.9f);

            Engine.Run(0.3f);
            Assert.True(called);
            Assert.True(go.transform.position == new Vector3(3f, 0f, -2f));
            // Compared with Unity-style ==, the component still exists right after finishing and
            // is gone after a further 1.1 s.
            Assert.True(move != null);

            Engine.Run(1.1f);
            Assert.True(move == null);
            Assert.Null(go.GetComponent<MoveAnimationComponent>());

            var motion = go.AddComponent<MotionComponent>();
            var back = new List<ParamContanier> { new ParamContanier { key = "value", value = "0,0,0" }, new ParamContanier { key = "time", value = "0.1" } };
            motion.StepContainerLists = new List<StepContanier> { new StepContanier { StepKey = "back", AnimationType = "move", ParamContanierList = back } };
            // A step of AnimationType move under key back yields exactly one
            // MoveAnimationComponent.
            Assert.IsType<MoveAnimationComponent>(Assert.Single(motion.GoAnimation("back")));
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
            // TestHost.Then runs the callback after IEGoStep ends. The 0.4 s delay keeps the lamp
            // child on at 0.3 s, and by 0.5 s the step has switched it off by name and the
            // coroutine is done.
            CoroutineManager.Instance.StartCoroutine(TestHost.Then(anim.IEGoStep(table), () => finished = true));

            Engine.Run(0.3f);
            Assert.True(child.activeSelf);
            Engine.Run(0.2f);
            Assert.False(child.activeSelf);
            Assert.True(finished);
        }
    }
}
