// Stand-in for the Android plugin caller (CallAndroidPlugins) on a plain device: no plugin call
// has thrown.
public static class CallAndroidPlugins
{
    public static bool isException = false;
}
