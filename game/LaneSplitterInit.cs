/// <summary>
/// Holds the game's fixed version string and its prefix, each returned unchanged by its getter.
/// </summary>
public static class LaneSplitterInit
{
    const string VERSION = "1.0";
    const string VERSION_PREFIX = "LS";

    public static string GetVersion()
    {
        return VERSION;
    }

    public static string GetVersionPrefix()
    {
        return VERSION_PREFIX;
    }
}
