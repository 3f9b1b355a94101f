/*
 * Drives the store in the test host: the inside step with its customers, the fruit, cake and ice
 * buy steps, the far view, the shopping-done step, the asset caches, and a few motions set up
 * alone. The helpers place the scene prefabs, sounds and windows a step loads, open a customer's
 * shopping list once its goods are cached, and reach the fruit shelf's cells through private
 * fields. Most tests set the score with FreshScore, enter a step with GoStep and finish by going
 * Outside, so the next test starts from the street. Time is advanced with Engine.Run between taps
 * so each step's animations and loads finish before the assertions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using Xunit;

namespace Game.Tests
{
    /// <summary>The store: shelf steps, the shopping list and the reward, with their scenes placed as the steps load them.
    /// The store builds its shelves once, at its first entry's score, so every test entering it sets the same score.</summary>
    public class StoreTests
    {
        /// <summary>A customer whose list has a line of that shelf, as the store makes customers.</summary>
        static Customer CustomerBuying(ESHELVESTYPE type)
        {
            // Builds new customers from the cached ashan customer until one has a line for that
            // shelf. The loop has no limit, so it ends only when such a customer comes up.
            while (true)
            {
                var customer = new Customer(CharacterCache.Instance.GetCustomer("ashan"));
                if (customer.GetShoppingList(type) != null) return customer;
            }
        }

        /// <summary>
        /// Places the list window and gives its item prefab a Button, whose onClick the tests
        /// invoke on list items.
        /// </summary>
        static void PlaceShoppingList()
        {
            ((Component)TestHost.Get(TestHost.PlaceWindow<UIShoppingList>(EUITYPE.ShoppingList), "_itemPfb")).gameObject.AddComponent<Button>();
        }

        /// <summary>Loads the customer's goods and opens their shopping list, as the store does once the customer is taken.</summary>
        static UIShoppingList OpenShoppingList(Customer customer)
        {
            PlaceShoppingList();
            // The customer's goods must be in GoodsCache before SetMesh builds the list, so their
            // load coroutine gets 0.1 s first. SetMesh then runs in the OpenUI callback once the
            // window is loaded.
            CoroutineManager.Instance.StartCoroutine(GoodsCache.Instance.LoadResouces(GoodsCache.Instance.MakeResourcePath(customer.GetGoodsDataList())));
            Engine.Run(0.1f);
            UIShoppingList list = null;
            UIManager.Instance.OpenUI(EUITYPE.ShoppingList, ui => (list = (UIShoppingList)ui).SetMesh(customer.GetShoppingList()));
            Engine.Run(0.1f);
            return list;
        }

        /// <summary>Places the fruit shelf's scene with the anchors its steps look for.</summary>
        static void PlaceFruitScene()
        {
            TestHost.PlaceScene("gameobject/fruit", "Fruit", "BuyCamera", "TidyCamera", "ShelvesAnchor", "CharacterPos", "TrashPos", "BarrowPos", "InPos", "OutPos", "Recover");
            TestHost.PlaceSounds("sound/effect", "common_click");
        }

        /// <summary>The fruit buy step's shelf: its goods in cell order, and the motion whose cells the child taps.</summary>
        static ShelvesMotion FruitShelf(out List<Goods> cells)
        {
            // Reaches the buy step's Shelves, its _allGoods in cell order, and its ShelvesMotion.
            // An index into cells is what OnCellClick takes.
            var shelves = (Shelves)TestHost.Get(GameManager.Instance.GetGameStep(EGAMESTEP.FruitBuy), "_shelves");
            cells = (List<Goods>)TestHost.Get(shelves, "_allGoods");
            return (ShelvesMotion)TestHost.Get(shelves, "_shelvesMotion");
        }

        [Fact]
        public void TakenCustomersListAndNearViewOpenAndAListTapUnderTheNearViewWalksThemToTheShelfsBuyStep()
        {
            // Places the far, list-window and near windows, the list and the fruit scene before
            // entering the store, so each step finds them.
            TestHost.FreshScore(9, 1);
            TestHost.PlaceWindow<UISupermarketFar>(EUITYPE.SupermarketFar);
            TestHost.PlaceWindow<UIShoppingListWin>(EUITYPE.ShoppingListWin);
            TestHost.PlaceWindow<UISupermarketNear>(EUITYPE.SupermarketNear);
            PlaceShoppingList();
            PlaceFruitScene();
            TestHost.GoStep(EGAMESTEP.Inside);
            GameStepBase inside = GameManager.Instance.GetGameStep(EGAMESTEP.Inside);
            var customers = (Dictionary<string, Customer>)TestHost.Get(inside, "_customerDic");
            TestHost.RunUntil(() => customers.Count > 0);
            // The first customer's list is redrawn until it has a fruit line, so the list tap
            // below has fruit to walk to.
            Customer customer = new List<Customer>(customers.Values)[0];
            while (customer.GetShoppingList(ESHELVESTYPE.Fruit) == null) customer.ResetShoppingList();

            // Selecting the customer opens the list window, and its OK must open the near view and
            // close the list window.
            TestHost.Call(inside, "SelectCustomer", customer);
            TestHost.Tap(TestHost.Window<UIShoppingListWin>(EUITYPE.ShoppingListWin), "_okBtn");
            Engine.Run(0.2f);
            var list = (UIShoppingList)UIManager.Instance.GetLoadedUI(EUITYPE.ShoppingList);
            Assert.NotNull(UIManager.Instance.GetLoadedUI(EUITYPE.SupermarketNear));
            Assert.Null(UIManager.Instance.GetLoadedUI(EUITYPE.ShoppingListWin));

            var items = (Dictionary<string, UISingleGoodsItem>)TestHost.Get(list, "_items");
            // Tapping the first fruit line's item must move to the fruit buy step holding this
            // same customer.
            items[customer.GetShoppingList(ESHELVESTYPE.Fruit)[0].GoodsName].GetComponent<Button>().onClick.Invoke();
            TestHost.WaitStep(EGAMESTEP.FruitBuy);
            Assert.Same(customer, TestHost.Get(GameManager.Instance.GetGameStep(EGAMESTEP.FruitBuy), "_curCustomer"));
            TestHost.GoStep(EGAMESTEP.Inside);
            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_GAME.OnBtnQuitShoppingClick);
            TestHost.GoStep(EGAMESTEP.Outside);
        }

        [Fact]
        public void FruitBuyTakesTheListedCountFromTheRightCellsTicksTheLineAndReturnsWithTheGoodsBought()
        {
            TestHost.FreshScore(9, 1);
            PlaceFruitScene();
            // The error voices are placed because the first tap deliberately hits goods not on the
            // list.
            TestHost.PlaceSounds("sound/maoxiaoshuai", "select_error_1", "select_error_2");
            Customer customer = CustomerBuying(ESHELVESTYPE.Fruit);
            UIShoppingList list = OpenShoppingList(customer);
            TestHost.GoStep(EGAMESTEP.FruitBuy, customer);
            ShelvesMotion motion = FruitShelf(out List<Goods> cells);

            // Taps the first cell not in Buy state; after 1 s the current buy list is still empty.
            motion.OnCellClick(cells.FindIndex(g => g.GoodsState != EGOODSSTATE.Buy));
            Engine.Run(1f);
            Assert.Empty(customer.GetCurrentBuyList());
            ShoppingListData[] lines = customer.GetShoppingList(ESHELVESTYPE.Fruit);
            // For each line, taps NeedCnt cells that hold that goods in Buy state, looking the
            // index up again before every tap. A line needing 2 takes two taps, after which the
            // line's done flag must be on.
            foreach (ShoppingListData line in lines)
            {
                for (int i = 0; i < line.NeedCnt; i++)
                {
                    motion.OnCellClick(cells.FindIndex(g => g.GoodsName == line.GoodsName && g.GoodsState == EGOODSSTATE.Buy));
                    Engine.Run(1f);
                }
                var item = ((Dictionary<string, UISingleGoodsItem>)TestHost.Get(list, "_items"))[line.GoodsName];
                Assert.True(((GameObject)TestHost.Get(item, "_doneFlag")).activeSelf);
            }
            // Once every line is bought, the step returns inside. Each line must then appear in
            // the buy list with CurCnt equal to NeedCnt.
            Engine.Run(0.5f);
            Assert.Equal(EGAMESTEP.Inside, ProxyGame.Instance.CurrentGameStep);
            Assert.All(lines, line => Assert.Contains(customer.GetCurrentBuyList(), b => b.GoodsName == line.GoodsName && b.CurCnt == line.NeedCnt));
            Engine.Run(0.5f);
            TestHost.GoStep(EGAMESTEP.Outside);
        }

        [Fact]
        public void AFirstTimeGuideIsMarkedDoneByItsActionAndNotShownAgain()
        {
            TestHost.FreshScore(9, 1);
            PlaceFruitScene();
            TestHost.PlaceWindow<UIGuide>(EUITYPE.Guide);
            GuideManager guide = GuideManager.Instance;
            // The guide window is opened and the fruit-buy guide marked not done, so entering the
            // buy step shows it.
            guide.OpenGuide();
            Engine.Run(0.1f);
            guide.SetGuideState(EGUIDENAME.Guide_ClickFruitBuy, false);
            Customer customer = CustomerBuying(ESHELVESTYPE.Fruit);
            UIShoppingList list = OpenShoppingList(customer);
            TestHost.GoStep(EGAMESTEP.FruitBuy, customer);
            Assert.True(guide.GuideShow);
            Assert.Equal(EGUIDENAME.Guide_ClickFruitBuy, guide.CurGuideName);

            // A correct cell tap is the guide's action. Afterwards the guide is stored as done and
            // hidden, and entering the step again does not show it.
            FruitShelf(out List<Goods> cells).OnCellClick(cells.FindIndex(g => g.GoodsState == EGOODSSTATE.Buy));
            Engine.Run(1f);
            Assert.True(guide.GetGuideState(EGUIDENAME.Guide_ClickFruitBuy));
            Assert.False(guide.GuideShow);

            TestHost.GoStep(EGAMESTEP.FruitBuy, customer);
            Assert.False(guide.GuideShow);
            TestHost.GoStep(EGAMESTEP.Outside);
        }

        [Fact]
        public void FarViewShowsTheScoreAndTheLocksAndAHeartVoiceCutByAnotherLetsTheHeartBeTappedAgain()
        {
            TestHost.FreshScore(9, 1);
            TestHost.PlaceWindow<UISupermarketFar>(EUITYPE.SupermarketFar);
            TestHost.PlaceSounds("sound/maoxiaoshuai", "get_heart_way", "no_open_shelve");
            TestHost.GoStep(EGAMESTEP.Inside);
            Engine.Run(0.5f);
            var far = (UISupermarketFar)UIManager.Instance.GetLoadedUI(EUITYPE.SupermarketFar);
            var shelves = (Dictionary<ESHELVESTYPE, ShelvesMotion>)TestHost.Get(GameManager.Instance.GetGameStep(EGAMESTEP.Inside), "_shelves");
            // At this score the far view shows 16, the clothes shelf's lock is hidden and the meat
            // shelf's lock is shown.
            Assert.Equal("16", ((Text)TestHost.Get(far, "_scoreTxt")).text);
            Assert.False(((Component)TestHost.Get(shelves[ESHELVESTYPE.Clothes], "_shelvesLock")).gameObject.activeSelf);
            Assert.True(((Component)TestHost.Get(shelves[ESHELVESTYPE.Meat], "_shelvesLock")).gameObject.activeSelf);

            int heartVoices = 0;
            Callback onHeartVoice = () => heartVoices++;
            BroadcastManager.AddListener((ushort)EBROADCASTEVENT_GAME.InsidePlayGetHeartAudio, onHeartVoice);
            var heart = (Button)TestHost.Get(far, "_scoreBtn");
            // The first heart voice is cut by another voice. After 0.1 s a second tap must
            // broadcast the heart audio again, two in all.
            heart.onClick.Invoke();
            GameStepBase.PlaySound("sound/maoxiaoshuai", "no_open_shelve", false);
            Engine.Run(0.1f);
            heart.onClick.Invoke();
            Assert.Equal(2, heartVoices);
            BroadcastManager.RemoveListener((ushort)EBROADCASTEVENT_GAME.InsidePlayGetHeartAudio, onHeartVoice);

            // The return button must leave for the street within 0.2 s.
            TestHost.Tap(far, "_returnBtn");
            Engine.Run(0.2f);
            Assert.Equal(EGAMESTEP.Outside, ProxyGame.Instance.CurrentGameStep);
        }

        [Fact]
        public void CakeAndIceFlyToTheirOneItemOfTheListAndTheStepReturnsToTheStore()
        {
            TestHost.FreshScore(9, 1);
            TestHost.PlaceSounds("sound/effect", "common_click");
            TestHost.PlaceSounds("sound/customer", "ashan_buy");
            // Cake and ice each place their scene with a BuyCamera and thirteen named cells, each
            // cell with a collider and a CombineGoodsCell.
            foreach (var (type, step, scene) in new[] { (ESHELVESTYPE.Cake, EGAMESTEP.CakeBuy, "Cake"), (ESHELVESTYPE.Ice, EGAMESTEP.IceBuy, "Ice") })
            {
                StepScreenArchor archor = TestHost.PlaceScene("gameobject/" + scene.ToLower(), scene, "BuyCamera");
                foreach (string cell in new[] { "BigCake1", "BigCake2", "BigCake3", "CupCake1", "CupCake2", "CupCake3", "CupCake4", "CupCake5", "Dough1", "Dough2", "Dough3", "Dough4", "Dough5" })
                {
                    var cellObj = new GameObject(cell);
                    cellObj.transform.SetParent(archor.transform);
                    cellObj.AddComponent<BoxCollider>();
                    cellObj.AddComponent<CombineGoodsCell>();
                }
                Customer customer = CustomerBuying(type);
                UIShoppingList list = OpenShoppingList(customer);
                // A cake or ice list shows as one item named by joining its line names in order;
                // lines "A" and "B" give item "AB". The cell with that name becomes the step's
                // cake anchor before DoBuy.
                string combined = string.Concat(System.Array.ConvertAll(customer.GetShoppingList(type), l => l.GoodsName));
                var item = ((Dictionary<string, UISingleGoodsItem>)TestHost.Get(list, "_items"))[combined];

                TestHost.GoStep(step, customer);
                GameStepBase buy = GameManager.Instance.GetGameStep(step);
                var cells = new List<CombineGoodsCell>(((Component)TestHost.Get(buy, "_shelvesScene")).GetComponentsInChildren<CombineGoodsCell>());
                TestHost.Set(buy, "_curCakeAnchor", cells.Find(c => c.GoodsName == combined));
                TestHost.Call(buy, "DoBuy");
                // After 1.5 s the item's done flag is on and the step is back inside. The list is
                // closed before the next pass.
                Engine.Run(1.5f);

                Assert.True(((GameObject)TestHost.Get(item, "_doneFlag")).activeSelf);
                Assert.Equal(EGAMESTEP.Inside, ProxyGame.Instance.CurrentGameStep);
                UIManager.Instance.CloseUI(list);
                Engine.Step();
            }
            TestHost.GoStep(EGAMESTEP.Outside);
        }

        /// <summary>Places the shopping-done scene with its medal board and the container of new shelves' goods, and its window.</summary>
        static GoodsForShowContainer PlaceShoppingDone()
        {
            // The medal board uses its own transform as its only medal anchor, and the filled show
            // container is returned so a test can give it goods.
            StepScreenArchor scene = TestHost.PlaceScene("gameobject/shoppingdone", "shoppingdone", "Camera", "CharacterPos", "BarrowPos", "MedalFarPos", "Recover");
            var board = new GameObject("board").AddComponent<MedalBoardMotion>();
            board.transform.SetParent(scene.transform);
            TestHost.Set(board, "_medalAnchors", new[] { board.transform });
            var show = new GameObject("show").AddComponent<GoodsForShowContainer>();
            show.transform.SetParent(scene.transform);
            TestHost.Fill(show);
            TestHost.PlaceWindow<UIShoppingDone>(EUITYPE.ShoppingDone);
            return show;
        }

        [Fact]
        public void FinishedCustomersHeartIsSavedAndTheLastHeartShowsTheirFirstMedal()
        {
            // Finishing the ashan customer saves 10 under the key "ashan" and records ashan as the
            // new medal.
            ScoreManager score = TestHost.FreshScore(9, 1);
            PlaceShoppingDone();
            CustomerMotion ashan = CharacterCache.Instance.GetCustomer("ashan");

            TestHost.GoStep(EGAMESTEP.ShoppingDone, ashan);
            Engine.Run(0.1f);
            var done = (UIShoppingDone)UIManager.Instance.GetLoadedUI(EUITYPE.ShoppingDone);
            Assert.Equal(10, PlayerPrefs.GetInt("ashan"));
            Assert.Equal("ashan", score.NewMedal);

            // Tapping the heart and waiting 2.1 s must place a medal object whose name starts with
            // "ashan" under the window's medal anchor.
            TestHost.Tap(done, "_heart");
            Engine.Run(2.1f);
            var medal = ((Transform)TestHost.Get(done, "_medalAnchor")).GetComponentInChildren<MedalGameObj>();
            Assert.StartsWith("ashan", medal.name);
            TestHost.GoStep(EGAMESTEP.Outside);
        }

        [Fact]
        public void AHeartTappedWhileTheNewShelfsGoodsStillLoadLeavesThemOnTheShelf()
        {
            // Sets score 5 and gives the show container the clothes shelf's first goods path.
            // GoStep is broadcast directly and the engine stepped at most 100 times until the
            // window appears, so the heart is tapped while that goods may still be loading.
            TestHost.FreshScore(5);
            string clothes = GoodsCache.Instance.MakeResourcePath(XmlManager.Instance.GoodsData.GoodsDataList)[ESHELVESTYPE.Clothes][0];
            PlaceShoppingDone().GoodsForShowValue = new[] { new GoodsForShowValue { ShelveStype = ESHELVESTYPE.Clothes, Goods = new List<string> { clothes } } };
            BroadcastManager.Broadcast<EGAMESTEP, object>((ushort)EBROADCASTEVENT_GAME.GoStep, EGAMESTEP.ShoppingDone, CharacterCache.Instance.GetCustomer("ashan"));
            for (int i = 0; i < 100 && UIManager.Instance.GetLoadedUI(EUITYPE.ShoppingDone) == null; i++) Engine.Step();
            TestHost.Tap(UIManager.Instance.GetLoadedUI(EUITYPE.ShoppingDone), "_heart");
            Engine.Run(0.2f);

            // The step's first shelf is clothes and still holds a goods motion, even an inactive
            // one, after the early tap.
            var shelves = (List<ShelvesMotion>)TestHost.Get(GameManager.Instance.GetGameStep(EGAMESTEP.ShoppingDone), "_shelvesList");
            Assert.Equal(ESHELVESTYPE.Clothes, shelves[0].ShelvesType);
            Assert.NotNull(shelves[0].GetComponentInChildren<GoodsMotion>(true));
            TestHost.GoStep(EGAMESTEP.Outside);
        }

        [Fact]
        public void ACacheWhoseAssetsFailToLoadStillEndsItsWaitAndAnUnknownCustomerGivesNoCopy()
        {
            TestHost.Game();
            int done = 0;
            // A character, a shelf, a medal and a goods path all named nobody have no assets. The
            // three caches' _inited flags are cleared so their loads run again.
            var character = new CharacterData();
            TestHost.Set(character, "name", "nobody");
            var shelf = new ShelvesData();
            TestHost.Set(shelf, "name", "nobody");
            foreach (object cache in new object[] { CharacterCache.Instance, ShelvesCache.Instance, MedalCache.Instance }) TestHost.Set(cache, "_inited", false);
            // Then chains a counter after each load, and all four loads must end. GetCustomer for
            // the unknown name must return null.
            CoroutineManager.Instance.StartCoroutine(TestHost.Then(CharacterCache.Instance.LoadResouces(new List<CharacterData> { character }, true), () => done++));
            CoroutineManager.Instance.StartCoroutine(TestHost.Then(ShelvesCache.Instance.LoadResouces(new List<ShelvesData> { shelf }, true), () => done++));
            CoroutineManager.Instance.StartCoroutine(TestHost.Then(MedalCache.Instance.LoadResouces(new[] { "nobody" }, true), () => done++));
            CoroutineManager.Instance.StartCoroutine(TestHost.Then(GoodsCache.Instance.LoadResouces(new Dictionary<ESHELVESTYPE, List<string>> { { ESHELVESTYPE.Fruit, new List<string> { "nobody" } } }), () => done++));
            TestHost.RunUntil(() => done == 4);
            Assert.Equal(4, done);
            Assert.Null(CharacterCache.Instance.GetCustomer("nobody"));
        }

        [Fact]
        public void AGroupWithAModelHiddenResumesTheRestAShelfWithNoUnlockEffectReportsItsUnlockAndTheOnlyListItemJustPickedIsStillShown()
        {
            var goods = TestHost.Panel<GoodsMotion>();
            // A group of two slots with one mesh template. Hiding to 1 and then resuming normal
            // show leaves HideCnt at 1.
            TestHost.Set(TestHost.Get(goods, "_group"), "_allGoodsTrans", new[] { new GameObject("slot0").transform, new GameObject("slot1").transform });
            TestHost.Set(goods, "_meshTemplate", new[] { new GameObject("mesh").AddComponent<MeshRenderer>() });
            goods.gameObject.SetActive(true);
            goods.BeGroup();
            goods.GroupHiddenTo(1);
            goods.ResumeNormalShow();
            Assert.Equal(1, goods.HideCnt);

            var shelves = TestHost.Panel<ShelvesMotion>();
            TestHost.Set(shelves, "_shelvesType", ESHELVESTYPE.Toy);
            // With no inside unlock effect, ShowInsideUnlock must still pass the shelf's type,
            // here Toy, to its callback.
            TestHost.Set(shelves, "_unlockEffectInside", null);
            ESHELVESTYPE unlocked = ESHELVESTYPE.None;
            shelves.ShowInsideUnlock(true, type => unlocked = type);
            Assert.Equal(ESHELVESTYPE.Toy, unlocked);

            var list = TestHost.Panel<CakeIceListScrollView>();
            var item = TestHost.Panel<UIGoodsItem>();
            TestHost.Set(list, "_itemList", new List<UIGoodsItem> { item });
            // With one item and index 0 as the last selection, GetItemPos must return that item's
            // position.
            TestHost.Set(list, "_lastSelect", 0);
            Assert.True(item.transform.position == list.GetItemPos());
            foreach (Component c in new Component[] { goods, shelves, list, item }) Object.Destroy(c.gameObject);
        }

        [Fact]
        public void ADiscardedSeafoodWithOthersLeftLetsTheNetBeTappedAgainAndTheOxygenGuideWaits()
        {
            GameManager game = TestHost.Game();
            // The seafood step gets shelves holding one discarded goods, a net whose collider is
            // off and a bad_drop clip. The oxygen guide is marked not done.
            var step = (SeafoodTidyStepManager)game.GetGameStep(EGAMESTEP.SeafoodTidy);
            var shelves = new SeafoodShelves(XmlManager.Instance.ShelvesData.GetShelvesData(ESHELVESTYPE.Seafood));
            var bad = new Goods(new GoodsData()) { GoodsState = EGOODSSTATE.Discard };
            TestHost.Set(shelves, "_discardGoodsList", new List<Goods> { bad });
            TestHost.Set(step, "_shelves", shelves);
            TestHost.Set(step, "_seafoodShelves", shelves);
            var net = TestHost.Panel<NetMotion>();
            var collider = (Collider)TestHost.Get(net, "_collider");
            collider.enabled = false;
            TestHost.Set(step, "_netMotion", net);
            ((Dictionary<string, AudioClip>)TestHost.Get(step, "_audioEffectDic"))["bad_drop"] = new AudioClip { name = "bad_drop" };
            GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_ClickSeafoodOxyBtn, false);

            // After DiscardAnimOver the net's collider is on again and the oxygen guide is not
            // current. BreakAutoShow(false) is then called and the guide marked done for later
            // tests.
            TestHost.Call(step, "DiscardAnimOver");
            Assert.True(collider.enabled);
            Assert.NotEqual(EGUIDENAME.Guide_ClickSeafoodOxyBtn, GuideManager.Instance.CurGuideName);
            GuideManager.Instance.BreakAutoShow(false);
            GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_ClickSeafoodOxyBtn, true);
            Object.Destroy(net.gameObject);
        }
    }
}
