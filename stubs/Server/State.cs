// Replacement for the UniNote server (not the real server): the in-memory state (entity, members and tokens from
// seed.json; brainstorms, participants, comments, boards, votes) and the JSON shapes the client reads from it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UniNote.Server
{
    public class Member
    {
        public int idMember;
        public string firstname, lastname, token, userName;
        public string FullName => firstname + " " + lastname;
    }

    /// <summary>role: 1 Organisator, 2 Manager, 3 Participant. invState: 1 invited, 2 accepted, 3 declined.</summary>
    public class Participant { public int idMember, role, invState; }

    public class Comment
    {
        public int idComment, idMember, idParent;
        public string text, date;
        public List<(int react, int member)> reactions = new();
    }

    /// <summary>status: 1 Wait (not started), 2 Started (its organiser is on the board), 3 Paused (the organiser left), 4 Cancel.</summary>
    public class Brainstorm
    {
        public int id, status = 1, background;
        public string code, name, date, imageID;
        public List<Participant> participants = new();
        public List<Comment> comments = new();
        public List<JsonObject> notes = new(), sections = new(), voteBoards = new();
        public VoteRoom vote;
        public HashSet<Conn> waiting = new();
        public Participant Part(int member) => participants.Find(p => p.idMember == member);
        public bool Takes(int member) => Part(member) is Participant p && p.invState != 3;
    }

    public class Photo { public string id, description; public int width, height; }

    public class State
    {
        public static readonly string[] Statuses = { "Wait", "Started", "Paused", "Cancel" };
        public static readonly string[] Roles = { "Organisator", "Manager", "Participant" };
        public static readonly string[] InvStates = { "none", "no reponse", "accepted", "refused" };

        public readonly object Gate = new();
        public int entityId;
        public string entityName, appVersion;
        public List<Member> members = new();
        public List<string> backgrounds = new();
        public List<Photo> photos = new();
        public List<Brainstorm> brainstorms = new();
        public List<Conn> conns = new();
        public int lastBrainstorm, lastComment, lastVoteBoard, lastVote;

        public static State Load(string file, string appVersion)
        {
            var seed = JsonNode.Parse(File.ReadAllText(file), null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
            var s = new State { appVersion = appVersion, entityId = J.Int(seed["entity"]?["id"]), entityName = J.Str(seed["entity"]?["name"]) };
            foreach (var m in seed["members"].AsArray())
                s.members.Add(new Member { idMember = J.Int(m["idMember"]), firstname = J.Str(m["firstname"]), lastname = J.Str(m["lastname"]), token = J.Str(m["token"]) });
            foreach (var b in seed["backgrounds"]?.AsArray() ?? new JsonArray()) s.backgrounds.Add(J.Str(b));
            for (int i = 1; i <= J.Int(seed["photos"]); i++)
            {
                string id = "photo-" + i;
                int[][] shapes = { new[] { 1600, 1200 }, new[] { 1200, 1600 }, new[] { 1600, 900 } };
                var wh = shapes[Hash(id) % 3];
                s.photos.Add(new Photo { id = id, description = "Photo " + i, width = wh[0], height = wh[1] });
            }
            return s;
        }

        public static uint Hash(string text)
        {
            uint h = 2166136261;
            foreach (char ch in text) { h ^= ch; h *= 16777619; }
            return h;
        }

        public Member ByToken(string token) => string.IsNullOrEmpty(token) ? null : members.Find(m => m.token == token);
        public Member ById(int id) => members.Find(m => m.idMember == id);
        public Brainstorm ByCode(string code) => code == null ? null : brainstorms.Find(b => b.code == code);
        public Brainstorm ByIdOrCode(int id, string code) => brainstorms.Find(b => b.id == id) ?? ByCode(code);

        public string NewCode()
        {
            const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            string code;
            do code = new string(Enumerable.Range(0, 6).Select(_ => chars[Random.Shared.Next(chars.Length)]).ToArray());
            while (ByCode(code) != null);
            return code;
        }

        /// <summary>The brainstorm object as member sees it (LobbyManager.CreateBrainstromWidget, ViewManager.SetBrainstormData).</summary>
        public JsonObject View(Brainstorm b, int member)
        {
            var p = b.Part(member);
            int role = p?.role ?? 0, inv = p?.invState ?? 0;
            var org = b.participants.Find(x => x.role == 1);
            return new JsonObject
            {
                ["code"] = b.code, ["name"] = b.name, ["imageID"] = b.imageID, ["idBrainstorm"] = b.id,
                ["brainstormDate"] = b.date, ["idBrainstormStatus"] = b.status, ["libBrainstormStatus"] = Statuses[b.status - 1],
                ["idBrainstormRole"] = role, ["libBrainstormRole"] = role > 0 ? Roles[role - 1] : "",
                ["idBrainstormBackground"] = b.background,
                ["libBrainstormBackground"] = b.background >= 1 && b.background <= backgrounds.Count ? backgrounds[b.background - 1] : "",
                ["organisatorName"] = org != null ? ById(org.idMember)?.FullName : "",
                ["nbrParticipants"] = b.participants.Count(x => x.invState != 3).ToString(),
                ["idInvState"] = inv, ["libInvState"] = InvStates[inv],
            };
        }

        /// <summary>A comment as BrainstormCommentProperties (string ids, "" for no parent), with "reaction" for "comments received".</summary>
        public JsonObject CommentView(Brainstorm b, Comment c, bool withReactions)
        {
            var m = ById(c.idMember);
            var o = new JsonObject
            {
                ["idMember"] = c.idMember.ToString(), ["idComment"] = c.idComment.ToString(), ["lastname"] = m?.lastname,
                ["firstname"] = m?.firstname, ["brainstormCode"] = b.code, ["comment"] = c.text, ["dateComment"] = c.date,
                ["idParentComment"] = c.idParent > 0 ? c.idParent.ToString() : "",
            };
            if (withReactions)
                o["reaction"] = new JsonArray(c.reactions.Select(r => (JsonNode)new JsonObject { ["id_react"] = r.react, ["id_mb"] = r.member }).ToArray());
            return o;
        }

        /// <summary>ReactionWrapper: {reactionList:[{usersId:[..], reactionIndex}]}, reactionIndex = idReact - 1.</summary>
        public static JsonObject ReactionWrapper(Comment c) => new JsonObject
        {
            ["reactionList"] = new JsonArray(c.reactions.GroupBy(r => r.react).Select(g => (JsonNode)new JsonObject
            {
                ["usersId"] = new JsonArray(g.Select(r => (JsonNode)r.member.ToString()).ToArray()),
                ["reactionIndex"] = g.Key - 1,
            }).ToArray()),
        };
    }

    /// <summary>JSON helpers: lenient reading (numbers may come as strings and back) and compact writing.</summary>
    public static class J
    {
        public static readonly JsonSerializerOptions Options = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static string Str(JsonNode n) =>
            n == null ? null : n is JsonValue v && v.TryGetValue(out string s) ? s : n.ToJsonString(Options);

        public static int Int(JsonNode n, int otherwise = 0)
        {
            if (n is not JsonValue v) return otherwise;
            if (v.TryGetValue(out int i)) return i;
            if (v.TryGetValue(out double d)) return (int)d;
            return v.TryGetValue(out string s) && int.TryParse(s.Trim(), out i) ? i : otherwise;
        }

        public static JsonNode Parse(string text)
        {
            try { return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text); }
            catch (JsonException) { return null; }
        }

        public static JsonObject Obj(string text) => Parse(text) as JsonObject;
        public static string Text(JsonNode n) => n.ToJsonString(Options);
        /// <summary>A JSON string literal holding the object's text (the client reads it with DeserializeObject&lt;string&gt;).</summary>
        public static string Literal(JsonNode n) => JsonSerializer.Serialize(Text(n), Options);
        public static JsonArray Array(IEnumerable<JsonNode> items) => new JsonArray(items.Select(x => x?.DeepClone()).ToArray());
    }
}
