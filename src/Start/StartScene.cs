/*
 * Builds scene 0. It creates an app manager root that carries GameManager and ApiManager filled
 * from AppStart.settings, with child cursor, emoji-detector and keyboard managers. It then adds an
 * event system and two further root objects for the websocket connection and the user log. Each
 * child manager is also handed to GameManager. The keyboard's canvas and root object are made
 * before BuildKeyboard, which reads GameManager.keyboardManager.
 */
using System;
using UnityEngine;
using static SceneBuilder;

/// <summary>
/// Scene 0 : the persistent app manager (session, REST, cursor, keyboard, emoji), the first client and the user log
/// </summary>
public static partial class StartScene
{
    public static void Build()
    {
        Settings settings = AppStart.settings;

        // A parentless root; BuildKeyboard reaches it through keyboard.root.
        GameObject appManager = Obj("--- APP MANAGER ---", null);
        GameManager gameManager = appManager.AddComponent<GameManager>();
        gameManager.websocketUrl = settings.websocketUrl;
        gameManager.accessToken = settings.accessToken;
        gameManager.entityID = settings.entityID;
        gameManager.userName = settings.userName;
        gameManager.plateforme = settings.plateforme;
        appManager.AddComponent<ApiManager>().apiUrl = settings.apiUrl;

        // One blank cursor a CursorType
        CursorManager cursorManager = Add<CursorManager>("CursorManager", appManager.transform);
        cursorManager.cursorTextures = new System.Collections.Generic.List<Texture2D>();
        cursorManager.hotSpot = new System.Collections.Generic.List<Vector2>();
        // Enum.GetNames lists members in value order, and both lists grow together, so index i of
        // cursorTextures and of hotSpot belong to the same CursorType.
        foreach (string cursor in Enum.GetNames(typeof(CursorType)))
        {
            // A 32×32 texture named after the member, with its hot spot at (0, 0).
            cursorManager.cursorTextures.Add(new Texture2D(32, 32) { name = cursor });
            cursorManager.hotSpot.Add(Vector2.zero);
        }
        gameManager.cursorManager = cursorManager;

        EmojiDetector emojiDetector = Add<EmojiDetector>("EmojiDetector", appManager.transform);
        emojiDetector.emojiData = AppStart.DataFile("emojis.json");
        gameManager.emojiDetector = emojiDetector;

        KeyboardManager keyboardManager = Add<KeyboardManager>("KeyboardManager", appManager.transform);
        Canvas keyboardCanvas = Canvas("Keyboard Canvas", 10);
        // Parenting under the app manager makes that manager the keyboard's root.
        keyboardCanvas.transform.SetParent(appManager.transform, true);
        // The keyboard starts inactive, 1200 by 300, centred 390 below the middle of its canvas.
        GameObject keyboard = Inactive(Ui("Keyboard", keyboardCanvas.transform, 0, -390, 1200, 300));
        Set(keyboardManager, "keyboard", keyboard);
        // Set before BuildKeyboard, which reads it through the root's GameManager.
        gameManager.keyboardManager = keyboardManager;
        BuildKeyboard(keyboard.transform);

        EventSystem();
        Add<WS_Connection>("WS_Connection", null);
        Add<UserLogManager>("UserLogManager", null);
    }

    // The keys of the on-screen keyboard, built beside
    static partial void BuildKeyboard(Transform keyboard);
}
