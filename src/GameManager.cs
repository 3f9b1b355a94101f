/*
 * The scene's start object. Awake makes what the scene holds: the main camera (with its camera
 * animation), the UI root, the coroutine runner, the device bridge that the phone's messages
 * reach, the share tool and one object per game step.
 * Start runs the boot: Loading, the proxies and the content fetch, the permission tip when a
 * must-have permission is missing, privacy consent, the start ad, the version check, the data
 * tables, score, guide and rest timer, each step's Init, the caches, and then the Outside step.
 * It switches steps on broadcast 2002 (QuitStep of the current step, Prepare of the next with its
 * parameter, then BeginStep), hands touches to the current step, and ticks the rest timer each
 * second unless _isIgnoreRestTime is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using cn.sharesdk.unity3d;
using UnityEngine;
using UnityFramework;

public class GameManager : MonoSingleton<GameManager>
{
    private static readonly string[] MustPermissions = { "android.permission.WRITE_EXTERNAL_STORAGE" };

    public bool _isIgnoreRestTime = false;

    private readonly Dictionary<EGAMESTEP, GameStepBase> _steps = new Dictionary<EGAMESTEP, GameStepBase>();
    private GameStepBase _curStep;
    private float _restTick;
    private bool _bootWaiting;

    public Camera MainCamera { get; private set; }

    private void Awake()
    {
        GameObject cameraObj = new GameObject("MainCamera");
        cameraObj.transform.SetParent(transform);
        MainCamera = cameraObj.AddComponent<Camera>();
        cameraObj.AddComponent<Animation>();

        UIManager.Instance.UICamera();
        CoroutineManager.Instance.transform.SetParent(transform);
        DeviceEventHandle.Instance.transform.SetParent(transform);
        GameObject shareObj = new GameObject("ShareTool");
        shareObj.transform.SetParent(transform);
        shareObj.AddComponent<ShareSDK>();
        shareObj.AddComponent<ShareTool>();

        // Each step's class is named after it: OutsideManager, InsideManager, FruitBuyStepManager ...
        foreach (EGAMESTEP step in Enum.GetValues(typeof(EGAMESTEP)))
        {
            if (step == EGAMESTEP.None)
            {
                continue;
            }
            string className = step + (step == EGAMESTEP.Outside || step == EGAMESTEP.Inside ? "Manager" : "StepManager");
            GameObject stepObj = new GameObject(step.ToString());
            stepObj.transform.SetParent(transform);
            GameStepBase stepBase = (GameStepBase)stepObj.AddComponent(Type.GetType(className));
            stepBase.stepType = step;
            _steps[step] = stepBase;
        }
        BroadcastManager.AddListener<EGAMESTEP, object>((ushort)EBROADCASTEVENT_GAME.GoStep, GoStep);
    }

    private void OnDestroy()
    {
        BroadcastManager.RemoveListener<EGAMESTEP, object>((ushort)EBROADCASTEVENT_GAME.GoStep, GoStep);
    }

    private void Start()
    {
        StartCoroutine(Boot());
    }

    private IEnumerator Boot()
    {
        Debug.Log("GameManager: boot");
        UIManager.Instance.OpenUI(EUITYPE.Loading);

        Debug.Log("GameManager: proxies made: " + ProxyPlayer.Instance.ProxyType + ", " + ProxyGame.Instance.ProxyType + ", " + ProxyNetData.Instance.ProxyType);
        ProxyNetData.Instance.InitNetData();

        foreach (string permission in MustPermissions)
        {
            if (!PermissionManager.Instance.CheckPermission(permission))
            {
                yield return WaitWindow(EUITYPE.PermitTip, (ui) => ((UIPermitTip)ui).SetPermitContent(MustPermissions, (granted) => Continue()));
                break;
            }
        }
        yield return new WaitUntil(() => ProxyNetData.Instance.PrivacyTryLoad);
        if (UIPrivacy.IsShowPrivacy())
        {
            yield return WaitWindow(EUITYPE.Privacy, (ui) => ((UIPrivacy)ui).CloseFunc = Continue);
        }

        yield return new WaitUntil(() => ProxyNetData.Instance.StartAdTryLoad);
        if (ProxyNetData.Instance.StartAd != null)
        {
            yield return WaitWindow(EUITYPE.StartAd, (ui) =>
            {
                ((UIStartAd)ui).OnAdFinish = Continue;
                ((UIStartAd)ui).ShowStartAd();
            });
            UIManager.Instance.CloseUI(EUITYPE.StartAd);
        }

        if (ProxyNetData.Instance.VerUpdateInited)
        {
            UIDownloadApk.EAPKUPDATESTATE state = UIDownloadApk.CheckNeedUpdate(ProxyNetData.Instance.VerUpInfo.Version, ProxyNetData.Instance.VerUpInfo.Force);
            if (state != UIDownloadApk.EAPKUPDATESTATE.none)
            {
                _bootWaiting = true;
                BroadcastManager.AddListener((ushort)EBROADCASTEVENT_UI.DownLoadApkCheckDone, Continue);
                UIDownloadApk.AskForUpdate(state);
                yield return new WaitWhile(() => _bootWaiting);
                BroadcastManager.RemoveListener((ushort)EBROADCASTEVENT_UI.DownLoadApkCheckDone, Continue);
            }
        }

        yield return StartCoroutine(XmlManager.Instance.WaitParseXml((progress) => Debug.Log("GameManager: data tables " + progress)));
        ScoreManager.Instance.Init();
        GuideManager.Instance.Init();
        GameRest.Instance.Init();
        foreach (GameStepBase step in _steps.Values)
        {
            step.Init();
        }
        Debug.Log("GameManager: steps initialised, loading the caches");

        yield return StartCoroutine(ShelvesCache.Instance.LoadResouces(XmlManager.Instance.ShelvesData.ShelvesDataList, true));
        yield return StartCoroutine(CharacterCache.Instance.LoadResouces(XmlManager.Instance.CharData.CharDataList, true));
        // Every customer can earn a medal; the shopowner, whom ScoreManager skips, earns none.
        List<CharacterData> customers = XmlManager.Instance.CharData.CharDataList.FindAll(c => !c.Name.Equals("maoxiaoshuai"));
        yield return StartCoroutine(MedalCache.Instance.LoadResouces(customers.ConvertAll(c => c.Name).ToArray(), true));
        yield return StartCoroutine(PackageCache.Instance.LoadResouces(XmlManager.Instance.PackageData.PackageDataList, true));

        GoStep(EGAMESTEP.Outside, null);
    }

    /// <summary>
    /// Opens a window, lets the caller set it up, and waits until the window calls Continue.
    /// </summary>
    private IEnumerator WaitWindow(EUITYPE type, Callback<UIBase> setUp)
    {
        _bootWaiting = true;
        Debug.Log("GameManager: waiting for " + type);
        UIManager.Instance.OpenUI(type, setUp);
        yield return new WaitWhile(() => _bootWaiting);
    }

    private void Continue()
    {
        _bootWaiting = false;
    }

    public GameStepBase GetGameStep(EGAMESTEP step)
    {
        _steps.TryGetValue(step, out GameStepBase stepBase);
        return stepBase;
    }

    /// <summary>
    /// The far view goes to a shelf's tidy step, the near view to its buy step; shoes and hats share
    /// the clothes steps, and the daily-use shelf has the Daily steps. A shelf with no step gives None.
    /// </summary>
    public static EGAMESTEP ShelvesTypeToGameStep(ESHELVESTYPE type, EINSIDETYPE insideType)
    {
        if (type == ESHELVESTYPE.Shoeshats)
        {
            type = ESHELVESTYPE.Clothes;
        }
        string stepName = (type == ESHELVESTYPE.DailyUse ? "Daily" : type.ToString()) + (insideType == EINSIDETYPE.Far ? "Tidy" : "Buy");
        return Enum.TryParse(stepName, out EGAMESTEP step) ? step : EGAMESTEP.None;
    }

    private void GoStep(EGAMESTEP step, object customPar)
    {
        StartCoroutine(SwitchStep(step, customPar));
    }

    private IEnumerator SwitchStep(EGAMESTEP step, object customPar)
    {
        GameStepBase next = GetGameStep(step);
        if (next == null)
        {
            Debug.LogError("GameManager: no step " + step);
            yield break;
        }
        if (_curStep != null)
        {
            _curStep.QuitStep();
        }
        _curStep = null;
        ProxyGame.Instance.CurrentGameStep = step;
        yield return StartCoroutine(next.Prepare(customPar));
        next.BeginStep();
        _curStep = next;
    }

    private void Update()
    {
        if (_curStep != null)
        {
            Vector2 pos = Input.mousePosition;
            if (Input.GetMouseButtonDown(0))
            {
                _curStep.OnClick(pos);
            }
            else if (Input.GetMouseButton(0))
            {
                _curStep.OnPress(pos);
            }
            if (Input.GetMouseButtonUp(0))
            {
                _curStep.OnTouchUp(pos);
            }
        }

        _restTick += Time.deltaTime;
        if (_restTick >= 1f)
        {
            _restTick -= 1f;
            if (!_isIgnoreRestTime)
            {
                GameRest.Instance.TimePassed(1);
            }
        }
    }
}
