/*
 * Asks the phone for its permissions: whether one is granted, a request that answers through its
 * callback, whether the user ticked "don't ask again", and opening the phone's settings.
 */
using System.Collections;
using System.Collections.Generic;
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

    private readonly HashSet<string> _asked = new HashSet<string>();

    public bool CheckPermission(string permission)
    {
        return (bool)Phone.Call("CheckPermission", permission);
    }

    public IEnumerator RequestPermission(string permission, Callback<PermissionData> onDone)
    {
        _asked.Add(permission);
        bool granted = (bool)Phone.Call("RequestPermission", permission);
        yield return null;
        if (onDone != null)
        {
            onDone(new PermissionData { permission = permission, isget = granted });
        }
    }

    /// <summary>
    /// True when the user ticked "don't ask again": the permission was asked for, is not granted,
    /// and the phone no longer gives a reason to ask.
    /// </summary>
    public bool isPermissionNeverAsked(string permission)
    {
        return _asked.Contains(permission) && !CheckPermission(permission)
            && !(bool)Phone.Call("ShouldShowRequestPermissionRationale", permission);
    }

    public void OpenPermissionSetting()
    {
        Phone.Call("OpenPermissionSetting");
    }
}
