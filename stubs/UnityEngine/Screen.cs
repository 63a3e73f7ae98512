// Stand-in for UnityEngine.Screen and SystemInfo (Unity engine): a fixed phone screen of
// 640 x 960 pixels (the game's 2:3 base) and a named headless device.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; } = 640;
        public static int height { get; private set; } = 960;
        public static bool fullScreen { get; set; } = true;
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Headless"; } }
    }
}
