/*
 * Holds groups of stain sprites and fades them as the rag passes over, one group at a time.
 * DoClean finds the first group whose box contains the rag point. It lowers each of that group's
 * sprite alphas by one step, unless the group is still fading, and kills the tweens on every other
 * group. A stain counts as clean once its alpha is at most CleanedValue, and GetUncleanedPos
 * returns the first stain still above that.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class ToyBlotContainer : MonoBehaviour
{
    [SerializeField]
    private ToyBlots[] _allBlots;

    public float FadeValue = 0.2f;

    public float FadeTime = 0.3f;

    public float CleanedValue = 0.25f;

    private Coroutine _fadeOverCor;

    public void DoClean(Vector3 ragPos)
    {
        //偏移抹布模型坐标
        ragPos += new Vector3(0.5f, 0, 0);
        bool findOne = false;
        for (int i = 0; i < _allBlots.Length; i++)
        {
            var blots = _allBlots[i];
            //找到一组脏污
            if (!findOne)
            {
                //找到与抹布位置相交的脏污组
                if (blots.Range.bounds.Contains(ragPos))
                {
                    findOne = true;
                    if (!blots.IsFading)
                    {
                        for (int j = 0; j < _allBlots[i].Blots.Length; j++)
                        {
                            var blot = _allBlots[i].Blots[j];
                            //相交倒数第二次的时候，过低达不到清理的效果
                            float val = blot.color.a - FadeValue > 0.2f ? blot.color.a - FadeValue : 0;
                            Color targetColor = new Color(blot.color.r, blot.color.g, blot.color.b, val);
                            blot.DOColor(targetColor, FadeTime);
                        }
                        //渐变结束后重置IsFading
                        if (_fadeOverCor != null)
                        {
                            StopCoroutine(_fadeOverCor);
                        }
                        // Only one reset coroutine is tracked, so starting a new one stops the
                        // last. IsFading blocks another step for this group until FadeTime has
                        // passed.
                        _fadeOverCor = StartCoroutine(SingleFadeOver(FadeTime, blots));
                        blots.IsFading = true;
                    }
                }
                else
                {
                    // Groups not under the rag, before or after the match, have their tweens
                    // killed, so their alpha stays wherever it stopped.
                    StopFade(_allBlots[i].Blots);
                    blots.IsFading = false;
                }
            }
            else
            {
                StopFade(_allBlots[i].Blots);
                blots.IsFading = false;
            }
        }
        if (!findOne)
        {
            if (_fadeOverCor != null)
            {
                StopCoroutine(_fadeOverCor);
            }
        }
    }

    private IEnumerator SingleFadeOver(float time, ToyBlots blots)
    {
        yield return new WaitForSeconds(time);
        blots.IsFading = false;
    }

    private void StopFade(SpriteRenderer[] blots)
    {
        for (int i = 0; i < blots.Length; i++)
        {
            blots[i].DOKill();
        }
    }

    public void StopClean()
    {
        for (int i = 0; i < _allBlots.Length; i++)
        {
            StopFade(_allBlots[i].Blots);
            _allBlots[i].IsFading = false;
        }
    }

    public bool IsAllClean()
    {
        // Any stain above CleanedValue makes the result false. With no groups or no sprites the
        // result stays true.
        bool isClean = true;
        for (int i = 0; i < _allBlots.Length; i++)
        {
            for (int j = 0; j < _allBlots[i].Blots.Length; j++)
            {
                //判定脏污是否已清理完
                if (_allBlots[i].Blots[j].color.a > CleanedValue)
                {
                    isClean = false;
                    break;
                }
            }
        }
        return isClean;
    }

    public Vector3 GetUncleanedPos()
    {
        for (int i = 0; i < _allBlots.Length; i++)
        {
            for (int j = 0; j < _allBlots[i].Blots.Length; j++)
            {
                if (_allBlots[i].Blots[j].color.a > CleanedValue)
                {
                    return _allBlots[i].Blots[j].transform.position;
                }
            }
        }
        //没有剩余污点直接返回blotcontainer自身位置
        return transform.position;
    }
}

/// <summary>
/// One stain group: its sprites fade together while the rag point is inside Range, and IsFading is
/// set during each fade step.
/// </summary>
[System.Serializable]
public class ToyBlots
{
    public SpriteRenderer[] Blots;

    public BoxCollider Range;

    private bool _isFading = false;

    public bool IsFading
    {
        get { return _isFading; }
        set { _isFading = value; }
    }
}
