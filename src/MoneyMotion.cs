/*
 * Coin component that remembers its starting position and scale in Awake, so ResetPos and
 * SetBreath can restore them later.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// <para>金币动作脚本.</para>
/// </summary>
public class MoneyMotion : MonoBehaviour
{
    [SerializeField]
    private Image _hitImage;
    private Vector3 _initPos;
    private Vector3 _initScale;

    public Image HitImage
    {
        get
        {
            return _hitImage;
        }
    }
	
	/// <summary>
	/// Set to false in Awake; nothing in this class reads it.
	/// </summary>
	public bool Pay { get; set; }
	
	void Awake()
	{
	    _initPos = transform.position;
	    _initScale = transform.localScale;
		Pay = false;
	}

    public void ResetPos()
    {
        transform.position = _initPos;
    }

    /// <summary>
    /// 心跳效果
    /// </summary>
    public void SetBreath(bool isOn)
    {
        if (isOn)
        {
            // Pulses by 10% of the initial scale, half a second each way, looping until it is
            // switched off.
            transform.DOBlendableScaleBy(_initScale * 0.1f, .5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        }
        else
        {
            transform.DOKill();
            // Restores the cached scale, not unit scale, once the tweens are killed.
            transform.localScale = _initScale;
        }
    }	
}
