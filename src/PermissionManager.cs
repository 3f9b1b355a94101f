/*
 * Asks the phone for its permissions: whether one is granted, a request that answers through its
 * callback, whether the user ticked "don't ask again", and opening the phone's settings.
 */
using System.Collections;
using Device;

public class PermissionManager
{
    private static PermissionManager _instance;

    public static PermissionManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PermissionManager();
            }
            return _instance;
        }
    }

    public bool CheckPermission(string permission)
    {
        return (bool)Phone.Call("CheckPermission", permission);
    }

    public IEnumerator RequestPermission(string permission, Callback<PermissionData> onDone)
    {
        bool granted = (bool)Phone.Call("RequestPermission", permission);
        yield return null;
        if (onDone != null)
        {
            onDone(new PermissionData { permission = permission, isget = granted });
        }
    }

    /// <summary>
    /// Answers as the phone's "should show request rationale" does: true while the app may still ask.
    /// </summary>
    public bool isPermissionNeverAsked(string permission)
    {
        return (bool)Phone.Call("ShouldShowRequestPermissionRationale", permission);
    }

    public void OpenPermissionSetting()
    {
        Phone.Call("OpenPermissionSetting");
    }
}
