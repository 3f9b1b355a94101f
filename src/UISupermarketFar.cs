/*
 * HUD for the far supermarket view, with a return button and a score button that shows
 * ScoreManager's total. Return broadcasts LeaveSupermarket and disables itself until the next
 * OnVisible. The score button logs an analytics event and then plays a voice clip, guarded by
 * _playAudio so that only one plays at a time. The clip is bracketed by broadcasts sent before and
 * after it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UISupermarketFar : UIBase
{
    [SerializeField] private Button _returnBtn;
    [SerializeField] private Button _scoreBtn;
    [SerializeField] private Text _scoreTxt;
    private bool _playAudio;
    /// <summary>
    /// 系统调用-组件初始化
    /// </summary>
    public override void OnCreate()
    {
        base.OnCreate();

        _returnBtn.onClick.AddListener(OnReturnBtnClicked);
        _scoreBtn.onClick.AddListener(OnScoreBtnClicked);
    }

    public override void OnVisible()
    {
        base.OnVisible();
        // The score is read only when the view becomes visible; it is not updated live.
        _scoreTxt.text = ScoreManager.Instance.TotalScore.ToString();
        _returnBtn.interactable = true;
    }

    public override void OnBackPressed()
    {
        OnReturnBtnClicked();
    }

    private void OnReturnBtnClicked()
    {
        if (_handelAble)
        {
            // Disabling the button blocks repeated LeaveSupermarket broadcasts. OnVisible
            // re-enables it.
            _returnBtn.interactable = false;
            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_GAME.LeaveSupermarket);
        }
    }

    private void OnScoreBtnClicked()
    {
        if (!_handelAble)
        {
            return;
        }
        // The event is logged on every allowed click, even when the clip is already playing.
        UmengHandle.Instance.Event(UmengEvent.inside_heart);
        if (_playAudio)
        {
            return;
        }
        BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_GAME.InsidePlayGetHeartAudio);//隐藏分数UI
        _playAudio = true;
        GameStepBase.PlaySound("sound/maoxiaoshuai", "get_heart_way", true,GetHeartWayPlayDone);
    }

    private void GetHeartWayPlayDone(AudioClip clip)
    {
        // The clip's audio data is unloaded after playback. Clearing the flag lets the next click
        // play the clip again.
        clip.UnloadAudioData();
        _playAudio = false;
        BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_GAME.InsidePlayGetHeartAudioDone);//准备下次显示分数UI
    }
}
