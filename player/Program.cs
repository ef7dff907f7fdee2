// The start: loads the first scene, runs frames and feeds the commands read from standard input,
// one a line, to the stand-in engine, as the Unity player would feed a person's input.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Reads commands until input ends or Engine.QuitRequested is set. Blank lines and lines
    /// starting with "#" are skipped. Each command is echoed as "&gt; command" before it runs, so
    /// the output shows what produced it. An exception from one command is printed and reading goes
    /// on with the next line.
    /// </summary>
    public static int Main()
    {
        // Make sure the game's assembly is loaded, so that scene files can name its types.
        Assembly.Load("Game");
        Start();
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            // "quit" ends the loop even if more lines follow, and Main still returns 0.
            if (line == "quit") break;
            try { Run(line); }
            catch (Exception e) { Console.WriteLine("player: " + e.Message); }
        }
        return 0;
    }

    /// <summary>Starts the game at its one start, the splash.</summary>
    public static void Start() { Engine.LoadScene("splash"); }

    /// <summary>
    /// The first word picks the command, and rest is the line after it, trimmed: "click Menu/Play"
    /// gives rest "Menu/Play". Main passes no blank line, so words[0] always exists. Cases that end
    /// in break run one Engine.Frame at the end, so their effect is processed. Cases that return
    /// either ran their own frames (wait, tap, hold, key) or need none (show, unknown).
    /// </summary>
    public static void Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // rest keeps inner spaces, so tap, click and show accept paths with spaces; hold and set
        // take the path from words[1] alone.
        string rest = line.Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "wait": Engine.RunSeconds(Number(words[1])); return;
            // Exactly two words after "tap" are read as screen coordinates, as in "tap 120 80";
            // anything else is a path.
            case "tap": Touch(words.Length == 3 ? new Vector2(Number(words[1]), Number(words[2])) : PositionOf(rest), 0f); return;
            case "hold": Touch(PositionOf(words[1]), Number(words[2])); return;
            case "click":
                var button = Find(rest).GetComponent<Button>();
                if (button == null || !button.IsInteractable()) { Console.WriteLine("player: " + rest + " is not an interactable button"); break; }
                button.onClick.Invoke();
                break;
            // The value is whatever follows the path: "set Volume 0.5" passes "0.5".
            case "set": Set(Find(words[1]), rest.Substring(words[1].Length).Trim()); break;
            // The key is fed for one frame and then cleared. Its name is parsed ignoring case, so
            // "key escape" gives KeyCode.Escape.
            case "key": Input.Feed(null, (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true)); Engine.Frame(); Input.Feed(null, null); return;
            case "console":
                Type console = SceneLoader.FindType("WBConsole");
                MethodInfo exec = console?.GetMethod("ExecuteLine", BindingFlags.Public | BindingFlags.Static);
                if (exec == null) { Console.WriteLine("player: the game has no console"); break; }
                exec.Invoke(null, new object[] { rest });
                break;
            case "show": Show(rest.Length == 0 ? null : Find(rest).transform); return;
            default: Console.WriteLine("player: unknown command " + words[0]); return;
        }
        Engine.Frame();
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse the same whatever the machine's locale.
    /// </summary>
    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    /// <summary>
    /// GameObject.Find returns only active objects; the exception is caught and printed by Main.
    /// </summary>
    static GameObject Find(string path)
    {
        GameObject go = GameObject.Find(path);
        if (go == null) throw new ArgumentException("no active object " + path);
        return go;
    }

    static Vector2 PositionOf(string path) { return Find(path).transform.position; }

    /// <summary>
    /// The touch runs as one Began frame, about seconds / FrameTime Stationary frames, and one
    /// Ended frame. With 0 seconds (tap) the loop is skipped, leaving two frames.
    /// </summary>
    static void Touch(Vector2 at, float seconds)
    {
        Input.Feed(new Touch { position = at, phase = TouchPhase.Began }, null);
        Engine.Frame();
        for (float t = 0; t < seconds; t += Engine.FrameTime)
        {
            Input.Feed(new Touch { position = at, phase = TouchPhase.Stationary }, null);
            Engine.Frame();
        }
        Input.Feed(new Touch { position = at, phase = TouchPhase.Ended }, null);
        Engine.Frame();
        // The touch is cleared so it does not carry into later frames.
        Input.Feed(null, null);
    }

    static void Set(GameObject go, string value)
    {
        // The first of Slider, Toggle and InputField found wins. An input field also fires
        // onEndEdit, as if typing had finished.
        if (go.GetComponent<Slider>() is Slider slider) slider.value = Number(value);
        else if (go.GetComponent<Toggle>() is Toggle toggle) toggle.isOn = bool.Parse(value);
        else if (go.GetComponent<InputField>() is InputField field) { field.text = value; field.onEndEdit.Invoke(value); }
        else Console.WriteLine("player: " + go.name + " takes no value");
    }

    static void Show(Transform at)
    {
        Console.WriteLine("scene " + Engine.ActiveSceneName);
        foreach (var t in at != null ? new[] { at } : Engine.Roots.Select(r => r.transform).ToArray()) Show(t, 0);
    }

    static void Show(Transform t, int depth)
    {
        // An inactive object is skipped together with its whole subtree.
        if (!t.gameObject.activeInHierarchy) return;
        Vector3 p = t.position;
        string text = t.GetComponent<Text>()?.text ?? t.GetComponent<InputField>()?.text ?? t.GetComponent<TextMesh>()?.text;
        string value = t.GetComponent<Slider>() is Slider slider ? " value=" + slider.value.ToString(CultureInfo.InvariantCulture)
            : t.GetComponent<Toggle>() is Toggle toggle ? (toggle.isOn ? " on" : " off") : "";
        // Each object prints on one line, indented two spaces per level: its name, its position
        // with at most two decimals such as "(1.5, -3)", its text with newlines escaped, and any
        // slider value or toggle state.
        Console.WriteLine(new string(' ', depth * 2) + t.name + string.Format(CultureInfo.InvariantCulture, " ({0:0.##}, {1:0.##})", p.x, p.y)
            + (text != null ? " \"" + text.Replace("\n", "\\n") + "\"" : "") + value);
        // A group faded out to nothing is not on the screen: its contents are left out.
        if (t.GetComponent<CanvasGroup>() is CanvasGroup group && group.alpha == 0) Console.WriteLine(new string(' ', depth * 2 + 2) + "(faded out)");
        else foreach (Transform c in t) Show(c, depth + 1);
    }
}
