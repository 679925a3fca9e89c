// The start: does the Unity player's part. Points the data folder at this machine, registers the scene table,
// loads MainMenu, runs frames and reads typed commands standing in for the player's touches.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class GameHost
{
    const string Help = "commands: click Component.Method [arg] | press Path | axis Name value | button Name down|up | pointer x y | anim Path Parameter value | anim Path Layer State | frames N | state | quit";

    public static int Main(string[] args)
    {
        Boot();
        Run(Console.In, Console.Out);
        return 0;
    }

    public static void Boot()
    {
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_DATA_PATH")))
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data"));
        SceneTable.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
        UnityEngine.SceneManagement.SceneManager.LoadScene("ContentManager", UnityEngine.SceneManagement.LoadSceneMode.Additive);
        EngineHost.Frame();
    }

    public static void Run(TextReader input, TextWriter output)
    {
        string line;
        while (!EngineHost.QuitRequested && (line = input.ReadLine()) != null)
        {
            if (!Execute(line, output)) break;
        }
        EngineHost.Quit();
    }

    // One typed command; false when the player quits.
    public static bool Execute(string line, TextWriter output)
    {
        string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) { output.WriteLine("empty command; " + Help); return true; }
        try
        {
            switch (words[0])
            {
                case "quit": return false;
                case "frames": EngineHost.Frames(words.Length > 1 ? int.Parse(words[1]) : 1); return true;
                case "state": output.Write(State()); return true;
                case "axis": Input.SetAxis(words[1], float.Parse(words[2])); break;
                case "button": Input.SetButton(words[1], words[2] == "down"); break;
                case "pointer": Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0f); break;
                case "anim": output.WriteLine(Anim(words[1], words[2], words[3])); break;
                case "click": output.WriteLine(Click(words[1], words.Length > 2 ? string.Join(" ", words.Skip(2)) : null)); break;
                case "press": output.WriteLine(Press(string.Join(" ", words.Skip(1)))); break;
                default: output.WriteLine("unknown command '" + words[0] + "'; " + Help); return true;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
        {
            output.WriteLine("bad arguments; " + Help);
            return true;
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException ?? e);   // as the player's event system logs a handler's exception
        }
        EngineHost.Frame();
        return true;
    }

    // Calls a public handler on the live component, as a UI button's persistent call does; the handler's
    // optional parameters after the given argument take their defaults.
    static string Click(string target, string arg)
    {
        int dot = target.LastIndexOf('.');
        if (dot < 0) return "click takes Component.Method";
        Type type = SceneTable.Find(target.Substring(0, dot));
        var component = type == null ? null : UnityEngine.Object.FindObjectOfType(type);
        if (component == null) return "no live " + target.Substring(0, dot);
        int given = arg == null ? 0 : 1;
        MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .FirstOrDefault(m => m.Name == target.Substring(dot + 1) && m.GetParameters().Length >= given && m.GetParameters().Skip(given).All(q => q.IsOptional));
        if (method == null) return "no handler " + target;
        ParameterInfo[] ps = method.GetParameters();
        object[] values = ps.Select(q => Type.Missing).ToArray();    // Type.Missing: the parameter's default
        if (given == 1) values[0] = ps[0].ParameterType.IsEnum ? Enum.Parse(ps[0].ParameterType, arg) : Convert.ChangeType(arg, ps[0].ParameterType);
        method.Invoke(component, values);
        return "clicked " + target;
    }

    // What the animation clips would bring (no art here): a float parameter (a clip's curve, e.g. AttackMarker) or, for a
    // number, the state a layer of the object's Animator is in (e.g. `anim Player(Clone) 1 FishingIdle`).
    static string Anim(string path, string what, string value)
    {
        GameObject go = EngineHost.Objects.FirstOrDefault(g => PathOf(g.transform) == path || g.name == path);
        Animator animator = go == null ? null : go.GetComponent<Animator>();
        if (animator == null) return "no Animator on " + path;
        int layer;
        if (int.TryParse(what, out layer)) animator.SetState(layer, value, 0f);
        else animator.SetFloat(what, float.Parse(value));
        return "animator " + path + ": " + what + " " + value;
    }

    // Invokes the onClick of the Button on the object named by its path (as `state` prints it) or its name, as a
    // touch on it does: only an active, enabled and interactable button answers. Listeners added in code are reached.
    static string Press(string path)
    {
        if (path.Length == 0) return "press takes the path or name of an object";
        GameObject[] live = EngineHost.Objects.ToArray();
        GameObject go = live.FirstOrDefault(g => PathOf(g.transform) == path)
            ?? live.FirstOrDefault(g => g.name == path && g.activeInHierarchy)
            ?? live.FirstOrDefault(g => g.name == path);
        if (go == null) return "no object " + path;
        var button = go.GetComponent<UnityEngine.UI.Button>();
        if (button == null) return "no Button on " + path;
        if (!button.isActiveAndEnabled || !button.interactable) return path + " is not active or not interactable";
        try { button.onClick.Invoke(); }
        catch (Exception e) { Debug.LogException(e); }
        return "pressed " + path;
    }

    // What the game shows: the loaded scenes, the active objects with their components (and where the things of the world
    // are), and the texts on screen.
    public static string State()
    {
        var s = new StringBuilder();
        var scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
        s.AppendLine("scene: " + scene.name);
        foreach (GameObject go in EngineHost.Objects.Where(g => g.activeInHierarchy))
        {
            var names = go.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name);
            s.AppendLine("  " + PathOf(go.transform) + " [" + string.Join(", ", names) + "]"
                + (go.GetComponent<Collider>() != null ? " at " + go.transform.position : "")   // things of the world: where they are
                + (go.GetComponent<EnvironmentObject>() != null ? " health " + go.GetComponent<EnvironmentObject>().Health.CurrentValue : ""));   // and the health bars
            foreach (var text in go.GetComponents<UnityEngine.UI.Text>())
                if (!string.IsNullOrEmpty(text.text)) s.AppendLine("    text: " + text.text);
        }
        return s.ToString();
    }

    static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }
}
