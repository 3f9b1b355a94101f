/*
 * Steps are stored as serialized key/value lists and flattened into a Hashtable by ToHash. GoStep
 * either runs DoAnimation at once or, when a "delay" key is present, starts IEGoStep as a
 * coroutine. IEGoStep waits out the delay, runs DoAnimation, then polls _isAniComplete until a
 * subclass calls OnComplete. OnComplete fires the step callback once and destroys the component a
 * second later. Reverse stores a return callback, which OnReturnComplete fires in the same
 * one-shot way before destroying the component.
 */
using System.Collections;
using System.Globalization;
using UnityEngine;

//处理一个节点的动作(不做任何组合内容)
//每种动作类（位移，旋转等..)都包含 GoStep，和IEGoStep函数，
//而这两天之中的区别就在于 IEGoStep 要返回的是一个IEnumerator 这样方便写动画序列(.WaitSecond())
[System.Serializable]
public class ParamContanier
{
    public string key;
    public string value;
}


//一步动作的数据容器
[System.Serializable]
public class StepContanier
{
    public string StepKey;
    public string AnimationType;
    public System.Collections.Generic.List<ParamContanier> ParamContanierList;

    public Hashtable ToHash()
    {
        Hashtable table = new Hashtable();

        for (var i = 0; i < ParamContanierList.Count; i++)
        {
            ParamContanier contanier = ParamContanierList[i];
            // Hashtable.Add throws on a duplicate key, so two params with the same key, or a param
            // named "Type" or "StepKey", makes ToHash throw. The list must be non-null.
            table.Add(contanier.key, contanier.value);
        }
        table.Add("Type", AnimationType);
        table.Add("StepKey", StepKey);

        return table;
    }
}

public abstract class BaseAnimationComponent : MonoBehaviour
{
    protected Callback _onComplete;
    protected Callback _returnComplete;
    
    protected bool _isAniComplete;
    /// <summary>
    /// Clears callbacks and stops coroutines and pending Invokes, including a scheduled Recycle, so
    /// nothing fires on a destroyed component.
    /// </summary>
    void OnDestroy() {
        _onComplete = null;

        _returnComplete = null;
        StopAllCoroutines();
        CancelInvoke();
    }

    public virtual void GoStep(Hashtable table)
    {
        if (table != null)
        {
            if (table.ContainsKey("delay"))
            {
                StartCoroutine(IEGoStep(table));
                return;
            }
            DoAnimation(table);
        }
        else
        {
            Debug.Log("BaseAnimationComponent Hashtable should not be null!");
            Recycle();
        }
    }

    public virtual IEnumerator IEGoStep(Hashtable table)
    {
        if (table != null)
        {
            if (table.ContainsKey("delay"))
            {
                // The value is parsed with invariant culture, so "0.5" waits half a second
                // whatever the device locale; a non-numeric string throws FormatException.
                float delay = float.Parse((string)table["delay"], CultureInfo.InvariantCulture);
                yield return new WaitForSeconds(delay);
            }

            // This is reset before DoAnimation because a synchronous subclass sets it true inside
            // DoAnimation, and the loop below then exits without waiting.
            _isAniComplete = false;
            DoAnimation(table);

            while (!_isAniComplete)
            {
                yield return new WaitForFixedUpdate();
            }
        }
        else
        {
            Debug.Log("BaseAnimationComponent Hashtable should not be null!");
            Recycle();
        }

        yield return null;
    }

    protected abstract void DoAnimation(Hashtable table);

    public void OnRelease()
    {
        _onComplete = null;
        _returnComplete = null;
    }

    protected virtual void OnComplete()
    {
        _isAniComplete = true;
        if (_onComplete != null)
        {
            _onComplete();
            // The callback is cleared after firing so a later OnComplete cannot run it twice.
            _onComplete = null;
        }
        // Recycle is invoked by name after 1 second; it destroys only this component, not its
        // GameObject.
        Invoke("Recycle", 1.0f);
    }

    public virtual void Reverse(float time, Callback callback = null)
    {
        _returnComplete = callback;
    }

    protected void Recycle()
    {
        GameObject.Destroy(this);
    }

    protected void OnReturnComplete()
    {
        if (_returnComplete != null)
        {
            _returnComplete();
            _returnComplete = null;
        }
        Invoke("Recycle", 1.0f);
    }
}
