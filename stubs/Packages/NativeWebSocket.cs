// Stand-in for the NativeWebSocket package (not the package): a websocket client over
// System.Net.WebSockets.ClientWebSocket. Received messages are queued and handed to OnMessage by
// DispatchMessageQueue, which the app calls from Update, so they reach the main thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace NativeWebSocket
{
    public enum WebSocketState { Connecting, Open, Closing, Closed }
    /// <summary>
    /// This stub has only three close codes, and every close it reports is Normal or Abnormal; the
    /// NativeWebSocket package's enum also names the other standard close codes.
    /// </summary>
    public enum WebSocketCloseCode { Normal = 1000, Away = 1001, Abnormal = 1006 }

    public delegate void WebSocketOpenEventHandler();
    public delegate void WebSocketMessageEventHandler(byte[] data);
    public delegate void WebSocketErrorEventHandler(string errorMsg);
    public delegate void WebSocketCloseEventHandler(WebSocketCloseCode closeCode);

    public class WebSocket
    {
        readonly Uri uri;
        readonly ClientWebSocket socket = new ClientWebSocket();
        readonly ConcurrentQueue<byte[]> received = new ConcurrentQueue<byte[]>();
        readonly SemaphoreSlim sending = new SemaphoreSlim(1, 1);
        bool closing;

        public event WebSocketOpenEventHandler OnOpen;
        public event WebSocketMessageEventHandler OnMessage;
        public event WebSocketErrorEventHandler OnError;
        public event WebSocketCloseEventHandler OnClose;

        public WebSocket(string url, Dictionary<string, string> headers = null)
        {
            uri = new Uri(url);
            if (headers != null) foreach (var h in headers) socket.Options.SetRequestHeader(h.Key, h.Value);
        }

        /// <summary>
        /// The socket reports None before Connect starts, and this stub maps that to Connecting
        /// until a failure or a close sets the closing flag; the package maps None to Closed.
        /// </summary>
        public WebSocketState State => socket.State switch
        {
            System.Net.WebSockets.WebSocketState.Open => WebSocketState.Open,
            System.Net.WebSockets.WebSocketState.Connecting => WebSocketState.Connecting,
            System.Net.WebSockets.WebSocketState.None => closing ? WebSocketState.Closed : WebSocketState.Connecting,
            System.Net.WebSockets.WebSocketState.CloseSent or System.Net.WebSockets.WebSocketState.CloseReceived => WebSocketState.Closing,
            _ => WebSocketState.Closed,
        };

        /// <summary>Connects, then receives until the socket closes (the task ends with the connection).</summary>
        public async Task Connect()
        {
            try
            {
                await socket.ConnectAsync(uri, CancellationToken.None);
                OnOpen?.Invoke();
                await Receive();
            }
            catch (Exception e)
            {
                closing = true;
                OnError?.Invoke(e.Message);
                OnClose?.Invoke(WebSocketCloseCode.Abnormal);
            }
        }

        async Task Receive()
        {
            var buffer = new byte[8192];
            while (socket.State == System.Net.WebSockets.WebSocketState.Open)
            {
                using var message = new MemoryStream();
                WebSocketReceiveResult r;
                do
                {
                    r = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).ConfigureAwait(false);
                    if (r.MessageType == WebSocketMessageType.Close) break;
                    message.Write(buffer, 0, r.Count);
                } while (!r.EndOfMessage);
                if (r.MessageType == WebSocketMessageType.Close)
                {
                    if (socket.State == System.Net.WebSockets.WebSocketState.CloseReceived)
                        await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).ConfigureAwait(false);
                    break;
                }
                received.Enqueue(message.ToArray());
            }
            closing = true;
            OnClose?.Invoke(WebSocketCloseCode.Normal);
        }

        public async Task SendText(string message)
        {
            await sending.WaitAsync();
            try { await socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(message)), WebSocketMessageType.Text, true, CancellationToken.None); }
            catch (Exception e) { OnError?.Invoke(e.Message); }
            finally { sending.Release(); }
        }

        public async Task Close()
        {
            closing = true;
            if (socket.State == System.Net.WebSockets.WebSocketState.Open)
            {
                try { await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None); }
                catch (WebSocketException) { }
            }
        }

        /// <summary>Hands the queued messages to OnMessage on the calling (main) thread.</summary>
        public void DispatchMessageQueue()
        {
            while (received.TryDequeue(out byte[] data)) OnMessage?.Invoke(data);
        }
    }
}
