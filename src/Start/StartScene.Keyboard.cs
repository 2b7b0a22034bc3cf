/*
 * Builds the on-screen keyboard under the given Keyboard transform. It makes three rows of letter
 * keys, accented variants above some letters, space, backspace, a close key and an emoji panel.
 * Each key is a button with a KeyboardButtonController, and its AddLetter listener types the key's
 * text; the backspace key swaps that listener for DeleteLetter. The emoji panel starts inactive
 * with nine category containers and a key prefab. EmojiKeyboardLoader creates its keys on the
 * first click of the emoji tab, and a one-shot listener then wires each created key to AddLetter.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static SceneBuilder;

/// <summary>
/// The keys of the on-screen keyboard : letters (accented ones above their letter), space, backspace, close,
/// and the emoji panel loaded from the emoji data file
/// </summary>
public static partial class StartScene
{
    /// <summary>
    /// Each string is one row of ten keys: character i of row r is placed at x = -450 + 100·i, y =
    /// 90 - 70·r, so 'a' is at (-450, 90) and '!' (i 9, row 2) at (450, -50).
    /// </summary>
    static readonly string[] rows = { "azertyuiop", "qsdfghjklm", "wxcvbn,.?!" };
    /// <summary>
    /// Letters that get accented variants, one variant per character of the string; a letter with
    /// no entry gets no extra keys.
    /// </summary>
    static readonly Dictionary<char, string> specials = new Dictionary<char, string> { { 'e', "éèêë" }, { 'a', "àâ" } };

    static partial void BuildKeyboard(Transform keyboard)
    {
        // keyboard.root is the app manager, because Build parents the keyboard canvas under it,
        // and Build sets keyboardManager before calling here; the close key's listener is made
        // from it.
        KeyboardManager keyboardManager = keyboard.root.GetComponent<GameManager>().keyboardManager;
        for (int row = 0; row < rows.Length; row++)
            for (int i = 0; i < rows[row].Length; i++)
            {
                char letter = rows[row][i];
                // Keys are 90 wide on a 100 step, which leaves 10 between neighbours.
                KeyboardButtonController key = Key(letter.ToString(), keyboard, -450 + 100 * i, 90 - 70 * row, 90);
                if (!specials.ContainsKey(letter)) continue;

                // The accented letters above the key : hovered, the key types them
                for (int j = 0; j < specials[letter].Length; j++)
                {
                    // Each variant is a child of its base key, 100·j to the right and 70 up: for
                    // 'e', é sits at (0, 70) and ë at (300, 70) in the key's space.
                    GameObject special = Ui(specials[letter][j].ToString(), key.transform, 100 * j, 70, 90, 60, typeof(Image), typeof(KeyboardButtonController), typeof(KeyboardSpecialChar));
                    special.GetComponent<KeyboardButtonController>().containerText = Text("Text", special.transform, specials[letter][j].ToString());
                    KeyboardSpecialChar specialChar = special.GetComponent<KeyboardSpecialChar>();
                    // The fill image starts inactive.
                    specialChar.keyFill = Inactive(Ui("Fill", special.transform, 0, 0, 90, 60, typeof(Image)));
                    specialChar.keyboardButtonController = key;
                }
            }
        // Renamed so that its object is not named by a blank character.
        Key(" ", keyboard, 0, -120, 400).name = "Space";
        KeyboardButtonController backspace = Key("<-", keyboard, 450, -120, 190);
        backspace.name = "Backspace";
        // Key added AddLetter, which would type "<-"; it is removed so that a click only deletes.
        backspace.GetComponent<Button>().onClick.RemoveAllListeners();
        backspace.GetComponent<Button>().onClick.AddListener(backspace.DeleteLetter);
        Button("CloseKey", keyboard, 630, 110, 60, 60).onClick.AddListener(keyboardManager.CloseKeyboard);

        // Emoji panel : a container each category; the emoji keys are made on its first opening
        GameObject emojiPanel = Inactive(Ui("EmojiPanel", keyboard, 0, 20, 1200, 220, typeof(Image), typeof(EmojiKeyboardLoader)));
        // The loader reads the emoji data file and fills the category containers with copies of
        // the button prefab.
        EmojiKeyboardLoader loader = emojiPanel.GetComponent<EmojiKeyboardLoader>();
        loader.jsonData = AppStart.DataFile("emojis.json");
        loader.containerListDesktop = new List<Transform>();
        // Nine containers on a 3×3 grid: column i % 3 gives x -400, 0 or 400, and row i / 3 gives
        // y 70, 0 or -70, so Category5 sits at (400, 0).
        for (int i = 0; i < 9; i++)
            loader.containerListDesktop.Add(Ui("Category" + i, emojiPanel.transform, -400 + 400 * (i % 3), 70 - 70 * (i / 3), 390, 60, typeof(HorizontalLayoutGroup)).transform);
        // The mobile list is the same list object as the desktop one, so both layouts fill the
        // same nine containers.
        loader.containerListMobile = loader.containerListDesktop;
        GameObject emoji = Prefab("Emoji", typeof(RectTransform), typeof(TextMeshProUGUI), typeof(Button), typeof(KeyboardButtonController));
        emoji.GetComponent<RectTransform>().sizeDelta = new Vector2(60, 60);
        // This chained assignment makes the text both the button's target graphic and the
        // controller's containerText.
        emoji.GetComponent<Button>().targetGraphic = emoji.GetComponent<KeyboardButtonController>().containerText = emoji.GetComponent<TextMeshProUGUI>();
        loader.buttonPrefab = emoji;

        Button emojiTab = Button("EmojiTab", keyboard, -450, -120, 190, 60);
        // Added before the load listener, so on the first click the panel is already active when
        // the keys are gathered; GetComponentsInChildren without includeInactive skips inactive
        // objects.
        emojiTab.onClick.AddListener(() => emojiPanel.SetActive(!emojiPanel.activeSelf));
        // Declared before it is assigned so that the lambda can remove itself.
        UnityAction load = null;
        load = () =>
        {
            loader.LoadEmoji();
            // Each controller found under the panel gets AddLetter, because the prefab carries no
            // click listener.
            foreach (KeyboardButtonController key in emojiPanel.GetComponentsInChildren<KeyboardButtonController>())
                key.GetComponent<Button>().onClick.AddListener(key.AddLetter);
            // After the first click only the toggle stays, so the keys are made and wired once.
            emojiTab.onClick.RemoveListener(load);
        };
        emojiTab.onClick.AddListener(load);
    }

    /// <summary>
    /// A key : types the character of its text
    /// </summary>
    static KeyboardButtonController Key(string character, Transform keyboard, float x, float y, float width)
    {
        // Each key is a 60-high button named by its character; callers rename or rewire it through
        // the returned controller.
        Button button = Button(character, keyboard, x, y, width, 60);
        KeyboardButtonController key = button.gameObject.AddComponent<KeyboardButtonController>();
        key.containerText = Text("Text", button.transform, character);
        button.onClick.AddListener(key.AddLetter);
        return key;
    }
}
