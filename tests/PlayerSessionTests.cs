/*
 * Drives the session object through the Scene base class. Each test points the HTTP proxy at a
 * local game server, or at an unreachable loopback port to force failures, creates the session,
 * runs engine frames or backgrounds the app, and then checks printed output, the static config and
 * trial values, and PlayerPrefs. A session start fetches startsession.php, saves config and trial
 * as JSON in prefs beside hash check values, and holds any server alert for ShowPendingAlert.
 * Coupons go through DoRedeemCoupon and redeem.php.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using UnityEngine;
using Xunit;

public class PlayerSessionTests : Scene
{
    /// <summary>
    /// Mask that the tests XOR with a saved string's GetHashCode to get the check value expected
    /// beside it: SVRH for SVRV and SVRTH for SVRT.
    /// </summary>
    const int SCH_MAGIC = 234212237;

    /// <summary>
    /// Counts the printed server GET lines for one page; only the start of each line is matched, so
    /// requests carrying a query string still count.
    /// </summary>
    int Requests(string page)
    {
        return output.ToString().Split('\n').Count(l => l.StartsWith("Server: GET https://www.game-backend.example/LaneSplitter/" + page));
    }

    // A server whose startsession.php answers the given text.
    static void StartServerAnswering(string startSession)
    {
        // Each call uses a fresh temp folder, so a second call in the same test serves its own
        // answer without touching the first.
        string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "startsession.json"), startSession);
        StartServer(folder);
    }

    [Fact]
    public void StartsSessionAndSavesConfigAndTrial()
    {
        StartServer();
        // The session is created only after the proxy is set, and two frames run before anything
        // is checked.
        Session();
        Engine.Frame(Frame60);
        Engine.Frame(Frame60);

        // The request carries the URL-escaped device id, ver=1.0 and pre=LS; the trailing space
        // makes the match end right after pre=LS.
        Assert.Contains("Server: GET https://www.game-backend.example/LaneSplitter/startsession.php?userId=" + Uri.EscapeDataString(SystemInfo.deviceUniqueIdentifier) + "&ver=1.0&pre=LS ", output.ToString());
        Assert.Equal(30f, PlayerSession.config.interstitialCooldown);
        Assert.Equal(new[] { AdNetwork.Admob, AdNetwork.Tapjoy, AdNetwork.None }, PlayerSession.config.competingAdCycle);
        Assert.Equal(5, PlayerSession.trial.maxPlays);
        Assert.True(PlayerSession.hasPendingAlert);
        string configJson = PlayerPrefs.GetString("SVRV");
        Assert.Equal(JSON.ToJSONString(PlayerSession.config), configJson);
        // A mismatch between the saved JSON and this check value makes the saved value be ignored
        // at load, as SavedValuesWithWrongCheckValueAreIgnored shows.
        Assert.Equal(configJson.GetHashCode() ^ SCH_MAGIC, PlayerPrefs.GetInt("SVRH"));
        Assert.Equal(PlayerPrefs.GetString("SVRT").GetHashCode() ^ SCH_MAGIC, PlayerPrefs.GetInt("SVRTH"));
    }

    [Fact]
    public void InvalidJsonOrUnreachableServerLeavesConfig()
    {
        StartServerAnswering("{ not json");
        Session();
        Engine.Frame(Frame60);
        Engine.Frame(Frame60);
        Assert.Contains("Invalid JSON", output.ToString());

        // Port 1 on loopback has no proxy behind it, so the next request fails to connect.
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1");
        // 1801 s in the background is just over thirty minutes, long enough to start a new session
        // and send a new request.
        Engine.Background(1801f);
        Engine.Frame(Frame60);
        Assert.Contains("server error getting vars", output.ToString());
        // Neither failure changes the config: the cooldown keeps the fresh default of 60, and
        // nothing is saved under SVRV.
        Assert.Equal(60f, PlayerSession.config.interstitialCooldown);
        Assert.Equal(string.Empty, PlayerPrefs.GetString("SVRV"));
    }

    [Fact]
    public void LaunchLoadsSavedConfigFromPrefsFile()
    {
        StartServer();
        Session();
        Engine.Frame(Frame60);
        Engine.Frame(Frame60);
        Engine.Quit();

        // A new launch reads the prefs file afresh.
        string copy = PlayerPrefs.path + ".copy";
        File.Copy(PlayerPrefs.path, copy);
        PlayerPrefs.path = copy;
        // Config and trial are reset to defaults before the new session, so the asserted 30 and
        // WitchBike can only come from the copied prefs file.
        PlayerSession.config = new PlayerSession.ServerConfig();
        PlayerSession.trial = new PlayerSession.TrialConfig();
        // No frame runs here, so no server answer can be applied; the values come from the load
        // done when the session is created.
        Session();
        Assert.Equal(30f, PlayerSession.config.interstitialCooldown);
        Assert.Equal("WitchBike", PlayerSession.trial.prefab);
    }

    [Fact]
    public void SavedValuesWithWrongCheckValueAreIgnored()
    {
        PlayerPrefs.SetString("SVRV", "{\"interstitialCooldown\":5}");
        // This check value lacks the SCH_MAGIC mask, and SVRTH below is set to 1, so neither check
        // value matches and both saved values are ignored.
        PlayerPrefs.SetInt("SVRH", "{\"interstitialCooldown\":5}".GetHashCode());
        PlayerPrefs.SetString("SVRT", "{\"maxPlays\":9}");
        PlayerPrefs.SetInt("SVRTH", 1);
        Session();
        // Both keep their defaults: cooldown 60 and maxPlays 3.
        Assert.Equal(60f, PlayerSession.config.interstitialCooldown);
        Assert.Equal(3, PlayerSession.trial.maxPlays);
    }

    [Fact]
    public void ResumedAfterThirtyMinutesStartsNewSession()
    {
        StartServer();
        Session();
        Engine.Frame(Frame60);
        Engine.Background(600f);
        Engine.Frame(Frame60);
        Assert.Equal(1, Requests("startsession.php"));
        // 1300 s alone is under thirty minutes, but 600 + 1300 = 1900 s is over, so the earlier
        // background spell also counts.
        Engine.Background(1300f);
        Engine.Frame(Frame60);
        Assert.Equal(2, Requests("startsession.php"));
    }

    [Fact]
    public void PendingAlertAcceptedOpensUrl()
    {
        StartServer();
        var session = Session();
        Engine.Frame(Frame60);
        Engine.Frame(Frame60);
        // ShowPendingAlert is a coroutine, so it has to be started on the session object; one
        // frame runs it up to the dialog.
        session.StartCoroutine(PlayerSession.ShowPendingAlert());
        Engine.Frame(Frame60);
        Assert.True(DeviceUtils.IsAlertDialogShowing());
        // Answering yes opens the alert's URL and clears the pending alert.
        DeviceUtils.AnswerAlertDialog(true);
        Engine.Frame(Frame60);
        Assert.Contains("Dialog [Yes/No] New version: A new version is out. Update now?", output.ToString());
        Assert.Contains("OpenURL http://www.game-backend.example/update", output.ToString());
        Assert.False(PlayerSession.hasPendingAlert);
    }

    [Fact]
    public void ForcedAlertIsOkDialogAndDeclinedOpensNothing()
    {
        StartServerAnswering("{\"alert\":{\"title\":\"Update\",\"msg\":\"Required\",\"url\":\"http://u\",\"force\":true}}");
        var session = Session();
        Engine.Frame(Frame60);
        Engine.Frame(Frame60);
        session.StartCoroutine(PlayerSession.ShowPendingAlert());
        // The answer is set before the frame that shows the dialog; a forced alert shows only an
        // OK button and opens its URL even though the answer is no.
        DeviceUtils.AnswerAlertDialog(false);
        Engine.Frame(Frame60);
        Assert.Contains("Dialog [OK] Update: Required", output.ToString());
        Assert.Contains("OpenURL http://u", output.ToString());

        StartServerAnswering("{\"alert\":{\"title\":\"News\",\"msg\":\"Look\",\"url\":\"http://n\"}}");
        // The second answer comes from a new session, started by a background spell of more than
        // thirty minutes.
        Engine.Background(1801f);
        Engine.Frame(Frame60);
        session.StartCoroutine(PlayerSession.ShowPendingAlert());
        DeviceUtils.AnswerAlertDialog(false);
        Engine.Frame(Frame60);
        // An alert without force that is declined opens no URL.
        Assert.DoesNotContain("OpenURL http://n", output.ToString());
    }

    [Fact]
    public void CouponAddsCoins()
    {
        StartServer();
        var session = Session();
        PlayerPrefs.SetInt("TotalCoins", 20);
        session.StartCoroutine(PlayerSession.DoRedeemCoupon("FREECOINS500"));
        Engine.Frame(Frame60);
        // 20 coins already held plus 500 from the coupon gives 520.
        Assert.Equal(520, PlayerPrefs.GetInt("TotalCoins"));
        Assert.Equal(1, Requests("redeem.php"));
        Assert.Contains("Busy Redeem Coupon: Please Wait...", output.ToString());
        Assert.Contains("Dialog [OK] Gift Received: You received 500 coins!", output.ToString());
    }

    [Fact]
    public void CouponErrorsAndAccountReset()
    {
        StartServer();
        var session = Session();
        PlayerPrefs.SetInt("TotalCoins", 20);
        session.StartCoroutine(PlayerSession.DoRedeemCoupon("SHORT"));
        Assert.Equal(0, Requests("redeem.php"));

        session.StartCoroutine(PlayerSession.DoRedeemCoupon("NOSUCHCOUPON"));
        Engine.Frame(Frame60);
        Assert.Contains("Dialog [OK] Redeem Coupon: Unknown coupon", output.ToString());

        // A failed connection is shown as a WWW Error dialog and leaves the 20 coins as they were.
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1");
        session.StartCoroutine(PlayerSession.DoRedeemCoupon("FREECOINS500"));
        Engine.Frame(Frame60);
        Assert.Contains("Dialog [OK] Redeem Coupon: WWW Error: ", output.ToString());
        Assert.Equal(20, PlayerPrefs.GetInt("TotalCoins"));

        // Restarting the server points the proxy back at a reachable server before the reset
        // coupon is tried.
        StartServer();
        session.StartCoroutine(PlayerSession.DoRedeemCoupon("RESETACCOUNT"));
        Engine.Frame(Frame60);
        Assert.Equal(0, PlayerPrefs.GetInt("TotalCoins"));
        Assert.Contains("Dialog [OK] Reset Account", output.ToString());
    }
}
