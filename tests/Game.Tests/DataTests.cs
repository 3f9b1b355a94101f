using System.IO;
using System.Linq;
using UnityEngine;
using UnityFramework;
using Xunit;

namespace Game.Tests
{
    /// <summary>The data tables as the game reads them: score bands and shelf unlocks, shopping lists, learning cards.</summary>
    public class DataTests
    {
        public static ScoreManager FreshScore(int ashanScore, int othersScore = 0)
        {
            TestHost.Game();
            foreach (var c in XmlManager.Instance.CharData.CharDataList) PlayerPrefs.SetInt(c.Name, othersScore);
            for (int i = 0; PlayerPrefs.HasKey("GotMedalCustomer" + i); i++) PlayerPrefs.DeleteKey("GotMedalCustomer" + i);
            PlayerPrefs.SetInt("ashan", ashanScore);
            Object.Destroy(ScoreManager.Instance.gameObject);
            Engine.Step();
            ScoreManager.Instance.Init();
            return ScoreManager.Instance;
        }

        [Fact]
        public void ScoreBandSetsCustomersAndListLengthsAndScoreUnlocksShelves()
        {
            ScoreManager score = FreshScore(6);
            Assert.Equal(6, score.TotalScore);
            Assert.Equal(2, score.MaxCustomerCnt);
            Assert.Equal(2, score.MinShoppingListCnt);
            Assert.Equal(3, score.MaxShoppingListCnt);
            Assert.Equal(ESHELVESSTATE.Unlock, score.GetShelvesState(ESHELVESTYPE.Clothes));
            Assert.Equal(ESHELVESSTATE.Lock, score.GetShelvesState(ESHELVESTYPE.Seafood));
            Assert.Equal(ESHELVESSTATE.Lock, score.GetShelvesState(ESHELVESTYPE.Meat));

            score = FreshScore(0);
            Assert.Equal(1, score.MaxCustomerCnt);
            Assert.Equal(ESHELVESSTATE.Unlock, score.GetShelvesState(ESHELVESTYPE.Fruit));
            Assert.Equal(ESHELVESSTATE.Lock, score.GetShelvesState(ESHELVESTYPE.DailyUse));
        }

        [Fact]
        public void ShoppingListTakesGoodsOfUnlockedShelvesOnlyWithinTheBandsLength()
        {
            ScoreManager score = FreshScore(6);
            for (int i = 0; i < 20; i++)
            {
                ShoppingListData[] list = new CustomerData().GetShoppingList();
                Assert.InRange(list.Length, score.MinShoppingListCnt, score.MaxShoppingListCnt);
                Assert.All(list, line => Assert.Equal(ESHELVESSTATE.Unlock, score.GetShelvesState(line.ShelvesType)));
                Assert.All(list, line => Assert.NotNull(XmlManager.Instance.GoodsData.GetGoodsData(line.GoodsName)));
            }
            FreshScore(0);
        }

        [Fact]
        public void EveryListedItemStandsOnItsShelfAndEveryDrinkInItsTemperature()
        {
            FreshScore(9, 9);
            for (int i = 0; i < 200; i++)
            {
                foreach (var lines in new CustomerData().GetShoppingList().GroupBy(l => l.GoodsName.Contains("head") || l.GoodsName.Contains("foot") ? ESHELVESTYPE.Shoeshats : l.ShelvesType))
                {
                    if (lines.Key == ESHELVESTYPE.Cake || lines.Key == ESHELVESTYPE.Ice) continue;
                    ShelvesData data = XmlManager.Instance.ShelvesData.GetShelvesData(lines.Key);
                    Shelves shelves = lines.Key == ESHELVESTYPE.Drink ? new DrinkShelves(data) : new Shelves(data);
                    shelves.SetRandomGoodsList(lines.ToArray());
                    shelves.SetBuyGoodsList(lines.ToArray());
                    var bought = (System.Collections.Generic.List<Goods>)TestHost.Get(shelves, "_buyGoodsList");
                    Assert.All(lines, line => Assert.Contains(bought, g => g.GoodsName == line.GoodsName));
                }
            }
            FreshScore(0);
        }

        [Fact]
        public void LearningCardShowsItsNamesAndPlaysItsChineseThenEnglishSound()
        {
            TestHost.Game();
            CardData apple = XmlManager.Instance.CardData.GetCardData("apple");
            foreach (string language in new[] { "chinese", "english" })
            {
                AssetBundle.Place(Path.Combine(Define_Path.BundlePath, "sound/" + language), apple.AudioName, new AudioClip { name = apple.AudioName, length = 0.2f });
            }
            var item = TestHost.PlacePrefab<UILearningCardItem>("test/card", "card").GetComponent<UILearningCardItem>();
            item = Object.Instantiate(item);
            item.Init(apple);
            Assert.Equal("苹果", ((UnityEngine.UI.Text)TestHost.Get(item, "_chineseText")).text);
            Assert.Equal("apple", ((UnityEngine.UI.Text)TestHost.Get(item, "_englishText")).text);

            bool done = false;
            item.PlayAudio(() => done = true);
            Engine.Run(0.3f);
            Assert.False(done);
            Engine.Run(0.4f);
            Assert.True(done);
            Object.Destroy(item.gameObject);
        }
    }
}
