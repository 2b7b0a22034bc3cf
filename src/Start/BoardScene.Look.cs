using System.Collections.Generic;
using Michsky.UI.ModernUIPack;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static LobbyScene;
using static SceneBuilder;

/// <summary>
/// The look of the board : light / dark mode, the settings panel (mode, text tools), the note composer
/// (colours, shapes, peel-to-send), cursors, pasting in the composer, the calendar
/// </summary>
public static partial class BoardScene
{
    static partial void BuildLook()
    {
        // Found by name in the loaded scene. The settings button and the composer both need it.
        BoxCollider2D closeUI = GameObject.Find("CloseUI").GetComponent<BoxCollider2D>();

        // Light / dark mode : camera background and header (the composer takes the mode when it opens)
        LightDarkModeManager modeManager = Add<LightDarkModeManager>("LightDarkModeManager", canvas);
        LightDark(mainCamera, LightDarkObject.Type.Camera, light, dark);
        LightDark(canvas.Find("Header").GetComponent<Image>(), LightDarkObject.Type.Image, Color.white, hoverDark);

        // Settings panel : slides in with the settings button; light / dark mode, encrypt and decrypt a text
        Button settingsButton = Button("SettingsButton", canvas, 900, 480, 80, 80);
        settingsButton.gameObject.AddComponent<CursorObject>().cursorType = CursorType.Pointer;
        // Starts off to the right at x 1160 and invisible. The slide brings it to x 740 and raises
        // its alpha.
        GameObject settingsPanel = Ui("SettingsPanel", canvas, 1160, 0, 400, 600, typeof(Image), typeof(CanvasGroup), typeof(FlexibleAnimationController));
        settingsPanel.GetComponent<CanvasGroup>().alpha = 0;
        FlexibleAnimationController slide = settingsPanel.GetComponent<FlexibleAnimationController>();
        slide.animateOnPosX = slide.animateOnAlpha = true;
        slide.SetStartPosX(1160);
        slide.SetEndPosX(740);
        slide.SetStartAlpha(0);
        SettingBtn settingBtn = settingsButton.gameObject.AddComponent<SettingBtn>();
        settingBtn.animationController = slide;
        settingBtn.closeUiView = closeUI;
        settingsButton.onClick.AddListener(settingBtn.TogglePanel);
        LightDark(settingsPanel.GetComponent<Image>(), LightDarkObject.Type.Image, Color.white, hoverDark);
        Transform s = settingsPanel.transform;
        Button("LightDarkButton", s, 0, 250).onClick.AddListener(modeManager.ChangeColor);
        CryptManager crypt = Add<CryptManager>("CryptManager", s);
        Set(crypt, "unityKey", AppStart.settings.cryptKey);
        TMP_InputField cryptField = Input("CryptField", s, 0, 150, 360);
        // The result replaces the field's text, so a second click works on the result of the
        // first.
        Button("EncryptButton", s, -90, 90).onClick.AddListener(() => cryptField.text = crypt.EncryptString(cryptField.text));
        Button("DecryptButton", s, 90, 90).onClick.AddListener(() => cryptField.text = crypt.DecryptString(cryptField.text));

        BuildComposer(closeUI, Add<ClipboardManager>("ClipboardManager", canvas));
        Add<CallCalendar>("Calendar", null);
    }

    /// <summary>
    /// The note composer (CreateNotePanel) : preview with its text, colour picker, recent and classic colours, shapes,
    /// the anonymous switch, paste, the confirm button and the peel-to-send effect on the preview's corners
    /// </summary>
    static void BuildComposer(BoxCollider2D closeUI, ClipboardManager clipboard)
    {
        GameObject panel = canvas.Find("CreateNotePanel").gameObject;
        panel.SetActive(false);
        Transform p = panel.transform;
        CreatorNote creator = panel.AddComponent<CreatorNote>();
        BlockPlayerMovement block = panel.AddComponent<BlockPlayerMovement>();
        block.cameraController = cameraController;
        block.closeUICollider = closeUI;
        LightDark(panel.GetComponent<Image>(), LightDarkObject.Type.Image, Color.white, hoverDark);
        Button open = Button("CreateNoteButton", canvas, 0, -480, 80, 80);
        open.onClick.AddListener(creator.OpenPanel);
        open.gameObject.AddComponent<CursorObject>().cursorType = CursorType.Pointer;
        Button close = Button("CloseButton", p, 370, 270, 40);
        close.onClick.AddListener(creator.ClosePanel);
        // Close's listeners run in the order added: the panel closes, the camera gets its
        // interaction back, then the keyboard closes.
        close.onClick.AddListener(() => cameraController.SetCanInteract(true));
        // The on-screen keyboard its field opened goes with it (else its keys, over the board's lower part, type into the closed composer)
        UnityAction closeKeyboard = () => client.gameManager.keyboardManager.CloseKeyboard();
        close.onClick.AddListener(closeKeyboard);

        // The preview : the note, its text, the back and the mask of the peel, the corners that peel it
        Transform note = Ui("Note", p, 0, 80, 100, 100).transform;
        Image preview = Ui<Image>("NotePreview", note, 0, 0, 100, 100);
        TMP_InputField text = Input("NoteText", note, 0, 0, 150, 147);
        text.gameObject.AddComponent<CursorObject>().cursorType = CursorType.Text;
        Transform pivots = Ui("Pivots", note).transform;
        Image back = Inactive(Ui("NoteBack", pivots, 0, 0, 100, 100, typeof(Image))).GetComponent<Image>();
        Image mask = Inactive(Ui("Mask", note, 0, 0, 100, 100, typeof(Image))).GetComponent<Image>();
        back.raycastTarget = mask.raycastTarget = false;
        // These markers sit exactly on the 100×100 note's corners: (50, -50), (-50, -50) and (50,
        // 50).
        Transform eb = Ui("EB", note, 50, -50).transform, sb = Ui("SB", note, -50, -50).transform, st = Ui("ST", note, 50, 50).transform;
        NoteEffect effect = note.gameObject.AddComponent<NoteEffect>();
        effect.mask = mask.transform;
        effect.noteBack = back.gameObject;
        effect.signPoint = Ui("SignPoint", note).transform;
        Set(effect, "SB", sb);
        Set(effect, "EB", eb);
        Set(effect, "ST", st);
        List<GameObject> corners = new List<GameObject>();
        // Four pivot objects under Pivots, in one list shared by every handle.
        for (int i = 0; i < 4; i++) corners.Add(Ui("Corner" + i, pivots));
        for (int i = 0; i < 4; i++)
        {
            // Handle i is at x -50 when i is even and 50 when odd, and at y 50 for i 0 and 1, else
            // -50. So 0 is top-left, 1 top-right, 2 bottom-left and 3 bottom-right.
            Image handle = Ui<Image>("Corner" + i, note, i % 2 == 0 ? -50 : 50, i < 2 ? 50 : -50, 20, 20);
            DragPoint drag = handle.gameObject.AddComponent<DragPoint>();
            drag.points = corners;
            drag.back = back.gameObject;
            drag.mask = mask.gameObject;
            drag.parent = pivots.gameObject;
            drag.noteEffect = effect;
            drag.SB = sb;
            drag.EB = eb;
            drag.ST = st;
            // Taken after placing, so each handle keeps its own corner as its origin.
            drag.originOfPoint = handle.transform.localPosition;
            effect.points.Add(handle);
        }
        // With the list filled only by the loop above, index 3 is the bottom-right handle at (50,
        // -50).
        Set(effect, "C", effect.points[3].transform);

        // Confirm : enabled by a text, sends the note (the peel ends on it too); the note's text is pasted
        Button confirm = Button("ConfirmButton", p, 0, -250);
        Set(ConfirmManager(text, confirm, "Send"), "noteEffect", effect);
        confirm.onClick.AddListener(creator.Confirm);
        confirm.onClick.AddListener(closeKeyboard);
        effect.sendButton = confirm;
        // Pasting replaces the whole note text; it does not insert at the caret.
        Button("PasteButton", p, 150, -180, 100).onClick.AddListener(() => text.text = clipboard.PasteFromClipboard());
        Set(viewManager, "createNoteInputField", text);

        // Preview text colour : black or white after the note's colour (on mobile the field opens the keyboard)
        InputFieldPreviewTextColor previewText = text.gameObject.AddComponent<InputFieldPreviewTextColor>();
        Set(previewText, "textPreview", text.textComponent);
        Set(previewText, "colorConverter", colorConverter);
        Set(previewText, "CreateImage", preview);
        // The modify panel's colour image is found by this path, so it must exist under that name.
        Set(previewText, "UpdateImage", canvas.Find("ModifyNotePanel/ModifierCouleurNoteInfo").GetComponent<Image>());
        UnityAction textColor = () => previewText.UpdatePreviewTextColor(0);

        // Colour picker (its hex field), recent colours, classic colours
        ColorPickerExampleScript picker = Ui<ColorPickerExampleScript>("ColorPicker", p, -280, 100, 200, 200);
        TMP_InputField hex = Input("Hex", picker.transform, 0, 60, 180);
        // Passed as an out argument, so picker.color must be a field; the parsed colour is written
        // straight into it.
        hex.onEndEdit.AddListener(value => ColorUtility.TryParseHtmlString(value, out picker.color));
        Button("ChooseColorButton", picker.transform, 0, 0).onClick.AddListener(() => { picker.ChooseColorButtonClick(false); textColor(); });
        ColorPickerSave recent = Ui<ColorPickerSave>("RecentColors", p, -280, -60, 250, 40);
        // Five placeholder buttons, all white, for the colours the picker saves.
        recent.colorButtons = ColorButtons(recent.transform, preview, textColor, Color.white, Color.white, Color.white, Color.white, Color.white);
        Set(picker, "notePreview", preview);
        Set(picker, "colorPickerSave", recent);
        ColorButtons(Ui("ClassicColors", p, -280, -120, 250, 40).transform, preview, textColor, classicColors);

        // Shapes : the preview's shape, the note's shape, the peel hint's point
        ChangeShape shapes = Ui<ChangeShape>("Shapes", p, 280, 100, 250, 40);
        shapes.noteImage = preview;
        shapes.noteBack = back;
        shapes.noteBackMask = mask;
        shapes.noteInputField = text.gameObject;
        // One shape click changes the preview, then the note system's shape, then the peel hint's
        // point, in that order.
        ShapeButtons(shapes.transform, index => { shapes.ChangeShapeOfNote(index); noteSystem.NewShape(index); effect.changheSignPointPosition(index); });

        creator.confirmBtn = confirm;
        creator.newNoteSystemManager = noteSystem;
        creator.switchAnonym = Ui("AnonymousSwitch", p, 280, -180, 80, 40, typeof(Image), typeof(Button), typeof(SwitchManager));
        // A new note is not anonymous unless switched on.
        creator.switchAnonym.GetComponent<SwitchManager>().isOn = false;
        Text("Label", creator.switchAnonym.transform, "Anonymous", -120, 0);
        creator.colorPicker = picker;
        creator.noteEffect = effect;
        creator.cameraController = cameraController;
        creator.notePreview = preview;
        creator.notePreviewBack = back;
        creator.notePreviewBackMask = mask;
        creator.noteText = text;
    }
}
