/*
 * Keeps one shelf's goods, one per anchor cell, and hands positions, touches, clicks and object
 * placement to a ShelvesMotion. SetRandomGoodsList fills _allGoods, and every other goods method
 * needs it. SetBuyGoodsList and SetTidyGoodsList then give each goods a state and copy the ones
 * with a task into their own lists. InitAllGoodsMotions binds each goods to a cached GoodsMotion,
 * and its returned array goes to SetGoodsShowWithList. The Check*Done methods later scan each task
 * list for goods still in their task state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

public class Shelves
{
    /// <summary>
    /// Set by InitMotion; ShelvesType, clicks, touches, PutObjToCell and GetGroundingPos all read
    /// it, so it must be set before they run.
    /// </summary>
    protected ShelvesMotion _shelvesMotion;

    protected ShelvesData _data;
    /// <summary>
    /// List index equals cell index, since InitAllGoodsMotions sets InShelvesIndex to the position
    /// in this list. It holds null where GetGoods found no data.
    /// </summary>
    protected List<Goods> _allGoods;
    /// <summary>
    /// Null until SetBuyGoodsList runs, so CheckBuyAllDone needs that call first.
    /// </summary>
    protected List<Goods> _buyGoodsList;

    /// <summary>
    /// A goods stays in its task list after its state changes, so the done checks test its state,
    /// not whether it is in the list.
    /// </summary>
    protected List<Goods> _disorderGoodsList;
    protected List<Goods> _discardGoodsList;
    protected List<Goods> _groundingGoodsList;

    public ESHELVESTYPE ShelvesType
    {
        get
        {
            return _shelvesMotion.ShelvesType;
        }
    }
    
    public Shelves(ShelvesData data) 
    {
        _data = data;
    }

    public virtual void InitMotion(ShelvesMotion motion)
    {
        _shelvesMotion = motion;
    }

    public void SetCellClickCallback(Callback<int> onClick)
    {
        _shelvesMotion.OnCellClickCallback = onClick;
    }

    /// <summary>
    /// Gives the position of the first cell, in cell order, whose goods is in the given state, or
    /// Vector3.zero if none is.
    /// </summary>
    public virtual Vector3 GetShowGuideCell(EGOODSSTATE conditionState)
    {
        for (int a = 0; a < _allGoods.Count; a++)
        {
            if (_allGoods[a].GoodsState == conditionState)
            {
                return _shelvesMotion.GetCellPos(_allGoods[a].InShelvesIndex);
            }
        }

        return Vector3.zero;
    }

    public Goods GetGoodsFromCellIndex(int index)
    {
        // Returns null for an index outside the list, and before the list has been built.
        if (_allGoods == null || _allGoods.Count <= index || index < 0)
        {
            return null;
        }
        return _allGoods[index];
    }

    public int CheckTouchCell(Vector3 objPos)
    {
        return _shelvesMotion.CheckTouchCell(objPos);
    }

    public bool CheckTouchCell(Vector3 objPos, int index, ref bool hitCell)
    {
        return _shelvesMotion.CheckTouchCell(objPos, index, ref hitCell);
    }

    public virtual bool OnClick(Vector2 clickPos)
    {
        return _shelvesMotion.OnClick(clickPos);
    }

    /// <summary>
    /// Offers the click to the grounding goods in list order and stops at the first one that
    /// handles it.
    /// </summary>
    public bool OnGroundingGoodsClick(Vector2 clickPos)
    {
        if (_groundingGoodsList == null)
        {
            return false;
        }
        
        for (int a = 0; a < _groundingGoodsList.Count; a++)
        {
            if (_groundingGoodsList[a].OnClick(clickPos))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// One cell per anchor entry. Each entry is a comma-separated list of the goods names allowed
    /// in that cell.
    /// </summary>
    protected int CellCnt
    {
        get { return _data.AnchorGoodsList.Count; }
    }

    /// <summary>
    /// With a shopping list, and more goods of this shelf type than cells, the shopping goods come
    /// first. Then one random pick is added for each anchor that allows none of them, and the list
    /// is cut to CellCnt. Example: 6 cells and 3 shopping goods all allowed in anchor 0 give 3 + 5
    /// = 8 goods, and the last 2 picks are dropped. In every other case, each cell gets a random
    /// allowed name.
    /// </summary>
    public void SetRandomGoodsList(ShoppingListData[] data = null)
    {
        _allGoods = new List<Goods>();
        if (data == null || data.Length == 0)
        {
            for (int a = 0; a < CellCnt; a++)
            {
                string[] goodsRange = _data.AnchorGoodsList[a].Split(',');
                // The int overload of Random.Range excludes its upper bound, so the index runs
                // from 0 to Length - 1.
                int randomIndex = Random.Range(0, goodsRange.Length);
                string goodsName = goodsRange[randomIndex];
                _allGoods.Add(GetGoods(goodsName));
            }
        }
        else
        {
            // The shelf type comes from the first shopping entry only.
            if (!CheckShelvesGoodsCntLessCellCnt(data[0].ShelvesType))
            {
                List<string> buyGoodsName = new List<string>();
                for (int a = 0; a < data.Length; a++)
                {
                    buyGoodsName.Add(data[a].GoodsName);
                }

                for (int a = 0; a < buyGoodsName.Count; a++)
                {
                    _allGoods.Add(GetGoods(buyGoodsName[a]));
                }

                List<string> anchorHaveNotBuyGoodsName = new List<string>();
                for (int i = 0; i < CellCnt; i++)
                {
                    bool haveBuyGoods = false;
                    string[] goodsRange = _data.AnchorGoodsList[i].Split(',');
                    for (int a = 0; a < goodsRange.Length; a++)
                    {
                        if (buyGoodsName.Contains(goodsRange[a]))
                        {
                            haveBuyGoods = true;
                            break;
                        }
                    }

                    if (goodsRange.Length !=0 && !haveBuyGoods)
                    {
                        anchorHaveNotBuyGoodsName.Add(goodsRange[Random.Range(0, goodsRange.Length)]);
                    }
                }

                for (int a = 0; a < anchorHaveNotBuyGoodsName.Count; a++)
                {
                    _allGoods.Add(GetGoods(anchorHaveNotBuyGoodsName[a]));
                }

                // Removing from the end drops the filler picks first. Shopping goods are cut only
                // when there are more of them than cells.
                if (_allGoods.Count > CellCnt)
                {
                    int removeCnt = _allGoods.Count - CellCnt;
                    for (int i = 0; i < removeCnt; i++)
                    {
                        _allGoods.RemoveAt(_allGoods.Count - 1);
                    }
                }
            }
            else
            {
                for (int i = 0; i < CellCnt; i++)
                {
                    string[] goodsRange = _data.AnchorGoodsList[i].Split(',');
                    int randomIndex = Random.Range(0, goodsRange.Length);
                    string goodsName = goodsRange[randomIndex];
                    _allGoods.Add(GetGoods(goodsName));
                }
            }
        }
    }

    /// <summary>
    /// True when this shelf type has at most CellCnt kinds in the goods data, equality included.
    /// Example: 5 kinds on a 5-cell shelf gives true.
    /// </summary>
    protected bool CheckShelvesGoodsCntLessCellCnt(ESHELVESTYPE type)
    {
        int cnt = 0;
        for (int a = 0; a < XmlManager.Instance.GoodsData.GoodsDataList.Count; a++)
        {
            if ((int)type == XmlManager.Instance.GoodsData.GoodsDataList[a].ShelvesType)
            {
                cnt++;
            }
        }

        if (cnt <= CellCnt)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Rebuilds _allGoods in anchor order. For each anchor and each of its names, every matching
    /// goods still unplaced is moved across, so shopping goods added first land under an anchor
    /// that allows them. A goods whose name no anchor lists is dropped.
    /// </summary>
    protected void ReorderingGoodsList()
    {
        List<Goods> tmpList = new List<Goods>(_allGoods);
        _allGoods.Clear();
        
        for (int a = 0; a < CellCnt; a++)
        {
            string[] goodsRange = _data.AnchorGoodsList[a].Split(',');
            for (int i = 0; i < goodsRange.Length; i++)
            {
                // Scanning backwards keeps RemoveAt from skipping the next element.
                for (int j = tmpList.Count - 1; j >= 0; j--)
                {
                    if (tmpList[j].GoodsName.Equals(goodsRange[i]))
                    {
                        _allGoods.Add(tmpList[j]);
                        tmpList.RemoveAt(j);
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Must run after SetRandomGoodsList with the same data. It re-sorts the list under the same
    /// condition that built it shopping-first. _buyGoodsList keeps the same objects, so the reorder
    /// does not affect it.
    /// </summary>
    public virtual void SetBuyGoodsList(ShoppingListData[] data)
    {
        _buyGoodsList = new List<Goods>();
        if (data == null || data.Length == 0)
        {
            for (int a = 0; a < _allGoods.Count; a++)
            {
                _allGoods[a].GoodsState = EGOODSSTATE.Normal;
            }
        }
        else
        {
            List<string> buyGoodsName = new List<string>();
            for (int a = 0; a < data.Length; a++)
            {
                buyGoodsName.Add(data[a].GoodsName);
            }

            for (int a = 0; a < _allGoods.Count; a++)
            {
                if (buyGoodsName.Contains(_allGoods[a].GoodsName))
                {
                    _allGoods[a].GoodsState = EGOODSSTATE.Buy;
                    _buyGoodsList.Add(_allGoods[a]);
                }
                else
                {
                    _allGoods[a].GoodsState = EGOODSSTATE.Normal;
                }
            }

            if (!CheckShelvesGoodsCntLessCellCnt(data[0].ShelvesType))
            {
                ReorderingGoodsList();
            }
        }
    }

    /// <summary>
    /// Sets the state of every cell, chosen or not, so after both calls only the states from
    /// whichever of SetBuyGoodsList and SetTidyGoodsList ran last remain.
    /// </summary>
    public virtual void SetTidyGoodsList()
    {
        _disorderGoodsList = new List<Goods>();
        _discardGoodsList = new List<Goods>();
        _groundingGoodsList = new List<Goods>();
        // The upper bound is excluded, so cnt runs from MinTidyCnt to MaxTidyCnt - 1. cnt must not
        // exceed CellCnt, because each pick removes a cell from tmplist.
        int cnt = Random.Range(_data.MinTidyCnt, _data.MaxTidyCnt);
        List<int> cellIndex = new List<int>();
        List<int> tmplist = new List<int>();
        for (int a = 0; a < CellCnt; a++)
        {
            tmplist.Add(a);
        }

        for (int i = 0; i < cnt; i++)
        {
            int index = Random.Range(0, tmplist.Count);
            cellIndex.Add(tmplist[index]);
            tmplist.RemoveAt(index);
        }

        for (int a = 0; a < _allGoods.Count; a++)
        {
            if (cellIndex.Contains(a))
            {                
                _allGoods[a].GoodsState = GetTidyGoodsState();
                if (_allGoods[a].GoodsState == EGOODSSTATE.Arrangement)
                {
                    _disorderGoodsList.Add(_allGoods[a]);
                }
                else if (_allGoods[a].GoodsState == EGOODSSTATE.Discard)
                {
                    _discardGoodsList.Add(_allGoods[a]);
                }
                else if (_allGoods[a].GoodsState == EGOODSSTATE.Grounding)
                {
                    _groundingGoodsList.Add(_allGoods[a]);
                }
            }
            else
            {
                _allGoods[a].GoodsState = EGOODSSTATE.Normal;
            }
        }
    }

    /// <summary>
    /// The base shelf marks every chosen cell Arrangement, so its discard and grounding lists stay
    /// empty unless a subclass overrides this.
    /// </summary>
    protected virtual EGOODSSTATE GetTidyGoodsState()
    {
        return EGOODSSTATE.Arrangement;
    }

    /// <summary>
    /// Gives one GoodsData per distinct non-shopping goods name, in cell order. Example: goods
    /// [A(buy), B, B, C] give the data for B and C. If SetBuyGoodsList has not run, every name
    /// counts.
    /// </summary>
    public List<GoodsData> GetNeedCacheGoodsDataList()
    {
        List<string> buyGoodsNameList = null;
        if (_buyGoodsList != null)
        {
            buyGoodsNameList = new List<string>();
            for (int a = 0; a < _buyGoodsList.Count; a++)
            {
                buyGoodsNameList.Add(_buyGoodsList[a].GoodsName);
            }
        }

        List<GoodsData> ret = new List<GoodsData>();
        List<string> goodsNameList = new List<string>();

        for (int a = 0; a < _allGoods.Count; a++)
        {
            if (buyGoodsNameList == null || !buyGoodsNameList.Contains(_allGoods[a].GoodsName))
            {
                if (!goodsNameList.Contains(_allGoods[a].GoodsName))
                {
                    goodsNameList.Add(_allGoods[a].GoodsName);
                    ret.Add(_allGoods[a].Data);
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Logs an error and returns null for an unknown name, and callers store that null in
    /// _allGoods.
    /// </summary>
    protected Goods GetGoods(string goodsName)
    {
        GoodsData goodsData = XmlManager.Instance.GoodsData.GetGoodsData(goodsName);
        if (goodsData == null)
        {
            Debug.LogError("商品【" + goodsName + "】数据不存在，请检查");
            return null;
        }
        return NewGoods(goodsData);
    }

    protected virtual Goods NewGoods(GoodsData goodsData)
    {
        return new Goods(goodsData);
    }

    /// <summary>
    /// The returned array matches the cells index for index. A slot stays null, and its goods stays
    /// unbound with no InShelvesIndex, when the cache has no resource for its name.
    /// </summary>
    public GameObject[] InitAllGoodsMotions()
    {
        GameObject[] ret = new GameObject[_allGoods.Count];
        for (int a = 0; a < _allGoods.Count; a++)
        {
            string goodsName = _allGoods[a].Data.Name;
            GoodsMotion goodsMotion = GoodsCache.Instance.GetGoodsRes(goodsName);
            if (goodsMotion != null)
            {
                _allGoods[a].Init(goodsMotion);
                _allGoods[a].InShelvesIndex = a;
                ret[a] = goodsMotion.gameObject;
            }
            else
            {
                Debug.LogError("无法从缓存中得到商品:" + goodsName);
            }
        }

        return ret;
    }

    /// <summary>
    /// Every goods gets BeGroup. Only Arrangement, Discard and Grounding goods also get their
    /// state-specific setup.
    /// </summary>
    public void InitGoodsStateShow()
    {
        for (int a = 0; a < _allGoods.Count; a++)
        {
            _allGoods[a].BeGroup();
            if (_allGoods[a].GoodsState == EGOODSSTATE.Arrangement)
            {
                _allGoods[a].InitGoodsArrangementState();
            }
            else if (_allGoods[a].GoodsState == EGOODSSTATE.Discard)
            {
                _allGoods[a].InitGoodsDiscardState();
            }
            else if (_allGoods[a].GoodsState == EGOODSSTATE.Grounding)
            {
                _allGoods[a].InitGroundingState();
            }
        }
    }

    /// <summary>
    /// Array element i goes to cell i.
    /// </summary>
    public void SetGoodsShowWithList(GameObject[] objList)
    {
        for (int a = 0; a < objList.Length; a++)
        {
            _shelvesMotion.PutObjToCell(a, objList[a]);
        }
    }

    public void PutObjToCell(int cellIndex, GameObject obj)
    {
        _shelvesMotion.PutObjToCell(cellIndex, obj);
    }

    /// <summary>
    /// Returns the first empty anchor, or anchor[0] when none is empty. An empty anchor array
    /// throws.
    /// </summary>
    public GroundingAnchor GetGroundingPos()
    {
        GroundingAnchor[] anchor = _shelvesMotion.GroundingAnchorTrans;
        GroundingAnchor ret = anchor[0];
        for (int a = 0; a < anchor.Length; a++)
        {
            if (anchor[a].IsEmpty)
            {
                ret = anchor[a];
                break;
            }
        }

        return ret;
    }

    /// <summary>
    /// No bounds check, so cellIndex must be a valid cell.
    /// </summary>
    public bool CheckNeedBuy(int cellIndex)
    {
        return _allGoods[cellIndex].GoodsState == EGOODSSTATE.Buy;
    }

    /// <summary>
    /// Tests whether the goods is in the grounding list, not its current state.
    /// </summary>
    public bool CheckNeedTidy(int cellIndex)
    {
        return _groundingGoodsList.Contains(_allGoods[cellIndex]);
    }

    /// <summary>
    /// True when no disorder goods is still in Arrangement, which includes an empty list.
    /// </summary>
    public bool CheckArrangementGoodsDone()
    {
        bool ret = true;
        for (int a = 0; a < _disorderGoodsList.Count; a++)
        {
            if (_disorderGoodsList[a].GoodsState == EGOODSSTATE.Arrangement)
            {
                ret = false;
                break;
            }
        }

        return ret;
    }

    public bool CheckDiscardGoodsDone()
    {
        bool ret = true;
        for (int a = 0; a < _discardGoodsList.Count; a++)
        {
            if (_discardGoodsList[a].GoodsState == EGOODSSTATE.Discard)
            {
                ret = false;
                break;
            }
        }

        return ret;
    }

    public void AddNewGroundingGoods(Goods goods)
    {
        // Creating the list here lets goods be added even if SetTidyGoodsList has not run.
        if (_groundingGoodsList == null)
        {
            _groundingGoodsList = new List<Goods>();
        }
        goods.GoodsState = EGOODSSTATE.Grounding;
        _groundingGoodsList.Add(goods);
    }

    /// <summary>
    /// Succeeds only when the position hits the cell at cellIndex and a discard goods there has
    /// HideCnt above zero. Only the first such goods plays its grounding animation. hitCell is set
    /// by the motion's touch check.
    /// </summary>
    public bool GroundingOneGoods(Vector3 goodsPos, int cellIndex, ref bool hitCell)
    {
        if (_discardGoodsList == null || _discardGoodsList.Count <= 0 || cellIndex < 0)
        {
            return false;
        }

        bool ret = CheckTouchCell(goodsPos, cellIndex, ref hitCell);
        bool goodsCanGround = false;
        if (ret)
        {     
            for (int a = 0; a < _discardGoodsList.Count; a++)
            {
                if (_discardGoodsList[a].InShelvesIndex == cellIndex && _discardGoodsList[a].HideCnt > 0)
                {
                    goodsCanGround = true;
                    _discardGoodsList[a].DoGroundingAnim();
                    break;
                }
            }
        }

        // Both bools are already computed, so the non-short-circuit & gives the same result as &&.
        return ret & goodsCanGround;
    }
        
    /// <summary>
    /// Like the other checks, this is true when no grounding goods is still in the Grounding state.
    /// </summary>
    public bool CheckGroundingAllDone()
    {
        bool ret = true;
        for (int a = 0; a < _groundingGoodsList.Count; a++)
        {
            if (_groundingGoodsList[a].GoodsState == EGOODSSTATE.Grounding)
            {
                ret = false;
                break;
            }
        }

        return ret;
    }
    
    public bool CheckBuyAllDone()
    {
        bool ret = true;
        for (int a = 0; a < _buyGoodsList.Count; a++)
        {
            if (_buyGoodsList[a].GoodsState == EGOODSSTATE.Buy)
            {
                ret = false;
                break;
            }
        }

        return ret;
    }

    /// <summary>
    /// Every goods with the same name goes back to Normal, so copies of one product count as bought
    /// together.
    /// </summary>
    public void SetGoodsBuyEnough(Goods goods)
    {
        for (int a = 0; a < _allGoods.Count; a++)
        {
            if (_allGoods[a].GoodsName.Equals(goods.GoodsName))
            {
                _allGoods[a].GoodsState = EGOODSSTATE.Normal;
            }
        }
    }
}
