/*
 * Scales the object's local scale to an absolute target parsed from "x,y,z" over a given time. The
 * local scale is recorded on GoStep and IEGoStep, and Reverse tweens back to it. Cast and parse
 * errors are logged and still complete the step, so callbacks and waiting coroutines move on.
 */
using DG.Tweening;
using System;
using System.Globalization;
using UnityEngine;
using System.Collections;

public class ScaleAnimationComponent : BaseAnimationComponent
{
    Vector3 _initState;
    public override void GoStep(Hashtable table)
    {
        // Local scale is captured before the step starts so Reverse can restore it exactly.
        _initState = transform.localScale;
        base.GoStep(table);
    }

    public override IEnumerator IEGoStep(Hashtable table)
    {
        _initState = transform.localScale;
        yield return base.IEGoStep(table);
    }

    public override void Reverse(float time, Callback callback = null)
    {
        base.Reverse(time, callback);
        transform.DOScale(_initState, time).OnComplete(OnReturnComplete);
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
                string val = (string)table["value"];
                string[] valStrs = val.Split(',');
                var v3 = new Vector3(float.Parse(valStrs[0], CultureInfo.InvariantCulture), float.Parse(valStrs[1], CultureInfo.InvariantCulture), float.Parse(valStrs[2], CultureInfo.InvariantCulture));
                var t = float.Parse((string)table["time"], CultureInfo.InvariantCulture);
                // The target is absolute, not a multiplier: "2,2,2" takes a scale of (1,1,1) to
                // twice its size. OnComplete fires when the tween ends.
                transform.DOScale(v3, t).OnComplete(OnComplete);
            }
            else
            {
                Debug.LogError("ScaleAnimationComponent 参数取不到");
                OnComplete();
            }
        }
        catch (InvalidCastException ex)
        {
            Debug.LogError("ScaleAnimationComponent 转换出错 => " + ex);
            OnComplete();
        }
        catch (FormatException ex)
        {
            Debug.LogError("ScaleAnimationComponent 转换出错 => " + ex);
            OnComplete();
        }
    }
}
