// Stand-in for the phone's touch screen: reads commands, one a line, and runs the player loop.
//   tap PATH      touches the object at the hierarchy path PATH (name#2: the second of that
//                 name): NGUI's OnPress and OnClick through UICamera, and the mouse button down
//                 and up for Input
//   wait SECONDS  runs the game that many seconds of game time
//   tree [PATH]   prints the active hierarchy, under PATH if given, with each label's text
//   quit          ends (so does the end of the input)
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public class GameConsole
{
    readonly TextWriter output;

    public GameConsole(TextWriter output) { this.output = output; }

    /// <summary>Runs each command of input until quit or its end.</summary>
    public void Run(TextReader input)
    {
        string line;
        while ((line = input.ReadLine()) != null)
            if (!Execute(line)) break;
    }

    /// <summary>Runs one command; false for quit.</summary>
    public bool Execute(string line)
    {
        line = line.Trim();
        int sp = line.IndexOf(' ');
        string cmd = sp < 0 ? line : line.Substring(0, sp);
        string arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
        switch (cmd)
        {
            case "": case "#": break;
            case "quit": return false;
            case "wait":
                float seconds;
                if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) output.WriteLine("wait: seconds?");
                else PlayerLoop.Run(seconds);
                break;
            case "tap":
                var go = Find(arg);
                if (go == null) { output.WriteLine("tap: no active object at " + arg); break; }
                Tap(go);
                break;
            case "tree":
                if (arg == "") { foreach (var root in Roots()) Print(root.transform, 0); break; }
                var at = Find(arg);
                if (at == null) output.WriteLine("tree: no active object at " + arg);
                else Print(at.transform, 0);
                break;
            default:
                if (!cmd.StartsWith("#")) output.WriteLine("unknown command: " + cmd);
                break;
        }
        return true;
    }

    /// <summary>A finger's touch: down for a frame, then up, as NGUI and Input see it.</summary>
    public static void Tap(GameObject go)
    {
        var cam = Camera.main;
        UnityEngine.Input.SetMousePosition(cam != null ? cam.WorldToScreenPoint(go.transform.position) : Vector3.zero);
        UnityEngine.Input.SetMouseButton(0, true);
        UICamera.Press(go, true);
        PlayerLoop.Step();
        UnityEngine.Input.SetMouseButton(0, false);
        UICamera.Press(go, false);
        PlayerLoop.Step();
    }

    static GameObject[] Roots()
    {
        var roots = Array.FindAll(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.parent == null);
        return Array.ConvertAll(roots, t => t.gameObject);
    }

    /// <summary>The active object at a path of names from a root, split by '/'.</summary>
    public static GameObject Find(string path)
    {
        var parts = path.Trim('/').Split('/');
        foreach (var root in Roots())
        {
            if (root.name != parts[0]) continue;
            var t = root.transform;
            for (int i = 1; i < parts.Length && t != null; i++)
            {
                // "name#2" is the second active child of that name.
                var name = parts[i]; int nth = 1, hash = name.LastIndexOf('#');
                if (hash > 0 && int.TryParse(name.Substring(hash + 1), out nth)) name = name.Substring(0, hash); else nth = 1;
                Transform next = null;
                foreach (Transform c in t) if (c.name == name && c.gameObject.activeInHierarchy && --nth == 0) { next = c; break; }
                t = next;
            }
            if (t != null) return t.gameObject;
        }
        return null;
    }

    void Print(Transform t, int depth)
    {
        if (!t.gameObject.activeInHierarchy) return;
        var label = t.GetComponent<UILabel>();
        output.WriteLine(new string(' ', depth * 2) + t.name + (label != null && !string.IsNullOrEmpty(label.text) ? "  \"" + label.text.Replace("\n", "\\n") + "\"" : ""));
        foreach (Transform c in t) Print(c, depth + 1);
    }
}
