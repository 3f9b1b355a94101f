/*
 * Runs the learning card screen. When shown, it broadcasts that outside content goes inactive,
 * pushes the current music and builds the carousel. When stopped, it releases the card meshes,
 * unloads unused assets, resumes the music and broadcasts that outside audio may resume. Back and
 * home both broadcast reactivation and close the screen.
 */
using UnityEngine; 
using UnityEngine.UI;

using UnityFramework;

/// <summary>
/// 学习卡的UI
/// </summary>
public class UILearningCard : UIBase
{
    [SerializeField]
    private Button _homeBtn;
    [SerializeField]
    private LearningCardScrollView _scrollView;

    public override void OnCreate()
    {
        base.OnCreate();
        _homeBtn.onClick.AddListener(OnHomeBtnClick);
    }

    public override void OnVisible()
    {
        base.OnVisible();
        BroadcastManager.Broadcast<bool>((ushort)EBROADCASTEVENT_GAME.SetOutsideActive, false);
        AudioManager.Instance.PushMusic();
        SpwanLearningCard();
    }

    public override void OnStop()
    {
        base.OnStop();
        _scrollView.DestroyCardMeshCache();
        Resources.UnloadUnusedAssets();
        AudioManager.Instance.PlayMusic();
        BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_GAME.ResumeOutsideAudio);
    }

    public override void OnBackPressed()
    {
        OnHomeBtnClick();
    }

    private void OnHomeBtnClick()
    {
        BroadcastManager.Broadcast<bool>((ushort)EBROADCASTEVENT_GAME.SetOutsideActive, true);
        UIManager.Instance.CloseUI(this);
    }

    /// <summary>
    /// 生成学习卡片
    /// </summary>
    private void SpwanLearningCard()
    {
        // Pages must exist before ResortPage rotates them, and meshes are spawned onto them once
        // loaded.
        _scrollView.SetItemData();
        _scrollView.ResortPage();
        _scrollView.LoadCardMesh();
    }
}
