// Stand-in for UnityEngine.PlayerPrefs (Unity engine): values kept in memory and, on Save, in the
// file playerprefs.json in Application.persistentDataPath, read back on first use.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string File { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        /// <summary>Each value as its kind letter (i, f, s) and its text.</summary>
        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null) Load();
                return values;
            }
        }

        /// <summary>Reads the saved file again, dropping unsaved values.</summary>
        public static void Load()
        {
            values = System.IO.File.Exists(File)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(File))
                : new Dictionary<string, string>();
        }
        public static void Save() { System.IO.File.WriteAllText(File, JsonSerializer.Serialize(Values)); }

        static string Get(string key, char kind) { return Values.TryGetValue(key, out var v) && v[0] == kind ? v.Substring(1) : null; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void SetInt(string key, int value) { Values[key] = "i" + value.ToString(CultureInfo.InvariantCulture); }
    }
}
