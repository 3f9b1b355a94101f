/*
 * Scene-side part of the seafood shelf that owns the temperature and oxygen buttons, the bubble
 * effects and the water surface marker. Init sets ControlType to None, derives a
 * normal-temperature band and puts the temperature button at a random end. OnClick raycasts the
 * click and switches ControlType to Oxy or Tem, and while it is Tem, OnPress drags that button
 * along z and updates InNormalTem. Breathing effects are looping DOTween scale tweens that are
 * killed and reset when turned off.
 */
using UnityEngine;
using DG.Tweening;
/// <summary>
/// 海鲜货架Motion
/// </summary>
public class SeafoodShelvesMotion : ShelvesMotion
{
    public bool InNormalTem { get; private set; }
    public ESEAFOODCONTROLTYPE ControlType { get; set; }
    [SerializeField]
    Collider                _temBtn;
    [SerializeField]
    Collider                _oxyBtn;

    [SerializeField]
    Transform               _temLeft;
    [SerializeField]
    Transform               _temRight;

    [SerializeField]
    GameObject[]            _bubblePs;
    [SerializeField]
    Transform               _waterSurface;

    /// <summary>
    /// These are the inner limits of the normal band, each 0.1 inside its end marker: with left z
    /// at 1 and right z at -1, the band is the open range -0.9 to 0.9.
    /// </summary>
    float _zLeft;
    float _zRight;
    public void Init()
    {
        ControlType = ESEAFOODCONTROLTYPE.None;
        _zLeft = _temLeft.transform.position.z - 0.1f;
        _zRight = _temRight.transform.position.z + 0.1f;
        // Random.Range with integers excludes 2, so each end is picked with equal odds; both ends
        // lie outside the band, so InNormalTem stays false until a drag brings the button inside.
        _temBtn.transform.position = Random.Range(0, 2) < 1 ? _temLeft.position : _temRight.position;
    }
    public override bool OnClick(Vector2 clickPos)
    {
        Vector3 pos = Vector3.zero;
        Transform tran = CommonUtil.RayHitTransform(clickPos, ref pos);
        if (tran != null)
        {//按下按钮
            Collider collider = tran.GetComponent<Collider>();
            if (collider.Equals(_oxyBtn))
            {
                // Breathing is stopped before the push tween starts, because the DOKill in
                // SetOxyBtnBreath would otherwise cancel it; the tween moves to local z -18 and
                // back in two 0.5 second legs.
                SetTemBtn(false);
                SetOxyBtn(false);
                SetTemBtnBreath(false);
                SetOxyBtnBreath(false);
                _oxyBtn.transform.DOLocalMoveZ(-18f, 0.5f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo);
                ControlType = ESEAFOODCONTROLTYPE.Oxy;
                SetBubble(true);
            }
            else if (collider.Equals(_temBtn))
            {
                SetOxyBtn(false);
                SetTemBtnBreath(false);
                SetOxyBtnBreath(false);
                ControlType = ESEAFOODCONTROLTYPE.Tem;
            }
            return collider.Equals(_oxyBtn) || collider.Equals(_temBtn);
        }
        return false;
    }
    public override void OnPress(Vector2 pressPos)
    {
        if (ControlType == ESEAFOODCONTROLTYPE.Tem)
        {//温度控制
            Camera cam = GameManager.Instance.MainCamera;
            Vector3 screenPos = cam.WorldToScreenPoint(_temBtn.transform.position);
            // The button's own screen depth is reused so the press maps to a world point at the
            // button's distance; only z is kept, clamped on the assumption that _temRight lies
            // below _temLeft on z.
            float currZ = Mathf.Clamp(cam.ScreenToWorldPoint(new Vector3(pressPos.x, pressPos.y, screenPos.z)).z, _temRight.position.z, _temLeft.position.z);
            _temBtn.transform.position = new Vector3(_temBtn.transform.position.x, _temBtn.transform.position.y, currZ);
            if (currZ > _zRight && currZ < _zLeft)
            {
                InNormalTem = true;
            }
            else
            {
                InNormalTem = false;
            }
        }
    }
    public void SetTemBtn(bool isOn)
    {
        _temBtn.enabled = isOn;
    }
    public void SetOxyBtn(bool isOn)
    {
        _oxyBtn.enabled = isOn;
    }
    public void SetOxyBtnBreath(bool isOn)
    {
        if(isOn)
        {
            _oxyBtn.transform.DOBlendableScaleBy(new Vector3(0.2f,0.2f,0.2f), 0.5F).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        }else
        {
            _oxyBtn.transform.DOKill(false);
            _oxyBtn.transform.localScale = Vector3.one;
        }
    }
    public void SetTemBtnBreath(bool isOn)
    {
        if (isOn)
        {
            _temBtn.transform.DOBlendableScaleBy(new Vector3(0.2f, 0.2f, 0.2f), 0.5F).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        }
        else
        {
            _temBtn.transform.DOKill(false);
            _temBtn .transform.localScale = Vector3.one;
        }
    }
    public void SetBubble(bool isOn)
    {
        if (_bubblePs == null)
            return;
        for (int i = 0; i < _bubblePs.Length; i++)
        {
            _bubblePs[i].SetActive(isOn);
        }
    }
    public Vector3 GetWaterSurface()
    {
        return _waterSurface.position;
    }
    public Vector3 GetOxyBtnPos()
    {
        return _oxyBtn.transform.position + new Vector3(0, 0.1f, 0);
    }
    public Vector3 GetTemBtnPos()
    {
        return _temBtn.transform.position + new Vector3(0,0.1f,0);
    }
    public Vector3 GetTemCenterPos()
    {
        // This is the midpoint of the two end markers on z, for example 0 for ends at 1 and -1,
        // lifted 0.1 like the other button positions.
        float z = (_temLeft.transform.position.z + _temRight.transform.position.z) * 0.5f;
        Vector3 pos = Vector3.zero;
        pos.x = _temBtn.transform.position.x;
        pos.y = _temBtn.transform.position.y + 0.1f;
        pos.z = z;
        return pos;
    }
    public void NarrowGoodsAnchor()
    {
        for (int i = 0; i < _shelvesAnchorTrans.Length; i++)
        {
            Vector3 scale = _shelvesAnchorTrans[i].transform.localScale ;
            // The divide repeats on every call, so a scale of 1.3 becomes 1 after one call and
            // about 0.77 after two.
            scale.x /= 1.3f;
            _shelvesAnchorTrans[i].transform.localScale = scale;
            _shelvesAnchorTrans[i].transform.localEulerAngles = Vector3.zero;
        }
    }
}
