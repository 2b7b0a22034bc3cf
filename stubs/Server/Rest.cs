// Replacement for the UniNote server (not the real server): the REST API /v1/entity/*.php. Every call is a POST with
// form-urlencoded args and "Authorization: Bearer <accessToken>"; the reply body is the JSON text the client's callback reads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace UniNote.Server
{
    public static class Rest
    {
        class Refused : Exception
        {
            public readonly int status;
            public Refused(int status, string text) : base(text) { this.status = status; }
        }

        public static async Task<IResult> Handle(HttpContext ctx, State s)
        {
            string auth = ctx.Request.Headers.Authorization.ToString();
            string token = auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? auth.Substring(7).Trim() : null;
            var args = new Dictionary<string, string>();
            if (ctx.Request.HasFormContentType)
                foreach (var kv in await ctx.Request.ReadFormAsync()) args[kv.Key.Trim()] = kv.Value.ToString();
            string path = ctx.Request.Path.Value.Trim();
            lock (s.Gate)
            {
                var me = s.ByToken(token);
                if (me == null) return Results.Text("unknown access token", statusCode: 401);
                try { return Results.Text(Answer(s, me, path, args), "application/json"); }
                catch (Refused e) { return Results.Text(e.Message, statusCode: e.status); }
            }
        }

        static string Need(Dictionary<string, string> args, string key) =>
            args.TryGetValue(key, out var v) && v != null ? v : throw new Refused(400, "missing " + key);

        static int NeedInt(Dictionary<string, string> args, string key) =>
            int.TryParse(Need(args, key).Trim(), out int v) ? v : throw new Refused(400, "not a number: " + key);

        static Brainstorm Mine(State s, Member me, Dictionary<string, string> args)
        {
            int id = NeedInt(args, "idBrainstorm");
            var b = s.brainstorms.Find(x => x.id == id);
            return b != null && b.Takes(me.idMember) ? b : throw new Refused(404, "unknown brainstorm");
        }

        static Comment CommentOf(State s, int id, out Brainstorm owner)
        {
            foreach (var b in s.brainstorms)
                if (b.comments.Find(c => c.idComment == id) is Comment c) { owner = b; return c; }
            throw new Refused(404, "unknown comment");
        }

        /// <summary>[{idMb, idBrRl}] as MemberSelectorManager writes it.</summary>
        static IEnumerable<(int member, int role)> Members(State s, string json) =>
            (J.Parse(json) as JsonArray ?? new JsonArray()).OfType<JsonObject>()
                .Select(o => (J.Int(o["idMb"]), J.Int(o["idBrRl"], 3))).Where(x => s.ById(x.Item1) != null);

        static string Answer(State s, Member me, string path, Dictionary<string, string> args)
        {
            int my = me.idMember;
            switch (path)
            {
                case "/v1/entity/brainstorms.php":
                    foreach (var c in s.conns.Where(c => c.member == me && c.room == null)) c.inLobby = true;
                    return J.Text(J.Array(s.brainstorms.Where(b => b.Takes(my)).Select(b => (JsonNode)s.View(b, my))));
                case "/v1/entity/brainstorms/brainstormById.php":
                {
                    int id = NeedInt(args, "idBrainstorm");
                    var b = s.brainstorms.Find(x => x.id == id);
                    return J.Text(b != null && b.Takes(my) ? new JsonArray(s.View(b, my)) : new JsonArray());
                }
                case "/v1/entity/brainstorms/participants.php":
                {
                    var b = Mine(s, me, args);
                    return J.Text(J.Array(b.participants.Select(p => (JsonNode)new JsonObject
                    {
                        ["idMember"] = p.idMember, ["lastname"] = s.ById(p.idMember).lastname, ["firstname"] = s.ById(p.idMember).firstname,
                        ["idInvitationState"] = p.invState, ["libInvitationState"] = State.InvStates[p.invState],
                        ["idBrainstormRole"] = p.role, ["libBrainstormRole"] = State.Roles[p.role - 1],
                    })));
                }
                case "/v1/entity/members.php":
                    return J.Text(J.Array(s.members.Select(m => (JsonNode)new JsonObject { ["idMember"] = m.idMember, ["firstname"] = m.firstname, ["lastname"] = m.lastname })));
                case "/v1/entity/brainstorms/create.php":
                {
                    var b = new Brainstorm
                    {
                        name = Need(args, "name"), date = Need(args, "brainstormDate"), background = NeedInt(args, "idBrainstormBackground"),
                        imageID = args.GetValueOrDefault("imageID", " "), id = ++s.lastBrainstorm, code = s.NewCode(),
                    };
                    b.participants.Add(new Participant { idMember = my, role = 1, invState = 2 });
                    foreach (var (member, role) in Members(s, args.GetValueOrDefault("participant", "[]")))
                        if (b.Part(member) == null) b.participants.Add(new Participant { idMember = member, role = role == 2 ? 2 : 3, invState = 1 });
                    s.brainstorms.Add(b);
                    return J.Text(s.View(b, my));
                }
                case "/v1/entity/brainstorms/update.php":
                {
                    var b = Mine(s, me, args);
                    var told = b.participants.Select(p => p.idMember).ToHashSet();
                    if (args.TryGetValue("name", out var name)) b.name = name;
                    if (args.TryGetValue("brainstormDate", out var date)) b.date = date;
                    if (args.ContainsKey("idBrainstormBackground")) b.background = NeedInt(args, "idBrainstormBackground");
                    if (args.TryGetValue("imageID", out var image)) b.imageID = image;
                    foreach (var (member, role) in Members(s, args.GetValueOrDefault("participantAdded")))
                        if (b.Part(member) == null) b.participants.Add(new Participant { idMember = member, role = role == 2 ? 2 : 3, invState = 1 });
                    foreach (var (member, role) in Members(s, args.GetValueOrDefault("participantUpdated")))
                        if (b.Part(member) is Participant p && p.role != 1) p.role = role == 2 ? 2 : 3;
                    foreach (var (member, _) in Members(s, args.GetValueOrDefault("participantRemoved")))
                        b.participants.RemoveAll(p => p.idMember == member && p.role != 1);
                    told.UnionWith(b.participants.Select(p => p.idMember));
                    return J.Text(new JsonArray(told.OrderBy(x => x).Select(x => (JsonNode)x).ToArray()));
                }
                case "/v1/entity/brainstorms/delete.php":
                {
                    var b = Mine(s, me, args);
                    s.brainstorms.Remove(b);
                    return J.Text(new JsonArray(b.participants.Select(p => (JsonNode)p.idMember).ToArray()));
                }
                case "/v1/entity/brainstorms/participants/updateInvState.php":
                {
                    int id = NeedInt(args, "idBrainstorm");
                    var b = s.brainstorms.Find(x => x.id == id);
                    var p = b?.Part(my) ?? throw new Refused(404, "not invited");
                    int state = NeedInt(args, "idInvState");
                    p.invState = state >= 1 && state <= 3 ? state : throw new Refused(400, "idInvState is 1, 2 or 3");
                    return J.Text(new JsonObject { ["idBrainstorm"] = b.id, ["idMember"] = my, ["idInvState"] = p.invState, ["libInvState"] = State.InvStates[p.invState] });
                }
                case "/v1/entity/brainstorms/comments/create.php":
                {
                    var b = Mine(s, me, args);
                    int parent = args.TryGetValue("idParentComment", out var pc) && int.TryParse(pc, out int pid) ? pid : 0;
                    if (parent != 0 && b.comments.Find(c => c.idComment == parent) == null) throw new Refused(404, "unknown parent comment");
                    var comment = new Comment { idComment = ++s.lastComment, idMember = my, idParent = parent, text = Need(args, "comment"), date = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss") };
                    b.comments.Add(comment);
                    return J.Text(s.CommentView(b, comment, false));
                }
                case "/v1/entity/brainstorms/comments/update.php":
                {
                    var comment = CommentOf(s, NeedInt(args, "idComment"), out var b);
                    comment.text = Need(args, "comment");
                    return J.Text(s.CommentView(b, comment, false));
                }
                case "/v1/entity/brainstorms/comments/delete.php":
                {
                    var b = Mine(s, me, args);
                    int id = NeedInt(args, "idComment");
                    var root = b.comments.Find(c => c.idComment == id) ?? throw new Refused(404, "unknown comment");
                    var gone = new List<Comment> { root };
                    for (int i = 0; i < gone.Count; i++) gone.AddRange(b.comments.Where(c => c.idParent == gone[i].idComment));
                    b.comments.RemoveAll(gone.Contains);
                    return J.Text(new JsonArray(gone.Select(c => (JsonNode)new JsonObject { ["idComment"] = c.idComment }).ToArray()));
                }
                case "/v1/entity/brainstorms/comments/reaction/update.php":
                {
                    var comment = CommentOf(s, NeedInt(args, "idComment"), out _);
                    int react = NeedInt(args, "idReact");
                    if (comment.reactions.RemoveAll(r => r.react == react && r.member == my) == 0) comment.reactions.Add((react, my));
                    return J.Text(new JsonObject { ["data"] = new JsonObject { ["idReact"] = react } });
                }
            }
            throw new Refused(404, "unknown path " + path);
        }
    }
}
