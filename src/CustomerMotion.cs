/*
 * Drives one shopping customer in two modes. In AI mode it uses DOTween to walk a chain of
 * AIPathPoint nodes, sometimes stopping at a shelf point. After StopAIWalk it becomes
 * player-controlled: presses move it left or right, and tweened routes take it to shelves, link
 * points or the cashier, while trigger hits on ShelvesPoint and TurningPoint colliders update
 * guidepost UI through BroadcastManager. Init must run first, and SetBarrow must run before
 * StopAIWalk and SetMeshActive, because those use _barrow and _render. The HadCustomer flags on
 * path and shelf points are shared occupancy markers that other customers read before advancing,
 * and every animation change goes through PlayCustomerAnim, which reads _moving and _faceType.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

public class CustomerMotion : MonoBehaviour
{
    /// <summary>
    /// Trigger names for the shopping-done celebration. PlayRamdonShoppingDoneAnim picks one at
    /// random, and ShoppingDoneAnimDone fires another one second after each finishes, until
    /// ShoppingFinish sets _shoppingFinish.
    /// </summary>
    private string[] _shoppingDoneAnim = { "Handclap", "Like", "Cheer" };

    private string _name;

    public string Name { get { return _name; } }

    private bool _hadBarrow = false;

    private Barrow _barrow;

    public bool HadBarrow { get { return _hadBarrow; } }

    public Barrow Barrow { get { return _barrow; } }

    /// <summary>
    /// Facing at the time the last Turn animation was played. MoveUpdate and OnPress compare it
    /// with _faceType, so while at a shelf point Turn plays once per change of facing rather than
    /// every frame.
    /// </summary>
    private ECHARACTERFACETYPE _lastFaceType;

    private ECHARACTERFACETYPE _faceType;

    public ECHARACTERFACETYPE FaceType { get { return _faceType; } }

    [SerializeField]
    private Transform _barrowPos;

    [SerializeField]
    private Transform _centerPos;

    /// <summary>
    /// Filled by SetBarrow, including inactive children and the barrow parented under this object;
    /// SetMeshActive iterates it, so it is null until SetBarrow has run.
    /// </summary>
    private Renderer[] _render;

    /// <summary>
    /// Enabled only by ECUSTOMERCOLLIDERTYPE.Big; SetCollider keeps at most one of the far and near
    /// colliders enabled.
    /// </summary>
    [SerializeField]
    private Collider _colliderFar;

    /// <summary>
    /// Enabled only by ECUSTOMERCOLLIDERTYPE.Small, which is the choice StopAIWalk makes when the
    /// customer becomes controllable.
    /// </summary>
    [SerializeField]
    private Collider _colliderNear;

    [SerializeField]
    private Animator _anim;

    private bool _moving;

    public bool Moving { get { return _moving; } }

    private bool _canControl;

    public bool CanControl { get { return _canControl; } set { _canControl = value; } }

    /// <summary>
    /// Whether OnPress may move the customer left. It is mirrored to the left guidepost UI, and
    /// MoveUpdate broadcasts only when the value changes.
    /// </summary>
    private bool _canLeft;

    /// <summary>
    /// Whether OnPress may move the customer right, mirrored to the right guidepost UI the same way
    /// as _canLeft.
    /// </summary>
    private bool _canRight;

    /// <summary>
    /// True from the moment a wave starts until 0.5 s after PushWaveDone. While it is set, no new
    /// wave can start and an AI customer at a shelf will not leave.
    /// </summary>
    private bool _pushWave;

    /// <summary>
    /// Follows mesh visibility through SetMeshActive, so the request sound only plays for a visible
    /// customer.
    /// </summary>
    private bool _canPlayRequestAudio = false;

    /// <summary>
    /// Set while a request sound is playing and cleared by RequestAudioPlayDone, so sounds for this
    /// customer never overlap.
    /// </summary>
    private bool _requestAudioPlay = false;

    private bool _shoppingFinish = false;

    private AIPathPoint _curPathPoint;

    private AIShelvesPoint _curAIShelvesPoint;

    private TurningPoint _curTurningPoint;

    private ShelvesPoint _targetShelvesPoint;

    private ShelvesPoint _curShelvesPoint;

    /// <summary>
    /// Shelf types whose trigger reactions are active for the controlled customer. Add does not
    /// check for duplicates, and Remove drops one matching entry.
    /// </summary>
    private List<ESHELVESTYPE> _shelvesInList;

    /// <summary>
    /// Cashier target and nearest turning point are stored here because they are reached by chained
    /// tween callbacks that take no arguments.
    /// </summary>
    private Vector3 _cashierPoint;

    private Vector3 _cashierNearPoint;

    private Callback<ESHELVESTYPE> _arriveShelvesCallback;

    private Callback<CustomerMotion> _arriveCashierCallback;

    private Callback<Vector3> _arriveGuideCallback;

    private Callback _enterTurningPointCallback;

    public Callback EnterTurningPointCallback { set { _enterTurningPointCallback = value; } }

    /// <summary>
    /// Captured on the first StopAIWalk only; element 0 becomes the customer's starting turning
    /// point.
    /// </summary>
    private TurningPoint[] _turningPoints;

    /// <summary>
    /// Movement speed in units per second. DotweenMove divides distance by it to get tween time,
    /// and OnPress multiplies it by frame time. It is 1.2 in AI mode and 2.5 once controlled.
    /// </summary>
    private float _speed;

    /// <summary>
    /// Seconds accumulated while waiting at an AI shelf point; it is reset only when the customer
    /// actually leaves.
    /// </summary>
    private float _inShelvesTime;

    /// <summary>
    /// True from Init until StopAIWalk. While set, trigger events are ignored and DotweenMove also
    /// tweens scale.
    /// </summary>
    private bool _aiMove;

    /// <summary>
    /// Set by OnClick and cleared by OnTouchUp; OnPress moves the customer only while it is set.
    /// </summary>
    private bool _moveDrag;

    /// <summary>
    /// Must be called before any other member, since it creates _shelvesInList and hooks the
    /// animation-end callbacks. It resets every mode and flag field to the AI walking state, facing
    /// right.
    /// </summary>
    public void Init(string charName)
    {
        _name = charName;
        _shelvesInList = new List<ESHELVESTYPE>();
        // The CustomerAnimation on the animator object reports the end of the shopping-done and
        // wave clips back to this class.
        CustomerAnimation customerAnimation = _anim.GetComponent<CustomerAnimation>();
        customerAnimation.ShoppingDoneAnimDoneCb = ShoppingDoneAnimDone;
        customerAnimation.WaveAnimDoneCb = PushWaveDone;
        _faceType = ECHARACTERFACETYPE.Right;
        _lastFaceType = _faceType;
        _speed = 1.2f;
        _inShelvesTime = 0;
        _moveDrag = false;
        _canControl = true;
        _aiMove = true;

        _hadBarrow = false;
        _pushWave = false;
        _shoppingFinish = false;
        _canPlayRequestAudio = true;
    }

    /// <summary>
    /// dotween移动
    /// </summary>
    /// <param name="targetPos"></param>
    /// <param name="cb"></param>
    public void DotweenMove(Vector3 targetPos, TweenCallback moveComplete = null, Vector3 targetScale = default(Vector3))
    {
        // Tween time is distance divided by speed, so motion has constant speed. For example, 3
        // units at speed 1.2 gives 2.5 s, and a target at the current position gives zero time.
        float time = Vector3.Distance(targetPos, transform.position) / _speed;
        // Faces the target and updates _faceType before the tween starts, so animations played
        // right after this call see the new facing.
        SetDirection(targetPos);
        if (_aiMove)
        {
            // Scale is only tweened in AI mode and runs over the same time as the move, so both
            // finish together; the path points supply their own LocalScale.
            if (transform.localScale != targetScale)
            {
                transform.DOScale(targetScale, time).SetEase(Ease.Linear);
            }
            transform.DOMove(targetPos, time).SetEase(Ease.Linear).OnComplete(moveComplete);
        }
        else
        {
            // In controlled mode, MoveUpdate runs on every tween update, so guideposts keep
            // updating during automatic moves as well as drags.
            transform.DOMove(targetPos, time).SetEase(Ease.Linear).OnComplete(moveComplete).OnUpdate(MoveUpdate);
        }
    }

    /// <summary>
    /// Only reacts once the customer is controlled. Shelf types not in _shelvesInList are ignored.
    /// A clothes shelf plays Turn when facing up or down, and other shelves play Turn when facing
    /// left or right; _curShelvesPoint is set only when that turn plays.
    /// </summary>
    private void OnTriggerEnter(Collider col)
    {
        if (_aiMove)
        {
            return;
        }
        ShelvesPoint shelvesPoint = col.GetComponent<ShelvesPoint>();
        TurningPoint turningPoint = col.GetComponent<TurningPoint>();
        if (shelvesPoint != null)
        {
            if (!_shelvesInList.Contains(shelvesPoint.ShelvesType))
            {
                return;
            }
            if (shelvesPoint.ShelvesType == ESHELVESTYPE.Clothes)
            {
                if (_faceType != ECHARACTERFACETYPE.Right && _faceType != ECHARACTERFACETYPE.Left)
                {
                    _curShelvesPoint = shelvesPoint;
                    PlayCustomerAnim(ECUSTOMERANIMTYPE.Turn);
                }
            }
            else
            {
                if (_faceType == ECHARACTERFACETYPE.Right || _faceType == ECHARACTERFACETYPE.Left)
                {
                    _curShelvesPoint = shelvesPoint;
                    PlayCustomerAnim(ECUSTOMERANIMTYPE.Turn);
                    return;
                }
            }
        }
        else if (turningPoint != null)
        {
            // The turning point is recorded even while control is locked, so GotoLinkPoint and
            // ArriveNearPoint can use it later.
            _curTurningPoint = turningPoint;
            if (!_canControl)
            {
                //如果无法控制顾客，证明顾客正在进行自动移动，不用给转角赋值
                return;
            }
            // An Up point shows the guidepost with true, a Down point shows it with false and also
            // runs _enterTurningPointCallback; a point that is neither only updates
            // _curTurningPoint.
            if (turningPoint.Up)
            {
                BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UISupermarketNear_ShowGuidepost, true);
            }
            else if (turningPoint.Down)
            {
                BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UISupermarketNear_ShowGuidepost, false);
                if (_enterTurningPointCallback != null)
                {
                    _enterTurningPointCallback();
                }
            }
        }
    }

    /// <summary>
    /// Leaving a listed shelf clears every turn-pose bool, returns to Push or PushIdle depending on
    /// _moving, and forgets the shelf point.
    /// </summary>
    private void OnTriggerExit(Collider col)
    {
        if (_aiMove)
        {
            return;
        }
        ShelvesPoint shelvesPoint = col.GetComponent<ShelvesPoint>();
        TurningPoint turningPoint = col.GetComponent<TurningPoint>();
        if (shelvesPoint != null)
        {
            if (!_shelvesInList.Contains(shelvesPoint.ShelvesType))
            {
                return;
            }
            StopTurnPushAnim();
            PlayCustomerAnim(_moving ? ECUSTOMERANIMTYPE.Push : ECUSTOMERANIMTYPE.PushIdle);
            _curShelvesPoint = null;
        }
        else if (turningPoint != null)
        {
            // Only the turning point currently recorded is cleared. Leaving an earlier,
            // overlapping point after entering a newer one keeps the newer one and its guidepost.
            if (_canControl && turningPoint.Equals(_curTurningPoint))
            {
                _curTurningPoint = null;
                BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UISupermarketNear_HideGuidepost);
            }
        }
    }

    /// <summary>
    /// 移动过程中每帧执行一次
    /// </summary>
    private void MoveUpdate()
    {
        if (!_aiMove)
        {
            if (_curShelvesPoint != null)
            {
                if (_lastFaceType != _faceType)
                {
                    _lastFaceType = _faceType;
                    PlayCustomerAnim(ECUSTOMERANIMTYPE.Turn);
                }
            }
            if (_canControl)
            {
                if (_curTurningPoint != null)
                {
                    // The threshold is speed times 0.02 s; at speed 2.5 that is 0.05 units.
                    // Farther than this from the turning point both directions are allowed, and
                    // within it only the point's own Left and Right flags apply.
                    if (Vector3.Distance(_curTurningPoint.transform.position, transform.position) >= _speed * 0.02f)
                    {
                        //如果距离当前转角距离超过理论每帧移动的距离
                        if (!_canRight)
                        {
                            // Broadcasts are sent only when a flag changes from false to true
                            // here, so the UI is not re-sent every frame.
                            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UISupermarketNear_SetRightGuidepost, true);
                        }
                        if (!_canLeft)
                        {
                            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UISupermarketNear_SetLeftGuidepost, true);
                        }
                        _canRight = _canLeft = true;
                    }
                    else
                    {
                        //在转角附近时
                        if (!_canRight && _curTurningPoint.Right)
                        {
                            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UISupermarketNear_SetRightGuidepost, true);
                        }
                        if (!_canLeft && _curTurningPoint.Left)
                        {
                            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UISupermarketNear_SetLeftGuidepost, true);
                        }
                        // Near the point, a direction the point does not allow is switched off in
                        // the UI if it was on, before both flags are copied from the point.
                        if (_canRight && !_curTurningPoint.Right)
                        {
                            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UISupermarketNear_SetRightGuidepost, false);
                        }
                        if (_canLeft && !_curTurningPoint.Left)
                        {
                            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UISupermarketNear_SetLeftGuidepost, false);
                        }
                        _canRight = _curTurningPoint.Right;
                        _canLeft = _curTurningPoint.Left;
                    }
                }
            }
        }
    }

    /// <summary>
    /// ai移动-带导购
    /// </summary>
    /// <param name="firstPoint"></param>
    /// <param name="arrivePointCb"></param>
    public void AIMoveBeginWithGuide(AIPathPoint firstPoint, Callback<Vector3> arrivePointCb)
    {
        // First leg without the barrow (Walk pose). On arrival GetBarrowAndBeginMoveWithGuide
        // shows the barrow, pushes it one path point further, and then ArriveGuidePoint reports
        // _centerPos to the caller.
        DotweenMove(firstPoint.transform.position, GetBarrowAndBeginMoveWithGuide, firstPoint.LocalScale);
        _moving = true;
        _curPathPoint = firstPoint;
        // Marks the point as occupied so other AI customers in MoveToNextPoint wait instead of
        // entering it.
        _curPathPoint.HadCustomer = true;
        _arriveGuideCallback = arrivePointCb;
        PlayCustomerAnim(ECUSTOMERANIMTYPE.Walk);
    }

    /// <summary>
    /// Reads NextPathPoint without a null check, so the guided route needs at least two linked path
    /// points.
    /// </summary>
    private void GetBarrowAndBeginMoveWithGuide()
    {
        if (_barrow != null)
        {
            _hadBarrow = true;
            _barrow.Show();
        }
        PlayCustomerAnim(ECUSTOMERANIMTYPE.Push);
        // The old point is released, the tween starts, and only then does the current point
        // advance, so exactly one path point stays marked by this customer.
        _curPathPoint.HadCustomer = false;
        DotweenMove(_curPathPoint.NextPathPoint.transform.position, ArriveGuidePoint, _curPathPoint.NextPathPoint.LocalScale);
        _curPathPoint = _curPathPoint.NextPathPoint;
        _curPathPoint.HadCustomer = true;
    }

    /// <summary>
    /// Stops and passes _centerPos, not the customer's own position, to the guide callback.
    /// </summary>
    private void ArriveGuidePoint()
    {
        _moving = false;
        PlayCustomerAnim(ECUSTOMERANIMTYPE.PushIdle);
        if (_arriveGuideCallback != null)
        {
            _arriveGuideCallback(_centerPos.position);
        }
    }

    /// <summary>
    /// ai移动开始
    /// </summary>
    /// <param name="firstPoint"></param>
    public void AIMoveBegin(AIPathPoint firstPoint)
    {
        // Same first leg as the guided start, but on arrival GetBarrowAndBeginMove hands over to
        // the MoveToNextPoint loop, which continues until StopAIWalk or ShoppingFinish cancels it.
        DotweenMove(firstPoint.transform.position, GetBarrowAndBeginMove, firstPoint.LocalScale);
        _moving = true;
        _curPathPoint = firstPoint;
        _curPathPoint.HadCustomer = true;
        PlayCustomerAnim(ECUSTOMERANIMTYPE.Walk);
    }

    private void GetBarrowAndBeginMove()
    {
        if (_barrow != null)
        {
            _hadBarrow = true;
            _barrow.Show();
        }
        PlayCustomerAnim(ECUSTOMERANIMTYPE.Push);
        MoveToNextPoint();
    }

    /// <summary>
    /// Parents the barrow under _barrowPos with a reset local transform, chooses handle height from
    /// character data looked up by Name (so Init must run first), and keeps it hidden with
    /// colliders off until the AI shows it or StopAIWalk enables colliders.
    /// </summary>
    public void SetBarrow(BarrowGameObj barrow)
    {
        barrow.transform.SetParent(_barrowPos);
        barrow.transform.ResetLocal();
        if (XmlManager.Instance.CharData.GetCharacterData(Name).IsHandleHigh)
        {
            barrow.SetHandleHigh();
        }
        else
        {
            barrow.SetHandleLow();
        }
        _barrow = new Barrow(barrow);
        _barrow.Hide();
        _barrow.OpenOrCloseColliders(false);
        // Renderers are collected after parenting so SetMeshActive also covers the barrow's
        // renderers.
        _render = GetComponentsInChildren<Renderer>(true);
    }

    /// <summary>
    /// 这里判断下一个跳转的点是路径点 还是货架点
    /// </summary>
    private void MoveToNextPoint()
    {
        // Integer Random.Range excludes the upper bound, giving 0, 1 or 2, so there is a
        // one-in-three chance to try the shelf point. The shelf must exist, be unlocked and be
        // unoccupied; otherwise the path step below runs.
        if (Random.Range(0, 3) < 1)
        {
            if (!_moving)
            {
                _moving = true;
                PlayCustomerAnim(ECUSTOMERANIMTYPE.Push);
            }
            AIShelvesPoint aiShelvesPoint = _curPathPoint.AIShelvesPoint;
            if (aiShelvesPoint != null && !aiShelvesPoint.HadCustomer && aiShelvesPoint.Unlock)
            {
                DotweenMove(aiShelvesPoint.transform.position, WaitInShelves, aiShelvesPoint.LocalScale);
                aiShelvesPoint.HadCustomer = true;
                _curAIShelvesPoint = aiShelvesPoint;
                _curPathPoint.HadCustomer = false;
                return;
            }
        }
        AIPathPoint point = _curPathPoint.NextPathPoint;
        // If the next path point is missing or occupied, the customer idles and retries every 0.1
        // s through Invoke. StopAIWalk and ShoppingFinish cancel this with CancelInvoke.
        if (point != null && !point.HadCustomer)
        {
            if (!_moving)
            {
                _moving = true;
                PlayCustomerAnim(ECUSTOMERANIMTYPE.Push);
            }
            // MoveToNextPoint is its own completion callback, which keeps the AI walk going point
            // after point.
            DotweenMove(point.transform.position, MoveToNextPoint, point.LocalScale);
            _curPathPoint.HadCustomer = false;
            _curPathPoint = point;
            _curPathPoint.HadCustomer = true;
        }
        else
        {
            if (_moving)
            {
                _moving = false;
                PlayCustomerAnim(ECUSTOMERANIMTYPE.PushIdle);
            }
            Invoke("MoveToNextPoint", 0.1f);
        }
    }

    /// <summary>
    /// ai到达货架点
    /// </summary>
    private void WaitInShelves()
    {
        // Runs when the AI customer reaches a shelf point; the shelf point stays marked occupied
        // until ActiveLeaveShelves moves on.
        _moving = false;
        PlayCustomerAnim(ECUSTOMERANIMTYPE.PushIdle);
        StartCoroutine(ActiveLeaveShelves());
    }

    /// <summary>
    /// ai顾客20秒后试图重新找路
    /// </summary>
    /// <returns></returns>
    private IEnumerator ActiveLeaveShelves()
    {
        // After 0.5 s the customer stays at the shelf until _inShelvesTime reaches 20, adding
        // Time.deltaTime once per fixed-update wait. On each step it may wave, then waits for the
        // next path point to be free and for any wave to end before moving on.
        yield return new WaitForSeconds(0.5f);
        if (_curAIShelvesPoint != null)
        {
            WaitForFixedUpdate frame = new WaitForFixedUpdate();
            while (_inShelvesTime < 20)
            {
                _inShelvesTime += Time.deltaTime;
                if (_curAIShelvesPoint != null && !_pushWave && _curAIShelvesPoint.CanWave)
                {
                    // One chance in 800 per loop step, and only when the shelf allows waving and
                    // no wave is already running.
                    if (Random.Range(0, 800) < 1)
                    {
                        PlayCustomerAnim(ECUSTOMERANIMTYPE.Wave);
                        if (_canPlayRequestAudio && !_requestAudioPlay)
                        {
                            _requestAudioPlay = true;
                            // The sound name is built from the character name. It plays only while
                            // the customer is visible and no request sound is already playing.
                            GameStepBase.PlaySound("sound/customer", Name + "_request", true, RequestAudioPlayDone);
                        }
                        _pushWave = true;
                    }
                }
                yield return frame;
            }
            if (_curAIShelvesPoint != null)
            {
                AIPathPoint next = _curAIShelvesPoint.NextPathPoint;
                WaitForSeconds sec = new WaitForSeconds(0.1f);
                // Rechecks every 0.1 s until the next point exists and is free and the wave has
                // ended.
                while (next == null || next.HadCustomer || _pushWave)
                {
                    yield return sec;
                }
                // The timer is cleared only when leaving, so the next shelf stop starts its 20
                // seconds from zero.
                _inShelvesTime = 0;
                if (!_moving)
                {
                    _moving = true;
                    PlayCustomerAnim(ECUSTOMERANIMTYPE.Push);
                }
                DotweenMove(next.transform.position, MoveToNextPoint, next.LocalScale);
                _curAIShelvesPoint.HadCustomer = false;
                _curAIShelvesPoint = null;
                _curPathPoint = next;
            }
            // Marks the newly current path point as occupied.
            _curPathPoint.HadCustomer = true;
        }
        yield return null;
    }

    /// <summary>
    /// Clears the in-progress flag and unloads the clip's audio data once the request sound
    /// finishes.
    /// </summary>
    private void RequestAudioPlayDone(AudioClip clip)
    {
        _requestAudioPlay = false;
        clip.UnloadAudioData();
    }

    #region 顾客主角切换

    /// <summary>
    /// 顾客AI移动终止
    /// </summary>
    public void StopAIWalk(TurningPoint[] points)
    {
        if (_turningPoints == null)
        {
            _turningPoints = points;
        }
        if (_curPathPoint != null)
        {
            _curPathPoint.HadCustomer = false;
            _curPathPoint = null;
        }
        if (_curAIShelvesPoint != null)
        {
            _curAIShelvesPoint.HadCustomer = false;
            _curAIShelvesPoint = null;
        }
        CancelInvoke();
        StopAllCoroutines();
        _speed = 2.5f;
        _moving = false;
        PlayCustomerAnim(ECUSTOMERANIMTYPE.PushIdle);
        _faceType = ECHARACTERFACETYPE.Right;
        // DOKill stops the tween without running its completion callbacks, so no queued AI step
        // resumes.
        transform.DOKill();
        // Fixed scale because AI tweens had been changing it toward each point's LocalScale.
        transform.localScale = new Vector3(0.027f, 0.027f, 0.027f);
        _aiMove = false;
        _canRight = true;
        _canLeft = false;
        _curTurningPoint = _turningPoints[0];
        SetCollider(ECUSTOMERCOLLIDERTYPE.Small);
        _barrow.OpenOrCloseColliders(true);
    }

    #endregion 顾客主角切换

    #region 操控顾客移动

    /// <summary>
    /// 添加分组内主角可走的货架点类型
    /// </summary>
    /// <param name="type"></param>
    public void AddShelvesPointInList(ESHELVESTYPE type)
    {
        // No duplicate check; adding the same type twice needs two removes to clear it.
        _shelvesInList.Add(type);
    }

    /// <summary>
    /// 删除分组内主角可走的货架点类型
    /// </summary>
    /// <param name="type"></param>
    public void RemoveShelvesPointInList(ESHELVESTYPE type)
    {
        // The current shelf point is cleared even if the type is not in the list; only the first
        // matching entry is removed.
        _curShelvesPoint = null;
        for (int i = 0; i < _shelvesInList.Count; i++)
        {
            if (_shelvesInList[i] == type)
            {
                _shelvesInList.RemoveAt(i);
                return;
            }
        }
    }

    /// <summary>
    /// 操控顾客时鼠标点击三维场景
    /// </summary>
    /// <param name="clickPos">二维场景屏幕坐标</param>
    public void OnClick(Vector2 clickPos)
    {
        // A click interrupts a tap-to-shelf move by pausing its tween and clearing the target,
        // then starts drag control.
        if (!_canControl)
        {
            return;
        }
        if (_targetShelvesPoint != null)
        {
            transform.DOPause();
            _targetShelvesPoint = null;
        }
        _moveDrag = true;
    }

    public void OnPress(Vector2 clickPos)
    {
        if (_moveDrag)
        {
            // The screen is split at its middle. On a 1920-pixel-wide screen, x ≥ 960 tries right
            // first, so x = 960 exactly goes right when allowed and left only otherwise.
            if (clickPos.x >= Screen.width * 0.5f && _canRight)
            {
                SetDirection(ECHARACTERFACETYPE.Right);
            }
            else if (clickPos.x <= Screen.width * 0.5f && _canLeft)
            {
                SetDirection(ECHARACTERFACETYPE.Left);
            }
            else
            {
                // Pressing toward a blocked direction stops the customer; at a shelf point, Turn
                // is played before PushIdle so the pose is set.
                if (_moving)
                {
                    _moving = false;
                    if (_curShelvesPoint != null)
                    {
                        PlayCustomerAnim(ECUSTOMERANIMTYPE.Turn);
                    }
                    PlayCustomerAnim(ECUSTOMERANIMTYPE.PushIdle);
                }
                return;
            }
            if (!_moving)
            {
                _moving = true;
                PlayCustomerAnim(ECUSTOMERANIMTYPE.Push);
            }
            if (_curShelvesPoint != null)
            {
                if (_lastFaceType != _faceType)
                {
                    _lastFaceType = _faceType;
                    PlayCustomerAnim(ECUSTOMERANIMTYPE.Turn);
                }
            }
            // Moves along local forward, which SetDirection has just set to the chosen yaw, at
            // _speed units per second.
            transform.Translate(Vector3.forward * _speed * Time.deltaTime);
            MoveUpdate();
        }
    }

    /// <summary>
    /// Ends the drag. If no tap-to-shelf move is under way, the customer stops and its pose is
    /// corrected; otherwise the shelf tween keeps running.
    /// </summary>
    public void OnTouchUp()
    {
        _moveDrag = false;
        if (_canControl && _targetShelvesPoint == null)
        {
            _moving = false;
            //如果目前是拖拽避开 甚至点击移动抵达 未进入货架点的情况 需要调整到图片朝向
            PlayCustomerAnim(ECUSTOMERANIMTYPE.Turn);
            PlayCustomerAnim(ECUSTOMERANIMTYPE.PushIdle);
        }
    }

    /// <summary>
    /// 操控单人 寻找衔接点
    /// </summary>
    public void GotoLinkPoint()
    {
        if (!_canControl)
        {
            return;
        }
        if (_targetShelvesPoint != null)
        {
            transform.DOKill();
            _targetShelvesPoint = null;
        }
        if (_curTurningPoint != null)
        {
            _moving = true;
            _canControl = false;
            if (Vector3.Distance(_curTurningPoint.transform.position, transform.position) <= 0.01f)
            {
                ArriveCurrentTurningPoint();
            }
            else
            {
                DotweenMove(_curTurningPoint.transform.position, ArriveCurrentTurningPoint);
            }
            PlayCustomerAnim(ECUSTOMERANIMTYPE.Push);
        }
        BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UISupermarketNear_SetRightGuidepost, false);
        BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UISupermarketNear_SetLeftGuidepost, false);
    }

    /// <summary>
    /// ai主角抵达最近转角点
    /// </summary>
    private void ArriveCurrentTurningPoint()
    {
        // Second leg of GotoLinkPoint; the turning point needs a LinkPoint.
        DotweenMove(_curTurningPoint.LinkPoint.transform.position, ArriveLinkPointAndStop);
    }

    /// <summary>
    /// ai主角抵达寻找的衔接点
    /// </summary>
    private void ArriveLinkPointAndStop()
    {
        // Restores control and rebuilds the guidepost state from the turning point's Up, Down,
        // Left and Right flags.
        _canControl = true;
        _moving = false;
        PlayCustomerAnim(ECUSTOMERANIMTYPE.PushIdle);
        if (_curShelvesPoint != null)
        {
            if (_curShelvesPoint.ShelvesType == ESHELVESTYPE.Clothes)
            {
                PlayCustomerAnim(ECUSTOMERANIMTYPE.Turn);
            }
        }
        if (_curTurningPoint.Up)
        {
            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UISupermarketNear_ShowGuidepost, true);
        }
        else if (_curTurningPoint.Down)
        {
            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UISupermarketNear_ShowGuidepost, false);
        }
        _canLeft = _curTurningPoint.Left;
        _canRight = _curTurningPoint.Right;
        if (_canRight)
        {
            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UISupermarketNear_SetRightGuidepost, true);
        }
        if (_canLeft)
        {
            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UISupermarketNear_SetLeftGuidepost, true);
        }
    }

    /// <summary>
    /// 操控单人 朝向货架点移动
    /// </summary>
    /// <param name="point">货架点</param>
    /// <param name="arriveShelves">到达货架点之后调用</param>
    public void GotoShelvesPoint(ShelvesPoint point, Callback<ESHELVESTYPE> arriveShelves)
    {
        // Re-tapping a shelf of the same type while heading there does nothing, so the route is
        // not restarted. A new target kills the old tween, and the arrival callback is replaced.
        if (_targetShelvesPoint != null)
        {
            if (_targetShelvesPoint.ShelvesType == point.ShelvesType)
            {
                return;
            }
            transform.DOKill();
        }
        _arriveShelvesCallback = arriveShelves;
        _targetShelvesPoint = point;

        if (_moving)
        {
            transform.DOKill();
        }
        // Within 0.01 of the shelf it counts as arrived; within 0.02 on x it is already in the
        // shelf's column and goes straight there; otherwise it is routed through the nearest
        // turning point.
        if (Vector3.Distance(transform.position, point.transform.position) <= 0.01f)
        {
            ArriveShelvesPoint();
            return;
        }
        else if (Mathf.Abs(transform.position.x - point.transform.position.x) <= 0.02f)
        {
            ArriveNearPoint();
        }
        else
        {
            TurningPoint nearPoint = point.GetNearestTurningPoint(transform.position);
            TurningPoint linkPoint = nearPoint.LinkPoint;
            // If not aligned on x with either the nearest turning point or its link: on the same z
            // row, head straight for the turning point; otherwise slide along x to its column
            // first. If already aligned with one of them, go to the link point and then to the
            // turning point.
            if (Mathf.Abs(transform.position.x - nearPoint.transform.position.x) >= 0.01f && Mathf.Abs(transform.position.x - linkPoint.transform.position.x) >= 0.01f)
            {
                if (Mathf.Abs(transform.position.z - nearPoint.transform.position.z) <= 0.01f)
                {
                    ArriveNearLinkPoint();
                }
                else
                {
                    _canControl = false;
                    Vector3 targetPoint = new Vector3(nearPoint.transform.position.x, nearPoint.transform.position.y, transform.position.z);
                    DotweenMove(targetPoint, ArriveNearPoint);
                }
            }
            else
            {
                _canControl = true;
                DotweenMove(linkPoint.transform.position, ArriveNearLinkPoint);
            }
        }
        // Not reached on immediate arrival, because that case returns above with _moving already
        // cleared.
        if (!_moving)
        {
            _moving = true;
            PlayCustomerAnim(ECUSTOMERANIMTYPE.Push);
        }
    }

    #endregion 操控顾客移动

    #region 方位角相关

    /// <summary>
    /// Turns toward a world point, keeps only yaw, and sorts the yaw into four 90° sectors centred
    /// on 0, 90, 180 and 270. For example, 350° and 20° give Left, 100° gives Up, and 200° gives
    /// Right.
    /// </summary>
    private void SetDirection(Vector3 dir)
    {
        transform.LookAt(dir);
        transform.localEulerAngles = new Vector3(0, transform.localEulerAngles.y, 0);
        float y = transform.localEulerAngles.y;
        if ((y >= 315 && y < 360) || (y >= 0 && y < 45))
        {
            _faceType = ECHARACTERFACETYPE.Left;//Left
        }
        else if (y >= 45 && y < 135)
        {
            _faceType = ECHARACTERFACETYPE.Up;//Up
        }
        else if (y >= 135 && y < 225)
        {
            _faceType = ECHARACTERFACETYPE.Right;//Right
        }
        else if (y >= 225 && y < 315)
        {
            _faceType = ECHARACTERFACETYPE.Down;//Down
        }
    }

    /// <summary>
    /// The inverse of the sector mapping: each facing gets the exact yaw at its sector centre,
    /// matching the other overload.
    /// </summary>
    private void SetDirection(ECHARACTERFACETYPE type)
    {
        _faceType = type;
        switch (_faceType)
        {
            case ECHARACTERFACETYPE.Left:
                transform.localEulerAngles = Vector3.zero;
                break;

            case ECHARACTERFACETYPE.Right:
                transform.localEulerAngles = new Vector3(0, 180, 0);
                break;

            case ECHARACTERFACETYPE.Up:
                transform.localEulerAngles = new Vector3(0, 90, 0);
                break;

            case ECHARACTERFACETYPE.Down:
                transform.localEulerAngles = new Vector3(0, 270, 0);
                break;
        }
    }

    #endregion 方位角相关

    /// <summary>
    /// 操控单人 移动到货架点     抵达距离目标货架点最近衔接点
    /// </summary>
    private void ArriveNearLinkPoint()
    {
        // Recomputes the nearest turning point from the current position, locks control for the
        // straight leg to it, and hides all guideposts.
        TurningPoint nearPoint = _targetShelvesPoint.GetNearestTurningPoint(transform.position);
        _canControl = false;
        DotweenMove(nearPoint.transform.position, ArriveNearPoint);
        BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UISupermarketNear_HideGuidepost);
        BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UISupermarketNear_SetLeftGuidepost, false);
        BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UISupermarketNear_SetRightGuidepost, false);
    }

    /// <summary>
    /// 操控单人 移动到货架点  抵达目标货架点最近衔接点处 然后继续匀速直线移动至货架点
    /// </summary>
    private void ArriveNearPoint()
    {
        // Reloads the side flags from the turning point last entered by trigger. If there is none,
        // the previous flags are re-broadcast unchanged; control then returns for the final leg to
        // the shelf.
        if (_curTurningPoint != null)
        {
            _canLeft = _curTurningPoint.Left;
            _canRight = _curTurningPoint.Right;
            if (_curTurningPoint.Up)
            {
                BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UISupermarketNear_ShowGuidepost, true);
            }
            else if (_curTurningPoint.Down)
            {
                BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UISupermarketNear_ShowGuidepost, false);
            }
        }
        if (_canLeft)
        {
            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UISupermarketNear_SetLeftGuidepost, true);
        }
        if (_canRight)
        {
            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UISupermarketNear_SetRightGuidepost, true);
        }
        _canControl = true;
        DotweenMove(_targetShelvesPoint.transform.position, ArriveShelvesPoint);
    }

    /// <summary>
    /// The callback is cleared after being called, so a shelf arrival is reported once; the target
    /// is cleared last because the callback reads its type.
    /// </summary>
    private void ArriveShelvesPoint()
    {
        _moving = false;
        PlayCustomerAnim(ECUSTOMERANIMTYPE.Turn);
        PlayCustomerAnim(ECUSTOMERANIMTYPE.PushIdle);
        if (_arriveShelvesCallback != null)
        {
            _arriveShelvesCallback(_targetShelvesPoint.ShelvesType);
            _arriveShelvesCallback = null;
        }
        _targetShelvesPoint = null;
    }

    /// <summary>
    /// 操控单人 移动到收银台  抵达距离收银点最近衔接点
    /// </summary>
    public void GotoCashierPoint(Vector3 targetPoint, TurningPoint nearTurningPoint, Callback<CustomerMotion> arriveCashier)
    {
        // Three-leg route with control locked: to the link point unless already within 0.01 on x
        // of the turning point, then to the turning point, then to the cashier point. Control is
        // not given back here.
        _arriveCashierCallback = arriveCashier;
        _cashierPoint = targetPoint;
        _cashierNearPoint = nearTurningPoint.transform.position;
        _moving = true;
        _canControl = false;
        if (_canLeft)
        {
            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UISupermarketNear_SetLeftGuidepost, false);
        }
        if (_canRight)
        {
            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UISupermarketNear_SetRightGuidepost, false);
        }
        BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UISupermarketNear_HideGuidepost);
        PlayCustomerAnim(ECUSTOMERANIMTYPE.Push);
        if (Mathf.Abs(transform.position.x - nearTurningPoint.transform.position.x) <= 0.01f)
        {
            DotweenMove(nearTurningPoint.transform.position, ArriveCashierNearPoint);
        }
        else
        {
            DotweenMove(nearTurningPoint.LinkPoint.transform.position, ArriveCashierLinkPoint);
        }
    }

    private void ArriveCashierLinkPoint()
    {
        DotweenMove(_cashierNearPoint, ArriveCashierNearPoint);
    }

    private void ArriveCashierNearPoint()
    {
        DotweenMove(_cashierPoint, ArriveCashierPoint);
        // Turn is played after DotweenMove has set the facing for the final leg.
        PlayCustomerAnim(ECUSTOMERANIMTYPE.Turn);
    }

    private void ArriveCashierPoint()
    {
        Debug.Log("到达收银台");
        _moving = false;
        PlayCustomerAnim(ECUSTOMERANIMTYPE.PushIdle);
        if (_arriveCashierCallback != null)
        {
            _arriveCashierCallback(this);
        }
    }

    /// <summary>
    /// Barrow wheel motion is synced to _moving before the pose changes, so callers set _moving
    /// before calling. Each case clears the bools of competing states so only one base pose stays
    /// true.
    /// </summary>
    public void PlayCustomerAnim(ECUSTOMERANIMTYPE animType)
    {
        if (HadBarrow)
        {
            Barrow.SetMoveAnima(_moving);
        }
        switch (animType)
        {
            case ECUSTOMERANIMTYPE.Idle:
                StopTurnPushAnim();
                StopNormalPushAnim();
                _anim.SetBool("Walk", false);
                _anim.SetBool("Idle", true);
                break;
            case ECUSTOMERANIMTYPE.ShoppingDone:
                PlayShoppingDoneAnim();
                break;
            case ECUSTOMERANIMTYPE.Walk:
                _anim.SetBool("Walk", true);
                _anim.SetBool("Idle", false);
                break;
            case ECUSTOMERANIMTYPE.Push:
                StopNoBarrowAnim();
                _anim.SetBool("Push", true);
                _anim.SetBool("PushIdle", false);
                break;
            case ECUSTOMERANIMTYPE.PushIdle:
                StopNoBarrowAnim();
                _anim.SetBool("PushWave", false);
                _anim.SetBool("Push", false);
                _anim.SetBool("PushIdle", true);
                break;
            case ECUSTOMERANIMTYPE.Turn:
                StartTurnPushAnim();
                break;
            case ECUSTOMERANIMTYPE.Wave:
                _anim.SetBool("PushWave", true);
                _anim.SetBool("PushIdle", false);
                break;
        }
    }

    private void StopTurnPushAnim()
    {
        _anim.SetBool("Turn", false);
        _anim.SetBool("PushLeft", false);
        _anim.SetBool("PushRight", false);
        _anim.SetBool("PushIdleLeft", false);
        _anim.SetBool("PushIdleRight", false);
    }

    private void StopNormalPushAnim()
    {
        _anim.SetBool("Push", false);
        _anim.SetBool("PushIdle", false);
    }

    private void StopNoBarrowAnim()
    {
        _anim.SetBool("Idle", false);
        _anim.SetBool("Walk", false);
    }

    /// <summary>
    /// Right and Down share the PushLeft and PushIdleLeft poses, while Left and Up share the
    /// PushRight and PushIdleRight poses. _moving chooses the push variant over the idle one, and
    /// every branch sets all four bools so exactly one is true.
    /// </summary>
    private void StartTurnPushAnim()
    {
        if (_faceType == ECHARACTERFACETYPE.Right)
        {
            _anim.SetBool("Turn", true);
            if (_moving)
            {
                _anim.SetBool("PushRight", false);
                _anim.SetBool("PushLeft", true);
                _anim.SetBool("PushIdleLeft", false);
                _anim.SetBool("PushIdleRight", false);
            }
            else
            {
                _anim.SetBool("PushRight", false);
                _anim.SetBool("PushLeft", false);
                _anim.SetBool("PushIdleLeft", true);
                _anim.SetBool("PushIdleRight", false);
            }
        }
        else if (_faceType == ECHARACTERFACETYPE.Left)
        {
            _anim.SetBool("Turn", true);
            if (_moving)
            {
                _anim.SetBool("PushRight", true);
                _anim.SetBool("PushLeft", false);
                _anim.SetBool("PushIdleLeft", false);
                _anim.SetBool("PushIdleRight", false);
            }
            else
            {
                _anim.SetBool("PushRight", false);
                _anim.SetBool("PushLeft", false);
                _anim.SetBool("PushIdleLeft", false);
                _anim.SetBool("PushIdleRight", true);
            }
        }
        else if (_faceType == ECHARACTERFACETYPE.Up)
        {
            _anim.SetBool("Turn", true);
            if (_moving)
            {
                _anim.SetBool("PushRight", true);
                _anim.SetBool("PushLeft", false);
                _anim.SetBool("PushIdleLeft", false);
                _anim.SetBool("PushIdleRight", false);
            }
            else
            {
                _anim.SetBool("PushRight", false);
                _anim.SetBool("PushLeft", false);
                _anim.SetBool("PushIdleLeft", false);
                _anim.SetBool("PushIdleRight", true);
            }
        }
        else if (_faceType == ECHARACTERFACETYPE.Down)
        {
            _anim.SetBool("Turn", true);
            if (_moving)
            {
                _anim.SetBool("PushRight", false);
                _anim.SetBool("PushLeft", true);
                _anim.SetBool("PushIdleLeft", false);
                _anim.SetBool("PushIdleRight", false);
            }
            else
            {
                _anim.SetBool("PushRight", false);
                _anim.SetBool("PushLeft", false);
                _anim.SetBool("PushIdleLeft", true);
                _anim.SetBool("PushIdleRight", false);
            }
        }
    }

    /// <summary>
    /// Clears every push pose, sets the animator to Idle, and fires the first random celebration
    /// trigger.
    /// </summary>
    private void PlayShoppingDoneAnim()
    {
        StopTurnPushAnim();
        StopNormalPushAnim();
        _anim.SetBool("Idle", true);
        PlayRamdonShoppingDoneAnim();
    }

    private void PlayRamdonShoppingDoneAnim()
    {
        string doneAnim = _shoppingDoneAnim[Random.Range(0, _shoppingDoneAnim.Length)];
        Debug.Log("播放" + doneAnim);
        _anim.SetTrigger(doneAnim);
    }

    /// <summary>
    /// The celebration repeats one second after each one finishes, until ShoppingFinish sets the
    /// flag and cancels the pending Invoke.
    /// </summary>
    private void ShoppingDoneAnimDone()
    {
        if (_shoppingFinish)return;
        Invoke("PlayRamdonShoppingDoneAnim", 1);
    }

    /// <summary>
    /// Returns to PushIdle but keeps _pushWave set for another 0.5 s, so the shelf wait loop and a
    /// new wave do not start immediately.
    /// </summary>
    private void PushWaveDone()
    {
        PlayCustomerAnim(ECUSTOMERANIMTYPE.PushIdle);
        StartCoroutine(DelaySomeSec(0.5f, () =>
        {
            _pushWave = false;
        }));
    }

    /// <summary>
    /// Runs the callback after the given delay; StopAllCoroutines also cancels it before it fires.
    /// </summary>
    private IEnumerator DelaySomeSec(float duration, Callback cb)
    {
        yield return new WaitForSeconds(duration);
        if (cb != null)
        {
            cb();
        }
    }

    /// <summary>
    /// 购物完成
    /// </summary>
    public void ShoppingFinish()
    {
        // Stops the celebration loop, any pending Invoke retries and all coroutines; tweens are
        // not touched.
        _shoppingFinish = true;
        CancelInvoke();
        StopAllCoroutines();
    }

    /// <summary>
    /// Shows or hides the customer's renderers and the barrow's packages, and allows request sounds
    /// only while shown. Showing also clears the turn poses. Requires SetBarrow to have filled
    /// _render.
    /// </summary>
    public void SetMeshActive(bool isOn)
    {
        for (int i = 0; i < _render.Length; i++)
        {
            _render[i].enabled = isOn;
        }
        if (isOn)
        {
            StopTurnPushAnim();
        }
        if (_barrow != null)
        {
            for (int i = 0; i < _barrow.Packages.Count; i++)
            {
                if (_barrow.Packages[i] != null)
                {
                    _barrow.Packages[i].gameObject.SetActive(isOn);
                }
            }
        }
        _canPlayRequestAudio = isOn;
    }

    /// <summary>
    /// None disables both colliders; Big and Small each enable exactly one of them.
    /// </summary>
    public void SetCollider(ECUSTOMERCOLLIDERTYPE type)
    {
        switch (type)
        {
            case ECUSTOMERCOLLIDERTYPE.None:
                _colliderFar.enabled = false;
                _colliderNear.enabled = false;
                break;

            case ECUSTOMERCOLLIDERTYPE.Big:
                _colliderFar.enabled = true;
                _colliderNear.enabled = false;
                break;

            case ECUSTOMERCOLLIDERTYPE.Small:
                _colliderFar.enabled = false;
                _colliderNear.enabled = true;
                break;
        }
    }
}
