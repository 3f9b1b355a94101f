/*
 * The phone's brand, model and system version, as its native side reports them.
 */
namespace UnityFramework
{
    public class DeviceInfo
    {
        public string Brand;
        public string Model;
        public string OSVersion;
    }
}
