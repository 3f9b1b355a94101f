/*
 * Shows the tutorial hand and the tap and drag highlight particles at screen positions, converting
 * each point through the UI camera. A tap guide swaps the hand between its released and pressed
 * sprites every 0.6 s, either a set number of times or until it is closed. A drag guide loops
 * until closed: press, glide to the end point, release, hide, pause, repeat. CloseGuide stops the
 * coroutines and the tween, CloseEffect hides both particle systems, and GuideShow and EffectShow
 * report what is up. OnCreate must run first, because it caches the camera, the transforms and the
 * drag effect's base scale.
 */
using System.Collections; 
using UnityEngine; 
using DG.Tweening; 
using UnityEngine.UI;

using UnityFramework;

/// <summary> 
/// 使用指南界面 
/// </summary> 
public class UIGuide : UIBase
{ 
    /// <summary> 
    /// 手势图 
    /// </summary> 
    [SerializeField] 
    private Image _gesture; 
    /// <summary> 
    /// 手势抬起图片 
    /// </summary> 
    [SerializeField] 
    private Sprite _upSprite; 
    /// <summary> 
    /// 手势按下图片 
    /// </summary> 
    [SerializeField] 
    private Sprite _pressSprite;

    /// <summary> 
    /// 点击出现的闪光特效 
    /// </summary> 
    [SerializeField] 
    private ParticleSystem _clickEffect; 
    /// <summary> 
    /// 拖动出现的闪光特效 
    /// </summary> 
    [SerializeField] 
    private ParticleSystem _dragEffect;

    private RectTransform _gestureTrans;
    private RectTransform _rectTrans;
    private Camera _uiCam;

    /// <summary>
    /// True while the hand shows the pressed sprite; each tap toggle flips it.
    /// </summary>
    private bool _press; 
    /// <summary> 
    /// 引导展示状态 
    /// </summary> 
    private bool _guideShow; 
    /// <summary> 
    /// 闪光特效展示状态 
    /// </summary> 
    private bool _effectShow;

    private Vector3 _normalAngle;
    private Vector3 _leftAngle;
    private Vector3 _upAngle;

    private Vector3 _startPos;
    private Vector3 _endPos;

    /// <summary>
    /// 拖动的特效的初始化大小
    /// </summary>
    private Vector3 _initDragEffectScale;

    public bool GuideShow
    {
        get { return _guideShow; }
    }

    public bool EffectShow
    {
        get { return _effectShow; }
    }

    public override void OnCreate()
    {
        base.OnCreate();
        _rectTrans = GetComponent<RectTransform>();
        //获取UI摄像机 
        _uiCam = UIManager.Instance.UICamera();
        _gestureTrans = _gesture.rectTransform;
        _normalAngle = Vector3.zero;
        // Y 180 mirrors the hand. The up angle adds X -180, which together make a half turn about
        // Z.
        _leftAngle = new Vector3(0, 180, 0);
        _upAngle = new Vector3(-180, 180, 0);

        // Kept so that narrowTimes scales from the base size, not from an earlier call's result.
        _initDragEffectScale = _dragEffect.transform.localScale;
    }

    public override void OnVisible()
    {
        base.OnVisible();
        _gesture.gameObject.SetActive(false);
        _gesture.sprite = _upSprite;
        _press = false;
    }

    public override void OnBackPressed()
    {
     
    }

    /// <summary> 
    /// 展示使用指明界面 
    /// </summary> 
    public void ShowGuide(EGUIDETYPE type, int showTimes, Vector3 startPos, Vector3 endPos = default(Vector3),
        EGESTURESHOWTYPE showType = EGESTURESHOWTYPE.Normal, Callback finishCb = null)
    {
        _guideShow = true;
        transform.SetAsLastSibling();
        // A drag guide ignores showTimes and finishCb and repeats until CloseGuide.
        switch (type)
        {
            case EGUIDETYPE.Click:
                ShowClickGuide(startPos, showTimes, showType, finishCb);
                break;
            case EGUIDETYPE.Drag:
                ShowDragGuide(startPos, endPos, showType);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 展示闪光特效
    /// </summary>
    public void ShowEffect(EGUIDETYPE type,  Vector3 startPos, Vector3 endPos = default(Vector3),
        float narrowTimes = 1)
    {
        // No effect appears in the rest state, and _effectShow is left unchanged.
        if (GameRest.Instance.GameState == RestState.StateRest)
        {
            return;
        }

        _effectShow = true;
        transform.SetAsLastSibling();
        switch (type)
        {
            case EGUIDETYPE.Click:
                ShowClickEffect(startPos);
                break;
            case EGUIDETYPE.Drag:
                ShowDragEffect(startPos, endPos,narrowTimes);
                break;
        }
    }

    /// <summary>
    /// 关闭闪光特效
    /// </summary>
    public void CloseEffect()
    {
        _effectShow = false;
        _clickEffect.gameObject.SetActive(false);
        _dragEffect.gameObject.SetActive(false);
    }

    /// <summary>
    /// 展示点击的特效
    /// </summary>
    private void ShowClickEffect( Vector3 clickPos)
    {
        _startPos = _uiCam.ScreenToWorldPoint(clickPos);
        _clickEffect.transform.position = _startPos;
      
        _clickEffect.gameObject.SetActive(true);
        _clickEffect.Play();
    }

    /// <summary>
    /// 展示拖动的特效
    /// </summary>
    private void ShowDragEffect(Vector3 startPos, Vector3 endPos,float narrowTimes = 1)
    {
        _startPos = _uiCam.ScreenToWorldPoint(startPos);
        _endPos = _uiCam.ScreenToWorldPoint(endPos);
        _dragEffect.transform.position = _startPos;
        _dragEffect.transform.localScale = _initDragEffectScale * narrowTimes;
        Vector3 pos = _dragEffect.transform.localPosition;
        // Local z is forced to -200 whatever depth ScreenToWorldPoint gave.
        pos.z = -200;
        _dragEffect.transform.localPosition = pos;
        // Points the effect's up axis along the drag, measured in screen space. From (0,0) to
        // (100,0), atan2 gives 0, so Z becomes -90 and the effect points right.
        float angleZ = Mathf.Atan2(endPos.y - startPos.y, endPos.x - startPos.x) * Mathf.Rad2Deg - 90;
        _dragEffect.transform.eulerAngles = new Vector3(0, 0, angleZ);
        _dragEffect.gameObject.SetActive(true);
    }

    /// <summary> 
    /// 恢复拖动提示状态 
    /// </summary> 
    public void ResumeDragGuide() 
    { 
        // Restarts the drag loop from the stored start and end points.
        _guideShow = true; 
        _gesture.gameObject.SetActive(true); 
        DragGuideAnim(); 
    }

    /// <summary> 
    /// 恢复点击提示状态 
    /// </summary> 
    public void ResumeClickGuide()
    {
        _guideShow = true;
        _gesture.gameObject.SetActive(true);
        // -1 makes the tap animation run until the guide is closed.
        StartCoroutine(ClickAnim(-1));
    }

    /// <summary> 
    /// 关闭提示界面 
    /// </summary> 
    public void CloseGuide()
    {
        // Stopping the coroutines ends ClickAnim early, so a finish callback waiting there is
        // never called.
        StopAllCoroutines();
        _guideShow = false;
        _gesture.gameObject.SetActive(false);
        _gestureTrans.DOKill();
    }

    public void ChangeGusturePos(Vector3 clickPos)
    {
        // Also overwrites _startPos, which the drag loop returns to on its next pass.
        _startPos = _uiCam.ScreenToWorldPoint(clickPos);
        _gestureTrans.position = _startPos;
    }
    

    /// <summary> 
    /// 展示点击指示 
    /// </summary> 
    private void ShowClickGuide(Vector3 clickPos, int times, EGESTURESHOWTYPE showType, Callback finishCb)
    {
        _startPos = _uiCam.ScreenToWorldPoint(clickPos);
        _gesture.sprite = _upSprite;
        _gestureTrans.position = _startPos;
        _press = false;
        _gesture.gameObject.SetActive(true);
        switch (showType)
        {
            case EGESTURESHOWTYPE.Normal:
                _gestureTrans.localEulerAngles = _normalAngle;
                break;
            case EGESTURESHOWTYPE.Left:
                _gestureTrans.localEulerAngles = _leftAngle;
                break;
            case EGESTURESHOWTYPE.Up:
                _gestureTrans.localEulerAngles = _upAngle;
                break;
        }
        StartCoroutine(ClickAnim(times, finishCb));
    }

    /// <summary> 
    ///点击动画控制 
    /// </summary> 
    private IEnumerator ClickAnim(int loopCnt, Callback finishCb = null)
    {
        // With loopCnt above zero the sprite flips loopCnt times, once every 0.6 s, so 4 gives two
        // press-release cycles over about 2.4 s. Zero or less loops while _guideShow holds. The
        // flag is checked before and after each wait, so a guide closed in between ends without
        // another flip. When the loop ends, the hand hides and finishCb runs.
        WaitForSeconds wfs = new WaitForSeconds(0.6f);
        if (loopCnt > 0)
        {
            for (int i = 0; i < loopCnt; ++i)
            {
                if (_guideShow == false)
                {
                    break;
                }
                yield return wfs;
                if (_guideShow == false)
                {
                    break;
                }
                _gesture.sprite = _press ? _upSprite : _pressSprite;
                _press = !_press;
            }
        }
        else
        {
            while (_guideShow)
            {
                yield return wfs;
                if (_guideShow == false)
                {
                    break;
                }
                _gesture.sprite = _press ? _upSprite : _pressSprite;
                _press = !_press;
            }
        }
        _guideShow = false;
        _gesture.gameObject.SetActive(false);
        if (finishCb != null)
        {
            finishCb();
        }
    }

    /// <summary>
    /// 拖动提示
    /// </summary>
    private void ShowDragGuide( Vector3 startPos,  Vector3 endPos, EGESTURESHOWTYPE showType)
    { 
        _startPos = _uiCam.ScreenToWorldPoint(startPos);
        _endPos = _uiCam.ScreenToWorldPoint(endPos);
        // Both points get the same zero depth, so the tween keeps z constant.
        _startPos.z = 0;
        _endPos.z = 0;
        _gesture.sprite = _upSprite;
        _gestureTrans.position = _startPos; 
        _press = false; 
        _gesture.gameObject.SetActive(true);
        switch (showType)
        {
            case EGESTURESHOWTYPE.Normal:
                _gestureTrans.localEulerAngles = _normalAngle;
                break;
            case EGESTURESHOWTYPE.Left:
                _gestureTrans.localEulerAngles = _leftAngle;
                break;
            case EGESTURESHOWTYPE.Up:
                _gestureTrans.localEulerAngles = _upAngle;
                break;
        }
        DragGuideAnim(); 
    }
    /// <summary>
    /// One pass of the drag loop: reset to the start with the released sprite, press after 0.3 s,
    /// glide linearly to the end over 1.5 s, release 0.3 s later, hide after 0.2 s, and restart 2 s
    /// after that, about 4.3 s per pass.
    /// </summary>
    private void DragGuideAnim()
    {
        _gesture.gameObject.SetActive(true); 
        _gesture.sprite = _upSprite; 
        _gestureTrans.position = _startPos;
        StartCoroutine(DragAnimPress());
    }
    private IEnumerator DragAnimPress()
    {
        yield return new WaitForSeconds(0.3f);
        _gesture.sprite = _pressSprite;
        _gestureTrans.DOMove(_endPos, 1.5f).SetEase(Ease.Linear).OnComplete(MoveToEndPosDone);
    }
    private void MoveToEndPosDone()
    {
        StartCoroutine(DragAnimUp());
    }
    private IEnumerator DragAnimUp()
    {
        yield return new WaitForSeconds(0.3f);
        _gesture.sprite = _upSprite;
        yield return new WaitForSeconds(0.2f);
        _gesture.gameObject.SetActive(false);
        yield return new WaitForSeconds(2f);
        DragGuideAnim();
    }



}
