/*
 * Wraps the Google Mobile Ads banner and interstitial behind static calls that share one set of
 * static fields. Init marks the wrapper initialized and requests a bottom banner. Both the
 * banner's load and failure handlers then request an interstitial, so interstitial loading starts
 * from the first banner callback. An interstitial moves from NONE to REQUESTED when loading
 * starts, to SHOWN when ShowInterstitial displays it, and back to NONE when it closes or fails,
 * which also notifies PlayerSession so its cooldown restarts. After a close, the next interstitial
 * is requested unless Shutdown has run.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;

public class Admob
{
    /// <summary>
    /// REQUESTED only means LoadAd was called; the ad may still be loading, which is why
    /// ShowInterstitial also checks IsLoaded.
    /// </summary>
    private enum InterstitialState
    {
        NONE = 0,
        REQUESTED,
        SHOWN
    }

    private const string TopBannerId_Android = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";
    private const string InterstitialId_Android = "ca-app-pub-XXXXXXXXXXXXXXXX/YYYYYYYYYY";

    private static BannerView bannerView;
    private static InterstitialAd interstitial;

    /// <summary>
    /// Added to every banner and interstitial request built below.
    /// </summary>
    private static readonly string[] testDeviceIds = new string[]
    {
        "TEST_DEVICE_ID_1",
        "TEST_DEVICE_ID_2"
    };

    private static InterstitialState intState = InterstitialState.NONE;
    /// <summary>
    /// Tracks only what the game last asked for through ShowBannerAd and HideBannerAd, not whether
    /// an ad has actually loaded.
    /// </summary>
    private static bool displayingAd = false;
    /// <summary>
    /// Set by Shutdown to block ShowInterstitial and the automatic reload after a close; nothing in
    /// this class clears it again.
    /// </summary>
    private static bool shuttingDown = false;

    public static bool initialized { get; private set; }

    public static void Init()
    {
        Debug.Log("Admob.Init()");
        initialized = true;
        RequestAdmobBanner();
    }

    public static bool IsEnabled()
    {
        return initialized;
    }

    /// <summary>
    /// Destroys both ad objects and nulls them, so a later request creates fresh ones.
    /// </summary>
    public static void Shutdown()
    {
        shuttingDown = true;
        displayingAd = false;
        initialized = false;

        if (bannerView != null) {
            bannerView.Destroy();
            bannerView = null;
        }

        if (interstitial != null) {
            interstitial.Destroy();
            interstitial = null;
        }
    }

    /// <summary>
    /// The banner object is created once and reused, so the event handlers are attached only once,
    /// but each call issues a new load.
    /// </summary>
    public static void RequestAdmobBanner()
    {
        Debug.Log("Admob.RequestAdmobBanner()");
        string adUnitId = TopBannerId_Android;

        // Create a 320x50 banner at the bottom of the screen.
        if (bannerView == null)
        {
            bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Bottom);

            // Register for ad events.
            bannerView.AdFailedToLoad += HandleBannerAdFailedToLoad;
            bannerView.AdLoaded += HandleBannerAdLoaded;
        }

        // Create an empty ad request.
        AdRequest.Builder request = new AdRequest.Builder();

        // Add Test Devices
        foreach (string testDeviceId in testDeviceIds) {
            request.AddTestDevice(testDeviceId);
        }

        // Load the banner with the request.
        AdRequest admobRequest = request.Build();
        bannerView.LoadAd(admobRequest);

        // The banner still loads when another network owns the banner slot; it is only hidden, and
        // its load callbacks still start the interstitial.
        if (PlayerSession.config.banner != AdNetwork.Admob)
        {
            bannerView.Hide();
        }
    }

    /// <summary>
    /// Failure and success both lead to an interstitial request; RequestInterstitial returns early
    /// when one already exists, so repeated banner callbacks do not stack requests.
    /// </summary>
    private static void HandleBannerAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        Debug.Log("HandleBannerAdFailedToLoad event received with message: " + e.Message);
        RequestInterstitial();
    }

    private static void HandleBannerAdLoaded(object sender, EventArgs args)
    {
        Debug.Log("HandleBannerAdLoaded event received.");
        RequestInterstitial();
    }

    /// <summary>
    /// Clears displayingAd even before initialization, while the Hide call needs an initialized
    /// wrapper and an existing banner.
    /// </summary>
    public static void HideBannerAd()
    {
        displayingAd = false;
        if (initialized && bannerView != null)
            bannerView.Hide();
    }

    public static void ShowBannerAd()
    {
        if (initialized && bannerView != null)
        {
            displayingAd = true;
            bannerView.Show();
        }
    }

    public static bool IsBannerActive()
    {
        return displayingAd;
    }

    /// <summary>
    /// Only one interstitial object exists at a time; a pending or shown ad blocks new requests
    /// until DestroyInterstitialAd clears it.
    /// </summary>
    public static void RequestInterstitial()
    {
        if (interstitial != null)
            return;

        string adUnitId = InterstitialId_Android;

        // Create an interstitial.
        interstitial = new InterstitialAd(adUnitId);

        // Register for ad events.
        interstitial.AdClosed += HandleAdClosed;
        interstitial.AdFailedToLoad += HandleAdFailedToLoad;

        // Create an empty ad request.
        AdRequest.Builder request = new AdRequest.Builder();

        // Add Test Devices
        foreach (string testDeviceId in testDeviceIds) {
            request.AddTestDevice(testDeviceId);
        }

        // Load the interstitial with the request.
        AdRequest admobRequest = request.Build();
        interstitial.LoadAd(admobRequest);

        intState = InterstitialState.REQUESTED;
    }

    /// <summary>
    /// Returns true only when an ad is actually displayed. A loaded ad is shown, an ad still
    /// loading is left to finish, and an already shown ad is ignored; in those last two cases the
    /// result is false. When no ad exists, a request is started instead, so a later call can
    /// succeed.
    /// </summary>
    public static bool ShowInterstitial()
    {
        bool showing = false;
        if (initialized && (!shuttingDown)) {
            if (interstitial != null) {
                if (intState == InterstitialState.REQUESTED) {
                    if (interstitial.IsLoaded()) {
                        intState = InterstitialState.SHOWN;
                        interstitial.Show();
                        PlayerSession.OnShowInterstitial();
                        showing = true;
                    }
                }
            } else {
                RequestInterstitial();
            }
        }
        return showing;
    }

    /// <summary>
    /// A failed load is dropped without retrying; the next ShowInterstitial call starts a new
    /// request.
    /// </summary>
    private static void HandleAdFailedToLoad (object sender, AdFailedToLoadEventArgs e)
    {
        DestroyInterstitialAd(false);
    }

    private static void HandleAdClosed (object sender, EventArgs e)
    {
        DestroyInterstitialAd(true);
    }

    /// <summary>
    /// OnClosedInterstitial runs on load failures too, so PlayerSession's cooldown restarts even
    /// when nothing was displayed.
    /// </summary>
    private static void DestroyInterstitialAd(bool loadNext)
    {
        interstitial.Destroy();
        interstitial = null;
        intState = InterstitialState.NONE;

        PlayerSession.OnClosedInterstitial();

        if (loadNext && !shuttingDown) {
            RequestInterstitial();
        }
    }

    public static bool IsInterstitialActive()
    {
        return intState == InterstitialState.SHOWN;
    }
}
