// The example host: does Unity's part for the game's scripts. It builds a screen as its scene
// would hold it, runs frames, feeds input and prints what a player would see. Commands come from
// standard input, one a line (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// The fixed step, in seconds, handed to Host.Run and Host.Frame for each simulated frame:
    /// 1/30, about 0.0333. The screens use it as well, so every scripted frame has the same length.
    /// </summary>
    public const float FRAME = 1f / 30f;
    /// <summary>
    /// The builder type of the screen opened last, set by Open and read by ScreenCall. It is null
    /// before any open, and also after an open that names no screen, because Open assigns it before
    /// checking it.
    /// </summary>
    private static Type _screen;

    public static void Main()
    {
        // Both the default culture for new threads and the current one become invariant. This
        // makes float.Parse and the printed numbers use a point on any machine, so "0.25" parses
        // the same everywhere.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Reflection hooks a printer onto every public static event of EventManager. Each raised
        // event then prints "event <name>" followed by its data. AddEventHandler needs each
        // event's delegate type to be EventManager.EventHandler.
        foreach (EventInfo ev in typeof(EventManager).GetEvents(BindingFlags.Public | BindingFlags.Static))
        {
            string name = ev.Name;
            // Each handler closes over its own event's name, so the line it prints names the event
            // that was raised.
            EventManager.EventHandler print = e => Console.WriteLine("event " + name + Describe(e));
            ev.AddEventHandler(null, print);
        }
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // A null separator array splits on any whitespace, and RemoveEmptyEntries drops the
            // gaps, so "click   Canvas/Button" gives two words.
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with "#" are skipped as comments.
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            try
            {
                Run(words[0], words.Skip(1).ToArray());
            }
            catch (Exception e)
            {
                // A failing command prints one error line and input continues. Calls made through
                // reflection wrap the real exception in an InnerException, so that message is the
                // one shown.
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
        }
        Host.Quit();
    }

    private static void Run(string command, string[] args)
    {
        // The built-in commands come first. Any other word goes to ScreenCall on the open screen.
        switch (command)
        {
            case "open":
                Open(args[0], Pairs(args.Skip(1)));
                break;
            case "click":
                Find(args[0]).GetComponent<Button>().Press();
                break;
            case "point":
                Find(args[0]).SendMessage("OnMouseEnter");
                break;
            case "leave":
                Find(args[0]).SendMessage("OnMouseExit");
                break;
            case "set":
                GameObject target = Find(args[0]);
                // A Toggle takes true or false. Any other object must carry a Scrollbar and takes
                // a number, e.g. "set Scrollbar_Music 0.5". Without either component the step
                // throws and reports an error.
                if (target.GetComponent<Toggle>() != null) target.GetComponent<Toggle>().isOn = bool.Parse(args[1]);
                else target.GetComponent<Scrollbar>().value = float.Parse(args[1]);
                break;
            case "tap":
                Tap(new Vector2(float.Parse(args[0]), float.Parse(args[1])));
                break;
            case "event":
                EventData e = new EventData(args[0]);
                // Each key=value pair after the event name becomes a typed data entry through
                // Value, e.g. "event X count=3 at=1,2,0" stores int 3 and a Vector3.
                foreach (KeyValuePair<string, string> pair in Pairs(args.Skip(1))) e.Data[pair.Key] = Value(pair.Value);
                // The game's EventManager instance raises the event through its public method
                // "Call" plus the name. A name with no such method ends in the error line.
                typeof(EventManager).GetMethod("Call" + args[0]).Invoke(Singleton<GameManager>.Instance.EventManager, new object[] { e });
                break;
            case "wait":
                Host.Run(float.Parse(args[0]), FRAME);
                break;
            case "show":
                // Every active root hierarchy is printed except "~"-named roots and the service
                // objects. The open screen then adds its own lines if it has a Show method.
                foreach (GameObject go in Host.ActiveObjects().Where(g => g.transform.parent == null && !g.name.StartsWith("~") && !Service(g))) Print(go.transform, 0);
                ScreenCall("Show", args);
                break;
            case "state":
                State();
                break;
            default:
                // "replay intro" becomes a call to Replay with ["intro"] on the open screen. When
                // the screen has no method of that name, the command is reported unknown.
                if (!ScreenCall(char.ToUpper(command[0]) + command.Substring(1), args)) Console.WriteLine("unknown command: " + command);
                break;
        }
    }

    /// <summary>Builds the screen with its builder, the class named "<Screen>Screen", on a new scene
    /// that keeps only the game's services.</summary>
    private static void Open(string screen, Dictionary<string, string> args)
    {
        // Roots are destroyed immediately, so the new screen's GameObject.Find calls never see the
        // old scene. The "go" test relies on Unity's null check to skip objects already destroyed
        // as children of an earlier root.
        foreach (GameObject go in Host.AllObjects())
            if (go && go.transform.parent == null && !go.name.StartsWith("~") && !Service(go))
                UnityEngine.Object.DestroyImmediate(go);
        // The screen word is capitalised and "Screen" is appended, e.g. "board" becomes the type
        // "BoardScreen".
        _screen = Type.GetType(char.ToUpper(screen[0]) + screen.Substring(1) + "Screen");
        if (_screen == null) throw new ArgumentException("no screen " + screen);
        // The builder's static Open receives the key=value arguments as a dictionary.
        _screen.GetMethod("Open").Invoke(null, new object[] { args });
        Console.WriteLine("opened " + screen);
    }

    /// <summary>
    /// Objects carrying GameManager or MusicManager count as services. They survive Open and are
    /// left out of show.
    /// </summary>
    private static bool Service(GameObject go)
    {
        return go.GetComponent<GameManager>() != null || go.GetComponent<MusicManager>() != null;
    }

    private static bool ScreenCall(string method, string[] args)
    {
        // With no open screen, or no public method of that name, the call returns false. Otherwise
        // the method is invoked statically with the remaining words.
        MethodInfo m = _screen?.GetMethod(method);
        if (m == null) return false;
        m.Invoke(null, new object[] { args });
        return true;
    }

    /// <summary>A mouse click (and a touch) at a screen point, during one frame.</summary>
    public static void Tap(Vector2 point)
    {
        // The click and the touch are both issued before a single frame runs, so that frame
        // processes them together.
        Host.Click(point);
        Host.Touch(point, TouchPhase.Began);
        Host.Frame(FRAME);
    }

    public static GameObject Find(string path)
    {
        // GameObject.Find only returns active objects, and accepts a path such as
        // "Canvas/Menu/Button".
        GameObject go = GameObject.Find(path);
        if (go == null) throw new ArgumentException("no active object " + path);
        return go;
    }

    private static Dictionary<string, string> Pairs(IEnumerable<string> args)
    {
        // Each argument splits at its first "=" only, so "text=a=b" gives key "text" and value
        // "a=b", and "flag" gives value "". A repeated key makes ToDictionary throw.
        return args.Select(a => a.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : "");
    }

    /// <summary>A typed value: true/false, a whole number, a number with a point, "x,y,z", null, or text ("quoted" stays text).</summary>
    private static object Value(string text)
    {
        // Order matters here. "true" becomes a bool, "5" an int, "2.5" a float, and "1,2,3" a
        // Vector3. "1e3" has no point and no commas, so it stays text, and "\"5\"" becomes the
        // text 5.
        if (text == "null") return null;
        if (text.Length > 1 && text[0] == '"' && text[text.Length - 1] == '"') return text.Substring(1, text.Length - 2);
        if (bool.TryParse(text, out bool b)) return b;
        if (int.TryParse(text, out int i)) return i;
        if (text.Contains(".") && float.TryParse(text, out float f)) return f;
        string[] parts = text.Split(',');
        if (parts.Length == 3 && parts.All(p => float.TryParse(p, out _))) return new Vector3(float.Parse(parts[0]), float.Parse(parts[1]), float.Parse(parts[2]));
        return text;
    }

    private static string Describe(EventData e)
    {
        // Events raised without data print only their name.
        if (e == null) return "";
        // Unity objects in the data print by their name instead of their default string.
        return string.Concat(e.Data.Select(p => " " + p.Key + "=" + (p.Value is UnityEngine.Object o ? o.name : p.Value)));
    }

    private static void Print(Transform t, int depth)
    {
        var info = new List<string>();
        GameObject go = t.gameObject;
        // A Cell returns before anything is printed, so its whole subtree is skipped too.
        if (go.GetComponent<Cell>() != null) return; // the board's cells: the board screen prints them as a grid
        if (t.localPosition != Vector3.zero) info.Add("pos=" + t.localPosition);
        Text text = go.GetComponent<Text>();
        if (text != null) info.Add("text=\"" + text.text + "\" alpha=" + Math.Round(text.color.a, 2));
        Image image = go.GetComponent<Image>();
        // The shown alpha is the colour alpha times the renderer's alpha, e.g. 0.8 × 0.5 prints
        // 0.4.
        if (image != null) info.Add("image alpha=" + Math.Round(image.color.a * image.canvasRenderer.GetAlpha(), 2) + (image.sprite != null ? " sprite=" + image.sprite.name : ""));
        CanvasGroup group = go.GetComponent<CanvasGroup>();
        if (group != null) info.Add("group alpha=" + Math.Round(group.alpha, 2));
        Toggle toggle = go.GetComponent<Toggle>();
        if (toggle != null) info.Add(toggle.isOn ? "on" : "off");
        Scrollbar scrollbar = go.GetComponent<Scrollbar>();
        if (scrollbar != null) info.Add("value=" + Math.Round(scrollbar.value, 2));
        Camera camera = go.GetComponent<Camera>();
        if (camera != null && !camera.enabled) info.Add("off");
        Button button = go.GetComponent<Button>();
        // A button counts as disabled when its component is off or when it is not interactable.
        if (button != null && (!button.enabled || !button.interactable)) info.Add("disabled");
        SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
        if (sprite != null && sprite.sprite != null) info.Add("sprite=" + sprite.sprite.name);
        ParticleSystem particles = go.GetComponent<ParticleSystem>();
        if (particles != null && particles.isPlaying) info.Add("playing");
        Console.WriteLine(new string(' ', depth * 2) + go.name + (info.Count > 0 ? "  [" + string.Join(", ", info) + "]" : ""));
        // Enumerating a Transform yields its direct children. Inactive children are skipped along
        // with everything under them.
        foreach (Transform child in t)
            if (child.gameObject.activeSelf) Print(child, depth + 1);
    }

    private static void State()
    {
        Player p = Singleton<GameManager>.Instance.Player;
        Console.WriteLine("scene=" + Singleton<GameManager>.Instance.GameFlow.GetCurrentScene());
        Console.WriteLine("name=" + p.Name + " level=" + p.CurrentLevelNumber + " gold=" + p.Gold + " relaxed=" + p.RelaxedMode);
        Console.WriteLine("music=" + p.MusicVolume + " sound=" + p.SoundVolume + " voice=" + p.VoiceVolume + " ambient=" + p.AmbientVolume);
        Console.WriteLine("tutorials=" + p.Tutorials + " animations=" + p.ShowAnimations + " skipMinigames=" + p.SkipMinigames);
        Console.WriteLine("tutorialsShown=" + string.Join(",", p.ShownTutorials) + " introOutro=" + p.IntroOutroState);
        // Only upgrades with a value above zero are listed.
        Console.WriteLine("upgrades=" + string.Join(",", p.Upgrades.Where(u => u.Value > 0).Select(u => u.Key)) + " unchained=" + p.UnchainedUpgrades);
        // Only trophies with progress above zero are listed. "(done)" marks the completed ones.
        Console.WriteLine("trophies=" + string.Join(",", p.TrophiesItems.Where(t => t.Value.Value > 0).Select(t => t.Key + ":" + t.Value.Value + (t.Value.Completed ? "(done)" : ""))));
        Console.WriteLine("savedLevel=" + p.SavedLevel + " savedItems=" + string.Join(",", p.SavedLevelData.CollectedOBItems) + " items=" + string.Join(",", p.ObstacleItems.Select(i => i.Key + ":" + i.Value)) + " gemBlockerItems=" + string.Join(",", p.GemBlockerItems));
    }
}
