// Stand-in for the device's dialogs: prints each. An alert stays showing until AnswerAlertDialog.
using System;

public static class DeviceUtils
{
    static bool alertShowing;
    static bool okOnly;
    static bool alertResult;

    public static void ShowOKAlertDialog(string title, string msg)
    {
        ShowAlert("[OK]", title, msg, true);
    }

    public static void ShowYesNoAlertDialog(string title, string msg)
    {
        ShowAlert("[Yes/No]", title, msg, false);
    }

    static void ShowAlert(string buttons, string title, string msg, bool ok)
    {
        Console.WriteLine("Dialog " + buttons + " " + title + ": " + msg);
        alertShowing = true;
        okOnly = ok;
    }

    public static bool IsAlertDialogShowing() { return alertShowing; }

    // OK counts as yes.
    public static bool GetAlertDialogResult() { return alertResult; }

    // The player answers the alert that is showing.
    public static void AnswerAlertDialog(bool yes)
    {
        if (!alertShowing)
            return;
        alertShowing = false;
        alertResult = yes || okOnly;
        Console.WriteLine("Dialog answered " + (alertResult ? "yes" : "no"));
    }

    public static void ShowBusyDialog(string title, string msg) { Console.WriteLine("Busy " + title + ": " + msg); }

    public static void HideBusyDialog() { Console.WriteLine("Busy dialog hidden"); }
}
