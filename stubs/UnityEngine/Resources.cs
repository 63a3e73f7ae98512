// Stand-in for UnityEngine.Resources and TextAsset (Unity engine): text assets come from the
// Resources/ folder beside the program (path.txt, .json, .bytes or .csv); a missing text asset is
// null; any other asset that is not there is a blank placeholder, the same one for each path,
// except the paths listed in Resources/absent.txt (the ends of numbered series), which are null;
// Resources/prefab_children.txt (lines "path|child,child/grandchild,...") names the children that
// a placeholder prefab's code walks by index or name without looking them up, and the serialized
// values its code needs set ("child/path:Component.field=value").
using System;
using System.Collections.Generic;
using System.IO;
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
        public byte[] bytes { get { return data; } }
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
                type = typeof(GameObject);
            }
            if (absent == null) absent = new HashSet<string>((LoadText("absent")?.text ?? "").Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
            if (absent.Contains(path)) return null;
            var key = path + "|" + type.FullName;
            if (loaded.TryGetValue(key, out var o)) return o;
            string name = Path.GetFileName(path);
            if (type == typeof(GameObject)) { var go = GameObject.NewAsset(name); go.placeholder = true; o = go; AddChildren(go, path); }
            else if (typeof(Component).IsAssignableFrom(type)) { var go = GameObject.NewAsset(name); go.placeholder = true; o = go.GetComponent(type); }
            else if (!type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null) { o = (Object)Activator.CreateInstance(type); o.name = name; }
            loaded[key] = o;
            return o;
        }
        static void AddChildren(GameObject go, string path)
        {
            foreach (var line in (LoadText("prefab_children")?.text ?? "").Split('\n', StringSplitOptions.TrimEntries))
                if (line.StartsWith(path + "|"))
                    foreach (var child in line.Substring(path.Length + 1).Split(','))
                    {
                        int colon = child.IndexOf(':'), dot = child.IndexOf('.', colon + 1), eq = child.IndexOf('=', dot + 1);
                        var t = go.transform.Find(colon < 0 ? child : child.Substring(0, colon));
                        if (colon < 0) continue;
                        string typeName = child.Substring(colon + 1, dot - colon - 1);
                        Type type = null;
                        foreach (var a in AppDomain.CurrentDomain.GetAssemblies()) type ??= a.GetType(typeName);
                        Serialized.Set(t.gameObject.GetComponent(type), child.Substring(dot + 1, eq - dot - 1), child.Substring(eq + 1));
                    }
        }
        public static Object[] LoadAll(string path) { return new Object[0]; }
        public static T[] LoadAll<T>(string path) where T : Object { return new T[0]; }
        public static Object[] LoadAll(string path, Type type) { return new Object[0]; }
        public static void UnloadAsset(Object asset) { }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
    }
}
