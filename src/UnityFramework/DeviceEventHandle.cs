/*
 * The bridge to the phone's native side. CallFunction calls a native function by name; the native
 * side answers later by messages to this object (named DeviceEventHandle), which are broadcast on:
 * the avatar picked, the web view closed, the device uuid and a network change.
 */
using Device;

namespace UnityFramework
{
    public class DeviceEventHandle : MonoSingleton<DeviceEventHandle>
    {
        public void CallFunction(string function, params object[] args)
        {
            Phone.Call(function, args);
        }

        public T CallFunction<T>(string function, params object[] args)
        {
            object result = Phone.Call(function, args);
            return result is T value ? value : default(T);
        }

        public bool IsInstalledPackage(string packageName)
        {
            return CallFunction<bool>("IsInstalledPackage", packageName);
        }

        public void OnAvaterCallBack(string result)
        {
            BroadcastManager.Broadcast<string>((ushort)EBROADCASTEVENT_DEVICE.AvatarCallback, result);
        }

        public void OnWebViewClosed(string unused)
        {
            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_DEVICE.WebViewClosed);
        }

        public void OnDeviceUuid(string uuid)
        {
            BroadcastManager.Broadcast<string>((ushort)EBROADCASTEVENT_DEVICE.DeviceUuid, uuid);
        }

        public void OnNetworkStateChanged(string state)
        {
            DeviceManager.Instance.OnNetworkStateChanged(state);
        }
    }
}
