// Stand-in for UnityEngine.Application and RuntimePlatform (Unity engine): the frame rate goes to
// the PlayerLoop; persistentDataPath is the folder in DATA_DIR (default a folder under the temp
// folder); OpenURL and Quit are kept for the console and tests to read.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static string dataDir;
        /// <summary>The last URL given to OpenURL (nothing is opened).</summary>
        public static string lastOpenedURL;
        /// <summary>Set by Quit; the console ends when it sees it.</summary>
        public static bool quitRequested;

        public static int targetFrameRate { get { return PlayerLoop.targetFrameRate; } set { PlayerLoop.targetFrameRate = value; } }
        public static bool isEditor { get { return false; } }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string persistentDataPath
        {
            get
            {
                if (dataDir == null)
                {
                    dataDir = Environment.GetEnvironmentVariable("DATA_DIR");
                    if (string.IsNullOrEmpty(dataDir)) dataDir = Path.Combine(Path.GetTempPath(), "game-data");
                    Directory.CreateDirectory(dataDir);
                }
                return dataDir;
            }
        }
        public static void OpenURL(string url) { lastOpenedURL = url; }
        public static void Quit() { quitRequested = true; }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
}
