// Stand-in for UnityEngine.Resources and TextAsset (Unity engine): text assets come from the
// Resources/ folder beside the program (path.txt, .json, .bytes or .csv); a missing text asset is
// null; any other asset that is not there is a blank placeholder, the same one for each path,
// except the paths listed in Resources/absent.txt (the ends of numbered series), which are null.
// A prefab that a job needs the inside of is written as text (path.prefab, see MakeChildren), its
// path matched regardless of case, as Unity's.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text { get { return Encoding.UTF8.GetString(data); } }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".csv" };
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static HashSet<string> absent;
        /// <summary>The Resources folder: beside the program, or RESOURCES_DIR.</summary>
        public static string root = Environment.GetEnvironmentVariable("RESOURCES_DIR") ?? Path.Combine(AppContext.BaseDirectory, "Resources");

        static TextAsset LoadText(string path)
        {
            foreach (var ext in textExtensions)
            {
                var file = Path.Combine(root, path + ext);
                if (File.Exists(file)) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type)
        {
            if (type == typeof(TextAsset)) return LoadText(path);
            if (type == typeof(Object))
            {
                var text = LoadText(path);
                if (text != null) return text;
                // An asset not written is known only by its folder: shaders and physics materials
                // are kept in their own; anything else is taken for a prefab.
                type = path.StartsWith("Shaders/") ? typeof(Shader) : path.StartsWith("PhysicMaterial/") ? typeof(PhysicsMaterial2D) : typeof(GameObject);
            }
            if (absent == null) absent = new HashSet<string>((LoadText("absent")?.text ?? "").Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
            if (absent.Contains(path)) return null;
            var key = path + "|" + type.FullName;
            if (loaded.TryGetValue(key, out var o)) return o;
            string name = Path.GetFileName(path);
            if (type == typeof(GameObject)) { var go = GameObject.NewAsset(name); go.placeholder = true; o = go; MakeChildren(go, path); }
            else if (typeof(Component).IsAssignableFrom(type)) { var go = GameObject.NewAsset(name); go.placeholder = true; o = go.GetComponent(type); }
            else if (!type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null) { o = (Object)Activator.CreateInstance(type); o.name = name; }
            loaded[key] = o;
            return o;
        }
        /// <summary>
        /// A prefab written as text (path.prefab), in the plainest form of a view: each line names a
        /// child path (empty for the root) and, after a colon, a component with serialized fields, e.g.
        /// "Tip : TweenPosition tweenGroupName=slide_in" or "Num/Label : UILabel mText=Rank %CTRL01%" (a value
        /// runs to the next name=); "path !" ends a numbered series of children; "path -": that object starts inactive.
        /// All else stays a placeholder.
        /// </summary>
        static void MakeChildren(GameObject go, string path)
        {
            var file = Path.Combine(root, path + ".prefab");
            if (!File.Exists(file)) file = Directory.EnumerateFiles(root, "*.prefab", SearchOption.AllDirectories).FirstOrDefault(f => string.Equals(f, file, StringComparison.OrdinalIgnoreCase));
            if (file == null) return;
            foreach (var line in File.ReadAllLines(file))
            {
                var parts = line.Split(':', 2);
                var at = parts[0].Trim();
                bool written = at.EndsWith("!");    // "path !": that object holds only the children listed before
                bool off = at.EndsWith("-");        // "path -": that object starts inactive
                if (written || off) at = at.TrimEnd('!', '-').Trim();
                var t = at == "" ? go.transform : go.transform.Find(at);
                if (written) t.gameObject.placeholder = false;
                if (off) t.gameObject.SetActiveRaw(false);
                var words = parts.Length < 2 ? new string[0] : parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                Type type = null;
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies()) type = type ?? a.GetType(words[0]) ?? a.GetType("UnityEngine." + words[0]);
                var c = t.gameObject.AddComponent(type);
                for (int i = 1; i < words.Length; i++)
                {
                    var kv = words[i].Split('=', 2);
                    while (i + 1 < words.Length && !words[i + 1].Contains('=')) kv[1] += " " + words[++i];   // a text with spaces runs to the next name=
                    SetMember(go, c, kv[0], kv[1]);
                }
            }
        }
        /// <summary>A serialized field of c, or a setting the stand-in keeps as a property (tag,
        /// isTrigger, localPosition as "x,y,z"); "@path" is the child at path (from the prefab's root)
        /// or its component of the member's type.</summary>
        static void SetMember(GameObject root, Component c, string name, string value)
        {
            var p = c.GetType().GetProperty(name);
            if (!value.StartsWith("@")) { if (p != null) p.SetValue(c, Serialized.Convert(value, p.PropertyType)); else Serialized.Set(c, name, value); return; }
            Type type = p?.PropertyType;
            for (var t = c.GetType(); type == null && t != null; t = t.BaseType) type = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly)?.FieldType;
            var o = root.transform.Find(value.Substring(1)).gameObject;
            object v = type == typeof(GameObject) ? (object)o : o.GetComponent(type);
            if (p != null) p.SetValue(c, v); else Serialized.Set(c, name, v);
        }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    public class AsyncOperation : YieldInstruction
    {
    }
}
