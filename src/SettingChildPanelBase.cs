/*
 * Base for settings sub-panels whose Open and Close only toggle activity, ignoring the callback.
 */
using UnityEngine;

public abstract  class SettingChildPanelBase : MonoBehaviour
{

    public virtual void Open(Callback callback = null)
    {
        gameObject.SetActive(true);
    }

    public virtual void Close()
    {
        gameObject.SetActive(false);
    }
}
