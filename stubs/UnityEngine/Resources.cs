// Stand-in for UnityEngine.Resources and TextAsset (Unity engine): text assets come from the
// Resources/ folder beside the program (path.txt, .json, .bytes or .csv); a missing text asset is
// null; any other asset that is not there is a blank placeholder, the same one for each path.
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
            // The numbered unit atlases are read until one is missing: only the first is there.
            if (path.StartsWith("_Outside/AssetBundle/Atras/Monster_mini_") && !path.EndsWith("_01")) return null;
            var key = path + "|" + type.FullName;
            if (loaded.TryGetValue(key, out var o)) return o;
            string name = Path.GetFileName(path);
            if (type == typeof(GameObject)) { var go = GameObject.NewAsset(name); go.placeholder = true; o = go; Layout(go, path); }
            else if (typeof(Component).IsAssignableFrom(type)) { var go = GameObject.NewAsset(name); go.placeholder = true; o = go.GetComponent(type); }
            else if (!type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null) { o = (Object)Activator.CreateInstance(type); o.name = name; }
            loaded[key] = o;
            return o;
        }
        /// <summary>What code finds by going through it (not by name) is written in path.prefab: a
        /// child path a line, in order ("." the prefab itself), made as a placeholder; after "|" a
        /// component of that object with its serialized fields, e.g. ". | TweenAlpha tweenGroupName=in".</summary>
        static void Layout(GameObject go, string path)
        {
            var file = Path.Combine(root, path + ".prefab");
            if (!File.Exists(file)) return;
            foreach (var line in File.ReadAllLines(file))
            {
                var parts = line.Split('|');
                if (parts[0].Trim() == "") continue;
                var t = parts[0].Trim() == "." ? go.transform : go.transform.Find(parts[0].Trim());
                if (parts.Length < 2) continue;
                var words = parts[1].Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                var c = t.gameObject.AddComponent(words[0]);
                for (int i = 1; i < words.Length; i++) { var kv = words[i].Split('='); Serialized.Set(c, kv[0], kv[1]); }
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
