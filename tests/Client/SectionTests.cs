// Tests of the UniNote client on the board: sections (J26-J29), the multiple selection (J30), the camera (J31), and the
// rules they rest on (minimum size, numbering, rights, picked sections, received updates, panel and camera clamps).
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace UniNote.Tests
{
    /// <summary>The program on the board of a new brainstorm (lobby, widget, join) and the other member (raw) on it too.</summary>
    sealed class Board : IDisposable
    {
        /// <summary>
        /// The program under test; the constructor signs it in with "token-2" when built as a
        /// participant and with "token-1" otherwise.
        /// </summary>
        public readonly App app;
        /// <summary>
        /// The second member's raw socket. It is assigned on both paths of the constructor, so
        /// tests can read from it without a null check.
        /// </summary>
        public readonly Ws other;

        /// <summary>
        /// Order matters here. As a participant, the raw "token-1" member joins before the program
        /// opens the board. Otherwise the program goes to the board first, and "token-2" joins once
        /// the program is there.
        /// </summary>
        public Board(bool participant = false)
        {
            app = new App(participant ? "token-2" : "token-1");
            // The join code of the brainstorm the harness has just created; every Join call below
            // uses it.
            string code = (string)Run(() => Scenario.CreateBrainstorm(app.server))["code"];
            // Signs the member in, joins the brainstorm with the code, and takes the "brainstorm
            // joined" reply before handing the socket back.
            Ws Join(string token, int id)
            {
                Ws ws = Run(() => app.server.SignIn(token, id));
                // The lambda returns ws only so that the join fits Run<T>, which needs a Task with
                // a result.
                Run(async () => { await Scenario.Join(ws, code); return ws; });
                App.Receive(ws, "brainstorm joined");
                return ws;
            }
            // Only in participant mode does the raw member join at this point, before the program
            // reaches the board.
            if (participant) other = Join("token-1", 1);
            app.Do("click Canvas/LobbyButton");
            // The lobby fills its grid after the button is pressed, so the test waits for the
            // widget before clicking it.
            Assert.True(App.Until(() => GameObject.Find("Canvas/Viewport/BrainstormGrid/BrainstormWidget(Clone)") != null));
            app.Do("click Canvas/Viewport/BrainstormGrid/BrainstormWidget(Clone)");
            app.Do("call LobbyManager.JoinBrainstorm");
            Assert.True(App.Until(() => SceneManager.GetActiveScene().name == "Brainstorm-View"), "not on the board");
            // The short wait comes after the scene switch and before the raw member joins in the
            // default case.
            app.Do("wait 0.3");
            other ??= Join("token-2", 2);
        }

        /// <summary>
        /// The drag sends four events: down, one drag at the integer midpoint, a drag to the end,
        /// and up. For example, (300,800) to (800,300) passes through (550,550).
        /// </summary>
        public void Drag(int x0, int y0, int x1, int y1)
        {
            app.Do($"mouse down {x0} {y0}");
            app.Do($"mouse drag {(x0 + x1) / 2} {(y0 + y1) / 2}");
            app.Do($"mouse drag {x1} {y1}");
            app.Do($"mouse up {x1} {y1}");
        }

        /// <summary>
        /// A click is a drag of zero length, so a click sends the same four events, all at one
        /// point.
        /// </summary>
        public void Click(int x, int y) => Drag(x, y, x, y);

        /// <summary>
        /// Ctrl is held only for the click itself, so the next gesture is not affected.
        /// </summary>
        public void CtrlClick(int x, int y)
        {
            app.Do("key ctrl down");
            Click(x, y);
            app.Do("key ctrl up");
        }

        /// <summary>
        /// Turns on section mode, then draws the section's rectangle by dragging from one corner to
        /// the opposite one.
        /// </summary>
        public void Section(int x0, int y0, int x1, int y1)
        {
            app.Do("click Canvas/SectionModeButton");
            Drag(x0, y0, x1, y1);
        }

        /// <summary>A note made at the camera's center, then dragged to (x, y).</summary>
        public void Note(string text, int x, int y)
        {
            // The note is written and confirmed through manager calls; it appears at (960,540)
            // before Drag moves it.
            app.Do("call NewNoteSystemManager.NewText " + text);
            app.Do("call NewNoteSystemManager.ConfirmNote create");
            Drag(960, 540, x, y);
        }

        /// <summary>The next message of the other member with this action (and this property), others before it dropped.</summary>
        public JsonNode Receive(string action, Func<JsonNode, bool> where = null)
        {
            // Every queued message of this action is taken and parsed in turn. Messages that fail
            // the filter are dropped, so a later Receive never sees them. The assert fails if
            // nothing matches before Until gives up.
            JsonNode found = null;
            Assert.True(App.Until(() =>
            {
                // Keeps taking until Take returns null, and stops early on the first message that
                // passes the filter.
                for (string m; (m = other.Take(action)) != null;)
                    if ((found = JsonNode.Parse(m)) != null && (where == null || where(found))) return true;
                return false;
            }), "no \"" + action + "\"");
            return found;
        }

        /// <summary>
        /// Blocks until the raw member's send is finished. The action is returned only to give Run
        /// a result type.
        /// </summary>
        public void Send(string action, string properties) => Run(async () => { await other.Send(action, properties); return action; });

        /// <summary>An await of the server harness, off the engine's main thread (its context is pumped only by the frames).</summary>
        static T Run<T>(Func<Task<T>> task) => Task.Run(task).GetAwaiter().GetResult();

        /// <summary>
        /// Returns null when no section has the id, which lets tests wait for a section to
        /// disappear.
        /// </summary>
        public static SectionObject Section(string id) => UnityEngine.Object.FindObjectsByType<SectionObject>(FindObjectsSortMode.None).FirstOrDefault(s => s.sectionProperties.id == id);
        /// <summary>
        /// First throws when no note matches. Only a NoteGestion whose object also carries
        /// NoteMovement counts, so other objects with the same note id are skipped.
        /// </summary>
        public static NoteGestion Note(string id) => UnityEngine.Object.FindObjectsByType<NoteGestion>(FindObjectsSortMode.None).First(n => n.note.id == id && n.GetComponent<NoteMovement>());
        /// <summary>
        /// Finds a top-level container by name; the asserts compare parents against these
        /// containers.
        /// </summary>
        public static Transform Root(string name) => GameObject.Find(name).transform;
        public static Camera Camera => UnityEngine.Camera.main;

        /// <summary>
        /// Only the program is disposed here; the raw socket is not.
        /// </summary>
        public void Dispose() => app.Dispose();
    }

    public class SectionTests
    {
        /// <summary>
        /// Compares only x and y, each to two decimal places; z is ignored.
        /// </summary>
        static void Near(float x, float y, Vector3 actual) { Assert.Equal(x, actual.x, 2); Assert.Equal(y, actual.y, 2); }
        /// <summary>
        /// Reads the x and y of a JSON vector and checks them like a transform position.
        /// </summary>
        static void Near(float x, float y, JsonNode v) => Near(x, y, new Vector3((float)v["x"], (float)v["y"]));

        [Fact]
        public void J26_a_section_drawn_in_section_mode_appears_here_and_for_the_others()
        {
            using var board = new Board();
            // A 500 by 500 px square is sent as 4.63 by 4.63, which is about 108 px per unit. Its
            // center (550,550) lies 410 px left of and 10 px above (960,540), which gives (-3.80,
            // 0.09). Screen y grows upward.
            board.Section(300, 800, 800, 300);

            JsonNode sent = board.Receive("new section");
            Assert.Equal(("1#Section1", "Section 1"), ((string)sent["id"], (string)sent["name"]));
            Near(4.63f, 4.63f, sent["size"]);
            Near(-3.80f, 0.09f, sent["position"]);
            SectionObject section = Board.Section("1#Section1");
            Assert.Equal(Board.Root("--- SECTIONS ---"), section.transform.parent);
            Assert.Equal("Section 1", section.GetComponentInChildren<TMPro.TextMeshPro>().text);
            // Once the section is drawn, section mode ends: its border is hidden and the camera
            // can move again.
            Assert.False(Player.Find("Canvas/SectionModeBorder").activeSelf);
            Assert.True(App.Find<CameraController>().GetCanMove());
        }

        [Fact]
        public void J27_a_section_is_resized_moved_and_takes_in_or_lets_out_notes_and_sections_for_the_others_too()
        {
            using var board = new Board();
            board.Section(300, 800, 800, 300);
            // (500,700) lies inside the 300..800 square, so dropping the note there makes it a
            // child of the section.
            board.Note("Tea", 500, 700);
            // Both sides of the link are sent: the note's new parentId, and the section's
            // childrenInformation listing the note.
            Assert.Equal("1#Section1", (string)board.Receive("update note", j => j["parentId"] != null)["parentId"]);
            Assert.Contains("1#1", (string)board.Receive("update section", j => j["childrenInformation"] != null)["childrenInformation"]);
            SectionObject section = Board.Section("1#Section1");
            Assert.Equal(section.notesParentInSection, Board.Note("1#1").transform.parent);

            // 798 is just inside the right edge at 800. Dragging 202 px adds 202/108 ≈ 1.87, so
            // the width goes from 4.63 to 6.5. The filter skips the smaller updates sent during
            // the drag.
            board.Drag(798, 350, 1000, 350);
            Assert.Equal(6.5f, (float)board.Receive("update section", j => j["size"] != null && (float)j["size"]["x"] > 6.4f)["size"]["x"], 2);
            board.Drag(400, 700, 450, 650);
            // The resize moved the center right by half the added width, 0.935, to about -2.87.
            // The move adds 50 px (0.46) right and 0.46 down: -2.87 + 0.46 ≈ -2.40 and 0.09 - 0.46
            // ≈ -0.37. Only the release (isPicked false) is checked.
            Near(-2.40f, -0.37f, board.Receive("section pickState update", j => j["isPicked"].GetValue<bool>() == false && (float)j["position"]["x"] > -2.5f)["position"]);
            Near(-3.80f, 1.02f, Board.Note("1#1").transform.position);

            // The note moved with the section by (+50,-50) px, from (500,700) to (550,650).
            // Dropping it at (1400,540), outside the section, sends an empty parentId.
            board.Drag(550, 650, 1400, 540);
            Assert.Equal("", (string)board.Receive("update note", j => j["parentId"] != null)["parentId"]);
            Assert.Equal(Board.Root("--- NOTES ---"), Board.Note("1#1").transform.parent);

            // A second section is drawn off to the right, then dropped inside the first one.
            board.Section(1250, 850, 1450, 700);
            board.Drag(1350, 780, 600, 700);
            Assert.Equal("1#Section1", (string)board.Receive("update section", j => (string)j["id"] == "1#Section2" && j["parentId"] != null)["parentId"]);
            // The child section goes under the same notesParentInSection container that holds the
            // first section's notes.
            Assert.Equal(section.notesParentInSection, Board.Section("1#Section2").transform.parent);
        }

        [Fact]
        public void J28_a_section_is_renamed_and_recoloured_from_its_settings_here_and_for_the_others()
        {
            using var board = new Board();
            board.Section(300, 800, 800, 300);
            // (400,700) is inside the section, so the click opens its panel.
            board.Click(400, 700);
            board.app.Do("click Canvas/SectionPanel/SectionSettings/Modify");
            // The modify panel's name field starts with the section's current name.
            Assert.Contains("[input \"Section 1\"]", board.app.Do("show Canvas/ModifySectionPanel"));
            board.app.Do("type Canvas/ModifySectionPanel/SectionName Ideas");
            board.app.Do("click Canvas/ModifySectionPanel/Color1");
            board.app.Do("click Canvas/ModifySectionPanel/ConfirmButton");

            JsonNode sent = board.Receive("update section", j => j["name"] != null);
            Assert.Equal(("Ideas", "#FFE666FF"), ((string)sent["name"], (string)sent["color"]));
            SectionObject section = Board.Section("1#Section1");
            Assert.Equal("Ideas", section.GetComponentInChildren<TMPro.TextMeshPro>().text);
            // ColorConverter turns the sprite's color into the same string form that the message
            // carries.
            Assert.Equal("#FFE666FF", App.Find<ColorConverter>().ColorToString(section.GetComponentInChildren<SpriteRenderer>().color));
            Assert.False(Player.Find("Canvas/ModifySectionPanel").activeSelf);

            // A received update changes both the displayed name and the stored color string.
            board.Send("update section", "{\"id\":\"1#Section1\",\"name\":\"Plans\",\"color\":\"#4CB24CFF\"}");
            Assert.True(App.Until(() => section.GetComponentInChildren<TMPro.TextMeshPro>().text == "Plans"));
            Assert.Equal("#4CB24CFF", section.sectionProperties.color);
        }

        [Fact]
        public void J29_a_deleted_section_frees_its_notes_and_sections_here_and_for_the_others()
        {
            using var board = new Board();
            board.Section(300, 800, 800, 300);
            board.Note("Tea", 500, 700);
            board.Section(1250, 850, 1450, 700);
            // The second section is dropped inside the first, which the next line checks.
            board.Drag(1350, 780, 600, 600);
            Assert.Equal(Board.Section("1#Section1").notesParentInSection, Board.Section("1#Section2").transform.parent);

            // (350,750) lies inside the first section but away from its note and child section.
            board.Click(350, 750);
            board.app.Do("click Canvas/SectionPanel/SectionSettings/Delete");
            // The children are freed before the section itself goes: the note's empty parentId and
            // the child section's empty parentId come before "destroy section".
            board.Receive("update note", j => (string)j["parentId"] == "");
            board.Receive("update section", j => (string)j["id"] == "1#Section2" && (string)j["parentId"] == "");
            Assert.Equal("1#Section1", (string)board.Receive("destroy section")["id"]);
            // The section is removed locally as well, so Board.Section returns null for it.
            Assert.True(App.Until(() => Board.Section("1#Section1") == null));
            Assert.Equal(Board.Root("--- NOTES ---"), Board.Note("1#1").transform.parent);
            // The freed child section goes back under the top-level sections container.
            Assert.Equal(Board.Root("--- SECTIONS ---"), Board.Section("1#Section2").transform.parent);
            Near(-4.26f, 1.48f, Board.Note("1#1").transform.position);
            Assert.False(Board.Section("1#Section2").inSection);
            // The freed section still takes in notes: dropping the note onto it reparents the
            // note.
            board.Drag(474, 735, 600, 595);
            Assert.Equal(Board.Section("1#Section2").notesParentInSection, Board.Note("1#1").transform.parent);
        }

        [Fact]
        public void J30_notes_selected_by_rectangle_and_ctrl_click_move_together_for_the_others_too()
        {
            using var board = new Board();
            // Tea goes to (700,540) and Coffee to (800,700); Juice stays where it is created at
            // (960,540).
            board.Note("Tea", 700, 540);
            board.Note("Coffee", 800, 700);
            board.app.Do("call NewNoteSystemManager.NewText Juice");
            board.app.Do("call NewNoteSystemManager.ConfirmNote create");
            // The rectangle from (600,800) to (880,450) contains Tea and Coffee but not Juice at x
            // 960.
            board.Drag(600, 800, 880, 450);
            MultipleNoteSelectionManager selection = App.Find<MultipleNoteSelectionManager>();
            Assert.Equal(new[] { "1#1", "1#2" }, selection.listOfSelectedNotes.Select(n => n.GetComponent<NoteGestion>().note.id).OrderBy(s => s));
            // Ctrl-click adds Juice to the selection, making three notes.
            board.CtrlClick(960, 540);
            Assert.Equal(3, selection.listOfSelectedNotes.Count);

            // A 108 px drag right and down is one unit, so the group's parent is sent at (1,-1).
            board.Drag(960, 540, 1068, 432);
            JsonNode moved = board.Receive("update parent pos", j => (float)j["parentPos"]["x"] > 0.9f);
            Near(1, -1, moved["parentPos"]);
            Assert.Equal(new[] { "1#1", "1#2", "1#3" }, moved["notesId"].AsArray().Select(n => (string)n).OrderBy(s => s));
            // Tea was at x (700-960)/108 ≈ -2.41, so after the move it is at (-1.41,-1). Juice,
            // starting from (0,0), ends at (1,-1).
            Near(-1.41f, -1, Board.Note("1#1").note.position);
            Near(1, -1, Board.Note("1#3").note.position);
            Near(1, -1, board.Receive("release note", j => (string)j["id"] == "1#3" && (float)j["position"]["x"] > 0.9f)["position"]);
            // After the release, the parent position is reported back at zero.
            board.Receive("update parent pos", j => (float)j["parentPos"]["x"] == 0 && (float)j["parentPos"]["y"] == 0);

            // A drag over empty space ends the selection. The notes return to the top-level
            // container and keep their moved places: Coffee goes from (1.48-1, ...) to about
            // (-0.48, 0.48).
            board.Drag(1500, 900, 1100, 300);
            App.Receive(board.other, "selection end");
            Assert.Empty(selection.listOfSelectedNotes);
            Assert.Equal(Board.Root("--- NOTES ---"), Board.Note("1#2").transform.parent);
            Near(-0.48f, 0.48f, Board.Note("1#2").transform.position);
        }

        [Fact]
        public void J31_the_camera_pans_with_the_right_button_and_zooms_with_the_wheel()
        {
            using var board = new Board();
            board.app.Do("mouse down 960 540 right");
            // The camera moves against the drag: 540 px left is 5 units, so the camera goes to
            // (5,0).
            board.app.Do("mouse drag 420 540");
            board.app.Do("mouse up 420 540 right");
            Near(5, 0, Board.Camera.transform.position);
            // Not from the organiser's widget, a canvas made when the board opened
            board.app.Do("mouse down 1700 975 right");
            board.app.Do("mouse drag 1160 975");
            board.app.Do("mouse up 1160 975 right");
            // The second right-drag leaves the camera where it was.
            Near(5, 0, Board.Camera.transform.position);
            board.app.Do("scroll 120");
            // One notch in takes the size from 5 to 4.7. Two notches out then give 5.3, which is
            // 0.3 per notch of 120.
            Assert.Equal(4.7f, Board.Camera.orthographicSize, 3);
            board.app.Do("scroll -120");
            board.app.Do("scroll -120");
            Assert.Equal(5.3f, Board.Camera.orthographicSize, 3);
        }

        [Fact]
        public void Camera_stays_over_the_map_within_its_zoom_limits_and_ignores_the_ui_and_section_mode()
        {
            using var board = new Board();
            // Three right-drags of (-1880,+900) px. The camera stops at (21.11,-15), not at the
            // sum of the three pans.
            for (int i = 0; i < 3; i++)
            {
                board.app.Do("mouse down 1900 100 right");
                board.app.Do("mouse drag 20 1000");
                board.app.Do("mouse up 20 1000 right");
            }
            Near(21.11f, -15, Board.Camera.transform.position);
            // The pointer is moved back to the center before zooming.
            board.app.Do("mouse drag 960 540");
            // Forty notches out would give 5 + 40 × 0.3 = 17, but the size stops at 15 and the
            // camera is pulled to (3.33,-5).
            for (int i = 0; i < 40; i++) board.app.Do("scroll -120");
            Assert.Equal(15, Board.Camera.orthographicSize);
            Near(3.33f, -5, Board.Camera.transform.position);
            // Fifty notches in stop at the lower limit of 1.
            for (int i = 0; i < 50; i++) board.app.Do("scroll 120");
            Assert.Equal(1, Board.Camera.orthographicSize);

            Vector3 before = Board.Camera.transform.position;
            // The right-drag and the scroll start at (960,1040), where the UI is; neither one
            // changes the camera.
            board.app.Do("mouse down 960 1040 right");
            board.app.Do("mouse drag 200 700");
            board.app.Do("mouse up 200 700 right");
            board.app.Do("mouse drag 960 1040");
            board.app.Do("scroll -120");
            board.app.Do("click Canvas/SectionModeButton");
            board.app.Do("mouse down 960 540 right");
            board.app.Do("mouse drag 200 540");
            board.app.Do("mouse up 200 540 right");
            Assert.Equal((before, 1f), (Board.Camera.transform.position, Board.Camera.orthographicSize));
        }

        [Fact]
        public void Sections_are_at_least_2_by_2_and_numbered_after_the_others_sections()
        {
            using var board = new Board();
            // The other member's section carries the number 4, and its id has the "2#" prefix.
            board.Send("new section", "{\"id\":\"2#Section4\",\"name\":\"Bruno's\",\"color\":\"#FFFFFFFF\",\"position\":{\"x\":5,\"y\":3,\"z\":1},\"size\":{\"x\":3,\"y\":3},\"parentId\":\"\"}");
            Assert.True(App.Until(() => Board.Section("2#Section4") != null));
            board.Section(1250, 850, 1450, 700);

            JsonNode sent = board.Receive("new section");
            // The program's own id keeps its own counter ("1#Section1"), but the name follows the
            // highest number on the board, so it is "Section 5".
            Assert.Equal(("1#Section1", "Section 5"), ((string)sent["id"], (string)sent["name"]));
            // A 200 by 150 px rectangle is about 1.85 by 1.39 units; both sides are raised to the
            // minimum of 2.
            Near(2, 2, sent["size"]);
            Assert.Equal(new Vector2(2, 2), Board.Section("1#Section1").GetComponentInChildren<SpriteRenderer>().size);
        }

        [Fact]
        public void A_participant_moves_opens_and_selects_only_what_is_theirs_and_nobody_moves_a_picked_section()
        {
            // The program is the participant, signed in as "token-2"; the raw member is "token-1"
            // and sends a section and a note with the "1#" prefix.
            using var board = new Board(participant: true);
            board.Send("new section", "{\"id\":\"1#Section1\",\"name\":\"Ideas\",\"color\":\"#FFFFFFFF\",\"position\":{\"x\":-3.8,\"y\":0,\"z\":1},\"size\":{\"x\":4,\"y\":4},\"parentId\":\"\"}");
            board.Send("new note", "{\"id\":\"1#1\",\"text\":\"Tea\",\"color\":\"#FFFFFFFF\",\"textColor\":\"#000000FF\",\"creatorNameColor\":\"#000000FF\",\"position\":{\"x\":2,\"y\":0,\"z\":0},\"isVisible\":true,\"parentId\":\"\"}");
            Assert.True(App.Until(() => Board.Section("1#Section1") != null && UnityEngine.Object.FindObjectsByType<NoteGestion>(FindObjectsSortMode.None).Length > 0));

            // Dragging the other member's section, dragging its note and ctrl-clicking the note
            // each do nothing. No pick update is sent, the section stays at (-3.8,0), no panel
            // opens and nothing is selected.
            board.Drag(400, 600, 300, 500);
            board.Drag(1100, 700, 1300, 400);
            board.CtrlClick(1176, 540);
            Assert.Null(board.other.Take("section pickState update"));
            Near(-3.8f, 0, Board.Section("1#Section1").transform.position);
            Assert.False(Player.Find("Canvas/SectionPanel/SectionSettings").activeSelf);
            Assert.Empty(App.Find<MultipleNoteSelectionManager>().listOfSelectedNotes);

            board.Section(1250, 850, 1450, 700);
            // The participant's own section gets its own prefix, "2#".
            Assert.Equal("2#Section1", (string)board.Receive("new section")["id"]);
            // Once another member marks the section as picked, the program's drag does not move it
            // from the received position.
            board.Send("section pickState update", "{\"id\":\"2#Section1\",\"isPicked\":true,\"position\":{\"x\":3.61,\"y\":2.18,\"z\":1}}");
            Assert.True(App.Until(() => Board.Section("2#Section1").sectionProperties.isPicked));
            board.Drag(1350, 780, 1000, 600);
            Near(3.61f, 2.18f, Board.Section("2#Section1").transform.position);
        }

        [Fact]
        public void Received_updates_move_and_resize_a_section_take_notes_in_and_a_received_delete_frees_them()
        {
            using var board = new Board();
            board.Section(300, 800, 800, 300);
            board.Note("Tea", 1400, 540);
            SectionObject section = Board.Section("1#Section1");

            // The note view is opened before the update, so a list item for the note exists while
            // the update arrives.
            board.app.Do("click Canvas/NoteViewButton");
            // childrenInformation is a JSON string nested inside the message, hence the escaped
            // quotes. The note's listed position (1,1) is relative to the section at (2,0), which
            // puts it at world (3,1).
            board.Send("update section", "{\"id\":\"1#Section1\",\"position\":{\"x\":2,\"y\":0,\"z\":1},\"size\":{\"x\":6,\"y\":5},\"childrenInformation\":\"{\\\"iDList\\\":[\\\"1#1\\\"],\\\"positionList\\\":[{\\\"x\\\":1,\\\"y\\\":1,\\\"z\\\":0}]}\"}");
            // The wait checks the board note, not the list item, and only Board.Note filters to
            // the object with NoteMovement.
            Assert.True(App.Until(() => Board.Note("1#1").transform.parent == section.notesParentInSection), "the note list's item taken for the note");
            board.app.Do("click Canvas/NoteViewButton");
            Near(2, 0, section.transform.position);
            Assert.Equal(new Vector2(6, 5), section.sectionCollider.size);
            Near(3, 1, Board.Note("1#1").transform.position);

            // Pending note updates are drained, so the last assert shows that a received destroy
            // sends none.
            while (board.other.Take("update note") != null) { }
            board.Send("destroy section", "{\"id\":\"1#Section1\"}");
            Assert.True(App.Until(() => Board.Section("1#Section1") == null));
            Assert.Equal(Board.Root("--- NOTES ---"), Board.Note("1#1").transform.parent);
            // The freed note keeps its world position, (3,1).
            Near(3, 1, Board.Note("1#1").transform.position);
            Assert.Null(board.other.Take("update note"));

            // Two children moved along by the other's selection, then taken out of the section: none is left listed
            board.Section(300, 800, 800, 300);
            board.Note("Juice", 500, 700);
            // Tea, at world (3,1), shows at (960+3×108, 540+108) = (1284,648). It is dropped into
            // the new section next to Juice.
            board.Drag(1284, 648, 600, 600);
            SectionObject second = Board.Section("1#Section2");
            Assert.Equal(2, second.sectionProperties.childrenInformation.iDList.Count);
            // The other member's selection moves both children, and then an update empties the
            // section's list. The local list must end empty.
            board.Send("update parent pos", "{\"parentPos\":{\"x\":0,\"y\":0,\"z\":0},\"notesId\":[\"1#1\",\"1#2\"]}");
            board.Send("update section", "{\"id\":\"1#Section2\",\"childrenInformation\":\"{\\\"iDList\\\":[],\\\"positionList\\\":[]}\"}");
            Assert.True(App.Until(() => second.sectionProperties.childrenInformation.iDList.Count < 2));
            Assert.Empty(second.sectionProperties.childrenInformation.iDList);
        }

        [Fact]
        public void Received_selection_moves_the_others_notes_until_it_ends_and_the_section_panel_stays_on_screen()
        {
            using var board = new Board();
            board.Note("Tea", 700, 540);
            // A received parent position moves the note under the temporary parent. Tea at x
            // (700-960)/108 ≈ -2.41 ends at (-1.41, 0.5).
            board.Send("update parent pos", "{\"parentPos\":{\"x\":1,\"y\":0.5,\"z\":0},\"notesId\":[\"1#1\"]}");
            Assert.True(App.Until(() => Board.Note("1#1").transform.parent.name == "tempNoteParent"));
            Near(-1.41f, 0.5f, Board.Note("1#1").transform.position);
            // "selection end" puts the note back under the top-level container at its moved
            // position.
            board.Send("selection end", "no properties");
            Assert.True(App.Until(() => Board.Note("1#1").transform.parent == Board.Root("--- NOTES ---")));
            Near(-1.41f, 0.5f, Board.Note("1#1").transform.position);
            // The same steps run with the note view open, where a list item for the note also
            // exists.
            board.app.Do("click Canvas/NoteViewButton");
            board.Send("update parent pos", "{\"parentPos\":{\"x\":1,\"y\":0.5,\"z\":0},\"notesId\":[\"1#1\"]}");
            Assert.True(App.Until(() => Board.Note("1#1").transform.parent.name == "tempNoteParent"));
            board.Send("selection end", "no properties");
            Assert.True(App.Until(() => Board.Note("1#1").transform.parent == Board.Root("--- NOTES ---")), "the note stays with the others' selection");
            // The note view item is still there, separate from the board note.
            Assert.NotNull(GameObject.Find("Canvas/NoteView/Notes/NoteViewItem(Clone)"));
            board.app.Do("click Canvas/NoteViewButton");

            board.Section(300, 800, 800, 300);
            board.Click(400, 700);
            // After the click, the section panel is at (550,550), the section's center on screen.
            RectTransform panel = GameObject.Find("Canvas/SectionPanel").GetComponent<RectTransform>();
            Near(550, 550, panel.position);
            board.app.Do("mouse down 300 540 right");
            board.app.Do("mouse drag 1900 540");
            board.app.Do("mouse up 1900 540 right");
            // The pan moves the section 1600 px to the right on screen, but the panel stops at x
            // 1820.
            Near(1820, 550, panel.position);
        }
    }
}
