/*
 * Names of the phone's native functions, for the calls that name them by constant.
 */
namespace UnityFramework
{
    public static class DeviceMessage
    {
        public const string ShowWebView = "ShowWebView";
        public const string JumpToOtherPackage = "JumpToOtherPackage";
    }
}
