// Stand-in for the device utility plugin (UtilityPlugin) on a plain device: not rooted, no status
// bar, the mailer opens, the clipboard keeps the text copied.
public static class UtilityPlugin
{
    /// <summary>The text last copied.</summary>
    public static string clipboard = "";

    public static void initialize() { }
    public static bool isRogueDevice() { return false; }
    public static bool StartUpMailer(string address, string subject, string body) { return true; }
    public static void copyClipboard(string text) { clipboard = text; }
    public static int getStatusBaerHeight() { return 0; }
}
