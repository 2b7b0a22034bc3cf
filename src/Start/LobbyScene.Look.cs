using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static SceneBuilder;

/// <summary>
/// The look of the lobby : light / dark mode (background, widgets), hover colours (create button, comment options), cursors,
/// copying a comment
/// </summary>
public static partial class LobbyScene
{
    // The palette of both modes
    public static readonly Color light = new Color(0.95f, 0.95f, 0.95f), dark = new Color(0.12f, 0.12f, 0.12f);
    public static readonly Color hoverLight = new Color(0.8f, 0.8f, 0.8f), hoverDark = new Color(0.3f, 0.3f, 0.3f);

    static partial void BuildLook(Transform canvas)
    {
        // Light / dark mode : the switch, the background, the widgets (new ones take the mode kept in PlayerPrefs)
        LightDarkModeManager modeManager = Add<LightDarkModeManager>("LightDarkModeManager", canvas);
        Image background = Ui<Image>("Background", canvas, 0, 0, 1920, 1080);
        background.raycastTarget = false;
        background.transform.SetAsFirstSibling();
        LightDark(background, LightDarkObject.Type.Image, light, dark);
        Button modeButton = Button("LightDarkButton", canvas, 700, 480, 80);
        modeButton.onClick.AddListener(modeManager.ChangeColor);
        LightDark(modeButton.GetComponent<Image>(), LightDarkObject.Type.Image, dark, light);
        GameObject widget = Object.FindFirstObjectByType<LobbyManager>().brainstormPrefab;
        LightDark(widget.GetComponent<Image>(), LightDarkObject.Type.Image, Color.white, hoverDark);
        LightDark(widget.transform.Find("Name").GetComponent<Graphic>(), LightDarkObject.Type.Text, dark, light);

        // Hover colours of the create button and its label
        Transform create = canvas.Find("CreateButton");
        HoverManager hover = create.gameObject.AddComponent<HoverManager>();
        hover.hoverProperties.Add(Hover(LightDark(create.GetComponent<Image>(), LightDarkObject.Type.Image, light, dark), hoverLight, hoverDark));
        hover.hoverProperties.Add(Hover(LightDark(Text("Label", create, "New brainstorm"), LightDarkObject.Type.Text, dark, light), Color.black, Color.white));
        Trigger(create.gameObject, EventTriggerType.PointerEnter, () => hover.ApplyHoverEffect(true));
        Trigger(create.gameObject, EventTriggerType.PointerExit, () => hover.ApplyHoverEffect(false));

        // Comment options : the mode's colours, grey on hover, the delete option red (grey, read on both modes, out of hover)
        foreach (Transform option in canvas.Find("CommentMenu/MoreOptions"))
        {
            LightDark(option.GetComponent<Image>(), LightDarkObject.Type.Image, light, dark);
            CommentColor color = option.gameObject.AddComponent<CommentColor>();
            color.normalLight = light;
            color.normalDark = dark;
            color.hoverLight = hoverLight;
            color.hoverDark = hoverDark;
            if (option.name == "DeleteOption")
            {
                color.dangerousUse = true;
                color.text = Text("Label", option, "Delete");
                color.icon = Ui<Image>("Icon", option, -60, 0, 24, 24);
                color.normalColor = color.text.color = color.icon.color = Color.gray;
                color.hoverColor = Color.red;
            }
            Trigger(option.gameObject, EventTriggerType.PointerEnter, color.ChangeColorOnHover);
            Trigger(option.gameObject, EventTriggerType.PointerExit, color.ChangeColorOnExit);
        }

        // Copy a comment : the click of the comment menu's copy option
        ClipboardManager clipboard = Add<ClipboardManager>("ClipboardManager", canvas);
        BrainstormCommentsManager comments = Object.FindFirstObjectByType<BrainstormCommentsManager>();
        Trigger(canvas.Find("CommentMenu/MoreOptions/CopyOption").gameObject, EventTriggerType.PointerClick, () => clipboard.CopyToClipboard(comments.actualCommentProperties.comment));

        // Cursors : a hand over the create button, a text cursor over the search field
        create.gameObject.AddComponent<CursorObject>().cursorType = CursorType.Pointer;
        canvas.Find("Search/SearchField").gameObject.AddComponent<CursorObject>().cursorType = CursorType.Text;
    }

    #region LOOK
    /// <summary>
    /// A graphic (or the camera) recoloured by the light / dark mode
    /// </summary>
    public static LightDarkObject LightDark(Component target, LightDarkObject.Type type, Color lightColor, Color darkColor)
    {
        return LightDark<LightDarkObject>(target.gameObject, type, lightColor, darkColor);
    }

    /// <summary>
    /// The light and dark mode colours of an image or a text (and its selected colour)
    /// </summary>
    public static T LightDark<T>(GameObject obj, LightDarkObject.Type type, Color lightColor, Color darkColor, Color? selected = null) where T : LightDarkObject
    {
        T lightDark = obj.AddComponent<T>();
        Set(lightDark, "objectType", type);
        Set(lightDark, "LightColor", lightColor);
        Set(lightDark, "darkColor", darkColor);
        if (selected is Color second)
        {
            Set(lightDark, "secondLightColor", second);
            Set(lightDark, "secondDarkColor", second);
        }
        return lightDark;
    }

    static HoverProperties Hover(LightDarkObject lightDark, Color lightColor, Color darkColor)
    {
        HoverProperties properties = lightDark.gameObject.AddComponent<HoverProperties>();
        properties.lightDarkObject = lightDark;
        properties.hoverLightColor = lightColor;
        properties.hoverDarkColor = darkColor;
        return properties;
    }

    /// <summary>
    /// A pointer event of an object calls a method (an EventTrigger entry of the inspector)
    /// </summary>
    public static void Trigger(GameObject target, EventTriggerType type, UnityAction call)
    {
        EventTrigger trigger = target.GetComponent<EventTrigger>();
        if (!trigger) trigger = target.AddComponent<EventTrigger>();
        EventTrigger.Entry entry = new EventTrigger.Entry { eventID = type };
        entry.callback.AddListener(_ => call());
        trigger.triggers.Add(entry);
    }
    #endregion
}
