/*
 * Base MonoBehaviour for game steps. Init takes the main camera and resets the stage, load counter
 * and sound dictionary. Subclasses override Prepare as a coroutine that loads assets, then
 * BeginStep enables input. QuitStep releases loaded sound data, closes guide UI and cancels
 * coroutines and Invoke calls. The class also provides wait helpers, the shared sound-load
 * callback and static playback that is skipped while GameRest is in StateRest.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

public class GameStepBase : MonoBehaviour, IGameStep {
    public EGAMESTEP stepType;

    protected EGAMESTEPSTAGE _stage = EGAMESTEPSTAGE.None;
    protected Camera _gameCamera;

    /// <summary>
    /// Outstanding asset loads. Each Load call increments it, each finish callback decrements it,
    /// and Prepare loops wait for zero.
    /// </summary>
    protected int _needLoadResCount;
    /// <summary>
    /// Set true in BeginStep. Subclass OnClick handlers return early while it is false.
    /// </summary>
    protected bool _handleable;

    /// <summary>
    /// Filled by LoadAudioEffectDone, keyed by asset name.
    /// </summary>
    protected Dictionary<string, AudioClip> _audioEffectDic;

    /// <summary>
    /// Must run before Prepare, because LoadAudioEffectDone and QuitStep both use the dictionary
    /// created here.
    /// </summary>
    public virtual void Init () {
        _needLoadResCount = 0;
        _gameCamera = GameManager.Instance.MainCamera;
        _stage = EGAMESTEPSTAGE.None;
        _audioEffectDic = new Dictionary<string, AudioClip> ();
    }

    public virtual void BeginStep () {
        _handleable = true;
    }

    public virtual IEnumerator Prepare (object customPar = null) {
        yield return null;
    }

    public virtual void QuitStep () {
        // Keys are copied first so values can be set inside the loop without enumerating the
        // dictionary being changed. The keys remain with null values until the next
        // LoadAudioEffectDone clears them.
        List<string> keys = new List<string> (_audioEffectDic.Keys);
        for (int i = 0; i < keys.Count; i++) {
            _audioEffectDic[keys[i]].UnloadAudioData ();
            _audioEffectDic[keys[i]] = null;
        }
        keys.Clear ();

        GuideManager.Instance.CloseEffect ();
        GuideManager.Instance.CloseGuide ();
        GuideManager.Instance.BreakAutoShow ();
        // Stops pending WaitSomeSecond callbacks and Invoke calls such as GotoInsideStep, so they
        // do not fire after the step quits.
        StopAllCoroutines ();
        CancelInvoke ();
    }

    public virtual void ReleaseAsset () {
        // Unloads unused assets, then forces a garbage collection.
        Resources.UnloadUnusedAssets ();
        System.GC.Collect ();
    }

    public virtual void Finish () {
        Debug.Log (stepType + " Finish");
    }

    public virtual void OnClick (Vector2 clickPos) { }
    public virtual void OnPress (Vector2 clickPos) { }
    public virtual void OnTouchUp (Vector2 clickPos) { }

    protected IEnumerator WaitSomeSecond (float duration, Callback cb = null) {
        yield return new WaitForSeconds (duration);

        if (cb != null) {
            cb ();
        }
    }

    protected IEnumerator WaitOneFrame (Callback cb = null) {
        // Despite the name, it waits for the next fixed update rather than a rendered frame.
        yield return new WaitForFixedUpdate ();

        if (cb != null) {
            cb ();
        }
    }

    protected void LoadAudioEffectDone (AssetItem loadItem) {
        if (loadItem.AssetStage == EASSETSTAGE.Loaded) {
            // Cleared before refilling, so only this item's clips remain. Add throws if the name
            // list holds a duplicate.
            _audioEffectDic.Clear ();
            for (int i = 0; i < loadItem.AssetNameList.Count; i++) {
                AudioClip clip = loadItem.AssetObjectDic[loadItem.AssetNameList[i]] as AudioClip;
                _audioEffectDic.Add (loadItem.AssetNameList[i], clip);
            }

            // Decremented on both branches. On failure the dictionary keeps its previous contents.
            _needLoadResCount--;
            ResourcesManager.Instance.UnLoad (loadItem);
        } else {
            Debug.LogError ("加载音频失败");
            _needLoadResCount--;
        }
    }

    public static void PlaySound (string assertName, string soundName, bool overlay = false, Callback<AudioClip> playDone = null) {
        // While the game is in StateRest, the sound is not played and playDone is not called.
        if (GameRest.Instance.GameState == RestState.StateRest) {
            return;
        }
        AudioManager.Instance.PlaySound (assertName, soundName, overlay, playDone);
    }

    public static void PlaySound (AudioClip clip, bool overlay = false, int playTimes = 1, Callback<AudioClip> playDone = null) {
        if (GameRest.Instance.GameState == RestState.StateRest) {
            return;
        }
        AudioManager.Instance.PlaySound (clip, overlay, playTimes, playDone);
    }
}
