using UnityEngine;

// There is no billing here: nothing is bought, so ads stay enabled. Only a test may turn them off.
public static class AppStore
{
    internal static bool adsBoughtOff = false;

    public static void StoreLocalItem(string name, int amount)
    {
        PlayerPrefs.SetInt(name, PlayerPrefs.GetInt(name) + amount);
    }

    public static bool AdsAreEnabled()
    {
        return !adsBoughtOff;
    }
}
