/*
 * Toggles a child object on or off as one step. It finds the child by the table's "name" path and
 * reads "value": the exact string "true" activates the child, and any other string deactivates it.
 * It then calls OnComplete at once, so the step, any waiting IEGoStep loop and the passed callback
 * all finish within the same call.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class AnimationComponent : BaseAnimationComponent {

    public override void GoStep(Hashtable table)
    {
        base.GoStep(table);
        
    }

    public override IEnumerator IEGoStep(Hashtable table)
    {
        yield return base.IEGoStep(table);
        
    }

    protected override void DoAnimation(Hashtable table)
    {
        if (table["value"] != null && table["name"] != null)
        {
            if (table["callback"] != null)
            {
                _onComplete += (Callback)table["callback"];
            }

            var n = (string)table["name"];
            var v = (string)table["value"];

            var item = transform.Find(n);
            if (item != null)
            {
                // The match is exact and case-sensitive, so "True" or "1" deactivates. A missing
                // child skips the toggle, but the step still completes.
                if (v == "true")
                {
                    item.gameObject.SetActive(true);
                }
                else
                {
                    item.gameObject.SetActive(false);
                }
            }

            OnComplete();
        }
        else
        {
            Debug.LogError("AnimationComponent 参数取不到");
        }
    }
    
}
