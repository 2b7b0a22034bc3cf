using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static LobbyScene;
using static SceneBuilder;

/// <summary>
/// The note views : the modify panel, the note settings, the list of all notes, the anonymous notes'
/// notification, undo / redo, and the board's tools (leave, save, QR code, name, background)
/// </summary>
public static partial class BoardScene
{
    /// <summary>
    /// Five colours, one button each: ColorButtons places them at x -100, -50, 0, 50 and 100.
    /// </summary>
    static readonly Color[] classicColors = { new Color(1, 0.92f, 0.4f), new Color(1, 0.6f, 0.8f), new Color(0.5f, 0.8f, 1), new Color(0.6f, 0.9f, 0.5f), new Color(1, 0.7f, 0.3f) };

    static partial void BuildNoteViews()
    {
        // true includes inactive children, so the modify panel is found while hidden.
        BuildModifyPanel(canvas.GetComponentInChildren<PanelInformation>(true).panelModifierNote);
        BuildNoteSettings();
        BuildNoteList();
        BuildAnonymousNotification();

        // Undo / redo one's note actions
        Undo_Redo undoRedo = Add<Undo_Redo>("Undo_Redo", null);
        Set(undoRedo, "noteSystemManager", noteSystem);
        // Both lists start empty on every build.
        Set(undoRedo, "undoList", new List<UndoRedoProperties>());
        Set(undoRedo, "redoList", new List<UndoRedoProperties>());
        // true undoes, false redoes.
        Button("UndoButton", canvas, 860, 100, 80).onClick.AddListener(() => undoRedo.UndoRedo(true));
        Button("RedoButton", canvas, 860, 0, 80).onClick.AddListener(() => undoRedo.UndoRedo(false));

        BuildBoardTools();
    }

    /// <summary>
    /// The modify panel of a note : its text, colour and shape, confirm
    /// </summary>
    static void BuildModifyPanel(GameObject panel)
    {
        Transform p = panel.transform;
        TMP_InputField text = p.Find("ModifierTextNote").GetComponent<TMP_InputField>();
        Image color = p.Find("ModifierCouleurNoteInfo").GetComponent<Image>();
        Set(viewManager, "modifyNoteInputField", text);
        Button confirm = Button("ConfirmButton", p, 0, -250);
        ConfirmManager(text, confirm, "Modify");
        // The note is updated before the panel hides and the keyboard closes.
        confirm.onClick.AddListener(() => { noteSystem.ConfirmNote("update"); panel.SetActive(false); client.gameManager.keyboardManager.CloseKeyboard(); });
        Button("CloseButton", p, 380, 280, 40).onClick.AddListener(() => { panel.SetActive(false); client.gameManager.keyboardManager.CloseKeyboard(); });
        // SetColor is added before this action, so NewColor reads the image already recoloured.
        ColorButtons(Ui("ClassicColors", p, -280, -120, 250, 40).transform, color, () => noteSystem.NewColor(color), classicColors);
        ShapeButtons(Ui("Shapes", p, 280, 100, 250, 40).transform, noteSystem.NewShape);
    }

    /// <summary>
    /// The settings of the clicked note : modify, delete, the reactions
    /// </summary>
    static void BuildNoteSettings()
    {
        SettingsObject settings = notePanel.noteSettings.GetComponent<SettingsObject>();
        // Both buttons are looked up by these child names under the settings object.
        foreach (string name in new[] { "Modify", "Delete" })
        {
            GameObject button = settings.transform.Find(name).gameObject;
            // foreach gives each pass its own variable, so each listener passes its own button.
            button.GetComponent<Button>().onClick.AddListener(() => settings.NoteSettingsInteraction(button));
        }
        Transform reactions = notePanel.transform.Find("ReactionBackground");
        // The layout group positions its children, so it overrides the x given to the reaction
        // buttons below.
        reactions.gameObject.AddComponent<HorizontalLayoutGroup>();
        settings.transform.Find("Reaction").GetComponent<Button>().onClick.AddListener(() => reactions.gameObject.SetActive(!reactions.gameObject.activeSelf));
        for (int i = 0; i < noteSystem.noteReactions.Count; i++)
        {
            // Without the layout group these would sit at x -120, -60, 0, 60, and so on.
            Button react = Button(noteSystem.noteReactions[i].name, reactions, -120 + 60 * i, 0, 50, 50);
            react.GetComponent<Image>().sprite = noteSystem.noteReactions[i];
            react.onClick.AddListener(() => settings.NoteSettingsInteraction(react.gameObject));
        }
    }

    /// <summary>
    /// The list of all notes : its button, the options of an item (show / hide, go to), the item prefab
    /// </summary>
    static void BuildNoteList()
    {
        FlexibleAnimationController animation = noteViewManager.GetComponent<FlexibleAnimationController>();
        Button("NoteViewButton", canvas, 860, 200, 80, 80).onClick.AddListener(() =>
        {
            // The list's state is flipped first, then the view reads it.
            animation.SetAnimationState(!animation.GetAnimationState());
            noteViewManager.UpdateNoteViewState();
        });

        NoteViewOptions options = Ui<NoteViewOptions>("NoteViewOptions", canvas, 0, 0, 200, 80);
        Button showHide = Button("ShowHideOption", options.transform, 0, 20);
        showHide.onClick.AddListener(options.ShowHideNote);
        Button goTo = Button("GoToOption", options.transform, 0, -20);
        goTo.onClick.AddListener(options.ReplaceCameraOnNote);
        Text("Label", goTo.transform, "Go to note");
        Set(options, "showHideOption", Inactive(showHide.gameObject));
        Set(options, "goToOption", Inactive(goTo.gameObject));
        Set(options, "showHideTMP", Text("Label", showHide.transform));
        // The order is kept: the hide icon first, the show icon second, both at the same place.
        Set(options, "showHideSprites", new List<GameObject> { Ui("HideIcon", showHide.transform, 60, 0, 30, 30, typeof(Image)), Ui("ShowIcon", showHide.transform, 60, 0, 30, 30, typeof(Image)) });
        Set(options, "noteSystemManager", noteSystem);
        Set(options, "noteViewManager", noteViewManager);
        Set(options, "mainCamera", mainCamera);
        Set(options, "cameraController", cameraController);
        Set(noteViewManager, "noteViewOptions", options);
        Set(noteViewManager, "noteViewPrefab", NoteViewPrefab());
    }

    /// <summary>
    /// The anonymous notes' notification of the organisator (its prefab is shown by NotificationManager), clicked to see the notes
    /// </summary>
    static void BuildAnonymousNotification()
    {
        GameObject notification = Prefab("AnonymousNotification", typeof(RectTransform), typeof(NotificationObject));
        NotificationObject notificationObject = notification.GetComponent<NotificationObject>();
        notificationObject.notifBkgd = Ui("Background", notification.transform, 0, 0, 100, 80, typeof(Image), typeof(Button)).GetComponent<RectTransform>();
        // A persistent listener is serialized with the template and so comes with each copy made
        // by Instantiate; one added with AddListener would not.
        AddVoidPersistentListener(notificationObject.notifBkgd.GetComponent<Button>().onClick, notificationObject.ShowAnonymousPanel);
        notificationObject.openCurve = AnimationCurve.Linear(0, 0, 1, 1);
        notificationObject.notifText = Text("Text", notificationObject.notifBkgd, "", 0, 0);
        notificationObject.notifNumber = Text("Number", Inactive(Ui("Badge", notification.transform, -50, 40, 30, 30, typeof(Image))).transform);
        Add<NotificationManager>("NotificationManager", null).anonymeNoteNotifPrefab = notification;
    }

    /// <summary>
    /// Leave, save (administrator), the room's QR code, the user's name, the board's background
    /// </summary>
    static void BuildBoardTools()
    {
        Button("LeaveButton", canvas, -860, 500, 120).onClick.AddListener(viewManager.TryLeaveBrainstorm);
        // Bound on the administrator's save button only.
        client.admin.saveBtn.GetComponent<Button>().onClick.AddListener(client.admin.GetFullBrainstormInfo);

        QrCodeGenerator qrCode = Ui<QrCodeGenerator>("QrCode", canvas, -860, -200, 150, 150);
        Set(qrCode, "_rawImageReceiver", qrCode.gameObject.AddComponent<RawImage>());

        SaveName saveName = Add<SaveName>("SaveName", canvas);
        TMP_InputField name = Input("NameField", saveName.transform, -500, 500, 250);
        Set(saveName, "TMP_Name", name.textComponent);
        Button save = Button("SaveNameButton", saveName.transform, -320, 500, 80);
        save.onClick.AddListener(saveName.SaveNameLocally);
        // The name is saved locally first, then on the server.
        save.onClick.AddListener(saveName.SaveNameOnServer);

        ChangeBackground changeBackground = Add<ChangeBackground>("ChangeBackground", canvas);
        changeBackground.backgrounds = viewManager.backgrounds;
        changeBackground.bkgdTitle = Text("Title", changeBackground.transform, "", 500, 500);
        Button("DownButton", changeBackground.transform, 380, 500, 40).onClick.AddListener(changeBackground.ChangeBkgdDown);
        Button("UpButton", changeBackground.transform, 620, 500, 40).onClick.AddListener(changeBackground.ChangeBkgdUp);
    }

    #region PREFABS
    /// <summary>
    /// An item of the note list : shape, text, creator name, the pin its options go to; its click shows its options on mobile
    /// </summary>
    static GameObject NoteViewPrefab()
    {
        GameObject item = Prefab("NoteViewItem", typeof(RectTransform), typeof(Image), typeof(NoteGestion), typeof(UiNotesObject), typeof(ResizeUiNote), typeof(EventTrigger));
        // 360 wide: the shape sits at x -130 and the pin at x 180, the item's right edge.
        item.GetComponent<RectTransform>().sizeDelta = new Vector2(360, 120);
        UiNotesObject ui = item.GetComponent<UiNotesObject>();
        ui.noteShape = Ui<Image>("Shape", item.transform, -130, 0, 100, 100);
        ui.noteTMP = Text("NoteTMP", item.transform, "", 60, 10);
        ui.creatorNameTMP = Text("CreatorNameTMP", item.transform, "", 60, -40);
        ui.pin = Ui("Pin", item.transform, 180, 0).transform;
        ui.noteResize = item.GetComponent<ResizeUiNote>();
        ui.noteResize.noteTMP = ui.noteTMP;
        ui.noteResize.creatorNameTMP = ui.creatorNameTMP;
        // Its click, on mobile : on desktop NoteViewManager shows the options on hover
        if (AppStart.settings.plateforme != "Desktop")
        {
            EventTrigger.Entry click = new EventTrigger.Entry { eventID = EventTriggerType.PointerClick };
            // Persistent for the same reason as the notification: items are copied from this
            // template.
            AddVoidPersistentListener(click.callback, item.GetComponent<NoteGestion>().ClickObject);
            item.GetComponent<EventTrigger>().triggers.Add(click);
        }
        return item;
    }
    #endregion

    #region PARTS
    /// <summary>
    /// The confirm button's manager on a field : the button is enabled by a text, its label takes the mode's colour
    /// </summary>
    static ConfirmBtnManager ConfirmManager(TMP_InputField field, Button confirm, string label)
    {
        // The manager sits on the field itself, not on the button.
        ConfirmBtnManager manager = field.gameObject.AddComponent<ConfirmBtnManager>();
        Set(manager, "confirmTextBtn", Text("Label", confirm.transform, label));
        Set(manager, "confirmBtn", confirm);
        Set(manager, "confirmInputField", field);
        Set(manager, "noteSystemManager", noteSystem);
        Set(manager, "enabledDarkColor", dark);
        Set(manager, "enabledLightColor", light);
        // Grey when disabled, in both modes.
        Set(manager, "disabledDarkColor", Color.gray);
        Set(manager, "disabledLightColor", Color.gray);
        // Rechecked on every change of the text.
        field.onValueChanged.AddListener(_ => manager.checkInputField());
        return manager;
    }

    /// <summary>
    /// A row of colour buttons : a click colours the note's image, then does what follows
    /// </summary>
    static List<Image> ColorButtons(Transform row, Image target, UnityAction then, params Color[] colors)
    {
        List<Image> images = new List<Image>();
        for (int i = 0; i < colors.Length; i++)
        {
            // Buttons are 50 apart from x -100 and 40 wide: the fifth colour lands at x 100.
            Button button = Button("Color" + i, row, -100 + 50 * i, 0, 40);
            SelectClassicColor select = button.gameObject.AddComponent<SelectClassicColor>();
            select.color = button.image.color = colors[i];
            select.notePreview = target;
            button.onClick.AddListener(select.SetColor);
            // Runs after SetColor, so the target already has its new colour.
            button.onClick.AddListener(then);
            images.Add(button.image);
        }
        return images;
    }

    /// <summary>
    /// A row of the note shapes' buttons, named after their sprites : a click gives the shape's index
    /// </summary>
    static void ShapeButtons(Transform row, UnityAction<int> select)
    {
        for (int i = 0; i < noteSystem.noteShapes.Count; i++)
        {
            // A copy per pass: otherwise the closure would capture the loop's single i, and every
            // button would pass Count.
            int index = i;
            Button shape = Button(noteSystem.noteShapes[i].name, row, -100 + 50 * i, 0, 40);
            shape.image.sprite = noteSystem.noteShapes[i];
            shape.onClick.AddListener(() => select(index));
        }
    }
    #endregion
}
