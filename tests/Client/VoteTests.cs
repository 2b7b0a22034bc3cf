// Tests of the UniNote client: the vote jobs (J37-J44) on the board the start builds, one member in the program and the
// others raw members; then the rules they rest on (timers, ballots, comments, boards) and FlexibleAnimationController.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace UniNote.Tests
{
    /// <summary>
    /// Each test runs the vote from the program as one member while the others are raw sockets that
    /// send the messages and read what the program sends.
    /// </summary>
    public class VoteTests
    {
        /// <summary>
        /// Paths of the vote's model picker, waiting room and vote panel, joined into the commands
        /// below.
        /// </summary>
        const string M = "Canvas/Vote/Background/ModelPicker", W = "Canvas/Vote/Background/WaitingRoom", V = "Canvas/Vote/Background/VotePanel";
        // A field of the board opens the on-screen keyboard, which covers the panel's buttons until closed
        const string CloseKey = "click \"--- APP MANAGER ---/Keyboard Canvas/Keyboard/CloseKey\"";

        /// <summary>Alice's brainstorm with Bruno and Chloe, two notes below the panels; the program's member on the board, the others raw.</summary>
        sealed class Board : IDisposable
        {
            /// <summary>
            /// The program under test, created with the constructor's token.
            /// </summary>
            public readonly App app;
            /// <summary>
            /// Raw sockets of the other members. The one whose token the program uses stays null:
            /// alice for "token-1", bruno for "token-2", chloe for "token-3".
            /// </summary>
            public readonly Ws alice, bruno, chloe;
            /// <summary>
            /// Join code of the brainstorm created over REST with "token-1" and members 2 and 3.
            /// </summary>
            public readonly string code;
            /// <summary>
            /// Looked up after the program has entered the board.
            /// </summary>
            public readonly VoteManager vote;

            /// <summary>
            /// The order is: create the brainstorm, have the members join, send two notes, run
            /// before, then let a program that is not "token-1" enter. before therefore sets up
            /// state, such as a running vote, while all raw members are in and before that program
            /// arrives.
            /// </summary>
            public Board(string token = "token-1", Action<Board> before = null)
            {
                app = new App(token);
                code = (string)Task.Run(() => app.server.Rest("token-1", "brainstorms/create.php", ("name", "Ideas"), ("brainstormDate", "2030-01-01 10:00"),
                    ("idBrainstormBackground", "1"), ("participant", "[{\"idMb\":2,\"idBrRl\":3},{\"idMb\":3,\"idBrRl\":3}]"), ("imageID", " "))).Result["code"];
                if (token != "token-1") alice = Member("token-1", 1);
                // As the organiser, the program enters before the raw members join.
                if (token == "token-1") Enter();
                bruno = token == "token-2" ? null : Member("token-2", 2);
                chloe = token == "token-3" ? null : Member("token-3", 3);
                // Chloe sends the notes, or Bruno when the program is Chloe. They sit at x -2 and
                // 2, y -4.
                Send(chloe ?? bruno, "new note", Note("3#1", -2, "Idea one"));
                Send(chloe ?? bruno, "new note", Note("3#2", 2, "Idea two"));
                before?.Invoke(this);
                if (token != "token-1") Enter();
                vote = GameObject.Find("VoteManager").GetComponent<VoteManager>();
                // The constructor returns only once both notes are on the program's board.
                Assert.True(App.Until(() => UnityEngine.Object.FindObjectsOfType<NoteGestion>().Length == 2));
            }

            /// <summary>
            /// From the lobby into the brainstorm, waiting for the board scene and a VoteManager
            /// whose gameManager is set.
            /// </summary>
            void Enter()
            {
                app.Do("click Canvas/LobbyButton");
                Assert.True(App.Until(() => GameObject.Find("Canvas/Viewport/BrainstormGrid/BrainstormWidget(Clone)") != null));
                Do("click Canvas/Viewport/BrainstormGrid/BrainstormWidget(Clone)", "call LobbyManager.JoinBrainstorm");
                Assert.True(App.Until(() => SceneManager.GetActiveScene().name == "Brainstorm-View" && GameObject.Find("VoteManager")?.GetComponent<VoteManager>().gameManager != null));
            }

            /// <summary>
            /// Signs the member in, announces the join with the code, and takes the "brainstorm
            /// joined" reply.
            /// </summary>
            Ws Member(string token, int id)
            {
                Ws ws = Task.Run(() => app.server.SignIn(token, id)).Result;
                Send(ws, "brainstorm joined", new JsonObject { ["code"] = code, ["idEntity"] = "1" }.ToJsonString());
                App.Receive(ws, "brainstorm joined");
                return ws;
            }

            /// <summary>
            /// Builds a "new note" payload at (x,-4) with Chloe as creator.
            /// </summary>
            static string Note(string id, float x, string text) => new JsonObject { ["id"] = id, ["position"] = new JsonObject { ["x"] = x, ["y"] = -4, ["z"] = 0 },
                ["color"] = "#FFEB3BFF", ["text"] = text, ["textColor"] = "#000000FF", ["creatorName"] = "Chloe", ["creatorNameColor"] = "#000000FF", ["isVisible"] = true, ["parentId"] = "" }.ToJsonString();

            /// <summary>
            /// Runs the commands in order and fails the test on the first output that contains
            /// "error".
            /// </summary>
            public void Do(params string[] commands)
            {
                foreach (string command in commands) { string output = app.Do(command); if (output.Contains("error")) Assert.Fail(output); }
            }

            /// <summary>Alice sets up a vote as a user : the tool, both notes, the model, type and timer from their lists, a title.</summary>
            public void Open(VoteModelType model, VoteType type, int timer, string title = "")
            {
                // Turns the timer index into the dropdown item's text; index 0 gives "Item 0: 10
                // s".
                string timerItem = "Item " + timer + ": " + new[] { "10 s", "30 s", "60 s", "120 s" }[timer];
                // The notes at world (-2,-4) and (2,-4) show at 108 px per unit around (960,540),
                // so they are at (744,108) and (1176,108). CloseKey closes the keyboard that
                // TitleInput opened, before Validate is pressed.
                Do("wait 0.3", "click Canvas/Vote/VoteTool/StartCancelButton", "mouse down 744 108", "mouse up 744 108", "mouse down 1176 108", "mouse up 1176 108",
                    "click Canvas/Vote/SubjectSelector/SelectSubjectBorder/ValidateSubjectsButton", "wait 0.3", "click " + M + "/" + model,
                    "click " + M + "/TypeDropdown", $"click \"{M}/TypeDropdown/Dropdown List/Item {(int)type}: {type}\"", "click " + M + "/TimerDropdown", $"click \"{M}/TimerDropdown/Dropdown List/{timerItem}\"",
                    "type " + M + "/TitleInput " + title, CloseKey, "click " + M + "/ValidateButton");
                // Open returns only once the program's vote has reached the waiting room.
                Assert.True(App.Until(() => vote.votePhase.voteTime == VoteTime.WAIT_ROOM));
            }

            /// <summary>Bruno joins, Alice starts; both see the vote.</summary>
            public void Start()
            {
                // With Bruno added there are two participants, and then Alice can start.
                Send(bruno, "addVoteParticipant", "{\"id\":2,\"name\":\"Bruno\"}");
                Assert.True(App.Until(() => vote.voteManagerData.participants.Count == 2));
                Do("wait 0.3", "click " + W + "/StartButton");
                // The wait covers the animations too, so the next clicks do not land on moving
                // panels.
                Assert.True(App.Until(() => vote.votePhase.voteTime == VoteTime.VOTING && !vote.votePhase.buttonManager.animationControllerVoting.IsPlaying() && !vote.votePanel.animationController.IsPlaying()));
                Assert.Equal("{\"stateVote\":\"voting\"}", App.Receive(bruno, "changeVoteState"));
            }

            /// <summary>Alice validates her ballot, Bruno sends his : the round's result.</summary>
            public JsonNode Round(string bruno, int phase = 0, int remake = 0, string comment = "")
            {
                Assert.True(App.Until(() => !vote.votePhase.buttonManager.animationControllerVoting.IsPlaying()));
                Do("click " + V + "/Buttons/Voting/ValidateVoteButton");
                // Bruno's ballot uses phase both as the subject id and as the vote phase, plus the
                // remake count.
                Send(this.bruno, "newVote", Ballot(2, phase, phase, remake, bruno, comment));
                // The round's result is read from the state change Bruno receives.
                JsonNode result = JsonNode.Parse(App.Receive(this.bruno, "changeVoteState"));
                ButtonsVoteManager buttons = vote.votePhase.buttonManager;
                // Returns only in RESULT with the result and ask-comment animations finished.
                Assert.True(App.Until(() => vote.votePhase.voteTime == VoteTime.RESULT && !buttons.animationControllerResult.IsPlaying() && !buttons.animationControllerAskComment.IsPlaying()));
                return result;
            }

            public void Dispose() => app.Dispose();
        }

        /// <summary>
        /// Blocks until the raw member's send is finished.
        /// </summary>
        static void Send(Ws ws, string action, string properties) => ws.Send(action, properties).GetAwaiter().GetResult();

        /// <summary>
        /// data goes into voteData as-is, so it must already be JSON text, such as "true", "[1]" or
        /// an object.
        /// </summary>
        static string Ballot(int user, int subject, int phase, int remake, string data, string comment = "") =>
            $"{{\"idUser\":{user},\"nameUser\":\"\",\"comment\":\"{comment}\",\"subject\":{{\"id\":{subject},\"name\":\"Idea\"}},\"phase\":{{\"votePhase\":{phase},\"remakeVotePhase\":{remake}}},\"voteData\":{data}}}";

        /// <summary>
        /// First component of type T on the path's object or its children.
        /// </summary>
        static T Under<T>(string path) where T : Component => GameObject.Find(path).GetComponentInChildren<T>();

        [Fact]
        public void J37_the_organiser_picks_notes_then_model_type_timer_and_title_and_the_room_opens()
        {
            using var board = new Board();
            // Validating without choosing notes leaves the vote CLOSE and sends no room to Bruno.
            board.Do("click Canvas/Vote/VoteTool/StartCancelButton", "wait 0.3", "click Canvas/Vote/SubjectSelector/SelectSubjectBorder/ValidateSubjectsButton");
            Assert.Equal(VoteTime.CLOSE, board.vote.votePhase.voteTime);
            Assert.Null(board.bruno.Take("openRoomVote"));

            board.Do("click Canvas/Vote/VoteTool/StartCancelButton");
            board.Open(VoteModelType.SWOT, VoteType.ALL, 1);
            JsonNode room = JsonNode.Parse(App.Receive(board.bruno, "openRoomVote"));
            // Open was given no title, and the room carries "No title". The timer item chosen by
            // the index arrives as timerMax.
            Assert.Equal(("ALL", 1, 60, "No title"), ((string)room["voteType"], (int)room["modelType"], (int)room["timerMax"], (string)room["title"]));
            Assert.Equal(new[] { "Idea one", "Idea two" }, room["subjects"].AsArray().Select(s => (string)s["name"]));
            // The program announces its own member to the others once the room opens.
            Assert.Equal("{\"id\":1,\"name\":\"Alice\"}", App.Receive(board.bruno, "addVoteParticipant"));
            Assert.Contains("Name [text \"Alice\"]", board.app.Do("show " + W));
        }

        [Fact]
        public void J38_a_participant_joins_the_waiting_room_from_the_notification_then_leaves_it()
        {
            // The program is Bruno. Alice's room and participation arrive before the notification
            // is checked.
            using var board = new Board("token-2");
            Send(board.alice, "openRoomVote", "{\"voteType\":\"OBO\",\"modelType\":3,\"subjects\":[{\"id\":0,\"name\":\"Idea one\"}],\"timerMax\":10,\"idVoteViewer\":-1,\"title\":\"Go\"}");
            Send(board.alice, "addVoteParticipant", "{\"id\":1,\"name\":\"Alice\"}");
            App.Receive(board.alice, "addVoteParticipant");
            Assert.True(App.Until(() => board.vote.votePhase.notifJoinObj.activeSelf));
            // Joining from the notification announces the program's member id 2 to the others.
            board.Do("click Canvas/Vote/NotificationVote/JoinButton");
            Assert.Equal(2, (int)JsonNode.Parse(App.Receive(board.alice, "addVoteParticipant"))["id"]);
            Assert.True(App.Until(() => board.vote.votePhase.voteTime == VoteTime.WAIT_ROOM));
            string room = board.app.Do("show " + W);
            Assert.Contains("[UserWaitingProp idUser=1]", room);
            Assert.Contains("[UserWaitingProp idUser=2]", room);
            // For a participant, the waiting room lists both users but the start button is
            // inactive.
            Assert.Contains("StartButton (inactive)", room);

            board.Do("wait 0.3", "click " + W + "/LeaveButton");
            Assert.Equal(2, (int)JsonNode.Parse(App.Receive(board.alice, "removeVoteParticipant"))["id"]);
            // After leaving, the vote goes back to CLOSE and the join notification shows again.
            Assert.True(App.Until(() => board.vote.votePhase.voteTime == VoteTime.CLOSE && board.vote.votePhase.notifJoinObj.activeSelf));
        }

        [Fact]
        public void J39_each_model_sends_the_ballot_its_gesture_makes_and_the_timer_ends_a_round()
        {
            using var board = new Board();
            string S = V + "/Categories/SWOT(Clone)", P = V + "/Categories/POID_TOP(Clone)";
            // Each entry is a gesture, the ballot it must produce for Alice, and Bruno's ballot.
            // In SWOT, Weaknesses is clicked twice and so turned off, leaving Strengths 0 and
            // Threats 3, that is [0,3]. Choice 3 is sent as 2.
            var models = new (VoteModelType model, string[] gesture, string ballot, string bruno)[]
            {
                (VoteModelType.YN, new[] { "mouse down 960 540", "mouse drag 1100 540", "mouse drag 1300 540", "mouse up 1300 540" }, "true", "false"),
                (VoteModelType.SWOT, new[] { "click " + S + "/Strengths", "click " + S + "/Weaknesses", "click " + S + "/Weaknesses", "click " + S + "/Threats" }, "[0,3]", "[1]"),
                (VoteModelType.POID_TOP, new[] { "click \"" + P + "/Choice 3\"" }, "2", "0"),
                (VoteModelType.KANO, new[] { "mouse down 1110 690", "mouse up 1110 690" }, "{\"x\":0.25,\"y\":0.25}", "{\"x\":-0.25,\"y\":0.0}"),
            };
            foreach (var (model, gesture, ballot, bruno) in models)
            {
                board.Open(model, VoteType.OBO, 0);
                board.Start();
                board.Do(gesture);
                // The YN swipe casts the vote by itself; the other models need the validate
                // button.
                if (model == VoteModelType.YN) Assert.True(App.Until(() => board.vote.votePanel.hasVoted));
                else board.Do("click " + V + "/Buttons/Voting/ValidateVoteButton");
                // "1/2" means Alice has voted and Bruno has not yet.
                Assert.True(App.Until(() => board.vote.votePanel.stillVotingTxt.GetComponent<TMPro.TextMeshProUGUI>().text == "1/2"));
                if (model == VoteModelType.SWOT)
                {
                    // After validating, another category click does not make the validate button
                    // usable again.
                    board.Do("click " + S + "/Opportunities");
                    Assert.False(board.vote.votePanel.buttonManager.validateVoteBtn.interactable);
                }
                Send(board.bruno, "newVote", Ballot(2, 0, 0, 0, bruno));
                JsonNode votes = JsonNode.Parse(App.Receive(board.bruno, "changeVoteState"))["votes"];
                // Only Alice's entry among the votes is compared with the expected ballot.
                Assert.Equal(ballot, votes.AsArray().Single(v => (int)v["idUser"] == 1)["voteData"].ToJsonString());
                Assert.True(App.Until(() => board.vote.votePhase.voteTime == VoteTime.RESULT));
                // Cancelling and waiting for Start mode lets the next model open a fresh vote.
                board.Do("click Canvas/Vote/VoteTool/StartCancelButton");
                App.Receive(board.bruno, "cancelVote");
                Assert.True(App.Until(() => board.vote.voteTool.mode == VoteTool.Mode.Start));
            }

            // Nobody votes : the timer ends the round
            board.Open(VoteModelType.KANO, VoteType.OBO, 0);
            board.Start();
            // Timer index 0 starts the round at 10 seconds.
            Assert.Equal(10, board.vote.votePanel.timeLeft);
            JsonNode timedOut = JsonNode.Parse(App.Receive(board.bruno, "changeVoteState"));
            // With no ballots, the round ends by its timer: state "result" with zero votes, and
            // the timer shows 0.
            Assert.Equal(("result", 0), ((string)timedOut["stateVote"], timedOut["votes"].AsArray().Count));
            Assert.Contains("Timer [text \"0\"]", board.app.Do("show " + V + "/Timer"));

            // ALL : Bruno's timer runs out first; the results stop Alice's, and the next vote counts down once
            board.Do("click Canvas/Vote/VoteTool/StartCancelButton");
            App.Receive(board.bruno, "cancelVote");
            Assert.True(App.Until(() => board.vote.voteTool.mode == VoteTool.Mode.Start));
            board.Open(VoteModelType.KANO, VoteType.ALL, 0);
            board.Start();
            Send(board.bruno, "newVote", Ballot(2, 0, 0, 0, "{\"x\":0.1,\"y\":0.1}"));
            Send(board.bruno, "newTimeElapsed", "{\"time\":0}");
            App.Receive(board.bruno, "changeVoteState");
            // Bruno's ballot and his elapsed time of 0 end the ALL round, so the vote reaches END.
            Assert.True(App.Until(() => board.vote.votePhase.voteTime == VoteTime.END));
            // After 1.5 s the timer is hidden, so it is no longer counting.
            Assert.Contains("Timer (inactive)", board.app.Do("wait 1.5") + board.app.Do("show " + V + "/Timer"));
            board.Do("click Canvas/Vote/VoteTool/StartCancelButton");
            App.Receive(board.bruno, "cancelVote");
            board.Open(VoteModelType.KANO, VoteType.OBO, 0);
            board.Start();
            board.Do("wait 2.5");
            // Of the 10 seconds, 2.5 s later 7 to 8 remain, so the new vote counts down once per
            // second and not twice.
            Assert.InRange(board.vote.votePanel.timeLeft, 7, 8);
        }

        [Fact]
        public void J40_results_show_every_ballot_and_a_user_bubble_shows_that_users_answer()
        {
            using var board = new Board();
            board.Open(VoteModelType.KANO, VoteType.OBO, 1);
            board.Start();
            board.Do("mouse down 1110 690", "mouse up 1110 690");
            // Bruno's ballot carries the comment "Why not".
            board.Round("{\"x\":-0.25,\"y\":-0.25}", comment: "Why not");
            VotePosition kano = App.Find<VotePosition>();
            // Two tokens are shown, one for each ballot.
            Assert.Equal(2, kano.tokens.Count);

            // Bubble [1] is Bruno's. Selecting it shows his name and his token, the one drawn with
            // sprite 1, at (-0.25,-0.25).
            board.Do("click " + V + "/UserScroll/Users/UserBubble(Clone)[1]");
            Assert.Contains("Name [text \"Bruno\"]", board.app.Do("show " + V + "/Categories"));
            VoteToken shown = kano.tokens.Single(t => t.GetComponent<UnityEngine.UI.Image>().sprite == kano.sprites[1]);
            Assert.Equal(new Vector2(-0.25f, -0.25f), ((PositionVote)shown.voteData[0]).voteData);
            board.Do("click " + V + "/Buttons/ShowComment/ShowCommentButton");
            Assert.Equal("Why not", Under<TMPro.TextMeshProUGUI>(V + "/Comments/UserComment").text);

            // A touch on the detector hides the name bubble and the comment.
            board.Do("click " + V + "/TouchDetector");
            Assert.DoesNotContain("UsernameBubble", board.app.Do("show " + V + "/Categories"));
            Assert.False(board.vote.votePanel.commentManager.userComment.activeSelf);
        }

        [Fact]
        public void J41_a_comment_goes_with_ones_ballot_and_the_organiser_asks_one_that_comes_back()
        {
            using var board = new Board();
            board.Open(VoteModelType.KANO, VoteType.OBO, 1);
            board.Start();
            board.Do("mouse down 1110 690", "mouse up 1110 690", "click " + V + "/Buttons/Voting/AddCommentButton");
            // The comment cannot be sent while its field is empty.
            Assert.False(board.vote.votePanel.buttonManager.validateCommentBtn.interactable);
            board.Do("type " + V + "/Comments/CommentInput Too costly", CloseKey);
            // The send-comment button is pressed only after its animation ends.
            Assert.True(App.Until(() => !board.vote.votePhase.buttonManager.animationControllerSendComment.IsPlaying()));
            board.Do("click " + V + "/Buttons/SendComment/ValidateCommentButton");
            JsonNode votes = board.Round("{\"x\":0.0,\"y\":0.0}")["votes"];
            // Alice's comment travels inside her ballot.
            Assert.Equal("Too costly", (string)votes.AsArray().Single(v => (int)v["idUser"] == 1)["comment"]);

            board.Do("click " + V + "/UserScroll/Users/UserBubble(Clone)[1]", "click " + V + "/Buttons/AskComment/AskCommentButton");
            JsonNode ask = JsonNode.Parse(App.Receive(board.bruno, "askComment"));
            // The organiser asks Bruno, user 2, for a comment on subject 0 in the first pass of
            // the round.
            Assert.Equal((2, 0, 0), ((int)ask["idUser"], (int)ask["idSubject"], (int)ask["remakePhase"]));
            Send(board.bruno, "sendComment", "{\"idUser\":2,\"idSubject\":0,\"remakePhase\":0,\"comment\":\"Cheap\"}");
            // The comment icon on Bruno's bubble shows once his reply arrives.
            Assert.True(App.Until(() => board.vote.votePanel.userBubbleManager.userBubbles[1].iconComment.activeSelf));
            board.Do("click " + V + "/Buttons/ShowComment/ShowCommentButton");
            Assert.Equal("Cheap", Under<TMPro.TextMeshProUGUI>(V + "/Comments/UserComment").text);
        }

        [Fact]
        public void J42_remake_next_end_with_results_per_subject_close_and_cancel()
        {
            using var board = new Board();
            board.Open(VoteModelType.KANO, VoteType.OBO, 1, "Priorities");
            board.Start();
            board.Do("mouse down 1110 690", "mouse up 1110 690");
            board.Round("{\"x\":0.1,\"y\":0.1}");
            board.Do("click " + V + "/Buttons/Result/RemakeButton");
            Assert.Equal("{\"stateVote\":\"remake\"}", App.Receive(board.bruno, "changeVoteState"));
            // Remake raises the remake counter to 1 and clears the program's vote.
            Assert.True(App.Until(() => board.vote.voteManagerData.phase.remakeVotePhase == 1 && !board.vote.votePanel.hasVoted));
            board.Do("mouse down 1000 600", "mouse up 1000 600");
            // The remade round of subject 0 sends phase 0 and remake 1.
            board.Round("{\"x\":0.2,\"y\":0.2}", 0, 1);
            board.Do("click " + V + "/Buttons/Result/NextButton");
            Assert.Equal("{\"stateVote\":\"next\"}", App.Receive(board.bruno, "changeVoteState"));
            Assert.True(App.Until(() => board.vote.votePanel.subjectNameTxt.text == "Idea two"));
            board.Do("mouse down 900 500", "mouse up 900 500");
            // Next moves on to subject 1, "Idea two".
            board.Round("{\"x\":0.3,\"y\":0.3}", 1);

            board.Do("click " + V + "/Buttons/Result/EndVoteButton");
            // Three results: subject 0 twice (first pass and remake) and subject 1 once, in the
            // order the dropdown lists them.
            Assert.Equal(3, JsonNode.Parse(App.Receive(board.bruno, "changeVoteState"))["results"].AsArray().Count);
            Assert.True(App.Until(() => board.vote.votePhase.voteTime == VoteTime.END));
            Assert.Equal(new[] { "Idea one", "Idea one", "Idea two" }, board.vote.votePanel.dropdownSubjectObj.GetComponent<TMPro.TMP_Dropdown>().options.Select(o => o.text));
            // Picking item 2 shows Idea two's result. Token 1 holds Bruno's (0.3,0.3), and the
            // vote phase goes back to 1.
            board.Do("click " + V + "/SubjectDropdown", $"click \"{V}/SubjectDropdown/Dropdown List/Item 2: Idea two\"");
            VotePosition kano = App.Find<VotePosition>();
            Assert.True(App.Until(() => kano.transform.childCount == 3));
            Assert.Equal(new Vector2(0.3f, 0.3f), ((PositionVote)kano.tokens[1].voteData[0]).voteData);
            Assert.Equal(1, board.vote.voteManagerData.phase.votePhase);

            board.Do("click " + V + "/Buttons/End/CloseVoteButton");
            JsonNode closed = JsonNode.Parse(App.Receive(board.bruno, "newVoteViewer"));
            // Closing sends a board with the title "Priorities" and all three results.
            Assert.Equal(("Priorities", 3), ((string)closed["title"], closed["results"].AsArray().Count));

            // The tool still offers to cancel after a close; then a cancel while the timer runs : the next vote has its own timer and ballot
            board.Do("click Canvas/Vote/VoteTool/StartCancelButton");
            App.Receive(board.bruno, "cancelVote");
            Assert.True(App.Until(() => board.vote.voteTool.mode == VoteTool.Mode.Start));
            board.Open(VoteModelType.KANO, VoteType.OBO, 3);
            board.Start();
            // A vote cast and then cancelled while its timer runs.
            board.Do("mouse down 1110 690", "mouse up 1110 690", "click " + V + "/Buttons/Voting/ValidateVoteButton", "click Canvas/Vote/VoteTool/StartCancelButton");
            App.Receive(board.bruno, "cancelVote");
            Assert.True(App.Until(() => board.vote.voteTool.mode == VoteTool.Mode.Start && board.vote.votePhase.voteTime == VoteTime.VOTING));
            board.Open(VoteModelType.KANO, VoteType.OBO, 0);
            board.Start();
            // The next vote starts from 10 seconds with no ballot.
            Assert.Equal((10, false), (board.vote.votePanel.timeLeft, board.vote.votePanel.hasVoted));
        }

        [Fact]
        public void J43_a_participant_coming_back_during_a_round_gets_the_running_vote_and_votes()
        {
            // The program is Bruno. A raw Bruno socket joins the vote before the program enters,
            // and the round is already voting with time 50 and Alice's ballot in.
            using var board = new Board("token-2", b =>
            {
                Send(b.alice, "openRoomVote", "{\"voteType\":\"OBO\",\"modelType\":2,\"subjects\":[{\"id\":0,\"name\":\"Idea one\"},{\"id\":1,\"name\":\"Idea two\"}],\"timerMax\":60,\"idVoteViewer\":-1,\"title\":\"Budget\"}");
                Send(b.alice, "addVoteParticipant", "{\"id\":1,\"name\":\"Alice\"}");
                App.Receive(b.chloe, "openRoomVote");
                Send(b.chloe, "addVoteParticipant", "{\"id\":3,\"name\":\"Chloe\"}");
                Ws bruno = Task.Run(() => b.app.server.SignIn("token-2", 2)).Result;
                Send(bruno, "brainstorm joined", new JsonObject { ["code"] = b.code, ["idEntity"] = "1" }.ToJsonString());
                Send(bruno, "addVoteParticipant", "{\"id\":2,\"name\":\"Bruno\"}");
                // Alice's socket takes three addVoteParticipant messages, one each for Alice,
                // Chloe and Bruno.
                for (int i = 0; i < 3; i++) App.Receive(b.alice, "addVoteParticipant");
                Send(b.alice, "changeVoteState", "{\"stateVote\":\"voting\"}");
                Send(b.alice, "newTimeElapsed", "{\"time\":50}");
                Send(b.alice, "newVote", Ballot(1, 0, 0, 0, "1"));
                App.Receive(b.alice, "noMoreVote");
            });
            Assert.True(App.Until(() => board.vote.votePhase.voteTime == VoteTime.VOTING));
            Assert.Equal("Idea one", board.vote.votePanel.subjectNameTxt.text);
            // The program enters mid-round and shows the running subject and timer.
            Assert.InRange(int.Parse(board.vote.votePanel.timerTxt.GetComponent<TMPro.TMP_Text>().text), 45, 50);
            // Title "Budget" and three bubbles: Alice, Chloe and Bruno.
            Assert.Equal(("Budget", 3), (board.vote.voteTool.titleVote.text, board.vote.votePanel.userBubbleManager.userBubbles.Count));
            Assert.True(App.Until(() => !board.vote.votePhase.buttonManager.animationControllerVoting.IsPlaying()));
            board.Do("click \"" + V + "/Categories/POID_TOP(Clone)/Choice 4\"", "click " + V + "/Buttons/Voting/ValidateVoteButton");
            // The program's ballot brings the count of votes to 2.
            Assert.Equal("{\"nbVoted\":2}", App.Receive(board.alice, "noMoreVote"));
        }

        [Fact]
        public void J44_vote_boards_load_come_on_close_open_move_and_go()
        {
            // The program is Chloe. Alice and Bruno finish a vote and close it before she enters,
            // so its board is loaded on entry.
            using var board = new Board("token-3", b =>
            {
                Send(b.alice, "openRoomVote", "{\"voteType\":\"OBO\",\"modelType\":2,\"subjects\":[{\"id\":0,\"name\":\"Idea one\"}],\"timerMax\":60,\"idVoteViewer\":-1,\"title\":\"Budget\"}");
                Send(b.alice, "addVoteParticipant", "{\"id\":1,\"name\":\"Alice\"}");
                App.Receive(b.bruno, "openRoomVote");
                Send(b.bruno, "addVoteParticipant", "{\"id\":2,\"name\":\"Bruno\"}");
                for (int i = 0; i < 2; i++) App.Receive(b.alice, "addVoteParticipant");
                Send(b.alice, "changeVoteState", "{\"stateVote\":\"voting\"}");
                App.Receive(b.bruno, "changeVoteState");
                Send(b.alice, "newVote", Ballot(1, 0, 0, 0, "3"));
                Send(b.bruno, "newVote", Ballot(2, 0, 0, 0, "3"));
                for (int i = 0; i < 2; i++) App.Receive(b.alice, "changeVoteState");
                Send(b.alice, "closeVote", "{\"x\":0,\"y\":0}");
                App.Receive(b.alice, "newVoteViewer");
            });
            string manager = "VoteViewers/VoteViewerManager(Clone)";
            Assert.True(App.Until(() => GameObject.Find(manager) != null));
            // Chloe, who did not organise, cannot delete the board.
            Assert.Contains("DeleteButton [image] [button disabled]", board.app.Do("show " + manager));
            board.Do("click " + manager + "/Icons/IconVoteViewer(Clone)");
            Assert.True(App.Until(() => App.Find<VoteViewer>() != null));
            // Both ballots were "3", which is Choice 4, so its count shows 2.
            Assert.Contains("Count [text \"2\"]", board.app.Do("wait 0.3") + board.app.Do("show \"" + manager + "/Viewers/VoteViewer(Clone)/VotePanel/Categories/POID_TOP(Clone)/Choice 4\""));

            // From the first drag point (960,594) to (1176,702) is 216 by 108 px, which is 2 by 1
            // units from the board's (0,0).
            board.Do("mouse down 959 594", "mouse drag 960 594", "mouse drag 1068 648", "mouse drag 1176 702", "mouse up 1176 702");
            JsonNode moved = JsonNode.Parse(App.Receive(board.alice, "moveVoteViewer"));
            Assert.Equal((1, true), ((int)moved["id"], (bool)moved["isMoving"]));
            while ((bool)moved["isMoving"]) moved = JsonNode.Parse(App.Receive(board.alice, "moveVoteViewer"));
            Assert.Equal((2.0, 1.0), (Math.Round((double)moved["position"]["x"], 3), Math.Round((double)moved["position"]["y"], 3)));

            Send(board.alice, "openRoomVote", "{\"voteType\":\"OBO\",\"modelType\":3,\"subjects\":[{\"id\":0,\"name\":\"Idea two\"}],\"timerMax\":60,\"idVoteViewer\":-1,\"title\":\"Go\"}");
            Send(board.alice, "closeVote", "{\"x\":0,\"y\":0}");
            // A second vote opened and closed at once adds a second board.
            Assert.True(App.Until(() => board.vote.voteViewerCollector.managerList.Count == 2));
            Send(board.alice, "removeVoteViewer", "{\"id\":1}");
            // Removing board 1 leaves only the one titled "Go".
            Assert.True(App.Until(() => board.vote.voteViewerCollector.managerList.Select(m => m.title).SequenceEqual(new[] { "Go" })));
        }

        [Fact]
        public void FlexibleAnimationController_tweens_over_its_duration_and_calls_back_once_there()
        {
            using var app = new App();
            var obj = new GameObject("Panel", typeof(RectTransform));
            var controller = obj.AddComponent<FlexibleAnimationController>();
            // Animates the y position from -100 to 100.
            controller.animateOnPosY = true;
            controller.SetStartPosY(-100);
            controller.SetEndPosY(100);
            string done = null;
            controller.SetAnimationState(true, s => done = s);
            // After one frame the tween is running and y lies strictly between the two ends.
            Engine.Frame();
            RectTransform rect = obj.GetComponent<RectTransform>();
            Assert.True(controller.IsPlaying());
            Assert.InRange(rect.anchoredPosition.y, -99, 99);
            Assert.True(App.Until(() => done != null));
            // The callback gets "True", y ends at 100, and the tween stops.
            Assert.Equal(("True", 100f, false), (done, rect.anchoredPosition.y, controller.IsPlaying()));

            done = null;
            controller.SetAnimationState(true, s => done = s);
            Assert.True(App.Until(() => done == "True" && !controller.IsPlaying(), 1));
            controller.SetAnimationState(false, s => done = s);
            // Reset puts the state back to false and y back to -100, with no tween running.
            controller.Reset();
            Assert.Equal((false, -100f, false), (controller.GetAnimationState(), rect.anchoredPosition.y, controller.IsPlaying()));
            // On an inactive object, setting the state jumps straight to the end and calls the
            // callback before returning.
            obj.SetActive(false);
            controller.SetAnimationState(true, s => done = s);
            Assert.Equal(("True", 100f), (done, rect.anchoredPosition.y));
        }
    }
}
