// The host (not Unity): starts the engine stand-in, loads scene 0, runs the frame loop and reads typed commands
// in place of a mouse and a screen: scene, call, click, type, mouse, key, scroll, wait, show, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class Player
{
    /// <summary>
    /// Text printed by the current command. It is cleared at the start of each Execute and returned
    /// as its result, and Call and Show append to it.
    /// </summary>
    public readonly StringBuilder output = new StringBuilder();
    /// <summary>
    /// Set only by the "quit" command; Main's read loop stops once it is true.
    /// </summary>
    public bool quit;

    /// <summary>Starts the program with its settings (settings.json and NAME=VALUE overrides): scene 0 loads.</summary>
    public static Player Start(Settings settings)
    {
        // AppStart loads settings.json only while this field is null (??=), so assigning it first
        // keeps the caller's NAME=VALUE overrides.
        AppStart.settings = settings;
        Engine.Start(typeof(GameManager).Assembly);
        Engine.Run(0.1f);
        return new Player();
    }

    /// <summary>Runs one typed command; returns what it printed.</summary>
    public string Execute(string line)
    {
        output.Clear();
        line = line.Trim();
        // Blank lines and lines starting with # do nothing, print nothing and do not run the
        // engine.
        if (line == "" || line.StartsWith("#")) return "";
        // Quotes keep spaces inside one word: type "Panel/Name Field" hello world gives type,
        // Panel/Name Field, hello, world.
        string[] words = Split(line);
        try
        {
            // A missing argument makes words[n] throw IndexOutOfRangeException, which the catch
            // below prints as an error line.
            switch (words[0])
            {
                case "scene":
                    // A number loads by build index; otherwise the remaining words, joined by
                    // single spaces, name the scene, so scene Dashboard - Mobile loads "Dashboard
                    // - Mobile".
                    if (int.TryParse(words[1], out int index)) SceneManager.LoadScene(index);
                    else SceneManager.LoadScene(string.Join(" ", words.Skip(1)));
                    break;
                case "call": Call(words[1], words.Skip(2).ToArray()); break;
                case "click": Click(words[1]); break;
                // The text is every word after the path joined by single spaces; with no text, an
                // empty string is typed.
                case "type": Find(words[1]).GetComponent<TMP_InputField>().Type(words.Length > 2 ? string.Join(" ", words.Skip(2)) : ""); break;
                // Form: mouse down|up x y [right]. Any button word but "right" means the left
                // button.
                case "mouse": Mouse(words[1], Num(words[2]), Num(words[3]), words.Length > 4 ? words[4] : "left"); break;
                // With no state word the phase is Performed, which is a press and release.
                case "key": Key(words[1], words.Length > 2 ? words[2] : ""); break;
                case "scroll":
                    // Sets both the legacy scroll delta and the Input System binding, so scripts
                    // reading either one see the scroll.
                    Input.mouseScrollDelta = new Vector2(0, Num(words[1]));
                    InputAction.Trigger("<Mouse>/scroll/y", InputActionPhase.Performed, Num(words[1]));
                    break;
                // Wait runs the engine for the given amount itself and show only reads state, so
                // both skip the extra run below.
                case "wait": Engine.Run(Num(words[1])); return output.ToString();
                case "show": Show(words.Length > 1 ? Find(string.Join(" ", words.Skip(1))).transform : null); return output.ToString();
                case "quit": quit = true; return "";
                default: output.AppendLine("unknown command: " + words[0]); return output.ToString();
            }
        }
        catch (Exception e) when (e is ArgumentException || e is InvalidOperationException || e is IndexOutOfRangeException || e is NullReferenceException || e is FormatException || e is TargetInvocationException)
        {
            // Reflection wraps a called method's exception, so Call's errors print the inner
            // message. Exception types outside this list are not caught.
            output.AppendLine("error: " + (e is TargetInvocationException ? e.InnerException : e).Message);
        }
        // Runs the engine once more after an acting command, so its effects are in place before
        // the output returns.
        Engine.Run(0.1f);
        return output.ToString();
    }

    /// <summary>
    /// Invariant culture reads "0.5" the same on every locale; bad text throws FormatException,
    /// which Execute catches.
    /// </summary>
    static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static string[] Split(string line)
    {
        var words = new List<string>();
        var word = new StringBuilder();
        bool quoted = false;
        foreach (char c in line)
        {
            // Each quote flips quoting and is dropped. An unclosed quote keeps the rest of the
            // line as one word, and "" alone adds no word.
            if (c == '"') quoted = !quoted;
            else if (c == ' ' && !quoted) { if (word.Length > 0) words.Add(word.ToString()); word.Clear(); }
            else word.Append(c);
        }
        // Flushes the last word, since the loop adds a word only at a space.
        if (word.Length > 0) words.Add(word.ToString());
        return words.ToArray();
    }

    /// <summary>An object of the scene by its path (names from a root, '/' between; name[i] is the i-th of the siblings
    /// so named, from 0), active or not.</summary>
    public static GameObject Find(string path)
    {
        // First tries GameObject.Find, then compares every Transform (inactive included, through
        // true) with the path trimmed of slashes, but those compares see only plain names, so
        // name[i] paths fall through to the walk below.
        GameObject found = GameObject.Find(path) ?? Object.FindObjectsOfType<Transform>(true).Select(t => t.gameObject).FirstOrDefault(g => PathOf(g.transform) == path.Trim('/'));
        Transform at = null;
        if (found == null)
            foreach (string part in path.Trim('/').Split('/'))
            {
                // For Item[2], open = 4, index = 2 and name = "Item". Because open must be above
                // 0, a bare [2] is taken as a literal name.
                int open = part.EndsWith("]") ? part.LastIndexOf('[') : -1;
                int index = open > 0 ? int.Parse(part.Substring(open + 1, part.Length - open - 2)) : 0;
                // The first part is matched among scene roots and each later part among the
                // children of the previous match.
                IEnumerable<Transform> level = at == null ? Engine.Roots().Select(g => g.transform) : at.Cast<Transform>();
                // ElementAtOrDefault gives null past the last same-named sibling. Any missing part
                // stops the walk with at null, so no partial path is returned.
                if ((at = level.Where(t => t.name == (open > 0 ? part.Substring(0, open) : part)).ElementAtOrDefault(index)) == null) break;
            }
        found ??= at != null ? at.gameObject : null;
        // The ArgumentException reaches Execute's catch and prints as "error: no object ...".
        return found ?? throw new ArgumentException("no object " + path);
    }

    /// <summary>
    /// Builds the path from the root, in the form Find accepts, with no [i] suffixes.
    /// </summary>
    static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

    #region Commands
    void Call(string target, string[] args)
    {
        // The target is Type.Method with the short class name; without a dot, parts[1] throws
        // IndexOutOfRangeException.
        string[] parts = target.Split('.');
        // Inactive components count too, but those active in the hierarchy sort first, so
        // components[0] prefers a live one.
        var components = Object.FindObjectsOfType<MonoBehaviour>(true).Where(c => c.GetType().Name == parts[0]).OrderBy(c => c.gameObject.activeInHierarchy ? 0 : 1).ToList();
        if (components.Count == 0) throw new ArgumentException("no " + parts[0] + " in the scene");
        MonoBehaviour component = components[0];
        // The overload is chosen by name and argument count only, with parameter types ignored,
        // and the first match wins.
        MethodInfo method = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(m => m.Name == parts[1] && m.GetParameters().Length == args.Length)
            ?? throw new ArgumentException("no " + target + " with " + args.Length + " arguments");
        object[] values = method.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
        object result = method.Invoke(component, values);
        // Void methods give null and print nothing; any other result prints through ToString.
        if (result != null) output.AppendLine(result.ToString());
    }

    static object Convert(string arg, Type type)
    {
        // Object and component arguments are scene paths resolved with Find, colours are HTML
        // strings such as #FF0000, and enums are names. Anything else goes through ChangeType, so
        // "1.5" becomes a float under invariant culture.
        if (type == typeof(string)) return arg;
        if (type == typeof(GameObject)) return Find(arg);
        if (typeof(Component).IsAssignableFrom(type)) return Find(arg).GetComponent(type);
        if (type == typeof(Color)) return ColorUtility.TryParseHtmlString(arg, out Color c) ? c : throw new ArgumentException("no colour " + arg);
        // Built with no action and the Performed phase.
        if (type == typeof(InputAction.CallbackContext)) return new InputAction.CallbackContext(null, InputActionPhase.Performed);
        if (type.IsEnum) return Enum.Parse(type, arg);
        return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
    }

    /// <summary>A left click at the object's centre on the screen, as the mouse there; refused when something else is hit there
    /// (covered, hidden or off the screen).</summary>
    static void Click(string path)
    {
        GameObject target = Find(path);
        Engine.Layout();
        Vector2 point = ScreenCentre(target);
        GameObject hit = HitAt(point);
        bool onScreen = point.x >= 0 && point.x < Screen.width && point.y >= 0 && point.y < Screen.height;
        // The hit may be the target or any child, such as a button's label. Another object
        // covering it refuses the click.
        if (!onScreen || hit == null || !hit.transform.IsChildOf(target.transform))
            throw new ArgumentException(path + " is not under the pointer (hit: " + (!onScreen ? "off screen" : hit != null ? PathOf(hit.transform) : "nothing") + ")");
        // Down, one frame, then up, so handlers see the press and the release in separate frames.
        Mouse("down", point.x, point.y, "left");
        Engine.Frame();
        Mouse("up", point.x, point.y, "left");
    }

    /// <summary>A UI object's rect centre through its root canvas (a world space one through its camera); else the centre of the
    /// object's 2-D collider, or its position, through the main camera.</summary>
    static Vector2 ScreenCentre(GameObject go)
    {
        Canvas canvas = null;
        // Walks up to the root and keeps the outermost canvas found, so a nested canvas resolves
        // to its root canvas.
        for (Transform t = go.transform; t != null; t = t.parent) canvas = t.GetComponent<Canvas>() ?? canvas;
        if (go.transform is RectTransform rect && canvas != null)
        {
            Vector3 centre = rect.TransformPoint(rect.rect.center);
            // An overlay canvas's world point is already in screen pixels. Other modes project it
            // through the canvas camera, or through the main camera when that camera is null.
            return canvas.renderMode == RenderMode.ScreenSpaceOverlay ? centre : (canvas.worldCamera ?? Camera.main).WorldToScreenPoint(centre);
        }
        Collider2D collider = go.GetComponentInChildren<Collider2D>();
        // Without a rect and canvas, uses the centre of a 2-D collider on the object or its
        // children, else its position, through the main camera.
        return Camera.main.WorldToScreenPoint(collider != null ? collider.bounds.center : go.transform.position);
    }

    /// <summary>What the mouse hits at that point: the topmost UI, else the 2-D collider that gets OnMouseDown.</summary>
    static GameObject HitAt(Vector2 point)
    {
        var results = new List<RaycastResult>();
        // EventSystem.RaycastAll sorts its results, so index 0 is the topmost UI element.
        EventSystem.current.RaycastAll(new PointerEventData(EventSystem.current) { position = point }, results);
        if (results.Count > 0) return results[0].gameObject;
        // A zero-length ray tests only the point itself, and a scene without a main camera yields
        // no collider.
        Collider2D collider = Camera.main != null ? Physics2D.Raycast(Camera.main.ScreenToWorldPoint(point), Vector2.zero).collider : null;
        return collider != null ? collider.gameObject : null;
    }

    static void Mouse(string action, float x, float y, string button)
    {
        // The position is set for every action; a word other than down or up only moves the mouse.
        Input.mousePosition = new Vector3(x, y, 0);
        int b = button == "right" ? 1 : 0;
        string binding = b == 1 ? "<Mouse>/rightButton" : "<Mouse>/leftButton";
        if (action == "down") { Input.SetMouseButton(b, true); InputAction.Trigger(binding, InputActionPhase.Started, 1f); }
        else if (action == "up") { Input.SetMouseButton(b, false); InputAction.Trigger(binding, InputActionPhase.Canceled, 0f); }
    }

    /// <summary>A key pressed and released, or only pressed (down) or released (up), as a modifier is held.</summary>
    static void Key(string name, string state)
    {
        // Down maps to Started, up to Canceled and anything else to Performed. The name is
        // lower-cased, so Space becomes <Keyboard>/space.
        InputActionPhase phase = state == "down" ? InputActionPhase.Started : state == "up" ? InputActionPhase.Canceled : InputActionPhase.Performed;
        InputAction.Trigger("<Keyboard>/" + name.ToLowerInvariant(), phase, 1f);
    }
    #endregion

    #region Show
    void Show(Transform root)
    {
        output.AppendLine("scene " + SceneManager.GetActiveScene().name);
        if (Cursor.current != null) output.AppendLine("cursor " + Cursor.current.name);
        // With no path, every scene root is printed.
        IEnumerable<Transform> roots = root != null ? new[] { root } : Engine.Roots().Select(g => g.transform);
        foreach (Transform t in roots) Show(t, 0);
    }

    void Show(Transform t, int depth)
    {
        // Two spaces per depth level. activeSelf is the object's own flag, so a child of an
        // inactive parent is not marked.
        var line = new StringBuilder(new string(' ', depth * 2) + t.name + (t.gameObject.activeSelf ? "" : " (inactive)"));
        foreach (Component c in t.GetComponents<Component>()) line.Append(Describe(c));
        output.AppendLine(line.ToString());
        // Recurses into every child, inactive ones included.
        foreach (Transform child in t) Show(child, depth + 1);
    }

    /// <summary>What the screen would show of a component: texts, values, colours; a project script's plain fields.</summary>
    static string Describe(Component c) => c switch
    {
        TMP_InputField f => $" [input \"{f.text}\"]",
        TMP_Text t => $" [text \"{t.text}\"{Colour(t.color)}]",
        TMP_Dropdown d => $" [dropdown {d.value}/{d.options.Count}]",
        Toggle t => $" [toggle {(t.isOn ? "on" : "off")}]",
        Button b => b.interactable ? " [button]" : " [button disabled]",
        RawImage r => $" [raw image {(r.texture != null ? r.texture.name + " " + r.texture.width + "x" + r.texture.height : "none")}]",
        Image i => $" [image{(i.sprite != null ? " " + i.sprite.name : "")}{Colour(i.color)}]",
        SpriteRenderer s => $" [sprite{(s.sprite != null ? " " + s.sprite.name : "")}{Colour(s.color)} at {s.transform.position}]",
        Camera cam => $" [camera at {cam.transform.position} size {cam.orthographicSize:0.##}]",
        CanvasGroup g => $" [alpha {g.alpha:0.##}]",
        MonoBehaviour m when m.GetType().Assembly == typeof(GameManager).Assembly => Fields(m),
        _ => "",
    };

    /// <summary>
    /// White is left out as the default; any other colour prints as RGBA hex, so red becomes "
    /// #FF0000FF".
    /// </summary>
    static string Colour(Color c) => c == Color.white ? "" : " #" + ColorUtility.ToHtmlStringRGBA(c);

    static string Fields(MonoBehaviour m)
    {
        // Only public instance string, int and bool fields are shown, and empty, 0 and False
        // values are skipped. Values over 40 characters are cut to 40 plus "...", so i = 2 gives "
        // [ChooseBrainstormBkgd i=2]" and i = 0 gives " [ChooseBrainstormBkgd]".
        var fields = m.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)
            .Where(f => f.FieldType == typeof(string) || f.FieldType == typeof(int) || f.FieldType == typeof(bool))
            .Select(f => (f.Name, v: f.GetValue(m)?.ToString() ?? ""))
            .Where(f => f.v != "" && f.v != "0" && f.v != "False")
            .Select(f => f.Name + "=" + (f.v.Length > 40 ? f.v.Substring(0, 40) + "..." : f.v));
        string s = string.Join(" ", fields);
        return " [" + m.GetType().Name + (s != "" ? " " + s : "") + "]";
    }
    #endregion
}

public static class Program
{
    /// <summary>dotnet run --project examples/Player -- [NAME=VALUE ...] [commands file]; else commands from standard input.</summary>
    public static void Main(string[] args)
    {
        Settings settings = Settings.Load(Path.Combine(AppContext.BaseDirectory, "settings.json"));
        // Every argument containing '=' is an override, applied in order.
        foreach (string arg in args.Where(a => a.Contains('='))) settings.Override(arg);
        // The first argument without '=' is the commands file, and any later ones are ignored.
        string file = args.FirstOrDefault(a => !a.Contains('='));
        UnityEngine.Debug.printLogs = false;
        Player player = Player.Start(settings);
        // With no file, commands come from standard input.
        TextReader input = file != null ? new StreamReader(file) : Console.In;
        string line;
        // The loop stops on the quit command, an application quit request or the end of input.
        while (!player.quit && !Application.quitRequested && (line = input.ReadLine()) != null)
        {
            // Each command is echoed with "> " ahead of its output, so the transcript pairs them.
            Console.WriteLine("> " + line);
            Console.Write(player.Execute(line));
        }
    }
}
