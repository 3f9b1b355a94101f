/*
 * Plays a looping loading animation that shows one cat image at a time and advances to the next
 * every _duration seconds. It is driven by a CoroutineManager update callback that is subscribed
 * in OnVisible and removed in OnStop.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UIShelvesLoading : UIBase
{
    [SerializeField]
    private GameObject[] _catImages;
    [SerializeField]
    private float _duration;
    private float _curTime;
    private int _curIndex;

    public override void OnVisible()
    {
        _curIndex = 0;
        _curTime = 0f;
        // Always restarts on the first image; the array needs at least one entry.
        _catImages[0].SetActive(true);
        for(int i = 1; i < _catImages.Length; i++)
        {
            _catImages[i].SetActive(false);
        }
        base.OnVisible();
        CoroutineManager.Instance.onUpdate += OnUpdate;
    }

    public override void OnStop()
    {
        base.OnStop();
        CoroutineManager.Instance.onUpdate -= OnUpdate;
    }

    private void OnUpdate()
    {
        _curTime += Time.deltaTime;
        // With _duration 0.5 and three images, the index runs 0, 1, 2, 0 every half second.
        // Resetting to 0 drops any time overshoot.
        if(_curTime >= _duration)
        {
            _catImages[_curIndex].SetActive(false);
            _curIndex++;
            if(_curIndex >= _catImages.Length)
            {
                _curIndex = 0;
            }
            _catImages[_curIndex].SetActive(true);
            _curTime = 0f;
        }
    }

    public override void OnBackPressed()
    {
    }
}
