/*
 * Tracks one shopping list line: which goods, shelf and temperature, how many are needed and how
 * many have been bought, with Done flipping once the bought count reaches the need.
 */
using UnityEngine;

public class ShoppingListData
{
    ESHELVESTYPE _shelvesType;
    string _goodsName;
    EGOODSTEMPERATURE _temperature;
    int _needCnt;
    int _curCnt;
    bool _done;
    int _snackMeshIndex;
    public ShoppingListData(ESHELVESTYPE type, string name, EGOODSTEMPERATURE tem, int count, int snackMeshIndex = 0)
    {
        _shelvesType = type;
        _goodsName = name;
        _temperature = tem;
        _needCnt = count;
        _curCnt = 0;
        _done = false;
        _snackMeshIndex = snackMeshIndex;
    }
    /// <summary>
    /// Copies every field including progress, so the copy then counts separately from its source.
    /// </summary>
    public ShoppingListData(ShoppingListData data)
    {
        _shelvesType = data.ShelvesType;
        _goodsName = data.GoodsName;
        _temperature = data.Temperature;
        _needCnt = data.NeedCnt;
        _curCnt = data.CurCnt;
        _done = data.Done;
        _snackMeshIndex = data.SnackMeshIndex;
    }
    public ESHELVESTYPE ShelvesType
    {
        get
        {
            return _shelvesType;
        }
    }
    public string GoodsName
    {
        get
        {
            return _goodsName;
        }
    }
    public EGOODSTEMPERATURE Temperature
    {
        get
        {
            return _temperature;
        }
    }
    public int NeedCnt
    {
        get
        {
            return _needCnt;
        }
    }
    public int CurCnt
    {
        get
        {
            return _curCnt;
        }
    }
    public bool Done
    {
        get
        {
            return _done;
        }
    }
    public int SnackMeshIndex
    {
        get
        {
            return _snackMeshIndex;
        }
    }

    public void BuySuccess()
    {
        _curCnt++;
        // Example: with a need of 3, Done turns true on the third call; the count keeps rising
        // past the need, and a need of 0 still reads false until the first call.
        _done = _curCnt >= _needCnt;
    }
}
