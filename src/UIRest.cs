/*
 * Shows a rest screen that counts down five minutes and closes itself when the time runs out.
 * While visible it hooks the per-frame update, focus and pause callbacks of the coroutine manager
 * and listens for parent-lock results. OnStop unhooks these, closes any open parent lock and
 * broadcasts that the rest panel closed. Flowers spin with looping tweens. The close button goes
 * through the parent lock, and a passed lock closes this screen.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UIRest : UIBase
{
    /// <summary>
    /// Given in minutes; OnUpdate multiplies it by 60 to compare it with seconds.
    /// </summary>
    private float RestTime = 5f;
    [SerializeField] private Text _timeText;
    [SerializeField] private RectTransform[] _flowers;
    [SerializeField] private Button _closeBtn;

    private float _passedTime;
    private float _pauseTime;

    public override void OnCreate()
    {
        base.OnCreate();
        _closeBtn.onClick.AddListener(OnCloseBtnClicked);
    }

    public override void OnVisible()
    {
        base.OnVisible();
        CoroutineManager.Instance.onUpdate += OnUpdate;
        CoroutineManager.Instance.onApplicationFocus += OnApplicationFocus;
        CoroutineManager.Instance.onApplicationPause += OnApplicationPause;
        BroadcastManager.AddListener<bool, bool>((ushort)EBROADCASTEVENT_UI.ParentLockResult, ParentLockResult);

        for (int i = 0; i < _flowers.Length; i++)
        {
            Vector3 endRotation = _flowers[i].localEulerAngles;
            endRotation += Vector3.forward * 180;
            // Each flower turns 180 degrees every 10 seconds, and incremental loops keep adding
            // from the new angle with no end.
            _flowers[i].DOLocalRotate(endRotation, 10, RotateMode.Fast).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
        }

        AudioManager.Instance.StopSound();
        GuideManager.Instance.CloseEffect();
        GuideManager.Instance.BreakAutoShow(false);
    }
    //关闭休息
    public override void OnStop()
    {
        base.OnStop();
        if (UIManager.Instance.GetLoadedUI(EUITYPE.ParentLock) != null)
        {
            UIManager.Instance.CloseUI(EUITYPE.ParentLock);
        }

        CoroutineManager.Instance.onUpdate -= OnUpdate;
        CoroutineManager.Instance.onApplicationFocus -= OnApplicationFocus;
        CoroutineManager.Instance.onApplicationPause -= OnApplicationPause;
        BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UIRestPanelClosed);
        BroadcastManager.RemoveListener<bool, bool>((ushort)EBROADCASTEVENT_UI.ParentLockResult, ParentLockResult);
    }

    public override void OnResume()
    {
        base.OnResume();
    }

    public override void OnPause()
    {
        base.OnPause();
    }

    public override void OnBackPressed()
    {
       
    }

    private void OnUpdate()
    {
        _passedTime += Time.deltaTime;
        // _passedTime counts seconds; once it passes 300 the screen closes and no text is drawn
        // that frame.
        if (_passedTime > RestTime * 60)
        {
            UIManager.Instance.CloseUI(this);
            return;
        }

        float leftTime = RestTime * 60 - _passedTime;

        // Example: 125.7 seconds left gives minute 2 and second 5, padded to 02:05. Because of
        // truncation, 00:00 shows during the last second.
        string minute = ((int)(leftTime % 3600 / 60)).ToString();
        string second = ((int)(leftTime % 60)).ToString();
        if (minute.Length < 2)
        {
            minute = "0" + minute;
        }

        if (second.Length < 2)
        {
            second = "0" + second;
        }
        
        _timeText.text = minute + ":" + second;
    }

    private void OnApplicationPause(bool isPauses)
    {
        // Time spent paused is added back on resume, so the countdown follows real time. The mark
        // is reset after each resume, so a second resume event adds only the time since the first.
        if (isPauses)
        {
            _pauseTime = Time.realtimeSinceStartup;
        }
        else
        {
            _passedTime += Time.realtimeSinceStartup - _pauseTime;
            _pauseTime = Time.realtimeSinceStartup;
        }
    }
    
    private void OnApplicationFocus(bool isFocus)
    {
        // Losing and regaining focus follows the same rule as pausing.
        if (!isFocus)
        {
            _pauseTime = Time.realtimeSinceStartup;
        }
        else
        {
            _passedTime += Time.realtimeSinceStartup - _pauseTime;
            _pauseTime = Time.realtimeSinceStartup;
        }
    }

    private void OnCloseBtnClicked()
    {
        var ui = UIManager.Instance.GetLoadedUI(EUITYPE.ParentLock) as UIParentLock;
        // A lock that is already loaded is brought to the front instead of opening a second one.
        if (ui != null)
        {
            ui.transform.SetAsLastSibling();
        }
        else
        {
            UIManager.Instance.OpenUI(EUITYPE.ParentLock);
        }
    }

    private void ParentLockResult(bool boo, bool isError)
    {
        UIManager.Instance.CloseUI(EUITYPE.ParentLock);
        // The lock panel closes in both cases; a failed check keeps the rest screen open, and a
        // passed one closes it too.
        if (boo == false)
        {
            _handelAble = true;
        }
        else
        {
            UIManager.Instance.CloseUI(this);
        }
    }
}
