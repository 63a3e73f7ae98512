// Stand-in for the ad tracking plugin (ArtWrapper): conversions and LTV events go nowhere.
using System.Collections.Generic;

public static class ArtWrapper
{
    public static void sendConversionWithStartPage(string startPage) { }
    public static void sendLtv(int id, string arg1 = null, string arg2 = null, Dictionary<string, string> extra = null) { }
}
