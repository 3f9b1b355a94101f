/*
 * Rotates the object to absolute Euler angles parsed from "x,y,z" over a given time. The start
 * angles are recorded on GoStep and IEGoStep, and the forward tween is kept. Reverse kills that
 * tween, so its OnComplete never fires, and then rotates back to the start angles. Cast and parse
 * errors are logged and still complete the step.
 */
using DG.Tweening;
using System;
using System.Globalization;
using System.Collections;
using UnityEngine;

public class RotateAnimationComponent : BaseAnimationComponent
{
    /// <summary>
    /// Holds the forward tween so Reverse can stop it before rotating back; it stays null until
    /// DoAnimation succeeds.
    /// </summary>
    Tweener _tween = null;
    Vector3 _initState;
    public override void GoStep(Hashtable table)
    {
        _initState = transform.eulerAngles;
        base.GoStep(table);
    }

    public override IEnumerator IEGoStep(Hashtable table)
    {
        _initState = transform.eulerAngles;
        yield return base.IEGoStep(table);
    }

    public override void Reverse(float time, Callback callback = null)
    {
        base.Reverse(time, callback);
        if (_tween != null)
        {
            _tween.Kill();
        }
        // DORotate takes Euler angles, here the world angles captured before the step, and calls
        // OnReturnComplete at the end.
        transform.DORotate(_initState, time).OnComplete(OnReturnComplete);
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
                var euler = new Vector3(float.Parse(valStrs[0], CultureInfo.InvariantCulture), float.Parse(valStrs[1], CultureInfo.InvariantCulture), float.Parse(valStrs[2], CultureInfo.InvariantCulture));
                var t = float.Parse((string)table["time"], CultureInfo.InvariantCulture);

                // The angles are in degrees; for example, "0,90,0" gives a quarter turn about y.
                // Converting to a quaternion lets the tween take the shortest rotation path.
                var targetRot = Quaternion.Euler(euler);

                _tween = transform.DORotateQuaternion(targetRot, t).OnComplete(OnComplete);
            }
            else
            {
                Debug.LogError("RotateAnimationComponent 参数取不到");
                OnComplete();
            }
        }
        catch (InvalidCastException ex)
        {
            Debug.LogError("RotateAnimationComponent 转换出错 => " + ex);
            OnComplete();
        }
        catch (FormatException ex)
        {
            Debug.LogError("RotateAnimationComponent 转换出错 => " + ex);
            OnComplete();
        }
    }
}
