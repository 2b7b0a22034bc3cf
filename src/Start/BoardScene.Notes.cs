using System.Collections.Generic;
using Michsky.UI.ModernUIPack;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static SceneBuilder;

/// <summary>
/// The note views : the note composer, the modify panel, the note settings, the list of all notes, the anonymous notes'
/// notification, undo / redo, and the board's tools (leave, save, QR code, name, background)
/// </summary>
public static partial class BoardScene
{
    static readonly string[] colorNames = { "Yellow", "Pink", "Blue", "Green", "Orange" };
    static readonly Color[] classicColors = { new Color(1, 0.92f, 0.4f), new Color(1, 0.6f, 0.8f), new Color(0.5f, 0.8f, 1), new Color(0.6f, 0.9f, 0.5f), new Color(1, 0.7f, 0.3f) };

    static partial void BuildNoteViews()
    {
        PanelInformation panels = canvas.GetComponentInChildren<PanelInformation>(true);
        CreatorNote creator = BuildComposer(panels.panelCreerNote);
        Button("NewNoteButton", canvas, 860, 300, 80, 80).onClick.AddListener(creator.OpenPanel);
        Set(viewManager, "createNoteInputField", creator.noteText);
        BuildModifyPanel(panels.panelModifierNote);
        BuildNoteSettings();
        BuildNoteList();
        BuildAnonymousNotification();

        // Undo / redo one's note actions
        Undo_Redo undoRedo = Add<Undo_Redo>("Undo_Redo", null);
        Set(undoRedo, "noteSystemManager", noteSystem);
        Set(undoRedo, "undoList", new List<UndoRedoProperties>());
        Set(undoRedo, "redoList", new List<UndoRedoProperties>());
        Button("UndoButton", canvas, 860, 100, 80).onClick.AddListener(() => undoRedo.UndoRedo(true));
        Button("RedoButton", canvas, 860, 0, 80).onClick.AddListener(() => undoRedo.UndoRedo(false));

        BuildBoardTools();
    }

    /// <summary>
    /// The note composer : preview (text on the note, back and mask of the peel effect), colours, shapes, anonymous switch, confirm
    /// </summary>
    static CreatorNote BuildComposer(GameObject panel)
    {
        Transform p = panel.transform;
        CreatorNote creator = panel.AddComponent<CreatorNote>();
        creator.newNoteSystemManager = noteSystem;
        creator.cameraController = cameraController;
        creator.notePreview = Ui<Image>("NotePreview", p, 0, 100, 300, 300);
        creator.notePreviewBack = Inactive(Ui("NoteBack", creator.notePreview.transform, 0, 0, 300, 300, typeof(Image))).GetComponent<Image>();
        creator.notePreviewBackMask = Inactive(Ui("NoteBackMask", creator.notePreview.transform, 0, 0, 300, 300, typeof(Image))).GetComponent<Image>();
        creator.noteText = Input("NoteText", creator.notePreview.transform, 0, 0, 150, 148);

        creator.confirmBtn = Button("ConfirmButton", p, 0, -250);
        creator.confirmBtn.interactable = false;
        creator.confirmBtn.onClick.AddListener(creator.Confirm);
        creator.noteEffect = NoteEffect(creator);
        ConfirmBtnManager confirmManager = ConfirmManager(creator.noteText, creator.confirmBtn, "Publish");
        Set(confirmManager, "noteEffect", creator.noteEffect);
        Button close = Button("CloseButton", p, 380, 280, 40);
        close.onClick.AddListener(creator.ClosePanel);
        close.onClick.AddListener(() => cameraController.SetCanInteract(true));

        // Colours : the classic ones, the recent ones, the picker's
        ColorPickerSave recent = Ui<ColorPickerSave>("RecentColors", p, -300, 0, 80, 200);
        recent.colorButtons = new List<Image>();
        for (int i = 0; i < 4; i++) recent.colorButtons.Add(ColorButton("Recent" + i, recent.transform, 0, 75 - 50 * i, Color.white, creator.notePreview).GetComponent<Image>());
        ColorPickerExampleScript picker = Add<ColorPickerExampleScript>("ColorPicker", p);
        Set(picker, "notePreview", creator.notePreview);
        Set(picker, "colorPickerSave", recent);
        creator.colorPicker = picker;
        for (int i = 0; i < colorNames.Length; i++) ColorButton(colorNames[i], p, -200 + 100 * i, -150, classicColors[i], creator.notePreview);

        // Shapes
        ChangeShape shapes = Ui<ChangeShape>("Shapes", p, 300, 100, 80, 300);
        shapes.noteImage = creator.notePreview;
        shapes.noteBack = creator.notePreviewBack;
        shapes.noteBackMask = creator.notePreviewBackMask;
        shapes.noteInputField = creator.noteText.gameObject;
        for (int i = 0; i < noteSystem.noteShapes.Count; i++)
        {
            int index = i;
            Button shape = ShapeButton(shapes.transform, 0, index);
            shape.onClick.AddListener(() => shapes.ChangeShapeOfNote(index));
            shape.onClick.AddListener(() => noteSystem.NewShape(index));
            shape.onClick.AddListener(() => creator.noteEffect.changheSignPointPosition(index));
        }

        SwitchManager anonymous = Ui("AnonymousSwitch", p, 250, -250, 80, 40, typeof(Image), typeof(Button), typeof(SwitchManager)).GetComponent<SwitchManager>();
        anonymous.isOn = false;
        Text("Label", anonymous.transform, "Anonymous", -120, 0);
        creator.switchAnonym = anonymous.gameObject;
        return creator;
    }

    /// <summary>
    /// The peel effect of the composer's preview : four corners to drag, their pivots, the corner constraints
    /// </summary>
    static NoteEffect NoteEffect(CreatorNote creator)
    {
        NoteEffect effect = Ui<NoteEffect>("NoteEffect", creator.notePreview.transform, 0, 0, 300, 300);
        effect.enabled = false;
        effect.noteBack = creator.notePreviewBack.gameObject;
        effect.mask = creator.notePreviewBackMask.transform;
        effect.sendButton = creator.confirmBtn;
        effect.signPoint = Ui("SignPoint", effect.transform, 140, -140).transform;
        Transform pivots = Ui("Pivots", effect.transform).transform;
        Transform sb = Ui("SB", effect.transform, -150, -150).transform, eb = Ui("EB", effect.transform, 150, -150).transform, st = Ui("ST", effect.transform, 150, 150).transform;
        string[] corners = { "TopLeft", "TopRight", "BottomLeft", "BottomRight" };
        List<GameObject> pivotList = new List<GameObject>();
        for (int i = 0; i < corners.Length; i++) pivotList.Add(Ui(corners[i], pivots, i % 2 == 0 ? -150 : 150, i < 2 ? 150 : -150));
        for (int i = 0; i < corners.Length; i++)
        {
            DragPoint point = Ui(corners[i], effect.transform, i % 2 == 0 ? -150 : 150, i < 2 ? 150 : -150, 40, 40, typeof(Image), typeof(DragPoint)).GetComponent<DragPoint>();
            point.noteEffect = effect;
            point.points = pivotList;
            point.back = effect.noteBack;
            point.mask = effect.mask.gameObject;
            point.parent = pivots.gameObject;
            point.SB = sb;
            point.EB = eb;
            point.ST = st;
            point.originOfPoint = point.transform.localPosition;
            effect.points.Add(point.GetComponent<Image>());
        }
        Set(effect, "C", effect.points[3].transform);
        Set(effect, "SB", sb);
        Set(effect, "EB", eb);
        Set(effect, "ST", st);
        effect.noteBackPivot = pivotList[3].transform;
        return effect;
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
        confirm.onClick.AddListener(() => { noteSystem.ConfirmNote("update"); panel.SetActive(false); });
        Button("CloseButton", p, 380, 280, 40).onClick.AddListener(() => panel.SetActive(false));
        for (int i = 0; i < colorNames.Length; i++)
            ColorButton(colorNames[i], p, -200 + 100 * i, -150, classicColors[i], color).onClick.AddListener(() => noteSystem.NewColor(color));
        for (int i = 0; i < noteSystem.noteShapes.Count; i++)
        {
            int index = i;
            ShapeButton(p, 300, index).onClick.AddListener(() => noteSystem.NewShape(index));
        }
    }

    /// <summary>
    /// The settings of the clicked note : modify, delete, the reactions
    /// </summary>
    static void BuildNoteSettings()
    {
        SettingsObject settings = notePanel.noteSettings.GetComponent<SettingsObject>();
        foreach (string name in new[] { "Modify", "Delete" })
        {
            GameObject button = settings.transform.Find(name).gameObject;
            button.GetComponent<Button>().onClick.AddListener(() => settings.NoteSettingsInteraction(button));
        }
        Transform reactions = notePanel.transform.Find("ReactionBackground");
        reactions.gameObject.AddComponent<HorizontalLayoutGroup>();
        settings.transform.Find("Reaction").GetComponent<Button>().onClick.AddListener(() => reactions.gameObject.SetActive(!reactions.gameObject.activeSelf));
        for (int i = 0; i < noteSystem.noteReactions.Count; i++)
        {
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
        Set(options, "showHideSprites", new List<GameObject> { Ui("HideIcon", showHide.transform, 60, 0, 30, 30, typeof(Image)), Ui("ShowIcon", showHide.transform, 60, 0, 30, 30, typeof(Image)) });
        Set(options, "noteSystemManager", noteSystem);
        Set(options, "noteViewManager", noteViewManager);
        Set(options, "mainCamera", mainCamera);
        Set(options, "cameraController", cameraController);
        Set(noteViewManager, "noteViewOptions", options);
        Set(noteViewManager, "noteViewPrefab", NoteViewPrefab());
    }

    /// <summary>
    /// The anonymous notes' notification of the organisator (its prefab is shown by NotificationManager)
    /// </summary>
    static void BuildAnonymousNotification()
    {
        GameObject notification = Prefab("AnonymousNotification", typeof(RectTransform), typeof(NotificationObject));
        NotificationObject notificationObject = notification.GetComponent<NotificationObject>();
        notificationObject.notifBkgd = Ui("Background", notification.transform, 0, 0, 100, 80, typeof(Image)).GetComponent<RectTransform>();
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
        client.admin.saveBtn.GetComponent<Button>().onClick.AddListener(client.admin.GetFullBrainstormInfo);

        QrCodeGenerator qrCode = Ui<QrCodeGenerator>("QrCode", canvas, -860, -200, 150, 150);
        Set(qrCode, "_rawImageReceiver", qrCode.gameObject.AddComponent<RawImage>());

        SaveName saveName = Add<SaveName>("SaveName", canvas);
        TMP_InputField name = Input("NameField", saveName.transform, -500, 500, 250);
        Set(saveName, "TMP_Name", name.textComponent);
        Button save = Button("SaveNameButton", saveName.transform, -320, 500, 80);
        save.onClick.AddListener(saveName.SaveNameLocally);
        save.onClick.AddListener(saveName.SaveNameOnServer);

        ChangeBackground changeBackground = Add<ChangeBackground>("ChangeBackground", canvas);
        changeBackground.backgrounds = viewManager.backgrounds;
        changeBackground.bkgdTitle = Text("Title", changeBackground.transform, "", 500, 500);
        Button("DownButton", changeBackground.transform, 380, 500, 40).onClick.AddListener(changeBackground.ChangeBkgdDown);
        Button("UpButton", changeBackground.transform, 620, 500, 40).onClick.AddListener(changeBackground.ChangeBkgdUp);
    }

    #region PREFABS
    /// <summary>
    /// An item of the note list : shape, text, creator name, the pin its options go to
    /// </summary>
    static GameObject NoteViewPrefab()
    {
        GameObject item = Prefab("NoteViewItem", typeof(RectTransform), typeof(Image), typeof(NoteGestion), typeof(UiNotesObject), typeof(ResizeUiNote), typeof(EventTrigger));
        item.GetComponent<RectTransform>().sizeDelta = new Vector2(360, 120);
        UiNotesObject ui = item.GetComponent<UiNotesObject>();
        ui.noteShape = Ui<Image>("Shape", item.transform, -130, 0, 100, 100);
        ui.noteTMP = Text("NoteTMP", item.transform, "", 60, 10);
        ui.creatorNameTMP = Text("CreatorNameTMP", item.transform, "", 60, -40);
        ui.pin = Ui("Pin", item.transform, 180, 0).transform;
        ui.noteResize = item.GetComponent<ResizeUiNote>();
        ui.noteResize.noteTMP = ui.noteTMP;
        ui.noteResize.creatorNameTMP = ui.creatorNameTMP;
        return item;
    }
    #endregion

    #region PARTS
    static ConfirmBtnManager ConfirmManager(TMP_InputField field, Button confirm, string label)
    {
        ConfirmBtnManager manager = field.gameObject.AddComponent<ConfirmBtnManager>();
        Set(manager, "confirmTextBtn", Text("Label", confirm.transform, label));
        Set(manager, "confirmBtn", confirm);
        Set(manager, "confirmInputField", field);
        Set(manager, "noteSystemManager", noteSystem);
        Set(manager, "enabledDarkColor", Color.white);
        Set(manager, "enabledLightColor", Color.black);
        Set(manager, "disabledDarkColor", Color.gray);
        Set(manager, "disabledLightColor", Color.gray);
        field.onValueChanged.AddListener(_ => manager.checkInputField());
        return manager;
    }

    static Button ColorButton(string name, Transform parent, float x, float y, Color color, Image target)
    {
        Button button = Button(name, parent, x, y, 40, 40);
        button.GetComponent<Image>().color = color;
        SelectClassicColor select = button.gameObject.AddComponent<SelectClassicColor>();
        select.color = color;
        select.notePreview = target;
        button.onClick.AddListener(select.SetColor);
        return button;
    }

    static Button ShapeButton(Transform parent, float x, int index)
    {
        Button button = Button(noteSystem.noteShapes[index].name, parent, x, 100 - 50 * index, 40, 40);
        button.GetComponent<Image>().sprite = noteSystem.noteShapes[index];
        return button;
    }
    #endregion
}
