// Stand-in for the Unity engine (a plain stand-in, not Unity): UnityWebRequest doing real HTTP GET
// through HttpClient; a coroutine that yields SendWebRequest waits until the answer is in.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Every request times out after ten seconds here, unlike Unity, whose default timeout of 0
        /// means no limit.
        /// </summary>
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly HttpRequestMessage _request;

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public string error { get; private set; }

        private UnityWebRequest(string uri) { _request = new HttpRequestMessage(HttpMethod.Get, uri); }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri); }

        public void SetRequestHeader(string name, string value) { _request.Headers.TryAddWithoutValidation(name, value); }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage response = await _client.SendAsync(_request);
                    downloadHandler.text = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode) error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                catch (Exception e)
                {
                    error = e.InnerException != null ? e.InnerException.Message : e.Message;
                }
                op.isDone = true;
            });
            return op;
        }

        public void Dispose() { _request.Dispose(); }
    }
}
