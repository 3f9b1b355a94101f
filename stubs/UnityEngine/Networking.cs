// Stand-in for the Unity engine's web request (not the engine itself): a plain HTTP GET made with the framework's HttpClient.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal Task _task;
        public override bool isDone { get { return _task.IsCompleted; } }
    }

    public class UnityWebRequest
    {
        /// <summary>
        /// Requests here give up after 10 seconds. Unity's web request has no timeout unless its
        /// timeout property is set.
        /// </summary>
        static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly string _uri;
        Task _task;

        UnityWebRequest(string uri) { _uri = uri; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri); }

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public string error { get; private set; }
        public bool isDone { get { return _task != null && _task.IsCompleted; } }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            _task = Fetch();
            return new UnityWebRequestAsyncOperation { _task = _task };
        }

        async Task Fetch()
        {
            try
            {
                downloadHandler.text = await _client.GetStringAsync(_uri);
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }
    }
}
