/*
 * Serves as the base for shelf-tidying steps. It holds the shopowner and sets the stage at start
 * and end, and it sends cell clicks to virtual hooks chosen by each goods state. It also provides
 * shared helpers for spawning goods, discard jump animations and done audio. The finish chain is
 * ShopownerPlayEndingAnim, then EndingAnimDone, then EndTidy.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityFramework;

public class TidyStepManager : ShelvesStepManager
{
    protected ShopownerMotion _shopowner;

    protected string[] _doneAudio = new string[]
    {
        "do_good","do_great","do_perfect"
    };

    protected virtual void BeginTidy()
    {
        _stage = EGAMESTEPSTAGE.StepBegin;
    }

    protected virtual void DoArrangement(Goods goods)
    {

    }

    protected virtual void DoDiscard(Goods goods)
    {

    }

    protected virtual void DoGrounding(Goods goods)
    {

    }

    protected virtual void EndTidy()
    {
        _stage = EGAMESTEPSTAGE.StepFinish;
    }

    protected void ShopownerPlayEndingAnim()
    {
        _shopowner.PlayRandomEndingAnim(EndingAnimDone);
    }

    void EndingAnimDone()
    {
        EndTidy();
    }

    protected void PlayTidyDoneShopownerAudio()
    {
        // The integer Random.Range excludes its upper bound, so this picks index 0, 1 or 2 from
        // the three clips.
        string doneSoundName = _doneAudio[UnityEngine.Random.Range(0, _doneAudio.Length)];
        GameStepBase.PlaySound("sound/welteto", doneSoundName);
    }

    protected void PlayTidyDoneEffectAudio()
    {
        GameStepBase.PlaySound("sound/effect", "tidy_done");
    }

    protected void SpawnGroundingGoods(Goods goods)
    {
        GoodsMotion goodsMotion = GoodsCache.Instance.GetGoodsRes(goods.GoodsName);
        _shelves.PutObjToCell(goods.InShelvesIndex, goodsMotion.gameObject);
        goods.Init(goodsMotion);
        goods.BeSingle();
        goods.GoodsState = EGOODSSTATE.Grounding;
        goods.SetCollider(true);
    }

    protected GoodsMotion SpwanDiscardGoods(Goods goods, Material mat = null)
    {
        // Returns null when the goods has no saved hide position, so callers must check the
        // result.
        if (goods.LastHideTrans == null)
        {
            Debug.LogError("得不到丢弃商品初始位置信息，请检查");
            return null;
        }
        GoodsMotion goodsMotion = GoodsCache.Instance.GetGoodsRes(goods.GoodsName);
        goodsMotion.BeSingle(goods.LastHideTrans.parent);
        goodsMotion.BeDirty(1, mat);
        _shelves.PutObjToCell(goods.InShelvesIndex, goodsMotion.gameObject);
        return goodsMotion;
    }

    protected void DiscardGoodsJumpAnim(Transform obj, Vector3 targetPos, float jumpPower, float time, Callback animOver)
    {
        // Makes a single linear jump. When it completes, the object is destroyed first and then
        // animOver runs.
        obj.transform.DOJump(targetPos, jumpPower, 1, time).SetEase(Ease.Linear).OnComplete(() =>
         {
             UnityEngine.GameObject.Destroy(obj.gameObject);
             animOver();
         });
    }

    protected void OnUIBtnReturnOpen(UIBase ui)
    {
        ((UIBtnReturn)ui).SetClickCallback(GotoInsideStep);
    }

    protected override void OnCellClick(int index)
    {
        base.OnCellClick(index);
        Goods goods = _shelves.GetGoodsFromCellIndex(index);
        // Arrangement and Discard states go to their hooks. Every other state, Grounding included,
        // counts as a wrong selection.
        switch (goods.GoodsState)
        {
            case EGOODSSTATE.Arrangement:
                DoArrangement(goods);
                break;
            case EGOODSSTATE.Discard:
                DoDiscard(goods);
                break;
            default:
                SelectGoodsError(goods);
                break;
        }
    }
}
