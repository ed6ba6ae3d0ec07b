// Stand-in for Unity's UnityWebRequest: real HTTP through HttpClient, sent at once and finished in a later frame.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError
        }

        /// <summary>
        /// Every request here times out after 10 s, where a Unity request has no timeout unless its
        /// timeout is set.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly string _url, _method;
        private readonly List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();

        public UnityWebRequest(string url, string method)
        {
            _url = url;
            _method = method;
        }

        public UploadHandlerRaw uploadHandler { get; set; }

        public DownloadHandlerBuffer downloadHandler { get; set; }

        public Result result { get; private set; }

        public string error { get; private set; }

        public void SetRequestHeader(string name, string value) => _headers.Add(new KeyValuePair<string, string>(name, value));

        /// <summary>
        /// Sends the request now on a worker thread; the operation is done at the start of the next frame, which waits
        /// for the answer (up to 10 s) so that the coroutine yielding it resumes that frame, never the frame it was sent in.
        /// </summary>
        public AsyncOperation SendWebRequest()
        {
            var operation = new AsyncOperation { isDone = false, progress = 0f };
            Task<HttpResponseMessage> exchange = Task.Run(() => Client.SendAsync(Build()));
            EngineLoop.Context.Post(_ => Finish(operation, exchange), null);
            return operation;
        }

        private HttpRequestMessage Build()
        {
            var request = new HttpRequestMessage(new HttpMethod(_method), _url);
            if (uploadHandler != null)
            {
                request.Content = new ByteArrayContent(uploadHandler.data);
            }
            foreach (KeyValuePair<string, string> header in _headers)
            {
                if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                {
                    request.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            return request;
        }

        private void Finish(AsyncOperation operation, Task<HttpResponseMessage> exchange)
        {
            try
            {
                using HttpResponseMessage response = exchange.Result;
                byte[] answer = response.Content.ReadAsByteArrayAsync().Result;
                if (downloadHandler != null)
                {
                    downloadHandler.data = answer;
                }
                result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                error = response.IsSuccessStatusCode ? null : "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (AggregateException e)
            {
                result = Result.ConnectionError;
                error = e.InnerException is OperationCanceledException ? "Request timeout"
                    : e.InnerException is HttpRequestException ? "Cannot connect to destination host" : e.InnerException?.Message;
            }
            operation.progress = 1f;
            operation.isDone = true;
        }

        /// <summary>
        /// Does nothing here; in Unity, Dispose releases the request's native memory and its
        /// handlers.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class UploadHandlerRaw
    {
        internal readonly byte[] data;

        public UploadHandlerRaw(byte[] data)
        {
            this.data = data ?? Array.Empty<byte>();
        }
    }

    /// <summary>Holds the answer's bytes; text reads them as UTF-8.</summary>
    public class DownloadHandlerBuffer
    {
        internal byte[] data;

        public string text => data == null ? null : Encoding.UTF8.GetString(data);
    }
}
