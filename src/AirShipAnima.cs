/*
 * Moves the object endlessly from StartPos to MiddlePos at a constant speed, then on to EndPos
 * with a quartic ease-in. A second looping sequence squashes its Y scale and springs it back. Both
 * sequences are built on the first Play, and after that Stop and Play only pause and resume them.
 */
using DG.Tweening;
using UnityEngine;

public class AirShipAnima : MonoBehaviour
{
    //上升-->匀速下降-->加速下降-->回到上升
    public Transform StartPos;
    public Transform MiddlePos;
    public Transform EndPos;

    //移动动画
    private Sequence _moveAnima;
    //缩放动画
    private Sequence _scaleYAnima;

    public void Play()
    {
        if (_moveAnima == null)
        {
            InitAnimas();
        }

        _moveAnima.Play();
        _scaleYAnima.Play();
    }
    public void Stop()
    {
        _moveAnima.Pause();
        _scaleYAnima.Pause();
    }

    void InitAnimas()
    {
        // Snapping to StartPos and a 0.75 scale first gives the tweens a known origin, and 0.75 is
        // the value the Y squash returns to.
        transform.position = StartPos.position;
        transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);

        _moveAnima = DOTween.Sequence();
        _moveAnima.SetLoops(-1);
        _moveAnima.Append(transform.DOMove(MiddlePos.position, 20f).SetEase(Ease.Linear));
        _moveAnima.Append(transform.DOMove(EndPos.position, 10f).SetEase(Ease.InQuart));

        _scaleYAnima = DOTween.Sequence();
        _scaleYAnima.SetLoops(-1);
        // One squash cycle lasts 0.5 + 0.55 + 0.8 = 1.85 s: down to 0.7, an elastic return to
        // 0.75, then a pause.
        _scaleYAnima.Append(transform.DOScaleY(0.7f, 0.5f));
        _scaleYAnima.Append(transform.DOScaleY(0.75f, 0.55f).SetEase(Ease.OutElastic));
        _scaleYAnima.AppendInterval(0.8f);
    }


}
