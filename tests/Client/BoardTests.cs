// Tests of the UniNote client: the board's notes and tools (J17-J25 notes, reactions, note list, undo; J32-J36 leave,
// save, QR code, name, background), the program joining through the lobby, the other member a raw websocket.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using ZXing;

namespace UniNote.Tests
{
    /// <summary>
    /// Each test builds its own program and server through OnBoard and disposes them with a using
    /// declaration, so every test starts from a reset engine; the tests run one at a time because
    /// App.cs turns test parallelization off.
    /// </summary>
    public class BoardTests
    {
        #region Helpers
        /// <summary>The program (token) on the board through the lobby, after the raw other member (Alice 1 or Bruno 2) joined it.</summary>
        static (App app, Ws other) OnBoard(string token = "token-1", Action<Ws> before = null)
        {
            // The App constructor only returns once the program is signed in and on the dashboard
            // scene, so the lobby clicks below have a scene to act on.
            var app = new App(token);
            // Off the engine's main thread context, which the blocked test thread does not pump
            string code = Task.Run(async () => (string)(await Scenario.CreateBrainstorm(app.server))["code"]).GetAwaiter().GetResult();
            // Same reason as above: the other member signs in on a pool thread. It takes whichever
            // token the program does not use, so the program and the other member are always two
            // different members, ids 1 and 2.
            Ws other = Task.Run(() => token == "token-1" ? app.server.SignIn("token-2", 2) : app.server.SignIn("token-1", 1)).GetAwaiter().GetResult();
            // The other member joins before the program does, so `before` can seed the board with
            // notes the program will find already there when it arrives, as J17 does.
            Scenario.Join(other, code).GetAwaiter().GetResult();
            App.Receive(other, "brainstorm joined");
            // Runs after the other member is in the room and before the program joins it.
            before?.Invoke(other);
            // The program reaches the board through the lobby: it opens the lobby list, selects
            // the listed brainstorm widget, then joins.
            app.Do("click Canvas/LobbyButton");
            Assert.True(App.Until(() => App.Find<BrainstormInfo>() != null));
            app.Do("click Canvas/Viewport/BrainstormGrid/BrainstormWidget(Clone)");
            app.Do("call LobbyManager.JoinBrainstorm");
            // The board is ready once the view's room title reads the scenario brainstorm's name;
            // until then the notes manager and canvas paths used by the tests may not exist.
            Assert.True(App.Until(() => App.Find<ViewManager>()?.roomCode.text == "Ideas"), "not on the board");
            return (app, other);
        }

        /// <summary>
        /// Blocks the test thread on the websocket send; GetAwaiter().GetResult() rethrows a failed
        /// send's exception directly rather than wrapped in an AggregateException.
        /// </summary>
        static void Send(Ws ws, string action, JsonNode properties) => ws.Send(action, properties).GetAwaiter().GetResult();

        /// <summary>
        /// Properties of a visible top-level note (empty parentId) at (x, y, 0), in the shape the
        /// client expects from another member; callers add or change keys such as isAnonymous,
        /// parentId or reactionListWrapper before sending it.
        /// </summary>
        static JsonObject Note(string id, string text, float x = 0, float y = 0) => new JsonObject
        {
            ["id"] = id, ["position"] = new JsonObject { ["x"] = x, ["y"] = y, ["z"] = 0 }, ["color"] = "#FFEB66FF", ["text"] = text,
            ["textColor"] = "#000000FF", ["creatorName"] = "Bruno", ["creatorNameColor"] = "#333333B2", ["shapeIndex"] = 0, ["isVisible"] = true, ["parentId"] = "",
        };

        /// <summary>
        /// The board's notes as the notes manager holds them, keyed by note id, e.g. "2#1" for
        /// member 2's first note.
        /// </summary>
        static Dictionary<string, GameObject> Notes() => App.Find<NewNoteSystemManager>().notesDictionary;

        /// <summary>
        /// Null when the id is unknown or its object is destroyed: the GameObject's bool conversion
        /// is false for a destroyed object, so a hidden note that was destroyed reads as not shown.
        /// </summary>
        static GameObject Shown(string id) => Notes().TryGetValue(id, out GameObject note) && note ? note : null;

        /// <summary>
        /// The note's body text by default; J19 passes NameTMP to read the creator name shown on
        /// the note.
        /// </summary>
        static string Text(GameObject note, string child = "NoteTMP") => note.transform.Find(child).GetComponent<TextMeshPro>().text;

        /// <summary>
        /// Sends a note message as the other member, then runs frames until a note with that id is
        /// on the board, failing after App.Until's default of ten seconds.
        /// </summary>
        static GameObject Received(Ws other, string action, JsonNode properties, string id)
        {
            Send(other, action, properties);
            Assert.True(App.Until(() => Shown(id) != null), "no note " + id);
            return Shown(id);
        }

        /// <summary>
        /// App.Receive returns the message's properties as a string; this parses them so the tests
        /// can read single fields.
        /// </summary>
        static JsonNode Receive(Ws ws, string action) => JsonNode.Parse(App.Receive(ws, action));

        /// <summary>The member's note through the composer; the note of the board at the screen centre.</summary>
        static void Compose(App app, string text, params string[] clicks)
        {
            // The composer is opened, filled and confirmed through its own buttons, so the note
            // goes through the same path as a member's taps.
            app.Do("click Canvas/CreateNoteButton");
            app.Do("type Canvas/CreateNotePanel/Note/NoteText " + text);
            // Optional clicks inside the composer, such as a colour, a shape or the anonymous
            // switch, are made before confirming.
            foreach (string click in clicks) app.Do("click Canvas/CreateNotePanel/" + click);
            app.Do("click Canvas/CreateNotePanel/ConfirmButton");
        }

        /// <summary>
        /// Presses and releases at one point; the default is the screen centre, where a composed
        /// note is placed. A setting, when given, is then clicked in the note's settings panel that
        /// the click opened.
        /// </summary>
        static void ClickNote(App app, float x = 960, float y = 540, string setting = null)
        {
            app.Do($"mouse down {x} {y}");
            app.Do($"mouse up {x} {y}");
            if (setting != null) app.Do("click Canvas/NotePanel/NoteSettings/" + setting);
        }
        #endregion

        [Fact]
        public void J17_open_the_board_title_background_stored_notes_with_reactions_and_the_organiser_widget()
        {
            // A stored note at (1, 1) with one reaction of index 1 by member 2, sent before the
            // program joins so it arrives with the board.
            var reacted = Note("2#1", "Stored", 1, 1);
            reacted["reactionListWrapper"] = "{\"reactionList\":[{\"usersId\":[\"2\"],\"reactionIndex\":1}]}";
            var (app, _) = OnBoard("token-1", bruno => Send(bruno, "new note", reacted));
            using var _app = app;
            ViewManager view = App.Find<ViewManager>();
            // The first background is active on arrival and the second is not.
            Assert.True(view.backgrounds[0].activeSelf && !view.backgrounds[1].activeSelf);
            Assert.True(App.Until(() => Shown("2#1") != null));
            Assert.Equal("Stored", Text(Shown("2#1")));
            Assert.Equal(new Vector3(1, 1, 0), Shown("2#1").transform.localPosition);
            // The note's reaction shows a count of one, the single user in its usersId list.
            Assert.Equal("1", Shown("2#1").GetComponentInChildren<ReactionObject>().GetComponentInChildren<TextMeshPro>().text);
            // The program signs in with token-1, the board's organiser, so the organiser widget is
            // present; J18 checks the opposite case.
            Assert.NotNull(App.Find<OrganisatorManager>());
        }

        [Fact]
        public void J18_create_a_note_with_text_colour_and_shape_then_an_anonymous_one_for_the_organiser()
        {
            // Here the program signs in with token-2, not the organiser, and the raw websocket
            // member is the other one.
            var (app, alice) = OnBoard("token-2");
            using var _app = app;
            Assert.Null(App.Find<OrganisatorManager>());
            app.Do("click Canvas/CreateNoteButton");
            // Confirming with an empty text creates no note, so the notes dictionary stays empty.
            app.Do("click Canvas/CreateNotePanel/ConfirmButton");
            Assert.Empty(Notes());
            app.Do("click Canvas/CreateNotePanel/CloseButton");
            Compose(app, "My idea", "ClassicColors/Color1", "Shapes/Postit");
            // Member 2's first note gets id "2#1"; Color1 and the Postit shape give the colour
            // string and shapeIndex 1 asserted next.
            var note = Receive(alice, "new note");
            Assert.Equal(("2#1", "My idea", "#FF99CCFF", 1, "Alice"), ((string)note["id"], (string)note["text"], (string)note["color"], (int)note["shapeIndex"], (string)note["creatorName"]));
            Assert.Equal("Postit", Shown("2#1").GetComponent<SpriteRenderer>().sprite.name);
            // The composer's text field opened the on-screen keyboard; it must be closed once the
            // note is confirmed.
            Assert.False(Player.Find("--- APP MANAGER ---/Keyboard Canvas/Keyboard").activeSelf, "the keyboard the composer's field opened stays over the board");

            Compose(app, "Secret", "AnonymousSwitch");
            // An anonymous note is sent as its own action, for the organiser to review, and is not
            // placed on this board, so the note count stays at one.
            var anonymous = Receive(alice, "anonymous note");
            Assert.Equal(("Secret", true), ((string)anonymous["text"], (bool)anonymous["isAnonymous"]));
            Assert.Single(Notes());
        }

        [Fact]
        public void J19_the_organiser_accepts_an_anonymous_note_which_is_published_then_refuses_the_next()
        {
            // Default token: the program is the organiser and receives anonymous notes for review.
            var (app, bruno) = OnBoard();
            using var _app = app;
            foreach (var note in new[] { Note("2#1", "Secret"), Note("2#2", "Rude") })
            {
                note["isAnonymous"] = true;
                // Both notes are sent before any review, so they queue in the notification's
                // waiting list, whose count is awaited next.
                Send(bruno, "anonymous note", note);
            }
            Assert.True(App.Until(() => App.Find<NotificationObject>()?.waitingAnonymousNote.Count == 2));
            // Opening the notification shows the first waiting note in the review canvas.
            app.Do("click Canvas/AnonymousNotification(Clone)/Background");
            TextMeshProUGUI shown = Player.Find("Canvas/AnonymousCanvas/Note/NoteImage/Text").GetComponent<TextMeshProUGUI>();
            Assert.Equal("Secret", shown.text);

            // Accepting publishes the note to the others under the creator name "Anonymous", shows
            // it on the board with that name, and moves the review canvas on to the next waiting
            // note, "Rude".
            app.Do("click Canvas/AnonymousCanvas/AcceptButton");
            var published = Receive(bruno, "new note");
            Assert.Equal(("Secret", "Anonymous"), ((string)published["text"], (string)published["creatorName"]));
            Assert.Equal("Anonymous", Text(Shown("2#1"), "NameTMP"));
            Assert.Equal("Rude", shown.text);

            // Refusing the last waiting note closes the review canvas and empties the queue:
            // "Rude" is neither placed nor sent.
            app.Do("click Canvas/AnonymousCanvas/RefuseButton");
            Assert.False(App.Find<ViewManager>().anonymousCanvas.activeSelf);
            Assert.Empty(App.Find<NotificationObject>().waitingAnonymousNote);
            Assert.Null(Shown("2#2"));
            Assert.Null(bruno.Take("new note"));
        }

        [Fact]
        public void J20_edit_a_note_text_colour_and_shape_here_and_for_the_others()
        {
            var (app, bruno) = OnBoard();
            using var _app = app;
            Compose(app, "First");
            Receive(bruno, "new note");
            // The composed note lands at the screen centre, so the default click hits it and opens
            // its settings on Modify.
            ClickNote(app, setting: "Modify");
            // Typing nothing leaves the field empty, and an empty text must keep the confirm
            // button disabled.
            app.Do("type Canvas/ModifyNotePanel/ModifierTextNote");
            Assert.False(Player.Find("Canvas/ModifyNotePanel/ConfirmButton").GetComponent<Button>().interactable);
            app.Do("type Canvas/ModifyNotePanel/ModifierTextNote Better");
            app.Do("click Canvas/ModifyNotePanel/ClassicColors/Color3");
            app.Do("click Canvas/ModifyNotePanel/Shapes/Cloud");
            app.Do("click Canvas/ModifyNotePanel/ConfirmButton");
            var update = Receive(bruno, "update note");
            // Color3 and the Cloud shape go out as this colour string and shapeIndex 3; J25 shows
            // that Square is index 0.
            Assert.Equal(("Better", "#99E680FF", 3), ((string)update["text"], (string)update["color"], (int)update["shapeIndex"]));
            Assert.Equal(("Better", "Cloud"), (Text(Shown("1#1")), Shown("1#1").GetComponent<SpriteRenderer>().sprite.name));
            GameObject keyboard = Player.Find("--- APP MANAGER ---/Keyboard Canvas/Keyboard");
            Assert.False(keyboard.activeSelf, "the keyboard the edit's field opened stays over the board");
            // A second edit that is closed, not confirmed, must still close the keyboard that the
            // field opened.
            ClickNote(app, setting: "Modify");
            app.Do("type Canvas/ModifyNotePanel/ModifierTextNote Not kept");
            app.Do("click Canvas/ModifyNotePanel/CloseButton");
            Assert.False(keyboard.activeSelf);

            GameObject his = Received(bruno, "new note", Note("2#1", "His", 2, 1), "2#1");
            // A partial update with only text and shapeIndex changes those two fields; shapeIndex
            // 2 shows the Bubble sprite.
            Send(bruno, "update note", new JsonObject { ["id"] = "2#1", ["text"] = "His better", ["shapeIndex"] = 2 });
            Assert.True(App.Until(() => Text(his) == "His better"));
            Assert.Equal("Bubble", his.GetComponent<SpriteRenderer>().sprite.name);
        }

        [Fact]
        public void J21_move_one_s_note_not_another_s_and_see_the_others_moves()
        {
            // The program is member 2 here, so its composed note is "2#1" and the raw member's
            // note "1#1" belongs to someone else.
            var (app, alice) = OnBoard("token-2");
            using var _app = app;
            Compose(app, "Mine");
            Receive(alice, "new note");
            // The drag runs from the screen centre to 216 px right and 108 px up on screen; the
            // expected release at (2, 1) ties that to two board units by one, and the other clicks
            // in these tests use the same ratio.
            app.Do("mouse down 960 540");
            app.Do("mouse drag 1100 600");
            app.Do("mouse drag 1176 648");
            app.Do("mouse up 1176 648");
            // Picking the note sends an update with isPicked true before the release reports the
            // final position with isPicked false.
            Assert.True((bool)Receive(alice, "update note")["isPicked"]);
            var released = Receive(alice, "release note");
            Assert.Equal((2f, 1f, false), ((float)released["position"]["x"], (float)released["position"]["y"], (bool)released["isPicked"]));
            Assert.Equal(new Vector3(2, 1, 0), Shown("2#1").transform.localPosition);

            GameObject hers = Received(alice, "new note", Note("1#1", "Hers", -2, -1), "1#1");
            // 744 432 is 216 px left of and 108 px below the centre, the other member's note at
            // (-2, -1); without move rights the drag leaves it where it is.
            app.Do("mouse down 744 432");
            app.Do("mouse drag 700 400");
            app.Do("mouse up 700 400");
            Assert.Equal(new Vector3(-2, -1, 0), hers.transform.localPosition);
            // Only the other member's own release message moves that note, here to (-3, 1).
            Send(alice, "release note", new JsonObject { ["id"] = "1#1", ["position"] = new JsonObject { ["x"] = -3, ["y"] = 1, ["z"] = 0 }, ["isPicked"] = false });
            Assert.True(App.Until(() => hers.transform.localPosition == new Vector3(-3, 1, 0)));

            // A role that grants the move alone: her note moves, its settings offer neither Modify nor Delete
            app.gameManager.userRole.move = true;
            // 636 648 is 324 px left of and 108 px above the centre, the other member's note at
            // its new place (-3, 1).
            app.Do("mouse down 636 648");
            app.Do("mouse drag 700 700");
            app.Do("mouse up 700 700");
            Assert.NotEqual(new Vector3(-3, 1, 0), hers.transform.localPosition);
            // Neither Modify nor Delete may be active in the settings panel that the click opened.
            Assert.False(Player.Find("Canvas/NotePanel/NoteSettings/Modify").activeSelf || Player.Find("Canvas/NotePanel/NoteSettings/Delete").activeSelf, "settings beyond the role's rights");
        }

        [Fact]
        public void J22_hide_a_note_from_its_settings_show_it_from_the_note_list_and_see_the_others_hide()
        {
            var (app, bruno) = OnBoard();
            using var _app = app;
            Compose(app, "First");
            Receive(bruno, "new note");
            // Delete in the note's settings hides the note rather than removing it: a "hide note"
            // with isVisible false is sent.
            ClickNote(app, setting: "Delete");
            var hidden = Receive(bruno, "hide note");
            Assert.Equal(("1#1", false), ((string)hidden["id"], (bool)hidden["isVisible"]));
            // With its only note hidden, the board has no NoteMovement left.
            Assert.Null(App.Find<NoteMovement>());

            app.Do("click Canvas/NoteViewButton");
            // The note list still lists the hidden note, and its option label offers to show it.
            app.Do("click Canvas/NoteView/Notes/NoteViewItem(Clone)");
            Assert.Equal("Show note", Player.Find("Canvas/NoteViewOptions/ShowHideOption/Label").GetComponent<TextMeshProUGUI>().text);
            app.Do("click Canvas/NoteViewOptions/ShowHideOption");
            Assert.True((bool)Receive(bruno, "show note")["isVisible"]);
            // Showing it sends isVisible true and places the note on the board again with its
            // text.
            Assert.Equal("First", Text(Shown("1#1")));

            GameObject his = Received(bruno, "new note", Note("2#1", "His", 2, 1), "2#1");
            Send(bruno, "hide note", new JsonObject { ["id"] = "2#1", ["isVisible"] = false, ["parentId"] = "" });
            // The other member's hide destroys the object, so the bool test on the held GameObject
            // turns false.
            Assert.True(App.Until(() => !his));
        }

        [Fact]
        public void J23_react_to_a_note_see_another_s_reaction_with_the_note_list_open_then_take_one_s_back()
        {
            var (app, bruno) = OnBoard();
            using var _app = app;
            GameObject his = Received(bruno, "new note", Note("2#1", "His"), "2#1");
            // The note list is opened first, so the reaction is made and seen with the list on
            // screen.
            app.Do("click Canvas/NoteViewButton");
            ClickNote(app, setting: "Reaction");
            app.Do("click Canvas/NotePanel/ReactionBackground/Like");
            var reaction = Receive(bruno, "new reaction");
            Assert.Equal("2#1", (string)reaction["id"]);
            // Like is reaction index 0; the wrapper holds a JSON string listing, for each
            // reaction, the ids of the users who gave it.
            Assert.Equal("{\"reactionList\":[{\"usersId\":[\"1\"],\"reactionIndex\":0}]}", (string)reaction["reactionListWrapper"]);
            TextMeshPro count = his.GetComponentInChildren<ReactionObject>().GetComponentInChildren<TextMeshPro>();
            Assert.Equal("1", count.text);

            // The other member's wrapper lists both users under index 0, so the count becomes 2.
            Send(bruno, "new reaction", new JsonObject { ["id"] = "2#1", ["reactionListWrapper"] = "{\"reactionList\":[{\"usersId\":[\"1\",\"2\"],\"reactionIndex\":0}]}" });
            Assert.True(App.Until(() => count.text == "2"));
            // 917 475 is 43 px left of and 65 px below the centre, a point off the middle of note
            // 2#1 at the origin where the click takes back this member's reaction: the sent list
            // keeps only "2" and the count drops to 1.
            ClickNote(app, 917, 475);
            Assert.Contains("[\"2\"]", (string)Receive(bruno, "new reaction")["reactionListWrapper"]);
            Assert.Equal("1", count.text);

            // Four reactions, the fourth behind "show more"; the others take back a shown one: the fourth is shown
            string Reactions(params int[] indexes) => "{\"reactionList\":[" + string.Join(",", indexes.Select(i => "{\"usersId\":[\"2\"],\"reactionIndex\":" + i + "}")) + "]}";
            // Three reactions fit before "show more"; a note with indexes 0 to 3 puts the fourth
            // behind it.
            var four = Note("2#2", "Four", 2, 1);
            four["reactionListWrapper"] = Reactions(0, 1, 2, 3);
            NoteReaction reactions = Received(bruno, "new note", four, "2#2").GetComponentInChildren<NoteReaction>();
            // Dropping index 0 leaves three reactions, so all three must be active and the "show
            // more" control hidden.
            Send(bruno, "new reaction", new JsonObject { ["id"] = "2#2", ["reactionListWrapper"] = Reactions(1, 2, 3) });
            Assert.True(App.Until(() => reactions.GetComponentsInChildren<ReactionObject>(true).Length == 3));
            Assert.All(reactions.GetComponentsInChildren<ReactionObject>(true), reaction => Assert.True(reaction.gameObject.activeSelf));
            Assert.False(reactions.showMoreReaction.gameObject.activeSelf);
        }

        [Fact]
        public void J24_the_note_list_shows_every_note_its_options_go_to_a_note_and_follow_updates()
        {
            var (app, bruno) = OnBoard();
            using var _app = app;
            // The note composed at the centre is dragged by 216 by 108 px, to (2, 1).
            Compose(app, "Mine");
            app.Do("mouse down 960 540");
            app.Do("mouse drag 1176 648");
            app.Do("mouse up 1176 648");
            Received(bruno, "new note", Note("2#1", "His", -2, -1), "2#1");
            app.Do("click Canvas/NoteViewButton");
            // The list holds one item per note; the texts are sorted descending so "Mine" comes
            // before "His" whatever the list order.
            Assert.Equal(new[] { "Mine", "His" }, UnityEngine.Object.FindObjectsOfType<UiNotesObject>().Select(item => item.noteTMP.text).OrderByDescending(t => t));
            GameObject showHide = Player.Find("Canvas/NoteViewOptions/ShowHideOption"), goTo = Player.Find("Canvas/NoteViewOptions/GoToOption");
            Camera camera = Camera.main;

            // A release at 200 800 lands on a list item, which opens that note's options. The
            // other member's note offers Go to but no Show/Hide, as this member may not hide it.
            app.Do("mouse up 200 800");
            Assert.True(goTo.activeSelf && !showHide.activeSelf);
            app.Do("click Canvas/NoteViewOptions/GoToOption");
            // Go to moves the camera onto the note's position, here (-2, -1).
            Assert.Equal(new Vector2(-2, -1), (Vector2)camera.transform.position);
            app.Do("click Canvas/NoteView/Notes/NoteViewItem(Clone)");
            Assert.True(showHide.activeSelf);
            app.Do("click Canvas/NoteViewOptions/GoToOption");
            Assert.Equal(new Vector2(2, 1), (Vector2)camera.transform.position);
            // Clicking the same item again closes its options; the next two clicks reopen them and
            // then switch to the second item, written with the [1] index.
            app.Do("click Canvas/NoteView/Notes/NoteViewItem(Clone)");
            Assert.False(goTo.activeSelf);
            app.Do("click Canvas/NoteView/Notes/NoteViewItem(Clone)");
            app.Do("click Canvas/NoteView/Notes/NoteViewItem(Clone)[1]");
            Assert.True(goTo.activeSelf && !showHide.activeSelf);

            Send(bruno, "update note", new JsonObject { ["id"] = "2#1", ["text"] = "His better" });
            Assert.True(App.Until(() => UnityEngine.Object.FindObjectsOfType<UiNotesObject>().Any(item => item.noteTMP.text == "His better")));

            // A note in a section: go to it goes where the note is on the board
            Send(bruno, "new section", new JsonObject { ["id"] = "2#Section1", ["name"] = "His", ["color"] = "#FFFFFFFF", ["position"] = new JsonObject { ["x"] = 5, ["y"] = 3, ["z"] = 1 }, ["size"] = new JsonObject { ["x"] = 4, ["y"] = 4 }, ["parentId"] = "" });
            var inSection = Note("2#2", "Inside", 1, 1);
            inSection["parentId"] = "2#Section1";
            GameObject inside = Received(bruno, "new note", inSection, "2#2");
            app.Do("click Canvas/NoteView/Notes/NoteViewItem(Clone)[2]");
            app.Do("click Canvas/NoteViewOptions/GoToOption");
            // The note sits at the section's position plus its own, (5 + 1, 3 + 1) = (6, 4), and
            // Go to moves the camera there, not to the note's local (1, 1).
            Assert.Equal(new Vector2(6, 4), (Vector2)inside.transform.position);
            Assert.Equal(new Vector2(6, 4), (Vector2)camera.transform.position);
        }

        [Fact]
        public void J25_undo_a_creation_then_undo_and_redo_a_delete_and_an_edit_here_and_for_the_others()
        {
            var (app, bruno) = OnBoard();
            using var _app = app;
            // An undo with an empty history sends nothing: the first "hide note" received below is
            // for note 1#1.
            app.Do("click Canvas/UndoButton");
            Compose(app, "Zero");
            Receive(bruno, "new note");
            // Lets 0.4 seconds of engine time pass before the next undo or redo click; the same
            // pause is kept between every undo and redo below.
            app.Do("wait 0.4");
            // Undoing a creation hides the note for everyone.
            app.Do("click Canvas/UndoButton");
            Assert.Equal("1#1", (string)Receive(bruno, "hide note")["id"]);
            Assert.Null(Shown("1#1"));
            app.Do("wait 0.4");
            // The second composed note is 1#2; it is edited to Cloud and then deleted, giving two
            // steps to undo.
            Compose(app, "One");
            Receive(bruno, "new note");
            ClickNote(app, setting: "Modify");
            app.Do("type Canvas/ModifyNotePanel/ModifierTextNote One edited");
            app.Do("click Canvas/ModifyNotePanel/Shapes/Cloud");
            app.Do("click Canvas/ModifyNotePanel/ConfirmButton");
            Receive(bruno, "update note");
            ClickNote(app, setting: "Delete");
            Receive(bruno, "hide note");
            // The delete was sent only as "hide note", never as a new note.
            Assert.Null(bruno.Take("new note"));

            app.Do("click Canvas/UndoButton");
            // Undoing the delete re-creates the note for the others with its edited text, and the
            // note list marks it visible again.
            Assert.Equal("One edited", (string)Receive(bruno, "new note")["text"]);
            Assert.True(Assert.Single(App.Find<NoteViewManager>().noteViewNotesList, note => note.id == "1#2").isVisible);
            app.Do("wait 0.4");
            app.Do("click Canvas/UndoButton");
            // Undoing the edit restores the original text and shape 0, the Square sprite.
            var undone = Receive(bruno, "update note");
            Assert.Equal(("One", 0), ((string)undone["text"], (int)undone["shapeIndex"]));
            Assert.Equal(("One", "Square"), (Text(Shown("1#2")), Shown("1#2").GetComponent<SpriteRenderer>().sprite.name));
            app.Do("wait 0.4");
            // Redo repeats the steps in their original order: first the edit, then the hide.
            app.Do("click Canvas/RedoButton");
            Assert.Equal("One edited", (string)Receive(bruno, "update note")["text"]);
            Assert.Equal("Cloud", Shown("1#2").GetComponent<SpriteRenderer>().sprite.name);
            app.Do("wait 0.4");
            app.Do("click Canvas/RedoButton");
            Assert.Equal("1#2", (string)Receive(bruno, "hide note")["id"]);
            Assert.Null(Shown("1#2"));
        }

        [Fact]
        public void J32_leave_the_board_the_others_are_told_and_told_of_a_leaver()
        {
            var (app, bruno) = OnBoard();
            using var _app = app;
            // The room name is cleared so that its return to "Ideas" shows the program handled the
            // leaver message about entity 1.
            app.gameManager.room.name = "";
            Send(bruno, "brainstorm leaved", new JsonObject { ["idEntity"] = "1" });
            Assert.True(App.Until(() => app.gameManager.room.name == "Ideas"));
            // The other member joins again by the room's code and waits for the confirmation
            // before the program leaves.
            Scenario.Join(bruno, app.gameManager.room.code).GetAwaiter().GetResult();
            App.Receive(bruno, "brainstorm joined");

            app.Do("click Canvas/LeaveButton");
            // Leaving tells the others with the room's name, and the program goes back to the
            // lobby scene with its list loaded.
            Assert.Equal("Ideas", (string)Receive(bruno, "another user left room")["name"]);
            Assert.True(App.Until(() => SceneManager.GetActiveScene().name == "BrainstormLobby" && App.Find<BrainstormInfo>() != null));
        }

        [Fact]
        public void J33_the_administrator_saves_the_board_s_notes_in_the_player_prefs()
        {
            var (app, bruno) = OnBoard();
            using var _app = app;
            Received(bruno, "new note", Note("2#1", "His"), "2#1");
            app.Do("click Canvas/SaveButton");
            // Without administrator mode, Save writes no key even after 0.3 seconds of frames.
            app.Do("wait 0.3");
            Assert.False(PlayerPrefs.HasKey("brainstorm QUADARIA"));
            // The organiser widget's button turns on administrator mode, after which Save stores
            // the board's notes under that key.
            app.Do("click OrganisatorWidget(Clone)/AdministratorButton");
            app.Do("click Canvas/SaveButton");
            Assert.True(App.Until(() => PlayerPrefs.HasKey("brainstorm QUADARIA")));
            // The stored value decodes to a list holding the other member's single note.
            Assert.Equal("His", Administrator.FromJson<NewNoteProperties>(PlayerPrefs.GetString("brainstorm QUADARIA")).Single().text);
        }

        [Fact]
        public void J34_the_room_s_qr_code_encodes_its_address()
        {
            var (app, _) = OnBoard();
            using var _app = app;
            // The QR code is a RawImage texture built by the client; the test reads it back and
            // decodes it with ZXing.
            Texture2D texture = (Texture2D)Player.Find("Canvas/QrCode").GetComponent<RawImage>().texture;
            Color32[] pixels = texture.GetPixels32();
            byte[] gray = new byte[pixels.Length];
            // Texture pixels come bottom row first, while the luminance source reads top row
            // first, so each row is flipped: pixel i goes to row height - 1 - i / width. The red
            // channel serves as the grey value.
            for (int i = 0; i < pixels.Length; i++) gray[(texture.height - 1 - i / texture.width) * texture.width + i % texture.width] = pixels[i].r;
            var decoded = new BarcodeReaderGeneric().Decode(new RGBLuminanceSource(gray, texture.width, texture.height, RGBLuminanceSource.BitmapFormat.Gray8));
            // The decoded text must end with the room's code as the idRoom query value.
            Assert.Equal("http://rooms.example?idRoom=" + app.gameManager.room.code, decoded.Text);
        }

        [Fact]
        public void J35_set_my_name_my_next_note_carries_it()
        {
            var (app, bruno) = OnBoard();
            using var _app = app;
            app.Do("type Canvas/SaveName/NameField Alicia");
            // Saving the name sets the game manager's user name, and the next note carries it as
            // creatorName.
            app.Do("click Canvas/SaveName/SaveNameButton");
            Assert.Equal("Alicia", app.gameManager.userName);
            Compose(app, "Named");
            Assert.Equal("Alicia", (string)Receive(bruno, "new note")["creatorName"]);
        }

        [Fact]
        public void J36_cycle_the_board_background_up_and_down_around_the_ends()
        {
            var (app, _) = OnBoard();
            using var _app = app;
            // Two backgrounds; on arrival the first is active, as J17 checks.
            List<GameObject> backgrounds = App.Find<ViewManager>().backgrounds;
            TextMeshProUGUI title = Player.Find("Canvas/ChangeBackground/Title").GetComponent<TextMeshProUGUI>();
            // Up from the first goes to the second; Up again wraps back to the first; Down from
            // the first wraps to the last. The title follows the active one.
            app.Do("click Canvas/ChangeBackground/UpButton");
            Assert.Equal((false, true, "Background Kanban"), (backgrounds[0].activeSelf, backgrounds[1].activeSelf, title.text));
            app.Do("click Canvas/ChangeBackground/UpButton");
            Assert.Equal((true, false, "Background SWOT"), (backgrounds[0].activeSelf, backgrounds[1].activeSelf, title.text));
            app.Do("click Canvas/ChangeBackground/DownButton");
            Assert.Equal((false, true, "Background Kanban"), (backgrounds[0].activeSelf, backgrounds[1].activeSelf, title.text));
        }
    }
}
