// Stand-in for the Unity engine (not Unity): UnityWebRequest doing real HTTP through HttpClient. The request runs
// in the background; isDone, result and the handler's text are set on the main thread when it ends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] received = Array.Empty<byte>();
        public virtual string text => System.Text.Encoding.UTF8.GetString(received);
        public byte[] data => received;
        public bool isDone { get; internal set; }
        internal virtual void Receive(byte[] bytes) => received = bytes;
        public void Dispose() { }
    }

    public class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;
        public DownloadHandlerFile(string path) { this.path = path; }
        internal override void Receive(byte[] bytes) { Directory.CreateDirectory(Path.GetDirectoryName(path)); File.WriteAllBytes(path, bytes); }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        static readonly HttpClient client = new HttpClient();

        public string url, method;
        public DownloadHandler downloadHandler = new DownloadHandler();
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        Dictionary<string, string> form;
        public Result result { get; private set; } = Result.InProgress;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET");
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields) => new UnityWebRequest(uri, "POST") { form = formFields };

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        /// <summary>
        /// Sending the same request twice is not checked here; Unity throws an
        /// InvalidOperationException on a second SendWebRequest.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            var context = SynchronizationContext.Current;
            var message = new HttpRequestMessage(new HttpMethod(method), url);
            foreach (var h in headers) message.Headers.TryAddWithoutValidation(h.Key, h.Value);
            if (form != null) message.Content = new FormUrlEncodedContent(form);
            client.SendAsync(message).ContinueWith(t =>
            {
                byte[] body = null;
                long code = 0;
                string err = null;
                if (t.IsFaulted) err = t.Exception.GetBaseException().Message;
                else { code = (long)t.Result.StatusCode; body = t.Result.Content.ReadAsByteArrayAsync().Result; }
                void Finish(object _)
                {
                    responseCode = code;
                    if (err != null) { error = err; result = Result.ConnectionError; }
                    else if (code >= 400) { error = "HTTP/1.1 " + code; result = Result.ProtocolError; }
                    else result = Result.Success;
                    if (body != null) downloadHandler?.Receive(body);
                    if (downloadHandler != null) downloadHandler.isDone = true;
                    isDone = true;
                    op.Complete();
                }
                // When no SynchronizationContext was captured at send time, Finish runs on a
                // thread-pool thread, so isDone and result change off the main thread, unlike
                // Unity.
                if (context != null) context.Post(Finish, null); else Finish(null);
            });
            return op;
        }

        /// <summary>
        /// Dispose does nothing here, while Unity's Dispose releases the request's native
        /// resources.
        /// </summary>
        public void Dispose() { }
    }

}
