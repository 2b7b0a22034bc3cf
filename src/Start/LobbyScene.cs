/*
 * Builds the whole lobby in code, in place of a saved scene. The websocket client and the lobby
 * managers are created first, under their own root object, so the canvas's buttons can bind their
 * methods as soon as each button is made. The canvas then gets the search field, the scrolling
 * widget grid, the right panel, the comment menu, the brainstorm options, the dialogs and the
 * create / edit panel. Each manager's references are wired last, partly through Set with field
 * names and partly through public fields, and the prefabs are built at the same time. BuildLook
 * runs at the very end because it looks up objects made here by name.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static SceneBuilder;

/// <summary>
/// The lobby (desktop and mobile) : the brainstorm widgets, the right panel (details, participants, comments),
/// the create / edit panel with its members and gallery, the dialogs, and their prefabs
/// </summary>
public static partial class LobbyScene
{
    /// <summary>
    /// Order matters: the managers must exist before any button listener names their methods, and
    /// BuildLook must run after every object it looks up.
    /// </summary>
    public static void Build()
    {
        EventSystem();
        // The client goes to the scene root, and the managers are grouped under a separate root
        // object; the client only receives the lobby and comments managers.
        WS_LobbyBrainstorm client = Add<WS_LobbyBrainstorm>("WS_LobbyBrainstorm", null);
        Transform managers = Obj("--- LOBBY ---", null).transform;
        LobbyManager lobbyManager = Add<LobbyManager>("LobbyManager", managers);
        BrainstormCommentsManager commentsManager = Add<BrainstormCommentsManager>("BrainstormCommentsManager", managers);
        BrainstormParticipantsManager participantsManager = Add<BrainstormParticipantsManager>("BrainstormParticipantsManager", managers);
        BrainstormOptionsManager optionsManager = Add<BrainstormOptionsManager>("BrainstormOptionsManager", managers);
        InvitationManager invitationManager = Add<InvitationManager>("InvitationManager", managers);
        WaitingRoomManager waitingRoomManager = Add<WaitingRoomManager>("WaitingRoomManager", managers);
        client.lobbyManager = lobbyManager;
        client.brainstormCommentsManager = commentsManager;

        Transform canvas = Canvas("Canvas").transform;

        // Search and widgets
        SearchBrainstorm search = Add<SearchBrainstorm>("Search", canvas);
        // The search field sits under the Search object, so BuildLook can reach it as
        // "Search/SearchField". The text passed by onValueChanged is discarded; OnInputChanged
        // runs with no argument on every edit.
        search.inputField = Input("SearchField", search.transform, -560, 480);
        search.inputField.onValueChanged.AddListener(_ => search.OnInputChanged());
        // The widgets, in the middle of the grid, scroll in their area (a scroll view); on mobile the details of each widget open under it
        GameObject viewport = Ui("Viewport", canvas, -400, 0, 1000, 800, typeof(Image), typeof(RectMask2D), typeof(ScrollRect));
        // The viewport's Image is fully transparent (alpha 0), so it gives the ScrollRect a
        // graphic to receive pointer drags without drawing anything.
        viewport.GetComponent<Image>().color = new Color(0, 0, 0, 0);
        GameObject grid = Ui("BrainstormGrid", viewport.transform, 0, 0, 1000, 800, typeof(VerticalLayoutGroup));
        viewport.GetComponent<ScrollRect>().content = grid.GetComponent<RectTransform>();
        search.brainstormGrid = grid;
        VerticalLayoutGroup gridLayout = grid.GetComponent<VerticalLayoutGroup>();
        // Any platform string other than "Mobile" gets the desktop layout. On mobile each 120-high
        // widget carries 300-high details centred 200 below it, reaching 350 under the widget's
        // centre, so a spacing and bottom padding of 350 keep them from covering the next widget
        // or being cut off at the end.
        bool mobile = AppStart.settings.plateforme == "Mobile";
        gridLayout.padding = new RectOffset { left = 50, top = 20, bottom = mobile ? 350 : 0 };
        gridLayout.spacing = mobile ? 350 : 10;

        // Right panel : details of the selected brainstorm
        Transform rightPanel = Inactive(Ui("RightPanel", canvas, 660, 0, 600, 1000, typeof(Image), typeof(RightPanelManager))).transform;
        // The field names are passed as strings, so they must stay equal to LobbyManager's field
        // names; the compiler will not catch a rename.
        Set(lobbyManager, "brainstormName", Text("BrainstormName", rightPanel, "", 0, 450));
        Set(lobbyManager, "creationDate", Text("CreationDate", rightPanel, "", -150, 400));
        Set(lobbyManager, "creationHour", Text("CreationHour", rightPanel, "", 50, 400));
        Set(lobbyManager, "organisatorName", Text("OrganisatorName", rightPanel, "", 0, 350));
        Set(lobbyManager, "brainstormStatus", Text("BrainstormStatus", rightPanel, "", 0, 300));
        // The four status icons share one position and size, and all start hidden.
        Set(lobbyManager, "wait", Inactive(Ui("Wait", rightPanel, 200, 300, 40, 40, typeof(Image))));
        Set(lobbyManager, "paused", Inactive(Ui("Paused", rightPanel, 200, 300, 40, 40, typeof(Image))));
        Set(lobbyManager, "started", Inactive(Ui("Started", rightPanel, 200, 300, 40, 40, typeof(Image))));
        Set(lobbyManager, "cancel", Inactive(Ui("Cancel", rightPanel, 200, 300, 40, 40, typeof(Image))));
        // One join button is given to both LobbyManager and InvitationManager; the invitation
        // buttons sit just above it, at -400 against -450.
        Button join = Button("JoinButton", rightPanel, 0, -450);
        Set(lobbyManager, "joinBrainstorm", join);
        invitationManager.btnJoin = join.gameObject;
        invitationManager.btnsObject = Inactive(Ui("InvitationButtons", rightPanel, 0, -400, 400, 40));
        Button("AcceptButton", invitationManager.btnsObject.transform, -100, 0).onClick.AddListener(invitationManager.AcceptInvitation);
        Button("DeclineButton", invitationManager.btnsObject.transform, 100, 0).onClick.AddListener(invitationManager.AskDeclineInvitation);
        join.onClick.AddListener(lobbyManager.JoinBrainstorm);
        // The options button is parented to the right panel, so it is only reachable while that
        // panel is active.
        Button("OptionsButton", rightPanel, 250, 450, 40).onClick.AddListener(() => optionsManager.SetActiveOptions(true));
        // Participant rows are stacked by this layout group; it becomes
        // participantsManager.participantsParent further down.
        GameObject participantsTab = Ui("ParticipantsTab", rightPanel, 0, 150, 560, 250, typeof(VerticalLayoutGroup));
        GameObject commentsTab = Ui("CommentsTab", rightPanel, 0, -150, 560, 300);
        Set(lobbyManager, "participantsTab", participantsTab);
        Set(lobbyManager, "commentsTab", commentsTab);
        // The comments scroll in their area (ScrollRectEx on the list, its content, in its viewport)
        GameObject commentsViewport = Ui("Viewport", commentsTab.transform, 0, 30, 560, 240, typeof(RectMask2D));
        // The scroll component sits on the list itself, which is its own content, while the masked
        // parent acts as the viewport.
        GameObject comments = Ui("Comments", commentsViewport.transform, 0, 0, 560, 240, typeof(VerticalLayoutGroup), typeof(ScrollRectEx));
        comments.GetComponent<VerticalLayoutGroup>().spacing = 5;
        comments.GetComponent<ScrollRectEx>().content = comments.GetComponent<RectTransform>();
        comments.GetComponent<ScrollRectEx>().viewport = commentsViewport.GetComponent<RectTransform>();
        // The input spans -280 to 180 (460 wide, centred at -50), and the 60-wide send button
        // spans 210 to 270, so the two do not overlap.
        TMP_InputField commentInput = Input("CommentInputField", commentsTab.transform, -50, -130, 460);
        Button("SendCommentButton", commentsTab.transform, 240, -130, 60).onClick.AddListener(commentsManager.CommentInteraction);
        Set(lobbyManager, "commentInputField", commentInput);
        // Tabs of the selected brainstorm (the right panel's, or the mobile widget's details)
        Button("ParticipantsButton", canvas, 860, 480).onClick.AddListener(lobbyManager.GetParticipant);
        Button("CommentsButton", canvas, 860, 430).onClick.AddListener(lobbyManager.GetComment);

        // The selection feedback starts hidden and with zero size.
        WidgetSelectFeedBack feedBack = Inactive(Ui("WidgetSelectFeedBack", canvas, 0, 0, 0, 0, typeof(WidgetSelectFeedBack))).GetComponent<WidgetSelectFeedBack>();

        // Comment menu : modify, answer, react, delete one's comment
        SetCommentMenu commentMenu = Ui<SetCommentMenu>("CommentMenu", canvas, 0, 0, 200, 40);
        commentMenu.commentManager = commentsManager;
        // The modify and answer buttons share one spot in the menu.
        Button modifyButton = Button("ModifyButton", commentMenu.transform, -60, 0, 40), answerButton = Button("AnswerButton", commentMenu.transform, -60, 0, 40);
        modifyButton.onClick.AddListener(commentMenu.CommentMenuModificationInteraction);
        answerButton.onClick.AddListener(commentMenu.CommentMenuAnswerInteraction);
        commentMenu.modifyBtn = modifyButton.gameObject;
        commentMenu.answerBtn = answerButton.gameObject;
        Button("ReactButton", commentMenu.transform, 0, 0, 40).onClick.AddListener(commentMenu.ChangeReactionPanelState);
        commentMenu.reactPanel = Inactive(Ui("ReactPanel", commentMenu.transform, 0, 50, 250, 40, typeof(HorizontalLayoutGroup)));
        // Each reaction button takes its sprite's name. The same list becomes the comments
        // manager's reaction sprites, so button order and sprite order stay in step.
        List<Sprite> reactionSprites = AppStart.Sprites("Like", "Love", "Laugh", "Wow", "Idea");
        foreach (Sprite sprite in reactionSprites)
        {
            Button react = Button(sprite.name, commentMenu.reactPanel.transform, 0, 0, 40);
            react.GetComponent<Image>().sprite = sprite;
            // The react variable is declared inside the loop, so each lambda passes its own
            // button.
            react.onClick.AddListener(() => commentMenu.CommentMenuReactionInteraction(react.gameObject));
        }
        // Every child of MoreOptions is recoloured by BuildLook, and the child named
        // "DeleteOption" gets the red hover, so the children's names must stay as written.
        Transform moreOptions = Ui("MoreOptions", commentMenu.transform, -100, -100, 160, 160, typeof(VerticalLayoutGroup)).transform;
        Button modify = Button("ModifyOption", moreOptions, 0, 0), answer = Button("AnswerOption", moreOptions, 0, 0), delete = Button("DeleteOption", moreOptions, 0, 0);
        modify.onClick.AddListener(commentMenu.CommentMenuModificationInteraction);
        answer.onClick.AddListener(commentMenu.CommentMenuAnswerInteraction);
        // Delete goes straight to the comments manager rather than through the comment menu.
        delete.onClick.AddListener(commentsManager.TryDeleteCommentOnBdd);
        commentMenu.modifyOption = modify.gameObject;
        commentMenu.answerOption = answer.gameObject;
        commentMenu.deleteOption = delete.gameObject;
        // CopyOption has no Button, only an EventTrigger; BuildLook adds its click, which copies
        // the current comment.
        commentMenu.copyOption = Ui("CopyOption", moreOptions, 0, 0, 160, 40, typeof(Image), typeof(EventTrigger));

        // Brainstorm options : edit or delete the selected brainstorm
        BrainstormOption option = Ui<BrainstormOption>("BrainstormOptions", canvas, 0, 0, 160, 80);
        option.parent = canvas;

        // Confirm dialog and waiting room
        DeleteManager deleteManager = Inactive(Ui("DeletePanel", canvas, 0, 0, 400, 200, typeof(Image), typeof(DeleteManager))).GetComponent<DeleteManager>();
        Text("Question", deleteManager.transform, "Are you sure ?", 0, 40);
        Button("ConfirmButton", deleteManager.transform, -90, -50).onClick.AddListener(deleteManager.Confirm);
        Button("CancelButton", deleteManager.transform, 90, -50).onClick.AddListener(deleteManager.HidePanel);
        waitingRoomManager.wsClient = client;
        waitingRoomManager.waitingRoom = Inactive(Ui("WaitingRoom", canvas, 0, 0, 600, 400, typeof(Image)));
        Text("Message", waitingRoomManager.waitingRoom.transform, "The brainstorm has not started yet", 0, 50);
        // The leave button's listeners run in the order added: the manager's LeaveWaitingRoom
        // first, then the room is hidden.
        Button leaveWaitingRoom = Button("LeaveButton", waitingRoomManager.waitingRoom.transform, 0, -100);
        leaveWaitingRoom.onClick.AddListener(waitingRoomManager.LeaveWaitingRoom);
        leaveWaitingRoom.onClick.AddListener(() => waitingRoomManager.waitingRoom.SetActive(false));

        // The panel must exist before the create and edit buttons are made, because their
        // listeners use it and its member list.
        CreateBrainstormPanel createPanel = BuildCreatePanel(canvas, lobbyManager);
        // "CreateButton" is looked up by name in BuildLook. The member list is a sibling of the
        // panel, not a child, so ShowPanel alone would not show it; it is reactivated here.
        Button("CreateButton", canvas, -200, 480).onClick.AddListener(() => { createPanel.ResetPanel(); createPanel.SetModeCreation(true); createPanel.ShowPanel(); createPanel.memberSelectorManager.gameObject.SetActive(true); });
        // Editing differs from creating only in SetBrainstormInfo, which runs after ResetPanel so
        // the reset does not wipe the loaded values.
        Button("EditButton", option.transform, 0, 20).onClick.AddListener(() => { createPanel.ResetPanel(); optionsManager.SetBrainstormInfo(); createPanel.SetModeCreation(false); createPanel.ShowPanel(); createPanel.memberSelectorManager.gameObject.SetActive(true); });
        Button("DeleteButton", option.transform, 0, -20).onClick.AddListener(optionsManager.AskDeleteBrainstorm);
        Button("LeaveLobbyButton", canvas, -860, 480).onClick.AddListener(lobbyManager.LeaveLobby);

        // Managers' references, as the inspector sets them
        Set(lobbyManager, "galleryExampleScript", createPanel.GetComponentInChildren<GalleryExampleScript>(true));
        Set(lobbyManager, "createBrainstormPanel", createPanel);
        Set(lobbyManager, "searchBrainstorm", search);
        lobbyManager.rightPanelManager = rightPanel.GetComponent<RightPanelManager>();
        lobbyManager.rightPanel = rightPanel.gameObject;
        lobbyManager.brainstormGrid = grid;
        lobbyManager.brainstormRoles = AppStart.Roles();
        // BuildLook later reads this prefab back through FindFirstObjectByType<LobbyManager>(), so
        // it must be assigned before BuildLook runs.
        lobbyManager.brainstormPrefab = BrainstormWidgetPrefab(lobbyManager, invitationManager, commentsManager);
        // The comment menu is set on the prefab, so every widget made from it refers to the same
        // menu.
        lobbyManager.brainstormPrefab.GetComponent<BrainstormInfo>().commentAction = commentMenu;
        lobbyManager.widgetSelectFeedBack = feedBack;
        lobbyManager.brainstormParticipantsManager = participantsManager;
        lobbyManager.brainstormCommentsManager = commentsManager;
        lobbyManager.brainstormOptionsManager = optionsManager;
        lobbyManager.brainstormInvitationManager = invitationManager;
        lobbyManager.waitingRoomManager = waitingRoomManager;
        lobbyManager.wsClient = client;

        participantsManager.participantsParent = participantsTab.transform;
        participantsManager.participantPrefab = ParticipantPrefab();

        commentsManager.ws = client;
        commentsManager.brainstormGrid = grid;
        commentsManager.commentParent = comments;
        commentsManager.scrollRect = comments.GetComponent<ScrollRectEx>();
        commentsManager.commentAction = commentMenu;
        commentsManager.commentsInputField = commentInput;
        commentsManager.commentReactionSprites = reactionSprites;
        commentsManager.commentPrefab = CommentPrefab();

        optionsManager.brainstormOptions = option.gameObject;
        optionsManager.createBrainstormPanel = createPanel;
        optionsManager.deleteManager = deleteManager;
        optionsManager.lobbyManager = lobbyManager;
        invitationManager.deleteManager = deleteManager;
        invitationManager.lobbyManager = lobbyManager;

        // Runs last: it needs CreateButton, CommentMenu/MoreOptions with its CopyOption,
        // Search/SearchField, the widget prefab and the comments manager, all made above.
        BuildLook(canvas);
    }

    // The look of the lobby (light / dark mode, hover colours, cursors), built beside
    static partial void BuildLook(Transform canvas);

    /// <summary>
    /// Create / edit a brainstorm : theme, date, hour, minute, background, members and their roles, photo
    /// </summary>
    static CreateBrainstormPanel BuildCreatePanel(Transform canvas, LobbyManager lobbyManager)
    {
        // The member list starts with the scene (it clears its children then; empty, it shows nothing), the panel when it is opened;
        // the list lies over the panel and is shown and hidden with it
        MemberSelectorManager members = Ui<MemberSelectorManager>("MemberList", canvas, 300, -150, 300, 600);
        // Member rows are stacked by this layout group, each one made from the prefab below.
        members.gameObject.AddComponent<VerticalLayoutGroup>();
        members.prefabMember = MemberPrefab();

        GameObject panelObject = Inactive(Ui("CreateBrainstormPanel", canvas, 0, 0, 900, 900, typeof(Image), typeof(CreateBrainstormPanel)));
        CreateBrainstormPanel panel = panelObject.GetComponent<CreateBrainstormPanel>();
        // Moving the list to the last sibling makes it draw after the panel created just before
        // it, so it lies on top.
        members.transform.SetAsLastSibling();
        Transform p = panelObject.transform;
        // This 400-wide inner panel is handed to the panel with its animation controller and its
        // RectTransform.
        GameObject fond = Ui("Fond", p, 0, 0, 400, 900, typeof(Image), typeof(FlexibleAnimationController));
        Set(panel, "fondPanel", fond.GetComponent<FlexibleAnimationController>());
        Set(panel, "fondPanelRectTransform", fond.GetComponent<RectTransform>());
        // Closing runs ClosePanel and then hides the member list. The hover triggers go through
        // Trigger, which reuses the button's EventTrigger if it already has one.
        Button close = Button("CloseButton", p, 420, 420, 40);
        close.onClick.AddListener(panel.ClosePanel);
        close.onClick.AddListener(() => members.gameObject.SetActive(false));
        Trigger(close.gameObject, EventTriggerType.PointerEnter, panel.EnterCloseBtn);
        Trigger(close.gameObject, EventTriggerType.PointerExit, panel.ExitCloseBtn);
        Set(panel, "closeImage", close.GetComponent<Image>());
        Set(panel, "lobbyManager", lobbyManager);
        panel.brainstormImage = Ui<RawImage>("BrainstormImage", p, 0, 330, 300, 120);
        panel.brainstormTheme = Input("ThemeField", p, 0, 250);
        panel.brainstormDate = Input("DateField", p, -150, 180, 200);
        List<string> hours = new List<string>(), minutes = new List<string>();
        // This gives 24 hours, "00" to "23". Minutes go in steps of 5, which gives 12 entries,
        // "00" to "55" (m = 5 becomes "05").
        for (int h = 0; h < 24; h++) hours.Add(h.ToString("00"));
        for (int m = 0; m < 60; m += 5) minutes.Add(m.ToString("00"));
        panel.brainstormHour = Dropdown("HourDropdown", p, 50, 180, hours.ToArray());
        panel.brainstormMinute = Dropdown("MinuteDropdown", p, 230, 180, minutes.ToArray());

        ChooseBrainstormBkgd backgrounds = Ui<ChooseBrainstormBkgd>("Backgrounds", p, 0, 100, 600, 60);
        backgrounds.gameObject.AddComponent<HorizontalLayoutGroup>().spacing = 20;
        List<GameObject> marks = new List<GameObject>();
        string[] names = { "Empty", "SWOT", "Kanban" };
        for (int i = 0; i < names.Length; i++)
        {
            // A copy is needed because the for loop shares one i across iterations; without it
            // every button would call SetBackground(3).
            int index = i;
            Button button = Button(names[i], backgrounds.transform, 0, 0, 120);
            button.onClick.AddListener(() => backgrounds.SetBackground(index));
            // Each background button gets a hidden "Selected" mark, and the marks list follows the
            // button indices 0 to 2.
            marks.Add(Inactive(Ui("Selected", button.transform, 0, 0, 120, 60, typeof(Image))));
        }
        // "Empty", index 0, starts selected.
        marks[0].SetActive(true);
        Set(backgrounds, "selectedMarks", marks);
        panel.chooseBrainstormBkgd = backgrounds;
        panel.memberSelectorManager = members;
        // On validate the listeners run in order: ValidateInfo, then HidePanel, then the member
        // list is hidden.
        Button validate = Button("ValidateButton", p, 0, -420);
        validate.onClick.AddListener(panel.ValidateInfo);
        validate.onClick.AddListener(panel.HidePanel);
        validate.onClick.AddListener(() => members.gameObject.SetActive(false));
        Button("PhotoButton", p, 300, 250).onClick.AddListener(panel.OpenUnsplash);

        // Gallery of photos
        GameObject container = Inactive(Ui("Gallery", p, 0, -200, 800, 300));
        GameObject content = Ui("Viewport Content", container.transform, 0, 0, 800, 300, typeof(GridLayoutGroup));
        content.GetComponent<GridLayoutGroup>().cellSize = new Vector2(120, 80);
        content.GetComponent<GridLayoutGroup>().spacing = new Vector2(10, 10);
        GameObject loading = Inactive(Ui("LoadingIndicator", content.transform, 0, 0, 40, 40, typeof(Image)));
        // The preview sits right of the brainstorm image: 200 to 400 against the image's -150 to
        // 150, at the same height.
        GameObject preview = Inactive(Ui("Preview", p, 300, 330, 200, 120, typeof(RawImage)));
        GalleryExampleScript gallery = container.AddComponent<GalleryExampleScript>();
        Set(gallery, "viewportContent", content.transform);
        Set(gallery, "loadingIndicator", loading);
        Set(gallery, "preview", preview.GetComponent<RawImage>());
        GameObject photo = Prefab("Photo", typeof(RectTransform), typeof(RawImage), typeof(Button));
        photo.GetComponent<RectTransform>().sizeDelta = new Vector2(120, 80);
        Set(gallery, "photoPrefab", photo);
        Set(panel, "galleryExampleScript", gallery);
        Set(panel, "preview", preview);
        Set(panel, "container", container);
        Set(panel, "viewportContent", content);
        return panel;
    }

    #region PREFABS
    /// <summary>
    /// The widget of a brainstorm : name, date, hour, organisator, status, photo (and the mobile details, whose buttons call the managers)
    /// </summary>
    static GameObject BrainstormWidgetPrefab(LobbyManager lobbyManager, InvitationManager invitationManager, BrainstormCommentsManager commentsManager)
    {
        // The widget template is 900 by 120; the grid stacks the widgets made from it.
        GameObject widget = Prefab("BrainstormWidget", typeof(RectTransform), typeof(Image), typeof(BrainstormInfo));
        widget.GetComponent<RectTransform>().sizeDelta = new Vector2(900, 120);
        BrainstormInfo info = widget.GetComponent<BrainstormInfo>();
        Transform w = widget.transform;
        info.brainstormImage = Ui<RawImage>("Image", w, -350, 0, 160, 100);
        info.brainstormImage.gameObject.AddComponent<AspectRatioFitter>();
        info.brainstormName = Text("Name", w, "", -100, 30);
        info.dateText = Text("Date", w, "", -100, -20);
        info.hourText = Text("Hour", w, "", 100, -20);
        info.organisatorName = Text("Organisator", w, "", 100, 30);
        // Unlike the right panel's icons, the widget's four status icons start active and share
        // one spot.
        info.wait = Ui("Wait", w, 400, 0, 40, 40, typeof(Image));
        info.paused = Ui("Paused", w, 400, 0, 40, 40, typeof(Image));
        info.started = Ui("Started", w, 400, 0, 40, 40, typeof(Image));
        info.cancel = Ui("Cancel", w, 400, 0, 40, 40, typeof(Image));

        // Mobile : the details open under the widget
        Transform details = Ui("Details", w, 0, -200, 900, 300).transform;
        details.gameObject.SetActive(AppStart.settings.plateforme == "Mobile");
        info.btnsObject = Inactive(Ui("InvitationButtons", details, 0, 120, 400, 40));
        // Persistent listeners are used here because they are serialized with the prefab and so
        // survive Instantiate, while AddListener callbacks are not copied to instances.
        AddVoidPersistentListener(Button("AcceptButton", info.btnsObject.transform, -100, 0).onClick, invitationManager.AcceptInvitation);
        AddVoidPersistentListener(Button("DeclineButton", info.btnsObject.transform, 100, 0).onClick, invitationManager.AskDeclineInvitation);
        Button join = Button("JoinButton", details, 0, 120);
        AddVoidPersistentListener(join.onClick, lobbyManager.JoinBrainstorm);
        // The join button starts hidden and shares its position (0, 120) with the invitation
        // buttons.
        info.btnJoin = Inactive(join.gameObject);
        info.participantParent = Ui("Participants", details, -250, 0, 400, 200, typeof(VerticalLayoutGroup)).transform;
        Transform commentsViewport = Ui("Viewport", details, 250, 0, 400, 200, typeof(RectMask2D)).transform;
        info.commentParent = Ui("Comments", commentsViewport, 0, 0, 400, 200, typeof(VerticalLayoutGroup), typeof(ScrollRectEx)).transform;
        info.commentParent.GetComponent<VerticalLayoutGroup>().spacing = 5;
        // The casts hold because Ui creates these objects with RectTransforms; the list is again
        // its own scroll content inside a masked viewport.
        info.commentParent.GetComponent<ScrollRectEx>().content = (RectTransform)info.commentParent;
        info.commentParent.GetComponent<ScrollRectEx>().viewport = (RectTransform)commentsViewport;
        info.commentInputField = Input("CommentInputField", details, 250, -180);
        // The send button uses the shared comments manager and the widget's own input field.
        AddVoidPersistentListener(Button("SendCommentButton", details, 440, -180, 60).onClick, commentsManager.CommentInteraction);
        return widget;
    }

    /// <summary>
    /// A participant row: an image, a name and invitation text, plus three colours set from Unity's
    /// red, green and grey constants.
    /// </summary>
    static GameObject ParticipantPrefab()
    {
        GameObject participant = Prefab("Participant", typeof(RectTransform), typeof(BrainstormParticipantObject));
        participant.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 40);
        BrainstormParticipantObject participantObject = participant.GetComponent<BrainstormParticipantObject>();
        participantObject.participantImage = Ui<Image>("Image", participant.transform, -200, 0, 40, 40);
        participantObject.participantName = Text("Name", participant.transform, "", 0, 0);
        participantObject.participantInv = Text("Invitation", participant.transform, "", 200, 0);
        participantObject.red = Color.red;
        participantObject.green = Color.green;
        participantObject.grey = Color.gray;
        return participant;
    }

    /// <summary>
    /// A comment : classic or answer, its reactions, hovered to open the comment menu
    /// </summary>
    static GameObject CommentPrefab()
    {
        // The comment template is 540 wide so it fits inside the 560-wide comment lists, and it
        // carries one PointerEnter entry in its EventTrigger.
        GameObject comment = Prefab("Comment", typeof(RectTransform), typeof(Image), typeof(BrainstormCommentObject), typeof(EventTrigger), typeof(tools.TMPSizeFitter), typeof(tools.HoverPassTrough));
        comment.GetComponent<RectTransform>().sizeDelta = new Vector2(540, 80);
        comment.GetComponent<EventTrigger>().triggers.Add(new EventTrigger.Entry { eventID = EventTriggerType.PointerEnter });
        BrainstormCommentObject commentObject = comment.GetComponent<BrainstormCommentObject>();
        Transform c = comment.transform;
        // The classic and answer layouts fill the same rectangle; the answer layout starts hidden.
        commentObject.classicComment = Ui("ClassicComment", c, 0, 0, 540, 80);
        commentObject.classicName = Text("Name", commentObject.classicComment.transform, "", -150, 20);
        commentObject.classicCommentText = Text("Text", commentObject.classicComment.transform, "", 0, -10);
        commentObject.answerComment = Inactive(Ui("AnswerComment", c, 0, 0, 540, 80));
        commentObject.textToAnswer = Text("TextToAnswer", commentObject.answerComment.transform, "", 0, 25);
        commentObject.answerName = Text("Name", commentObject.answerComment.transform, "", -150, 0);
        commentObject.answerCommentText = Text("Text", commentObject.answerComment.transform, "", 0, -25);
        // The menu anchor sits at the top right of the comment, at (250, 30).
        commentObject.menuAnchor = Ui("MenuAnchor", c, 250, 30).transform;

        BrainstormCommentReaction reactions = Ui<BrainstormCommentReaction>("Reactions", c, 0, -25, 540, 30);
        reactions.gameObject.AddComponent<HorizontalLayoutGroup>();
        Set(reactions, "commentObject", commentObject);
        commentObject.commentReaction = reactions;
        // The reaction template is nested in the comment's reaction row. Its Count text is created
        // but not kept in any field here.
        GameObject reaction = Prefab("Reaction", typeof(RectTransform), typeof(Image), typeof(Button), typeof(CommentReactionUIObject));
        reaction.GetComponent<RectTransform>().sizeDelta = new Vector2(60, 30);
        reaction.GetComponent<CommentReactionUIObject>().reactionImage = Ui<Image>("ReactionImage", reaction.transform, -10, 0, 20, 20);
        Text("Count", reaction.transform, "", 15, 0);
        reactions.reactionPrefab = reaction;
        return comment;
    }

    /// <summary>
    /// A member to invite, with a role dropdown (participant, manager)
    /// </summary>
    static GameObject MemberPrefab()
    {
        // The toggle's label is created with Text's default content, and the role dropdown lists
        // "Participant" first, so that option is index 0.
        GameObject member = Prefab("Member", typeof(RectTransform), typeof(MemberSelector));
        member.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 40);
        MemberSelector selector = member.GetComponent<MemberSelector>();
        selector.toggle = Ui("Toggle", member.transform, -60, 0, 160, 40, typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
        Text("Label", selector.toggle.transform);
        selector.dropdown = Dropdown("RoleDropdown", member.transform, 100, 0, "Participant", "Manager");
        return member;
    }
    #endregion
}
