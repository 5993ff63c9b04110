// The host program: builds the scene, then plays command lines from standard input as the device
// would deliver them (buttons, fields, joystick, touches, keys, game services) and prints what the
// game logs and shows. Saves go to $GAME_SAVE_DIR, or ./saves.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CnControls;
using Object = UnityEngine.Object;

public class Host
{
    public bool Quit { get; private set; }
    float hold; // seconds the next press is held

    public static void Main()
    {
        string saves = Environment.GetEnvironmentVariable("GAME_SAVE_DIR") ?? Path.Combine(Directory.GetCurrentDirectory(), "saves");
        Directory.CreateDirectory(saves);
        // The game's server, in this process: a couple of messages for the menu's ticker.
        GameServer.AddAnnouncement("Welcome to the league!");
        GameServer.AddAnnouncement("Sign in to put your team on the leaderboards.");
        // ... and two other users' records for the leaderboards.
        for (int k = 1; k <= 2; k++)
        {
            string id = "user" + k, user = k == 1 ? "Rook" : "Blitz";
            Post("Team", new Leaderboards_2m.Team { UserID = id, Username = user, WinsEasy = 3 * k, WinsMedium = k, WinsHard = k - 1, WinsHead2Head = k, LossHead2Head = 1, WinsIronman = k });
            Post("Passing", new Leaderboards_2m.Passing { UserID = id, Username = user, Name = "Dawson", Number = "7", Offense = true, PassAttempts = 20 * k, PassCompletions = 13 * k, PassYards = 160 * k, PassAverage = 8, PassTouchdowns = k, PassInterceptions = 3 - k, PassLong = 30 + 10 * k, TimesSacked = k });
            Post("Rushing", new Leaderboards_2m.Rushing { UserID = id, Username = user, Name = "Grady", Number = "22", Offense = true, PosID = 4, RushingAttempts = 12 * k, RushingYards = 50 * k, RushingAverage = 50f / 12, RushingTouchdowns = k, RushingLong = 12 + k });
            Post("Receiving", new Leaderboards_2m.Receiving { UserID = id, Username = user, Name = "Pike", Number = "81", Offense = true, PosID = 1, ReceivingCatches = 6 * k, ReceivingYards = 70 * k, ReceivingAverage = 70f / 6, ReceivingTouchdowns = k, ReceivingLong = 25 + k });
        }
        Scene.Build(saves);
        Host host = new Host();
        Console.Write(host.Execute("wait 1") + host.Execute("screen"));
        string line;
        while (!host.Quit && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                continue;
            Console.WriteLine("> " + line.Trim());
            Console.Write(host.Execute(line));
        }
    }

    static void Post(string board, Leaderboards_2m.Info record)
    {
        GameServer.PostRecord(board, Newtonsoft.Json.JsonConvert.SerializeObject(record));
    }

    /// <summary>
    /// Runs one command line and returns what it printed.
    /// </summary>
    public string Execute(string commandLine)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            string[] a = Regex.Matches(commandLine, "\"[^\"]*\"|\\S+").Cast<Match>().Select(m => m.Value.Trim('"')).ToArray();
            if (a.Length > 0)
                Run(a);
        }
        catch (Exception e)
        {
            Console.WriteLine("error: " + e.Message);
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    void Run(string[] a)
    {
        switch (a[0])
        {
            case "wait": EngineHost.RunSeconds(F(a[1])); break;
            case "press": Press(a[1], a.Skip(2).ToArray()); break;
            case "set": Set(Resolve(a[1]), string.Join(" ", a.Skip(2))); break;
            case "get": Console.WriteLine(Show(Resolve(a[1]))); break;
            case "stick":
                CnInputManager.SetAxis("Horizontal", F(a[1]));
                CnInputManager.SetAxis("Vertical", F(a[2]));
                EngineHost.Frame();
                break;
            case "tap": Touches(a, TouchPhase.Began, TouchPhase.Ended); break;
            case "doubletap": Touches(a, TouchPhase.Began, TouchPhase.Ended, TouchPhase.Began, TouchPhase.Ended); break;
            case "drag": Drag(a); break;
            case "hold": hold = F(a[1]); break;
            case "key":
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), a[1]));
                EngineHost.Frame();
                break;
            case "services": NPBinding.SetDevice(true, null, null); break;
            case "signin": NPBinding.SetDevice(true, a[1], a[1].ToLowerInvariant() + "-id"); break;
            case "screen": ShowScreen(); break;
            case "quit": Quit = true; break;
            default: Console.WriteLine("unknown command: " + a[0]); break;
        }
        if (EngineHost.QuitRequested)
            Quit = true;
    }

    // A screen point where a touch hits nothing on the field: the top left corner.
    static Vector2 Sky { get { return new Vector2(1, UnityEngine.Screen.height - 1); } }

    static float F(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    // A button press: the finger comes down on the button (the method is called then), stays for the
    // held time, and lifts. A method's result is printed, or run as a coroutine when it is one.
    void Press(string name, string[] args)
    {
        int dot = name.LastIndexOf('.');
        Type type = dot < 0 ? null : FindType(name.Substring(0, dot));
        if (type == null)
        {
            Console.WriteLine("no type " + name);
            return;
        }
        object target = Instance(type);
        MethodInfo method = null;
        object[] values = null;
        foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
        {
            if (m.Name != name.Substring(dot + 1) || m.GetParameters().Length != args.Length)
                continue;
            try
            {
                values = m.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
                method = m;
                break;
            }
            catch (Exception) { }
        }
        if (method == null)
        {
            Console.WriteLine("no method " + name + " taking these " + args.Length + " arguments");
            return;
        }
        Input.SetTouches(new Touch { phase = TouchPhase.Began, position = Sky });
        try
        {
            object result = method.Invoke(method.IsStatic ? null : target, values);
            if (result is IEnumerator && target is MonoBehaviour)
                ((MonoBehaviour)target).StartCoroutine((IEnumerator)result);
            else if (method.ReturnType != typeof(void))
                Console.WriteLine("= " + Show(result));
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException);
        }
        EngineHost.Frame();
        for (float t = 0; t < hold; t += Time.fixedDeltaTime)
            Touch(TouchPhase.Stationary, Sky);
        hold = 0;
        Touch(TouchPhase.Ended, Sky);
        Input.SetTouches();
    }

    // Typing into a field and leaving it, picking a dropdown entry (by its text, or its index), or a toggle.
    static void Set(object target, string value)
    {
        GameObject go = target as GameObject;
        if (go != null)
            target = (object)go.GetComponent<InputField>() ?? (object)go.GetComponent<Dropdown>() ?? go.GetComponent<Toggle>();
        if (target is InputField)
        {
            ((InputField)target).text = value;
            ((InputField)target).onEndEdit.Invoke(value);
        }
        else if (target is Dropdown)
        {
            Dropdown dropdown = (Dropdown)target;
            int i = dropdown.options.FindIndex(o => o.text == value);
            dropdown.value = i >= 0 ? i : int.Parse(value);
        }
        else if (target is Toggle)
            ((Toggle)target).isOn = bool.Parse(value);
        else
            Console.WriteLine("not a field, dropdown or toggle");
        EngineHost.Frame();
    }

    static Camera GameCamera()
    {
        return Object.FindObjectOfType<GameManager_2m>().gameCamera;
    }

    // The screen point where the game camera sees field point (x, 0, z).
    static Vector2 Seen(Vector3 point)
    {
        return GameCamera().WorldToScreenPoint(point);
    }

    static void Touch(TouchPhase phase, Vector2 at)
    {
        Input.SetTouches(new Touch { phase = phase, position = at });
        EngineHost.Frame();
    }

    // One finger on the field point, a frame per phase, then lifted.
    static void Touches(string[] a, params TouchPhase[] phases)
    {
        Vector2 at = Seen(new Vector3(F(a[1]), 0, F(a[2])));
        foreach (TouchPhase phase in phases)
            Touch(phase, at);
        Input.SetTouches();
    }

    // Down on the first point, held past the double-tap delay, then moved through the others and lifted.
    static void Drag(string[] a)
    {
        Vector3 from = new Vector3(F(a[1]), 0, F(a[2]));
        Touch(TouchPhase.Began, Seen(from));
        for (int i = 0; i < 12; i++)
            Touch(TouchPhase.Stationary, Seen(from));
        for (int k = 3; k + 1 < a.Length; k += 2)
        {
            Vector3 to = new Vector3(F(a[k]), 0, F(a[k + 1]));
            int steps = (int)Math.Ceiling(Vector3.Distance(from, to) / 0.4f);
            for (int s = 1; s <= steps; s++)
                Touch(TouchPhase.Moved, Seen(from + (to - from) * ((float)s / steps)));
            from = to;
        }
        Touch(TouchPhase.Ended, Seen(from));
        Input.SetTouches();
    }

    static Type FindType(string name)
    {
        foreach (Assembly assembly in new[] { typeof(GameManager_2m).Assembly, typeof(GameObject).Assembly, typeof(Host).Assembly })
            foreach (Type t in assembly.GetTypes())
                if (t.Name == name || t.FullName == name)
                    return t;
        return null;
    }

    // The scene's instance of a script; a plain class gets a new one; a static class none.
    static object Instance(Type type)
    {
        if (type.IsAbstract && type.IsSealed)
            return null;
        if (typeof(Component).IsAssignableFrom(type))
            return Scene.Find(type);
        return Activator.CreateInstance(type);
    }

    static object Convert(string s, Type t)
    {
        if (s.StartsWith("@"))
            return Adapt(Resolve(s), t);
        if (t == typeof(Vector3))
        {
            string[] v = s.Trim('(', ')').Split(',');
            return new Vector3(F(v[0]), F(v[1]), F(v[2]));
        }
        if (t.IsEnum)
            return Enum.Parse(t, s);
        return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
    }

    // "@Type.field.field" follows fields from the scene's instance of Type (a number indexes a list);
    // "@Name" is an object the scene's buttons reference by name, or any active object of that name.
    static object Resolve(string path)
    {
        path = path.TrimStart('@');
        string[] parts = path.Split('.');
        Type type = FindType(parts[0]);
        GameObject named = null;
        if (type == null && !Scene.Named.TryGetValue(parts[0], out named))
            named = GameObject.Find(parts[0]);
        object o = type == null ? named : Instance(type);
        foreach (string part in parts.Skip(1))
        {
            int i;
            if (o is IList && int.TryParse(part, out i))
            {
                o = ((IList)o)[i];
                continue;
            }
            const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
            Type at = o == null ? type : o.GetType();
            while (at.GetField(part, all) == null && at.GetProperty(part, all) == null)
                at = at.BaseType;
            FieldInfo field = at.GetField(part, all);
            o = field != null ? field.GetValue(o) : at.GetProperty(part, all).GetValue(o);
        }
        return o;
    }

    static object Adapt(object o, Type t)
    {
        if (o == null || t.IsInstanceOfType(o))
            return o;
        GameObject go = o as GameObject ?? ((Component)o).gameObject;
        return t == typeof(GameObject) ? go : (object)go.GetComponent(t);
    }

    static string Show(object o)
    {
        if (o is Vector2 || o is Vector3 || o is Color)
            return string.Join(", ", o.GetType().GetFields().Where(f => !f.IsStatic).Select(f => ((float)f.GetValue(o)).ToString("0.##", CultureInfo.InvariantCulture)));
        if (o is Dropdown.OptionData)
            return ((Dropdown.OptionData)o).text;
        return o == null ? "null" : o is IEnumerable && !(o is Transform) && !(o is string) ? string.Join(", ", ((IEnumerable)o).Cast<object>().Select(Show)) : o.ToString();
    }

    // Every visible text: active texts, input fields and dropdown captions, not under a hidden canvas or
    // a camera that is off, nor with their renderer off or faded out; grouped by their top-level object.
    static void ShowScreen()
    {
        List<Transform> roots = new List<Transform>();
        Dictionary<Transform, List<string>> lines = new Dictionary<Transform, List<string>>();
        foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>())
        {
            Dropdown dropdown = b as Dropdown;
            string text = b is TMP_Text ? ((TMP_Text)b).text : b is InputField ? ((InputField)b).text
                : dropdown != null && dropdown.value < dropdown.options.Count ? dropdown.options[dropdown.value].text : null;
            if (string.IsNullOrEmpty(text) || !Visible(b))
                continue;
            Transform root = b.transform.root;
            if (!lines.ContainsKey(root))
            {
                roots.Add(root);
                lines[root] = new List<string>();
            }
            string path = b.name;
            for (Transform t = b.transform.parent; t != null && t != root; t = t.parent)
                path = t.name + "/" + path;
            lines[root].Add(path + ": " + Regex.Replace(text, "<[^>]*>", "").Replace("\n", " / ").Trim());
        }
        foreach (Transform root in roots)
        {
            Vector3 p = root.position;
            Console.WriteLine("[" + root.name + (root.tag == "Player" ? string.Format(CultureInfo.InvariantCulture, " at {0:0.0}, {1:0.0}", p.x, p.z) : "") + "]");
            foreach (string line in lines[root])
                Console.WriteLine("  " + line);
        }
    }

    static bool Visible(MonoBehaviour b)
    {
        if (!b.gameObject.activeInHierarchy || !b.enabled || (b is TMP_Text && ((TMP_Text)b).alpha <= 0))
            return false;
        Renderer renderer = b.GetComponent<Renderer>();
        if (renderer != null && !renderer.enabled)
            return false;
        bool seen = false;
        for (Transform t = b.transform; t != null; t = t.parent)
        {
            Canvas canvas = t.GetComponent<Canvas>();
            Camera camera = t.GetComponent<Camera>();
            if ((canvas != null && !canvas.enabled) || (camera != null && !camera.enabled))
                return false;
            seen |= canvas != null || camera != null;
        }
        // Texts out on the field are seen through the game camera.
        return seen || GameCamera().enabled;
    }
}
