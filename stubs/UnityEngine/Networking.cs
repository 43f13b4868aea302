// Stand-in for UnityEngine.Networking's UnityWebRequest: a real HTTP GET; a coroutine that
// yields the request resumes once the answer (or the failure) is in, and result tells which.
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal Task m_Task;

        internal override bool Poll()
        {
            m_Task.Wait();
            return true;
        }
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// An HTTP error status makes GetStringAsync throw, so it ends as ConnectionError here,
        /// whereas Unity reports it as ProtocolError.
        /// </summary>
        public enum Result { InProgress, Success, ConnectionError }

        private static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
        private readonly string m_Url;

        private UnityWebRequest(string url) => m_Url = url;

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public Result result { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);

        public UnityWebRequestAsyncOperation SendWebRequest() => new UnityWebRequestAsyncOperation { m_Task = Fetch() };

        private async Task Fetch()
        {
            try
            {
                downloadHandler.text = await s_Client.GetStringAsync(m_Url).ConfigureAwait(false);
                result = Result.Success;
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is InvalidOperationException)
            {
                downloadHandler.text = "";
                result = Result.ConnectionError;
            }
        }

        public void Dispose() { }
    }
}
