/*
 * Runs the cake-shelf buying step: it builds a shelf showing the customer's three-part cake among
 * randomly chosen decoy cakes, and lets the player click the right one. Prepare must run first: it
 * fills the combination pools, builds _allGoods in groups of three (base, middle, top), marks the
 * listed group as Buy, loads the shelf scene, sorts its anchors by kind and places one group on
 * each anchor. BeginStep then moves the camera and starts waiting for clicks. A click on a Buy
 * anchor records each part with the customer and flies a copy to the shopping list, and once no
 * bought part is still in the Buy state the step ends. _allGoods[0] decides which anchor list (big
 * cake, cupcake or doughnut) every later method uses.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using UnityFramework;

public class CakeBuyStepManager: BuyStepManager
{
    /// <summary>
    /// Filled in Prepare from the shelf scene's CombineGoodsCell children whose object name
    /// contains "CupCake"; used when the cake names contain "cake2".
    /// </summary>
    private List<CombineGoodsCell> _cupCakeAnchorList = new List<CombineGoodsCell>();

    /// <summary>
    /// Anchors whose object name contains "BigCake"; used for "cake1" cakes.
    /// </summary>
    private List<CombineGoodsCell> _bigCakeAnchorList = new List<CombineGoodsCell>();

    /// <summary>
    /// Every anchor whose name matches neither "BigCake" nor "CupCake"; used for any other cake
    /// type.
    /// </summary>
    private List<CombineGoodsCell> _doughnutAnchorList = new List<CombineGoodsCell>();

    private CombineGoodsCell[] _cakeAnchors;
    private CombineGoodsCell _curCakeAnchor;
    
    private List<Goods> _allGoods;
    /// <summary>
    /// Each pool holds every "base,middle,top" name string for one cake type; it is built once, on
    /// the first Prepare, and kept for later calls.
    /// </summary>
    private List<string> _cake1CombineList;
    private List<string> _cake2CombineList;
    private List<string> _cake3CombineList;
    
    /// <summary>
    /// Total number of cakes on the shelf, including the listed one: 3 for cake1 and 5 for cake2 or
    /// cake3.
    /// </summary>
    private int cakeCnt;
    

    private List<Goods> _buyGoodsList;
    /// <summary>
    /// Unique goods data loaded in SetAllGoodsShow and released again in QuitStep.
    /// </summary>
    private List<GoodsData> _disposeGoodsList;

    /// <summary>
    /// Keys of the sound effects to load; DoBuy looks up "common_click" in _audioEffectDic by the
    /// same key.
    /// </summary>
    private string[] _audioEffect = new string[] { "common_click"};
    
    public override IEnumerator Prepare(object customPar = null)
    {
        _curCustomer = (Customer)customPar;
        ShoppingListData[] data = _curCustomer.GetShoppingList(ESHELVESTYPE.Cake);
        
        // The null checks make the pools build only once per instance.
        if (_cake1CombineList == null)
        {
            _cake1CombineList = new List<string>();
            SetCombineList("cake1", _cake1CombineList);
        }

        if (_cake2CombineList == null)
        {
            _cake2CombineList = new List<string>();
            SetCombineList("cake2", _cake2CombineList);
        }

        if (_cake3CombineList == null)
        {
            _cake3CombineList = new List<string>();
            SetCombineList("cake3", _cake3CombineList);
        }
        
        // Order matters: SetBuyList reads the _allGoods that SetRandomGoodsList builds, and
        // SetAllGoodsShow needs both the buy list and the anchor lists filled from the loaded
        // scene.
        SetRandomGoodsList(data);
        SetBuyList(data);
        yield return LoadShelvesScene("gameobject/cake", "Cake");
        if (_shelvesScene != null)
        {
            _cupCakeAnchorList.Clear();
            _bigCakeAnchorList.Clear();
            _doughnutAnchorList.Clear();
            _cakeAnchors = _shelvesScene.GetComponentsInChildren<CombineGoodsCell>();
            // Name tests run in order, so an anchor named with "BigCake" never reaches the
            // "CupCake" test, and any other name counts as a doughnut anchor.
            for (int i = 0; i < _cakeAnchors.Length; i++)
            {
                if (_cakeAnchors[i].gameObject.name.Contains("BigCake"))
                {
                    _bigCakeAnchorList.Add(_cakeAnchors[i]);
                }
                else if (_cakeAnchors[i].gameObject.name.Contains("CupCake"))
                {
                    _cupCakeAnchorList.Add(_cakeAnchors[i]);
                }
                else
                {
                    _doughnutAnchorList.Add(_cakeAnchors[i]);
                }
                
            }
        }
        yield return SetAllGoodsShow();

        AssetItem effectItem = new AssetItem("sound/effect", _audioEffect).SetHotUpdate(true).SetFinishCallBack(LoadAudioEffectDone);
        // The counter is raised before Load is called; the loop below waits each fixed update
        // until it is back to zero.
        _needLoadResCount++;
        ResourcesManager.Instance.Load(effectItem);

        while (_needLoadResCount != 0)
        {
            yield return new WaitForFixedUpdate();
        }

        yield return null;
    }

    /// <summary>
    /// 根据type设置对应的字符串组合list
    /// </summary>
    private void SetCombineList(string cakeType, List<string> combineList)
    {
        List<GoodsData> BaseL = new List<GoodsData>();
        List<GoodsData> MiddleL = new List<GoodsData>();
        List<GoodsData> TopL = new List<GoodsData>();
        
        for (int i = 0; i < XmlManager.Instance.GoodsData.GoodsDataList.Count; i++)
        {
            if (XmlManager.Instance.GoodsData.GoodsDataList[i].Name.Contains(cakeType))
            {
                if(XmlManager.Instance.GoodsData.GoodsDataList[i].Name.Contains("base"))
                    BaseL.Add(XmlManager.Instance.GoodsData.GoodsDataList[i]);
                else if(XmlManager.Instance.GoodsData.GoodsDataList[i].Name.Contains("middle"))
                    MiddleL.Add(XmlManager.Instance.GoodsData.GoodsDataList[i]);
                else if(XmlManager.Instance.GoodsData.GoodsDataList[i].Name.Contains("top"))
                    TopL.Add(XmlManager.Instance.GoodsData.GoodsDataList[i]);
            }
        }

        for (int j = 0; j < BaseL.Count; j++)
        {
            for (int k = 0; k < MiddleL.Count; k++)
            {
                for (int n = 0; n < TopL.Count; n++)
                {
                    string _combine = BaseL[j].Name + "," + MiddleL[k].Name + "," + TopL[n].Name;
                    combineList.Add(_combine);
                }
            }
        }
    }
    
    /// <summary>
    /// Fills _allGoods with the listed cake's three parts first, in shopping-list order, then with
    /// cakeCnt−1 decoy cakes, each adding three parts in base, middle, top order. When the list
    /// does not hold exactly three parts, _allGoods stays empty.
    /// </summary>
    private void SetRandomGoodsList(ShoppingListData[] data)
    {
        _allGoods = new List<Goods>();

        if (data.Length != 3)
        {
            Debug.LogWarning("清单中的蛋糕不是由三部分组成，请检查");
            return;
        }

        // Takes the character at index 4 of the first part's name, so a name that starts with
        // "cake2" gives "cake2".
        string cakeType = "cake" + data[0].GoodsName[4];
        List<string> tempL = new List<string>();
        switch (cakeType)
        {
                case "cake1": 
                    // The pool is copied so that removing entries here leaves the cached pool
                    // whole for the next customer.
                    tempL = new List<string>(_cake1CombineList);
                    cakeCnt = 3;
                    break;
                case "cake2":
                    tempL = new List<string>(_cake2CombineList);
                    cakeCnt = 5;
                    break;
                case "cake3":
                    tempL = new List<string>(_cake3CombineList);
                    cakeCnt = 5;
                    break;
        }
        
        // 将要购买的蛋糕模型组合从随机池子中去除
        for (int i = 0; i < tempL.Count; i++)
        {
            // Contains works on substrings, and only the first string holding all three listed
            // names is removed, so no decoy is drawn as that same combination.
            if (tempL[i].Contains(data[0].GoodsName) &&
                tempL[i].Contains(data[1].GoodsName) && tempL[i].Contains(data[2].GoodsName))
            {
                tempL.RemoveAt(i); break;
            }
        }

        for (int i = 0; i < data.Length; i++)
        {
            Goods goods = new Goods(XmlManager.Instance.GoodsData.GetGoodsData(data[i].GoodsName));
            _allGoods.Add(goods);
        }

        // Each drawn string is removed from the pool, so decoys never repeat. For cake2, four
        // draws give 3 + 4×3 = 15 goods.
        for (int i = 0; i < cakeCnt-1; i++)
        {
            int cnt = Random.Range(0, tempL.Count);
            string[] s = tempL[cnt].Split(',');
            for (int j = 0; j < s.Length; j++)
            {
                Goods goods = new Goods(XmlManager.Instance.GoodsData.GetGoodsData(s[j]));
                _allGoods.Add(goods);
            }

            tempL.RemoveAt(cnt);
        }
        
    }

    /// <summary>
    /// Walks _allGoods three at a time and marks a group Buy when all three of its names appear on
    /// the shopping list; every other group is set to Normal. Only the Buy groups go into
    /// _buyGoodsList, and CheckEndBuy later scans that list.
    /// </summary>
    private void SetBuyList(ShoppingListData[] data)
    {
        if (data.Length != 3)
        {
            Debug.LogWarning("清单中的蛋糕不是由三部分组成，请检查");
            return;
        }
        List<string> buyList = new List<string>();
        for (int i = 0; i < data.Length; i++)
        {
            buyList.Add(data[i].GoodsName);
        }
        
        _buyGoodsList = new List<Goods>();
        for (int i = 0; i < _allGoods.Count; i+=3)
        {
            if (buyList.Contains(_allGoods[i].GoodsName) && 
                buyList.Contains(_allGoods[i + 1].GoodsName) &&
                buyList.Contains(_allGoods[i + 2].GoodsName))
            {
                _allGoods[i].GoodsState = EGOODSSTATE.Buy;
                _allGoods[i + 1].GoodsState = EGOODSSTATE.Buy;
                _allGoods[i + 2].GoodsState = EGOODSSTATE.Buy;
                _buyGoodsList.Add(_allGoods[i]);
                _buyGoodsList.Add(_allGoods[i+1]);
                _buyGoodsList.Add(_allGoods[i+2]);
            }
            else
            {
                _allGoods[i].GoodsState = EGOODSSTATE.Normal;
                _allGoods[i + 1].GoodsState = EGOODSSTATE.Normal;
                _allGoods[i + 2].GoodsState = EGOODSSTATE.Normal;
            }
        }

       
    }

    protected override IEnumerator SetAllGoodsShow()
    {
        // Names of goods being bought are kept out of the list that is loaded here and disposed in
        // QuitStep.
        List<string> noShowNameList = null;
        if (_buyGoodsList != null)
        {
            noShowNameList = new List<string>();
            for (int i = 0; i < _buyGoodsList.Count; i++)
            {
                noShowNameList.Add(_buyGoodsList[i].GoodsName);
            }
        }

        _disposeGoodsList = new List<GoodsData>();
        List<string> tempL = new List<string>();
        for (int i = 0; i < _allGoods.Count; i++)
        {
            if (noShowNameList != null && noShowNameList.Contains(_allGoods[i].GoodsName))
                continue;
            // Goods names repeat across cakes, so each name's data is added only once.
            if (tempL.Contains(_allGoods[i].GoodsName))
                continue;
            tempL.Add(_allGoods[i].GoodsName);
            _disposeGoodsList.Add(_allGoods[i].Data);
        }

        var goodsDic = GoodsCache.Instance.MakeResourcePath(_disposeGoodsList);
        yield return GoodsCache.Instance.LoadResouces(goodsDic);

        // Indices match _allGoods, so slots j, j+1 and j+2 hold the objects of one cake group.
        var goodsObjArray = new GameObject[_allGoods.Count];
        
        for (int i = 0; i < _allGoods.Count; i++)
        {
            string sname = _allGoods[i].Data.Name;

            var resObj = GoodsCache.Instance.GetGoodsRes(sname);
            if (resObj != null)
            {
                _allGoods[i].Init(resObj);
                _allGoods[i].BeSingle();
                goodsObjArray[i] = resObj.gameObject;
            }
            else
            {
                // On a cache miss the slot in goodsObjArray stays null.
                Debug.LogError("无法从缓存中得到商品:" + sname);
            }
        }

        // 根据蛋糕的数量及种类生成商品，根据生成的商品随机放置预先准备的商品位置
        List<CombineGoodsCell> anchorlist;
        // Same cake-type to anchor-kind mapping as in BeginBuy and OnClick.
        if (_allGoods[0].GoodsName.Contains("cake1"))
        {
            anchorlist = new List<CombineGoodsCell>(_bigCakeAnchorList);
        }else if (_allGoods[0].GoodsName.Contains("cake2"))
        {
            anchorlist = new List<CombineGoodsCell>(_cupCakeAnchorList);
        }
        else
        {
            anchorlist = new List<CombineGoodsCell>(_doughnutAnchorList);
        }
        
        List<CombineGoodsCell> tmpAnchors = new List<CombineGoodsCell>();
        var count = anchorlist.Count;
        // Draws anchors at random without putting them back, which gives a shuffled copy of the
        // anchor list.
        for (int i = 0; i < count; i++)
        {
            var randomIndex = Random.Range(0, anchorlist.Count);
            tmpAnchors.Add(anchorlist[randomIndex]);
            anchorlist.RemoveAt(randomIndex);
        }
        
        var offset = 0;
        // Each anchor takes the next three consecutive goods, so there must be no more anchors of
        // this kind than _allGoods.Count / 3; with cake1's 9 goods that means at most 3 big-cake
        // anchors.
        for (var i = 0; i < tmpAnchors.Count; i++)
        {
            // A new parent object groups one cake's three part objects under a single root, which
            // is handed to the anchor as its combined object.
            var rootTransform = new GameObject("cake").GetOrAddComponent<Transform>();
            for (var j = offset; j < offset + 3; j++)
            {
                goodsObjArray[j].transform.SetParent(rootTransform);
                goodsObjArray[j].transform.ResetLocal();

                tmpAnchors[i].AddGoods(_allGoods[j]);
            }
            tmpAnchors[i].SetGoodsName();
            tmpAnchors[i].SetCombineObj(rootTransform.gameObject);
            tmpAnchors[i].SetCollider(true);
            offset += 3;
        }
        yield return null;
    }
    /// <summary>
    /// Copies the position, rotation and field of view of the scene's "BuyCamera" anchor onto the
    /// game camera, then asks the shopping list UI to filter to cake items.
    /// </summary>
    public override void BeginStep()
    {
        base.BeginStep();

        _curCakeAnchor = null;
        Transform buyCamTrans = (_shelvesScene.ArchorDic["BuyCamera"] as Transform);
        _gameCamera.transform.position = buyCamTrans.position;
        _gameCamera.transform.rotation = buyCamTrans.rotation;
        _gameCamera.fieldOfView = buyCamTrans.GetComponent<Camera>().fieldOfView;
        BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UIShoppingList_Filter, ESHELVESTYPE.Cake);
        BeginBuy();
    }

    protected override void BeginBuy()
    {
        base.BeginBuy();

        _stage = EGAMESTEPSTAGE.WaitCellClick;

        // Copies the anchor list for the same cake type as SetAllGoodsShow.
        List<CombineGoodsCell> anchorlist;
        if (_allGoods[0].GoodsName.Contains("cake1"))
        {
            anchorlist = new List<CombineGoodsCell>(_bigCakeAnchorList);
        }else if (_allGoods[0].GoodsName.Contains("cake2"))
        {
            anchorlist = new List<CombineGoodsCell>(_cupCakeAnchorList);
        }
        else
        {
            anchorlist = new List<CombineGoodsCell>(_doughnutAnchorList);
        }
        
        CombineGoodsCell curCell = null;
        for (int i = 0; i < anchorlist.Count; i++)
        {
            // The three parts on one anchor share a state, so the first part is enough to find the
            // cell the player should click.
            if (anchorlist[i].GoodsList[0].GoodsState == EGOODSSTATE.Buy)
            {
                curCell = anchorlist[i];
                break;
            }
        }

        if (curCell == null) return;
        
        // The hint is pinned 0.1 world units above the cell, turned into screen space with the
        // game camera.
        Vector3 screenPos = _gameCamera.WorldToScreenPoint(curCell.transform.position + new Vector3(0, 0.1f, 0));
        // On the first time the guide is shown outright; after its state has been set, only the
        // delayed automatic hint is scheduled.
        if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickCakeBuy))
        {
            GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_ClickCakeBuy, EGUIDETYPE.Click, -1, screenPos);
        }
        else
        {
            GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_ClickCakeBuy, EGUIDETYPE.Click, 8f, screenPos);
        }
        
    }

    protected override void EndBuy()
    {
        base.EndBuy();
        // Invoke finds its target by name string, so the method must keep the exact name
        // "GotoInsideStep".
        Invoke("GotoInsideStep", 0.5f);
    }

    public override void QuitStep()
    {
        base.QuitStep();
        // Releases exactly the data set loaded in SetAllGoodsShow, then clears the shopping list
        // filter.
        GoodsCache.Instance.DisposeResources(_disposeGoodsList);
        
        BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UIShoppingList_Filter, ESHELVESTYPE.None);
    }

    public override void OnClick(Vector2 clickPos)
    {
        base.OnClick(clickPos);
        // Clicks are ignored in any other stage, for example while DoSelectError's animation runs.
        if (_stage == EGAMESTEPSTAGE.WaitCellClick)
        {
            List<CombineGoodsCell> anchorlist;
            if (_allGoods[0].GoodsName.Contains("cake1"))
            {
                anchorlist = _bigCakeAnchorList;
            }else if (_allGoods[0].GoodsName.Contains("cake2"))
            {
                anchorlist = _cupCakeAnchorList;
            }
            else
            {
                anchorlist = _doughnutAnchorList;
            }

            for (int i = 0; i < anchorlist.Count; i++)
            {
                // Stops at the first anchor that reports a hit; the clicked anchor is stored so
                // that DoBuy, DoSelectError and BuyAnimOver all act on it.
                if (anchorlist[i].OnClick(clickPos))
                {
                    _curCakeAnchor = anchorlist[i];
                    if (anchorlist[i].GoodsList[0].GoodsState == EGOODSSTATE.Buy)
                    {
                        DoBuy();
                    }
                    else
                    {
                        DoSelectError();
                    }

                    break;
                }   
            }
        }
    }

    private void DoBuy()
    {
        // The first correct click closes the guide and saves its state; after that, a correct
        // click only stops the auto-shown hint.
        if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickCakeBuy))
        {
            GuideManager.Instance.CloseGuide();
            GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_ClickCakeBuy, true);
        }
        else
        {
            GuideManager.Instance.BreakAutoShow(false);
        }
        PlaySound(_audioEffectDic["common_click"]);
        // The copy is taken before the parts are processed, and it is this copy that flies to the
        // list.
        var cakeGoods = _curCakeAnchor.CopyCombineGoods();
        for (int i = 0; i < _curCakeAnchor.GoodsList.Count; i++)
        {
            DoBuy(_curCakeAnchor.GoodsList[i]);
        }

        var tarTrans = (UIManager.Instance.GetLoadedUI(EUITYPE.ShoppingList) as UIShoppingList).GetShoppingListTargetTrans(_curCakeAnchor.GoodsName);
        if (tarTrans == null)
        {
            Debug.LogError("得不到清单位置模型，请检查");
            return;
        }
        // Moves the copy to the UI camera: it keeps the cake's screen x and y, takes the list
        // target's screen depth, and converts back to a world point, so the flight starts where
        // the cake appears on screen.
        cakeGoods.ChangeChildrenLayerTo("UI");
        Vector3 cakeScreenPos = _gameCamera.WorldToScreenPoint(cakeGoods.transform.position);
        Vector3 tarScreenPos = UIManager.Instance.UICamera().WorldToScreenPoint(tarTrans.position);
        Vector3 startPos = UIManager.Instance.UICamera().ScreenToWorldPoint(new Vector3(cakeScreenPos.x, cakeScreenPos.y, tarScreenPos.z));
        // The copy is reparented under the target's parent and given the target's scale and
        // rotation, so it matches the list entry it flies to.
        cakeGoods.transform.SetParent(tarTrans.parent);
        cakeGoods.transform.localScale = tarTrans.localScale;
        cakeGoods.transform.localEulerAngles = tarTrans.localEulerAngles;
        cakeGoods.transform.position = startPos;
        ObjFlyToShoppingList(cakeGoods);
    }

    void DoSelectError()
    {
        // IsDoAnim blocks OnClick until the error animation's returned length has passed; then
        // clicks are accepted again.
        _stage = EGAMESTEPSTAGE.IsDoAnim;
        float time = _curCakeAnchor.DoSelectErrorAnim();
        StartCoroutine(WaitSomeSecond(time, delegate
        {
            _stage = EGAMESTEPSTAGE.WaitCellClick;
        }));
        PlaySelectErrorAudio();
        if (GuideManager.Instance.AutoShow)
        {
            GuideManager.Instance.BreakAutoShow(true);
        }
    }
    

    /// <summary>
    /// Records one bought part with the customer. When the customer reports that part is done,
    /// matching entries in _buyGoodsList go back to Normal; these are the same Goods objects that
    /// sit on the anchor, and BuyAnimOver and CheckEndBuy test that state.
    /// </summary>
    protected override void DoBuy(Goods goods)
    {
        _curCustomer.BuySuccessOneGoods(goods);
        if (_curCustomer.CheckGoodsBuyDone(goods))
        {
            for (int i = 0; i < _buyGoodsList.Count; i++)
            {
                if (_buyGoodsList[i].GoodsName.Equals(goods.GoodsName))
                {
                    _buyGoodsList[i].GoodsState = EGOODSSTATE.Normal;
                }
            }
        }

        for (int i = 0; i < _curCakeAnchor.GoodsList.Count; i++)
        {
            _curCakeAnchor.GoodsList[i].DoBuyAnim();
        }

        
    }

    /// <summary>
    /// The cake counts as complete when none of the clicked anchor's parts is still in the Buy
    /// state; the list UI is then told, and the whole step is checked.
    /// </summary>
    protected override void BuyAnimOver()
    {
        bool bAllFinish = true;
        for (int i = 0; i < _curCakeAnchor.GoodsList.Count; i++)
        {
            if (_curCakeAnchor.GoodsList[i].GoodsState == EGOODSSTATE.Buy)
            {
                bAllFinish = false;
                break;
            }
        }

        if (bAllFinish)
        {
            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UIShoppingList_GoodsBuyEnough, _curCakeAnchor.GoodsName);
            CheckEndBuy();
        }
    }

    /// <summary>
    /// Ends buying only when no entry in _buyGoodsList is still in the Buy state.
    /// </summary>
    protected override void CheckEndBuy()
    {
        bool bBuyDone = true;
        for (int i = 0; i < _buyGoodsList.Count; i++)
        {
            if (_buyGoodsList[i].GoodsState == EGOODSSTATE.Buy)
            {
                bBuyDone = false;
                break;
            }
        }
        if (bBuyDone)
        {
            EndBuy();
        }
    }
    
    
}
