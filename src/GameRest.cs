/*
 * Counts play time toward a rest break and opens the Rest UI when the limit is reached. An outside
 * caller feeds seconds through TimePassed, and time only accrues in the normal state while the app
 * is focused and not paused. Init must run first: it sets the limit and subscribes to the pause,
 * focus and destroy events and to broadcasts 1021 (new limit) and 1017 (rest UI closed).
 * OnGameDestroy undoes those subscriptions. Closing the rest UI runs the one-shot RestOverCallback
 * and restarts the count with the same limit.
 */
using UnityEngine;
using UnityFramework;

public class GameRest
{
    private int _waitRestTime;
    private static GameRest _instance;

    public RestState GameState { get; private set; }

    private bool _isPause;
    private float _passedTime;

    public static GameRest Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameRest();
            }
            return _instance;
        }
    }

    public Callback TimeToRestCallback { get; set; }

    public Callback RestOverCallback { get; set; }

    public void Init()
    {
        GameState = RestState.StateNormal;
        // RestTime is multiplied by 60, so a value of 30 gives an 1800 limit; a negative result
        // turns counting off through SetWaitRestTime.
        SetWaitRestTime(ProxyPlayer.Instance.RestTime * 60);
        CoroutineManager.Instance.onApplicationPause += OnApplicationPause;
        CoroutineManager.Instance.onApplicationFocus += OnApplicationFocus;
        CoroutineManager.Instance.onDestroy += OnGameDestroy;
        BroadcastManager.AddListener<int>((ushort)EBROADCASTEVENT_UI.RestTimeChanged, SetWaitRestTime);
        BroadcastManager.AddListener((ushort)EBROADCASTEVENT_UI.UIRestPanelClosed, OnRestUICloesd);
    }

    public void OnGameDestroy()
    {
        BroadcastManager.RemoveListener<int>((ushort)EBROADCASTEVENT_UI.RestTimeChanged, SetWaitRestTime);
        BroadcastManager.RemoveListener((ushort)EBROADCASTEVENT_UI.UIRestPanelClosed, OnRestUICloesd);
        CoroutineManager.Instance.onApplicationPause -= OnApplicationPause;
        CoroutineManager.Instance.onApplicationFocus -= OnApplicationFocus;
        CoroutineManager.Instance.onDestroy -= OnGameDestroy;
    }

    /// <summary>
    /// Every new limit restarts elapsed time at zero. A negative limit sets UnCount, which
    /// TimePassed ignores, while a limit of zero makes the next counted tick trigger a rest.
    /// </summary>
    private void SetWaitRestTime(int waitTime)
    {
        _passedTime = 0;
        _waitRestTime = waitTime;

        if (_waitRestTime < 0)
        {
            GameState = RestState.UnCount;
        }
        else
        {
            GameState = RestState.StateNormal;
        }
    }

    private void TimeOnComplete()
    {
        OpenRestPop();
    }

    private void OnRestUICloesd()
    {
        if (RestOverCallback != null)
        {
            RestOverCallback();
            RestOverCallback = null;
        }
        // Reapplies the current limit, which zeroes elapsed time and returns to StateNormal, so
        // the next break cycle starts.
        SetWaitRestTime(_waitRestTime);
    }

    private void OpenRestPop()
    {
        // StateRest is set before anything else so TimePassed stops accruing, which means the
        // pop-up opens only once per cycle.
        GameState = RestState.StateRest;
        UIManager.Instance.OpenUI(EUITYPE.Rest, null);

        if (TimeToRestCallback != null)
        {
            TimeToRestCallback();
            TimeToRestCallback = null;
        }
    }

    public void TimePassed(int pSecond)
    {
        // Example: with a limit of 1800 and ticks of 1, the 1800th counted tick reaches the limit
        // and opens the rest pop-up.
        if (GameState == RestState.StateNormal && _isFocus && !_isPause)
        {
            _passedTime += pSecond;
            Debug.Log(_passedTime + "=>" + _waitRestTime);

            if (_passedTime >= _waitRestTime)
            {
                TimeOnComplete();
            }
        }
    }

    private void OnApplicationPause(bool isPauses)
    {
        _isPause = isPauses;
    }

    private bool _isFocus = true;

    private void OnApplicationFocus(bool isFocus)
    {
        _isFocus = isFocus;
    }

    private void ShowRestAsk()
    {
        OpenRestPop();
    }
}
