/*
 * Makes HTTP requests: HttpStrAction builds a text request and HttpLoadFileAction a file download,
 * and HttpAction runs one. Its callback runs on the game's frame once the request is over, done or
 * failed, unless it was closed.
 */
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;

namespace UnityFramework
{
    public class NetworkManager
    {
        private static NetworkManager _instance;

        public static NetworkManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new NetworkManager();
                }
                return _instance;
            }
        }

        public static HttpHandle HttpStrAction(string url, Callback<HttpHandle> onDone)
        {
            return new HttpHandle(url, onDone);
        }

        public static HttpHandle HttpLoadFileAction(string url, string saveDir, string fileName, bool isBreakpoint, Callback<HttpHandle> onDone = null)
        {
            return new HttpHandle(url, onDone, saveDir, fileName);
        }

        public void HttpAction(HttpHandle handle)
        {
            CoroutineManager.Instance.StartCoroutine(Run(handle));
        }

        private IEnumerator Run(HttpHandle handle)
        {
            Task task = handle.Run();
            while (!task.IsCompleted)
            {
                yield return null;
            }
            if (handle.State == EHTTPHANDLESTATE.ERROR)
            {
                Debug.LogError("NetworkManager: " + handle.Url + " failed: " + handle.Result);
            }
            if (handle.OnDone != null && !handle.Closed)
            {
                handle.OnDone(handle);
            }
        }
    }
}
