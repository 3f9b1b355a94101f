/*
 * Scene-side behaviour of one shelf. It turns screen clicks and world positions into cell indices
 * by raycasting, parents objects under the cell anchors, and plays the lock, unlock and
 * goods-reveal sequences. Cell clicks go out through the callback set in OnCellClickCallback.
 * Unlock completion goes out through the callbacks given to ShowInsideUnlock and ShowGoods, and
 * ShowGoods also sets the flag that UnlockEffectDone exposes. The inside-lock, UI-lock and unlock
 * paths share one lock object: ShowUILock reparents it, while ShowInsideLock only copies a local
 * pose onto it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

public class ShelvesMotion : MotionComponent
{
    /// <summary>
    /// 背景类型
    /// </summary>
    [SerializeField]
    private ESHELVESTYPE _shelvesType;
    /// <summary>
    /// 货架上小锁
    /// </summary>
    [SerializeField]
    private ShelvesLock _shelvesLock;
    [SerializeField]
    private GameObject _unlockEffectInside;
    [SerializeField]
    private Transform _insideLockPos;
    [SerializeField]
    private Transform _uiLockPos;
    [SerializeField]
    private Transform _unlockPos;
    /// <summary>
    /// 解锁特效要播放完，才可以进行到下一步整理引导
    /// </summary>
    private bool _unlockEffectDone;
    /// <summary>
    /// 内部解锁效果是否完成，如果完成，计时开始，下一个类型货架开始
    /// </summary>
    public bool UnlockEffectDone => _unlockEffectDone;

    /// <summary>
    /// Cell anchors in index order; every cell index taken or returned by these methods refers to a
    /// slot in this array.
    /// </summary>
    [SerializeField]
    protected ShelvesCellMotion[] _shelvesAnchorTrans;

    [SerializeField]
    private GroundingAnchor[] _groundInitTrans;
    public ESHELVESTYPE ShelvesType => _shelvesType;
    public GroundingAnchor[] GroundingAnchorTrans => _groundInitTrans;
    /// <summary>
    /// The single listener for cell clicks, called both from OnClick and from outside calls to
    /// OnCellClick.
    /// </summary>
    private Callback<int> _onCellClick;
    public Callback<int> OnCellClickCallback { set => _onCellClick = value; }

    public override bool OnClick(Vector2 clickPos)
    {
        base.OnClick(clickPos);
        Vector3 hitPoint = Vector3.zero;
        Transform target = CommonUtil.RayHitTransform(clickPos, ref hitPoint);
        // Only colliders tagged Shelves that carry a ShelvesCellMotion count; the return value
        // tells the caller whether a cell took the click.
        if (target != null && target.gameObject.CompareTag("Shelves"))
        {
            ShelvesCellMotion cell = target.GetComponent<ShelvesCellMotion>();
            if (cell != null)
            {
                int index = GetCellIndex(cell);
                OnCellClick(index);
                return true;
            }
        }
        return false;
    }
    public void OnCellClick(int index)
    {
        if (_onCellClick != null)
        {
            _onCellClick(index);
        }
    }

    public Vector3 GetCellPos(int cellIndex)
    {
        return _shelvesAnchorTrans[cellIndex].GetCenterPos();
    }

    private int GetCellIndex(ShelvesCellMotion cell)
    {
        for (int i = 0; i < _shelvesAnchorTrans.Length; i++)
        {
            if (_shelvesAnchorTrans[i].Equals(cell))
            {
                return i;
            }
        }
        return 0;
    }

    public int CheckTouchCell(Vector3 objPos)
    {
        bool hitCell = false;
        // Tries each index in turn and returns the first one whose anchor is hit by the ray
        // through objPos, or -1; the hitCell flag stays local and is not passed back.
        for (int i = 0; i < _shelvesAnchorTrans.Length; i++)
        {
            if (CheckTouchCell(objPos, i, ref hitCell))
            {
                return i;
            }
        }
        return -1;
    }

    public bool CheckTouchCell(Vector3 objPos, int index, ref bool hitCell)
    {
        // The world position is projected to screen through the main camera and then cast as if it
        // were a click.
        Vector2 objScreenPos = GameManager.Instance.MainCamera.WorldToScreenPoint(objPos);
        Vector3 hitPoint = Vector3.zero;
        Transform target = CommonUtil.RayHitTransform(objScreenPos, ref hitPoint, LayerMask.NameToLayer("Barrow"));
        if (target != null)
        {
            if (target.GetComponent<ShelvesCellMotion>() != null)
            {
                // Set for a hit on any cell, even one that is not the requested index, so a caller
                // can tell a miss from a wrong cell.
                hitCell = true;
            }
            if (target.gameObject.Equals(_shelvesAnchorTrans[index].gameObject))
            {
                return true;
            }
        }
        return false;
    }

    public void PutObjToCell(int index, GameObject obj)
    {

        // Out-of-range indices are ignored. Parenting with worldPositionStays false keeps obj's
        // local pose relative to the cell rather than its world pose.
        if (index >= _shelvesAnchorTrans.Length || index < 0)
        {
            return;
        }
        obj.transform.SetParent(_shelvesAnchorTrans[index].transform, false);
    }
    /// <summary>
    /// 实现解除以下功能：每阶段货篮解除封印，伴随沉入地底效果早现，并解锁下一阶段货架，图标解锁。
    /// </summary>
    public virtual void ShowInsideUnlock(bool lock2Unlock = false, Callback<ESHELVESTYPE> effectDone = null)
    {
        // Without lock2Unlock the method does nothing, and effectDone is not called.
        if (!lock2Unlock)
        {
            return;
        }
        for (int i = 0; i < _shelvesAnchorTrans.Length; i++)
        {
            Renderer[] renders = _shelvesAnchorTrans[i].GetComponentsInChildren<Renderer>();
            if (renders == null || renders.Length == 0)
            {
                continue;
            }
            for (int j = 0; j < renders.Length; j++)
            {
                // Reading Renderer.material gives each renderer its own material instance before
                // _Color is set to white.
                renders[j].material.SetColor("_Color", Color.white);
            }
        }
        if (_shelvesLock != null)
        {
            _shelvesLock.StopAnim();
            _shelvesLock.gameObject.SetActive(false);
        }

        // effectDone is called once with this shelf's type: after the 3.8 second inside effect if
        // there is one, otherwise straight away.
        if (_unlockEffectInside != null)
        {
            _unlockEffectInside.SetActive(true);
            StartCoroutine(DeactiveUnlockEffectInside(effectDone));
        }
        else if (effectDone != null)
        {
            effectDone(_shelvesType);
        }
    }

    private IEnumerator DeactiveUnlockEffectInside(Callback<ESHELVESTYPE> effectDone)
    {
        yield return new WaitForSeconds(3.8f);
        if (_unlockEffectInside != null)
        {
            _unlockEffectInside.SetActive(false);
        }
        if (effectDone != null)
        {
            effectDone(_shelvesType);
        }
    }

    public virtual void ShowInsideLock()
    {
        if (_shelvesLock != null)
        {
            _shelvesLock.gameObject.SetActive(true);
            _shelvesLock.DoLockingAnim();
            if (_insideLockPos != null)
            {
                // Only the local pose is copied and the lock keeps its current parent, which
                // ShowUILock may already have changed.
                _shelvesLock.transform.localPosition = _insideLockPos.localPosition;
                _shelvesLock.transform.localEulerAngles = _insideLockPos.localEulerAngles;
                _shelvesLock.transform.localScale = _insideLockPos.localScale;
            }
        }
    }
    /// <summary>
    /// 显示解锁图标的解锁效果
    /// </summary>
    public void ShowUnlockEffect(Transform effect, Callback unlockAnimDone)
    {
        // Shoeshats shelves skip the unlock animation, and unlockAnimDone is then not called.
        if (_shelvesLock != null && _shelvesType != ESHELVESTYPE.Shoeshats)
        {
            _shelvesLock.DoUnlockAnim(effect, unlockAnimDone);
        }
    }

    public void ShowGoods(Callback showGoodsDone)
    {
        StartCoroutine(ShowingGoods(showGoodsDone));
    }

    public void ShowUILock()
    {
        if (_shelvesType == ESHELVESTYPE.Shoeshats)
        {
            return;
        }
        if (_shelvesLock != null)
        {
            _shelvesLock.gameObject.SetActive(true);
            if (_uiLockPos != null)
            {
                // Moves the lock under _uiLockPos and resets its local transform so it sits
                // exactly at that anchor.
                _shelvesLock.transform.SetParent(_uiLockPos);
                _shelvesLock.transform.ResetLocal();
            }
        }
    }

    private IEnumerator ShowingGoods(Callback showGoodsDone)
    {
        WaitForSeconds wfs = new WaitForSeconds(0.3f);
        List<Transform> showGoodsTrans = new List<Transform>();
        // Only cells that already hold children take part in the reveal.
        foreach (ShelvesCellMotion cell in _shelvesAnchorTrans)
        {
            if (cell.transform.childCount > 0)
            {
                showGoodsTrans.Add(cell.transform);
            }
        }

        for (int i = 0; i < showGoodsTrans.Count; i++)
        {
            Transform centerPos = null;
            for (int j = 0; j < showGoodsTrans[i].childCount; j++)
            {
                // Activates the first child not named CenterPos, so the cell's CenterPos child
                // itself is passed over.
                if (!showGoodsTrans[i].GetChild(j).gameObject.name.Equals("CenterPos"))
                {
                    centerPos = showGoodsTrans[i].GetChild(j);
                    break;
                }
            }
            if (centerPos != null)
            {
                centerPos.gameObject.SetActive(true);
            }
            // No wait follows the last cell, e.g. three filled cells finish after 0.6 seconds, and
            // with no filled cells the reveal finishes at once.
            if (i + 1 >= showGoodsTrans.Count)
            {
                break;
            }
            yield return wfs;
        }
        // Set before the callback, so code run by showGoodsDone already sees UnlockEffectDone as
        // true.
        _unlockEffectDone = true;
        showGoodsDone();
    }

    public void SetUnlockUIPos()
    {
        // Copies the local pose of _unlockPos onto this shelf.
        transform.localPosition = _unlockPos.localPosition;
        transform.localEulerAngles = _unlockPos.localEulerAngles;
        transform.localScale = _unlockPos.localScale;
    }
}
