/*
 * When this loading screen becomes visible, each of _goodsImages2 starts a looping breathing
 * scale. Each image's period is 0.1 s longer than the one before it, so the images drift out of
 * step. The empty back-press override means the back key cannot dismiss the screen.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UILoading : UIBase
{

    [SerializeField]
    private RectTransform[] _goodsImages;
    [SerializeField]
    private RectTransform[] _goodsImages2;
    [SerializeField]
    private RectTransform _disappearPos;

    #region 基类方法

    public override void OnVisible()
    {
        base.OnVisible();
        PlayGoodsBreathAnim();
    }

    public override void OnStop()
    {
        for (int i = 0; i < _goodsImages.Length; i++)
        {
            _goodsImages[i].DOKill();
        }
        base.OnStop();
    }

    public override void OnBackPressed()
    {
    }
    #endregion

    private IEnumerator PlayGoodsFallDownAnim()
    {
        var wfs = new WaitForSeconds(0.3f);
        for (int i = 0; i < _goodsImages.Length; i++)
        {
            _goodsImages[i].gameObject.SetActive(true);
            _goodsImages[i].DOMove(_disappearPos.position, 1f).SetEase(Ease.Linear).SetLoops(-1);
            yield return wfs;
        }
    }

    private void PlayGoodsBreathAnim()
    {
        Vector3 scale2 = new Vector3(0.15f, 0.15f, 0.15f);
        for (int i = 0; i < _goodsImages2.Length; i++)
        {
            // DOKill first stops tweens left over from an earlier showing, so a new scale tween
            // does not stack on an old one.
            _goodsImages2[i].DOKill();
            // For i = 2 a half cycle lasts 0.4 + 0.2 = 0.6 s; Yoyo adds 0.15 to each axis and then
            // takes it back off.
            _goodsImages2[i]
                .DOBlendableScaleBy(scale2, 0.4f + i * 0.1f)
                .SetEase(Ease.Linear)
                .SetLoops(-1, LoopType.Yoyo);
        }
    }
}
