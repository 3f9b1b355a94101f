/*
 * Base for settings sub-panels whose Open and Close toggle activity; Open then runs the callback.
 */
using UnityEngine;

public abstract  class SettingChildPanelBase : MonoBehaviour
{

    public virtual void Open(Callback callback = null)
    {
        gameObject.SetActive(true);
        if (callback != null)
        {
            callback();
        }
    }

    public virtual void Close()
    {
        gameObject.SetActive(false);
    }
}
