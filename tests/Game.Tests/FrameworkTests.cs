using System.IO;
using UnityEngine;
using UnityFramework;
using Xunit;

namespace Game.Tests
{
    /// <summary>The framework the game runs on: broadcasts, resource loads, windows and the rest timer.</summary>
    public class FrameworkTests
    {
        [Fact]
        public void BroadcastReachesListenersOfItsIdAndArgumentTypesUntilRemoved()
        {
            int plain = 0;
            string text = null;
            int other = 0;
            Callback onPlain = () => plain++;
            Callback<string> onText = s => text = s;
            Callback<int> onInt = i => other++;
            BroadcastManager.AddListener(3901, onPlain);
            BroadcastManager.AddListener(3902, onText);
            BroadcastManager.AddListener(3902, onInt);

            // 3901 reaches its no-argument listener. 3902 with a string reaches the
            // Callback<string> but not the Callback<int> on the same id. 3903 has no listener and
            // changes nothing.
            BroadcastManager.Broadcast(3901);
            BroadcastManager.Broadcast(3902, "apple");
            BroadcastManager.Broadcast(3903);
            Assert.Equal(1, plain);
            Assert.Equal("apple", text);
            Assert.Equal(0, other);

            BroadcastManager.RemoveListener(3901, onPlain);
            BroadcastManager.RemoveListener(3902, onText);
            // After removal neither listener sees the repeated broadcasts, so plain and text keep
            // their earlier values.
            BroadcastManager.Broadcast(3901);
            BroadcastManager.Broadcast(3902, "pear");
            Assert.Equal(1, plain);
            Assert.Equal("apple", text);
        }

        [Fact]
        public void ResourceLoadRunsTheCallbackOnSuccessAndOnFailure()
        {
            var clip = new AudioClip { name = "ding" };
            // Only bundle sound/test with asset ding exists. The three loads ask for that asset,
            // for ding plus a missing dong, and for a bundle that is not there.
            AssetBundle.Place(Path.Combine(Define_Path.BundlePath, "sound/test"), "ding", clip);
            AssetItem found = null, missingAsset = null, missingBundle = null;
            ResourcesManager.Instance.Load(new AssetItem("sound/test", "ding").SetHotUpdate(true).SetFinishCallBack(i => found = i));
            ResourcesManager.Instance.Load(new AssetItem("sound/test", "ding", "dong").SetFinishCallBack(i => missingAsset = i));
            ResourcesManager.Instance.Load(new AssetItem("sound/none", "ding").SetFinishCallBack(i => missingBundle = i));
            Assert.Null(found);

            Engine.Step();
            Assert.Equal(EASSETSTAGE.Loaded, found.AssetStage);
            Assert.Same(clip, found.AssetObjectDic["ding"]);
            // One missing asset fails the whole item, just as a missing bundle does, and the
            // finish callback still runs for both.
            Assert.Equal(EASSETSTAGE.Failed, missingAsset.AssetStage);
            Assert.Equal(EASSETSTAGE.Failed, missingBundle.AssetStage);
        }

        [Fact]
        public void WindowOpenedOverAnotherPausesItAndResumesItOnClose()
        {
            TestHost.PlaceWindow<UILoading>(EUITYPE.Loading);
            TestHost.PlaceWindow<UIRest>(EUITYPE.Rest);
            UIBase loading = null, rest = null;
            UIManager.Instance.OpenUI(EUITYPE.Loading, ui => loading = ui);
            UIManager.Instance.OpenUI(EUITYPE.Rest, ui => rest = ui);
            Engine.Run(0.1f);

            Assert.IsType<UILoading>(loading);
            Assert.IsType<UIRest>(rest);
            Assert.True(rest.gameObject.activeInHierarchy);
            // Opening Rest over Loading clears the lower window's _handelAble flag while the top
            // window keeps its own.
            Assert.False((bool)TestHost.Get(loading, "_handelAble"));
            Assert.True((bool)TestHost.Get(rest, "_handelAble"));
            Assert.Same(rest, UIManager.Instance.GetLoadedUI(EUITYPE.Rest));

            bool closed = false;
            UIManager.Instance.CloseUI(EUITYPE.Rest, () => closed = true);
            Engine.Step();
            Assert.True(closed);
            // The closed window is destroyed, as Unity-style == shows, and the window under it
            // becomes handleable again.
            Assert.True(rest == null);
            Assert.Null(UIManager.Instance.GetLoadedUI(EUITYPE.Rest));
            Assert.True((bool)TestHost.Get(loading, "_handelAble"));
            // Closing Loading leaves the window stack empty for later tests.
            UIManager.Instance.CloseUI(loading);
            Engine.Step();
        }

        [Fact]
        public void RestTimerCountsOnlyWhileFocusedAndUnpausedThenOpensRestAndRestartsAfterItCloses()
        {
            TestHost.PlaceWindow<UIRest>(EUITYPE.Rest);
            GameManager game = Object.FindObjectOfType<GameManager>();
            // The game's flag is set here and restored at the end of the test.
            if (game != null) game._isIgnoreRestTime = true;
            GameRest rest = GameRest.Instance;
            rest.Init();
            BroadcastManager.Broadcast(1021, 3);

            // From here rest comes after 3 counted seconds (2, then 1). The 5 s unfocused and the
            // 5 s paused add nothing.
            rest.TimePassed(2);
            Engine.ApplicationFocus(false);
            rest.TimePassed(5);
            Engine.ApplicationFocus(true);
            Engine.ApplicationPause(true);
            rest.TimePassed(5);
            Engine.ApplicationPause(false);
            Assert.Equal(RestState.StateNormal, rest.GameState);

            rest.TimePassed(1);
            Assert.Equal(RestState.StateRest, rest.GameState);
            Engine.Run(0.1f);
            UIBase restUI = UIManager.Instance.GetLoadedUI(EUITYPE.Rest);
            Assert.IsType<UIRest>(restUI);
            float shown = (float)TestHost.Get(restUI, "_passedTime");
            // While paused and unfocused, 1 s of frames runs; the rest window's _passedTime must
            // then grow by about 2.
            Engine.ApplicationPause(true);
            Engine.ApplicationFocus(false);
            Engine.Run(1f);
            Engine.ApplicationPause(false);
            Engine.ApplicationFocus(true);
            // The stand-in's frames ran while away; the time away then counts once, for the pause and the focus together.
            Assert.InRange((float)TestHost.Get(restUI, "_passedTime") - shown, 1.9f, 2.1f);

            UIManager.Instance.CloseUI(restUI);
            Engine.Step();
            // Closing the rest window returns to normal and restarts the count: 2 s is not enough,
            // and the third second brings rest again.
            Assert.Equal(RestState.StateNormal, rest.GameState);
            rest.TimePassed(2);
            Assert.Equal(RestState.StateNormal, rest.GameState);
            rest.TimePassed(1);
            Assert.Equal(RestState.StateRest, rest.GameState);
            Engine.Run(0.1f);
            UIManager.Instance.CloseUI(EUITYPE.Rest);
            Engine.Step();
            // Cleanup closes the rest window, broadcasts 1021 with -1 and tears GameRest down.
            BroadcastManager.Broadcast(1021, -1);
            rest.OnGameDestroy();
            if (game != null) game._isIgnoreRestTime = false;
        }
    }
}
