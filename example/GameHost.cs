// The start program's host: does the engine's part for one run of the game: sets up the engine
// stand-in, registers the scenes and assets, loads the first scene, then runs commands (frames,
// clicks, finger and keys) and prints what the game shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameHost
{
    /// <summary>
    /// Every RunFrame call advances the engine by this step, so the wait command turns seconds into
    /// frames at 60 a second.
    /// </summary>
    const float Frame = 1f / 60f;
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    /// <summary>
    /// Screen point of the last down or move. The up command releases the mouse here, so a release
    /// always lands where the finger last was, or at the screen origin if no down came first.
    /// </summary>
    Vector3 _finger;

    /// <summary>
    /// The invariant culture is set before anything else, so every number the game parses or prints
    /// uses a dot as its decimal mark. Assets and scenes are registered before LoadScene, which
    /// only records the scene name. The frame run at the end is what actually loads LogoScene, so
    /// the game is running as soon as the host is built.
    /// </summary>
    public GameHost(string dataDir, int seed, bool debug, TextWriter output)
    {
        CultureInfo.CurrentCulture = Inv;
        EngineHost.Reset();
        EngineHost.Output = output;
        Directory.CreateDirectory(dataDir);
        EngineHost.PersistentDataPath = dataDir;
        EngineHost.IsDebugBuild = debug;
        // Seeding the engine's random generator makes a run with the same seed and the same
        // commands draw the same numbers.
        UnityEngine.Random.InitState(seed);
        Assets.Register();
        Scenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene("LogoScene");
        EngineHost.RunFrame(Frame);
    }

    /// <summary>
    /// Becomes true once the game calls Application.Quit, which sets EngineHost.QuitRequested.
    /// </summary>
    public bool Quit { get { return EngineHost.QuitRequested; } }

    /// <summary>
    /// Everything after a '#' is dropped and the rest is split on whitespace, so blank or
    /// comment-only lines do nothing. Each case checks its argument count in its guard, so a known
    /// command with the wrong count falls through to the unknown-command error.
    /// </summary>
    public void Run(string commandLine)
    {
        int hash = commandLine.IndexOf('#');
        if (hash >= 0) commandLine = commandLine.Substring(0, hash);
        string[] p = commandLine.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (p.Length == 0) return;
        switch (p[0])
        {
            case "wait" when p.Length == 2:
                // Seconds are rounded to whole frames: wait 0.5 runs 30 frames, wait 0.01 runs one
                // (0.6 rounds up), and wait 0 runs none. The loop stops early once the game asks
                // to quit.
                int frames = (int)Math.Round(double.Parse(p[1], Inv) * 60);
                for (int i = 0; i < frames && !Quit; i++) EngineHost.RunFrame(Frame);
                break;
            case "click" when p.Length >= 2:
                Click(p[1], p.Length > 2 ? string.Join(" ", p.Skip(2)) : null);
                break;
            // The down and move commands share one body: both hold the mouse pressed at the new
            // point, so a move with no down before it acts as a press.
            case "down" when p.Length == 3:
            case "move" when p.Length == 3:
                if (Camera.main == null) { Print("error no camera"); return; }
                // World x and y go through the main camera to screen pixels. With the camera at x
                // 0, y 0 and orthographicSize 5, world (0, 0) becomes (540, 960), and world
                // (2.8125, 5) becomes the top right corner (1080, 1920).
                _finger = Camera.main.WorldToScreenPoint(new Vector3(float.Parse(p[1], Inv), float.Parse(p[2], Inv), 0));
                EngineHost.SetMouse(_finger, true);
                EngineHost.RunFrame(Frame);
                break;
            // Releases the mouse at the last down or move point and runs one frame, so the game
            // sees the release.
            case "up" when p.Length == 1:
                EngineHost.SetMouse(_finger, false);
                EngineHost.RunFrame(Frame);
                break;
            case "key" when p.Length == 2:
                KeyCode key;
                // The key name is matched to KeyCode ignoring case; an unknown name prints an
                // error and runs no frame.
                if (!Enum.TryParse(p[1], true, out key)) { Print("error no key " + p[1]); return; }
                EngineHost.SetKey(key, true);
                EngineHost.RunFrame(Frame);
                // The key is held for exactly one frame. Its release is set now, but the game only
                // sees it in the next frame that some later command runs.
                EngineHost.SetKey(key, false);
                break;
            case "show" when p.Length == 1:
                Show();
                break;
            case "find" when p.Length == 2:
                Find(p[1]);
                break;
            default:
                Print("error unknown command " + commandLine.Trim());
                break;
        }
    }

    /// <summary>
    /// Calls a public method on the first active object that carries a component of that type, or
    /// on the first component of the first active object of that name that has it, as a button or
    /// toggle would, then runs one frame.
    /// </summary>
    void Click(string target, string arg)
    {
        // The target splits at its last dot: Foo.Bar gives the type or object Foo and the method
        // Bar. With no dot, or only a leading one, the method name is empty, which matches no
        // method.
        int dot = target.LastIndexOf('.');
        string typeName = dot > 0 ? target.Substring(0, dot) : target;
        string methodName = dot > 0 ? target.Substring(dot + 1) : "";
        // The type is looked up by simple name among the game's types (those in Reg's assembly)
        // and the engine's, and only Component types count. A name that is no component type falls
        // to the object-name search below.
        Type type = typeof(Reg).Assembly.GetTypes().Concat(typeof(GameObject).Assembly.GetTypes())
            .FirstOrDefault(t => t.Name == typeName && typeof(Component).IsAssignableFrom(t));
        var active = EngineHost.SceneObjects.Where(o => o.activeInHierarchy);
        // When a type is found, only the one component from the first active object that has it is
        // tried. Otherwise all components of the first active object with that name are tried in
        // order, and the first one with a fitting method wins.
        List<Component> comps = type != null
            ? active.Select(o => o.GetComponent(type)).Where(c => c != null).Take(1).ToList()
            : active.Where(o => o.name == typeName).Take(1).SelectMany(o => o.GetComponents<Component>()).ToList();
        if (comps.Count == 0) { Print("error no " + typeName); return; }

        // At most one argument is passed: the rest of the line after the target, spaces kept, as
        // one string.
        int given = arg == null ? 0 : 1;
        Component comp = null;
        MethodInfo method = null;
        foreach (Component c in comps)
        {
            // A method fits when it has at least as many parameters as there are given arguments,
            // and no more required ones than that. With one argument, Set(int n, bool fast =
            // false) fits and gets n from the text and fast = false, while Set() and Set(int a,
            // int b) do not.
            method = c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m =>
                m.Name == methodName && m.GetParameters().Length >= given && m.GetParameters().Count(q => !q.IsOptional) <= given);
            // comp is set before the break, so the found method is invoked on the component it
            // belongs to.
            comp = c;
            if (method != null) break;
        }
        if (method == null) { Print("error no " + target); return; }

        ParameterInfo[] ps = method.GetParameters();
        object[] args = new object[ps.Length];
        for (int i = 0; i < ps.Length; i++)
        {
            // The text is converted to the parameter's type with the invariant culture, so 1.5
            // parses as a float; text that cannot be converted throws here.
            args[i] = i < given ? Convert.ChangeType(arg, ps[i].ParameterType, Inv) : ps[i].DefaultValue;
        }
        // DoNotWrapExceptions lets an exception from the game method propagate as itself instead
        // of inside a TargetInvocationException.
        EngineHost.Call(() => method.Invoke(comp, BindingFlags.DoNotWrapExceptions, null, args, null));
        EngineHost.RunFrame(Frame);
    }

    /// <summary>
    /// The round, then one line a ball, then every shown text.
    /// </summary>
    void Show()
    {
        // The round line is printed only while a Reg instance exists.
        Reg reg = Reg.Instance;
        if (reg != null)
        {
            Print("round score " + reg.CurrentScore + " time " + N(reg.CurrentTime) + " combo " + reg.CurrentComboCounter
                + " running " + B(reg.GameRunning) + " cutscene " + B(reg.GameCutscene) + " overtime " + B(reg.GameInOvertime)
                + " tutorial " + reg.TutorialStep + " high " + reg.HighestScore + " unlocked " + reg.CharacterProgression.Count
                + " character " + (reg.CurrentCharacter != null ? reg.CurrentCharacter.Name : "none"));
        }
        foreach (GameObject o in EngineHost.SceneObjects.Where(o => o.activeInHierarchy).ToList())
        {
            GameBall ball = o.GetComponent<GameBall>();
            if (ball != null)
            {
                Vector2 v = o.GetComponent<Rigidbody2D>().velocity;
                Print("ball " + o.GetInstanceID() + " type " + ball.GetBallType() + " x " + N(o.transform.position.x)
                    + " y " + N(o.transform.position.y) + " interactable " + B(ball.IsInteractable()) + " large " + B(ball.IsLargeBall())
                    + " velocity " + N(v.x) + " " + N(v.y));
            }
        }
        // Texts come in a second pass, so all ball lines come before all text lines. Objects whose
        // text is null or empty are left out.
        foreach (GameObject o in EngineHost.SceneObjects.Where(o => o.activeInHierarchy).ToList())
        {
            string text = Text(o);
            if (!string.IsNullOrEmpty(text)) Print("text " + o.name + " " + text);
        }
    }

    /// <summary>
    /// Every object of that name, active or not: where it is, and its text, sprite or colour.
    /// </summary>
    void Find(string name)
    {
        // Inactive objects are included, unlike click and show, which only use active ones.
        var found = EngineHost.SceneObjects.Where(o => o.name == name).ToList();
        if (found.Count == 0) { Print("error no " + name); return; }
        foreach (GameObject o in found)
        {
            string line = "object " + name + " active " + B(o.activeInHierarchy) + " position " + N(o.transform.position.x) + " "
                + N(o.transform.position.y) + " scale " + N(o.transform.localScale.x) + " " + N(o.transform.localScale.y);
            string text = Text(o);
            // Unlike show, an empty text is still written here, as the word text followed by
            // nothing.
            if (text != null) line += " text " + text;
            SpriteRenderer sr = o.GetComponent<SpriteRenderer>();
            Image image = o.GetComponent<Image>();
            // An object with both a SpriteRenderer and an Image gets two sprite and colour parts.
            if (sr != null) line += " sprite " + SpriteName(sr.sprite) + " color " + C(sr.color);
            if (image != null) line += " sprite " + SpriteName(image.sprite) + " color " + C(image.color);
            Print(line);
        }
    }

    /// <summary>
    /// A TextMeshPro's text wins over a TextMeshProUGUI's. Line breaks become the two characters
    /// backslash and n, so every printed record stays on one line.
    /// </summary>
    static string Text(GameObject o)
    {
        TextMeshPro t3 = o.GetComponent<TextMeshPro>();
        TextMeshProUGUI t2 = o.GetComponent<TextMeshProUGUI>();
        string text = t3 != null ? t3.text : t2 != null ? t2.text : null;
        return text == null ? null : text.Replace("\n", "\\n");
    }

    static string SpriteName(Sprite s) { return s != null ? s.name : "none"; }
    static string C(Color c) { return N(c.r) + " " + N(c.g) + " " + N(c.b) + " " + N(c.a); }
    /// <summary>
    /// Two decimals in the invariant culture: 2.8125 prints as 2.81 and -0.5 as -0.50.
    /// </summary>
    static string N(float f) { return f.ToString("0.00", Inv); }
    static string B(bool b) { return b ? "true" : "false"; }
    static void Print(string line) { EngineHost.Print(line); }
}
