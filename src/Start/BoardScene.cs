/*
 * Builds the whole board scene in code and wires its managers to one another and to the socket
 * client. Build is the single entry point: it makes the camera and map, then calls the part
 * builders in an order where each one finds the static fields it reads already set by an earlier
 * step. The static fields are the shared state between the builders here and the partial methods.
 * The client is wired last, once the view and vote managers exist, and the partial view builders
 * run after that so every manager they may read is in place.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using static SceneBuilder;

/// <summary>
/// The board (desktop and mobile) : camera and map, notes and sections, the selection, the panels, the vote tool,
/// and the client with the managers it points at. The views of each part are built beside (BoardScene.*.cs)
/// </summary>
public static partial class BoardScene
{
    // What the scene holds, for the parts built in the other files
    static Transform canvas;
    /// <summary>
    /// Each field is filled once during Build, by Build itself or by one of its helpers. A helper
    /// that reads a field before the step that sets it would get null, which is why the call order
    /// in Build matters.
    /// </summary>
    static WS_ViewBrainstorm client;
    static ColorConverter colorConverter;
    static Camera mainCamera;
    static CameraController cameraController;
    static NewNoteSystemManager noteSystem;
    static NotePanel notePanel;
    static NoteViewManager noteViewManager;
    static SectionManager sectionManager;
    static MultipleNoteSelectionManager selectionManager;
    static VoteManager voteManager;
    static ViewManager viewManager;

    /// <summary>
    /// Must run before anything looks up the layers by name, since NotePrefab calls
    /// NameToLayer("Note") and depends on the names set at the top.
    /// </summary>
    public static void Build()
    {
        // Project settings : the layers the code asks for by name or number
        LayerMask.layerNames[6] = "Section";
        // Set before NotePrefab runs at the note system step, so NameToLayer("Note") there
        // resolves to layer 7.
        LayerMask.layerNames[7] = "Note";

        EventSystem();
        canvas = Canvas("Canvas").transform;
        client = Add<WS_ViewBrainstorm>("WS_ViewBrainstorm", null);
        colorConverter = Add<ColorConverter>("ColorConverter", null);

        // Camera over the map
        SpriteRenderer map = Add<SpriteRenderer>("Map", null);
        // The map is 60 by 40. The CloseUI collider and the world-space vote board canvas use the
        // same 60 by 40, so all three cover one area.
        map.sprite = Sprite.Blank("Map", 60, 40);
        // The camera sits at z -100 and the map at z 10, the deepest of the scene objects. The
        // section manager at -5, the selection area at 5 and CloseUI at 9 all lie between the
        // camera and the map.
        map.transform.position = new Vector3(0, 0, 10);
        mainCamera = Add<Camera>("Main Camera", null);
        mainCamera.tag = "MainCamera";
        mainCamera.transform.position = new Vector3(0, 0, -100);
        mainCamera.gameObject.AddComponent<MultiRaycasterCheck>();
        cameraController = mainCamera.gameObject.AddComponent<CameraController>();
        cameraController.mainCamera = mainCamera;
        // The controller gets the same MultiRaycasterCheck that was added to the camera just
        // above, so the AddComponent must come first.
        cameraController.raycasterCheck = mainCamera.GetComponent<MultiRaycasterCheck>();
        Set(cameraController, "mapRenderer", map);

        // Notes, sections and the multiple selection
        GameObject notesParent = Obj("--- NOTES ---", null);
        GameObject sectionParent = Obj("--- SECTIONS ---", null);
        // BuildSelection must come before the note and section managers: it sets selectionManager,
        // which they read, and it fills cameraController.multipleNoteMovementManager, which the
        // client reads later.
        BuildSelection(notesParent);
        // BuildPanels sets notePanel and noteViewManager, which the note system takes just below.
        BuildPanels();

        noteSystem = Add<NewNoteSystemManager>("NewNoteSystemManager", null);
        Set(noteSystem, "ws", client);
        Set(noteSystem, "colorConverter", colorConverter);
        Set(noteSystem, "multipleNoteSelectionManager", selectionManager);
        // NotePrefab runs here, after the layer names are set, so the prefab lands on the "Note"
        // layer.
        Set(noteSystem, "notePrefab", NotePrefab());
        noteSystem.notesParent = notesParent;
        noteSystem.notePanel = notePanel;
        noteSystem.noteViewManager = noteViewManager;
        // Five shapes and five reactions, in a fixed order given by these names.
        noteSystem.noteShapes = AppStart.Sprites("Square", "Postit", "Bubble", "Cloud", "Label");
        noteSystem.noteReactions = AppStart.Sprites("Like", "Love", "Laugh", "Wow", "Idea");
        // The note view manager and the note system point at each other. This back link can only
        // be set after both exist.
        Set(noteViewManager, "noteSystemManager", noteSystem);

        sectionManager = Add<SectionManager>("SectionManager", null);
        BoxCollider2D creationArea = sectionManager.gameObject.AddComponent<BoxCollider2D>();
        // The creation area starts disabled. Only the section manager itself can turn it on.
        creationArea.enabled = false;
        sectionManager.transform.position = new Vector3(0, 0, -5);
        // Copies the selection area's size as it is at this moment, which is the camera view size
        // from BuildSelection. Vector2 is a struct, so later changes to the selection collider do
        // not carry over.
        creationArea.size = selectionManager.GetComponent<BoxCollider2D>().size;
        Set(sectionManager, "managerCollider", creationArea);
        Set(sectionManager, "cam", mainCamera);
        Set(sectionManager, "cameraController", cameraController);
        Set(sectionManager, "ws", client);
        sectionManager.sectionParent = sectionParent;
        sectionManager.newNoteSystemManager = noteSystem;
        // The note system and the section manager reference each other.
        noteSystem.sectionManager = sectionManager;
        // BuildSectionPanels writes into sectionManager, so it has to follow the section manager's
        // creation.
        BuildSectionPanels();

        BuildVoteTool();
        // BuildView reads noteSystem for the anonymous notes canvas, so it comes after the note
        // system is made.
        BuildView();

        // The client is wired only now. viewManager and voteManager are created by BuildView and
        // BuildVoteTool just above, and the movement manager comes from BuildSelection.
        client.viewBrainstormManager = viewManager;
        client.multipleNoteSelectionManager = selectionManager;
        client.multipleNoteMovementManager = cameraController.multipleNoteMovementManager;
        client.voteManager = voteManager;
        client.sectionManager = sectionManager;
        client.newNoteSystemManager = noteSystem;

        // The view builders run last, once every manager field and client link is set.
        BuildNoteViews();
        BuildSections();
        BuildVotes();
        BuildLook();
    }

    // The views and prefabs of each part, in the files beside
    static partial void BuildNoteViews();
    static partial void BuildSections();
    static partial void BuildVotes();
    static partial void BuildLook();

    /// <summary>
    /// The area under the camera (selection rectangle, camera clamp), the selected notes' parent, Ctrl + click
    /// </summary>
    static void BuildSelection(GameObject notesParent)
    {
        // One object carries the view-area collider and all three selection components. The
        // GetComponent calls below therefore all read from this object.
        GameObject selectionObject = Obj("SelectionManager", null, typeof(BoxCollider2D), typeof(MultipleNoteGestion), typeof(MultipleNoteSelectionManager), typeof(MultipleNoteMovementManager));
        selectionObject.transform.position = new Vector3(0, 0, 5);
        BoxCollider2D viewArea = selectionObject.GetComponent<BoxCollider2D>();
        // The collider matches what an orthographic camera shows: 2 × size × aspect wide and 2 ×
        // size tall. For example, a size of 5 and a 16:9 aspect give about 17.78 by 10.
        viewArea.size = new Vector2(2 * mainCamera.orthographicSize * mainCamera.aspect, 2 * mainCamera.orthographicSize);

        GameObject selectedParent = Obj("SelectionNoteParent", null, typeof(BoxCollider2D));
        // The area sprite, the line and the parent's collider make up the selection rectangle. All
        // three hang under the selected notes' parent.
        SpriteRenderer area = Add<SpriteRenderer>("Area", selectedParent.transform);
        LineRenderer line = Add<LineRenderer>("AreaLine", selectedParent.transform);

        selectionManager = selectionObject.GetComponent<MultipleNoteSelectionManager>();
        selectionManager.cameraController = cameraController;
        // Ctrl held with a left click (the scene's input action) : the pointed note joins or leaves the selection, while the board is there
        InputAction ctrlClick = new InputAction("SelectNoteWithCtrl", InputActionType.Button);
        // The OneModifier composite fires only while Ctrl is held and the left button is pressed.
        ctrlClick.AddCompositeBinding("OneModifier").With("Modifier", "<Keyboard>/ctrl").With("Binding", "<Mouse>/leftButton");
        // The lambda captures this local instead of the static field, so reassigning
        // selectionManager later does not redirect this action.
        MultipleNoteSelectionManager manager = selectionManager;
        // Unity's bool check on a destroyed manager is false. In that case the action disables
        // itself instead of calling into a dead object.
        ctrlClick.performed += context => { if (manager) manager.TrySelectNoteWithCtrl(context); else ctrlClick.Disable(); };
        ctrlClick.Enable();
        selectionManager.defaultNoteParent = notesParent;
        Set(selectionManager, "selectedNoteParent", selectedParent);
        Set(selectionManager, "areaLineRenderer", line);
        Set(selectionManager, "areaCollider", selectedParent.GetComponent<BoxCollider2D>());
        Set(selectionManager, "areaSpriteRenderer", area);

        MultipleNoteMovementManager movementManager = selectionObject.GetComponent<MultipleNoteMovementManager>();
        movementManager.selectionManagerCollider = viewArea;
        Set(movementManager, "multipleNoteSelectionManager", selectionManager);
        Set(movementManager, "selectedNoteParent", selectedParent);
        Set(movementManager, "cameraController", cameraController);
        // The camera controller and the movement manager refer to each other. Both also use the
        // same view-area collider.
        cameraController.multipleNoteMovementManager = movementManager;
        Set(cameraController, "selectionManagerBoxCollider", viewArea);
    }

    /// <summary>
    /// The note panels : settings and reactions of the clicked note, the note composer, the modify panel, the note view
    /// </summary>
    static void BuildPanels()
    {
        // The collider is as large as the map and sits at z 9, just in front of it. It starts
        // disabled, and the note settings hold it.
        BoxCollider2D closeUI = Obj("CloseUI", null, typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
        closeUI.transform.position = new Vector3(0, 0, 9);
        closeUI.size = new Vector2(60, 40);
        // The settings object gets this collider below. It starts off, so clicks go through to the
        // map and the notes.
        closeUI.enabled = false;

        notePanel = Ui<NotePanel>("NotePanel", canvas, 0, 0, 300, 80);
        Set(notePanel, "Camera", mainCamera);
        Set(notePanel, "RectTransform", notePanel.GetComponent<RectTransform>());
        Set(notePanel, "ParentCanvas", canvas.GetComponent<Canvas>());
        Set(notePanel, "headerTransform", Ui("Header", canvas, 0, 500, 1920, 80, typeof(Image)).GetComponent<RectTransform>());
        // The reaction background is shared. The panel and the settings both get this same object,
        // and it starts hidden.
        GameObject reactionBackground = Inactive(Ui("ReactionBackground", notePanel.transform, 0, 60, 300, 60, typeof(Image)));
        Set(notePanel, "reactionBackground", reactionBackground);
        notePanel.reactionPanel = Inactive(Ui("ReactionPanel", notePanel.transform, 0, 120, 300, 200, typeof(Image)));
        notePanel.reactionUserList = Ui<ReactionUserList>("Users", notePanel.reactionPanel.transform, 0, 0, 300, 160);
        notePanel.reactionUserList.gameObject.AddComponent<VerticalLayoutGroup>();
        // The emoji text and sprite sit under the reaction panel, beside the user list.
        Set(notePanel.reactionUserList, "emojiText", Text("Emoji", notePanel.reactionPanel.transform, "", 0, 90));
        Set(notePanel.reactionUserList, "emojiSprite", Add<SpriteRenderer>("EmojiSprite", notePanel.reactionPanel.transform));
        // Each row of the user list is built from this prefab: a 300 by 40 horizontal row with a
        // Name text.
        GameObject user = Prefab("User", typeof(RectTransform), typeof(HorizontalLayoutGroup));
        user.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 40);
        Text("Name", user.transform);
        Set(notePanel.reactionUserList, "userPrefab", user);

        // Settings of the clicked note : modify, delete, react
        SettingsObject settings = Inactive(Ui("NoteSettings", notePanel.transform, 0, 0, 300, 60, typeof(Image), typeof(SettingsObject))).GetComponent<SettingsObject>();
        notePanel.noteSettings = settings.gameObject;
        Set(settings, "notePanel", notePanel);
        Set(settings, "reactionBackground", reactionBackground);
        Set(settings, "closeUICollider", closeUI);
        Set(settings, "modifyObject", Button("Modify", settings.transform, -100, 0, 60).gameObject);
        Set(settings, "deleteObject", Button("Delete", settings.transform, 0, 0, 60).gameObject);
        Set(settings, "reactionObject", Button("Reaction", settings.transform, 100, 0, 60).gameObject);

        // Create and modify panels
        GameObject createPanel = Ui("CreateNotePanel", canvas, 0, 0, 800, 600, typeof(Image));
        GameObject modifyPanel = Ui("ModifyNotePanel", canvas, 0, 0, 800, 600, typeof(Image));
        // Only the Content child starts inactive. The modify panel, its text input and its colour
        // image start active.
        Inactive(Ui("Content", modifyPanel.transform, 0, 0, 800, 600));
        Input("ModifierTextNote", modifyPanel.transform, 0, 100);
        Ui("ModifierCouleurNoteInfo", modifyPanel.transform, 0, 0, 200, 200, typeof(Image));
        // PanelInformation holds the create and modify panels so other code can reach them.
        PanelInformation panelInformation = Add<PanelInformation>("PanelInformation", canvas);
        panelInformation.panelCreerNote = createPanel;
        panelInformation.panelModifierNote = modifyPanel;

        // The list of all notes
        noteViewManager = Ui<NoteViewManager>("NoteView", canvas, -760, 0, 400, 900);
        Set(noteViewManager, "flexibleAnimationController", noteViewManager.gameObject.AddComponent<FlexibleAnimationController>());
        Set(noteViewManager, "colorConverter", colorConverter);
        Transform notes = Ui("Notes", noteViewManager.transform, 0, 0, 400, 800, typeof(VerticalLayoutGroup)).transform;
        // Notes in the list stack top to bottom, 10 apart.
        notes.GetComponent<VerticalLayoutGroup>().spacing = 10;
        Set(noteViewManager, "noteViewsParent", notes);

        // The camera controller gets the note panel here, after the panel exists.
        Set(cameraController, "notePanel", notePanel);
    }

    /// <summary>
    /// The section panels : settings of the clicked section, modify panel, section mode button
    /// </summary>
    static void BuildSectionPanels()
    {
        SectionPanel sectionPanel = Ui<SectionPanel>("SectionPanel", canvas, 0, 0, 200, 60);
        Set(sectionPanel, "Camera", mainCamera);
        Set(sectionPanel, "RectTransform", sectionPanel.GetComponent<RectTransform>());
        // The section settings start hidden inside the section panel.
        SectionSettings settings = Inactive(Ui("SectionSettings", sectionPanel.transform, 0, 0, 200, 60, typeof(Image), typeof(SectionSettings))).GetComponent<SectionSettings>();
        Set(settings, "sectionManager", sectionManager);
        GameObject modify = Button("Modify", settings.transform, -50, 0, 80).gameObject;
        GameObject delete = Button("Delete", settings.transform, 50, 0, 80).gameObject;
        // Each lambda passes its own button object, so SectionSettingsInteraction can tell Modify
        // from Delete.
        modify.GetComponent<Button>().onClick.AddListener(() => settings.SectionSettingsInteraction(modify));
        delete.GetComponent<Button>().onClick.AddListener(() => settings.SectionSettingsInteraction(delete));
        sectionPanel.sectionSettings = settings;
        sectionManager.sectionPanel = sectionPanel;
        // The camera controller and the section manager both hold this one section panel.
        Set(cameraController, "sectionPanel", sectionPanel);

        GameObject modifyPanel = Inactive(Ui("ModifySectionPanel", canvas, 0, 0, 600, 400, typeof(Image)));
        Set(sectionManager, "modifySectionPanel", modifyPanel);
        Set(sectionManager, "sectionTextPanel", Input("SectionName", modifyPanel.transform, 0, 100));
        Set(sectionManager, "sectionImagePanel", Ui<Image>("SectionColor", modifyPanel.transform, 0, 0, 100, 100));
        // At -860, -400 the button sits near the bottom left. The vote tool's open button sits at
        // the mirrored bottom right.
        Button sectionMode = Button("SectionModeButton", canvas, -860, -400, 80, 80);
        Set(sectionManager, "sectionModeBtn", sectionMode);
        GameObject border = Inactive(Ui("SectionModeBorder", canvas, 0, 0, 1920, 1080));
        Set(sectionManager, "sectionImageBorder", border);
        // The border is shown before StartSectionCreation is called, so section mode is visible as
        // soon as it starts.
        sectionMode.onClick.AddListener(() => { border.SetActive(true); sectionManager.StartSectionCreation(); });
    }

    /// <summary>
    /// The vote tool and its managers (their views : BoardScene.Votes.cs)
    /// </summary>
    static void BuildVoteTool()
    {
        // The three vote components share one object and are fetched from it. The phase gets a
        // back link to the manager.
        GameObject voteObject = Obj("VoteManager", null, typeof(VoteManager), typeof(VoteManager_Data), typeof(VotePhase));
        voteManager = voteObject.GetComponent<VoteManager>();
        voteManager.voteManagerData = voteObject.GetComponent<VoteManager_Data>();
        voteManager.votePhase = voteObject.GetComponent<VotePhase>();
        voteManager.votePhase.voteManager = voteManager;
        voteManager.wsClient = client;
        voteManager.cameraController = cameraController;

        Transform voteCanvas = Ui("Vote", canvas, 0, 0, 1920, 1080).transform;
        // The vote background gets its own animation controller. Its transform becomes the parent
        // of the vote's panels below.
        voteManager.animationControllerBackground = Slide(Ui("Background", voteCanvas, 0, 0, 1920, 1080, typeof(Image)), 0, 0, -1080, 0);
        Transform background = voteManager.animationControllerBackground.transform;

        VoteTool voteTool = Ui<VoteTool>("VoteTool", voteCanvas, 860, -400, 200, 200);
        voteTool.voteManager = voteManager;
        voteTool.cameraController = cameraController;
        voteTool.animationController = voteTool.gameObject.AddComponent<FlexibleAnimationController>();
        voteTool.openVoteToolBtn = Button("OpenVoteToolButton", voteTool.transform, 0, -60, 80, 80);
        // The open button toggles the tool, and the start/cancel button runs OnClick. The same
        // open button is handed to the vote phase further down.
        voteTool.openVoteToolBtn.onClick.AddListener(voteTool.ToggleVisibleVoteTool);
        voteTool.startCancelBtn = Button("StartCancelButton", voteTool.transform, 0, 40);
        Text("Label", voteTool.startCancelBtn.transform, "Start Vote");
        voteTool.startCancelBtn.onClick.AddListener(voteTool.OnClick);
        voteTool.titleVote = Text("Title", voteTool.transform, "", 0, 90);
        // The MenuDesactive child covers the tool's whole 200 by 200 area and starts hidden.
        voteTool.menuDesactiveButton = Inactive(Ui("MenuDesactive", voteTool.transform, 0, 0, 200, 200));
        voteManager.voteTool = voteTool;
        voteManager.votePhase.openVoteToolBtn = voteTool.openVoteToolBtn;

        // The notes chosen as subjects get a border; the validate button comes with the selection border
        SubjectSelector subjectSelector = Ui<SubjectSelector>("SubjectSelector", voteCanvas, 0, 0, 0, 0);
        subjectSelector.voteManagerData = voteManager.voteManagerData;
        subjectSelector.selectSubjectBorder = Slide(Ui("SelectSubjectBorder", subjectSelector.transform, 0, 0, 1920, 1080), 0, 0, -1080, 0).gameObject;
        // The validate button is a child of the border, so it shows and hides together with the
        // border.
        subjectSelector.validateBtn = Button("ValidateSubjectsButton", subjectSelector.selectSubjectBorder.transform, 0, -380);
        voteManager.subjectSelector = subjectSelector;

        // The vote's panels on the background, one after the other
        voteManager.modelPicker = Ui("ModelPicker", background, 0, 0, 900, 700, typeof(Image), typeof(ModelPicker)).GetComponent<ModelPicker>();
        voteManager.waitingRoom = Ui("WaitingRoom", background, 0, 0, 600, 500, typeof(Image), typeof(WaitingRoom)).GetComponent<WaitingRoom>();
        voteManager.votePanel = Ui("VotePanel", background, 0, 0, 1400, 900, typeof(Image), typeof(VotePanel)).GetComponent<VotePanel>();
        // The collector gets both the vote manager and the client. The boards canvas built next
        // becomes the parent of the vote viewers it makes.
        voteManager.voteViewerCollector = Add<VoteViewerCollector>("VoteViewerCollector", voteCanvas);
        voteManager.voteViewerCollector.voteManager = voteManager;
        voteManager.voteViewerCollector.wsClient = client;

        // The vote boards lie on the map : a world space canvas in map units
        Canvas boards = Ui("VoteViewers", null, 0, 0, 60, 40, typeof(Canvas), typeof(GraphicRaycaster)).GetComponent<Canvas>();
        // In world space the canvas's 60 by 40 is in map units, the same as the map. The main
        // camera renders it and handles its events.
        boards.renderMode = RenderMode.WorldSpace;
        boards.worldCamera = mainCamera;
        // Order -1 puts the boards behind canvases of higher order on the same sorting layer.
        boards.sortingOrder = -1;
        voteManager.voteViewerCollector.parentVoteViewer = boards.transform;
    }

    /// <summary>
    /// The board's header, backgrounds, organisator and administrator parts
    /// </summary>
    static void BuildView()
    {
        viewManager = Add<ViewManager>("ViewManager", null);
        viewManager.wsClient = client;
        // The roles come from AppStart, and the room name shows at the top centre of the canvas.
        viewManager.brainstormRoles = AppStart.Roles();
        viewManager.roomCode = Text("RoomName", canvas, "", 0, 500);
        // Both boards start inactive, with SWOT first and Kanban second.
        viewManager.backgrounds = new List<GameObject> { Inactive(Obj("Background SWOT", null, typeof(SpriteRenderer))), Inactive(Obj("Background Kanban", null, typeof(SpriteRenderer))) };
        // Each input field is created without a parent, at 0, 0, under the same name as the field
        // it fills.
        foreach (string field in new[] { "voteInputField", "commentVoteInputField", "askCommentVoteInputField", "modifySectionInputField" })
            Set(viewManager, field, Input(field, null, 0, 0));

        // The organisator accepts or refuses the anonymous notes
        GameObject anonymousCanvas = Inactive(Ui("AnonymousCanvas", canvas, 0, 0, 600, 500, typeof(Image), typeof(AnonymousManager)));
        // The anonymous manager needs the note system, which Build has already made by the time
        // BuildView runs.
        Set(anonymousCanvas.GetComponent<AnonymousManager>(), "newNoteSystemManager", noteSystem);
        Transform layout = Ui("Note", anonymousCanvas.transform, 0, 50, 300, 300, typeof(VerticalLayoutGroup)).transform;
        Text("Text", Ui("NoteImage", layout, 0, 0, 300, 300, typeof(Image)).transform);
        // Accept and Refuse call the same AnonymousManager component, on either side below the
        // note.
        Button("AcceptButton", anonymousCanvas.transform, -100, -200).onClick.AddListener(anonymousCanvas.GetComponent<AnonymousManager>().AcceptAnonymousNote);
        Button("RefuseButton", anonymousCanvas.transform, 100, -200).onClick.AddListener(anonymousCanvas.GetComponent<AnonymousManager>().RefuseAnonymousNote);
        viewManager.anonymousCanvas = anonymousCanvas;

        Administrator administrator = Add<Administrator>("Administrator", null);
        // The save button starts hidden at the top right. BeAdministrator is wired to the
        // organisator widget's button.
        administrator.saveBtn = Inactive(Button("SaveButton", canvas, 740, 500, 120).gameObject);
        // The client gets the administrator directly, apart from the other links wired at the end
        // of Build.
        client.admin = administrator;

        // The organisator's widget, a canvas of its own : the administrator's button shows the save button
        GameObject organisator = Prefab("OrganisatorWidget", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster), typeof(OrganisatorManager));
        // The position uses the screen size read when Build runs.
        organisator.GetComponent<RectTransform>().anchoredPosition = new Vector2(Screen.width / 2f, Screen.height / 2f);
        // A persistent listener is serialized data, unlike one added with AddListener. So it stays
        // with the widget when the prefab is copied with Instantiate.
        AddVoidPersistentListener(Button("AdministratorButton", organisator.transform, 740, 440, 120).onClick, administrator.BeAdministrator);
        viewManager.organisatorPrefab = organisator;
    }

    #region PREFABS
    /// <summary>
    /// A note : shape, creator name, text, mask, reactions, its settings anchor and border (children in the order the code reads them)
    /// </summary>
    static GameObject NotePrefab()
    {
        // A note prefab with shape, name text, note text and mask in that order. Reactions,
        // effect, settings anchor and border follow.
        GameObject note = Prefab("note", typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(NoteGestion), typeof(NoteMovement));
        // NameToLayer only finds "Note" because Build set the layer names before this runs.
        note.layer = LayerMask.NameToLayer("Note");
        Transform n = note.transform;
        Add<SpriteRenderer>("Back", n);
        Obj("NameTMP", n, typeof(RectTransform), typeof(TextMeshPro));
        Obj("NoteTMP", n, typeof(RectTransform), typeof(TextMeshPro));
        Add<SpriteRenderer>("Mask", n);

        // The reactions in a row under the note
        NoteReaction reactions = Obj("Reactions", n, typeof(RectTransform), typeof(NoteReaction), typeof(HorizontalLayoutGroup)).GetComponent<NoteReaction>();
        // At -0.6 the reaction row sits under the note. The settings anchor is at +0.6 above it,
        // and z -1 puts the row nearer the camera.
        reactions.transform.localPosition = new Vector3(0, -0.6f, -1);
        reactions.GetComponent<RectTransform>().sizeDelta = new Vector2(1, 0.2f);
        reactions.GetComponent<HorizontalLayoutGroup>().spacing = 0.05f;
        reactions.noteGestion = note.GetComponent<NoteGestion>();
        // The show-more and hide-more controls are children of the row and start inactive.
        reactions.showMoreReaction = Inactive(Obj("ShowMore", reactions.transform, typeof(ShowMoreReaction))).GetComponent<ShowMoreReaction>();
        reactions.hideMoreReaction = Inactive(Obj("HideMore", reactions.transform, typeof(HideMoreReaction))).GetComponent<HideMoreReaction>();
        GameObject reaction = Prefab("Reaction", typeof(RectTransform), typeof(BoxCollider2D), typeof(ReactionObject));
        // The chained assignment gives both the collider and the rect the same 0.2 by 0.2 size.
        reaction.GetComponent<BoxCollider2D>().size = reaction.GetComponent<RectTransform>().sizeDelta = new Vector2(0.2f, 0.2f);
        Set(reaction.GetComponent<ReactionObject>(), "reactionSpriteRenderer", Add<SpriteRenderer>("Emoji", reaction.transform));
        Add<TextMeshPro>("Count", reaction.transform);
        // Each reaction the row shows is built from this prefab, with an emoji sprite and a count
        // text.
        reactions.reactionPrefab = reaction;

        // The new-note effect starts inactive.
        Inactive(Obj("NewNoteEffect", n));
        NoteMovement movement = note.GetComponent<NoteMovement>();
        movement.settingsAnchor = Obj("SettingsAnchor", n).transform;
        movement.settingsAnchor.localPosition = new Vector3(0, 0.6f, 0);
        movement.noteBorder = Add<SpriteRenderer>("Border", n);
        // Alpha 0 makes the border fully transparent at first, so it stays invisible until its
        // colour is changed.
        movement.noteBorder.color = new Color(0, 0, 0, 0);
        return note;
    }
    #endregion
}
