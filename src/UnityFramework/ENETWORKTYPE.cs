/*
 * The phone's network: none, Wi-Fi or mobile data.
 */
namespace UnityFramework
{
    public enum ENETWORKTYPE
    {
        NoneNetwork = 0,
        WIFI,
        MOBILE,
    }
}
