// Stand-in for Unity's UnityWebRequest: real HTTP through HttpClient, sent at once and finished in a later frame.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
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
            ProtocolError,
            DataProcessingError
        }

        private static readonly HttpClient Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        private static readonly TimeSpan Limit = TimeSpan.FromSeconds(10);
        private readonly List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }

        public string method { get; set; }

        public UploadHandler uploadHandler { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        public Result result { get; private set; } = Result.InProgress;

        public string error { get; private set; }

        public long responseCode { get; private set; }

        public void SetRequestHeader(string name, string value) => _headers.Add(new KeyValuePair<string, string>(name, value));

        /// <summary>
        /// Sends the request now on a worker thread; the operation is done at the start of the next frame, which waits
        /// for the answer (up to 10 s) so that the coroutine yielding it resumes that frame, never the frame it was sent in.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation(this) { isDone = false, progress = 0f };
            var cancel = new CancellationTokenSource(Limit);
            Task<HttpResponseMessage> exchange = Task.Run(() => Client.SendAsync(Build(), cancel.Token));
            EngineLoop.Context.Post(_ => Finish(operation, exchange, cancel), null);
            return operation;
        }

        private HttpRequestMessage Build()
        {
            var request = new HttpRequestMessage(new HttpMethod(method), url);
            if (uploadHandler != null)
            {
                request.Content = new ByteArrayContent(uploadHandler.data ?? Array.Empty<byte>());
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

        private void Finish(UnityWebRequestAsyncOperation operation, Task<HttpResponseMessage> exchange, CancellationTokenSource cancel)
        {
            try
            {
                if (!exchange.Wait(Limit))
                {
                    cancel.Cancel();
                    Fail("Request timeout");
                }
                else
                {
                    using HttpResponseMessage response = exchange.Result;
                    responseCode = (long)response.StatusCode;
                    byte[] answer = response.Content.ReadAsByteArrayAsync().Result;
                    if (downloadHandler != null)
                    {
                        downloadHandler.data = answer;
                    }
                    result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                    error = response.IsSuccessStatusCode ? null : "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                }
            }
            catch (AggregateException e)
            {
                Fail(e.InnerException is OperationCanceledException ? "Request timeout"
                    : e.InnerException is HttpRequestException ? "Cannot connect to destination host" : e.InnerException?.Message);
            }
            operation.progress = 1f;
            operation.isDone = true;
        }

        private void Fail(string message)
        {
            result = Result.ConnectionError;
            error = message;
        }

        public void Dispose()
        {
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; }
    }

    public class UploadHandler
    {
        public byte[] data { get; protected set; }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }

        public string text => data == null ? null : Encoding.UTF8.GetString(data);
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
    }
}
