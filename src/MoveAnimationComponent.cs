/*
 * Moves the object in world space to an absolute target position given as "x,y,z" over a given
 * time. The start position is recorded on each GoStep or IEGoStep, and Reverse tweens back to it.
 * Cast and parse errors are logged and still complete the step, so waiting coroutines and
 * callbacks are released.
 */
using DG.Tweening;
using System;
using System.Globalization;
using System.Collections;
using UnityEngine;

public class MoveAnimationComponent : BaseAnimationComponent
{
    Vector3 _initState;

    public override void GoStep(Hashtable table)
    {
        // Captured before base.GoStep so Reverse has a start point. When there is a delay,
        // IEGoStep captures it again when the coroutine starts, which is still before the wait.
        _initState = transform.position;
        base.GoStep(table);
    }

    public override IEnumerator IEGoStep(Hashtable table)
    {
        _initState = transform.position;
        _isAniComplete = false;

        yield return base.IEGoStep(table);
    }

    public override void Reverse(float time, Callback callback = null)
    {
        base.Reverse(time, callback);
        // The offset is worked out at call time, from the current position back to the recorded
        // start.
        transform.DOBlendableMoveBy(_initState - transform.position, time).OnComplete(OnReturnComplete);
    }

    protected override void DoAnimation(Hashtable table)
    {
        try
        {
            if (table["callback"] != null)
            {
                _onComplete += (Callback)table["callback"];
            }
            if (table["value"] != null && table["time"] != null)
            {
                string v = (string)table["value"];
                string[] paramStrs = v.Split(',');

                var vec3 = new Vector3(float.Parse(paramStrs[0], CultureInfo.InvariantCulture), float.Parse(paramStrs[1], CultureInfo.InvariantCulture), float.Parse(paramStrs[2], CultureInfo.InvariantCulture));
                var t = float.Parse((string)table["time"], CultureInfo.InvariantCulture);
                // The target is absolute but the tween is relative: from (1,0,0) with value
                // "4,2,0" it moves by (3,2,0). Blendable moves add up with other concurrent
                // blendable moves.
                transform.DOBlendableMoveBy(vec3 - transform.position, t).OnComplete(OnComplete); 
            }
            else
            {
                Debug.LogError("MoveAnimationComponent 参数取不到");
                OnComplete();
            }
        }
        catch (InvalidCastException ex)
        {
            Debug.LogError("MoveAnimationComponent 转换出错 " + ex);
            OnComplete();
        }
        catch (FormatException ex)
        {
            Debug.LogError("MoveAnimationComponent 转换出错 =>" + ex);
            OnComplete();
        }
    }
}
