/*
 * Game step for the outdoor scene. Prepare loads the scene prefab and the background music through
 * ResourcesManager, then yields until the shared _needLoadResCount reaches zero. BeginStep shows
 * the scene, starts the music and subscribes to broadcast events. On first entry it plays a
 * welcome camera animation; later entries jump the camera to the far anchor. OpenUI opens the main
 * menu and starts a voice prompt that repeats five seconds after each play ends. The supermarket
 * event plays a second camera animation and then calls Finish, which broadcasts the switch to the
 * inside step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

public class OutsideManager : GameStepBase
{
    private StepScreenArchor _outsideScene;

    private AssetItem _loadOutside;

    private AudioClip _bgm;
    private float _audioWaitTime;
    private bool _playAudio;

    private Transform _sunshine;

    /// <summary>
    /// Stays true until the first OpenUI. It chooses between the welcome animation and placing the
    /// camera directly.
    /// </summary>
    private bool _isFirstEnter = true;

    public override IEnumerator Prepare(object customPar = null)
    {
        if (_outsideScene == null)
        {
            if (_loadOutside == null)
            {
                _loadOutside = new AssetItem("gameobject/outside", new string[] { "outside" }).SetHotUpdate(true)
                .SetFinishCallBack(LoadOutsideDone);
                _needLoadResCount++;
            }
            ResourcesManager.Instance.Load(_loadOutside);
        }
        if (_bgm == null)
        {
            AssetItem loadBgm = new AssetItem("sound/bgm", new string[] { "outside" })
                .SetHotUpdate(true).SetFinishCallBack(LoadBgmDone);
            // Each counted load adds one. Every load callback subtracts one on failure too, so the
            // wait below ends even when loading fails.
            _needLoadResCount++;
            ResourcesManager.Instance.Load(loadBgm);
        }

        // Polls once per fixed update until every counted load has reported back.
        while (_needLoadResCount > 0)
        {
            yield return new WaitForFixedUpdate();
        }

        Debug.Log("OutsideManager prepare done");
        yield return null;
    }

    public override void BeginStep()
    {
        base.BeginStep();

        // A rest stops the prompt audio and the end of rest resumes it. QuitStep clears both
        // callbacks.
        GameRest.Instance.TimeToRestCallback = StopAudio;
        GameRest.Instance.RestOverCallback = ResumeAudio;

        _outsideScene.gameObject.SetActive(true);

        Debug.Log("室外背景音乐：" + _bgm.loadState);
        AudioManager.Instance.PlayMusic(_bgm);
        AudioManager.Instance.SetMusicVolume(1f);

        BroadcastManager.AddListener((ushort)EBROADCASTEVENT_GAME.ReadyToComeInSupermarket, ReadyToComeInSupermarket);
        BroadcastManager.AddListener<bool>((ushort)EBROADCASTEVENT_GAME.SetOutsideActive, SetOutsideActive);
        BroadcastManager.AddListener((ushort)EBROADCASTEVENT_GAME.StopOutsideAudio, StopAudio);
        BroadcastManager.AddListener((ushort)EBROADCASTEVENT_GAME.ResumeOutsideAudio, ResumeAudio);

        _outsideScene.gameObject.SetActive(true);
        _audioWaitTime = 0f;
        if (!_isFirstEnter)
        {
            // The FarCamera anchor's position, rotation and Camera field of view are copied to the
            // game camera, so a returning player starts at the far view with no welcome animation.
            Transform camPos = (Transform)_outsideScene.ArchorDic["FarCamera"];
            Camera cam = camPos.GetComponent<Camera>();
            _gameCamera.gameObject.transform.position = camPos.transform.position;
            _gameCamera.gameObject.transform.rotation = camPos.transform.rotation;
            _gameCamera.fieldOfView = cam.fieldOfView;
            _sunshine.gameObject.SetActive(true);
            OpenUI();
        }
        else
        {
            UIManager.Instance.CloseUI(EUITYPE.Loading);
            // The menu opens 4.3 s later, from the Invoke in PlayWelcomeAni.
            PlayWelcomeAni();
        }
    }

    public override void QuitStep()
    {
        base.QuitStep();

        // The scene is hidden 0.1 s later rather than at once.
        Invoke("DeactiveOutside", 0.1f);
        if (_bgm != null)
        {
            // The music is released and nulled, so the next Prepare loads it again. The scene
            // instance is kept and reused.
            _bgm.UnloadAudioData();
            _bgm = null;
        }

        // StopAudio also stops every coroutine on this component, which ends the repeating prompt
        // loop.
        StopAudio();
        GameRest.Instance.TimeToRestCallback = null;
        GameRest.Instance.RestOverCallback = null;

        BroadcastManager.RemoveListener((ushort)EBROADCASTEVENT_GAME.ReadyToComeInSupermarket, ReadyToComeInSupermarket);
        BroadcastManager.RemoveListener<bool>((ushort)EBROADCASTEVENT_GAME.SetOutsideActive, SetOutsideActive);
        BroadcastManager.RemoveListener((ushort)EBROADCASTEVENT_GAME.StopOutsideAudio, StopAudio);
        BroadcastManager.RemoveListener((ushort)EBROADCASTEVENT_GAME.ResumeOutsideAudio, ResumeAudio);
        Resources.UnloadUnusedAssets();
    }

    private void DeactiveOutside()
    {
        _outsideScene.gameObject.SetActive(false);
    }

    public override void Finish()
    {
        base.Finish();

        BroadcastManager.Broadcast<EGAMESTEP, object>((ushort)EBROADCASTEVENT_GAME.GoStep, EGAMESTEP.Inside, null);
    }

    private void LoadOutsideDone(AssetItem loadItem)
    {
        if (loadItem.AssetStage == EASSETSTAGE.Loaded)
        {
            // Instantiates the first asset in the list and keeps it inactive until BeginStep shows
            // it.
            GameObject outsideObj = UnityEngine.Object.Instantiate(loadItem.AssetObjectDic[loadItem.AssetNameList[0]] as GameObject);
            outsideObj.name = "Outside";
            outsideObj.transform.SetParent(transform);
            outsideObj.transform.position = Vector3.zero;
            _outsideScene = outsideObj.GetComponent<StepScreenArchor>();
            outsideObj.SetActive(false);

            ResourcesManager.Instance.UnLoad(loadItem);
            _loadOutside = null;
            _needLoadResCount--;

            // _sunshine is read only after a successful load; BeginStep and OpenUI turn it on.
            _sunshine = _outsideScene.ArchorDic["SunShine"] as Transform;
        }
        else
        {
            Debug.LogError("加载室外场景失败");
            _loadOutside = null;
            _needLoadResCount--;
        }
    }

    private void LoadBgmDone(AssetItem loadItem)
    {
        if (loadItem.AssetStage == EASSETSTAGE.Loaded)
        {
            _bgm = loadItem.AssetObjectDic[loadItem.AssetNameList[0]] as AudioClip;
            _bgm.LoadAudioData();
            // The count is not lowered here. DelayUnloadBgm lowers it once the audio data has
            // finished loading, so Prepare also waits for that.
            StartCoroutine(DelayUnloadBgm(loadItem));
        }
        else
        {
            Debug.LogError("加载室外背景音乐失败");
            _needLoadResCount--;
        }
    }

    private IEnumerator DelayUnloadBgm(AssetItem loadItem)
    {
        yield return new WaitUntil(() =>
        {
            return _bgm.loadState == AudioDataLoadState.Loaded;
        });
        _needLoadResCount--;
        ResourcesManager.Instance.UnLoad(loadItem);
    }

    private void PlayWelcomeAni()
    {
        _gameCamera.gameObject.GetComponent<Animation>().Play("Camera_Ani_Outside01");
        Invoke("OpenUI", 4.3f);
    }

    private void OpenUI()
    {
        if (_isFirstEnter)
        {
            _isFirstEnter = false;
        }
        UIManager.Instance.OpenUI(EUITYPE.MainMenu);
        _sunshine.gameObject.SetActive(true);
        _audioWaitTime = 0;
        _playAudio = true;
        // When the clip ends, LearningShoppingPlayDone unloads its data and starts
        // PlayLearningShoppingDelay, which plays it again. Together they form the repeating loop.
        PlaySound("sound/maoxiaoshuai", "learning_shopping", false, LearningShoppingPlayDone);
    }

    private void LearningShoppingPlayDone(AudioClip clip)
    {
        clip.UnloadAudioData();
        StartCoroutine(PlayLearningShoppingDelay());
    }

    private IEnumerator PlayLearningShoppingDelay()
    {
        WaitForFixedUpdate wffu = new WaitForFixedUpdate();
        // _audioWaitTime is not reset by StopAudio. If the loop is stopped at 3 s, ResumeAudio
        // waits only the remaining 2 s before replaying.
        while (_audioWaitTime < 5f)
        {
            _audioWaitTime += Time.deltaTime;
            yield return wffu;
        }
        _audioWaitTime = 0f;
        PlaySound("sound/maoxiaoshuai", "learning_shopping", false, LearningShoppingPlayDone);
    }

    private void SetOutsideActive(bool isOn)
    {
        // Ignores the event if it arrives before the scene has loaded.
        if (_outsideScene == null)
        {
            return;
        }
        _outsideScene.gameObject.SetActive(isOn);
    }

    private void ReadyToComeInSupermarket()
    {
        _gameCamera.gameObject.GetComponent<Animation>().Play("Camera_Ani_Outside02");
        // After 3 s, OnEnterAniDone stops the camera animation and calls Finish.
        Invoke("OnEnterAniDone", 3);
    }

    private void OnEnterAniDone()
    {
        _gameCamera.gameObject.GetComponent<Animation>().Stop();
        Finish();
    }

    private void StopAudio()
    {
        _playAudio = false;
        AudioManager.Instance.StopSound();
        StopAllCoroutines();
    }

    private void ResumeAudio()
    {
        // _playAudio is true while the loop runs. Returning here keeps a second loop from
        // starting.
        if (_playAudio)
        {
            return;
        }
        // Registers the rest callbacks again, so a later rest can stop this loop.
        GameRest.Instance.RestOverCallback = ResumeAudio;
        GameRest.Instance.TimeToRestCallback = StopAudio;
        _playAudio = true;
        StartCoroutine(PlayLearningShoppingDelay());
    }
}
