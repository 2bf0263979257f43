// Stand-in for UnityWebRequest (UnityEngine.Networking): a real HTTP GET, made with HttpClient.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Requests here fail after ten seconds, unlike Unity's, whose timeout defaults to none.
        /// </summary>
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly string _uri;

        private UnityWebRequest(string uri) { _uri = uri; }

        public bool isHttpError { get; private set; }
        public bool isNetworkError { get; private set; }
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        public AsyncOperation Send() => new AsyncOperation(Fetch());

        private async Task Fetch()
        {
            try
            {
                using var response = await _client.GetAsync(_uri);
                downloadHandler.text = await response.Content.ReadAsStringAsync();
                isHttpError = !response.IsSuccessStatusCode;
                if (isHttpError) error = "HTTP " + (int)response.StatusCode;
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                isNetworkError = true;
                error = e.Message;
            }
        }

        /// <summary>
        /// Dispose is empty here; Unity's frees the request's native resources.
        /// </summary>
        public void Dispose() { }
    }

    public class DownloadHandler
    {
        public string text { get; internal set; }
    }
}
