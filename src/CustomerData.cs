/*
 * Builds a customer's random shopping list from the goods and shelves tables, then tracks
 * purchases against it. CreateShoppingList draws goods at random from a pool and drops goods on
 * locked shelves. It also caps how many entries each shelf type may yield, then groups the entries
 * per shelf type in a dictionary. Single goods go through CreateOneShoppingList, and Cake and Ice
 * part sets go through CreateCombineGoodsShoppingList. The key list and running entry count that
 * CreateShoppingList leaves behind are what the query methods iterate over. BuySuccessOneGoods
 * marks entries bought and records finished ones in the current buy list until ClearCurrentBuyList
 * empties it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityFramework;

/// <summary>
/// 顾客数据
/// </summary>
public class CustomerData
{
    //根据所需物件的分类生成购物清单
    private Dictionary<ESHELVESTYPE, List<ShoppingListData>> _shoppingListDic;
    //解构下的购物清单
    private ShoppingListData[] _shoppingList;
    //购物清单Dic中的主键列表
    private List<ESHELVESTYPE> _shoppingListDicKey;
    //购物清单的总数
    private int _allShoppingListCnt;
    //当次购买的物品
    private List<ShoppingListData> _currentBuyList;
    /// <summary>
    /// Returns whichever array GetShoppingList or its per-shelf overload built last. It is null
    /// until one of them has been called, and each call replaces it.
    /// </summary>
    public ShoppingListData[] ShoppingList{
        get
        {
            return _shoppingList;
        }
    }

    /// <summary>
    /// BuySuccessOneGoods fills this when a bought goods name is found done; only
    /// ClearCurrentBuyList empties it.
    /// </summary>
    public List<ShoppingListData> CurrentBuyList { get => _currentBuyList; }

    public CustomerData()
    {
        _shoppingListDic = new Dictionary<ESHELVESTYPE, List<ShoppingListData>>();
        _allShoppingListCnt = 0;
        _currentBuyList = new List<ShoppingListData>();
        // The list is generated at once, so the key list that the query methods loop over exists
        // before any of them can run.
        CreateShoppingList();
    }

    /// <summary>
    /// 创建采购清单
    /// </summary>
    public void CreateShoppingList()
    {
        // Resetting the count and the dictionary lets this method be called again to regenerate
        // the list; the current buy list is left as it is.
        _allShoppingListCnt = 0;
        _shoppingListDic.Clear();
        // A working copy of the goods table; goods are removed from it as they are drawn or
        // excluded, so the table itself stays unchanged.
        List<GoodsData> goodsList = new List<GoodsData>(XmlManager.Instance.GoodsData.GoodsDataList);
        //负责重新调整逻辑的某部分的list（不符合实际情况的list）
        for (int i = 0; i < XmlManager.Instance.ShelvesData.ShelvesDataList.Count; i++)
        {
            ESHELVESTYPE type = (ESHELVESTYPE)XmlManager.Instance.ShelvesData.ShelvesDataList[i].ShelvesType;

            // Goods on a locked shelf are dropped from the pool so they can never be drawn, though
            // the shelf still gets a key below.
            if (ScoreManager.Instance.GetShelvesState(type) == ESHELVESSTATE.Lock)
            {
                RemoveShelvesAllGoods(goodsList, type);
            }

            if(type != ESHELVESTYPE.Shoeshats)
            {
                // Each shelf type gets a placeholder key with a null list, and Add throws if the
                // shelves data repeats a type. Keys still null after drawing are removed at the
                // end.
                _shoppingListDic.Add(type, null);
            }
        }

        //负责筛减购物清单数值
        int fruitCnt = 0, dailyUseCnt = 0, snackCnt = 0, drinkCnt = 0, clothesCnt = 0, seafoodCnt = 0,cakeCnt = 0, toyCnt = 0, iceCnt = 0;

        // The integer Random.Range excludes its upper bound, so +1 makes the maximum reachable.
        // With a minimum of 3 and a maximum of 5, the customer makes 3, 4 or 5 draws.
        int cnt = UnityEngine.Random.Range(ScoreManager.Instance.MinShoppingListCnt, ScoreManager.Instance.MaxShoppingListCnt + 1);
        for (int i = 0; i < cnt; i++)
        {
            // Picks and shelf caps remove goods, so the pool can empty early and the list can come
            // out shorter than cnt.
            if(goodsList.Count <= 0)
            {
                break;
            }
            int index = UnityEngine.Random.Range(0, goodsList.Count);
            ESHELVESTYPE type = (ESHELVESTYPE)goodsList[index].ShelvesType;
            switch (type)
            {
                case ESHELVESTYPE.None:
                    // Goods with no shelf type are thrown away without using up a draw.
                    // Decrementing i repeats this iteration, and the empty-pool check above ends
                    // the loop.
                    i--;
                    goodsList.RemoveAt(index);
                    break;
                case ESHELVESTYPE.Fruit:
                    CreateOneShoppingList(ref fruitCnt, goodsList[index], type);
                    goodsList.RemoveAt(index);
                    // The first fruit pick leaves the other fruit in the pool. The second makes
                    // fruitCnt 2 and removes all remaining fruit, so at most two fruit entries are
                    // made. Snack, daily use, drink, clothes and seafood share this cap of two.
                    if(fruitCnt > 1)
                    {
                        RemoveShelvesAllGoods(goodsList, ESHELVESTYPE.Fruit);
                    }
                    break;
                case ESHELVESTYPE.Snack:
                    CreateOneShoppingList(ref snackCnt, goodsList[index], type);
                    goodsList.RemoveAt(index);
                    if(snackCnt > 1)
                    {
                        RemoveShelvesAllGoods(goodsList, ESHELVESTYPE.Snack);
                    }
                    break;
                case ESHELVESTYPE.DailyUse:
                    CreateOneShoppingList(ref dailyUseCnt, goodsList[index], type);
                    goodsList.RemoveAt(index);
                    if(dailyUseCnt > 1)
                    {
                        RemoveShelvesAllGoods(goodsList, ESHELVESTYPE.DailyUse);
                    }
                    break;
                case ESHELVESTYPE.Drink:
                    CreateOneShoppingList(ref drinkCnt, goodsList[index], type);
                    goodsList.RemoveAt(index);
                    if(drinkCnt > 1)
                    {
                        RemoveShelvesAllGoods(goodsList, ESHELVESTYPE.Drink);
                    }
                    break;
                case ESHELVESTYPE.Clothes:
                    CreateOneShoppingList(ref clothesCnt, goodsList[index], type);
                    goodsList.RemoveAt(index);
                    if(clothesCnt > 1)
                    {
                        RemoveShelvesAllGoods(goodsList, ESHELVESTYPE.Clothes);
                    }
                    break;
                case ESHELVESTYPE.Seafood:
                    CreateOneShoppingList(ref seafoodCnt, goodsList[index], type);
                    goodsList.RemoveAt(index);
                    if (seafoodCnt > 1)
                    {
                        RemoveShelvesAllGoods(goodsList, ESHELVESTYPE.Seafood);
                    }
                    break;
                case ESHELVESTYPE.Cake:
                    //需要检查购物清单生成情况，不能因为重复，而导致生成失败
                    CreateCombineGoodsShoppingList(ref cakeCnt, goodsList[index], type, goodsList);
                    if (cakeCnt > 0)
                    {
                        RemoveShelvesAllGoods(goodsList, ESHELVESTYPE.Cake);
                    }
                    
                    break;
                case ESHELVESTYPE.Toy:
                    CreateOneShoppingList(ref toyCnt, goodsList[index], type);
                    goodsList.RemoveAt(index);
                    // Toys are capped at one entry, because the first pick already makes toyCnt
                    // greater than zero.
                    if (toyCnt > 0)
                    {
                        RemoveShelvesAllGoods(goodsList, ESHELVESTYPE.Toy);
                    }
                    break;
                case ESHELVESTYPE.Ice:
                    // Ice follows the same one-set rule as cakes, using ice parts.
                    CreateCombineGoodsShoppingList(ref iceCnt, goodsList[index], type, goodsList);
                    if (iceCnt > 0)
                    {
                        RemoveShelvesAllGoods(goodsList, ESHELVESTYPE.Ice);
                    }
                    break;
                default:
                    // Any shelf type not handled above is thrown away like None, without using up
                    // a draw.
                    i--;
                    goodsList.RemoveAt(index);
                    break;
            }
        }

        // The keys are copied first because removing from the dictionary while looping over its
        // Keys directly would throw.
        _shoppingListDicKey = new List<ESHELVESTYPE>(_shoppingListDic.Keys) ;
        for (int i = 0; i < _shoppingListDicKey.Count; i++)
        {
            if(_shoppingListDic[_shoppingListDicKey[i]] == null)
            {
                _shoppingListDic.Remove(_shoppingListDicKey[i]);
            }
        }

        // The key list is rebuilt so it only holds shelf types that got at least one entry. Every
        // later loop counts on those lists being non-null.
        _shoppingListDicKey = new List<ESHELVESTYPE>(_shoppingListDic.Keys);
    }

    /// <summary>
    /// 生成不需要组合物体的清单
    /// </summary>
    /// <param name="typeCnt"></param>
    /// <param name="goods"></param>
    /// <param name="type"></param>
    private void CreateOneShoppingList(ref int typeCnt, GoodsData goods, ESHELVESTYPE type)
    {
        // Each call adds exactly one entry, so both the overall count that sizes GetShoppingList's
        // array and the per-type cap counter go up by one.
        _allShoppingListCnt++;
        typeCnt++;
        //生成一条购物清单,根据概率来确定购买商品的个数
        string name = goods.Name;
        EGOODSTEMPERATURE temperature = EGOODSTEMPERATURE.Normal;

        if(type == ESHELVESTYPE.Drink)
        {
            // Range(0, 2) gives 0 or 1 with equal chance, so a drink takes temperature value 0 or
            // 1. Other types stay Normal.
            temperature = (EGOODSTEMPERATURE)(UnityEngine.Random.Range(0, 2) < 1 ? 0 : 1);
        }

        int snackGoodsType = 0;
        if(type == ESHELVESTYPE.Snack)
        {
            // Snack entries get type value 3, or 0 when the name contains "chocolate"; other shelf
            // types keep 0.
            snackGoodsType = 3;
            if (goods.Name.Contains("chocolate"))
            {
                
                snackGoodsType = 0;
            }
        }
        
        // The quantity is drawn inclusively between MinBuyCnt and MaxBuyCnt. For example, 1 and 2
        // gives 1 or 2.
        int cnt = UnityEngine.Random.Range(goods.MinBuyCnt, goods.MaxBuyCnt + 1);

        ShoppingListData shoppingListData = new ShoppingListData(type, name, temperature, cnt, snackGoodsType);
        //同类型商品添加到统一清单里面
        if (_shoppingListDic.ContainsKey(type))
        {
            _shoppingListDic.TryGetValue(type, out List<ShoppingListData> list);
            if(list == null)
            {
                list = new List<ShoppingListData>();
                list.Add(shoppingListData);
                _shoppingListDic[type] = list;
            }
            else
            {
                list.Add(shoppingListData);
            }
        }
        else
        {
            List<ShoppingListData> tmpList = new List<ShoppingListData>();
            tmpList.Add(shoppingListData);
            _shoppingListDic.Add(type, tmpList);
        }
    }

    /// <summary>
    /// 生成需要组合物体的清单
    /// </summary>
    /// <param name="typeCnt"></param>
    /// <param name="goods"></param>
    /// <param name="type"></param>
    /// <param name="goodsList"></param>
    private void CreateCombineGoodsShoppingList(ref int typeCnt, GoodsData goods, ESHELVESTYPE type, List<GoodsData> goodsList)
    {
        List<ShoppingListData> tmpList = new List<ShoppingListData>();
        string combineTypeName  = "";
        List<string> everyPartName;
        switch (type)
        {
            case ESHELVESTYPE.Ice:
                // The character at index 3 of the picked ice name is added to "ice" to form a
                // group string. Only pool goods whose names contain it are candidate parts, so all
                // parts come from one group. The name needs at least four characters, or the index
                // throws.
                combineTypeName = "ice" + goods.Name[3];
                everyPartName = new List<string>() { "cup", "base", "middle", "top" };
                break;
            case ESHELVESTYPE.Cake:
                // Cakes use the character at index 4 instead, and three parts instead of four.
                combineTypeName = "cake" + goods.Name[4];
                everyPartName = new List<string>() { "base", "middle", "top" };
                break;
            default:
                Debug.LogError($"{type} 不能生成组合物体清单");
                return;
        }

        //根据物体部件名称， 建类别list,  用于后续分类vreate
        List<List<GoodsData>> everyPartGoodsNameList = new List<List<GoodsData>>();
        for (int i = 0; i < everyPartName.Count; i++)
        {
            everyPartGoodsNameList.Add(new List<GoodsData>());
        }

        // Each candidate goes into every part list whose word its name contains, so a name with
        // two part words lands in both lists.
        for (int i = 0; i < goodsList.Count; i++)
        {
            if (goodsList[i].Name.Contains(combineTypeName))
            {
                for(int j = 0; j < everyPartName.Count; j++)
                {
                    if (goodsList[i].Name.Contains(everyPartName[j]))
                    {
                        everyPartGoodsNameList[j].Add(goodsList[i]);
                    }
                }
            }
        }

        for(int i = 0; i < everyPartGoodsNameList.Count; i++)
        {
            // A part with no candidates is logged and skipped, so a set can have fewer parts than
            // the part list.
            if(everyPartGoodsNameList[i] == null || everyPartGoodsNameList[i].Count == 0)
            {
                Debug.LogError($"[生成组合物体清单]该部分无商品：{everyPartName[i]}");
                continue;
            }

            int partRandomIndex = UnityEngine.Random.Range(0, everyPartGoodsNameList[i].Count);
            GoodsData tmpGoods = everyPartGoodsNameList[i][partRandomIndex];
           
            // Part entries always ask for one piece at Normal temperature with type value 0.
            ShoppingListData shoppingListData = new ShoppingListData(type, tmpGoods.Name, EGOODSTEMPERATURE.Normal, 1, 0);
            tmpList.Add(shoppingListData);
        }

        // The set is dropped only when no part at all was found. typeCnt then stays unchanged, so
        // the caller keeps this type in the pool.
        if (tmpList.Count == 0)
        {
            Debug.LogError($"生成组合物体清单失败");
            return;
        }

        // The type cap counts one set, while the overall count grows by the number of part
        // entries. For example, a four-part ice set adds 4, which keeps GetShoppingList's array
        // size right.
        typeCnt += 1;
        _allShoppingListCnt += tmpList.Count;
        //同类型商品添加到统一清单里面
        if (_shoppingListDic.ContainsKey(type))
        {
            
            _shoppingListDic.TryGetValue(type, out List<ShoppingListData> list);
            if(list == null)
            {
                _shoppingListDic[type] = tmpList;
            }
            else
            {
                list.AddRange(tmpList);
            }
        }
        else
        {
           
            _shoppingListDic.Add(type, tmpList);
        }
    }

    /// <summary>
    /// 剔除某部分货架的商品
    /// </summary>
    /// <param name="goodsList"></param>
    /// <param name="type"></param>
    private void RemoveShelvesAllGoods(List<GoodsData> goodsList, ESHELVESTYPE type)
    {
        if (goodsList == null) return;

        // Looping backwards keeps the indices of unvisited items valid after RemoveAt shifts later
        // elements down.
        for (int i = goodsList.Count - 1; i >= 0; i--)
        {
            if(goodsList[i].ShelvesType == (int)type)
            {
                goodsList.RemoveAt(i);
            }
        }
    }

    public ShoppingListData[] GetShoppingList()
    {
        // The array length is the running entry count. It equals the total across all lists
        // because every added entry also raised that count.
        _shoppingList = new ShoppingListData[_allShoppingListCnt];
        int cnt = 0;
        for (int i = 0; i < _shoppingListDicKey.Count; i++)
        {
            for (int j = 0; j < _shoppingListDic[_shoppingListDicKey[i]].Count; j++)
            {
                // Each slot is built with the ShoppingListData constructor that takes an existing
                // entry. The array is also stored in the shared field that ShoppingList returns.
                _shoppingList[cnt] = new ShoppingListData(_shoppingListDic[_shoppingListDicKey[i]][j]);
                cnt++;
            }
        }

        return _shoppingList;
    }

    public List<GoodsData> GetGoodsDataList()
    {
        List<GoodsData> res = new List<GoodsData>();
        
        for (int i = 0; i < _shoppingListDicKey.Count; i++)
        {
            for (int j = 0; j < _shoppingListDic[_shoppingListDicKey[i]].Count; j++)
            {
                string goodsName = _shoppingListDic[_shoppingListDicKey[i]][j].GoodsName;
                // Each entry's goods name is looked up in the goods table. The result has one item
                // per entry, in list order, repeated parts included.
                res.Add(XmlManager.Instance.GoodsData.GetGoodsData(goodsName));
            }
        }

        return res;
    }

    /// <summary>
    /// 获取购物清单通过货架类型
    /// </summary>
    /// <param name="shelvesType"></param>
    /// <returns></returns>
    public ShoppingListData[] GetShoppingList(ESHELVESTYPE shelvesType)
    {
        // Returns null for a shelf type with no entries; otherwise it replaces the shared array
        // with that type's entries only.
        _shoppingListDic.TryGetValue(shelvesType, out List<ShoppingListData> list);
        if(list != null)
        {
            _shoppingList = new ShoppingListData[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                _shoppingList[i] = new ShoppingListData(list[i]);
            }
            return _shoppingList;
        }

        return null;
    }

    /// <summary>
    /// 展示购物清单
    /// </summary>
    public void ShowShoppingList()
    {
        for (int i = 0; i < _shoppingListDicKey.Count; i++)
        {
            for (int j = 0; j < _shoppingListDic[_shoppingListDicKey[i]].Count; j++)
            {
                Debug.Log($"需要购买{_shoppingListDic[_shoppingListDicKey[i]][j].GoodsName},温度为{_shoppingListDic[_shoppingListDicKey[i]][j].Temperature},个数为{_shoppingListDic[_shoppingListDicKey[i]][j].NeedCnt},当前个数为{_shoppingListDic[_shoppingListDicKey[i]][j].CurCnt},货架类型为{_shoppingListDic[_shoppingListDicKey[i]][j].ShelvesType}");
            }
        }
    }

    /// <summary>
    /// 检查货架上是否还有商品是可以购买的
    /// </summary>
    /// <param name="shelvesType"></param>
    /// <returns></returns>
    public bool CheckShelvesCanBuy(ESHELVESTYPE shelvesType)
    {
        // Shelf types that got no entries report false.
        if (!_shoppingListDic.ContainsKey(shelvesType))
        {
            return false;
        }
        else
        {
            bool ret = false;
            for (int i = 0; i < _shoppingListDic[shelvesType].Count; i++)
            {
                if (!_shoppingListDic[shelvesType][i].Done)
                {
                    ret = true;
                    break;
                }
            }

            return ret;
        }
    }

    /// <summary>
    /// 检查货架上是否含有下架商品
    /// </summary>
    /// <returns></returns>
    public bool CheckContainDownShelves()
    {
        // True if any of these six shelf types still has an unfinished entry.
        return CheckShelvesCanBuy(ESHELVESTYPE.Cake) || CheckShelvesCanBuy(ESHELVESTYPE.Ice) || CheckShelvesCanBuy(ESHELVESTYPE.FastFood) || CheckShelvesCanBuy(ESHELVESTYPE.Meat) || CheckShelvesCanBuy(ESHELVESTYPE.Seafood) || CheckShelvesCanBuy(ESHELVESTYPE.Clothes);
    }
    /// <summary>
    /// 检查是否完成所有的购物清单
    /// </summary>
    /// <returns></returns>
    public bool CheckAllShoppingListDone()
    {
        // Starts true, so an empty list counts as all done. The first unfinished entry ends both
        // loops.
        bool ret = true;
        for (int i = 0; i < _shoppingListDicKey.Count; i++)
        {
            for (int j = 0; j < _shoppingListDic[_shoppingListDicKey[i]].Count; j++)
            {
                if (!_shoppingListDic[_shoppingListDicKey[i]][j].Done)
                {
                    ret = false;
                    break;
                }
            }

            if(!ret)
            {
                break;
            }
        }

        return ret;
    }

    /// <summary>
    /// 在顾客删除掉已经购买的物品
    /// </summary>
    /// <param name="goods"></param>
    public void BuySuccessOneGoods(Goods goods)
    {
        Debug.Log($"===>>>购买成功：{goods.GoodsName}");
        // Only the list for the goods' shelf type is searched, and only the first entry with a
        // matching name is updated.
        _shoppingListDic.TryGetValue(goods.ShelvesType, out List<ShoppingListData> tmpList);
        if (tmpList != null)
        {
            for (int i = 0; i < tmpList.Count; i++)
            {
                if (tmpList[i].GoodsName.Equals(goods.GoodsName))
                {
                    tmpList[i].BuySuccess();
                    // Once an entry with this name reports Done, a copy is added to the current
                    // buy list.
                    if(CheckGoodsBuyDone(goods))
                    {
                        ShoppingListData shoppingListData = new ShoppingListData(tmpList[i]);
                        _currentBuyList.Add(shoppingListData);
                    }

                    break;
                }
            }
        }

    }

    /// <summary>
    /// 检查一类商品是否全部购买完
    /// </summary>
    /// <param name="goods"></param>
    /// <returns></returns>
    public bool CheckGoodsBuyDone(Goods goods)
    {
        // True if any entry of the goods' shelf type with the same name is Done. False when that
        // type has no list.
        _shoppingListDic.TryGetValue(goods.ShelvesType, out List<ShoppingListData> tmpList);
        if (tmpList != null)
        {
            for (int i = 0; i < tmpList.Count; i++)
            {
                if (goods.GoodsName.Equals(tmpList[i].GoodsName) && tmpList[i].Done)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// 清理当前购物列表
    /// </summary>
    public void ClearCurrentBuyList()
    {
        // Called on its own; CreateShoppingList never clears this list.
        _currentBuyList.Clear();
    }
}
