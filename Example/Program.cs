// The start: plays the engine's part for the game's scripts. It builds the scene, then takes typed
// commands, one a line, each one call or one engine step.
using System;
using System.Globalization;
using GoogleMobileAds.Api;
using UnityEngine;

/// <summary>
/// Usage text, printed for an unknown command and for any command whose words are missing or do not
/// parse.
/// </summary>
static class Program
{
    const string Commands = "Commands: frames N DX | pitch P | wheelie | wheelieoff | witch | normal | restart | freeze | unfreeze"
        + " | event NAME | cache NAME | kiip MOMENT [VALUE] | banner show | banner hide | offers | coupon CODE | alert"
        + " | yes | no | close | background SECONDS | quit";

    /// <summary>
    /// Invariant culture makes "0.5" parse the same on every machine. "0,5" throws FormatException,
    /// which the loop turns into the usage text.
    /// </summary>
    static float Number(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Names match without regard to case, so "gameover" gives GameOver. An unknown name throws
    /// ArgumentException, which the loop catches.
    /// </summary>
    static MonetizeEventType Event(string name)
    {
        return (MonetizeEventType)Enum.Parse(typeof(MonetizeEventType), name, true);
    }

    static void Main()
    {
        var session = new GameObject("Session").AddComponent<PlayerSession>();
        var bike = new GameObject("PlayerObject");
        bike.AddComponent<playerScript>();
        // AddComponent has already run Awake, which made these settings the current ones. The two
        // strengths are lowered from 100 after that.
        var settings = bike.AddComponent<BikeSettings>();
        settings.leanStrength = 80f;
        settings.turnStrength = 60f;
        var tl = bike.AddComponent<turnAndLean>();
        tl.loopingSoundObject = new GameObject("Engine").AddComponent<AudioSource>();
        tl.loopingSoundObject2 = new GameObject("Engine2").AddComponent<AudioSource>();
        tl.screechSoundObject = new GameObject("Screech").AddComponent<AudioSource>();
        tl.screechSound = new AudioClip { name = "screech" };
        tl.witchScreechSound = new AudioClip { name = "witch screech" };

        string line;
        // Reading stops at end of input or at quit. Either way, Engine.Quit then sends OnDestroy
        // and saves the prefs.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            string[] w = line.Trim().Split(' ');
            try
            {
                // Only banner adds its second word to the key, giving "banner show" or "banner
                // hide". A bare banner throws IndexOutOfRangeException here and shows the usage
                // text.
                switch (w[0] + (w[0] == "banner" ? " " + w[1] : ""))
                {
                    case "frames":
                        // The count is parsed again on each pass. Each frame moves the bike by DX
                        // and runs 1/60 s, so "frames 60 0.5" moves x by 30 over one second of
                        // engine time.
                        for (int i = 0; i < int.Parse(w[1]); i++)
                        {
                            bike.transform.position.x += Number(w[2]);
                            Engine.Frame(1f / 60f);
                        }
                        Console.WriteLine("angles " + bike.transform.eulerAngles + " screech volume " + tl.screechSoundObject.volume.ToString("0.###")
                            + " engine pitch " + tl.loopingSoundObject.pitch.ToString("0.###"));
                        break;
                    case "pitch": tl.SetTargetPitch(Number(w[1])); break;
                    case "wheelie": tl.OnWheelie(); break;
                    case "wheelieoff": tl.WheelieOff(); break;
                    case "witch": tl.SetWitchScreechSound(); break;
                    case "normal": tl.SetNormalScreechSound(); break;
                    case "restart": tl.Restart(); break;
                    case "freeze": GlobalState.GetInstance().frozen = true; break;
                    case "unfreeze": GlobalState.GetInstance().frozen = false; break;
                    case "event": PlayerSession.MonetizeEvent(Event(w[1])); break;
                    case "cache": PlayerSession.CacheMonetizeEvent(Event(w[1])); break;
                    case "kiip":
                        // With a value, the numeric overload is used. Without one, a callback
                        // prints once the moment is saved.
                        if (w.Length > 2)
                            PlayerSession.SaveKiipMoment(w[1], Number(w[2]));
                        else
                            PlayerSession.SaveKiipMoment(w[1], () => Console.WriteLine("Kiip moment saved"));
                        break;
                    case "banner show": PlayerSession.ShowBanner(); break;
                    case "banner hide": PlayerSession.HideBanner(); break;
                    case "offers": PlayerSession.ViewFreeCoinOffers(); break;
                    // Coupon and alert run as coroutines on the session. They run to their first
                    // yield now and advance only during later frames commands.
                    case "coupon": session.StartCoroutine(PlayerSession.DoRedeemCoupon(w[1])); break;
                    case "alert": session.StartCoroutine(PlayerSession.ShowPendingAlert()); break;
                    // Answers the open alert. With no alert open, nothing happens.
                    case "yes": DeviceUtils.AnswerAlertDialog(true); break;
                    case "no": DeviceUtils.AnswerAlertDialog(false); break;
                    // Raises AdClosed on the showing interstitial. With none showing, nothing
                    // happens.
                    case "close": InterstitialAd.CloseShown(); break;
                    case "background": Engine.Background(Number(w[1])); break;
                    default: Console.WriteLine(Commands); break;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
            {
                Console.WriteLine(Commands);
            }
        }
        Engine.Quit();
    }
}
