// The host's runner: one Runner is one run of the app. It sets up the screen and the data folder,
// registers the build list, loads scene 0 and turns script lines into frames and input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The constructor calls Engine.Reset and replaces the static Debug.Output, screen size and data
/// path, so a newly made Runner takes these over from any earlier one.
/// </summary>
public class Runner
{
    /// <summary>
    /// One frame is 1/30 s; script times become frame counts through Frames.
    /// </summary>
    public const float Dt = 1f / 30;
    /// <summary>
    /// Holds every line given to Debug.Output, echoed script lines included, whether or not it is
    /// also printed.
    /// </summary>
    public readonly List<string> Output = new List<string>();
    public bool Quit => Engine.QuitRequested;

    public Runner(string dataDir, bool echo = true)
    {
        Engine.Reset();
        Debug.Output = s => { Output.Add(s); if (echo) Console.WriteLine(s); };
        // The 1080×1920 screen matches the pixel positions used by the scene builders, and is set
        // before scene 0 is loaded.
        Screen.SetResolution(1080, 1920, true);
        Application.persistentDataPath = dataDir;
        Scenes.Register();
        SceneManager.LoadScene(0);
        Frame(2);
    }

    public static string CopySampleData()
    {
        // Eight hex digits of a new Guid give each run its own folder under the temp path, so a
        // run that changes its data leaves the sample data as it was.
        string dir = Path.Combine(Path.GetTempPath(), "ar-example-" + Guid.NewGuid().ToString("N").Substring(0, 8));
        Copy(Path.Combine(AppContext.BaseDirectory, "data"), dir);
        return dir;
    }
    static void Copy(string from, string to)
    {
        // The target is created even when the sample folder is missing, so the data path exists;
        // subfolders are copied recursively.
        Directory.CreateDirectory(to);
        if (!Directory.Exists(from)) return;
        foreach (var f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
        foreach (var d in Directory.GetDirectories(from)) Copy(d, Path.Combine(to, Path.GetFileName(d)));
    }

    public void Frame(int n = 1)
    {
        for (int i = 0; i < n && !Quit; i++) Engine.Frame(Dt);
    }

    public void Run(params string[] lines)
    {
        foreach (var l in lines) Execute(l);
    }

    /// <summary>
    /// Invariant culture, so "0.5" parses the same under any system locale.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);
    /// <summary>
    /// Rounds to whole frames with at least one: wait 0.5 gives 15 frames, wait 0 gives 1.
    /// </summary>
    static int Frames(float seconds) => Math.Max(1, (int)Math.Round(seconds / Dt));

    /// <summary>
    /// Blank lines are ignored; every other line, comments included, is echoed with "&gt; " first.
    /// Input lines end with one more frame, which delivers the Ended touch that Press, Drag and
    /// TwoFingers leave set; wait, screen and lines that log an error return without it.
    /// </summary>
    public void Execute(string line)
    {
        line = line.Trim();
        if (line.Length == 0) return;
        Debug.Output("> " + line);
        if (line.StartsWith("#")) return;
        var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (a[0])
        {
            case "wait": Frame(Frames(F(a[1]))); return;
            case "tap": Press(new Vector2(F(a[1]), F(a[2])), 0); break;
            case "hold": Press(new Vector2(F(a[1]), F(a[2])), F(a[3])); break;
            case "drag":
                Drag(new Vector2(F(a[1]), F(a[2])), new Vector2(F(a[3]), F(a[4])), a.Length > 5 ? F(a[5]) : 0.3f);
                break;
            case "pinch": TwoFingers(F(a[1]), 0); break;
            case "twist": TwoFingers(0, F(a[1])); break;
            case "click":
                var target = FindUI(a[1]);
                if (target == null) { Debug.LogError("no UI object " + a[1]); return; }
                Press(target.ScreenRect().center, 0);
                break;
            case "type":
                var field = Engine.Objects.Where(g => g.name == a[1] && g.activeInHierarchy).Select(g => g.GetComponent<InputField>()).FirstOrDefault(f => f != null);
                if (field == null) { Debug.LogError("no input field " + a[1]); return; }
                // The text is everything after the command, the name and two spaces: for "type
                // SceneIdInput 3" that is 4 + 12 + 2 = 18 characters, leaving "3"; spaces inside
                // the text are kept.
                field.Type(line.Length > a[0].Length + a[1].Length + 2 ? line.Substring(a[0].Length + a[1].Length + 2) : "");
                break;
            // Key names are matched ignoring case; an unknown name throws from Enum.Parse.
            case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), a[1], true)); break;
            case "send":
                var go = GameObject.Find(a[1]);
                if (go == null) { Debug.LogError("no object " + a[1]); return; }
                // Words after the method are joined with single spaces into one string argument;
                // with none, an empty string is sent.
                go.SendMessage(a[2], a.Length > 3 ? string.Join(" ", a.Skip(3)) : "");
                break;
            case "camera":
                var cam = Camera.main;
                if (cam == null) { Debug.LogError("no main camera"); return; }
                cam.transform.position = new Vector3(F(a[1]), F(a[2]), F(a[3]));
                // The line is camera X Y Z YAW PITCH: the rotation is set only when both angles
                // are given, pitch about x and yaw about y.
                if (a.Length > 5) cam.transform.rotation = Quaternion.Euler(F(a[5]), F(a[4]), 0);
                break;
            case "screen": PrintScreen(); return;
            default:
                if (!Device(a)) { Debug.LogError("unknown script line: " + line); return; }
                break;
        }
        Frame();
    }

    // What the phone's camera sees: `plane X Y Z`, `plane lost`, `plane back`, `image NAME`,
    // `image lost NAME`, `image stopped NAME`.
    static bool Device(string[] a)
    {
        if (a[0] == "plane" && a.Length == 4) GoogleARCore.Device.AddPlane(new Vector3(F(a[1]), F(a[2]), F(a[3])));
        else if (a[0] == "plane" && a[1] == "lost") GoogleARCore.Device.LosePlanes();
        else if (a[0] == "plane" && a[1] == "back") GoogleARCore.Device.RecoverPlanes();
        else if (a[0] == "image" && a.Length == 2) GoogleARCore.Device.SeeImage(a[1]);
        else if (a[0] == "image" && a[1] == "lost") GoogleARCore.Device.LoseImage(a[2]);
        else if (a[0] == "image" && a[1] == "stopped") GoogleARCore.Device.StopImage(a[2]);
        else return false;
        return true;
    }

    /// <summary>
    /// The first active object with that name and a RectTransform, in the order of Engine.Objects.
    /// </summary>
    static RectTransform FindUI(string name) => Engine.Objects
        .Where(g => g.name == name && g.activeInHierarchy).Select(g => g.transform as RectTransform).FirstOrDefault(r => r != null);

    static Touch T(int id, Vector2 p, TouchPhase phase) => new Touch { fingerId = id, position = p, phase = phase };

    /// <summary>
    /// A touch lasts Frames(seconds) frames: Began, then Stationary for the rest, so hold 1 gives
    /// one Began and 29 Stationary frames and a tap one Began frame; the Ended touch is left for
    /// the caller's frame.
    /// </summary>
    void Press(Vector2 p, float seconds)
    {
        Input.SetTouches(T(0, p, TouchPhase.Began));
        Frame();
        for (int i = 1; i < Frames(seconds); i++) { Input.SetTouches(T(0, p, TouchPhase.Stationary)); Frame(); }
        Input.SetTouches(T(0, p, TouchPhase.Ended));
    }

    void Drag(Vector2 from, Vector2 to, float seconds)
    {
        Input.SetTouches(T(0, from, TouchPhase.Began));
        Frame();
        int n = Frames(seconds);
        // The last Moved touch lands exactly on to, since i reaches n; the default 0.3 s gives 9
        // moves.
        for (int i = 1; i <= n; i++)
        {
            Input.SetTouches(T(0, Vector2.Lerp(from, to, (float)i / n), TouchPhase.Moved));
            Frame();
        }
        Input.SetTouches(T(0, to, TouchPhase.Ended));
    }

    // Two fingers around the screen's centre: the distance between them grows by `spread` pixels and
    // the line between them turns by `angle` degrees, over a few frames.
    void TwoFingers(float spread, float angle)
    {
        var c = new Vector2(Screen.width / 2f, Screen.height / 2f);
        const int steps = 5;
        // The fingers start 200 px apart on a horizontal line; k goes from 0 to 1 over five
        // frames, so pinch 100 gives gaps 200, 220 up to 300 and twist 90 turns 18° a frame. The
        // seventh pass keeps k at 1 and sets Ended without a frame.
        for (int i = 0; i <= steps + 1; i++)
        {
            float k = Mathf.Min(i, steps) / (float)steps;
            float half = (200 + spread * k) / 2, rad = angle * k * Mathf.Deg2Rad;
            var d = new Vector2(Mathf.Cos(rad), Mathf.Sin(rad)) * half;
            var phase = i == 0 ? TouchPhase.Began : i > steps ? TouchPhase.Ended : TouchPhase.Moved;
            Input.SetTouches(T(0, c - d, phase), T(1, c + d, phase));
            if (i <= steps) Frame();
        }
    }

    /// <summary>
    /// Prints the scene index, each line of the GUI.Drawn labels, then every active object.
    /// </summary>
    public void PrintScreen()
    {
        var p = Debug.Output;
        p("scene " + SceneManager.GetActiveScene().buildIndex);
        foreach (var drawn in GUI.Drawn)
            foreach (var l in (drawn ?? "").Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
                p("label: " + l);
        foreach (var go in Engine.Objects.Where(g => g.activeInHierarchy))
        {
            if (go.transform is RectTransform)
            {
                var canvas = go.GetComponentInParent<Canvas>();
                // UI objects count only under an enabled canvas, and of them only enabled texts
                // and buttons are printed.
                if (canvas == null || !canvas.enabled) continue;
                if (go.GetComponent<Text>() is Text t && t.enabled) p("text " + go.name + ": " + t.text);
                if (go.GetComponent<Button>() != null) p("button " + go.name);
                continue;
            }
            var s = "object " + go.name + " " + go.transform.position;
            // Scale is printed only when it is not 1, and animator values only when there are
            // some.
            if (go.transform.localScale != Vector3.one) s += " scale " + go.transform.localScale;
            if (go.GetComponent<Animator>() is Animator an && an.Values.Count > 0)
                s += " animator " + string.Join(", ", an.Values.Select(kv => kv.Key + "=" + kv.Value));
            if (go.GetComponent<LineRenderer>() is LineRenderer lr) s += " line " + lr.positionCount + " points";
            if (go.GetComponent<MeshFilter>() is MeshFilter mf && mf.sharedMesh != null) s += " mesh " + mf.sharedMesh.vertexCount + " vertices";
            p(s);
        }
    }
}
