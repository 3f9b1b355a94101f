// Plain stand-in for the phone's native side (the Android code the game reaches through its DeviceEventHandle,
// DeviceManager and PermissionManager): not a phone. It answers each call the game makes, and sends the events the game
// hears back to the named game object on the next frame, as the native side's message to the engine would.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Device
{
    public static class Phone
    {
        /// <summary>The network the phone is on: "none", "wifi" or "mobile". Change it with SetNetwork.</summary>
        public static string Network { get; private set; } = "wifi";

        /// <summary>Packages installed on the phone.</summary>
        public static readonly HashSet<string> InstalledPackages = new HashSet<string>();

        /// <summary>Permissions the user grants when asked; one absent here is refused.</summary>
        public static readonly HashSet<string> GrantedWhenAsked = new HashSet<string>();

        /// <summary>Permissions the user refused with "don't ask again": the phone gives no more reason to ask for them.</summary>
        public static readonly HashSet<string> RefusedForGood = new HashSet<string>();

        /// <summary>Permissions the user turns on in the settings page that OpenPermissionSetting shows.</summary>
        public static readonly HashSet<string> GrantedInSettings = new HashSet<string>();

        /// <summary>Permissions the phone has granted; a new phone has none.</summary>
        public static readonly HashSet<string> Granted = new HashSet<string>();

        static readonly HashSet<string> _asked = new HashSet<string>();
        static readonly string _uuid = Guid.NewGuid().ToString("N");

        public static string Clipboard { get; private set; }

        /// <summary>The page the web view shows, null while it is closed; the user (the host) closes it with CloseWebView.</summary>
        public static string WebView { get; private set; }

        /// <summary>The other app last brought to the front.</summary>
        public static string OpenedApp { get; private set; }

        /// <summary>The APK the phone was last asked to install.</summary>
        public static string InstalledApk { get; private set; }

        /// <summary>The last short message shown over the game.</summary>
        public static string Toast { get; private set; }

        public static object Call(string function, params object[] args)
        {
            Debug.Log("Phone stand-in: " + function + "(" + string.Join(", ", args) + ")");
            switch (function)
            {
                case "ShowWebView":
                    WebView = (string)args[0];
                    return null;
                case "MakeToast":
                    Toast = (string)args[0];
                    return null;
                case "InstallApk":
                    InstalledApk = (string)args[0];
                    return null;
                case "JumpToOtherPackage":
                    OpenedApp = (string)args[0];
                    return null;
                case "IsInstalledPackage":
                    return InstalledPackages.Contains((string)args[0]);
                case "CopyTextToClipboard":
                    Clipboard = (string)args[0];
                    return true;
                case "GetDeviceUuid":
                    Later("DeviceEventHandle", "OnDeviceUuid", _uuid);
                    return _uuid;
                case "GetRomType":
                    return "android";
                case "SettingAvaterFormMobile":
                    File.WriteAllBytes(Path.Combine(Application.persistentDataPath, (string)args[2]), BlankPng);
                    Later((string)args[0], (string)args[1], "eResult_Success");
                    return null;
                case "GetNetworkState":
                    return Network;
                case "GetDeviceInfo":
                    return new[] { "StandIn", "Phone", "Android 10" };
                case "CheckPermission":
                    return Granted.Contains((string)args[0]);
                case "RequestPermission":
                    _asked.Add((string)args[0]);
                    if (GrantedWhenAsked.Contains((string)args[0])) Granted.Add((string)args[0]);
                    return Granted.Contains((string)args[0]);
                case "ShouldShowRequestPermissionRationale":
                    return _asked.Contains((string)args[0]) && !Granted.Contains((string)args[0]) && !RefusedForGood.Contains((string)args[0]);
                case "OpenPermissionSetting":
                    Granted.UnionWith(GrantedInSettings);
                    return null;
                default:
                    return null;
            }
        }

        /// <summary>The host's part: the phone changes network; the game hears of it on the next frame.</summary>
        public static void SetNetwork(string state)
        {
            Network = state;
            Later("DeviceEventHandle", "OnNetworkStateChanged", state);
        }

        /// <summary>The host's part: the user closes the web view; the game hears of it on the next frame.</summary>
        public static void CloseWebView()
        {
            WebView = null;
            Later("DeviceEventHandle", "OnWebViewClosed", "");
        }

        static void Later(string objectName, string method, string arg)
        {
            Engine.Post(() =>
            {
                GameObject target = GameObject.Find(objectName);
                if (target != null) target.SendMessage(method, arg);
            });
        }

        /// <summary>A blank 1x1 picture, the avatar the stand-in's photo picker returns.</summary>
        static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg==");
    }
}
