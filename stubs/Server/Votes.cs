// Replacement for the UniNote server (not the real server): the vote of a board, driven by its participants' messages
// and by the timer the clients report ("newTimeElapsed"), and the vote boards (past votes) kept on the board.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace UniNote.Server
{
    /// <summary>state: waitingRoom, voting, result, end. OBO: one subject at a time (votePhase), a round per
    /// (subject, remake). ALL: every participant votes every subject in one go.</summary>
    public class VoteRoom
    {
        public string voteType, title, state = "waitingRoom";
        public int modelType, timerMax, timerAct, idVoteViewer, votePhase, remakePhase;
        public JsonArray subjects = new();
        public List<JsonObject> participants = new(), votes = new();
        public List<List<JsonObject>> results = new();
        public bool All => voteType == "ALL";
        public bool Joined(int member) => participants.Any(p => J.Int(p["id"]) == member);
    }

    public static class Votes
    {
        static IEnumerable<Conn> Room(State s, Brainstorm b) => s.conns.Where(x => x.room == b);
        static IEnumerable<Conn> Voters(State s, Brainstorm b) => Room(s, b).Where(x => b.vote != null && b.vote.Joined(x.Id));
        static JsonObject StateVote(string state) => new JsonObject { ["stateVote"] = state };
        static JsonArray Rounds(List<List<JsonObject>> rounds) => new JsonArray(rounds.Select(r => (JsonNode)J.Array(r)).ToArray());

        public static JsonObject RoomVoteData(VoteRoom v) => new JsonObject
        {
            ["phase"] = new JsonObject { ["votePhase"] = v.votePhase, ["remakeVotePhase"] = v.remakePhase },
            ["voteType"] = v.voteType, ["modelType"] = v.modelType, ["stateVote"] = v.state, ["timerMax"] = v.timerMax,
            ["timerAct"] = v.timerAct, ["idVoteViewer"] = v.idVoteViewer, ["title"] = v.title,
            ["participants"] = J.Array(v.participants), ["subjects"] = v.subjects.DeepClone(),
            ["votes"] = J.Array(v.votes), ["results"] = Rounds(v.results),
        };

        /// <summary>Handles a vote action of a connection on a board; false when the action is not a vote's.</summary>
        public static bool Handle(State s, Conn c, string action, string props)
        {
            var b = c.room;
            var v = b.vote;
            var p = J.Obj(props);
            switch (action)
            {
                case "openRoomVote":
                    b.vote = new VoteRoom
                    {
                        voteType = J.Str(p?["voteType"]) ?? "OBO", modelType = J.Int(p?["modelType"]), timerMax = J.Int(p?["timerMax"]),
                        timerAct = J.Int(p?["timerMax"]), idVoteViewer = J.Int(p?["idVoteViewer"], -1), title = J.Str(p?["title"]),
                        subjects = p?["subjects"]?.DeepClone() as JsonArray ?? new JsonArray(),
                    };
                    foreach (var x in Room(s, b).Where(x => x != c)) x.Send(action, props);
                    return true;
                case "addVoteParticipant":
                {
                    if (v == null || v.state != "waitingRoom") return true;
                    string name = J.Str(p?["name"]);
                    if (string.IsNullOrEmpty(name)) name = string.IsNullOrEmpty(c.member.userName) ? c.member.FullName : c.member.userName;
                    var joiner = new JsonObject { ["id"] = c.Id, ["name"] = name };
                    if (!v.Joined(c.Id))
                    {
                        v.participants.Add(joiner);
                        foreach (var x in Room(s, b).Where(x => x != c)) x.Send(action, joiner);
                    }
                    c.Send(action, new JsonObject { ["participants"] = J.Array(v.participants) });
                    return true;
                }
                case "removeVoteParticipant":
                    if (v == null) return true;
                    v.participants.RemoveAll(x => J.Int(x["id"]) == J.Int(p?["id"]));
                    foreach (var x in Room(s, b)) x.Send(action, props);
                    if (v.state == "voting") CheckAllVoted(s, b);
                    return true;
                case "changeVoteState":
                {
                    if (v == null) return true;
                    string next = J.Str(p?["stateVote"]);
                    if (next == "voting" && v.state == "waitingRoom")
                    {
                        Restart(v, 0, 0);
                        foreach (var x in Room(s, b)) x.Send("startRoomVote", "");
                    }
                    else if (next == "remake" && v.state == "result") Restart(v, v.votePhase, v.remakePhase + 1);
                    else if (next == "next" && v.state == "result" && v.votePhase + 1 < v.subjects.Count) Restart(v, v.votePhase + 1, 0);
                    else if (next == "end" && (v.state == "voting" || v.state == "result")) { End(s, b, true); return true; }
                    else return true;
                    foreach (var x in Voters(s, b)) x.Send(action, StateVote(next));
                    return true;
                }
                case "newVote":
                {
                    if (v == null || v.state != "voting" || !v.Joined(c.Id) || p == null) return true;
                    int phase = J.Int(p["phase"]?["votePhase"]), remake = J.Int(p["phase"]?["remakeVotePhase"]);
                    if (v.All ? phase < 0 || phase >= v.subjects.Count : phase != v.votePhase || remake != v.remakePhase) return true;
                    p["idUser"] = c.Id;
                    v.votes.RemoveAll(x => J.Int(x["idUser"]) == c.Id && J.Int(x["phase"]?["votePhase"]) == phase);
                    v.votes.Add(p);
                    CheckAllVoted(s, b);
                    return true;
                }
                case "newTimeElapsed":
                    if (v == null || v.state != "voting") return true;
                    v.timerAct = J.Int(p?["time"]);
                    if (v.timerAct <= 0) Finish(s, b);
                    return true;
                case "askComment":
                    foreach (var x in Room(s, b).Where(x => x.Id == J.Int(p?["idUser"]))) x.Send(action, props);
                    return true;
                case "sendComment":
                {
                    if (v == null || p == null) return true;
                    bool Matches(JsonObject x) => J.Int(x["idUser"]) == J.Int(p["idUser"]) && J.Int(x["subject"]?["id"]) == J.Int(p["idSubject"])
                        && J.Int(x["phase"]?["remakeVotePhase"]) == J.Int(p["remakePhase"]);
                    foreach (var vote in v.votes.Concat(v.results.SelectMany(r => r)).Where(Matches)) vote["comment"] = J.Str(p["comment"]);
                    foreach (var x in Room(s, b)) x.Send(action, props);
                    return true;
                }
                case "cancelVote":
                    b.vote = null;
                    foreach (var x in Room(s, b)) x.Send(action, "");
                    return true;
                case "closeVote":
                {
                    if (v == null) return true;
                    if (v.state == "voting" || v.state == "result") End(s, b, false);
                    var board = b.voteBoards.Find(x => J.Int(x["id"]) == v.idVoteViewer);
                    if (board == null)
                        b.voteBoards.Add(board = new JsonObject
                        {
                            ["id"] = ++s.lastVoteBoard, ["subjects"] = v.subjects.DeepClone(), ["title"] = v.title, ["votes"] = new JsonArray(),
                            ["position"] = new JsonObject { ["x"] = p?["x"]?.DeepClone() ?? 0, ["y"] = p?["y"]?.DeepClone() ?? 0 },
                        });
                    var stored = new JsonObject { ["id"] = ++s.lastVote, ["modelTypeSelected"] = v.modelType, ["participants"] = J.Array(v.participants), ["results"] = Rounds(v.results) };
                    board["votes"].AsArray().Add(stored);
                    var sent = new JsonObject
                    {
                        ["idVoteViewerManager"] = board["id"].DeepClone(), ["position"] = board["position"].DeepClone(), ["subjects"] = board["subjects"].DeepClone(),
                        ["title"] = board["title"].DeepClone(), ["idVoteViewer"] = stored["id"].DeepClone(), ["modelTypeSelected"] = v.modelType,
                        ["results"] = stored["results"].DeepClone(), ["participants"] = stored["participants"].DeepClone(),
                    };
                    b.vote = null;
                    foreach (var x in Room(s, b)) x.Send("newVoteViewer", sent);
                    return true;
                }
                case "moveVoteViewer":
                {
                    var board = b.voteBoards.Find(x => J.Int(x["id"]) == J.Int(p?["id"]));
                    if (board == null) return true;
                    board["position"] = p["position"]?.DeepClone();
                    foreach (var x in Room(s, b).Where(x => x != c)) x.Send(action, props);
                    return true;
                }
                case "removeVoteViewer":
                    b.voteBoards.RemoveAll(x => J.Int(x["id"]) == J.Int(p?["id"]));
                    foreach (var x in Room(s, b)) x.Send(action, props);
                    return true;
            }
            return false;
        }

        static void Restart(VoteRoom v, int phase, int remake)
        {
            v.state = "voting";
            v.votePhase = phase;
            v.remakePhase = remake;
            v.votes.Clear();
            v.timerAct = v.timerMax;
        }

        /// <summary>"noMoreVote" to the voters; the round closes once every participant has voted (every subject in ALL).</summary>
        static void CheckAllVoted(State s, Brainstorm b)
        {
            var v = b.vote;
            int needed = v.All ? v.subjects.Count : 1;
            int done = v.participants.Count(p => v.votes.Where(x => J.Int(x["idUser"]) == J.Int(p["id"])).Select(x => J.Int(x["phase"]?["votePhase"])).Distinct().Count() >= needed);
            foreach (var x in Voters(s, b)) x.Send("noMoreVote", new JsonObject { ["nbVoted"] = done });
            if (done >= v.participants.Count) Finish(s, b);
        }

        /// <summary>All voted or time out: OBO shows the round's result, ALL ends with the results per subject.</summary>
        static void Finish(State s, Brainstorm b)
        {
            var v = b.vote;
            if (v.All) { End(s, b, true); return; }
            v.state = "result";
            v.results.Add(v.votes.Select(x => (JsonObject)x.DeepClone()).ToList());
            var sent = StateVote("result");
            sent["votes"] = J.Array(v.votes);
            foreach (var x in Voters(s, b)) x.Send("changeVoteState", sent);
        }

        static void End(State s, Brainstorm b, bool tell)
        {
            var v = b.vote;
            if (v.All && v.state == "voting")
                v.results = Enumerable.Range(0, v.subjects.Count)
                    .Select(i => v.votes.Where(x => J.Int(x["phase"]?["votePhase"]) == i).Select(x => (JsonObject)x.DeepClone()).ToList()).ToList();
            else if (!v.All && v.state == "voting" && v.votes.Count > 0)
                v.results.Add(v.votes.Select(x => (JsonObject)x.DeepClone()).ToList());
            v.state = "end";
            if (!tell) return;
            var sent = StateVote("end");
            sent["results"] = Rounds(v.results);
            foreach (var x in Voters(s, b)) x.Send("changeVoteState", sent);
        }
    }
}
