// Stand-ins for the Kiip and Tapjoy ad services: they print what they would show. Tapjoy is initialized.
using System;

public static class Kiip
{
    public static void saveMoment(string momentId) { Console.WriteLine("Kiip moment " + momentId); }

    public static void saveMoment(string momentId, double value) { Console.WriteLine("Kiip moment " + momentId + " " + value); }
}

public static class TapjoyLaneSplitter
{
    public static bool initialized { get { return true; } }

    public static void ShowOfferWall() { Console.WriteLine("Tapjoy offer wall"); }

    public static void CachePlacement(string placement) { Console.WriteLine("Tapjoy caches " + placement); }

    public static void ShowPlacement(string placement, float delay) { Console.WriteLine("Tapjoy shows " + placement); }
}
