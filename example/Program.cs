// Stands in for the Unity player and the level's scene: the host's part and no more. It builds the
// level in code (Level.cs), then runs frames of 1/60 s on commands read one a line from the file
// named as its only argument, or from standard input; at the end of the input it quits as
// Application.Quit does. Files (settings.ini, SaveGame.sav, screenshots) go to the current directory.
// Commands ('#' starts a comment): frames N | hold NAME [VALUE] | release NAME | press NAME |
// click X Y | anim OBJECT PARAM VALUE | anim OBJECT tag TAG [NEXT|-] | inspect OBJECT | gui | quit
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// All numbers are read and printed with the invariant culture, so "0.5" parses the same on any
    /// machine.
    /// </summary>
    private static readonly CultureInfo inv = CultureInfo.InvariantCulture;
    /// <summary>
    /// Names given by press. After each stepped frame they are reset to 0 and the list is cleared,
    /// so a press lasts one frame.
    /// </summary>
    private static readonly List<string> pressed = new List<string>();
    /// <summary>
    /// Set when a scene other than Finish is requested. It stops both the command loop and any
    /// frames still pending.
    /// </summary>
    private static bool ended;

    public static int Main(string[] args)
    {
        Application.dataPath = Directory.GetCurrentDirectory();
        // A fixed seed makes the random sequence, and so each run on the same commands, repeat.
        UnityEngine.Random.seed = 12345;
        Host.loadLevel = name =>
        {
            if (name == "Finish")
            {
                Level.BuildFinish();
                return;
            }
            Console.WriteLine("The scene '" + name + "' is not part of this code: the run ends.");
            ended = true;
        };
        // This rejects more than one argument, or a single argument that names no existing file,
        // and returns exit code 1.
        if (args.Length > 1 || args.Length == 1 && !File.Exists(args[0]))
        {
            Console.WriteLine("Usage: Example [COMMAND-FILE]   (no file: commands from standard input)");
            return 1;
        }
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        Console.WriteLine("Loading level 'Level'.");
        Level.Build();
        string line;
        int number = 0;
        while (!ended && !Host.hasQuit && (line = input.ReadLine()) != null)
        {
            number++;
            int hash = line.IndexOf('#');
            // Text after '#' is dropped, and the rest is split on any whitespace with empty pieces
            // removed. Blank and comment-only lines are skipped without being echoed or counted as
            // errors.
            string[] words = (hash >= 0 ? line.Substring(0, hash) : line).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            Console.WriteLine("> " + string.Join(" ", words));
            try
            {
                // A command Run does not accept and a number that fails to parse both print the
                // same message. Other exceptions are not caught.
                if (!Run(words))
                    Console.WriteLine("Line " + number + ": cannot read '" + line.Trim() + "', skipped.");
            }
            catch (Exception e) when (e is FormatException || e is OverflowException)
            {
                Console.WriteLine("Line " + number + ": cannot read '" + line.Trim() + "', skipped.");
            }
        }
        // Reaching the end of the input quits as the QUIT button would, unless a scene change or a
        // quit has already ended the run.
        if (!ended && !Host.hasQuit)
            Application.Quit();
        if (Host.hasQuit)
            Console.WriteLine("Application.Quit: the run ends.");
        return 0;
    }

    private static bool Run(string[] w)
    {
        // The words after the command, joined by single spaces. For a single-word command this is
        // empty.
        string rest = string.Join(" ", w, 1, w.Length - 1);
        switch (w[0])
        {
            case "frames":
                if (w.Length != 2)
                    return false;
                int n = int.Parse(w[1], inv);
                // The count stops early once the run ends. A count of zero or below steps nothing.
                for (int i = 0; i < n && !ended && !Host.hasQuit; i++)
                {
                    Host.Step(1f / 60f);
                    foreach (string name in pressed)
                        Set(name, 0f);
                    pressed.Clear();
                }
                return true;
            case "hold":
            case "press":
                float value;
                // A trailing number is read as the value only when there are at least two more
                // words. "hold Horizontal -1" sets Horizontal to -1, while "hold 5" sets an axis
                // named 5 to 1.
                if (w.Length > 2 && float.TryParse(w[w.Length - 1], NumberStyles.Float, inv, out value))
                    rest = string.Join(" ", w, 1, w.Length - 2);
                else
                    value = 1f;
                if (rest == "")
                    return false;
                Set(rest, value);
                if (w[0] == "press")
                    pressed.Add(rest);
                return true;
            case "release":
                if (rest == "")
                    return false;
                Set(rest, 0f);
                return true;
            case "click":
                if (w.Length != 3)
                    return false;
                // Exactly two numbers are required: the x and y of the click.
                Input.Click(float.Parse(w[1], inv), float.Parse(w[2], inv));
                return true;
            case "anim":
                return w.Length >= 4 && Anim(w);
            case "inspect":
                // An unknown object only prints a message. The command still counts as read, so no
                // second error line follows.
                GameObject go = Find(rest);
                if (go != null)
                    Inspect(go);
                return true;
            case "gui":
                Console.WriteLine("GUI, frame " + Time.frameCount + ":");
                foreach (GUICall call in GUI.lastFrame)
                    Console.WriteLine("  " + call);
                return true;
            case "quit":
                Application.Quit();
                return true;
        }
        return false;
    }

    // Escape and F12 are keys, Jump, Attack and Dodge buttons; any other name is an axis.
    private static void Set(string name, float value)
    {
        KeyCode key;
        // Names starting with a digit skip the enum parse, which would otherwise accept them as
        // numeric key codes.
        if (!char.IsDigit(name[0]) && Enum.TryParse(name, true, out key) && key != KeyCode.None)
            Input.SetKey(key, value != 0f);
        else if (name == "Jump" || name == "Attack" || name == "Dodge")
            Input.SetButton(name, value != 0f);
        else
            Input.SetAxis(name, value);
    }

    private static bool Anim(string[] w)
    {
        // at holds the index of the word "tag". "anim OBJ tag T" puts it second to last, and "anim
        // OBJ tag T NEXT" puts it third to last. Otherwise it stays -1 for the parameter form.
        int at = w[w.Length - 2] == "tag" ? w.Length - 2 : w.Length >= 5 && w[w.Length - 3] == "tag" ? w.Length - 3 : -1;
        // The object name takes every word between "anim" and the tag keyword, or between "anim"
        // and the last two words. For "anim Gnome1 Speed 0.5" this gives Gnome1.
        GameObject go = Find(string.Join(" ", w, 1, (at > 0 ? at : w.Length - 2) - 1));
        if (go == null)
            return true;
        Animator anim = go.GetComponentInChildren<Animator>();
        if (anim == null)
        {
            Console.WriteLine("No Animator at or under '" + go.name + "', skipped.");
            return true;
        }
        if (at > 0)
        {
            string next = at == w.Length - 3 ? w[w.Length - 1] : null;
            // A "-" for either state passes null. For "anim Gnome1 tag Attack -" the state is
            // Attack and the next state is null.
            anim.SetState(w[at + 1] == "-" ? null : w[at + 1], next == "-" ? null : next);
            return true;
        }
        string param = w[w.Length - 2], text = w[w.Length - 1];
        object old;
        // true or false sets a bool. A parameter that already holds an int is parsed as an int.
        // Anything else, including a parameter not yet set, becomes a float.
        if (text == "true" || text == "false")
            anim.SetBool(param, text == "true");
        else if (anim.parameters.TryGetValue(param, out old) && old is int)
            anim.SetInteger(param, int.Parse(text, inv));
        else
            anim.SetFloat(param, float.Parse(text, inv));
        return true;
    }

    private static GameObject Find(string name)
    {
        // An empty name prints the not-found message instead of searching.
        GameObject go = name == "" ? null : GameObject.Find(name);
        if (go == null)
            Console.WriteLine("No object '" + name + "' in the scene, skipped.");
        return go;
    }

    // The object's place, then every field of each component, public and private.
    private static void Inspect(GameObject go)
    {
        Transform t = go.transform;
        Console.WriteLine(go.name + " at " + Format(t.position, 0) + " rotation " + Format(t.eulerAngles, 0)
            + (go.tag != "Untagged" ? " tag " + go.tag : "") + (go.layer != 0 ? " layer " + go.layer : ""));
        foreach (Component c in go.GetComponents<Component>())
        {
            // Transform is left out because its place and rotation are printed above.
            if (c is Transform)
                continue;
            List<Type> types = new List<Type>();
            // The loop walks up from the component's own type and stops at Component, Behaviour or
            // MonoBehaviour. Inserting at the front lists the base type's fields first.
            for (Type type = c.GetType(); type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour); type = type.BaseType)
                types.Insert(0, type);
            List<string> fields = new List<string>();
            foreach (Type type in types)
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    fields.Add(Name(f) + "=" + Format(f.GetValue(c), 0));
            bool off = c is Behaviour b && !b.enabled;
            Console.WriteLine("  " + c.GetType().Name + (off ? " (disabled)" : "") + ": " + string.Join(", ", fields));
        }
    }

    private static string Name(FieldInfo f)
    {
        string name = f.Name;
        // A name beginning with "<" is cut to the text before the first ">", so "<abc>xyz" prints
        // as abc.
        return name.StartsWith("<") ? name.Substring(1, name.IndexOf('>') - 1) : name;
    }

    private static string F(float f)
    {
        // Values under 0.005 in size are set to 0 first, so tiny negatives print as 0.00 and not
        // with a minus sign.
        return (Math.Abs(f) < 0.005f ? 0f : f).ToString("0.00", inv);
    }

    private static string Format(object value, int depth)
    {
        // The order of cases matters. Strings and dictionaries are both enumerable, so they must
        // be matched before the general IEnumerable case.
        switch (value)
        {
            case null:
                return "null";
            case UnityEngine.Object o:
                // The value is tested again with ==, so an object that UnityEngine.Object equality
                // reports as null prints null and not a name.
                return o == null ? "null" : o.name;
            case string s:
                return "\"" + s + "\"";
            case bool b:
                return b ? "true" : "false";
            case float f:
                return Math.Abs(f) < 0.0005f ? "0" : f.ToString("0.###", inv);
            case Vector3 v:
                return "(" + F(v.x) + ", " + F(v.y) + ", " + F(v.z) + ")";
            case Vector2 v2:
                return "(" + F(v2.x) + ", " + F(v2.y) + ")";
            case Quaternion q:
                return Format(q.eulerAngles, depth);
            case Color c:
                return string.Format(inv, "rgba({0:0.##}, {1:0.##}, {2:0.##}, {3:0.##})", c.r, c.g, c.b, c.a);
            case IDictionary dict:
                List<string> pairs = new List<string>();
                foreach (DictionaryEntry e in dict)
                    pairs.Add(e.Key + ":" + Format(e.Value, depth + 1));
                return "{" + string.Join(", ", pairs) + "}";
            case IEnumerable list:
                List<string> items = new List<string>();
                foreach (object item in list)
                    items.Add(Format(item, depth + 1));
                return "[" + string.Join(", ", items) + "]";
        }
        Type type = value.GetType();
        // The depth is only a limit on field expansion. For example, the Ambience entries in an
        // array field are expanded at depth 1, while their Color fields still print as rgba
        // because those cases come first.
        if (type.IsPrimitive || type.IsEnum || depth > 1)
            return Convert.ToString(value, inv);
        List<string> fields = new List<string>();
        foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            fields.Add(Name(f) + "=" + Format(f.GetValue(value), depth + 1));
        return type.Name + "{" + string.Join(", ", fields) + "}";
    }
}
