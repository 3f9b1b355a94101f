/*
 * Shows the end-of-shopping screen with the total score and a heart button. A caller starts the
 * heart through HeartEnlarge, which stores two callbacks. Clicking flies the heart to a target,
 * refreshes the score and fires those callbacks. The screen also presents a newly earned medal or
 * an unlocked shelf over a mask. While visible, it hooks GameRest callbacks that lower and restore
 * the sorting order of its particle renderers.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UIShoppingDone : UIBase
{
    [SerializeField]
    private Text _scoreText;
    [SerializeField]
    private Transform _heartTargetPos;
    [SerializeField]
    private Button _heart;
    [SerializeField]
    private GameObject _heartFlyDoneEffect;
    private Callback _heartFlyDone;
    private Callback _clickHeart;
    [SerializeField]
    private GameObject _mask;
    [SerializeField]
    private Transform _medalAnchor;
    [SerializeField]
    private Transform _shevesAnchor;
    [SerializeField]
    private Transform _medalEffect;
    [SerializeField]
    private Transform _shelvesEffect;
    [SerializeField]
    private ParticleSystem[] _particles;

    public override void OnCreate()
    {
        base.OnCreate();
        // Added once at creation; interactable is reset on each OnVisible so the heart can be
        // clicked again.
        _heart.onClick.AddListener(HeartFly);
    }

    public override void OnVisible()
    {
        base.OnVisible();
        // These overwrite any GameRest callbacks already set, and OnStop clears them.
        GameRest.Instance.TimeToRestCallback = SubOrderInLayer;
        GameRest.Instance.RestOverCallback = AddOrderInLayer;
        _heart.interactable = true;
        _scoreText.text = ScoreManager.Instance.TotalScore.ToString();
    }

    public override void OnStop()
    {
        base.OnStop();
        GameRest.Instance.TimeToRestCallback = null;
        GameRest.Instance.RestOverCallback = null;
    }

    public override void OnBackPressed()
    {
    }

    //任务完成后爱心放大函数
    public void HeartEnlarge(Callback clickHeart, Callback heartFlyDone)
    {
        _heartFlyDone = heartFlyDone;
        _clickHeart = clickHeart;
        // Grows the heart to 2x over 0.5 s, then starts the endless breathing loop.
        _heart.transform.DOScale(new Vector3(2f, 2f, 1f), 0.5f).SetEase(Ease.Linear).OnComplete(HeartDoBreath);
    }

    public Vector3 GetHeartPos()
    {
        return _heart.transform.position;
    }

    private void HeartDoBreath()
    {
        // Loops forever until HeartFly pauses the heart's tweens.
        _heart.transform.DOPunchScale(new Vector3(0.3f, 0.3f, 0), 1f, 1, 1).SetLoops(-1, LoopType.Yoyo);
    }

    //点击爱心函数
    private void HeartFly()
    {
        _heart.interactable = false;
        // Stops the breathing loop and snaps back to 2x, so the flight's shrink to 1.5x always
        // starts from the same size.
        _heart.transform.DOPause();
        _heart.transform.localScale = new Vector3(2f, 2f, 1f);
        _heart.transform.DOScale(new Vector3(1.5f, 1.5f, 1f), 1.5f);
        // Moves by the offset to the target rather than to an absolute point, arriving in 1.5 s
        // alongside the scale tween.
        _heart.transform.DOBlendableMoveBy(_heartTargetPos.position - _heart.transform.position, 1.5f).SetEase(Ease.Linear).OnComplete(HeartFlyDone);
        if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickHeart))
        {
            GuideManager.Instance.CloseGuide();
            GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_ClickHeart, true);
        }
        GameStepBase.PlaySound("sound/effect", "common_click", true);
        if(_clickHeart != null)
        {
            // Fires right at click time, before the flight ends.
            _clickHeart();
        }
    }

    private void HeartFlyDone()
    {
        _scoreText.text = ScoreManager.Instance.TotalScore.ToString();
        _heart.gameObject.SetActive(false);
        _heartFlyDoneEffect.SetActive(true);
        if(_heartFlyDone != null)
        {
            _heartFlyDone();
            // Cleared so the fly-done callback runs only once per HeartEnlarge.
            _heartFlyDone = null;
        }
    }

    public void ShowNewMedal(string medalName, Callback<MedalGameObj> showMedalDone)
    {
        // An unknown medal name returns before the mask is shown.
        MedalGameObj medal = MedalCache.Instance.GetMedal(medalName);
        if(medal == null)
        {
            return;
        }

        if (!_mask.activeInHierarchy)
        {
            _mask.SetActive(true);
        }
        medal.transform.SetParent(_medalAnchor);
        medal.transform.ResetLocal();
        medal.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
        medal.EffectInUI = _medalEffect;
        // Moved to the UI layer with its effect bound to _medalEffect, then enlarged;
        // showMedalDone receives the medal.
        GameObjectTool.ChangeChildrenLayerTo(medal.gameObject, "UI");
        medal.EnlargeInUI(showMedalDone);
    }

    public void HideMask()
    {
        _medalEffect.gameObject.SetActive(false);
        _mask.gameObject.SetActive(false);
    }

    public void ShowNewShelves(ShelvesMotion shelves, Callback showShelvesEffectDone)
    {
        if (shelves == null)
        {
            return;
        }

        if (!_mask.activeInHierarchy)
        {
            _mask.SetActive(true);
        }
        shelves.transform.SetParent(_shevesAnchor);
        shelves.transform.ResetLocal();
        shelves.SetUnlockUIPos();
        shelves.gameObject.SetActive(true);
        GameObjectTool.ChangeChildrenLayerTo(shelves.gameObject, "UI");
        shelves.ShowUILock();
        shelves.ShowUnlockEffect(_shelvesEffect, showShelvesEffectDone);
    }

    public void HideNewShelves()
    {
        // Hides every shelf under the anchor without destroying it.
        for(int i = 0; i < _shevesAnchor.childCount; i++)
        {
            _shevesAnchor.GetChild(i).gameObject.SetActive(false);
        }
    }

    //在解锁货架的时候，休息按钮的遮罩会盖住解锁效果的结算图层1和图层2的sortingOrder应为2，

    //而遮罩图层应为0，而遮罩会覆盖次数结算时文字的了图层，所以要分开调整图层order
    private void SubOrderInLayer()
    {
        // Runs on GameRest's time-to-rest callback; AddOrderInLayer restores order 2 when the rest
        // ends.
        for(int i = 0; i < _particles.Length; i++)
        {
            _particles[i].GetComponent<Renderer>().sortingOrder = 0;
        }
    }

    private void AddOrderInLayer()
    {
        for (int i = 0; i < _particles.Length; i++)
        {
            _particles[i].GetComponent<Renderer>().sortingOrder = 2;
        }
    }
}
