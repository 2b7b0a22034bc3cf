// Tests of the UniNote server replacement (stubs/Server): the board (notes, sections, anonymous notes, leaving and
// coming back to the stored board) and the votes (waiting room, rounds, results, end, vote boards).
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Xunit;

namespace UniNote.Tests
{
    /// <summary>
    /// Each test starts its own server and drives two signed-in clients, Alice (id 1) and Bruno (id
    /// 2). Messages are picked out of each client's inbox by action, so assertions don't depend on
    /// the order in which the server sends different actions.
    /// </summary>
    public class ServerBoardAndVoteTests
    {
        /// <summary>
        /// Builds a newVote payload with an empty name and comment. The subject name is fixed to
        /// "S", and voteData is a bare number; for example, Vote(2, 10, 0, 1, 1) is user 2 on
        /// subject 10 in votePhase 0, remakeVotePhase 1, with voteData 1.
        /// </summary>
        static string Vote(int user, int subject, int phase, int remake, int data) =>
            $"{{\"idUser\":{user},\"nameUser\":\"\",\"comment\":\"\",\"subject\":{{\"id\":{subject},\"name\":\"S\"}},\"phase\":{{\"votePhase\":{phase},\"remakeVotePhase\":{remake}}},\"voteData\":{data}}}";

        /// <summary>
        /// Leaves both clients in the voting state on a two-subject vote (ids 10 and 11). A joining
        /// participant's own reply lists every participant so far, while the other client gets only
        /// the newcomer.
        /// </summary>
        static async Task OpenVote(Ws alice, Ws bruno, string voteType)
        {
            await alice.Send("openRoomVote", $"{{\"voteType\":\"{voteType}\",\"modelType\":2,\"subjects\":[{{\"id\":10,\"name\":\"A\"}},{{\"id\":11,\"name\":\"B\"}}],\"timerMax\":30,\"idVoteViewer\":-1,\"title\":\"Pick\"}}");
            Assert.Equal("Pick", (string)(await bruno.NextJson("openRoomVote"))["title"]);
            await alice.Send("addVoteParticipant", "{\"id\":1,\"name\":\"Alice\"}");
            Assert.Equal("{\"participants\":[{\"id\":1,\"name\":\"Alice\"}]}", await alice.Next("addVoteParticipant"));
            Assert.Equal("{\"id\":1,\"name\":\"Alice\"}", await bruno.Next("addVoteParticipant"));
            // Bruno sends an empty name, and the server answers with "Bruno Petit", so the name
            // comes from the server's user record rather than from the message.
            await bruno.Send("addVoteParticipant", "{\"id\":2,\"name\":\"\"}");
            Assert.Equal("{\"participants\":[{\"id\":1,\"name\":\"Alice\"},{\"id\":2,\"name\":\"Bruno Petit\"}]}", await bruno.Next("addVoteParticipant"));
            Assert.Equal("{\"id\":2,\"name\":\"Bruno Petit\"}", await alice.Next("addVoteParticipant"));
            await alice.Send("changeVoteState", "{\"stateVote\":\"voting\"}");
            // Both clients must get startRoomVote as well as the echoed voting state, including
            // Alice, who asked for it.
            foreach (var ws in new[] { alice, bruno })
            {
                await ws.Next("startRoomVote");
                Assert.Equal("{\"stateVote\":\"voting\"}", await ws.Next("changeVoteState"));
            }
        }

        [Fact]
        public async Task Board_notes_and_sections_are_shared_and_kept_for_who_comes_back()
        {
            using var server = new ServerRun();
            var (alice, bruno, code) = await Scenario.OnBoard(server);
            await alice.Send("new section", "{\"id\":\"1#Section1\",\"name\":\"Ideas\",\"color\":\"#FF0000\",\"position\":{\"x\":0,\"y\":0,\"z\":0},\"size\":{\"x\":4,\"y\":3}}");
            Assert.Equal("Ideas", (string)(await bruno.NextJson("new section"))["name"]);
            // The parentId is empty here; the update below moves the note into the section by
            // setting parentId to the section id.
            await alice.Send("new note", "{\"id\":\"1#1\",\"text\":\"Tea\",\"position\":{\"x\":1,\"y\":2,\"z\":0},\"isVisible\":true,\"parentId\":\"\"}");
            Assert.Equal("Tea", (string)(await bruno.NextJson("new note"))["text"]);
            await bruno.Send("update note", "{\"id\":\"1#1\",\"position\":{\"x\":5,\"y\":6,\"z\":0},\"parentId\":\"1#Section1\"}");
            Assert.Equal(5, (int)(await alice.NextJson("update note"))["position"]["x"]);
            await bruno.Send("anonymous note", "{\"id\":\"2#1\",\"text\":\"Secret\",\"isAnonymous\":true}");
            Assert.Equal("Secret", (string)(await alice.NextJson("anonymous note"))["text"]);
            // The full board comes back as an array whose first element is the note created above.
            await alice.Send("get full json", "");
            Assert.Equal("1#1", (string)(await alice.NextJson("get full json"))[0]["id"]);

            // Bruno gets his own confirmation, while Alice is told the room code of the board he
            // left.
            await bruno.Send("brainstorm leaved", "{}");
            await bruno.Next("brainstorm leaved");
            Assert.Equal(code, (string)(await alice.NextJson("another user left room"))["code"]);
            // Once Bruno has left he gets no live updates, but the rename is still stored and
            // comes back when he joins again below.
            await alice.Send("update section", "{\"id\":\"1#Section1\",\"name\":\"Renamed\"}");
            await bruno.None("update section");

            await Scenario.Join(bruno, code);
            var board = await bruno.NextJson("brainstorm joined");
            // Role 3 is the idBrRl given to Bruno in Scenario.CreateBrainstorm.
            Assert.Equal((3, 2), ((int)board["idBrainstormRole"], (int)board["idBrainstormStatus"]));
            Assert.Equal("Renamed", (string)(await bruno.NextJson("new section"))["name"]);
            var note = await bruno.NextJson("new note");
            // The replayed note carries the moved position and the section parent, not its
            // creation values.
            Assert.Equal(("Tea", 5, "1#Section1"), ((string)note["text"], (int)note["position"]["x"], (string)note["parentId"]));
            // The anonymous note is not replayed on joining again.
            await bruno.None("anonymous note");
        }

        [Fact]
        public async Task Vote_rounds_wait_for_every_voter_or_the_timer_then_end_on_a_vote_board()
        {
            using var server = new ServerRun();
            var (alice, bruno, code) = await Scenario.OnBoard(server);
            await OpenVote(alice, bruno, "OBO");
            await alice.Send("newVote", Vote(1, 10, 0, 0, 1));
            // One of the two voters has voted, so Bruno sees nbVoted 1 and the round stays open.
            Assert.Equal("{\"nbVoted\":1}", await bruno.Next("noMoreVote"));
            await alice.None("changeVoteState");
            await bruno.Send("newVote", Vote(2, 10, 0, 0, 0));
            // Bruno's vote is the last one missing, so both clients get the result with both
            // votes.
            foreach (var ws in new[] { alice, bruno })
            {
                var result = await ws.NextJson("changeVoteState");
                Assert.Equal(("result", 2), ((string)result["stateVote"], result["votes"].AsArray().Count));
            }

            await alice.Send("changeVoteState", "{\"stateVote\":\"remake\"}");
            Assert.Equal("{\"stateVote\":\"remake\"}", await bruno.Next("changeVoteState"));
            await alice.Next("changeVoteState");
            // Two votes in the remake round: the first is tagged remakeVotePhase 0 and the second
            // 1. The timed-out result below holds a single vote with remake 1, so only the second
            // one counts.
            await bruno.Send("newVote", Vote(2, 10, 0, 0, 1));
            await bruno.Send("newVote", Vote(2, 10, 0, 1, 1));
            // A remaining time of 3 does not close the round; time 0 does, even though Alice never
            // voted.
            await bruno.Send("newTimeElapsed", "{\"time\":3}");
            await alice.None("changeVoteState");
            await bruno.Send("newTimeElapsed", "{\"time\":0}");
            var timedOut = await alice.NextJson("changeVoteState");
            Assert.Equal(("result", 2, 1), ((string)timedOut["stateVote"], (int)timedOut["votes"].AsArray().Single()["idUser"], (int)timedOut["votes"][0]["phase"]["remakeVotePhase"]));
            await bruno.Next("changeVoteState");

            await bruno.Send("sendComment", "{\"idUser\":2,\"idSubject\":10,\"remakePhase\":1,\"comment\":\"Because\"}");
            await alice.Next("sendComment");

            await bruno.Send("brainstorm leaved", "{}");
            await Scenario.Join(bruno, code);
            // Joining again while a vote is open replays its state: result, votePhase 0, remake 1,
            // and both participants.
            var running = await bruno.NextJson("roomVoteData");
            Assert.Equal(("result", 0, 1, 2), ((string)running["stateVote"], (int)running["phase"]["votePhase"], (int)running["phase"]["remakeVotePhase"], running["participants"].AsArray().Count));

            await alice.Send("changeVoteState", "{\"stateVote\":\"end\"}");
            var end = await bruno.NextJson("changeVoteState");
            Assert.Equal("end", (string)end["stateVote"]);
            // The results hold one array per round, the first with 2 votes and the remake with 1.
            // The comment is attached to Bruno's remake vote, matching remakePhase 1.
            Assert.Equal(new[] { 2, 1 }, end["results"].AsArray().Select(r => r.AsArray().Count));
            Assert.Equal("Because", (string)end["results"][1][0]["comment"]);

            await alice.Send("closeVote", "{\"x\":0.0,\"y\":0.0}");
            var viewer = await bruno.NextJson("newVoteViewer");
            // modelTypeSelected 2 is the modelType that OpenVote sent.
            Assert.Equal(("Pick", 2, 2), ((string)viewer["title"], (int)viewer["modelTypeSelected"], viewer["results"].AsArray().Count));
            await alice.Next("newVoteViewer");
            // The viewer is addressed by the idVoteViewerManager the server handed out.
            await alice.Send("moveVoteViewer", $"{{\"id\":{viewer["idVoteViewerManager"]},\"position\":{{\"x\":7,\"y\":8}},\"isMoving\":false}}");
            await bruno.Next("moveVoteViewer");

            await bruno.Send("brainstorm leaved", "{}");
            await Scenario.Join(bruno, code);
            // After closeVote, joining again gives the stored viewer at its moved position and no
            // running vote.
            var stored = await bruno.NextJson("getVoteViewer");
            Assert.Equal((7, 1), ((int)stored["position"]["x"], stored["votes"].AsArray().Count));
            await bruno.None("roomVoteData");
        }

        [Fact]
        public async Task All_subjects_vote_ends_only_when_everyone_voted_every_subject()
        {
            using var server = new ServerRun();
            var (alice, bruno, _) = await Scenario.OnBoard(server);
            await OpenVote(alice, bruno, "ALL");
            var counts = new System.Collections.Generic.List<string>();
            // Each client sends its votes, and Alice reads a noMoreVote after each one. nbVoted
            // goes 0, 1, 1: it stays 0 after Alice's first subject, becomes 1 once she has voted
            // both, and Bruno's first subject leaves it at 1.
            foreach (var (ws, vote) in new[] { (alice, Vote(1, 10, 0, 0, 1)), (alice, Vote(1, 11, 1, 0, 0)), (bruno, Vote(2, 10, 0, 0, 1)) })
            {
                await ws.Send("newVote", vote);
                counts.Add(JsonNode.Parse(await alice.Next("noMoreVote"))["nbVoted"].ToString());
            }
            Assert.Equal(new[] { "0", "1", "1" }, counts);
            await alice.None("changeVoteState");
            // Bruno's second subject completes every voter on every subject, so this vote type
            // goes straight to end with no result step.
            await bruno.Send("newVote", Vote(2, 11, 1, 0, 1));
            var end = await alice.NextJson("changeVoteState");
            Assert.Equal("end", (string)end["stateVote"]);
            // Each results entry holds one subject's votes. The user ids are sorted so the check
            // does not depend on vote order.
            Assert.Equal(new[] { "10:1,2", "11:1,2" }, end["results"].AsArray().Select(r => r[0]["subject"]["id"] + ":" + string.Join(",", r.AsArray().Select(x => (int)x["idUser"]).OrderBy(x => x))));
        }
    }
}
