/*
 * One HTTP request: a text request whose body lands in Result, or a file download into a folder
 * under FileName that counts its TotalLength and ReadLength. Close stops it, and a closed handle
 * reports nothing.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityFramework
{
    public class HttpHandle
    {
        /// <summary>
        /// One client is shared by every handle, so its 15-second timeout holds for all of them; a
        /// timeout ends the request with an exception, which the catch blocks below turn into
        /// ERROR.
        /// </summary>
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
        /// <summary>
        /// Each handle has its own source, so Close cancels only this request, and Closed stays
        /// true from then on.
        /// </summary>
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();

        public string Url { get; private set; }
        public string SaveDir { get; private set; }
        public string FileName { get; private set; }
        public Callback<HttpHandle> OnDone { get; private set; }
        public string Result { get; private set; }
        public long TotalLength { get; private set; }
        public long ReadLength { get; private set; }
        public EHTTPHANDLESTATE State { get; private set; }
        public bool Closed { get { return _cancel.IsCancellationRequested; } }

        public HttpHandle(string url, Callback<HttpHandle> onDone, string saveDir = null, string fileName = null)
        {
            Url = url;
            OnDone = onDone;
            SaveDir = saveDir;
            FileName = fileName;
        }

        /// <summary>
        /// The suffix joins with "?" when the URL has no query yet and with "&amp;" when it does,
        /// e.g. "a/b" gives "a/b?version=V" and "a/b?x=1" gives "a/b?x=1&amp;version=V".
        /// </summary>
        public static string AddVersionSuffix(string url)
        {
            return url + (url.Contains("?") ? "&" : "?") + "version=" + ConfigManager.Instance.Version;
        }

        /// <summary>
        /// State is DOING before the request starts; a null SaveDir picks the text request. Fetch
        /// and Download catch every exception, so the returned Task always completes and never
        /// faults.
        /// </summary>
        public Task Run()
        {
            State = EHTTPHANDLESTATE.DOING;
            return SaveDir == null ? Fetch() : Download();
        }

        private async Task Fetch()
        {
            try
            {
                Result = await _client.GetStringAsync(Url, _cancel.Token);
                State = EHTTPHANDLESTATE.DONE;
            }
            catch (Exception e)
            {
                // On failure Result holds the exception message, not a body, so callers must check
                // State before reading it.
                Result = e.Message;
                State = EHTTPHANDLESTATE.ERROR;
            }
        }

        private async Task Download()
        {
            try
            {
                Directory.CreateDirectory(SaveDir);
                using (HttpResponseMessage response = await _client.GetAsync(Url, HttpCompletionOption.ResponseHeadersRead, _cancel.Token))
                {
                    // A non-success status throws here, before any file is created.
                    response.EnsureSuccessStatusCode();
                    // TotalLength stays 0 when the server sends no Content-Length, so a progress
                    // ratio cannot be computed from it then.
                    TotalLength = response.Content.Headers.ContentLength ?? 0;
                    using (Stream source = await response.Content.ReadAsStreamAsync(_cancel.Token))
                    using (FileStream target = File.Create(Path.Combine(SaveDir, FileName)))
                    {
                        byte[] buffer = new byte[8192];
                        int read;
                        while ((read = await source.ReadAsync(buffer, 0, buffer.Length, _cancel.Token)) > 0)
                        {
                            await target.WriteAsync(buffer, 0, read, _cancel.Token);
                            ReadLength += read;
                        }
                    }
                }
                State = EHTTPHANDLESTATE.DONE;
            }
            catch (Exception e)
            {
                Result = e.Message;
                State = EHTTPHANDLESTATE.ERROR;
            }
        }

        public void Close()
        {
            // Cancelling makes the pending await throw, so State becomes ERROR; NetworkManager
            // then skips OnDone because Closed is true.
            _cancel.Cancel();
        }
    }
}
