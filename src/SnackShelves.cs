/*
 * Snack-shelf logic layered on the shared shelf class. It builds an index-ordered table of
 * SnackShelfCell from the motion's children and uses it to map cover clicks to cell indices,
 * toggle covers and teaching buttons, and find guide positions from goods states. Grounding snaps
 * a bag to its cell, rotates it, lays the cell's goods out one by one and marks them Normal.
 * Buying creates a bag for the cell when there is none and spawns goods into it. Both of these
 * paths index _allGoods by cell index, so they rely on goods i belonging to cell i.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityFramework;

public class SnackShelves : Shelves
{
    /// <summary>
    /// Slot i holds the cell whose serialized Index is i; InitSnackShelfCells fills it.
    /// </summary>
    private SnackShelfCell[] _cells;

    private Callback<int> _onCellBtnClick;
    public Callback<int> OnCellBtnClickCallback { set => _onCellBtnClick = value; }

    public SnackShelves(ShelvesData data) : base(data)
    { }

    public override void InitMotion(ShelvesMotion motion)
    {
        base.InitMotion(motion);

        // Runs after the base setup because InitSnackShelfCells reads the children of
        // _shelvesMotion.
        InitSnackShelfCells();
    }

    protected override EGOODSSTATE GetTidyGoodsState()
    {
        return EGOODSSTATE.Grounding;
    }

    protected override Goods NewGoods(GoodsData goodsData)
    {
        return new SnackGoods(goodsData);
    }

    public override bool OnClick(Vector2 clickPos)
    {
        bool everClickSnackCover = base.OnClick(clickPos);
        // Cover colliders are checked only when base handling did not take the click, and a cover
        // hit is reported through the same cell-click callback as a cell hit.
        if (!everClickSnackCover)
		{
            Vector3 hitPoint = Vector3.zero;
            Transform target = CommonUtil.RayHitTransform(clickPos, ref hitPoint);
            if (target != null && target.gameObject.CompareTag("Shelves"))
            {
                Collider clickCol = target.GetComponent<Collider>();
                if (clickCol != null)
                {
                    for (int i = 0; i < _cells.Length; i++)
                    {
                        if (_cells[i].Cover.EqualsCollider(clickCol))
                        {
                            _shelvesMotion.OnCellClick(i);
                            everClickSnackCover = true;
                            break;
                        }
                    }
                }
            }
        }
        return everClickSnackCover;
    }

    public void InitSnackShelfCells()
	{
        _cells = new SnackShelfCell[CellCnt];
        SnackShelfCell[] allCells = _shelvesMotion.GetComponentsInChildren<SnackShelfCell>();
        for (int i = 0; i < allCells.Length; i++)
		{
            // Cells with an out-of-range Index are logged and left out. When two cells share an
            // Index, the one found later wins, and slots with no cell stay null.
            if(allCells[i].Index < 0 || allCells[i].Index >= CellCnt)
			{
                Debug.LogError("零食货架格子序号有误，请检查预制体");
            }
            else
			{
                _cells[allCells[i].Index] = allCells[i];
            }
        }
    }

    public void ShowAllCellBtns()
	{
        for (int i = 0; i < _cells.Length; i++)
		{
            _cells[i].Btn.gameObject.SetActive(true);
        }
    }

    public void HideAllCellBtns()
    {
        for (int i = 0; i < _cells.Length; i++)
        {
            _cells[i].Btn.gameObject.SetActive(false);
        }
    }

    public Vector3 GetBuyCellBtnPos()
	{
        for(int i = 0; i < _allGoods.Count; i++)
		{
            // Returns the button of the first goods in Buy state whose shelf index fits the cell
            // table, or Vector3.zero if there is none; the two grounding lookups below use the
            // same scan.
            if(_allGoods[i].GoodsState == EGOODSSTATE.Buy
                && _allGoods[i].InShelvesIndex < _cells.Length)
            {
                return _cells[_allGoods[i].InShelvesIndex].Btn.GetBtnTrans();
            }
        }
        return Vector3.zero;
    }

    public Vector3 GetGroundingCoverPos()
	{
        for(int i = 0; i < _allGoods.Count; i++)
		{
            if(_allGoods[i].GoodsState == EGOODSSTATE.Grounding
                && _allGoods[i].InShelvesIndex < _cells.Length)
			{
                return _cells[_allGoods[i].InShelvesIndex].Cover.GetGuidePos();
            }
        }
        return Vector3.zero;
    }

    public int GetGroundingCoverPosIndx()
    {
        for (int i = 0; i < _allGoods.Count; i++)
        {
            if (_allGoods[i].GoodsState == EGOODSSTATE.Grounding
                && _allGoods[i].InShelvesIndex < _cells.Length)
            {
                return _allGoods[i].InShelvesIndex;
            }
        }
        // -1 means no goods is waiting for grounding.
        return -1;
    }

    public bool IsCoverOpen(int index)
	{
        return _cells[index].Cover.IsOpen;
    }

    public void OpenOrCloseCover(int index)
    {
        _cells[index].Cover.OpenOrClose();
    }

    public void CloseAllCovers()
    {
        for(int i = 0; i < _cells.Length; i++)
		{
            CloseCover(i);
        }
    }

    public void CloseCover(int index)
	{
        var coverMot = _cells[index].Cover;
        // Only an open cover is closed, so a closed cover does not restart its rotation.
        if (coverMot.IsOpen)
		{
            coverMot.Close();
        }
	}

    //大膜安置到指定格子中
    public void DoGrounding(SnackGroundingBagMotion bag, Callback<SnackGroundingBagMotion> onDone)
	{
        var bagPos = _cells[bag.CellIndex].GroundingPos;
        // The bag jumps straight to the cell's grounding position, and only its rotation is
        // tweened, over 0.3 seconds.
        bag.transform.position = bagPos.position;
        Vector3 bagEuler = bagPos.eulerAngles;
        bag.transform
            .DORotate(bagEuler, 0.3f)
            .OnComplete(() =>
            {
                OnGroundingBagRotateOver(bag, onDone);
            });
    }

    private void OnGroundingBagRotateOver(SnackGroundingBagMotion bag, Callback<SnackGroundingBagMotion> onDone)
    {
        var bagCell = _cells[bag.CellIndex]; 
        Vector3 area = bagCell.GroundingGoodsPos.position;
        var snackGoods = _allGoods[bag.CellIndex] as SnackGoods;
        snackGoods.GroundingAllOneByOne(area, () =>
        {
            // Once the last goods is laid out, the cell's goods returns to Normal before onDone
            // receives the bag.
            _allGoods[bag.CellIndex].GoodsState = EGOODSSTATE.Normal;
            onDone(bag);
        });
    }

    /// <summary>
    /// Kept apart from OnClick: any hit object with a SnackCellBtn reports that button's serialized
    /// CellIndex, not its slot in _cells.
    /// </summary>
    public void CheckCellBtnClick(Vector2 clickPos)
    {
        Vector3 hitPoint = Vector3.zero;
        Transform target = CommonUtil.RayHitTransform(clickPos, ref hitPoint);
        if (target != null)
        {
            SnackCellBtn btn = target.GetComponent<SnackCellBtn>();
            if (btn != null)
            {
                OnCellBtnClick(btn.CellIndex);
            }
        }
    }
    private void OnCellBtnClick(int index)
    {
        if (_onCellBtnClick != null)
        {
            _onCellBtnClick(index);
        }
    }

    #region 零食购买 
    private void SetBuyBag(int index)
    {
        GoodsData goodsData = _allGoods[index].Data;
        // The package resource for the bag is chosen by casting the goods data's PackingBagType to
        // EPACKAGETYPE.
        BuyBag bag = new BuyBag(PackageCache.Instance.GetPackageRes((EPACKAGETYPE)goodsData.PackingBagType), index, _allGoods[index]);
        //假装替换
        bag.Cover.SetActive(false);
        // The bag is stored on the cell, so later buys from the same cell reuse it.
        _cells[index].PutJarIn(bag);
    }
    public void DoBuy(int cellIndex, Callback<BuyBag> onDone)
    {
        // The coroutine runs on CoroutineManager rather than on this object.
        CoroutineManager.Instance.StartCoroutine(ShowBuyAnima(cellIndex, onDone));
    }

    private IEnumerator ShowBuyAnima(int cellIndex, Callback<BuyBag> onDone)
	{
        if (_cells[cellIndex].Jar == null)
        {
            SetBuyBag(cellIndex);
        }

        BuyBag bag = _cells[cellIndex].Jar;
        _cells[cellIndex].Btn.PlayAnima(null);

        int btnCnt = 3;
        float waitTime = 0.3f;
        // The last cell spawns eight goods at 0.11 second steps and the other cells three at 0.3.
        // Each item is followed by its wait, so onDone comes after about 0.88 or 0.9 seconds.
        if (cellIndex == _cells.Length - 1)
		{
            btnCnt = 8;
            waitTime = 0.11f;
        }
        SnackMotion[] goodsList = new SnackMotion[btnCnt];
        for (int j = 0; j < goodsList.Length; j++)
        {
            goodsList[j] = GoodsCache.Instance.GetGoodsRes(bag.CurrentGoods.GoodsName) as SnackMotion;
            Transform trans = _cells[cellIndex].BuyGoodsPos;
            goodsList[j].BeSingle();
            _allGoods[cellIndex].GroupHiddenTo(1);

            //set candy or bar
            bool isCandy = _allGoods[cellIndex].GoodsName.Contains("candy");
            bool isBar = goodsList[j].MeshName.Contains("bar");
            bool isNut = _allGoods[cellIndex].GoodsName.Contains("nut");
            bag.SetGoods(goodsList[j].gameObject, trans, isCandy, isBar, isNut);
            yield return new WaitForSeconds(waitTime);
        }
        if (onDone != null)
		{
            onDone(bag);
		}
    }
    #endregion
}
