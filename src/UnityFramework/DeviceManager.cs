/*
 * What the game knows of the phone: its device info and its network. CheckNetworkState asks the
 * native side; a change the phone reports is broadcast with the last and the new network.
 */
using Device;

namespace UnityFramework
{
    public class DeviceManager
    {
        private static DeviceManager _instance;

        public static DeviceManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DeviceManager();
                }
                return _instance;
            }
        }

        public DeviceInfo CurrentDevice { get; private set; }
        public ENETWORKTYPE NetworkState { get; private set; }

        private DeviceManager()
        {
            string[] info = (string[])Phone.Call("GetDeviceInfo");
            CurrentDevice = new DeviceInfo { Brand = info[0], Model = info[1], OSVersion = info[2] };
            CheckNetworkState();
        }

        public ENETWORKTYPE CheckNetworkState()
        {
            NetworkState = Parse((string)Phone.Call("GetNetworkState"));
            return NetworkState;
        }

        /// <summary>
        /// Called by DeviceEventHandle when the phone reports a network change.
        /// </summary>
        public void OnNetworkStateChanged(string state)
        {
            ENETWORKTYPE last = NetworkState;
            NetworkState = Parse(state);
            BroadcastManager.Broadcast<ENETWORKTYPE, ENETWORKTYPE>((ushort)EBROADCASTEVENT_DEVICE.NetworkStageChanged, last, NetworkState);
        }

        private static ENETWORKTYPE Parse(string state)
        {
            switch (state)
            {
                case "wifi": return ENETWORKTYPE.WIFI;
                case "mobile": return ENETWORKTYPE.MOBILE;
                default: return ENETWORKTYPE.NoneNetwork;
            }
        }
    }
}
