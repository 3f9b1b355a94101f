using System.Collections.Generic;
using UnityEngine;
using UnityFramework;
using Xunit;

namespace Game.Tests
{
    /// <summary>The store: shelf steps, the shopping list and the reward, with their scenes placed as the steps load them.</summary>
    public class StoreTests
    {
        [Fact]
        public void FinishedCustomersHeartIsSavedAndTheLastHeartShowsTheirFirstMedal()
        {
            ScoreManager score = DataTests.FreshScore(9, 1);
            StepScreenArchor scene = TestHost.PlaceScene("gameobject/shoppingdone", "shoppingdone", "Camera", "CharacterPos", "BarrowPos", "MedalFarPos", "Recover");
            var board = new GameObject("board").AddComponent<MedalBoardMotion>();
            board.transform.SetParent(scene.transform);
            TestHost.Set(board, "_medalAnchors", new[] { board.transform });
            new GameObject("show").AddComponent<GoodsForShowContainer>().transform.SetParent(scene.transform);
            TestHost.Fill(scene.GetComponentInChildren<GoodsForShowContainer>(true));
            UIShoppingDone window = TestHost.PlaceWindow<UIShoppingDone>(EUITYPE.ShoppingDone);
            CustomerMotion ashan = CharacterCache.Instance.GetCustomer("ashan");

            TestHost.GoStep(EGAMESTEP.ShoppingDone, ashan);
            var done = (UIShoppingDone)UIManager.Instance.GetLoadedUI(EUITYPE.ShoppingDone);
            Assert.Equal(10, PlayerPrefs.GetInt("ashan"));
            Assert.Equal("ashan", score.NewMedal);

            ((UnityEngine.UI.Button)TestHost.Get(done, "_heart")).onClick.Invoke();
            Engine.Run(2.2f);
            var medal = ((Transform)TestHost.Get(done, "_medalAnchor")).GetComponentInChildren<MedalGameObj>();
            Assert.StartsWith("ashan", medal.name);
            TestHost.GoStep(EGAMESTEP.Outside);
            DataTests.FreshScore(0);
        }
    }
}
