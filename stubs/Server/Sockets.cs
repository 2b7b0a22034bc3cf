// Replacement for the UniNote server (not the real server): the websocket at /ws. Envelope {"action", "properties"}
// (properties a string) both ways; session ("check token" -> "new id"), lobby and board actions; votes in Votes.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace UniNote.Server
{
    /// <summary>One websocket connection: the member it signed in as, and where it is (lobby, a board, nowhere).</summary>
    public class Conn
    {
        public readonly Channel<string> outbox = Channel.CreateUnbounded<string>();
        public Member member;
        public bool inLobby;
        public Brainstorm room;
        public int Id => member?.idMember ?? 0;

        public void Send(string action, string properties) =>
            outbox.Writer.TryWrite(J.Text(new JsonObject { ["action"] = action, ["properties"] = properties ?? "" }));
        public void Send(string action, JsonNode properties) => Send(action, J.Text(properties));
    }

    public static class Sockets
    {
        public static async Task Handle(HttpContext ctx, State s)
        {
            if (!ctx.WebSockets.IsWebSocketRequest) { ctx.Response.StatusCode = 400; return; }
            using var ws = await ctx.WebSockets.AcceptWebSocketAsync();
            var c = new Conn();
            lock (s.Gate) s.conns.Add(c);
            var writer = Task.Run(async () =>
            {
                try
                {
                    await foreach (var text in c.outbox.Reader.ReadAllAsync())
                        if (ws.State == WebSocketState.Open)
                            await ws.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None);
                }
                catch (WebSocketException) { }
            });
            c.Send("ServerReady", "");
            try
            {
                var buffer = new byte[16384];
                while (ws.State == WebSocketState.Open)
                {
                    using var message = new MemoryStream();
                    WebSocketReceiveResult r;
                    do
                    {
                        r = await ws.ReceiveAsync(buffer, ctx.RequestAborted);
                        message.Write(buffer, 0, r.Count);
                    } while (!r.EndOfMessage && r.MessageType != WebSocketMessageType.Close);
                    if (r.MessageType == WebSocketMessageType.Close) break;
                    var envelope = J.Obj(Encoding.UTF8.GetString(message.ToArray()));
                    if (envelope == null) continue;
                    try { lock (s.Gate) Dispatch(s, c, J.Str(envelope["action"]) ?? "", J.Str(envelope["properties"]) ?? ""); }
                    catch (Exception e) { Console.Error.WriteLine("ws " + envelope["action"] + ": " + e.Message); }
                }
            }
            catch (Exception e) when (e is WebSocketException || e is OperationCanceledException) { }
            lock (s.Gate)
            {
                s.conns.Remove(c);
                if (c.room != null) LeaveBoard(s, c, false);
                foreach (var b in s.brainstorms) b.waiting.Remove(c);
            }
            c.outbox.Writer.TryComplete();
            await writer;
            if (ws.State == WebSocketState.Open || ws.State == WebSocketState.CloseReceived)
                try { await ws.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None); } catch (WebSocketException) { }
        }

        static IEnumerable<Conn> Lobby(State s) => s.conns.Where(x => x.member != null && x.inLobby && x.room == null);
        static IEnumerable<Conn> Others(Brainstorm b, State s, Conn c) => s.conns.Where(x => x.room == b && x != c);

        static void Dispatch(State s, Conn c, string action, string props)
        {
            if (action == "check token")
            {
                string token = props.Trim();
                if (token.StartsWith("{")) { var o = J.Obj(token); token = J.Str(o?["accessToken"] ?? o?["token"]); }
                var m = s.ByToken(token);
                if (m == null) { c.Send("invalid token", ""); return; }
                c.member = m;
                c.inLobby = true;
                c.Send("new id", m.idMember.ToString());
                return;
            }
            if (c.member == null) return;
            if (c.room != null && Votes.Handle(s, c, action, props)) return;
            var p = J.Obj(props);
            switch (action)
            {
                // LOBBY
                case "leave entity":
                    c.inLobby = false;
                    foreach (var b in s.brainstorms) b.waiting.Remove(c);
                    break;
                case "get brainstorm comment":
                {
                    var d = Dict(props);
                    var b = s.ByIdOrCode(int.TryParse(d.GetValueOrDefault("idBrainstorm"), out int id) ? id : 0, d.GetValueOrDefault("code"));
                    if (b == null || !b.Takes(c.Id)) { c.Send("comments received", "[]"); break; }
                    c.Send("comments received", J.Array(b.comments.Select(x => (JsonNode)s.CommentView(b, x, true))));
                    break;
                }
                case "create brainstorm":
                {
                    var b = s.ByIdOrCode(J.Int(p?["idBrainstorm"]), J.Str(p?["code"]));
                    if (b == null) break;
                    foreach (var x in Lobby(s).Where(x => x != c && b.Takes(x.Id)))
                        x.Send("create brainstorm widget", J.Literal(s.View(b, x.Id)));
                    break;
                }
                case "update brainstorm":
                {
                    var b = s.ByIdOrCode(J.Int(p?["idBrainstorm"]), null);
                    if (b == null) break;
                    var changed = new JsonObject { ["idBrainstorm"] = b.id };
                    var view = s.View(b, 0);
                    foreach (var key in new[] { "name", "brainstormDate", "idBrainstormBackground", "imageID" })
                        if (p.ContainsKey(key)) changed[key] = view[key].DeepClone();
                    var told = Ids(J.Str(p["participant"]), b.participants.Select(x => x.idMember));
                    foreach (var x in Lobby(s).Where(x => x != c && told.Contains(x.Id)))
                        if (b.Takes(x.Id)) x.Send("update brainstorm widget", J.Literal(changed));
                        else x.Send("delete brainstorm widget", J.Literal(new JsonObject { ["idBrainstorm"] = b.id }));
                    break;
                }
                case "delete brainstorm":
                {
                    var told = Ids(J.Str(p?["participant"]), new int[0]);
                    var gone = J.Literal(new JsonObject { ["idBrainstorm"] = J.Int(p?["idBrainstorm"]) });
                    foreach (var x in Lobby(s).Where(x => x != c && told.Contains(x.Id))) x.Send("delete brainstorm widget", gone);
                    break;
                }
                case "new brainstorm comment":
                case "update brainstorm comment":
                case "delete brainstorm comment":
                {
                    var b = s.ByCode(J.Str(p?["brainstormCode"]));
                    if (b == null) break;
                    foreach (var x in Lobby(s).Where(x => x != c && b.Takes(x.Id))) x.Send(action, props);
                    break;
                }
                case "new comment reaction":
                {
                    var b = s.ByCode(J.Str(p?["brainstormCode"]));
                    var comment = b?.comments.Find(x => x.idComment == J.Int(p["idComment"]));
                    if (comment == null) break;
                    var sent = new JsonObject { ["idComment"] = comment.idComment.ToString(), ["brainstormCode"] = b.code, ["reactionListWrapper"] = State.ReactionWrapper(comment) };
                    foreach (var x in Lobby(s).Where(x => x != c && b.Takes(x.Id))) x.Send(action, sent);
                    break;
                }
                case "try join brainstorm":
                {
                    var wanted = J.Obj(J.Str(p?["brainstormProperties"]));
                    var b = s.ByIdOrCode(J.Int(wanted?["idBrainstorm"]), J.Str(wanted?["code"]));
                    if (b == null || !b.Takes(c.Id) || b.status == 4) { c.Send("dont join", ""); break; }
                    foreach (var other in s.brainstorms) other.waiting.Remove(c);
                    int role = b.Part(c.Id).role;
                    if (role == 1 || b.status == 2) c.Send("brainstorm found", new JsonObject { ["code"] = b.code, ["userRole"] = role });
                    else { b.waiting.Add(c); c.Send("waiting room", b.code); }
                    break;
                }
                case "waiting room leaved":
                    s.ByCode(J.Str(p?["code"]))?.waiting.Remove(c);
                    break;

                // BOARD
                case "brainstorm joined":
                {
                    var b = s.ByCode(J.Str(p?["code"]));
                    if (b == null || !b.Takes(c.Id)) { c.Send("dont join", ""); break; }
                    if (c.room != null && c.room != b) LeaveBoard(s, c, false);
                    foreach (var other in s.brainstorms) other.waiting.Remove(c);
                    c.room = b;
                    c.Send("brainstorm joined", s.View(b, c.Id));
                    foreach (var section in b.sections) c.Send("new section", section);
                    foreach (var note in b.notes) c.Send("new note", note);
                    if (b.vote != null) c.Send("roomVoteData", Votes.RoomVoteData(b.vote));
                    foreach (var board in b.voteBoards) c.Send("getVoteViewer", board);
                    if (b.Part(c.Id).role == 1 && b.status != 2) SetStatus(s, b, 2);
                    break;
                }
                default:
                    if (c.room != null) Board(s, c, c.room, action, props, p);
                    break;
            }
        }

        static void Board(State s, Conn c, Brainstorm b, string action, string props, JsonObject p)
        {
            string id = J.Str(p?["id"]);
            switch (action)
            {
                case "new note":
                case "create note":
                case "show note":
                case "update note":
                case "release note":
                case "hide note":
                case "new reaction":
                {
                    if (id == null) return;
                    var note = b.notes.Find(n => J.Str(n["id"]) == id);
                    if (note == null && (action == "new note" || action == "create note" || action == "show note")) b.notes.Add(note = new JsonObject());
                    if (note != null) foreach (var kv in p) note[kv.Key] = kv.Value?.DeepClone();
                    foreach (var x in Others(b, s, c)) x.Send(action == "create note" ? "new note" : action, props);
                    return;
                }
                case "anonymous note":
                    foreach (var x in Others(b, s, c).Where(x => b.Part(x.Id)?.role == 1)) x.Send(action, props);
                    return;
                case "new section":
                case "update section":
                case "section pickState update":
                case "destroy section":
                {
                    if (id == null) return;
                    var section = b.sections.Find(n => J.Str(n["id"]) == id);
                    if (action == "destroy section") b.sections.Remove(section);
                    else
                    {
                        if (section == null && action == "new section") b.sections.Add(section = new JsonObject());
                        if (section != null) foreach (var kv in p) section[kv.Key] = kv.Value?.DeepClone();
                    }
                    foreach (var x in Others(b, s, c)) x.Send(action, props);
                    return;
                }
                case "update parent pos":
                case "selection end":
                    foreach (var x in Others(b, s, c)) x.Send(action, props);
                    return;
                case "get full json":
                    c.Send(action, J.Array(b.notes));
                    return;
                case "user name":
                    c.member.userName = props;
                    return;
                case "brainstorm leaved":
                    LeaveBoard(s, c, true);
                    return;
            }
        }

        static void LeaveBoard(State s, Conn c, bool answer)
        {
            var b = c.room;
            c.room = null;
            if (answer) { c.inLobby = true; c.Send("brainstorm leaved", ""); }
            foreach (var x in Others(b, s, c)) x.Send("another user left room", s.View(b, x.Id));
            if (b.Part(c.Id)?.role == 1 && b.status == 2 && !Others(b, s, c).Any(x => b.Part(x.Id)?.role == 1))
                SetStatus(s, b, 3);
        }

        /// <summary>A status change: started lets the waiting room in; the lobby widgets get the new status.</summary>
        static void SetStatus(State s, Brainstorm b, int status)
        {
            b.status = status;
            if (status == 2)
            {
                foreach (var w in b.waiting) w.Send("brainstorm found", new JsonObject { ["code"] = b.code, ["userRole"] = b.Part(w.Id)?.role ?? 3 });
                b.waiting.Clear();
            }
            var changed = J.Literal(new JsonObject { ["idBrainstorm"] = b.id, ["idBrainstormStatus"] = status });
            foreach (var x in Lobby(s).Where(x => b.Takes(x.Id))) x.Send("update brainstorm widget", changed);
        }

        /// <summary>Member ids from a JSON array of ids or of {idMb}; the fallback when there is none.</summary>
        static HashSet<int> Ids(string json, IEnumerable<int> otherwise) =>
            J.Parse(json) is JsonArray a ? a.Select(x => x is JsonObject o ? J.Int(o["idMb"] ?? o["idMember"]) : J.Int(x)).ToHashSet() : otherwise.ToHashSet();

        /// <summary>A JsonUtility-written SerializableDictionary: two parallel arrays (keys, values), or a plain object. Keys trimmed.</summary>
        public static Dictionary<string, string> Dict(string props)
        {
            var d = new Dictionary<string, string>();
            var o = J.Obj(props);
            if (o == null) return d;
            var arrays = o.Select(kv => kv.Value).OfType<JsonArray>().ToList();
            if (arrays.Count == 2 && arrays[0].Count == arrays[1].Count)
                for (int i = 0; i < arrays[0].Count; i++) d[J.Str(arrays[0][i])?.Trim() ?? ""] = J.Str(arrays[1][i]);
            else
                foreach (var kv in o) d[kv.Key.Trim()] = J.Str(kv.Value);
            return d;
        }
    }
}
