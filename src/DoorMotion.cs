/*
 * Slides the door to local x -3.65 over one second, then slides it back to 0 over one second after
 * a 1.5-second delay. When asked, it also plays a ding-dong sound and, once that clip's callback
 * has fired, a welcome sound unless only-ding-dong mode is on.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityFramework;

public class DoorMotion : MonoBehaviour {

    int _audioCnt;

    bool _onlyDingDong;

    public void DoAutoDoorAnim(bool playAudio)
    {
        // Killing running tweens first lets a repeated trigger restart the open-close cycle from
        // the door's current position.
        transform.DOKill();
        transform.DOLocalMoveX(-3.65f,1f).SetEase(Ease.Linear).OnComplete(CloseDoorAnim);

        if (playAudio)
        {
            // The counter is set to 2 and the ding-dong callback decrements it to 1, which
            // releases the wait loop in PlayAudio.
            _audioCnt = 2;
            StartCoroutine(PlayAudio());
        }
    }

    IEnumerator PlayAudio()
    {
        var wffu = new WaitForFixedUpdate();
        GameStepBase.PlaySound("sound/effect", "door_dingdong", true, DoorDingDongDone);

        while (_audioCnt >= 2)
        {
            yield return wffu;
        }

        if (!_onlyDingDong)
            GameStepBase.PlaySound("sound/maoxiaoshuai", "welcome", true, null);
    }

    public void SetOnlyDingDong(bool isOn)
    {
        _onlyDingDong = isOn;
    }

    private void DoorDingDongDone(AudioClip clip)
    {
        // Each finished clip's audio data is unloaded before the counter drops.
        clip.UnloadAudioData();
        _audioCnt--;
    }

    private void CloseDoorAnim()
    {
        transform.DOLocalMoveX(0, 1f).SetEase(Ease.Linear).SetDelay(1.5f);
    }

}
