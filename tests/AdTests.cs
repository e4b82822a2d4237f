/*
 * Checks how PlayerSession loads, shows and withholds ads, judging only by the lines the stubs
 * print. Each test starts a session, drives engine time with Engine.Frame, raises monetize events
 * and counts matching lines in output. Static switches pick each case: AdRequest.noFill,
 * AppStore.adsBoughtOff, PlayerSession.config and an open alert.
 */
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

public class AdTests : Scene
{
    /// <summary>
    /// Counts only lines equal to the whole text given. A line that merely contains it is not
    /// counted.
    /// </summary>
    int Count(string line)
    {
        return output.ToString().Split('\n').Count(l => l == line);
    }

    [Fact]
    public void GameOverShowsAdmobInterstitialUntilClosedAndCooldownPasses()
    {
        Session();
        // 61 seconds pass before any event. The later 59 s and 2 s steps place the expected gap
        // after a close between 59 and 61 seconds.
        Engine.Frame(61f);
        PlayerSession.MonetizeEvent(MonetizeEventType.GameOver);
        Engine.Frame(Frame60);
        Assert.Equal(1, Count("Admob interstitial shown"));
        Assert.True(PlayerSession.showingInterstitial);

        // A second GameOver while the first interstitial is open must not show another.
        PlayerSession.MonetizeEvent(MonetizeEventType.GameOver);
        Engine.Frame(Frame60);
        InterstitialAd.CloseShown();
        Assert.False(PlayerSession.showingInterstitial);
        // Two loads: one at session start and a fresh one after the close.
        Assert.Equal(2, Count("Admob interstitial loaded"));
        PlayerSession.MonetizeEvent(MonetizeEventType.GameOver);
        Engine.Frame(59f);
        Assert.Equal(1, Count("Admob interstitial shown"));

        Engine.Frame(2f);
        PlayerSession.MonetizeEvent(MonetizeEventType.GameOver);
        Engine.Frame(Frame60);
        Assert.Equal(2, Count("Admob interstitial shown"));
    }

    [Fact]
    public void EventsAreRefusedWhilePlayingShowingAdsOffDialogOrCooldown()
    {
        Session();
        Engine.Frame(61f);
        // Each action sets one state that must refuse ExitStore: playing, ads bought off, an alert
        // open, an interstitial showing, or the cooldown a close starts.
        System.Action[] refusals = {
            () => PlayerSession.isPlayingGame = true,
            () => AppStore.adsBoughtOff = true,
            () => DeviceUtils.ShowOKAlertDialog("Title", "Message"),
            () => PlayerSession.OnShowInterstitial(),
            () => PlayerSession.OnClosedInterstitial(),
        };
        foreach (var refuse in refusals)
        {
            refuse();
            PlayerSession.MonetizeEvent(MonetizeEventType.ExitStore);
            Engine.Frame(Frame60);
            PlayerSession.isPlayingGame = false;
            AppStore.adsBoughtOff = false;
            // With no alert open, this answer does nothing, so it only clears the alert case.
            DeviceUtils.AnswerAlertDialog(true);
        }
        Assert.Equal(0, Count("Tapjoy shows ExitStore"));
        // Waits out the cooldown left by OnClosedInterstitial, so the event now shows once.
        Engine.Frame(60f);
        PlayerSession.MonetizeEvent(MonetizeEventType.ExitStore);
        Engine.Frame(Frame60);
        Assert.Equal(1, Count("Tapjoy shows ExitStore"));
    }

    [Fact]
    public void AdCyclePicksItsNetworkElseARandomQueuedOne()
    {
        Session();
        Engine.Frame(61f);
        // Tapjoy, the cycle's first entry, wins over the queued GameOver. For the None entry, one
        // queued event is picked at random, so only the total is checked.
        PlayerSession.config.competingAdCycle = new[] { AdNetwork.Tapjoy, AdNetwork.None };
        PlayerSession.MonetizeEvent(MonetizeEventType.GameOver);
        PlayerSession.MonetizeEvent(MonetizeEventType.ExitStore);
        Engine.Frame(Frame60);
        Assert.Equal(1, Count("Tapjoy shows ExitStore"));
        Assert.Equal(0, Count("Admob interstitial shown"));

        PlayerSession.MonetizeEvent(MonetizeEventType.GameOver);
        PlayerSession.MonetizeEvent(MonetizeEventType.ExitStore);
        Engine.Frame(Frame60);
        Assert.Equal(2, Count("Tapjoy shows ExitStore") + Count("Admob interstitial shown"));
    }

    [Fact]
    public void KiipMomentsQueueOnlyWhenKiipIsOn()
    {
        Session();
        Engine.Frame(61f);
        PlayerSession.config.competingAdCycle = new[] { AdNetwork.Kiip };
        bool saved = false;
        PlayerSession.SaveKiipMoment("crash", () => saved = true);
        PlayerSession.SaveKiipMoment("distance", 2.5);
        Engine.Frame(Frame60);
        Assert.True(saved);
        Assert.Equal(1, Count("Kiip moment crash"));
        Assert.Equal(1, Count("Kiip moment distance 2.5"));

        // With config.kiip off, the same calls must print nothing more.
        PlayerSession.config.kiip = false;
        PlayerSession.SaveKiipMoment("crash", () => { });
        PlayerSession.SaveKiipMoment("distance", 2.5);
        Engine.Frame(Frame60);
        Assert.Equal(1, Count("Kiip moment crash"));
        Assert.Equal(1, Count("Kiip moment distance 2.5"));
    }

    [Fact]
    public void BannerOfferWallAndTapjoyCache()
    {
        Session();
        PlayerSession.ShowBanner();
        PlayerSession.HideBanner();
        PlayerSession.CacheMonetizeEvent(MonetizeEventType.ExitStore);
        PlayerSession.CacheMonetizeEvent(MonetizeEventType.GameOver);
        PlayerSession.ViewFreeCoinOffers();
        PlayerSession.config.banner = AdNetwork.Tapjoy;
        PlayerSession.ShowBanner();
        Assert.Equal(1, Count("Admob banner shown"));
        Assert.Equal(1, Count("Admob banner hidden"));
        Assert.Equal(1, Count("Tapjoy caches ExitStore"));
        // ExitStore is expected to be cached with Tapjoy, but GameOver is not.
        Assert.Equal(0, Count("Tapjoy caches GameOver"));
        Assert.Equal(1, Count("Tapjoy offer wall"));
    }

    [Fact]
    public void AdmobLoadsBannerThenInterstitialAndShutdownDestroysBoth()
    {
        // Even with the banner set to Tapjoy, startup must load the Admob banner, hide it and load
        // the interstitial, in this order.
        PlayerSession.config.banner = AdNetwork.Tapjoy;
        Session();
        Assert.Equal("Admob.Init()\nAdmob.RequestAdmobBanner()\nAdmob banner loaded\nHandleBannerAdLoaded event received.\n"
            + "Admob interstitial loaded\nAdmob banner hidden\n", output.ToString().Replace("\r", ""));
        Engine.Quit();
        Assert.Equal(1, Count("Admob banner destroyed"));
        Assert.Equal(1, Count("Admob interstitial destroyed"));
    }

    [Fact]
    public void FailedLoadsRequestNoMoreAndAdsOffStartsNoAdmob()
    {
        // With noFill, the interstitial fails and is destroyed, and the next frame must not
        // request another.
        AdRequest.noFill = true;
        Session();
        Assert.Equal(1, Count("Admob interstitial: no fill"));
        Assert.Equal(1, Count("Admob interstitial destroyed"));
        Engine.Frame(Frame60);
        Assert.Equal(1, Count("Admob interstitial: no fill"));
        Engine.Quit();

        // The output is cleared so the first run's lines do not count against this session, which
        // must not initialise Admob.
        AppStore.adsBoughtOff = true;
        output.GetStringBuilder().Clear();
        Session();
        Assert.Equal(0, Count("Admob.Init()"));
    }
}
