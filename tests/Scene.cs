using System;
using System.IO;
using System.Net;
using System.Reflection;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the engine's part on a scene of its own, with prefs of its own, and reads what it printed.
public abstract class Scene : IDisposable
{
    protected const float Frame60 = 1f / 60f;
    protected readonly StringWriter output = new StringWriter();

    protected Scene()
    {
        PlayerPrefs.path = Path.GetTempFileName();
        File.Delete(PlayerPrefs.path);

        // Each test is a fresh launch of the app: the static state a launch starts with.
        PlayerSession.config = new PlayerSession.ServerConfig();
        PlayerSession.trial = new PlayerSession.TrialConfig();
        PlayerSession.isPlayingGame = false;
        GlobalState.GetInstance().frozen = false;
        typeof(PlayerSession).GetProperty("showingInterstitial").SetValue(null, false);
        typeof(PlayerSession).GetField("pendingAlert", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(Admob).GetField("shuttingDown", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        AppStore.adsBoughtOff = false;
        AdRequest.noFill = false;
        DeviceUtils.AnswerAlertDialog(false);
        Console.SetOut(output);
    }

    public void Dispose()
    {
        Engine.Quit();
    }

    // The bike as the game builds it: playerScript, BikeSettings and turnAndLean with its sounds.
    protected static turnAndLean Bike(bool withSettings = true)
    {
        var bike = new GameObject("PlayerObject");
        bike.AddComponent<playerScript>();
        if (withSettings)
        {
            var settings = bike.AddComponent<BikeSettings>();
            settings.leanStrength = 80f;
            settings.turnStrength = 60f;
        }
        var tl = bike.AddComponent<turnAndLean>();
        tl.loopingSoundObject = bike.AddComponent<AudioSource>();
        tl.loopingSoundObject2 = bike.AddComponent<AudioSource>();
        tl.screechSoundObject = new GameObject("Screech").AddComponent<AudioSource>();
        tl.screechSound = new AudioClip { name = "screech" };
        tl.witchScreechSound = new AudioClip { name = "witch" };
        return tl;
    }

    // The game's session object; Awake loads the saved config and starts the ads.
    protected static PlayerSession Session()
    {
        return new GameObject("Session").AddComponent<PlayerSession>();
    }

    // The game's server stand-in on a free loopback port, reached as the HTTP proxy, its certificate trusted.
    protected static void StartServer(string dataFolder = null)
    {
        int port = GameServer.Start(0, dataFolder ?? AppDomain.CurrentDomain.BaseDirectory);
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
        WWW.trustedCertFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "server.cer");
    }

    protected static turnAndLean Car()
    {
        var car = new GameObject("Car");
        car.AddComponent<carBehavior>();
        return car.AddComponent<turnAndLean>();
    }

    // Frames of 1/60 s, each object moving dx sideways before each frame.
    protected static void Frames(int count, float dx, params turnAndLean[] movers)
    {
        for (int i = 0; i < count; i++)
        {
            foreach (var m in movers)
                m.transform.position.x += dx;
            Engine.Frame(Frame60);
        }
    }
}
