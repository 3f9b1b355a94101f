/*
 * Reports the game's analytics events, with an optional label, to the analytics service.
 */
using Analytics;

namespace UnityFramework
{
    public class UmengHandle
    {
        private static UmengHandle _instance;

        public static UmengHandle Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new UmengHandle();
                }
                return _instance;
            }
        }

        public void Event(UmengEvent e)
        {
            Event(e, null);
        }

        public void Event(UmengEvent e, string label)
        {
            AnalyticsService.Event(e.ToString(), label);
        }
    }
}
