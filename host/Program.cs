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
    const string Help = "commands: click Component.Method [arg] | press Path | inspect Component [Button [n]] | push key=value,... | axis Name value | button Name down|up | key KeyCode down|up | mouse down|move|up X Y | anim Path Parameter value | anim Path Layer State | frames N | state | quit";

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
        MySingleton.isMultiplayerEnabled = Environment.GetEnvironmentVariable("GAME_MULTIPLAYER") == "1";   // the game's multiplayer gate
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
                case "key": Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]), words[2] == "down"); break;
                case "mouse": Mouse(words[1], float.Parse(words[2]), float.Parse(words[3])); break;
                case "anim": output.WriteLine(Anim(words[1], words[2], words[3])); break;
                case "click": Touch(() => Click(words[1], words.Length > 2 ? string.Join(" ", words.Skip(2)) : null), output); return true;
                case "press": Touch(() => Press(string.Join(" ", words.Skip(1))), output); return true;
                case "inspect": output.WriteLine(Inspect(words[1], words.Length > 2 ? words[2] : null, words.Length > 3 ? int.Parse(words[3]) : 1)); break;
                case "push": GoogleCloudMessageService.EnqueueMessage(string.Join(" ", words.Skip(1))); output.WriteLine("queued push " + string.Join(" ", words.Skip(1))); break;
                default: output.WriteLine("unknown command '" + words[0] + "'; " + Help); return true;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
        {
            output.WriteLine("bad arguments; " + Help);
            return true;
        }
        EngineHost.Frame();
        return true;
    }

    // A touch on a button runs inside a frame, as Unity's event system handles it there: a scene its handler loads comes at the frame's end.
    static void Touch(Func<string> handle, TextWriter output)
    {
        EngineHost.Frame(() =>
        {
            try { output.WriteLine(handle()); }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException) { output.WriteLine("bad arguments; " + Help); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }   // as the player's event system logs a handler's exception
        });
    }

    // The pointer (a touch on the screen): moves to the pixel, then presses or lifts the first button there.
    static void Mouse(string action, float x, float y)
    {
        Input.mousePosition = new Vector3(x, y, 0f);
        if (action != "move") Input.SetMouseButton(0, action == "down");
    }

    // Calls a public handler on the live component, as a UI button's persistent call does; the handler's
    // optional parameters after the given argument take their defaults. "Path:Component.Method" calls it on the
    // component of the object at that path (as `state` prints it), e.g. one slot of a list.
    static string Click(string target, string arg)
    {
        int colon = target.LastIndexOf(':');
        string path = colon < 0 ? null : target.Substring(0, colon);
        target = target.Substring(colon + 1);
        int dot = target.LastIndexOf('.');
        if (dot < 0) return "click takes Component.Method";
        Type type = SceneTable.Find(target.Substring(0, dot));
        GameObject at = path == null ? null : AtPath(EngineHost.Objects.Where(g => g.activeInHierarchy), path);
        if (path != null && at == null) return "no object " + path;
        var component = type == null ? null : at != null ? at.GetComponent(type) : UnityEngine.Object.FindObjectOfType(type);
        if (type == null)   // an active object of that name: its component that has the handler
        {
            GameObject go = EngineHost.Objects.FirstOrDefault(g => g.name == target.Substring(0, dot) && g.activeInHierarchy);
            component = go == null ? null : go.GetComponents<MonoBehaviour>().FirstOrDefault(c => c.GetType().GetMethods().Any(m => m.Name == target.Substring(dot + 1)));
            type = component == null ? null : component.GetType();
        }
        if (component == null) return "no live " + target.Substring(0, dot);
        int given = arg == null ? 0 : 1;
        Func<MethodInfo, Type> first = m => given == 0 ? null : m.GetParameters()[0].ParameterType;
        MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .Where(m => m.Name == target.Substring(dot + 1) && m.GetParameters().Length >= given && m.GetParameters().Skip(given).All(q => q.IsOptional)
                && (given == 0 || first(m).IsPrimitive || first(m).IsEnum || first(m) == typeof(string) || IsObject(first(m))))
            .OrderBy(m => given == 1 && first(m).IsEnum && Enum.GetNames(first(m)).Contains(arg) ? 0 : given == 1 && IsObject(first(m)) ? (LiveObject(arg) != null ? 0 : 2) : 1)
            .FirstOrDefault();   // an enum overload first when the argument names one of its members, one taking an object last
        // the inspector's part, for the editor tools: a [ContextMenu] item of the component whatever its access, or a
        // serialized bool ticked as its checkbox is (the component acts on it in its next Update)
        string member = target.Substring(dot + 1);
        method = method ?? type.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
            .FirstOrDefault(m => m.Name == member && m.IsDefined(typeof(ContextMenuAttribute)) && m.GetParameters().Length == 0);
        FieldInfo toggle = type.GetField(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (method == null && toggle != null && toggle.FieldType == typeof(bool) && (toggle.IsPublic || toggle.IsDefined(typeof(SerializeField))))
        {
            toggle.SetValue(component, true);
            return "ticked " + target;
        }
        if (method == null) return "no handler " + target;
        ParameterInfo[] ps = method.GetParameters();
        object[] values = ps.Select(q => Type.Missing).ToArray();    // Type.Missing: the parameter's default
        if (given == 1) values[0] = ps[0].ParameterType.IsEnum ? Enum.Parse(ps[0].ParameterType, arg)
            : ps[0].ParameterType == typeof(GameObject) ? LiveObject(arg)   // an object argument
            : typeof(Component).IsAssignableFrom(ps[0].ParameterType) ? LiveObject(arg)?.GetComponent(ps[0].ParameterType)
            : Convert.ChangeType(arg, ps[0].ParameterType);
        object read = method.Invoke(component, values);
        return "clicked " + target + (method.Name.StartsWith("get_") ? ": " + read : "");   // a getter: the value it reads, as the inspector shows it
    }

    // The inspector of a live component that has a custom editor, as Unity's shows it when its object is selected: prints
    // what the editor draws (a row per line, buttons in brackets); with a button's text (and which of them, from 1) presses
    // it in that pass, then a frame runs.
    static string Inspect(string name, string button, int nth)
    {
        Type type = SceneTable.Find(name);
        var component = type == null ? null : UnityEngine.Object.FindObjectOfType(type);
        if (component == null) return "no live " + name;
        var editor = UnityEditor.Editor.CreateEditor(component);
        if (editor == null) return "no custom editor for " + name;
        GUILayout.Lines.Clear();
        GUILayout.Press(button, nth - 1);
        editor.OnInspectorGUI();
        GUILayout.Press(null, 0);
        return "inspector of " + name + (button == null ? "" : ", pressed " + button + " " + nth) + ":\n  " + string.Join("\n  ", GUILayout.Lines);
    }

    // What the animation clips would bring (no art here): a float parameter (a clip's curve, e.g. AttackMarker) or, for a
    // number, the state a layer of the object's Animator is in (e.g. `anim Player 1 FishingIdle`).
    static string Anim(string path, string what, string value)
    {
        GameObject go = LiveObject(path);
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
        GameObject go = LiveObject(path);
        if (go == null) return "no object " + path;
        var button = go.GetComponent<UnityEngine.UI.Button>();
        if (button == null) return "no Button on " + path;
        if (!button.isActiveAndEnabled || !button.interactable) return path + " is not active or not interactable";
        try { button.onClick.Invoke(); }
        catch (Exception e) { Debug.LogException(e); }
        return "pressed " + path;
    }

    // The live object at that path (as `state` prints it) or of that name.
    static bool IsObject(Type type) { return type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type); }

    static GameObject LiveObject(string path)
    {
        GameObject[] live = EngineHost.Objects.ToArray();
        return AtPath(live.Where(g => g.activeInHierarchy), path) ?? live.FirstOrDefault(g => PathOf(g.transform) == path)
            ?? live.FirstOrDefault(g => g.name == path && g.activeInHierarchy)
            ?? live.FirstOrDefault(g => g.name == path);
    }

    // The object at that path; "Path#n" the n-th object there as `state` lists them (from 1), e.g. the second slot of a list.
    static GameObject AtPath(System.Collections.Generic.IEnumerable<GameObject> objects, string path)
    {
        int hash = path.LastIndexOf('#'), n;
        if (hash < 0 || !int.TryParse(path.Substring(hash + 1), out n)) { hash = path.Length; n = 1; }
        return objects.Where(g => PathOf(g.transform) == path.Substring(0, hash)).Skip(n - 1).FirstOrDefault();
    }

    // What the game shows: the loaded scenes, the active objects with their components (and where the player and the things
    // of the world are), and the texts on screen.
    public static string State()
    {
        var s = new StringBuilder();
        var scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
        s.AppendLine("scene: " + scene.name);
        foreach (GameObject go in EngineHost.Objects.Where(g => g.activeInHierarchy))
        {
            var names = go.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name);
            s.AppendLine("  " + PathOf(go.transform) + " [" + string.Join(", ", names) + "]"
                + (go.GetComponent<Collider>() != null || go.CompareTag("Player") ? " at " + go.transform.position : "")   // the player and the things of the world: where they are
                + (go.GetComponent<EnvironmentObject>() != null ? " health " + go.GetComponent<EnvironmentObject>().Health.CurrentValue : ""));   // and the health bars
            foreach (var text in go.GetComponents<UnityEngine.UI.Text>())
                if (!string.IsNullOrEmpty(text.text) && text.enabled && text.color.a * text.canvasRenderer.GetAlpha() > 0.01f) s.AppendLine("    text: " + text.text);   // faded out: not on screen
            foreach (var toggle in go.GetComponents<UnityEngine.UI.Toggle>()) s.AppendLine("    toggle: " + (toggle.isOn ? "on" : "off"));
            foreach (var slider in go.GetComponents<UnityEngine.UI.Slider>()) s.AppendLine("    slider: " + slider.value);
        }
        return s.ToString();
    }

    static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }
}
