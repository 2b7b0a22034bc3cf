/*
 * Sets up the vote's views at runtime by taking the objects the vote manager already holds
 * (subject selector, model picker, waiting room, vote panel) and adding their children, listeners
 * and prefabs. The flow runs from the validated subjects to the model picker, then the waiting
 * room, whose start button puts the vote phase into "voting"; the vote panel's buttons later send
 * "remake", "next" or "end" through the same ChangeVoteState. The model list is built first
 * because the board's panel and every vote viewer prefab take the same list. Slide adds the
 * position tweens that move each view in and out.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static SceneBuilder;
using static LobbyScene;

/// <summary>
/// The vote's views : subject selection, model picker, waiting room, the join notification, the vote panel with its
/// models, buttons, comments and user bubbles, and the vote boards (past votes) on the map, with their prefabs
/// </summary>
public static partial class BoardScene
{
    static partial void BuildVotes()
    {
        VotePhase votePhase = voteManager.votePhase;
        // Built before everything else, since VotePanelView at 548 and VoteViewerManagerPrefab at
        // 573 both need this list.
        List<Categorie> models = VoteModels();

        // Subjects : the selected notes
        SubjectSelector subjectSelector = voteManager.subjectSelector;
        // The validate button starts non-interactable.
        subjectSelector.validateBtn.interactable = false;
        subjectSelector.validateBtn.onClick.AddListener(() =>
        {
            // Subjects are read from the selection before the selector is hidden, and only then is
            // the model picker shown.
            subjectSelector.SetSubjectsFromSelection();
            subjectSelector.ToggleSelectSubject(false);
            votePhase.ShowModelPicker();
        });

        // Model, type, timer and title
        ModelPicker picker = voteManager.modelPicker;
        Transform mp = picker.transform;
        picker.voteManager = voteManager;
        picker.subjectSelector = subjectSelector;
        picker.greenColor = new Color(0, 0.69f, 0.31f);
        // Slide(picker, 0, -1920, 0, 0): startX 0 differs from endX -1920, so X is tweened; startY
        // and endY are both 0, so Y is not.
        picker.animationController = Slide(picker.gameObject, 0, -1920, 0, 0);
        picker.modelImg = Ui("ModelImage", mp, 0, 100, 200, 200, typeof(Image));
        foreach (VoteModelType type in Enum.GetValues(typeof(VoteModelType)))
        {
            // X comes from the enum's numeric value: 0 gives -300, 1 gives -100, 2 gives 100, and
            // so on. That makes one model button per VoteModelType, 200 apart on the row at y 280.
            Model model = Ui(type.ToString(), mp, -300 + 200 * (int)type, 280, 180, 60, typeof(Image), typeof(Model)).GetComponent<Model>();
            model.modelType = type;
            model.modelImage = Sprite.Blank(type.ToString());
            model.modelPicker = picker;
            model.button = model.GetComponent<Image>();
            // Unlike plain LightDarkObject, the state variant takes a third colour, the picker's
            // green, besides the two mode colours.
            model.lightDarkObject = LightDark<LightDarkObjectState>(model.gameObject, LightDarkObject.Type.Image, Color.white, Color.gray, picker.greenColor);
            model.text = Text("Label", model.transform, type.ToString());
            model.textLightDark = LightDark<LightDarkObjectState>(model.text.gameObject, LightDarkObject.Type.Text, Color.black, Color.white, Color.white);
            // The picker's models list is filled in enum order.
            picker.models.Add(model.gameObject);
        }
        // The dropdown's options are the VoteType names, in declaration order.
        picker.TypeDd = Dropdown("TypeDropdown", mp, -250, -100, Enum.GetNames(typeof(VoteType)));
        picker.TimerDd = Dropdown("TimerDropdown", mp, 0, -100, "10 s", "30 s", "60 s", "120 s");
        picker.titleInput = Input("TitleInput", mp, 250, -100, 250);
        picker.validateButton = Button("ValidateButton", mp, 150, -280);
        picker.validateButton.interactable = false;
        LightDark<LightDarkObject>(picker.validateButton.gameObject, LightDarkObject.Type.Image, Color.white, Color.gray);
        // The validate label's LightDarkObject is switched off as soon as it is added.
        LightDark<LightDarkObject>(Text("Label", picker.validateButton.transform, "Validate").gameObject, LightDarkObject.Type.Text, Color.black, Color.white).enabled = false;
        picker.validateButton.onClick.AddListener(picker.ValidModel);
        picker.cancelButton = Button("CancelButton", mp, -150, -280);
        picker.cancelButton.onClick.AddListener(picker.CancelModel);
        votePhase.modelSelectionObj = picker.gameObject;

        // Waiting room
        WaitingRoom room = voteManager.waitingRoom;
        room.voteManagerData = voteManager.voteManagerData;
        // The room gets two FlexibleAnimationControllers, one from each Slide. The show tween
        // moves X from 1920 to 0, and the hide tween moves Y from 0 to -1080.
        room.animationControllerShow = Slide(room.gameObject, 1920, 0, 0, 0);
        room.animationControllerHide = Slide(room.gameObject, 0, 0, 0, -1080);
        // The VerticalLayoutGroup stacks the participant rows made from the User prefab.
        room.panel = Ui("Participants", room.transform, 0, 50, 500, 300, typeof(VerticalLayoutGroup)).transform;
        GameObject user = Prefab("User", typeof(RectTransform), typeof(UserWaitingProp));
        user.GetComponent<UserWaitingProp>().imgUser = Ui<Image>("Picture", user.transform, -200, 0, 40, 40);
        user.GetComponent<UserWaitingProp>().txtUserName = Text("Name", user.transform);
        room.prefabUserRoom = user;
        // All three room buttons start hidden.
        room.btnCancel = Inactive(Button("CancelButton", room.transform, -150, -200).gameObject);
        room.btnStart = Inactive(Button("StartButton", room.transform, 150, -200).gameObject);
        room.btnLeave = Inactive(Button("LeaveButton", room.transform, 0, -200).gameObject);
        room.btnCancel.GetComponent<Button>().onClick.AddListener(votePhase.CancelVote);
        room.btnStart.GetComponent<Button>().onClick.AddListener(() => votePhase.ChangeVoteState("voting"));
        room.btnLeave.GetComponent<Button>().onClick.AddListener(votePhase.LeaveVote);
        votePhase.waitRoomObj = room.gameObject;

        // The others are told a vote is open
        NotificationVote notification = Inactive(Ui("NotificationVote", voteManager.animationControllerBackground.transform.parent, 700, 350, 400, 120, typeof(Image), typeof(NotificationVote))).GetComponent<NotificationVote>();
        notification.voteManager = voteManager;
        Text("Label", notification.transform, "A vote is open", 0, 30);
        Button("JoinButton", notification.transform, 0, -30).onClick.AddListener(notification.JoiningVote);
        votePhase.notifJoinObj = notification.gameObject;

        // Vote panel : its buttons and fields call the vote's managers
        VotePanel panel = VotePanelView(voteManager.votePanel.gameObject, voteManager, models);
        panel.animationController = Slide(panel.gameObject, 1920, 0, 0, 0);
        ButtonsVoteManager buttons = panel.buttonManager;
        CommentManager comments = panel.commentManager;
        buttons.validateVoteBtn.onClick.AddListener(panel.TryValidVote);
        buttons.addCommentBtn.onClick.AddListener(comments.ShowCommentInput);
        buttons.validateCommentBtn.onClick.AddListener(comments.ValidateComment);
        buttons.closeCommentBtn.onClick.AddListener(comments.HideCommentInput);
        buttons.askCommentBtn.onClick.AddListener(panel.AskComment);
        buttons.showCommentBtn.onClick.AddListener(comments.ShowUserComment);
        buttons.remakeVoteBtn.onClick.AddListener(() => votePhase.ChangeVoteState("remake"));
        buttons.nextVoteBtn.onClick.AddListener(() => votePhase.ChangeVoteState("next"));
        // Child 2 of the Result group is the EndVoteButton created at 636, after Remake and Next,
        // because that button is not stored in a field. Reordering those children would move this
        // listener to another button.
        buttons.animationControllerResult.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(() => votePhase.ChangeVoteState("end"));
        buttons.closeVoteBtn.onClick.AddListener(panel.CloseVote);
        comments.commentInputField.onValueChanged.AddListener(_ => comments.OnCommentInputFieldChange());
        // With the Subject text and the AskCommentInput created first (652, 653), child 2 is the
        // SendButton from 654, which is also not stored.
        comments.askCommentPanel.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(comments.ValidateAskComment);
        // Any change of the subject dropdown calls ChangeResult, whatever the new index.
        panel.dropdownSubjectObj.GetComponent<TMP_Dropdown>().onValueChanged.AddListener(_ => panel.ChangeResult());
        votePhase.buttonManager = buttons;
        votePhase.votePanelObj = panel.gameObject;

        // The vote fields open the keyboard
        Set(viewManager, "voteInputField", picker.titleInput);
        Set(viewManager, "commentVoteInputField", comments.commentInputField);
        Set(viewManager, "askCommentVoteInputField", comments.askCommentInputField);

        // Built last with the same model list as the board's panel.
        voteManager.voteViewerCollector.prefabVoteViewerManager = VoteViewerManagerPrefab(models);
    }

    /// <summary>
    /// A tween of the object's position : start values when hidden (state false), end values when shown
    /// </summary>
    static FlexibleAnimationController Slide(GameObject obj, float startX, float endX, float startY, float endY)
    {
        FlexibleAnimationController controller = obj.AddComponent<FlexibleAnimationController>();
        // Each axis is tweened only when its start and end differ. For example, Slide(room, 1920,
        // 0, 0, 0) tweens X only.
        controller.animateOnPosX = startX != endX;
        controller.animateOnPosY = startY != endY;
        controller.SetStartPosX(startX);
        controller.SetEndPosX(endX);
        controller.SetStartPosY(startY);
        controller.SetEndPosY(endY);
        // Progress 0 puts the object at its start, or hidden, values when the tween is created.
        controller.SetProgress(0);
        return controller;
    }

    /// <summary>
    /// A vote panel : subject, timer, still voting count, subjects of the results, the model's place, the user bubbles,
    /// the buttons and the comments (the board's vote and each vote viewer)
    /// </summary>
    static VotePanel VotePanelView(GameObject obj, VoteManager manager, List<Categorie> models)
    {
        VotePanel panel = obj.GetComponent<VotePanel>();
        Transform p = obj.transform;
        panel.voteManager = manager;
        panel.categories = models;
        panel.subjectNameTxt = Text("Subject", p, "", 0, 400);
        // The timer is kept as a GameObject, not as its text component.
        panel.timerTxt = Inactive(Text("Timer", p, "", 600, 400).gameObject);
        panel.stillVotingTxt = Text("StillVoting", p, "", 600, 350).gameObject;
        panel.dropdownSubjectObj = Inactive(Dropdown("SubjectDropdown", p, 0, 350).gameObject);
        panel.categorieParent = Ui("Categories", p, 0, 0, 600, 600).transform;

        // The touch detector covers the panel's full 1400 x 900, the size the viewer prefab gives
        // its panel at 759.
        panel.touchDetector = Inactive(Ui("TouchDetector", p, 0, 0, 1400, 900, typeof(Image), typeof(TouchDetector)));
        panel.userScroll = Inactive(Ui("UserScroll", p, -600, 0, 120, 800, typeof(Image)));
        panel.userBubbleManager = Ui("Users", panel.userScroll.transform, 0, 0, 120, 800, typeof(VerticalLayoutGroup), typeof(UserBubbleManager)).GetComponent<UserBubbleManager>();
        GameObject bubble = Prefab("UserBubble", typeof(RectTransform), typeof(Image), typeof(UserBubble));
        // The bubble's own Image shows the user. The highlight is a separate child whose Image
        // starts disabled.
        bubble.GetComponent<UserBubble>().imgUser = bubble.GetComponent<Image>();
        bubble.GetComponent<UserBubble>().highlightImg = Ui<Image>("Highlight", bubble.transform, 0, 0, 100, 100);
        bubble.GetComponent<UserBubble>().highlightImg.enabled = false;
        bubble.GetComponent<UserBubble>().iconComment = Inactive(Ui("CommentIcon", bubble.transform, 40, 40, 30, 30, typeof(Image)));
        panel.userBubbleManager.prefabUserBubble = bubble;
        panel.touchDetector.GetComponent<TouchDetector>().votePanel = panel;
        panel.touchDetector.GetComponent<TouchDetector>().userBubbleManager = panel.userBubbleManager;

        // The buttons, in groups that come and go
        ButtonsVoteManager buttons = Ui<ButtonsVoteManager>("Buttons", p, 0, -400, 1400, 60);
        Transform b = buttons.transform;
        // Every group gets the same start and end X as its own position, so only Y moves, from
        // -800 hidden to 0 shown. Voting and SendComment share x -400, and Result and End share x
        // 500, so those pairs occupy the same place.
        buttons.animationControllerVoting = Slide(Ui("Voting", b, -400, 0, 360, 60), -400, -400, -800, 0);
        buttons.validateVoteBtn = Button("ValidateVoteButton", buttons.animationControllerVoting.transform, -90, 0);
        buttons.addCommentBtn = Button("AddCommentButton", buttons.animationControllerVoting.transform, 90, 0);
        buttons.animationControllerSendComment = Slide(Ui("SendComment", b, -400, 0, 360, 60), -400, -400, -800, 0);
        buttons.validateCommentBtn = Button("ValidateCommentButton", buttons.animationControllerSendComment.transform, -90, 0);
        buttons.closeCommentBtn = Button("CloseCommentButton", buttons.animationControllerSendComment.transform, 90, 0);
        buttons.animationControllerShowComment = Slide(Ui("ShowComment", b, 0, 0, 180, 60), 0, 0, -800, 0);
        buttons.showCommentBtn = Button("ShowCommentButton", buttons.animationControllerShowComment.transform, 0, 0);
        buttons.animationControllerAskComment = Slide(Ui("AskComment", b, 200, 0, 180, 60), 200, 200, -800, 0);
        buttons.askCommentBtn = Button("AskCommentButton", buttons.animationControllerAskComment.transform, 0, 0);
        buttons.animationControllerResult = Slide(Ui("Result", b, 500, 0, 540, 60), 500, 500, -800, 0);
        buttons.remakeVoteBtn = Button("RemakeButton", buttons.animationControllerResult.transform, -180, 0);
        buttons.nextVoteBtn = Button("NextButton", buttons.animationControllerResult.transform, 0, 0);
        // This button is not stored; BuildVotes reaches it by child index (560).
        Button("EndVoteButton", buttons.animationControllerResult.transform, 180, 0);
        buttons.animationControllerEnd = Slide(Ui("End", b, 500, 0, 180, 60), 500, 500, -800, 0);
        buttons.closeVoteBtn = Button("CloseVoteButton", buttons.animationControllerEnd.transform, 0, 0);
        // These five buttons start non-interactable.
        foreach (Button off in new[] { buttons.validateVoteBtn, buttons.addCommentBtn, buttons.validateCommentBtn, buttons.askCommentBtn, buttons.showCommentBtn })
            off.interactable = false;
        panel.buttonManager = buttons;

        // One's comment with the ballot, a user's comment, the comment the organiser asks for
        CommentManager comments = Ui<CommentManager>("Comments", p, 0, -300, 0, 0);
        comments.votePanel = panel;
        comments.buttonManager = buttons;
        comments.commentInputField = Input("CommentInput", comments.transform, 0, 0, 600);
        // The comment input is made first and then hidden, because the Input result is the field,
        // not its GameObject.
        Inactive(comments.commentInputField.gameObject);
        comments.userComment = Inactive(Ui("UserComment", comments.transform, 0, 60, 600, 60, typeof(Image)));
        Text("Text", comments.userComment.transform);
        comments.askCommentPanel = Inactive(Ui("AskCommentPanel", comments.transform, 0, 300, 700, 300, typeof(Image)));
        comments.askCommentSubjectTxt = Text("Subject", comments.askCommentPanel.transform, "", 0, 100);
        comments.askCommentInputField = Input("AskCommentInput", comments.askCommentPanel.transform, 0, 0, 600);
        // Not stored; BuildVotes wires it through GetChild(2) (563).
        Button("SendButton", comments.askCommentPanel.transform, 0, -100);
        panel.commentManager = comments;
        return panel;
    }

    #region PREFABS
    /// <summary>
    /// The vote models, by the names VotePanel looks for : a position on a plane, several or one of four choices, yes or no
    /// </summary>
    static List<Categorie> VoteModels()
    {
        // One username bubble prefab is shared by all four models.
        GameObject usernameBubble = Prefab("UsernameBubble", typeof(RectTransform), typeof(Image));
        Text("Name", usernameBubble.transform);

        GameObject kano = Prefab("KANO", typeof(RectTransform), typeof(Image), typeof(VotePosition));
        kano.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 600);
        VotePosition position = kano.GetComponent<VotePosition>();
        position.image = kano.GetComponent<Image>();
        position.rectTransform = kano.GetComponent<RectTransform>();
        // Two token sprites are given: the plain one and the selected one.
        position.sprites = new[] { Sprite.Blank("Token"), Sprite.Blank("TokenSelected") };
        position.prefabUsernameBubble = usernameBubble;
        position.prefabVoteResult = Prefab("VoteAverage", typeof(RectTransform), typeof(Image));
        position.prefabVoteToken = Prefab("VoteToken", typeof(RectTransform), typeof(Image), typeof(VoteToken));
        position.prefabVoteToken.GetComponent<RectTransform>().sizeDelta = new Vector2(30, 30);
        VoteToken token = position.prefabVoteToken.GetComponent<VoteToken>();
        token.text = Text("Text", token.transform);
        // The appear curve runs 0 to 1, and the disappear curve runs 1 to 0, both linear over one
        // unit of time.
        token.curveAppear = AnimationCurve.Linear(0, 0, 1, 1);
        token.curveDisappear = AnimationCurve.Linear(0, 1, 1, 0);

        GameObject yn = Prefab("YN", typeof(RectTransform), typeof(VoteBool));
        yn.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 600);
        VoteBool voteBool = yn.GetComponent<VoteBool>();
        voteBool.prefabUsernameBubble = usernameBubble;
        voteBool.parentSpawn = Ui("Spawn", yn.transform, 0, 0, 600, 600).transform;
        voteBool.resultPanel = Inactive(Ui("Result", yn.transform, 0, 0, 600, 200));
        voteBool.noTxt = Text("No", voteBool.resultPanel.transform, "0", -150, 0);
        voteBool.yesTxt = Text("Yes", voteBool.resultPanel.transform, "0", 150, 0);
        voteBool.prefabSubjectBox = Prefab("SubjectBox", typeof(RectTransform), typeof(Image), typeof(BoolVoteBehavior));
        voteBool.prefabSubjectBox.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 250);
        BoolVoteBehavior box = voteBool.prefabSubjectBox.GetComponent<BoolVoteBehavior>();
        box.rectTransform = box.GetComponent<RectTransform>();
        box.subjectTxt = Text("Subject", box.transform);

        // Order KANO, SWOT, POID_TOP, YN. KANO and YN are built above, while SWOT and POID_TOP
        // come from ChoicesPrefab with different components.
        return new List<Categorie>
        {
            new Categorie { name = "KANO", prefab = kano },
            new Categorie { name = "SWOT", prefab = ChoicesPrefab("SWOT", typeof(VoteMultipleChoice), usernameBubble, "Strengths", "Weaknesses", "Opportunities", "Threats") },
            new Categorie { name = "POID_TOP", prefab = ChoicesPrefab("POID_TOP", typeof(VoteOneChoice), usernameBubble, "Choice 1", "Choice 2", "Choice 3", "Choice 4") },
            new Categorie { name = "YN", prefab = yn },
        };
    }

    /// <summary>
    /// Four choices in a square, each with its count
    /// </summary>
    static GameObject ChoicesPrefab(string name, Type model, GameObject usernameBubble, params string[] labels)
    {
        GameObject obj = Prefab(name, typeof(RectTransform), model);
        obj.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 600);
        VoteOneChoice choices = (VoteOneChoice)obj.GetComponent(model);
        choices.prefabUsernameBubble = usernameBubble;
        choices.choices = new List<GameObject>();
        for (int i = 0; i < labels.Length; i++)
        {
            // The four labels fill a 2 x 2 grid of 300 cells: i=0 (-150, 150), 1 (150, 150), 2
            // (-150, -150), 3 (150, -150). A fifth label, i=4, would land on cell 2 again.
            GameObject choice = Ui(labels[i], obj.transform, i % 2 == 0 ? -150 : 150, i < 2 ? 150 : -150, 300, 300, typeof(Image), typeof(VoteChoice), typeof(FlexibleAnimationController));
            VoteChoice voteChoice = choice.GetComponent<VoteChoice>();
            // Each choice's count starts at "0".
            voteChoice.nbVoteTxt = Text("Count", choice.transform, "0");
            voteChoice.rtParent = obj.GetComponent<RectTransform>();
            voteChoice.rt = choice.GetComponent<RectTransform>();
            voteChoice.animationController = choice.GetComponent<FlexibleAnimationController>();
            choices.choices.Add(choice);
        }
        return obj;
    }

    /// <summary>
    /// A vote board on the map (map units) : title, handle to move it, delete button, an icon per past vote and a new
    /// vote on the same subjects, the opened votes above it
    /// </summary>
    static GameObject VoteViewerManagerPrefab(List<Categorie> models)
    {
        GameObject obj = Prefab("VoteViewerManager", typeof(RectTransform), typeof(VoteViewerManager));
        // Sized in map units, 6 x 1.5, not canvas pixels.
        obj.GetComponent<RectTransform>().sizeDelta = new Vector2(6, 1.5f);
        VoteViewerManager manager = obj.GetComponent<VoteViewerManager>();
        manager.voteViewerMovement = Ui("Handle", obj.transform, 0, 0.5f, 6, 0.5f, typeof(Image), typeof(VoteViewerMovement)).GetComponent<VoteViewerMovement>();
        manager.voteViewerMovement.voteViewerManager = manager;
        manager.textTitle = Text("Title", obj.transform, "", 0, 0.5f);
        manager.deleteVoteViewer = Button("DeleteButton", obj.transform, 2.8f, 0.5f, 0.4f, 0.4f);
        // Prefab objects here get their listener through AddVoidPersistentListener, as in the
        // notification and note list prefabs. Objects already in the scene use onClick.AddListener
        // instead.
        AddVoidPersistentListener(manager.deleteVoteViewer.onClick, manager.RemoveVoteViewer);
        manager.iconParent = Ui("Icons", obj.transform, 0, -0.25f, 6, 0.6f, typeof(HorizontalLayoutGroup)).transform;
        Ui("NewVote", manager.iconParent, 2.6f, 0, 0.6f, 0.6f, typeof(Image), typeof(VoteViewerNewVote));
        manager.prefabIconVoteViewer = Prefab("IconVoteViewer", typeof(RectTransform), typeof(Image), typeof(IconVoteViewer));
        manager.prefabIconVoteViewer.GetComponent<RectTransform>().sizeDelta = new Vector2(0.6f, 0.6f);
        manager.prefabIconVoteViewer.GetComponent<IconVoteViewer>().voteIcon = manager.prefabIconVoteViewer.GetComponent<Image>();
        // Icon sprites come in the order SWOT, KANO, YN, which differs from the model list's
        // order.
        manager.prefabIconVoteViewer.GetComponent<IconVoteViewer>().listIcon = AppStart.Sprites("SWOT icon", "KANO icon", "YN icon");
        // The viewers' parent sits 3 units up, sized 4.8 x 4 like each viewer at 754.
        manager.voteViewerParent = Ui("Viewers", obj.transform, 0, 3, 4.8f, 4).transform;
        manager.margin = 1;

        // An opened vote : a vote panel showing the results, scaled to the map
        GameObject viewer = Prefab("VoteViewer", typeof(RectTransform), typeof(CanvasGroup), typeof(VoteViewer), typeof(VoteManager));
        viewer.GetComponent<RectTransform>().sizeDelta = new Vector2(4.8f, 4);
        // Slide(viewer, 0, 0, 4, 0) tweens Y only, from 4 to 0. X is then switched on by hand, but
        // with start and end both 0 it stays at 0. Alpha starts at 0, so the viewer fades in as it
        // drops.
        FlexibleAnimationController controller = Slide(viewer, 0, 0, 4, 0);
        controller.animateOnPosX = controller.animateOnAlpha = true;
        controller.SetStartAlpha(0);
        viewer.GetComponent<VoteManager>().voteManagerData = viewer.GetComponent<VoteViewer>();
        GameObject panel = Ui("VotePanel", viewer.transform, 0, 0, 1400, 900, typeof(Image), typeof(VotePanel));
        // 0.0034 scales the 1400 x 900 panel to about 4.76 x 3.06 map units, within the viewer's
        // 4.8 x 4.
        panel.transform.localScale = Vector3.one * 0.0034f;
        viewer.GetComponent<VoteViewer>().votePanel = VotePanelView(panel, viewer.GetComponent<VoteManager>(), models);
        // The viewer's panel gets a plain FlexibleAnimationController with no start or end values
        // set, unlike the board's panel, which gets a Slide from 1920 to 0 at 549.
        viewer.GetComponent<VoteViewer>().votePanel.animationController = panel.AddComponent<FlexibleAnimationController>();
        manager.prefabVoteViewer = viewer;
        return obj;
    }
    #endregion
}
