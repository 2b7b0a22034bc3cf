// Tests of the UniNote server replacement (stubs/Server): a harness that starts it in-process on a free loopback
// port and talks to it as the client does (HTTP POST with a bearer token, websocket envelopes {action, properties}).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace UniNote.Tests
{
    using UniNote.Server;

    sealed class ServerRun : IDisposable
    {
        /// <summary>
        /// Url asks the running app for its address, so tests work with whatever port the server
        /// was started on.
        /// </summary>
        readonly WebApplication app = ServerApp.Start(0);
        readonly HttpClient http = new();
        readonly List<Ws> sockets = new();
        public string Url => ServerApp.Address(app);

        /// <summary>
        /// Posts args form-encoded under /v1/entity/ and returns the status and body unchecked, so
        /// tests can assert refusals. A null token sends no Authorization header, and duplicate
        /// keys in args make ToDictionary throw.
        /// </summary>
        public async Task<(HttpStatusCode status, string body)> Call(string token, string path, params (string key, string value)[] args)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, Url + "/v1/entity/" + path) { Content = new FormUrlEncodedContent(args.ToDictionary(a => a.key, a => a.value)) };
            if (token != null) request.Headers.Add("Authorization", "Bearer " + token);
            var response = await http.SendAsync(request);
            return (response.StatusCode, await response.Content.ReadAsStringAsync());
        }

        /// <summary>A REST call (path under /v1/entity/) that must succeed: its body, parsed.</summary>
        public async Task<JsonNode> Rest(string token, string path, params (string key, string value)[] args)
        {
            var (status, body) = await Call(token, path, args);
            Assert.Equal(HttpStatusCode.OK, status);
            return JsonNode.Parse(body);
        }

        /// <summary>
        /// The path is appended to the root URL, not under /v1/entity/.
        /// </summary>
        public Task<HttpResponseMessage> Get(string path) => http.GetAsync(Url + path);

        public async Task<Ws> Open()
        {
            // Each socket is recorded so Dispose closes it. The websocket URL is the HTTP one with
            // its scheme swapped.
            sockets.Add(new Ws());
            await sockets[^1].Connect(Url.Replace("http://", "ws://") + "/ws");
            return sockets[^1];
        }

        public async Task<Ws> SignIn(string token, int expectedId)
        {
            var ws = await Open();
            // The server speaks first with an empty ServerReady. The token then goes as plain
            // properties, and the reply is the user id as text.
            Assert.Equal("", await ws.Next("ServerReady"));
            await ws.Send("check token", token);
            Assert.Equal(expectedId.ToString(), await ws.Next("new id"));
            return ws;
        }

        public void Dispose()
        {
            // Sockets are disposed before the server is stopped.
            sockets.ForEach(ws => ws.socket.Dispose());
            ServerApp.Stop(app);
        }
    }

    sealed class Ws
    {
        public readonly ClientWebSocket socket = new();
        readonly List<(string action, string properties)> inbox = new();
        /// <summary>
        /// Counts received messages; Next waits on it when its action is not yet in the inbox.
        /// </summary>
        readonly SemaphoreSlim arrived = new(0);

        public async Task Connect(string url)
        {
            await socket.ConnectAsync(new Uri(url), CancellationToken.None);
            _ = Task.Run(async () =>
            {
                // Frames are accumulated in text until EndOfMessage, so a message larger than the
                // 64 KiB buffer is still parsed whole.
                var buffer = new byte[1 << 16];
                var text = new StringBuilder();
                while (true)
                {
                    var r = await socket.ReceiveAsync(buffer, CancellationToken.None);
                    if (r.MessageType == WebSocketMessageType.Close) return;
                    text.Append(Encoding.UTF8.GetString(buffer, 0, r.Count));
                    if (!r.EndOfMessage) continue;
                    var o = JsonNode.Parse(text.ToString());
                    text.Clear();
                    // properties is read as a JSON string, matching Send, which wraps the payload
                    // as a string value.
                    lock (inbox) inbox.Add(((string)o["action"], (string)o["properties"]));
                    // One release per stored message wakes at most one waiting Next.
                    arrived.Release();
                }
            });
        }

        public Task Send(string action, string properties) => socket.SendAsync(Encoding.UTF8.GetBytes(
            new JsonObject { ["action"] = action, ["properties"] = properties }.ToJsonString()), WebSocketMessageType.Text, true, CancellationToken.None);

        public Task Send(string action, JsonNode properties) => Send(action, properties.ToJsonString());

        /// <summary>The properties of the next message with this action (other messages stay in the inbox).</summary>
        public async Task<string> Next(string action)
        {
            // The 10-second deadline covers the whole wait, not each wake-up.
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (true)
            {
                lock (inbox)
                {
                    // Only the first message with this action is removed; messages with other
                    // actions stay for later calls.
                    int i = inbox.FindIndex(m => m.action == action);
                    if (i >= 0) { var found = inbox[i].properties; inbox.RemoveAt(i); return found; }
                }
                var left = deadline - DateTime.UtcNow;
                // A wake-up caused by another action's message loops back and rescans with
                // whatever time is left. A TimeoutException names the action that never came.
                if (left <= TimeSpan.Zero || !await arrived.WaitAsync(left)) throw new TimeoutException("no \"" + action + "\"");
            }
        }

        public async Task<JsonNode> NextJson(string action) => JsonNode.Parse(await Next(action));

        /// <summary>The properties of a message with this action that already came, else null (the client tests poll it between frames).</summary>
        public string Take(string action)
        {
            // Unlike Next, this neither waits nor touches the semaphore.
            lock (inbox)
            {
                int i = inbox.FindIndex(m => m.action == action);
                if (i < 0) return null;
                var found = inbox[i].properties;
                inbox.RemoveAt(i);
                return found;
            }
        }

        /// <summary>A JSON string literal holding JSON (the client's DeserializeObject&lt;string&gt; then parse).</summary>
        public async Task<JsonNode> NextLiteral(string action) => JsonNode.Parse((string)await NextJson(action));

        /// <summary>Nothing with this action came (after a moment for it to arrive).</summary>
        public async Task None(string action)
        {
            // Only messages that arrive within these 300 ms can fail the check.
            await Task.Delay(300);
            lock (inbox) Assert.DoesNotContain(inbox, m => m.action == action);
        }
    }

    static class Scenario
    {
        /// <summary>Alice (1, organiser) creates a brainstorm with Bruno (2) as participant.</summary>
        public static Task<JsonNode> CreateBrainstorm(ServerRun server) => server.Rest("token-1", "brainstorms/create.php", ("name", "Ideas"),
            ("brainstormDate", "2026-03-01 09:30"), ("idBrainstormBackground", "2"), ("participant", "[{\"idMb\":2,\"idBrRl\":3}]"), ("imageID", " "));

        /// <summary>
        /// idEntity is sent as the string "1".
        /// </summary>
        public static Task Join(Ws ws, string code) => ws.Send("brainstorm joined", new JsonObject { ["code"] = code, ["idEntity"] = "1" });

        /// <summary>Both on the board: Alice first (it starts), then Bruno.</summary>
        public static async Task<(Ws alice, Ws bruno, string code)> OnBoard(ServerRun server)
        {
            string code = (string)(await CreateBrainstorm(server))["code"];
            var (alice, bruno) = (await server.SignIn("token-1", 1), await server.SignIn("token-2", 2));
            // Each client waits for its own brainstorm joined before the next one joins.
            foreach (var ws in new[] { alice, bruno }) { await Join(ws, code); await ws.Next("brainstorm joined"); }
            return (alice, bruno, code);
        }
    }
}
