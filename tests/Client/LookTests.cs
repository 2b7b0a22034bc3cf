// Tests of the UniNote client: look and input (J45 light / dark mode ... J54 calendar), the keyboard and the composer's rules.
using System;
using System.Text.Json.Nodes;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace UniNote.Tests
{
    public class LookTests
    {
        /// <summary>
        /// Keys starts with a double quote so that a click command can wrap the keyboard path,
        /// which holds spaces, in quotes closed by the key name; Player.Find gets the same path
        /// with Keys.Trim('"') instead.
        /// </summary>
        const string Composer = "Canvas/CreateNotePanel/", Keys = "\"--- APP MANAGER ---/Keyboard Canvas/Keyboard/";

        /// <summary>Alice's program on the board of a new brainstorm (after what she does in the lobby); Bruno, a raw member, joins it.</summary>
        static (App, Ws) OnBoard(string plateforme = "Desktop", Action<App> inLobby = null)
        {
            // The platform string picks the lobby layout used at the join step and, with "Mobile",
            // makes the note field open the on-screen keyboard.
            var app = new App("token-1", plateforme);
            // The brainstorm is created on the server before the lobby opens, and its "code" is
            // kept so that Bruno can join the same one later.
            string code = (string)Off(() => Scenario.CreateBrainstorm(app.server))["code"];
            app.Do("click Canvas/LobbyButton");
            // Until polls for a BrainstormInfo, which shows that the lobby has loaded the
            // brainstorm list before the widget is clicked.
            Assert.True(App.Until(() => App.Find<BrainstormInfo>() != null));
            app.Do("click Canvas/Viewport/BrainstormGrid/BrainstormWidget(Clone)");
            // The optional callback runs while the brainstorm is selected in the lobby but not yet
            // joined, as J51 uses it to post and copy a comment.
            inLobby?.Invoke(app);
            // Desktop joins through the right panel; on any other platform the join button sits
            // inside the widget's own Details.
            app.Do(plateforme == "Desktop" ? "click Canvas/RightPanel/JoinButton" : "click Canvas/Viewport/BrainstormGrid/BrainstormWidget(Clone)/Details/JoinButton");
            Assert.True(App.Until(() => App.Find<ViewManager>() != null));
            // Bruno signs in with his own token and id 2, off the engine's thread like every
            // server call here.
            Ws bruno = Off(() => app.server.SignIn("token-2", 2));
            // Join returns a plain Task, so it is wrapped in an async lambda that returns 0 to fit
            // Off<T>.
            Off(async () => { await Scenario.Join(bruno, code); return 0; });
            // Waiting for Bruno's join confirmation means both members are on the board before any
            // test acts, so note events sent later reach him.
            App.Receive(bruno, "brainstorm joined");
            return (app, bruno);
        }

        /// <summary>A call to the server replacement, off the engine's thread (its awaits would wait for the frames).</summary>
        static T Off<T>(Func<System.Threading.Tasks.Task<T>> call) => System.Threading.Tasks.Task.Run(call).GetAwaiter().GetResult();

        /// <summary>
        /// Opens the composer and types the text, but leaves it open so the caller can still pick a
        /// colour or shape and then confirm or peel.
        /// </summary>
        static void Compose(App app, string text)
        {
            app.Do("click Canvas/CreateNoteButton");
            app.Do("type " + Composer + "Note/NoteText " + text);
        }

        /// <summary>
        /// Reading Graphic.color works for both Image and TextMeshProUGUI objects, so one helper
        /// covers backgrounds, labels and icons.
        /// </summary>
        static Color ColorOf(string path) => Player.Find(path).GetComponent<Graphic>().color;

        [Fact]
        public void J45_the_mode_is_kept_and_recolours_the_lobby_and_its_new_widgets()
        {
            using var app = new App();
            // A brainstorm must exist so the lobby has a BrainstormWidget(Clone) whose colours can
            // be checked.
            Off(() => Scenario.CreateBrainstorm(app.server));
            app.Do("click Canvas/LobbyButton");
            Assert.Equal(LobbyScene.light, ColorOf("Canvas/Background"));
            app.Do("click Canvas/LightDarkButton");
            // Dark mode is stored in PlayerPrefs under "Mode" as 1, and 0 means light, as the last
            // assert shows.
            Assert.Equal((1, LobbyScene.dark), (PlayerPrefs.GetInt("Mode"), ColorOf("Canvas/Background")));

            // Reloading the scene checks that the stored mode is applied on load, including to
            // widgets built after the scene starts.
            app.Do("scene BrainstormLobby");
            Assert.True(App.Until(() => App.Find<BrainstormInfo>() != null));
            // In dark mode a widget's background takes hoverDark while its Name text takes light.
            Assert.Equal((LobbyScene.dark, LobbyScene.hoverDark), (ColorOf("Canvas/Background"), ColorOf("Canvas/Viewport/BrainstormGrid/BrainstormWidget(Clone)")));
            Assert.Equal(LobbyScene.light, ColorOf("Canvas/Viewport/BrainstormGrid/BrainstormWidget(Clone)/Name"));
            Assert.Equal((LobbyScene.dark, Color.gray), (ColorOf("Canvas/CommentMenu/MoreOptions/ModifyOption"), ColorOf("Canvas/CommentMenu/MoreOptions/DeleteOption/Label")));
            app.Do("click Canvas/LightDarkButton");
            // Switching back recolours the existing widget to white and stores 0.
            Assert.Equal((0, Color.white), (PlayerPrefs.GetInt("Mode"), ColorOf("Canvas/Viewport/BrainstormGrid/BrainstormWidget(Clone)")));
        }

        [Fact]
        public void J46_hovered_buttons_and_comment_options_change_colour_and_come_back()
        {
            using var app = new App();
            app.Do("click Canvas/LobbyButton");
            // The screen point 760,1020 is where this test expects the CreateButton; hovering
            // gives it hoverLight with a black label.
            app.Do("mouse drag 760 1020");
            Assert.Equal((LobbyScene.hoverLight, Color.black), (ColorOf("Canvas/CreateButton"), ColorOf("Canvas/CreateButton/Label")));
            // Moving to 300,300, away from the button, must restore both the background and the
            // label.
            app.Do("mouse drag 300 300");
            Assert.Equal((LobbyScene.light, LobbyScene.dark), (ColorOf("Canvas/CreateButton"), ColorOf("Canvas/CreateButton/Label")));
            app.Do("wait 0.5");
            app.Do("click Canvas/CreateButton");
            // Hovering the create panel's close button turns it red, and leaving turns it white.
            app.Do("mouse drag 1380 960");
            Assert.Equal(Color.red, ColorOf("Canvas/CreateBrainstormPanel/CloseButton"));
            app.Do("mouse drag 300 300");
            Assert.Equal(Color.white, ColorOf("Canvas/CreateBrainstormPanel/CloseButton"));
            app.Do("click Canvas/CreateBrainstormPanel/CloseButton");

            // The delete option turns red (text and icon), in the dark mode too
            app.Do("click Canvas/LightDarkButton");
            EventTrigger delete = Player.Find("Canvas/CommentMenu/MoreOptions/DeleteOption").GetComponent<EventTrigger>();
            // EventTrigger is called directly with null event data, so the hover handlers on the
            // option must not read that data.
            delete.OnPointerEnter(null);
            Assert.Equal((LobbyScene.hoverDark, Color.red, Color.red), (delete.GetComponent<Image>().color, ColorOf("Canvas/CommentMenu/MoreOptions/DeleteOption/Label"), ColorOf("Canvas/CommentMenu/MoreOptions/DeleteOption/Icon")));
            delete.OnPointerExit(null);
            Assert.Equal((LobbyScene.dark, Color.gray), (delete.GetComponent<Image>().color, ColorOf("Canvas/CommentMenu/MoreOptions/DeleteOption/Label")));
        }

        [Fact]
        public void J47_the_cursor_follows_buttons_fields_a_dragged_note_and_the_screen_edge()
        {
            // Bruno is not needed here, so he is discarded; the using block disposes the app even
            // when an assert fails.
            var (app, _) = OnBoard();
            using (app)
            {
                app.Do("mouse drag 960 60");
                Assert.Equal("Pointer", Cursor.current.name);
                app.Do("click Canvas/CreateNoteButton");
                app.Do("mouse drag 960 620");
                Assert.Equal("Text", Cursor.current.name);
                app.Do("type " + Composer + "Note/NoteText Drag me");
                app.Do("click " + Composer + "ConfirmButton");
                // The note was confirmed without a drag, so the test expects it at the board
                // centre, 960,540 on a 1920 by 1080 screen, where the press grabs it.
                app.Do("mouse down 960 540");
                app.Do("mouse drag 1000 560");
                Assert.Equal("Grab", Cursor.current.name);
                // Dragging to x = 1900, near the right edge, must both change the cursor and move
                // the camera right, so x becomes greater than 0.
                app.Do("mouse drag 1900 560");
                Assert.Equal("ScrollRight", Cursor.current.name);
                Assert.True(Camera.main.transform.position.x > 0);
                // Unity's screen y grows upward, so y = 1000 is near the top, and together with x
                // = 1850 gives the up-right edge cursor.
                app.Do("mouse drag 1850 1000");
                Assert.Equal("ScrollUpRight", Cursor.current.name);
            }
        }

        [Fact]
        public void J48_the_composer_sends_coloured_shaped_notes_by_button_and_by_peel()
        {
            var (app, bruno) = OnBoard();
            using (app)
            {
                // No text : the confirm button stays disabled, nothing goes out
                app.Do("click Canvas/CreateNoteButton");
                // The click on the disabled button must send nothing; the Take check after the
                // first note confirms that only one note went out.
                app.Do("click " + Composer + "ConfirmButton");
                Assert.False(Player.Find(Composer + "ConfirmButton").GetComponent<Button>().interactable);

                app.Do("type " + Composer + "Note/NoteText First");
                app.Do("type " + Composer + "ColorPicker/Hex #203040");
                app.Do("click " + Composer + "ColorPicker/ChooseColorButton");
                app.Do("click " + Composer + "Shapes/Postit");
                // On the dark #203040 the preview text turns white, and the Postit shape sets the
                // preview sprite.
                Assert.Equal((Color.white, "Postit"), (ColorOf(Composer + "Note/NoteText/Text"), Player.Find(Composer + "Note/NotePreview").GetComponent<Image>().sprite.name));
                app.Do("click " + Composer + "ConfirmButton");
                JsonNode note = JsonNode.Parse(App.Receive(bruno, "new note"));
                // The colour is sent as RGBA hex with alpha FF, and Postit is shapeIndex 1.
                Assert.Equal(("First", "#203040FF", 1), ((string)note["text"], (string)note["color"], (int)note["shapeIndex"]));
                Assert.Null(bruno.Take("new note"));

                // Peeled from a corner with a classic colour; the recent colours keep both, a repeat is not added
                Compose(app, "Second");
                app.Do("click " + Composer + "ClassicColors/Color0");
                // The peel starts by hovering the composer's corner at 1010,670, then pressing,
                // dragging left and releasing, which sends the note with no confirm click.
                foreach (string move in new[] { "drag 1010 670", "down 1010 670", "drag 700 640", "drag 400 600", "up 400 600", "drag 400 600" }) app.Do("mouse " + move);
                Assert.Equal("Second", (string)JsonNode.Parse(App.Receive(bruno, "new note"))["text"]);
                Compose(app, "Third");
                // The peel effect must be active again when the composer is reopened after a peel.
                Assert.True(App.Find<NoteEffect>().isInEffect);
                app.Do("click " + Composer + "ClassicColors/Color0");
                app.Do("click " + Composer + "ConfirmButton");
                App.Receive(bruno, "new note");
                string recent = Composer + "RecentColors/Color";
                // The hex colour sits in slot 3 and the classic Color0 in slot 4; Color0 was used
                // twice but appears once, and slot 2 is still white. Casting to Color32 compares
                // whole bytes, which avoids float rounding from 0x20/255.
                Assert.Equal((Color.white, new Color32(0x20, 0x30, 0x40, 255), ColorOf(Composer + "ClassicColors/Color0")), (ColorOf(recent + 2), (Color32)ColorOf(recent + 3), ColorOf(recent + 4)));
            }
        }

        [Fact]
        public void J49_the_mobile_keyboard_types_letters_accents_and_emoji_into_the_open_field()
        {
            // The mobile layout makes the note field open the on-screen keyboard, which this test
            // drives key by key.
            var (app, bruno) = OnBoard("Mobile");
            using (app)
            {
                Compose(app, "Hi");
                Assert.True(Player.Find(Keys.Trim('"')).activeSelf);
                TMP_InputField field = Player.Find(Composer + "Note/NoteText").GetComponent<TMP_InputField>();
                app.Do("click " + Keys + "Space\"");
                // After the pointer moves to 710,310, the next "e" comes out as "é" and the one
                // after it as a plain "e", giving "Hi ée".
                app.Do("mouse drag 710 310");
                app.Do("click " + Keys + "e\"");
                app.Do("click " + Keys + "e\"");
                Assert.Equal("Hi ée", field.text);
                app.Do("click " + Keys + "EmojiTab\"");
                app.Do("click " + Keys + "EmojiPanel/Category0/Emoji(Clone)\"");
                // An emoji is inserted as a TextMeshPro sprite tag, not as a Unicode character.
                Assert.Equal("Hi ée<sprite name=\"1f600\">", field.text);
                // Worked example: "Hi ée<sprite name=\"1f600\">" needs only two backspaces to
                // reach "Hi é", so the first one removes the whole tag as one character.
                app.Do("click " + Keys + "Backspace\"");
                app.Do("click " + Keys + "Backspace\"");
                app.Do("click " + Keys + "CloseKey\"");
                Assert.False(Player.Find(Keys.Trim('"')).activeSelf);
                app.Do("click " + Composer + "ConfirmButton");
                Assert.Equal("Hi é", (string)JsonNode.Parse(App.Receive(bruno, "new note"))["text"]);
            }
        }

        [Fact]
        public void Keyboard_backspace_works_as_first_key_and_does_nothing_at_the_start_of_the_field()
        {
            using var app = new App();
            // A bare field with no composer shows that the keyboard works with any TMP_InputField
            // passed to OpenKeyboard.
            TMP_InputField field = new GameObject("Field").AddComponent<TMP_InputField>();
            field.text = "Hi";
            // With the caret after "Hi", the first backspace removes the "i".
            field.caretPosition = 2;
            app.gameManager.keyboardManager.OpenKeyboard(field);
            app.Do("click " + Keys + "Backspace\"");
            Assert.Equal("H", field.text);
            // A backspace at caret 0 must leave the text alone, and one on an empty field must
            // keep the caret at 0.
            field.caretPosition = 0;
            app.Do("click " + Keys + "Backspace\"");
            field.text = "";
            app.Do("click " + Keys + "Backspace\"");
            Assert.Equal(("", 0), (field.text, field.caretPosition));
            // Typing still works after those no-op backspaces.
            app.Do("click " + Keys + "k\"");
            Assert.Equal("k", field.text);
        }

        [Fact]
        public void J50_the_settings_panel_slides_in_and_out_and_open_panels_hold_the_camera()
        {
            var (app, _) = OnBoard();
            using (app)
            {
                FlexibleAnimationController slide = Player.Find("Canvas/SettingsPanel").GetComponent<FlexibleAnimationController>();
                app.Do("click Canvas/SettingsButton");
                // Each wait of one second lets the slide animation finish before its state and
                // alpha are read.
                app.Do("wait 1");
                // While the panel is open, the CloseUI collider is enabled, and it is disabled
                // again after closing.
                Assert.Equal((true, 1f, true), (slide.GetAnimationState(), slide.GetComponent<CanvasGroup>().alpha, Player.Find("CloseUI").GetComponent<BoxCollider2D>().enabled));
                app.Do("click Canvas/SettingsButton");
                app.Do("wait 1");
                Assert.Equal((false, 0f), (slide.GetAnimationState(), slide.GetComponent<CanvasGroup>().alpha));

                app.Do("click Canvas/CreateNoteButton");
                // With the composer open, a right-button drag and a scroll must leave the camera
                // at the origin with size 5.
                foreach (string move in new[] { "mouse down 200 300 right", "mouse drag 100 200", "mouse up 100 200 right", "scroll 1" }) app.Do(move);
                Assert.Equal((Vector2.zero, 5f), ((Vector2)Camera.main.transform.position, Camera.main.orthographicSize));
                app.Do("click " + Composer + "CloseButton");
                foreach (string move in new[] { "mouse down 200 300 right", "mouse drag 100 200", "mouse up 100 200 right", "scroll 1" }) app.Do(move);
                // Once the composer is closed, the same moves pan the camera right past 0.5 and
                // zoom in below size 5.
                Assert.True(Camera.main.transform.position.x > 0.5f && Camera.main.orthographicSize < 5);
            }
        }

        [Fact]
        public void J51_a_comment_copied_in_the_lobby_is_pasted_in_a_note()
        {
            var (app, bruno) = OnBoard("Desktop", lobby =>
            {
                lobby.Do("type Canvas/RightPanel/CommentsTab/CommentInputField Use post-its");
                lobby.Do("click Canvas/RightPanel/CommentsTab/SendCommentButton");
                Assert.True(App.Until(() => App.Find<BrainstormCommentObject>() != null));
                // Hovering the posted comment brings up its menu, so the copy option can be
                // clicked.
                App.Find<BrainstormCommentObject>().GetComponent<EventTrigger>().OnPointerEnter(null);
                lobby.Do("click Canvas/CommentMenu/MoreOptions/CopyOption");
            });
            using (app)
            {
                app.Do("click Canvas/CreateNoteButton");
                // The comment copied in the lobby must reach the composer through the paste button
                // after the scene change.
                app.Do("click " + Composer + "PasteButton");
                app.Do("click " + Composer + "ConfirmButton");
                Assert.Equal("Use post-its", (string)JsonNode.Parse(App.Receive(bruno, "new note"))["text"]);
            }
        }

        [Fact]
        public void J52_a_text_is_encrypted_then_decrypted_and_a_wrong_cipher_gives_nothing()
        {
            var (app, _) = OnBoard();
            using (app)
            {
                // The same field serves as both input and output, so each button click transforms
                // its text in place.
                TMP_InputField field = Player.Find("Canvas/SettingsPanel/CryptField").GetComponent<TMP_InputField>();
                app.Do("click Canvas/SettingsButton");
                app.Do("type Canvas/SettingsPanel/CryptField secret plan");
                app.Do("click Canvas/SettingsPanel/EncryptButton");
                string cipher = field.text;
                // The cipher text is Base64 that decodes to 32 bytes.
                Assert.Equal(32, Convert.FromBase64String(cipher).Length);
                // Two encrypts followed by two decrypts restore the plain text, which shows that
                // the layers nest.
                app.Do("click Canvas/SettingsPanel/EncryptButton");
                app.Do("click Canvas/SettingsPanel/DecryptButton");
                app.Do("click Canvas/SettingsPanel/DecryptButton");
                Assert.Equal("secret plan", field.text);
                // Each bad input gives "" instead of throwing: a 3-byte value, text that is not
                // Base64, and the cipher cut to 30 characters plus "AA", which is 32 characters
                // and so 24 bytes.
                Assert.Equal("", App.Find<CryptManager>().DecryptString("AAAA"));
                Assert.Equal("", App.Find<CryptManager>().DecryptString("not base64!"));
                Assert.Equal("", App.Find<CryptManager>().DecryptString(cipher.Substring(0, 30) + "AA"));
            }
        }

        [Fact]
        public void J53_the_update_check_reads_the_version_file_of_the_settings_and_tells_its_failures()
        {
            using var app = new App();
            TextMeshProUGUI text() => Player.Find("Canvas/UpdateText").GetComponent<TextMeshProUGUI>();
            // The update check runs on its own when the app starts, so the test waits for the
            // message rather than reading it at once.
            Assert.True(App.Until(() => text().text != ""));
            Assert.Equal("Application à jour.", text().text);

            // A newer version whose installer cannot be downloaded; a version file that is not there
            string version = Application.version;
            try
            {
                // A version below the one in the served version file makes the check find an
                // update and try to download the installer.
                Application.version = "0.9.0";
                AppStart.settings.installerUrl = app.server.Url + "/update/missing.exe";
                // Reloading the Dashboard scene runs the check again with the changed settings.
                app.Do("scene Dashboard");
                Assert.True(App.Until(() => text().text.StartsWith("Échec")));
                Assert.Equal("Échec du téléchargement de la mise à jour.", text().text);
                // Appending "x" points the check at a version file that does not exist, which
                // gives the check-failure message instead of the download one.
                AppStart.settings.versionUrl += "x";
                app.Do("scene Dashboard");
                Assert.True(App.Until(() => text().text != ""));
                Assert.Equal("Échec de la vérification de mise à jour.", text().text);
            }
            finally { Application.version = version; }
        }

        [Fact]
        public void J54_the_board_calls_the_calendar_stand_in()
        {
            string said = null;
            // Only log messages that start with "Calendar" are kept, and the last one wins.
            Application.LogCallback log = (message, _, _) => { if (message.StartsWith("Calendar")) said = message; };
            Application.logMessageReceived += log;
            try
            {
                var (app, _) = OnBoard();
                // The board must log a calendar message while the app is alive; the message is
                // checked after the app is disposed.
                using (app) Assert.True(App.Until(() => said != null), "the calendar said nothing");
                // The finally block removes the handler so that it does not catch log messages
                // from other tests.
                Assert.Contains("no events read", said);
            }
            finally { Application.logMessageReceived -= log; }
        }
    }
}
