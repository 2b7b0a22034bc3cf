// Tests of the UniNote client: the user log (J2) and the lobby (J3-J16) through the start's scene, a second member as raw Ws.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace UniNote.Tests
{
    /// <summary>
    /// Drives the client end to end: each test builds an App, seeds data over app.server.Rest with
    /// a member's token, acts through text commands given to app.Do, and polls the scene with
    /// App.Until until the expected state appears. A second member is signed in as a raw Ws, so a
    /// test can read what the client broadcasts with App.Receive or Take and push events to the
    /// client with Send. The helpers assume an order: data is created before Lobby opens, because
    /// Lobby waits for an exact widget count, and the socket is signed in before the actions whose
    /// broadcasts it reads. Several broadcast payloads are JSON text wrapped in a JSON string, so
    /// they are parsed twice.
    /// </summary>
    public class LobbyTests
    {
        #region Helpers
        /// <summary>
        /// Runs the async call on the thread pool and blocks on it, so its continuations never need
        /// to post back to the test thread that is waiting; an exception from the task surfaces
        /// through GetResult.
        /// </summary>
        static T Sync<T>(Func<Task<T>> f) => Task.Run(f).GetAwaiter().GetResult();
        /// <summary>
        /// Same as above for calls with no result, such as sending a socket event.
        /// </summary>
        static void Sync(Func<Task> f) => Task.Run(f).GetAwaiter().GetResult();

        /// <summary>
        /// Waits for exactly the given number of widgets, so seed every brainstorm before calling
        /// it; a count that differs from what the server returns makes the Until fail.
        /// </summary>
        static LobbyManager Lobby(App app, int widgets)
        {
            app.Do("click Canvas/LobbyButton");
            app.Do("wait 0.5");
            // The pattern binds l only once a LobbyManager exists, so while the lobby scene is
            // still loading the lambda returns false instead of throwing.
            Assert.True(App.Until(() => App.Find<LobbyManager>() is LobbyManager l && l.brainstormGrid.transform.childCount == widgets));
            return App.Find<LobbyManager>();
        }

        /// <summary>Opens the create panel once the member list the lobby asked for at its start has come (the panel lists it when it
        /// first opens).</summary>
        static void OpenCreate(App app)
        {
            CreateBrainstormPanel panel = Player.Find("Canvas/CreateBrainstormPanel").GetComponent<CreateBrainstormPanel>();
            // jsonMembers is private and is read by reflection; if the field is renamed, GetField
            // returns null and the GetValue call below throws inside the Until.
            var members = typeof(CreateBrainstormPanel).GetField("jsonMembers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            Assert.True(App.Until(() => members.GetValue(panel) != null), "no member list");
            app.Do("click Canvas/CreateButton");
        }

        /// <summary>
        /// The index follows sibling order in the grid, so tests that check names by index depend
        /// on the order the lobby adds the widgets.
        /// </summary>
        static BrainstormInfo Widget(int i) => App.Find<LobbyManager>().brainstormGrid.transform.GetChild(i).GetComponent<BrainstormInfo>();

        /// <summary>
        /// Unity's GetComponentsInChildren skips inactive objects by default, so the count covers
        /// only comments that are actually shown, in hierarchy order.
        /// </summary>
        static BrainstormCommentObject[] Comments() => Player.Find("Canvas/RightPanel/CommentsTab/Viewport/Comments").GetComponentsInChildren<BrainstormCommentObject>();

        /// <summary>A brainstorm of Alice (1) with Bruno (2) invited as participant.</summary>
        static JsonNode Create(App app, string name = "Ideas", string image = " ") => Sync(() => app.server.Rest("token-1", "brainstorms/create.php",
            ("name", name), ("brainstormDate", "2030-06-20 09:30"), ("idBrainstormBackground", "2"), ("participant", "[{\"idMb\":2,\"idBrRl\":3}]"), ("imageID", image)));

        /// <summary>
        /// An empty parent makes a top-level comment; a comment id makes an answer to it. The token
        /// picks the author, and the returned JSON carries idComment.
        /// </summary>
        static JsonNode Comment(App app, string token, JsonNode brainstorm, string text, string parent = "") => Sync(() => app.server.Rest(token,
            "brainstorms/comments/create.php", ("idBrainstorm", brainstorm["idBrainstorm"].ToString()), ("comment", text), ("idParentComment", parent)));

        /// <summary>
        /// Member 2 signs in on a socket of his own; the tests then read from it the events the
        /// client sends to the other members.
        /// </summary>
        static Ws Bruno(App app) => Sync(() => app.server.SignIn("token-2", 2));

        /// <summary>What hovering a comment does (its EventTrigger): the comment menu for it.</summary>
        static void Hover( BrainstormCommentObject comment)
        {
            SetCommentMenu menu = Player.Find("Canvas/CommentMenu").GetComponent<SetCommentMenu>();
            // The check gets the comment itself and the menu only its anchor, and it runs first,
            // so the menu is set up for this comment before it is shown.
            menu.CheckCommentAccessibility(comment);
            menu.ShowCommentMenu(comment.menuAnchor);
        }

        /// <summary>The lobby with one brainstorm, selected, once its comments are shown.</summary>
        static void Select(App app, int comments)
        {
            Lobby(app, 1);
            // An unindexed path picks the first clone, the only widget here.
            app.Do("click Canvas/Viewport/BrainstormGrid/BrainstormWidget(Clone)");
            Assert.True(App.Until(() => Comments().Length == comments));
        }

        /// <summary>
        /// An answer keeps its text in the answer variant and a top-level comment in the classic
        /// one; this reads whichever variant is active, so callers need not know which kind the
        /// comment is.
        /// </summary>
        static string Text(BrainstormCommentObject c) => c.classicComment.activeSelf ? c.classicCommentText.text : c.answerCommentText.text;
        #endregion

        [Fact]
        public void J2_the_user_log_keeps_lines_and_errors_in_the_data_folder_and_a_failed_request_skips_its_callback()
        {
            using var app = new App();
            bool called = false;
            UserLogManager.Instance.AddLog("hello log");
            // No brainstorm 99 exists in this test, so the request fails; the test later checks
            // that the callback never ran and that the failure was logged.
            ApiManager.Instance.SendRequest("/v1/entity/brainstorms/delete.php", _ => called = true, new SerializableDictionary<string, string> { { "idBrainstorm", "99" } });
            string file = Path.Combine(AppStart.settings.dataFolder, "LogFile.txt");
            // The failure is written in the background, so the test polls the file until the line
            // appears.
            Assert.True(App.Until(() => File.ReadAllText(file).Contains("delete.php failed")));
            // Warnings must stay out of the user log, as checked below.
            Debug.LogWarning("only a warning");
            // Console printing is off only for the click and is turned back on straight after.
            Debug.printLogs = false;
            app.Do("click Canvas/UserLogButton");
            Debug.printLogs = true;
            string log = File.ReadAllText(file);
            // The expected substring comes first in Assert.Contains: the whole LogFile.txt text
            // must appear inside Player.log.
            Assert.Contains(log, File.ReadAllText(Path.Combine(AppStart.settings.dataFolder, "Player.log")));
            Assert.False(called);
            Assert.Contains("| hello log", log);
            Assert.Contains("[Error] Request /v1/entity/brainstorms/delete.php failed", log);
            Assert.DoesNotContain("only a warning", log);
            // The end marker is there only after the button click, so the click is what closes the
            // log.
            Assert.EndsWith("END LOGS FILE -----------------", log);
        }

        [Fact]
        public void J3_the_lobby_lists_my_brainstorms_with_their_status_and_indexes_them()
        {
            // Logs in as member 2, the participant that Create invites, so his lobby lists the
            // brainstorms organised by member 1.
            using var app = new App("token-2");
            string id = Create(app)["idBrainstorm"].ToString();
            Create(app, "Kanban retrospective");
            Lobby(app, 2);
            Assert.Equal(new[] { "Ideas", "Kanban retrospective" }, new[] { Widget(0), Widget(1) }.Select(w => w.brainstormName.text));
            // The stored "2030-06-20 09:30" is shown day first, "20-06-2030". A brainstorm that
            // has not started shows the wait badge and hides the started one.
            Assert.Equal(("20-06-2030", "Alice Martin", true, false), (Widget(0).dateText.text, Widget(0).organisatorName.text, Widget(0).wait.activeSelf, Widget(0).started.activeSelf));
            // SearchBrainstorm maps the numeric brainstorm id, parsed from the REST reply, to the
            // very widget at index 0.
            Assert.Same(Widget(0).gameObject, App.Find<SearchBrainstorm>().GetBrainstormObject(int.Parse(id)));
        }

        [Fact]
        public void J4_search_shows_the_widgets_whose_names_match_after_four_letters()
        {
            using var app = new App();
            Create(app);
            Create(app, "Kanban retrospective");
            Lobby(app, 2);
            GameObject ideas = Widget(0).gameObject, kanban = Widget(1).gameObject;
            // "Kan" is three letters, so after 1.5 s both widgets must still be visible.
            app.Do("type Canvas/Search/SearchField Kan");
            app.Do("wait 1.5");
            Assert.True(ideas.activeSelf && kanban.activeSelf);
            // "retrospective" matches only the second name, so the first widget is hidden once the
            // filter runs.
            app.Do("type Canvas/Search/SearchField retrospective");
            Assert.True(App.Until(() => !ideas.activeSelf));
            Assert.True(kanban.activeSelf);
            // A type command with no text empties the field, and every widget is visible again at
            // once, without waiting.
            app.Do("type Canvas/Search/SearchField");
            Assert.True(ideas.activeSelf);
        }

        [Fact]
        public void J5_selecting_a_brainstorm_shows_its_details_participants_and_comments_on_desktop_and_mobile()
        {
            using (var app = new App())
            {
                var brainstorm = Create(app);
                Comment(app, "token-2", brainstorm, "Hello from Bruno");
                Lobby(app, 1);
                app.Do("click Canvas/Viewport/BrainstormGrid/BrainstormWidget(Clone)");
                Assert.True(App.Until(() => Comments().Length == 1));
                // The right panel shows the selected brainstorm's name, and the comment shows its
                // author's name in the classic (top-level) layout.
                Assert.Equal(("Ideas", "Bruno Petit"), (Player.Find("Canvas/RightPanel/BrainstormName").GetComponent<TMPro.TMP_Text>().text, Comments()[0].classicName.text));
                var participants = Player.Find("Canvas/RightPanel/ParticipantsTab").GetComponentsInChildren<BrainstormParticipantObject>();
                // The organiser comes first and the invitee second, each with the invitation text
                // shown in the app.
                Assert.Equal(new[] { "Alice Martin accepted", "Bruno Petit no reponse" }, participants.Select(p => p.participantName.text + " " + p.participantInv.text));
            }
            // On the mobile layout, details, participants and comments are shown inside the
            // selected tile rather than in a right panel.
            using (var app = new App("token-2", "Mobile"))
            {
                Create(app, "Kanban retrospective");
                Create(app, "Roadmap");
                var brainstorm = Create(app);
                foreach (string text in new[] { "Hello from Alice", "Budget", "Timing" }) Comment(app, "token-1", brainstorm, text);
                Lobby(app, 3);
                const string third = "Canvas/Viewport/BrainstormGrid/BrainstormWidget(Clone)[2]";
                // Before any scrolling, the third tile lies outside the screen and the click
                // reports that.
                Assert.Contains("(hit: off screen)", app.Do("click " + third));
                // Neither command is valid, so each reply must start with "error: ".
                foreach (string command in new[] { "scroll down", "click " + third.Replace("[2]", "[third]") }) Assert.StartsWith("error: ", app.Do(command));
                app.Do("mouse drag 560 860");
                // After the drag, six scroll steps of -120 must bring the third tile into reach
                // for the click that follows.
                for (int i = 0; i < 6; i++) app.Do("scroll -120");
                app.Do("click " + third);
                app.Do("click Canvas/ParticipantsButton");
                app.Do("click Canvas/CommentsButton");
                // Two participants (organiser and invitee) and the three seeded comments must
                // appear under the tile itself.
                Assert.True(App.Until(() => Widget(2).participantParent.childCount == 2 && Widget(2).commentParent.childCount == 3));
                Assert.True(Widget(2).btnsObject.activeSelf);
                app.Do("type " + third + "/Details/CommentInputField From my phone");
                app.Do("click " + third + "/Details/SendCommentButton");
                // The comment sent from the tile is added to the same tile's list, giving 4.
                Assert.True(App.Until(() => Widget(2).commentParent.childCount == 4), "the comment is shown on the selected widget");
                app.Do("click " + third + "/Details/Viewport/Comments/Comment(Clone)");
                app.Do("scroll -120");
                // Index [3] is the fourth comment, the one just sent; after one more scroll step
                // it must be clickable.
                Assert.DoesNotContain("error", app.Do("click " + third + "/Details/Viewport/Comments/Comment(Clone)[3]"));
            }
        }

        [Fact]
        public void J6_a_created_brainstorm_appears_here_and_for_the_invited_member_with_his_role()
        {
            using var app = new App();
            // Signed in before the create, so the broadcast for the new brainstorm reaches this
            // socket.
            var bruno = Bruno(app);
            Lobby(app, 0);
            OpenCreate(app);
            app.Do("type Canvas/CreateBrainstormPanel/ThemeField Product ideas");
            app.Do("type Canvas/CreateBrainstormPanel/DateField 20-06-2030");
            // Only the first member in the list is invited; that is member 2, who receives the
            // widget below.
            app.Do("click Canvas/MemberList/Member(Clone)/Toggle");
            // Dropdown value 1 arrives in the broadcast as role 2.
            Player.Find("Canvas/MemberList/Member(Clone)/RoleDropdown").GetComponent<TMPro.TMP_Dropdown>().value = 1;
            app.Do("click Canvas/CreateBrainstormPanel/Backgrounds/SWOT");
            app.Do("click Canvas/CreateBrainstormPanel/ValidateButton");
            Assert.True(App.Until(() => App.Find<LobbyManager>().brainstormGrid.transform.childCount == 1));
            Assert.False(Player.Find("Canvas/CreateBrainstormPanel").activeSelf || Player.Find("Canvas/MemberList").activeSelf);
            Assert.DoesNotContain("error", app.Do("click Canvas/Viewport/BrainstormGrid/BrainstormWidget(Clone)"));
            // Opening the panel again must reset the member list: all 3 selectors are back and the
            // first is no longer checked.
            app.Do("click Canvas/CreateButton");
            var list = Player.Find("Canvas/MemberList").GetComponent<MemberSelectorManager>();
            Assert.True(list.gameObject.activeSelf && list.memberSelectors.Count == 3 && !list.memberSelectors[0].toggle.isOn);
            app.Do("click Canvas/CreateBrainstormPanel/CloseButton");
            Assert.False(list.gameObject.activeSelf);
            Assert.Equal(("Product ideas", "20-06-2030", 1), (Widget(0).brainstormName.text, Widget(0).dateText.text, Widget(0).properties.idBrainstormRole));
            // The event carries the widget as JSON text inside a JSON string: the first parse
            // gives the string, the second the object.
            var widget = JsonNode.Parse((string)JsonNode.Parse(App.Receive(bruno, "create brainstorm widget")));
            // SWOT is sent as background 2, the invitation starts at state 1, and with no photo
            // picked the image id is a single space.
            Assert.Equal(("Product ideas", 2, 1, 2, " "), ((string)widget["name"], (int)widget["idBrainstormBackground"], (int)widget["idInvState"], (int)widget["idBrainstormRole"], (string)widget["imageID"]));
        }

        [Fact]
        public void J7_an_edit_updates_the_widgets_and_a_removed_member_loses_his()
        {
            using var app = new App();
            var bruno = Bruno(app);
            Create(app);
            Lobby(app, 1);
            // The call command has to answer with an error here.
            Assert.StartsWith("error: ", app.Do("call BrainstormOptionsManager.SetBrainstormInfo"));
            CreateBrainstormPanel create = Player.Find("Canvas/CreateBrainstormPanel").GetComponent<CreateBrainstormPanel>();
            // Opens the edit panel for the only brainstorm and waits until it is filled from the
            // server: a member checked and two participants loaded.
            void Edit()
            {
                app.Do("click Canvas/Viewport/BrainstormGrid/BrainstormWidget(Clone)");
                app.Do("click Canvas/RightPanel/OptionsButton");
                app.Do("click Canvas/BrainstormOptions/EditButton");
                Assert.True(App.Until(() => App.Find<MemberSelector>() is MemberSelector m && m.toggle.isOn && create.participants.Count == 2));
                app.Do("wait 0.3");
            }
            Edit();
            // Background id 2 from Create shows as selector index 1; below, Empty is sent as id 1
            // and later reads back as index 0, so index is id minus 1.
            Assert.Equal(("Ideas", 1), (create.brainstormTheme.text, create.chooseBrainstormBkgd.i));
            app.Do("click Canvas/CreateBrainstormPanel/ValidateButton");
            app.Do("wait 0.5");
            // Validating an edit with no change must not broadcast an update within the half
            // second waited.
            Assert.Null(bruno.Take("update brainstorm widget"));
            Edit();
            app.Do("type Canvas/CreateBrainstormPanel/ThemeField Better ideas");
            app.Do("click Canvas/CreateBrainstormPanel/Backgrounds/Empty");
            app.Do("click Canvas/CreateBrainstormPanel/ValidateButton");
            var update = JsonNode.Parse((string)JsonNode.Parse(App.Receive(bruno, "update brainstorm widget")));
            Assert.Equal(("Better ideas", 1), ((string)update["name"], (int)update["idBrainstormBackground"]));
            Assert.Equal("Better ideas", Widget(0).brainstormName.text);
            Edit();
            // Checks the second member, then closes without validating; the next Edit shows it
            // unchecked again, so closing drops the change.
            app.Do("click Canvas/MemberList/Member(Clone)[1]/Toggle");
            app.Do("click Canvas/CreateBrainstormPanel/CloseButton");
            Edit();
            Assert.Equal((0, false), (create.chooseBrainstormBkgd.i, Player.Find("Canvas/MemberList/Member(Clone)[1]/Toggle").GetComponent<UnityEngine.UI.Toggle>().isOn));
            // Unchecks the first member, member 2, so validating removes him and his socket must
            // receive the delete event.
            app.Do("click Canvas/MemberList/Member(Clone)/Toggle");
            app.Do("click Canvas/CreateBrainstormPanel/ValidateButton");
            App.Receive(bruno, "delete brainstorm widget");
        }

        [Fact]
        public void J8_delete_asks_first_then_removes_the_widget_here_and_for_the_others()
        {
            using var app = new App();
            var bruno = Bruno(app);
            string id = Create(app)["idBrainstorm"].ToString();
            Create(app, "Kanban retrospective");
            Lobby(app, 2);
            app.Do("click Canvas/Viewport/BrainstormGrid/BrainstormWidget(Clone)");
            app.Do("click Canvas/RightPanel/OptionsButton");
            app.Do("click Canvas/BrainstormOptions/DeleteButton");
            Assert.True(Player.Find("Canvas/DeletePanel").activeSelf);
            // Cancel must send nothing: no delete event reaches the socket in the half second
            // waited.
            app.Do("click Canvas/DeletePanel/CancelButton");
            app.Do("wait 0.5");
            Assert.Null(bruno.Take("delete brainstorm widget"));
            // DeleteButton is clicked again straight away, without going back through the options
            // button.
            app.Do("click Canvas/BrainstormOptions/DeleteButton");
            app.Do("click Canvas/DeletePanel/ConfirmButton");
            // The delete event carries the deleted brainstorm's id, wrapped in a JSON string like
            // the other widget events.
            Assert.Equal(id, JsonNode.Parse((string)JsonNode.Parse(App.Receive(bruno, "delete brainstorm widget")))["idBrainstorm"].ToString());
            Assert.True(App.Until(() => App.Find<LobbyManager>().brainstormGrid.transform.childCount == 1));
            Assert.Equal("Kanban retrospective", Widget(0).brainstormName.text);
            // The right panel closes because the brainstorm it showed is gone.
            Assert.False(Player.Find("Canvas/RightPanel").activeSelf);
        }

        [Fact]
        public void J9_an_invited_member_declines_one_brainstorm_after_confirming_and_accepts_another()
        {
            using var app = new App("token-2");
            string declined = Create(app)["idBrainstorm"].ToString(), accepted = Create(app, "Kanban retrospective")["idBrainstorm"].ToString();
            Lobby(app, 2);
            // Reads the invitation state as the organiser; index 1 is the invitee, since
            // participants list the organiser first. The state is 1 before answering, 3 after
            // declining, and 2 after accepting.
            int State(string id) => (int)Sync(() => app.server.Rest("token-1", "brainstorms/participants.php", ("idBrainstorm", id)))[1]["idInvitationState"];
            app.Do("click Canvas/Viewport/BrainstormGrid/BrainstormWidget(Clone)");
            // Join stays hidden until the invitation is accepted.
            Assert.False(Player.Find("Canvas/RightPanel/JoinButton").activeSelf);
            app.Do("click Canvas/RightPanel/InvitationButtons/DeclineButton");
            app.Do("click Canvas/DeletePanel/CancelButton");
            // Cancel in the confirmation panel leaves the state at 1.
            Assert.Equal(1, State(declined));
            app.Do("click Canvas/RightPanel/InvitationButtons/DeclineButton");
            app.Do("click Canvas/DeletePanel/ConfirmButton");
            // The declined brainstorm leaves the grid, so the accepted one is now at index 0.
            Assert.True(App.Until(() => App.Find<LobbyManager>().brainstormGrid.transform.childCount == 1));
            Assert.Equal(3, State(declined));
            app.Do("click Canvas/Viewport/BrainstormGrid/BrainstormWidget(Clone)");
            app.Do("click Canvas/RightPanel/InvitationButtons/AcceptButton");
            Assert.True(App.Until(() => Player.Find("Canvas/RightPanel/JoinButton").activeSelf));
            Assert.Equal(2, State(accepted));
            app.Do("click Canvas/Viewport/BrainstormGrid/BrainstormWidget(Clone)");
            // Selecting the brainstorm again keeps Join visible; the accepted state is not lost on
            // reselect.
            Assert.True(Player.Find("Canvas/RightPanel/JoinButton").activeSelf);
        }

        [Fact]
        public void J10_joining_waits_in_the_waiting_room_until_the_organiser_opens_the_board_with_the_role()
        {
            using (var app = new App("token-2"))
            {
                // The join code from the create reply is what the organiser opens the room with
                // and what the client ends up in.
                string code = (string)Create(app)["code"];
                // The organiser's socket, used to open the board while the client waits.
                var alice = Sync(() => app.server.SignIn("token-1", 1));
                Lobby(app, 1);
                GameObject waitingRoom = Player.Find("Canvas/WaitingRoom");
                app.Do("click Canvas/Viewport/BrainstormGrid/BrainstormWidget(Clone)");
                app.Do("click Canvas/RightPanel/InvitationButtons/AcceptButton");
                Assert.True(App.Until(() => Player.Find("Canvas/RightPanel/JoinButton").activeSelf));
                app.Do("click Canvas/RightPanel/JoinButton");
                Assert.True(App.Until(() => waitingRoom.activeSelf));
                app.Do("click Canvas/WaitingRoom/LeaveButton");
                // Leave hides the waiting room at once, with no server round trip awaited.
                Assert.False(waitingRoom.activeSelf);
                app.Do("click Canvas/RightPanel/JoinButton");
                Assert.True(App.Until(() => waitingRoom.activeSelf));
                // Only when the organiser joins does the client leave the waiting room and load
                // the board scene.
                Sync(() => Scenario.Join(alice, code));
                Assert.True(App.Until(() => SceneManager.GetActiveScene().name == "Brainstorm-View"));
                // Create gives the invitee role 3, which arrives here as the role named
                // Participant.
                Assert.Equal(("Participant", code), (app.gameManager.userRole.name, app.gameManager.room.code));
            }
            // Mobile: a tile shows its own Join once selected, which joins its own brainstorm
            using (var app = new App("token-2", "Mobile"))
            {
                Create(app);
                string code = (string)Create(app, "Roadmap")["code"];
                var alice = Sync(() => app.server.SignIn("token-1", 1));
                Lobby(app, 2);
                // Index [1] is the second tile, the brainstorm whose code is kept.
                app.Do("click Canvas/Viewport/BrainstormGrid/BrainstormWidget(Clone)[1]");
                app.Do("click Canvas/Viewport/BrainstormGrid/BrainstormWidget(Clone)[1]/Details/InvitationButtons/AcceptButton");
                Assert.True(App.Until(() => Widget(1).btnJoin.activeSelf));
                // Join belongs to each tile: accepting on the second tile leaves the first tile's
                // Join hidden.
                Assert.False(Widget(0).btnJoin.activeSelf);
                app.Do("click Canvas/Viewport/BrainstormGrid/BrainstormWidget(Clone)[1]/Details/JoinButton");
                Assert.True(App.Until(() => Player.Find("Canvas/WaitingRoom").activeSelf));
                Sync(() => Scenario.Join(alice, code));
                // The mobile layout loads the mobile board scene.
                Assert.True(App.Until(() => SceneManager.GetActiveScene().name == "Brainstorm-View - Mobile"));
                Assert.Equal(code, app.gameManager.room.code);
            }
        }

        [Fact]
        public void J11_leaving_the_lobby_goes_back_to_the_dashboard()
        {
            using var app = new App();
            Lobby(app, 0);
            app.Do("click Canvas/LeaveLobbyButton");
            // Checked right after the click, with no Until.
            Assert.Equal("Dashboard", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void J12_comments_and_answers_are_shown_here_and_reach_the_others_an_empty_one_is_not_sent()
        {
            using var app = new App();
            var bruno = Bruno(app);
            var brainstorm = Create(app);
            // Kept to check that the answer below points to this comment as its parent.
            string first = (string)Comment(app, "token-2", brainstorm, "Start with the budget")["idComment"];
            Select(app, 1);
            // Sending with an empty input must broadcast nothing.
            app.Do("click Canvas/RightPanel/CommentsTab/SendCommentButton");
            app.Do("wait 0.5");
            Assert.Null(bruno.Take("new brainstorm comment"));
            Hover(Comments()[0]);
            app.Do("click Canvas/CommentMenu/AnswerButton");
            app.Do("type Canvas/RightPanel/CommentsTab/CommentInputField I agree");
            app.Do("click Canvas/RightPanel/CommentsTab/SendCommentButton");
            // Unlike the widget events, a comment event is parsed once: its payload is the object
            // itself.
            var answer = JsonNode.Parse(App.Receive(bruno, "new brainstorm comment"));
            Assert.Equal(("I agree", first), ((string)answer["comment"], (string)answer["idParentComment"]));
            Assert.True(App.Until(() => Comments().Length == 2));
            // The answer is shown in the answer layout, with the client's own user as author.
            Assert.Equal(("I agree", "Alice Martin"), (Comments()[1].answerCommentText.text, Comments()[1].answerName.text));
            var other = Comment(app, "token-2", brainstorm, "And the timing");
            // The comment is stored over REST and then announced on the socket with the REST
            // reply; the client adds it from that event as a third, top-level comment.
            Sync(() => bruno.Send("new brainstorm comment", other));
            Assert.True(App.Until(() => Comments().Length == 3));
            Assert.Equal(("And the timing", "Bruno Petit"), (Comments()[2].classicCommentText.text, Comments()[2].classicName.text));
        }

        [Fact]
        public void J13_editing_ones_comment_changes_it_here_and_another_members_edit_changes_only_his()
        {
            using var app = new App();
            var bruno = Bruno(app);
            var brainstorm = Create(app);
            Comment(app, "token-1", brainstorm, "Budget");
            var his = Comment(app, "token-2", brainstorm, "Timing");
            Select(app, 2);
            // Comment 0 is the client user's own "Budget"; Modify puts its text into the input for
            // editing.
            Hover(Comments()[0]);
            app.Do("click Canvas/CommentMenu/ModifyButton");
            Assert.Equal("Budget", Player.Find("Canvas/RightPanel/CommentsTab/CommentInputField").GetComponent<TMPro.TMP_InputField>().text);
            app.Do("type Canvas/RightPanel/CommentsTab/CommentInputField Budget and team");
            app.Do("click Canvas/RightPanel/CommentsTab/SendCommentButton");
            // The update event carries the new text in its comment field.
            Assert.Equal("Budget and team", (string)JsonNode.Parse(App.Receive(bruno, "update brainstorm comment"))["comment"]);
            var edited = Sync(() => app.server.Rest("token-2", "brainstorms/comments/update.php", ("idComment", (string)his["idComment"]), ("comment", "Timing first")));
            // The other member edits his own comment over REST and announces the reply; the client
            // must change only that comment.
            Sync(() => bruno.Send("update brainstorm comment", edited));
            Assert.True(App.Until(() => Text(Comments()[1]) == "Timing first"));
            Assert.Equal("Budget and team", Text(Comments()[0]));
        }

        [Fact]
        public void J14_deleting_ones_comment_removes_it_and_its_answers_here_and_for_the_others()
        {
            using var app = new App();
            var bruno = Bruno(app);
            var brainstorm = Create(app);
            // Builds four comments: a root, an answer to it, and two more top-level ones, by both
            // members.
            string root = (string)Comment(app, "token-1", brainstorm, "Budget")["idComment"];
            string answer = (string)Comment(app, "token-2", brainstorm, "Agreed", root)["idComment"];
            var later = Comment(app, "token-2", brainstorm, "Later");
            Comment(app, "token-1", brainstorm, "Timing");
            Select(app, 4);
            app.Do("mouse drag 1620 420");
            app.Do("scroll -120");
            // The first comment is now scrolled away, so the click lands on the panel behind it,
            // while the fourth comment is reachable.
            Assert.Contains("(hit: Canvas/RightPanel)", app.Do("click Canvas/RightPanel/CommentsTab/Viewport/Comments/Comment(Clone)"));
            Assert.DoesNotContain("error", app.Do("click Canvas/RightPanel/CommentsTab/Viewport/Comments/Comment(Clone)[3]"));
            app.Do("scroll 120");
            var his = Sync(() => app.server.Rest("token-2", "brainstorms/comments/delete.php", ("idBrainstorm", brainstorm["idBrainstorm"].ToString()), ("idComment", later["idComment"].ToString())));
            // The delete event wraps the deleted comments, as returned by REST, as a JSON string
            // together with the brainstorm code.
            Sync(() => bruno.Send("delete brainstorm comment", new JsonObject { ["brainstormCode"] = (string)brainstorm["code"], ["comments"] = his.ToJsonString() }));
            Assert.True(App.Until(() => Comments().Length == 3));
            Hover(Comments()[0]);
            app.Do("click Canvas/CommentMenu/MoreOptions/DeleteOption");
            // Deleting the root also deletes its answer: the event lists both ids, root first.
            var gone = JsonNode.Parse((string)JsonNode.Parse(App.Receive(bruno, "delete brainstorm comment"))["comments"]).AsArray();
            Assert.Equal(new[] { root, answer }, gone.Select(c => c["idComment"].ToString()));
            Assert.True(App.Until(() => Comments().Length == 1));
            Assert.Equal("Timing", Text(Comments()[0]));
            // The widget's own comment list is trimmed too, not just the panel.
            Assert.Single(Widget(0).commentsList);
        }

        [Fact]
        public void J15_a_reaction_shows_a_chip_reaches_the_others_and_theirs_update_the_count()
        {
            using var app = new App();
            var bruno = Bruno(app);
            var brainstorm = Create(app);
            string id = (string)Comment(app, "token-2", brainstorm, "Budget")["idComment"];
            Select(app, 1);
            // Taken once before reacting; the later checks rely on the same comment object being
            // updated in place.
            Transform chips = Comments()[0].commentReaction.transform;
            Hover(Comments()[0]);
            app.Do("click Canvas/CommentMenu/ReactButton");
            app.Do("click Canvas/CommentMenu/ReactPanel/Like");
            Assert.True(App.Until(() => chips.childCount == 1));
            Assert.Equal("Like", chips.GetChild(0).GetComponent<CommentReactionUIObject>().reactionImage.sprite.name);
            var sent = JsonNode.Parse(App.Receive(bruno, "new comment reaction"));
            // Like is reaction index 0, and the reacting user's id is sent as a string.
            Assert.Equal("[{\"usersId\":[\"1\"],\"reactionIndex\":0}]", sent["reactionListWrapper"]["reactionList"].ToJsonString());
            // The other member's idReact 1 lands on the Like chip, so idReact is the reaction
            // index plus 1.
            Sync(() => app.server.Rest("token-2", "brainstorms/comments/reaction/update.php", ("idReact", "1"), ("idComment", id)));
            // The event carries only the comment id and code, yet the chip then reads 2, both
            // members.
            Sync(() => bruno.Send("new comment reaction", new JsonObject { ["idComment"] = id, ["brainstormCode"] = (string)brainstorm["code"] }));
            Assert.True(App.Until(() => chips.GetChild(0).GetComponentInChildren<TMPro.TMP_Text>().text == "2"));
            // Clicking one's own Like chip withdraws the client's reaction; the chip stays, with a
            // count of 1, because the other member's reaction remains.
            app.Do("click Canvas/RightPanel/CommentsTab/Viewport/Comments/Comment(Clone)/Reactions/Reaction(Clone)");
            Assert.True(App.Until(() => chips.childCount == 1 && chips.GetChild(0).GetComponentInChildren<TMPro.TMP_Text>().text == "1"));
            Sync(() => app.server.Rest("token-2", "brainstorms/comments/reaction/update.php", ("idReact", "2"), ("idComment", id)));
            Sync(() => bruno.Send("new comment reaction", new JsonObject { ["idComment"] = id, ["brainstormCode"] = (string)brainstorm["code"] }));
            // idReact 2 (Love) adds a second chip.
            Assert.True(App.Until(() => chips.childCount == 2));
            Assert.Equal("Love", chips.GetChild(1).GetComponent<CommentReactionUIObject>().reactionImage.sprite?.name);
            // Clicking the Love chip adds the client's reaction to it, raising its count to 2.
            app.Do("click Canvas/RightPanel/CommentsTab/Viewport/Comments/Comment(Clone)/Reactions/Reaction(Clone)[1]");
            Assert.True(App.Until(() => chips.GetChild(1).GetComponentInChildren<TMPro.TMP_Text>().text == "2"));
        }

        [Fact]
        public void J16_the_picked_gallery_photo_becomes_the_brainstorms_image_on_the_widgets()
        {
            using var app = new App();
            var bruno = Bruno(app);
            Lobby(app, 0);
            OpenCreate(app);
            app.Do("click Canvas/CreateBrainstormPanel/PhotoButton");
            Transform gallery = Player.Find("Canvas/CreateBrainstormPanel/Gallery/Viewport Content").transform;
            // The gallery fills in the background; the test waits until it holds 13 children with
            // the first one hidden.
            Assert.True(App.Until(() => gallery.childCount == 13 && !gallery.GetChild(0).gameObject.activeSelf));
            // The quotes keep the path in one piece despite the space in "Viewport Content".
            app.Do("click \"Canvas/CreateBrainstormPanel/Gallery/Viewport Content/photo-3\"");
            app.Do("type Canvas/CreateBrainstormPanel/ThemeField Pictures");
            app.Do("click Canvas/MemberList/Member(Clone)/Toggle");
            app.Do("type Canvas/CreateBrainstormPanel/DateField 20-06-2030");
            app.Do("click Canvas/CreateBrainstormPanel/ValidateButton");
            Assert.Equal("photo-3", (string)JsonNode.Parse((string)JsonNode.Parse(App.Receive(bruno, "create brainstorm widget")))["imageID"]);
            // The image is loaded after the widget appears, so the test waits for the texture
            // before checking its name.
            Assert.True(App.Until(() => Widget(0).brainstormImage.texture != null));
            Assert.Equal("photo-3", Widget(0).brainstormImage.texture.name);
            OpenCreate(app);
            app.Do("type Canvas/CreateBrainstormPanel/ThemeField No picture");
            app.Do("click Canvas/MemberList/Member(Clone)/Toggle");
            app.Do("click Canvas/CreateBrainstormPanel/ValidateButton");
            // A second create with no photo picked sends the single-space image id, so the earlier
            // pick does not carry over.
            Assert.Equal(" ", (string)JsonNode.Parse((string)JsonNode.Parse(App.Receive(bruno, "create brainstorm widget")))["imageID"]);
        }

        [Fact]
        public void An_update_for_a_brainstorm_not_shown_fetches_it_as_a_new_widget()
        {
            using var app = new App("token-2");
            var alice = Sync(() => app.server.SignIn("token-1", 1));
            // Made with no participants, so member 2, the client, has no widget for it yet.
            string id = Sync(() => app.server.Rest("token-1", "brainstorms/create.php", ("name", "Later"), ("brainstormDate", "2030-06-20 09:30"), ("idBrainstormBackground", "1")))["idBrainstorm"].ToString();
            Lobby(app, 0);
            // Adds member 2 with role 2; the reply is forwarded as the update event's participant
            // list.
            var told = Sync(() => app.server.Rest("token-1", "brainstorms/update.php", ("idBrainstorm", id), ("participantAdded", "[{\"idMb\":2,\"idBrRl\":2}]")));
            Sync(() => alice.Send("update brainstorm", new JsonObject { ["participant"] = told.ToJsonString(), ["idBrainstorm"] = id, ["name"] = "Later" }));
            // The client has no widget for this brainstorm, so the update makes it fetch the
            // brainstorm and add a widget with the role it was given.
            Assert.True(App.Until(() => App.Find<LobbyManager>().brainstormGrid.transform.childCount == 1));
            Assert.Equal(("Later", 2), (Widget(0).brainstormName.text, Widget(0).properties.idBrainstormRole));
        }
    }
}
