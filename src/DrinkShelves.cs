/*
 * Drink shelf whose goods slots are laid out as six normal-temperature cells (0–5) followed by six
 * ice cells (6–11). It marks random discard goods for tidying and matches shopping lists by both
 * name and temperature. It also spawns flashing copies in discard cells as hints and asks its
 * DrinkShelvesMotion for cell positions and scanner hits. InitMotion must run before any call that
 * uses _drinkMotion.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

public class DrinkShelves : Shelves
{
    /// <summary>
    /// Every goods on the shelf must be scanned, so the count is the full goods list.
    /// </summary>
    public int NeedScanningCnt
    {
        get
        {
            return _allGoods.Count;
        }
    }

    private List<DrinkGoods> _flashGoodsList;
    private DrinkShelvesMotion _drinkMotion;

    public DrinkShelves(ShelvesData data) : base(data)
    {
        _flashGoodsList = new List<DrinkGoods>();
    }

    public override void InitMotion(ShelvesMotion motion)
    {
        base.InitMotion(motion);
        _drinkMotion = _shelvesMotion as DrinkShelvesMotion;
    }

    /// <summary>
    /// Chooses two distinct indices from 0–5 and two from 6–11 by drawing and removing from a pool.
    /// Those goods become Discard and are collected in _discardGoodsList, and all other goods
    /// become Normal. A shelf with fewer than 12 goods can end up with fewer than four discards.
    /// </summary>
    public override void SetTidyGoodsList()
    {
        _discardGoodsList = new List<Goods>();
        List<int> discardIndexList = new List<int>();
        List<int> discardIndexRandomList = new List<int>();
        for (int i = 0; i < 6; i++)
        {
            discardIndexRandomList.Add(i);
        }
        for (int i = 0; i < 2; i++)
        {
            int rand = Random.Range(0, discardIndexRandomList.Count);
            discardIndexList.Add(discardIndexRandomList[rand]);
            discardIndexRandomList.RemoveAt(rand);
        }
        discardIndexRandomList.Clear();
        for (int i = 6; i < 12; i++)
        {
            discardIndexRandomList.Add(i);
        }
        for (int i = 0; i < 2; i++)
        {
            int rand = Random.Range(0, discardIndexRandomList.Count);
            discardIndexList.Add(discardIndexRandomList[rand]);
            discardIndexRandomList.RemoveAt(rand);
        }

        for (int i = 0; i < _allGoods.Count; i++)
        {
            if (discardIndexList.Contains(i))
            {
                _allGoods[i].GoodsState = EGOODSSTATE.Discard;
                _discardGoodsList.Add(_allGoods[i]);
            }
            else
            {
                _allGoods[i].GoodsState = EGOODSSTATE.Normal;
            }
        }
    }

    public override void SetBuyGoodsList(ShoppingListData[] data)
    {
        _buyGoodsList = new List<Goods>();
        // On empty or null data the buy list stays empty and the goods states are left as they
        // were.
        if (data == null || data.Length == 0)
        {
            Debug.LogError("清单列表为空");
            return;
        }
        for (int i = 0; i < _allGoods.Count; i++)
        {
            // Index 0–5 counts as normal temperature and 6 and above as ice. A list entry only
            // matches goods with the same name in the matching half.
            EGOODSTEMPERATURE goodsTemperature = i < 6 ? EGOODSTEMPERATURE.Normal : EGOODSTEMPERATURE.Ice;
            bool inShoppingList = false;
            for (int j = 0; j < data.Length; j++)
            {
                if (data[j].GoodsName.Equals(_allGoods[i].GoodsName) && data[j].Temperature == goodsTemperature)
                {
                    _allGoods[i].GoodsState = EGOODSSTATE.Buy;
                    _buyGoodsList.Add(_allGoods[i]);
                    inShoppingList = true;
                    break;
                }
            }
            if (!inShoppingList)
            {
                _allGoods[i].GoodsState = EGOODSSTATE.Normal;
            }
        }
    }

    protected override Goods NewGoods(GoodsData goodsData)
    {
        return new DrinkGoods(goodsData);
    }

    public void HideDoor()
    {
        _drinkMotion.HideDoor();
    }

    public void ShowStepIceFog()
    {
        _drinkMotion.ShowStepIceFog();
    }

    public void SetRigidbody(bool isOn)
    {
        if(_groundingGoodsList != null)
        {
            for (int i = 0; i < _groundingGoodsList.Count; i++)
            {
                DrinkGoods drinkGoods = _groundingGoodsList[i] as DrinkGoods;
                if(drinkGoods != null)
                {
                    drinkGoods.SetRigidbody(isOn);
                }
            }

        }
    }

    /// <summary>
    /// Finds another discard cell holding the same goods name, skipping oldIndex and any goods
    /// whose HideCnt is 0. Returns the first such cell index, or -1.
    /// </summary>
    public int GetSameNameGoodsCellIndex(string goodsName, int oldIndex)
    {
        int cellIndex = -1;
        for(int i = 0; i < _discardGoodsList.Count;i++)
        {
            if (goodsName.Equals(_discardGoodsList[i].GoodsName) && oldIndex != _discardGoodsList[i].InShelvesIndex && _discardGoodsList[i].HideCnt > 0)
            {
                cellIndex = _discardGoodsList[i].InShelvesIndex;
                break;
            }
        }
        return cellIndex;
    }

    /// <summary>
    /// For each discard goods with this name and HideCnt above 0, it takes a fresh model from
    /// GoodsCache and wraps it in a new DrinkGoods. It places that model in the discard cell and
    /// applies one shared flash material. A missing model logs and stops the loop, so copies made
    /// earlier stay in _flashGoodsList.
    /// </summary>
    public void ShowFlashGoods(string goodsName)
    {
        _flashGoodsList.Clear();
        Material mat = new Material(Shader.Find("Unlit/ModelFlash"));
        for(int i = 0; i < _discardGoodsList.Count;i++)
        {
            if(_discardGoodsList[i].GoodsName.Equals(goodsName) && _discardGoodsList[i].HideCnt > 0)
            {
                GoodsMotion goodsMotion = GoodsCache.Instance.GetGoodsRes(goodsName);
                if(goodsMotion == null)
                {
                    Debug.LogError("得不到商品模型，请检查。goodsName=" + goodsName);
                    return;
                }
                Transform model = goodsMotion.transform.Find("Group").GetChild(0);
                DrinkGoods goods = new DrinkGoods(_discardGoodsList[i].Data);
                goods.Init(goodsMotion);
                goods.BeSingle(model, -1);
                PutObjToCell(_discardGoodsList[i].InShelvesIndex, goodsMotion.gameObject);
                goods.ShowFlash(mat);
                _flashGoodsList.Add(goods);
            }
        }
    }

    /// <summary>
    /// Destroys each flash copy's model and nulls its slot. The list keeps its length until the
    /// next ShowFlashGoods clears it.
    /// </summary>
    public void RemoveFlashGoods()
    {
        for(int i = 0; i < _flashGoodsList.Count;i++)
        {
            _flashGoodsList[i].DestroyGoodsMotion();
            _flashGoodsList[i] = null;
        }
    }

    public Vector3 GetCell(int index)
    {
        return _drinkMotion.GetCellPos(index);
    }

    public int[] GetDiscardIndex()
    {
        int[] res = new int[_discardGoodsList.Count];
        for(int i = 0; i < _discardGoodsList.Count;i++)
        {
            res[i] = _discardGoodsList[i].InShelvesIndex;
        }
        return res;
    }

    /// <summary>
    /// Start of the grounding move: the center of the first goods still in the Grounding state, or
    /// Vector3.zero if there is none.
    /// </summary>
    public Vector3 GetGroundingStartPos()
    {
        for(int i = 0; i < _groundingGoodsList.Count;i++)
        {
            if(_groundingGoodsList[i].GoodsState == EGOODSSTATE.Grounding)
            {
                return _groundingGoodsList[i].CenterPosition;
            }
        }
        return Vector3.zero;
    }

    public Vector3 GetGroundingEndPos()
    {
        for (int i = 0; i < _groundingGoodsList.Count; i++)
        {
            if (_groundingGoodsList[i].GoodsState == EGOODSSTATE.Grounding)
            {
                int cellIndex = _groundingGoodsList[i].InShelvesIndex;
                // The end point sits 0.2 above the target cell position.
                return _drinkMotion.GetCellPos(cellIndex) + new Vector3(0, 0.2f, 0);
            }
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Returns the index of the cell the scanner ray hits, or -1.
    /// </summary>
    public int ScannerPosTouchCell(Vector3 scannerPos, Vector3 dir)
    {
        return _drinkMotion.ScannerTouchCell(scannerPos, dir);
    }
}
