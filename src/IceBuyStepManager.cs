/*
 * Runs the shopping step for ice treats, each built from four parts. Prepare first sets up
 * `_allGoods`, with the customer's four parts first and then random distractor combinations, and
 * marks the quartet to buy. It then loads the shelf scene, sorts its anchors, builds the treats on
 * them, and waits for the click sound to load. After that, BeginStep points the camera and hints
 * at the wanted treat, and OnClick sends a hit either to the purchase path or to the error
 * animation. The chain BuyAnimOver, CheckEndBuy and EndBuy leaves the step once nothing is left to
 * buy. `_allGoods` is grouped in fours, and the ice kind in the name of `_allGoods[0]` picks which
 * anchor list every later method uses.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

public class IceBuyStepManager : BuyStepManager
{
    /// <summary>
    /// Loaded in Prepare; DoBuy later reads the click clip from `_audioEffectDic` by this same
    /// name.
    /// </summary>
    private string[] _audioEffect = new string[] { "common_click" };

    //冰品锚点列表
    private CombineGoodsCell[] _cakeAnchors;

    /// <summary>
    /// Prepare fills these by anchor name: "BigCake" anchors serve ice1, "CupCake" anchors serve
    /// ice2, and all other anchors serve the remaining kind.
    /// </summary>
    private List<CombineGoodsCell> _cupCakeAnchorList = new List<CombineGoodsCell>();
    private List<CombineGoodsCell> _bigCakeAnchorList = new List<CombineGoodsCell>();
    private List<CombineGoodsCell> _doughnutAnchorList = new List<CombineGoodsCell>();
    //当前蛋糕
    private CombineGoodsCell _curCakeAnchor;

    //所有商品
    private List<Goods> _allGoods;

    //冰品上部组合
    private List<string> _ice1CombineList;

    //冰品筒类型1组合
    private List<string> _ice2CombineList;

    //冰品筒类型2组合
    private List<string> _ice3CombineList;

    /// <summary>
    /// Total number of four-part treats on the shelf, the wanted one included: 3 for ice1, 5 for
    /// ice2 and ice3.
    /// </summary>
    private int iceCnt;

    /// <summary>
    /// Parts of quartets whose names all appear on the shopping list; DoBuy(Goods) sets them back
    /// to Normal once the customer has enough, and CheckEndBuy watches them.
    /// </summary>
    private List<Goods> _buyGoodsList;

    /// <summary>
    /// Distinct data of the shelf goods that are not on the buy list; it is loaded in
    /// SetAllGoodsShow and released in QuitStep.
    /// </summary>
    private List<GoodsData> _disposeGoodsList;

    public override IEnumerator Prepare(object customPar = null)
    {
        // customPar must be a Customer, or the cast throws.
        _curCustomer = (Customer)customPar;
        ShoppingListData[] shoppingListData = _curCustomer.GetShoppingList(ESHELVESTYPE.Ice);

        // The combination lists are built on the first Prepare only, then reused by later calls on
        // this instance.
        if (_ice1CombineList == null)
        {
            _ice1CombineList = new List<string>();

            SetCombineList("ice1", _ice1CombineList);
        }

        if (_ice2CombineList == null)
        {
            _ice2CombineList = new List<string>();

            SetCombineList("ice2", _ice2CombineList);
        }

        if (_ice3CombineList == null)
        {
            _ice3CombineList = new List<string>();

            SetCombineList("ice3", _ice3CombineList);
        }

        // Goods and buy states are settled before the scene loads, because SetAllGoodsShow needs
        // both and also needs the anchors found below.
        SetRandomGoodsList(shoppingListData);
        SetBuyList(shoppingListData);

        //等待架子场景加载完毕
        yield return base.LoadShelvesScene("gameobject/ice", new string[] {"Ice"});

        if (_shelvesScene != null)
        {
            //获取场景中的锚点
            _cupCakeAnchorList.Clear();
            _bigCakeAnchorList.Clear();
            _doughnutAnchorList.Clear();

            _cakeAnchors = _shelvesScene.GetComponentsInChildren<CombineGoodsCell>();
            for (int i = 0; i < _cakeAnchors.Length; i++)
            {
                // "BigCake" is checked before "CupCake", and any name that matches neither lands
                // in the doughnut list.
                if(_cakeAnchors[i].gameObject.name.Contains("BigCake"))
                    _bigCakeAnchorList.Add(_cakeAnchors[i]);
                else if(_cakeAnchors[i].gameObject.name.Contains("CupCake"))
                    _cupCakeAnchorList.Add(_cakeAnchors[i]);
                else
                    _doughnutAnchorList.Add(_cakeAnchors[i]);
            }
        }


        //等待所有商品放置完毕
        yield return SetAllGoodsShow();

        
        //加载音效
        AssetItem audioEffectItem = new AssetItem("sound/effect", _audioEffect).SetHotUpdate(true).SetFinishCallBack(LoadAudioEffectDone);
        // The counter goes up before Load is called, so the wait loop below cannot exit before
        // this load has reported back.
        _needLoadResCount++;
        ResourcesManager.Instance.Load(audioEffectItem);

        // Polls once per physics step until every pending load has brought the count back to zero.
        while (_needLoadResCount != 0)
        {
            yield return new WaitForFixedUpdate();
        }

        yield return null;
    }

    /// <summary>
    /// Collects every GoodsData whose name contains iceType and sorts it by substring, checking
    /// "cup", "base", "middle" and "top" in that order. It then writes out every four-way product
    /// as a comma-joined string. For example, 2 cup, 1 base, 2 middle and 3 top items give 2×1×2×3
    /// = 12 strings.
    /// </summary>
    private void SetCombineList(string iceType, List<string> combineList)
    {
        List<GoodsData> top = new List<GoodsData>();
        List<GoodsData> bottom = new List<GoodsData>();
        List<GoodsData> middle = new List<GoodsData>();
        List<GoodsData> flower = new List<GoodsData>();

        for (int i = 0; i < XmlManager.Instance.GoodsData.GoodsDataList.Count; i++)
        {
            if (XmlManager.Instance.GoodsData.GoodsDataList[i].Name.Contains(iceType))
            {
                if (XmlManager.Instance.GoodsData.GoodsDataList[i].Name.Contains("cup"))
                {
                    top.Add(XmlManager.Instance.GoodsData.GoodsDataList[i]);
                }
                else if (XmlManager.Instance.GoodsData.GoodsDataList[i].Name.Contains("base"))
                {
                    bottom.Add(XmlManager.Instance.GoodsData.GoodsDataList[i]);
                }
                else if (XmlManager.Instance.GoodsData.GoodsDataList[i].Name.Contains("middle"))
                {
                    middle.Add(XmlManager.Instance.GoodsData.GoodsDataList[i]);
                }
                else if (XmlManager.Instance.GoodsData.GoodsDataList[i].Name.Contains("top"))
                {
                    flower.Add(XmlManager.Instance.GoodsData.GoodsDataList[i]);
                }
            }
        }

        for (int i = 0; i < bottom.Count; i++)
        {
            for (int j = 0; j < middle.Count; j++)
            {
                for (int k = 0; k < flower.Count; k++)
                {
                    for (int m = 0; m < top.Count; m++)
                    {
                        // The part order is fixed; SetRandomGoodsList splits these strings and
                        // appends the names in this order, which keeps each treat in one block of
                        // four.
                        string tmpCombine = top[m].Name + "," + bottom[i].Name + "," + middle[j].Name + "," + flower[k].Name;
                        combineList.Add(tmpCombine);
                    }
                }
            }
        }
    }

    private void SetRandomGoodsList(ShoppingListData[] data) //随机生成商品
    {
        _allGoods = new List<Goods>();

        // Any list that does not have exactly four parts leaves `_allGoods` empty.
        if (data.Length != 4)
        {
            Debug.LogWarning("清单中的冰品不是由四部分组成，请检查");
            return;
        }

        //求出当前为几联冰品
        string curIceKind = "ice" + data[0].GoodsName[3].ToString();

        List<string> tmpCombineList = new List<string>();

        switch (curIceKind)
        {
            case "ice1":
                // Copies are used so that removals below do not shrink the cached lists.
                tmpCombineList = new List<string>(_ice1CombineList);
                iceCnt = 3;
                break;

            case "ice2":
                tmpCombineList = new List<string>(_ice2CombineList);
                iceCnt = 5;
                break;

            case "ice3":
                tmpCombineList = new List<string>(_ice3CombineList);
                iceCnt = 5;
                break;
        }

        // Drops the first combination whose string contains all four listed names, so no
        // distractor repeats the wanted treat. Contains is a substring test on the joined string.
        for (int i = 0; i < tmpCombineList.Count; i++)
        {
            if (tmpCombineList[i].Contains(data[0].GoodsName)
                && tmpCombineList[i].Contains(data[1].GoodsName)
                && tmpCombineList[i].Contains(data[2].GoodsName)
                && tmpCombineList[i].Contains(data[3].GoodsName))
            {
                tmpCombineList.RemoveAt(i);
                break;
            }
        }

        // The customer's parts go first, so `_allGoods[0..3]` is the wanted quartet and
        // `_allGoods[0]` carries the ice-kind name read later.
        for (int i = 0; i < data.Length; i++)
        {
            Goods goods = new Goods(XmlManager.Instance.GoodsData.GetGoodsData(data[i].GoodsName));
            _allGoods.Add(goods);
        }

        // Draws iceCnt − 1 distractors without replacement. For ice1 that is 2 draws, giving 4 +
        // 2×4 = 12 goods. There must be at least that many combinations left.
        for (int i = 0; i < iceCnt - 1; i++)
        {
            int rdm = Random.Range(0, tmpCombineList.Count);

            string[] combine = tmpCombineList[rdm].Split(new char[] { ',' });

            for (int j = 0; j < combine.Length; j++)
            {
                Goods goods = new Goods(XmlManager.Instance.GoodsData.GetGoodsData(combine[j]));
                _allGoods.Add(goods);
            }
            tmpCombineList.RemoveAt(rdm);
        }
    }

    /// <summary>
    /// Marks each block of four as Buy when all its names are on the list and as Normal otherwise.
    /// Because the exact wanted combination was removed from the distractor pool, the match is
    /// normally the first block.
    /// </summary>
    private void SetBuyList(ShoppingListData[] data)
    {
        if (data.Length != 4)
        {
            Debug.LogWarning("清单中的冰品不是由四部分组成，请检查");
            return;
        }

        List<string> goodsNameList = new List<string>();

        for (int i = 0; i < data.Length; i++)
        {
            goodsNameList.Add(data[i].GoodsName);
        }

        //找到为需要购买的
        _buyGoodsList = new List<Goods>();
        // The stride equals the four list entries, matching the four-part blocks built in
        // SetRandomGoodsList.
        for (int i = 0; i < _allGoods.Count; i += data.Length)
        {
            if (goodsNameList.Contains(_allGoods[i].GoodsName) &&
                goodsNameList.Contains(_allGoods[i + 1].GoodsName) &&
                goodsNameList.Contains(_allGoods[i + 2].GoodsName) &&
                goodsNameList.Contains(_allGoods[i + 3].GoodsName))
            {
                _allGoods[i].GoodsState = EGOODSSTATE.Buy;
                _allGoods[i + 1].GoodsState = EGOODSSTATE.Buy;
                _allGoods[i + 2].GoodsState = EGOODSSTATE.Buy;
                _allGoods[i + 3].GoodsState = EGOODSSTATE.Buy;
                _buyGoodsList.Add(_allGoods[i]);
                _buyGoodsList.Add(_allGoods[i + 1]);
                _buyGoodsList.Add(_allGoods[i + 2]);
                _buyGoodsList.Add(_allGoods[i + 3]);
            }
            else
            {
                _allGoods[i].GoodsState = EGOODSSTATE.Normal;
                _allGoods[i + 1].GoodsState = EGOODSSTATE.Normal;
                _allGoods[i + 2].GoodsState = EGOODSSTATE.Normal;
                _allGoods[i + 3].GoodsState = EGOODSSTATE.Normal;
            }
        }
    }

    /// <summary>
    /// Loads the models for the shelf goods, binds each Goods to its cached GoodsMotion, and then
    /// hands the goods out in blocks of four to the anchors of the current kind, taken in shuffled
    /// order.
    /// </summary>
    protected override IEnumerator SetAllGoodsShow()
    {
        List<string> tmpBuyNameList = null;
        // Stays null if SetBuyList returned early; in that case every good counts as non-buy
        // below.
        if(_buyGoodsList != null)
        {
            tmpBuyNameList = new List<string>();
            for (int i = 0; i < _buyGoodsList.Count; i++)
            {
                tmpBuyNameList.Add(_buyGoodsList[i].GoodsName);
            }
        }

        _disposeGoodsList = new List<GoodsData>();

        List<string> tmpGoodsNameList = new List<string>();
        for (int i = 0; i < _allGoods.Count; i++)
        {
            // Buy-list names are left out of this load and out of the later disposal, and each
            // name is added only once.
            if (tmpBuyNameList == null || !tmpBuyNameList.Contains(_allGoods[i].GoodsName))
            {
                if (!tmpGoodsNameList.Contains(_allGoods[i].GoodsName))
                {
                    tmpGoodsNameList.Add(_allGoods[i].GoodsName);
                    _disposeGoodsList.Add(_allGoods[i].Data);
                }
            }
        }


        Dictionary<ESHELVESTYPE, List<string>> tmpDic = GoodsCache.Instance.MakeResourcePath(_disposeGoodsList);

        yield return GoodsCache.Instance.LoadResouces(tmpDic, true, false);

        GameObject[] tmpGoodsObj = new GameObject[_allGoods.Count];
        for (int i = 0; i < _allGoods.Count; i++)
        {
            string goodsName = _allGoods[i].Data.Name;
            GoodsMotion tmpMotion = GoodsCache.Instance.GetGoodsRes(goodsName);
            // A missing resource leaves the matching slot in tmpGoodsObj null.
            if (tmpMotion != null)
            {
                _allGoods[i].Init(tmpMotion);
                _allGoods[i].BeSingle();
                tmpGoodsObj[i] = tmpMotion.gameObject;
            }
            else
            {
                Debug.LogError("无法从缓存中得到商品:" + goodsName);
            }
        }
        

        //分组
        //随机挑一组
        List<CombineGoodsCell> tmpCakeAchors = null;
        if (_allGoods[0].GoodsName.Contains("ice1"))
            tmpCakeAchors = new List<CombineGoodsCell>(_bigCakeAnchorList);
        else if (_allGoods[0].GoodsName.Contains("ice2"))
            tmpCakeAchors = new List<CombineGoodsCell>(_cupCakeAnchorList);
        else
            tmpCakeAchors = new List<CombineGoodsCell>(_doughnutAnchorList);
        
        List<CombineGoodsCell> tmpCurCakeAchor = new List<CombineGoodsCell>();
        int tmpLen = tmpCakeAchors.Count;
        // Shuffles by drawing a random remaining anchor and removing it, so the wanted treat,
        // which is the first block, lands on a random anchor.
        for (int i = 0; i < tmpLen; i++)
        {
            int tmpRdm = Random.Range(0, tmpCakeAchors.Count);
            tmpCurCakeAchor.Add(tmpCakeAchors[tmpRdm]);
            tmpCakeAchors.RemoveAt(tmpRdm);
        }
        int tmpI = 0;
        // Anchor i gets `_allGoods[4i]` to `_allGoods[4i+3]`; the third anchor, for instance, gets
        // indices 8 to 11. With ice1's twelve goods, at most three anchors can be filled.
        for (int i = 0; i < tmpCurCakeAchor.Count; i++)
        {
            Transform cakeSpawner = new GameObject("ice").GetOrAddComponent<Transform>();

            for (int j = tmpI; j < tmpI + 4; j++)
            {
                tmpGoodsObj[j].transform.SetParent(cakeSpawner);
                tmpGoodsObj[j].transform.ResetLocal();
                tmpCurCakeAchor[i].AddGoods(_allGoods[j]); //将蛋糕各部分商品存到蛋糕锚点中
            }

            // Called only after all four parts have been added to the anchor.
            tmpCurCakeAchor[i].SetGoodsName(); //设置锚点对应的蛋糕名

            tmpCurCakeAchor[i].SetCombineObj(cakeSpawner.gameObject);
            tmpCurCakeAchor[i].SetCollider(true);

            tmpI += 4;
        }

        yield return null;
    }

    //进入步骤
    public override void BeginStep()
    {
        // Copies position, rotation and field of view from the scene's "BuyCamera" anchor, and
        // clears the selection from any earlier run.
        base.BeginStep();

        _curCakeAnchor = null;
        Transform beginCamTrans = _shelvesScene.ArchorDic["BuyCamera"] as Transform;
        _gameCamera.transform.position = beginCamTrans.position;
        _gameCamera.transform.rotation = beginCamTrans.rotation;
        _gameCamera.fieldOfView = beginCamTrans.GetComponent<Camera>().fieldOfView;

        BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UIShoppingList_Filter, ESHELVESTYPE.Ice);

        //有箭头指
        BeginBuy();
    }

    //开始购买蛋糕
    protected override void BeginBuy()
    {
        base.BeginBuy();

        // Clicks are handled only while the stage is WaitCellClick.
        _stage = EGAMESTEPSTAGE.WaitCellClick;

        //在购买清单中找到需要购买的商品
        List<CombineGoodsCell> tmpCakeAchors = null;
        if (_allGoods[0].GoodsName.Contains("ice1"))
            tmpCakeAchors = new List<CombineGoodsCell>(_bigCakeAnchorList); 
        else if (_allGoods[0].GoodsName.Contains("ice2"))
            tmpCakeAchors = new List<CombineGoodsCell>(_cupCakeAnchorList);
        else
            tmpCakeAchors = new List<CombineGoodsCell>(_doughnutAnchorList);

        CombineGoodsCell goToBuyCake = null;
        for (int i = 0; i < tmpCakeAchors.Count; i++)
        {
            // SetBuyList marks whole blocks, so the state of the first part stands for the whole
            // treat.
            if (tmpCakeAchors[i].GoodsList[0].GoodsState == EGOODSSTATE.Buy)
            {
                goToBuyCake = tmpCakeAchors[i];
                break;
            }
        }

        // If no anchor still holds a Buy treat, no hint is shown.
        if (goToBuyCake == null) return;

        Vector3 point = _gameCamera.WorldToScreenPoint(goToBuyCake.transform.position + new Vector3(0, 0.1f, 0)); //因为引导类型是Click，所以用Gesture表示引导的位置

        //引导下选择可购买蛋糕
        if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickIceBuy))
        {
            // The full click guide is shown until it has been completed once; after that, an
            // automatic hint is scheduled with argument 8.
            GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_ClickIceBuy, EGUIDETYPE.Click, -1, point);
        }
        else
        {
            //时延后开始自动释放
            GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_ClickIceBuy, EGUIDETYPE.Click, 8, point);
        }
    }

    protected override void EndBuy()
    {
        base.EndBuy();
        // Called by name after 0.5 seconds, so the string must match a method on this component.
        Invoke("GotoInsideStep",0.5f);
    }

    //退出步骤
    public override void QuitStep()
    {
        base.QuitStep();

        // Releases what SetAllGoodsShow loaded, then clears the Ice filter on the shopping-list
        // UI.
        GoodsCache.Instance.DisposeResources(_disposeGoodsList);

        BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UIShoppingList_Filter, ESHELVESTYPE.None);
    }

    //玩家点击场景事件
    public override void OnClick(Vector2 clickPos)
    {
        base.OnClick(clickPos);

        if (_stage == EGAMESTEPSTAGE.WaitCellClick)
        {
            //有购买空闲为避免鼠标未松开的情况，增加鼠标点击射线检测
            List<CombineGoodsCell> tmpCakeAchors = null;
            // The lists are read directly rather than copied, since this path only reads them.
            if (_allGoods[0].GoodsName.Contains("ice1"))
                tmpCakeAchors = _bigCakeAnchorList;
            else if (_allGoods[0].GoodsName.Contains("ice2"))
                tmpCakeAchors = _cupCakeAnchorList;
            else
                tmpCakeAchors = _doughnutAnchorList;
            for (int i = 0; i < tmpCakeAchors.Count; i++)
            {
                // Only the first anchor in list order that reports a hit is handled.
                if (tmpCakeAchors[i].OnClick(clickPos))
                {
                    _curCakeAnchor = tmpCakeAchors[i];
                    //是否是可以购买的商品
                    if (tmpCakeAchors[i].GoodsList[0].GoodsState == EGOODSSTATE.Buy)
                    {
                        DoBuy(); //进行购买
                    }
                    else
                    {
                        DoSelectError(); //没有选择可购买蛋糕
                    }

                    return;
                }
            }
        }
    }

    private void DoBuy()
    {
        //引导结束
        if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickIceBuy))
        {
            GuideManager.Instance.CloseGuide();
            GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_ClickIceBuy, true);
        }
        else
        {
            GuideManager.Instance.BreakAutoShow();
        }

        PlaySound(_audioEffectDic["common_click"]);

        //选择了可购买的蛋糕

        GameObject tmpBuyCake = _curCakeAnchor.CopyCombineGoods();

        for (int i = 0; i < _curCakeAnchor.GoodsList.Count; i++)
        {
            // Runs once per part, and each call replays the buy animation on every part of the
            // anchor, so a four-part treat triggers each animation four times.
            DoBuy(_curCakeAnchor.GoodsList[i]);
        }

        //更新购物清单
        Transform targetTrans = (UIManager.Instance.GetLoadedUI(EUITYPE.ShoppingList) as UIShoppingList).GetShoppingListTargetTrans(_curCakeAnchor.GoodsName);
        if (targetTrans == null)
        {
            Debug.LogError("得不到清单位置模型，请检查");
            return;
        }

        //将场景中蛋糕复制一个放到ui层，飞到清单区域
        GameObjectTool.ChangeChildrenLayerTo(tmpBuyCake, "UI");

        // Maps the cake's screen position into the UI camera's world space at the target's depth,
        // so the UI copy starts where the cake appears and then flies to the list.
        Vector3 screenPos = _gameCamera.WorldToScreenPoint(tmpBuyCake.transform.position);
        Vector3 tmpScreenToTargetScreenPoint = UIManager.Instance.UICamera().WorldToScreenPoint(targetTrans.position);
        Vector3 tmpFromPos = UIManager.Instance.UICamera().ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, tmpScreenToTargetScreenPoint.z));
        tmpBuyCake.transform.SetParent(targetTrans.parent);
        tmpBuyCake.transform.localScale = targetTrans.localScale;
        tmpBuyCake.transform.localEulerAngles = targetTrans.localEulerAngles;
        tmpBuyCake.transform.position = tmpFromPos;
        ObjFlyToShoppingList(tmpBuyCake);
    }

    private void DoSelectError()
    {
        // The IsDoAnim stage blocks clicks until the error animation's returned length has passed,
        // then clicking is allowed again.
        _stage = EGAMESTEPSTAGE.IsDoAnim;

        float tmpSelErrTime = _curCakeAnchor.DoSelectErrorAnim();

        StartCoroutine(WaitSomeSecond(tmpSelErrTime, () =>
        {
            _stage = EGAMESTEPSTAGE.WaitCellClick;
        }));

        PlaySelectErrorAudio();

        if (GuideManager.Instance.AutoShow)
        {
            GuideManager.Instance.BreakAutoShow(true);
        }
    }

    protected override void DoBuy(Goods goods)
    {
        // Once the customer needs no more of this name, every buy-list entry with that name goes
        // back to Normal, which is what BuyAnimOver and CheckEndBuy wait for.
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

        //同时播放组合中的所有商品的购买动画
        for (int i = 0; i < _curCakeAnchor.GoodsList.Count; i++)
        {
            _curCakeAnchor.GoodsList[i].DoBuyAnim();
        }
    }

    protected override void BuyAnimOver()
    {
        // The treat counts as done only when no part of the selected anchor is still Buy; then the
        // list entry is reported full and the overall check runs.
        bool over = true;
        for (int i = 0; i < _curCakeAnchor.GoodsList.Count; i++)
        {
            if (_curCakeAnchor.GoodsList[i].GoodsState == EGOODSSTATE.Buy)
            {
                over = false;
                break;
            }
        }

        if (over)
        {
            BroadcastManager.Broadcast<string>((ushort)EBROADCASTEVENT_UI.UIShoppingList_GoodsBuyEnough, _curCakeAnchor.GoodsName);
            CheckEndBuy();
        }
    }

    //重写检查是否购买完毕方法
    protected override void CheckEndBuy()
    {
        // Ends buying when no entry in `_buyGoodsList` is still marked Buy.
        bool over = true;
        for (int i = 0; i < _buyGoodsList.Count; i++)
        {
            if (_buyGoodsList[i].GoodsState == EGOODSSTATE.Buy)
            {
                over = false;
                break;
            }
        }

        if (over)
        {
            EndBuy();
        }
    }
}
