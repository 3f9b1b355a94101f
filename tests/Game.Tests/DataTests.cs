/*
 * Checks the data tables through the game's own readers. The score band picked by
 * TestHost.FreshScore sets customer counts, shopping-list lengths and which shelves are open.
 * Random shopping lists draw only from open shelves and known goods, and every listed item can be
 * bought on its own shelf. A learning card fills its labels and calls back only after its sounds
 * have had time to play.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using Xunit;

namespace Game.Tests
{
    /// <summary>The data tables as the game reads them: score bands and shelf unlocks, shopping lists, learning cards.</summary>
    public class DataTests
    {
        [Fact]
        public void ScoreBandSetsCustomersAndListLengthsAndScoreUnlocksShelves()
        {
            // At a score of 6 the band allows 2 customers and lists of 2 to 3 lines, and Clothes
            // is open while Seafood and Meat stay shut.
            ScoreManager score = TestHost.FreshScore(6);
            Assert.Equal(6, score.TotalScore);
            Assert.Equal(2, score.MaxCustomerCnt);
            Assert.Equal(2, score.MinShoppingListCnt);
            Assert.Equal(3, score.MaxShoppingListCnt);
            Assert.Equal(ESHELVESSTATE.Unlock, score.GetShelvesState(ESHELVESTYPE.Clothes));
            Assert.Equal(ESHELVESSTATE.Lock, score.GetShelvesState(ESHELVESTYPE.Seafood));
            Assert.Equal(ESHELVESSTATE.Lock, score.GetShelvesState(ESHELVESTYPE.Meat));

            // At a score of 0 the band drops to 1 customer, with Fruit open and DailyUse shut.
            score = TestHost.FreshScore(0);
            Assert.Equal(1, score.MaxCustomerCnt);
            Assert.Equal(ESHELVESSTATE.Unlock, score.GetShelvesState(ESHELVESTYPE.Fruit));
            Assert.Equal(ESHELVESSTATE.Lock, score.GetShelvesState(ESHELVESTYPE.DailyUse));
        }

        [Fact]
        public void ShoppingListTakesGoodsOfUnlockedShelvesOnlyWithinTheBandsLength()
        {
            ScoreManager score = TestHost.FreshScore(6);
            // Twenty draws, since each list is random: every line must fall within the band's
            // length range, name an open shelf and name goods the goods table knows.
            for (int i = 0; i < 20; i++)
            {
                ShoppingListData[] list = new CustomerData().GetShoppingList();
                Assert.InRange(list.Length, score.MinShoppingListCnt, score.MaxShoppingListCnt);
                Assert.All(list, line => Assert.Equal(ESHELVESSTATE.Unlock, score.GetShelvesState(line.ShelvesType)));
                Assert.All(list, line => Assert.NotNull(XmlManager.Instance.GoodsData.GetGoodsData(line.GoodsName)));
            }
        }

        [Fact]
        public void EveryListedItemCanBeBoughtOnTheShelfItsGoodsAreLoadedFor()
        {
            TestHost.FreshScore(9, 9);
            for (int i = 0; i < 200; i++)
            {
                var customer = new CustomerData();
                // For each of 200 random customers, the goods cache groups the customer's goods
                // names by shelf, and each group is checked on its own shelf.
                foreach (var shelf in GoodsCache.Instance.MakeResourcePath(customer.GetGoodsDataList()))
                {
                    if (shelf.Key == ESHELVESTYPE.Cake || shelf.Key == ESHELVESTYPE.Ice) continue;
                    // Only the customer's lines whose goods belong to this shelf's group are
                    // stocked and then bought.
                    ShoppingListData[] lines = customer.GetShoppingList().Where(l => shelf.Value.Contains(l.GoodsName)).ToArray();
                    ShelvesData data = XmlManager.Instance.ShelvesData.GetShelvesData(shelf.Key);
                    // Drink uses the DrinkShelves subclass, and every other shelf uses the base
                    // Shelves.
                    Shelves shelves = shelf.Key == ESHELVESTYPE.Drink ? new DrinkShelves(data) : new Shelves(data);
                    shelves.SetRandomGoodsList(lines);
                    shelves.SetBuyGoodsList(lines);
                    // The shelf's _buyGoodsList is read through TestHost.Get, and each line's
                    // goods name must appear in it.
                    var bought = (System.Collections.Generic.List<Goods>)TestHost.Get(shelves, "_buyGoodsList");
                    Assert.All(lines, line => Assert.Contains(bought, g => g.GoodsName == line.GoodsName));
                }
            }
        }

        [Fact]
        public void LearningCardShowsItsNamesAndPlaysItsChineseThenEnglishSound()
        {
            TestHost.Game();
            CardData apple = XmlManager.Instance.CardData.GetCardData("apple");
            TestHost.PlaceSounds("sound/chinese", apple.AudioName);
            TestHost.PlaceSounds("sound/english", apple.AudioName);
            // The prefab is placed under test/card, and a copy is instantiated so that Init runs
            // on a fresh object.
            var item = TestHost.PlacePrefab<UILearningCardItem>("test/card", "card").GetComponent<UILearningCardItem>();
            item = Object.Instantiate(item);
            item.Init(apple);
            Assert.Equal("苹果", ((Text)TestHost.Get(item, "_chineseText")).text);
            Assert.Equal("apple", ((Text)TestHost.Get(item, "_englishText")).text);

            bool done = false;
            // The callback must not come within 0.3 s but must have come by 0.7 s in total.
            item.PlayAudio(() => done = true);
            Engine.Run(0.3f);
            Assert.False(done);
            Engine.Run(0.4f);
            Assert.True(done);
            Object.Destroy(item.gameObject);
        }
    }
}
