/*
 * Switches the object's Animator, layer 0, to a named state as one step. DoAnimation remembers the
 * state it leaves, so Reverse can jump straight back. Animator.Play switches instantly rather than
 * tweening, so DoAnimation always calls OnComplete, and Reverse calls OnReturnComplete at once. A
 * missing Animator or name is logged but still completes.
 */
using System;
using System.Collections;
using Random = UnityEngine.Random;
using UnityEngine;

public class StateAnimationComponent : BaseAnimationComponent
{
    /// <summary>
    /// -1 means no state has been recorded, so Reverse skips the jump and only fires its callback.
    /// </summary>
    int _initStageNameHash = -1;

    public override void GoStep(Hashtable table)
    {
        base.GoStep(table);
    }

    public override IEnumerator IEGoStep(Hashtable table)
    {
        yield return base.IEGoStep(table);
        Animator animator = GetComponent<Animator>();
        DoAnimation(table);
        while (!_isAniComplete)
        {
            // The loop keeps waiting only while layer 0 is still in the state named by "name",
            // polling every fixed update.
            if (animator.GetCurrentAnimatorStateInfo(0).IsName((string)table["name"]))
            {
                yield return new WaitForFixedUpdate();
            }
            else
            {
                _isAniComplete = true;
            }
        }
    }

    public override void Reverse(float time, Callback callback = null)
    {
        base.Reverse(time, callback);

        if (_initStageNameHash != -1)
        {
            Animator animator = GetComponent<Animator>();
            if (animator == null)
            {
                Debug.LogError("StateGameSceneObjAnimation  Animator 组件获取不到");
            }
            else
            {
                animator.Play(_initStageNameHash);
            }
        }
        OnReturnComplete();
    }

    protected override void DoAnimation(Hashtable table)
    {
        try
        {
            if (table["callback"] != null)
            {
                _onComplete += (Callback)table["callback"];
            }
            Animator animator = GetComponent<Animator>();
            if (animator == null)
            {
                Debug.LogError("StateGameSceneObjAnimation  Animator 组件获取不到");
            }
            else if (table["name"] != null)
            {
                // Read before Play so it records the state being left, not the new one.
                _initStageNameHash = animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
                string n = (string)table["name"];
                animator.Play(n);
            }
            else
            {
                Debug.LogError("StateGameSceneObjAnimation 参数取不到");
            }
        }
        catch (InvalidCastException ex)
        {
            Debug.LogError("StateGameSceneObjAnimation 转换出错 => " + ex);
        }
        catch (FormatException ex)
        {
            Debug.LogError("StateGameSceneObjAnimation 转换出错 => " + ex);
        }
        // This runs on every path, including errors, so the step and its callback always finish.
        OnComplete();
    }
}
