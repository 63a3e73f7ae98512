// Stand-in for the phone's touch screen: reads commands, one a line, and runs the player loop.
//   tap PATH      touches the object at the hierarchy path PATH (NGUI's OnPress and OnClick
//                 through UICamera, and the mouse button down and up for Input); Name#N in a
//                 path is the N-th active child of that name
//   touch X Y     presses the screen at pixel X, Y (from the bottom left; 640 x 960) for a frame and
//                 lets go, as Input sees it: for a screen area that no object covers
//   key NAME      presses the phone's key NAME (a KeyCode name: Escape for back, Menu) for a frame
//                 and lets go for a frame, as Input sees it
//   wait SECONDS  runs the game that many seconds of game time
//   drag PATH DX DY  swipes the touch on the object at PATH by DX, DY screen pixels (y up)
//   type PATH TEXT  types TEXT into the input field (UIInput) at PATH, as the phone's keyboard
//   slide PATH VALUE  drags the slider (UISlider) at PATH to VALUE (0 to 1)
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
            case "touch":
                var xy = arg.Split(' ');
                float x, y;
                if (xy.Length != 2 || !float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) || !float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)) { output.WriteLine("touch: X Y?"); break; }
                UnityEngine.Input.SetMousePosition(new Vector3(x, y, 0f));
                UnityEngine.Input.SetMouseButton(0, true);
                PlayerLoop.Step();
                UnityEngine.Input.SetMouseButton(0, false);
                PlayerLoop.Step();
                break;
            case "key":
                KeyCode key;
                if (!Enum.TryParse(arg, out key)) { output.WriteLine("key: no key " + arg); break; }
                UnityEngine.Input.SetKey(key, true);
                PlayerLoop.Step();
                UnityEngine.Input.SetKey(key, false);
                PlayerLoop.Step();
                break;
            case "drag":
                var d = arg.Split(' ');
                var dragged = d.Length < 3 ? null : Find(string.Join(" ", d, 0, d.Length - 2));
                if (dragged == null) { output.WriteLine("drag: no active object at " + arg); break; }
                UICamera.Drag(dragged, new Vector2(float.Parse(d[d.Length - 2], CultureInfo.InvariantCulture), float.Parse(d[d.Length - 1], CultureInfo.InvariantCulture)));
                PlayerLoop.Step();
                break;
            case "type":
                int cut = arg.LastIndexOf(' ');
                var field = cut < 0 ? null : Find(arg.Substring(0, cut));
                if (field == null || field.GetComponent<UIInput>() == null) output.WriteLine("type: no input field at " + arg);
                else field.GetComponent<UIInput>().value = arg.Substring(cut + 1);
                break;
            case "slide":
                int at2 = arg.LastIndexOf(' ');
                float to;
                var bar = at2 < 0 ? null : Find(arg.Substring(0, at2));
                if (bar == null || bar.GetComponent<UISlider>() == null || !float.TryParse(arg.Substring(at2 + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out to)) output.WriteLine("slide: no slider at " + arg);
                else { bar.GetComponent<UISlider>().value = to; bar.GetComponent<UISlider>().onDragFinished?.Invoke(); }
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
        // The camera that shows it: NGUI's for an object under the UI root, else the main camera.
        var ui = go.transform.root.GetComponentInChildren<UICamera>();
        var cam = ui != null ? ui.GetComponent<Camera>() : Camera.main;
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

    /// <summary>The active object at a path of names from a root, split by '/'; "name#2" is the second active child of that name.</summary>
    public static GameObject Find(string path)
    {
        var parts = path.Trim('/').Split('/');
        foreach (var root in Roots())
        {
            if (root.name != parts[0]) continue;
            var t = root.transform;
            for (int i = 1; i < parts.Length && t != null; i++)
            {
                Transform next = null;
                string name = parts[i]; int nth = 1, hash = name.LastIndexOf('#');   // Name#N: the N-th of that name
                if (hash > 0 && int.TryParse(name.Substring(hash + 1), out nth)) name = name.Substring(0, hash); else nth = 1;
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
        var label = (UILabel)t.GetComponent("UILabel");     // by name: looking makes no label on a placeholder, as GetComponent<T> would
        output.WriteLine(new string(' ', depth * 2) + t.name + (label != null && !string.IsNullOrEmpty(label.text) ? "  \"" + label.text.Replace("\n", "\\n") + "\"" : ""));
        foreach (Transform c in t) Print(c, depth + 1);
    }
}
