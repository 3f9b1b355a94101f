/*
 * Drives a cashier fish that turns bills into clickable targets. Update scrolls the conveyor
 * texture while SetMovingState is on. SpawnBill and CutBill fire Animator triggers and store a
 * one-shot callback. SpawnBillDone and CutBillDone invoke that callback and then clear it. A bill
 * is clickable only between SpawnBillDone, which enables the collider and starts the breathing
 * pulse, and CutBill, which disables the collider and stops the pulse.
 */
using System;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 收银员鱼动作表现组件
/// </summary>
public class CashierMotion : MonoBehaviour
{
    /// <summary>
    /// Set through SetMovingState; while true, Update scrolls the belt texture each frame.
    /// </summary>
    private bool _moving;
    private Animator _anim;

    [SerializeField]
    private Renderer _conveyorBelt;

    [SerializeField]
    private GameObject _faceImage;

    [SerializeField]
    private GameObject _outlineImage;

    /// <summary>
    /// Cached in Awake from the belt material, then advanced in place so scrolling carries on from
    /// where it stopped.
    /// </summary>
    private Vector2 _texOffset;
    private Collider _billCollider;
    private Callback _cutBillDone;
    private Callback _spawnBillDone;

    [SerializeField]
    private Transform _billTrans;

    [SerializeField]
    private GameObject _laser;

    private void Awake()
    {
        _anim = GetComponent<Animator>();
        _billCollider = GetComponent<Collider>();
        _texOffset = _conveyorBelt.material.GetTextureOffset("_MainTex");
        _faceImage.SetActive(false);
        _outlineImage.SetActive(true);
    }

    private void Update()
    {
        if (_moving)
        {
            // Scrolls at 0.525 texture units per second; at 60 fps each frame adds about 0.00875.
            _texOffset.x += Time.deltaTime * 0.525f;
            _conveyorBelt.material.SetTextureOffset("_MainTex", _texOffset);
        }
    }

    public void SetMovingState(bool moving)
    {
        _moving = moving;
    }

    public void SpawnBill(Callback cb = null)
    {
        // The callback waits until SpawnBillDone runs; a second SpawnBill before then replaces it.
        _spawnBillDone = cb;
        _anim.SetTrigger("SpawnBill");
    }

    void SpawnBillDone()
    {
        // Re-enables the collider so the raycast in OnClick can hit this object again.
        _billCollider.enabled = true;
        SetBreath(true);
        // Cleared after the call so one spawn runs its callback at most once.
        if (_spawnBillDone != null)
        {
            _spawnBillDone();
            _spawnBillDone = null;
        }
    }

    public void CutBill(Callback cb = null)
    {
        // The first cut completes the click-bill guide and marks it done; later cuts only stop its
        // auto-shown hint.
        if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickBill))
        {
            GuideManager.Instance.CloseGuide();
            GuideManager.Instance.CloseEffect();
            GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_ClickBill, true);
            
        }
        else
        {
            GuideManager.Instance.BreakAutoShow(false);
        }
        // Disabling the collider first keeps a second click from reaching the bill while the cut
        // animation plays.
        _billCollider.enabled = false;
        SetBreath(false);
        _anim.SetTrigger("CutBill");
        _cutBillDone = cb;
    }

    void CutBillDone()
    {
        if (_cutBillDone != null)
        {
            _cutBillDone();
            _cutBillDone = null;
        }
    }

    /// <summary>
    /// 账单被点击
    /// </summary>
    public bool OnClick(Vector2 clickPos)
    {
        bool result = false;
        Vector3 hitPos = Vector3.zero;
        Transform hitTransform = CommonUtil.RayHitTransform(clickPos, ref hitPos);
        if (hitTransform != null)
        {
            CashierMotion tempBill = hitTransform.GetComponent<CashierMotion>();
            // Returns true only when the ray hits this same component, not another CashierMotion
            // in the scene.
            if (tempBill != null && tempBill.Equals(this))
            {
                result = true;
            }
        }

        return result;
    }

    public Vector3 GetBillPos()
    {
        // Shifts the bill's position by 0.5 toward negative z.
        return _billTrans.position + new Vector3(0, 0, -.5f);
    }

    void SetBreath(bool isOn)
    {
        if (isOn)
        {
            // Adds 0.15 to each scale axis over 0.5 s and yoyos forever, so a unit scale pulses
            // between 1 and 1.15.
            _billTrans.DOBlendableScaleBy(new Vector3(.15f, .15f, .15f), .5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        }
        else
        {
            // Killing the tweens and resetting to one undoes the pulse; turning it on again starts
            // from unit scale.
            _billTrans.DOKill();
            _billTrans.localScale = Vector3.one;
        }
    }

    public void SetFaceImage(bool isOn)
    {
        _faceImage.SetActive(isOn);
    }

    public void SetOutlineImage(bool isOn)
    {
        _outlineImage.SetActive(isOn);
    }

    public void SetLaser(bool isOn)
    {
        _laser.SetActive(isOn);
    }
}
