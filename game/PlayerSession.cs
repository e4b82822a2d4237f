/*
 * Runs as a persistent MonoBehaviour that fetches server configuration, caches it in PlayerPrefs,
 * and decides which interstitial ad network gets to show. Awake loads the cached configuration
 * before starting the ad networks, and Start then requests a fresh session from the server.
 * MonetizeEvent and SaveKiipMoment pass gate checks, then queue network-tagged actions into a
 * shared static list. Each frame that has queued actions, Update runs the actions for a single
 * chosen network and clears the list. Admob reports shown and closed interstitials back through
 * OnShowInterstitial and OnClosedInterstitial, which keep the showing flag and cooldown timestamp
 * current.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PlayerSession : MonoBehaviour
{
    const string LOGIN_URL = "https://www.game-backend.example/LaneSplitter/startsession.php";
    const string REDEEM_URL = "https://www.game-backend.example/LaneSplitter/redeem.php";
    const string SERVER_CONFIG_PREF = "SVRV";
    const string SERVER_CONFIG_HASH_PREF = "SVRH";
    const string SERVER_TRIAL_PREF = "SVRT";
    const string SERVER_TRIAL_HASH_PREF = "SVRTH";
    const int SCH_MAGIC = 234212237;

    /// <summary>
    /// Checked in OnApplicationPause to decide whether a resumed app refetches the session.
    /// </summary>
    const float minVarsRefresh = 1800f;		// 30 minutes

    /// <summary>
    /// Replaced wholesale by cached or server config; field initializers in ServerConfig supply the
    /// values used until then.
    /// </summary>
    [NonSerialized] public static ServerConfig config = new ServerConfig();
    [NonSerialized] public static TrialConfig trial = new TrialConfig();
    [NonSerialized] public static bool isPlayingGame = false;

    /// <summary>
    /// Set from the session response and consumed at most once by ShowPendingAlert.
    /// </summary>
    static ServerAlert pendingAlert;

    /// <summary>
    /// Advances only on frames with queued actions. Because it is unsigned, the modulo below never
    /// yields a negative index.
    /// </summary>
    uint adCyclePos;
    float lastReadVarsTime;

    /// <summary>
    /// Starts at 0, so with the default 60 second cooldown no interstitial qualifies during the
    /// first 60 seconds after launch unless ResetInterstitialCooldown runs.
    /// </summary>
    static float lastInterstitialTime;

    static Action aw;
    /// <summary>
    /// Static so the static request methods can fill it; drained only by the instance Update.
    /// </summary>
    static List<InterstitialAction> interstitialActions = new List<InterstitialAction>();

    public class ServerConfig
    {
        public AdNetwork startingUp;
        public bool kiip = true;
        public AdNetwork banner = AdNetwork.Admob;
        public AdNetwork loadingMenu = AdNetwork.Admob;
        public AdNetwork gameOver = AdNetwork.Admob;
        public AdNetwork charReselect = AdNetwork.Admob;
        public AdNetwork exitStore = AdNetwork.Tapjoy;
        public float interstitialCooldown = 60f;
        /// <summary>
        /// Update takes one entry per frame with queued actions. Actions are only queued for Admob,
        /// Tapjoy or Kiip, so a None entry never matches, and those frames fall through to the
        /// random choice.
        /// </summary>
        public AdNetwork[] competingAdCycle = { AdNetwork.Admob, AdNetwork.Admob, AdNetwork.Kiip, AdNetwork.None, AdNetwork.None };

        /// <summary>
        /// Events not listed here map to None, and MonetizeEvent then queues nothing for them.
        /// </summary>
        public AdNetwork AdNetworkForEvent(MonetizeEventType ev)
        {
            switch (ev)
            {
                case MonetizeEventType.StartingUp:		return startingUp;
                case MonetizeEventType.LoadingMenu:		return loadingMenu;
                case MonetizeEventType.GameOver:		return gameOver;
                case MonetizeEventType.CharReselect:	return charReselect;
                case MonetizeEventType.ExitStore:		return exitStore;
                default:								return AdNetwork.None;
            }
        }
    }

    public class TrialConfig
    {
        public int startDay = 0;
        public string prefab = string.Empty;
        public int days = 1;
        public int maxPlays = 3;
    }

    /// <summary>
    /// force selects an OK-only dialog instead of yes/no; url is opened only when the dialog result
    /// is true.
    /// </summary>
    public class ServerAlert
    {
        public string title;
        public string msg;
        public string url;
        public bool force;
    }

    class StartSessionResponse
    {
        public ServerAlert alert;
        public ServerConfig config = new ServerConfig();
        public TrialConfig trial = new TrialConfig();
    }

    class CouponResponse
    {
        public int coinAmount = 0;
        public string error = null;
    }

    public static bool hasPendingAlert {
        get { return pendingAlert != null; }
    }

    public static bool showingInterstitial {
        get;
        private set;
    }






    /// <summary>
    /// Cached config must load before InitAdNetworks, because Admob's banner request reads
    /// config.banner to decide whether to hide the banner.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(gameObject);

        LoadServerVarsFromPrefs();
        InitAdNetworks();
    }

    void Start()
    {
        StartCoroutine(DoStartSession());
    }

    void OnDestroy()
    {
        ShutdownAdNetworks();
    }

    /// <summary>
    /// Choosing a single network per frame keeps several queued requests from showing more than one
    /// interstitial at once.
    /// </summary>
    void Update()
    {
        if (interstitialActions.Count == 0)
            return;

        // Example: with the default five-entry cycle and adCyclePos 7, the index is 7 % 5 = 2,
        // which selects Kiip, and the counter becomes 8.
        var adNetwork = config.competingAdCycle[adCyclePos++ % config.competingAdCycle.Length];
        bool anyInterstitialShown = false;

        // Collects each distinct network that has a queued action, for the fallback pick below.
        HashSet<AdNetwork> qualifyingNetworks = new HashSet<AdNetwork>();
        foreach (var ia in interstitialActions)
        {
            qualifyingNetworks.Add(ia.adNetwork);
            if (ia.adNetwork == adNetwork)
            {
                anyInterstitialShown = true;
                ia.action();
            }
        }

        // if (ad network) wasn't one of these, we want to do something
        if (!anyInterstitialShown)
        {
            AdNetwork[] qualArray = new AdNetwork[qualifyingNetworks.Count];
            qualifyingNetworks.CopyTo(qualArray);
            // The set cannot be empty because the list had at least one action; Range with int
            // bounds excludes the upper bound, so every queued network is equally likely.
            adNetwork = qualArray[UnityEngine.Random.Range(0,qualArray.Length)];

            foreach (var ia in interstitialActions)
            {
                if (ia.adNetwork == adNetwork)
                    ia.action();
            }
        }

        // Requests are one-shot: anything not chosen this frame is discarded, not carried over.
        interstitialActions.Clear();
    }






    public static bool IsGameAdSupported()
    {
        return true;
    }

    /// <summary>
    /// Only Admob is started here, and only when AppStore reports that ads are enabled.
    /// </summary>
    static void InitAdNetworks()
    {
        if (AppStore.AdsAreEnabled())
        {
            Admob.Init();
        }
    }

    public static void ShutdownAdNetworks()
    {
        Admob.Shutdown();
    }

    /// <summary>
    /// The alert is cleared before it is displayed so it cannot be shown twice. The coroutine
    /// yields one frame at a time until the dialog closes.
    /// </summary>
    public static IEnumerator ShowPendingAlert()
    {
        if (pendingAlert == null)
            yield break;

        var alert = pendingAlert;
        pendingAlert = null;

        if (alert.force) {
            DeviceUtils.ShowOKAlertDialog(alert.title ?? string.Empty, alert.msg ?? string.Empty);
        } else {
            DeviceUtils.ShowYesNoAlertDialog(alert.title ?? string.Empty, alert.msg ?? string.Empty);
        }

        while (DeviceUtils.IsAlertDialogShowing()) {
            yield return null;
        }

        if (DeviceUtils.GetAlertDialogResult()) {
            Application.OpenURL(alert.url);
        }
    }

    /// <summary>
    /// Zero is ignored. A negative amount is still passed to StoreLocalItem, but no dialog is shown
    /// for it.
    /// </summary>
    static void ProcessGift(int amount)
    {
        if (amount == 0)
            return;

        AppStore.StoreLocalItem("TotalCoins", amount);

        if (amount > 0) {
            Debug.Log("Received " + amount + " coins");
            DeviceUtils.ShowOKAlertDialog("Gift Received", "You received " + amount + " coins!");
        }
    }

    /// <summary>
    /// The timestamp is taken before the request, so a failed or slow request still delays the next
    /// resume-triggered refetch by the full interval.
    /// </summary>
    IEnumerator DoStartSession()
    {
        lastReadVarsTime = Time.realtimeSinceStartup;
        string url = LOGIN_URL + 
            "?userId=" + WWW.EscapeURL(SystemInfo.deviceUniqueIdentifier) + 
            "&ver=" + WWW.EscapeURL(LaneSplitterInit.GetVersion()) + 
            "&pre=" + WWW.EscapeURL(LaneSplitterInit.GetVersionPrefix());
        var www = new WWW(url);
        yield return www;

        // On a network error or unparseable JSON, the current config, whether cached or default,
        // stays in place.
        if (www.error == null && www.text != null)
        {
            var loginResponse = JSON.ToObjectSafe<StartSessionResponse>(www.text);
            if (loginResponse == null) {
                Debug.LogWarning("Invalid JSON: " + www.text);
                yield break;
            }

            pendingAlert = loginResponse.alert;
            SetServerVars(loginResponse.config, loginResponse.trial);
        }
        else
        {
            Debug.Log("server error getting vars " + www.error);
        }
    }

    /// <summary>
    /// Codes shorter than six characters are ignored without any dialog.
    /// </summary>
    public static IEnumerator DoRedeemCoupon(string couponCode)
    {
        if (couponCode.Length < 6)
            yield break;

        DeviceUtils.ShowBusyDialog("Redeem Coupon", "Please Wait...");

        string url = REDEEM_URL + 
            "?userId=" + WWW.EscapeURL(SystemInfo.deviceUniqueIdentifier) + 
            "&ver=" + WWW.EscapeURL(LaneSplitterInit.GetVersion()) + 
            "&pre=" + WWW.EscapeURL(LaneSplitterInit.GetVersionPrefix()) + 
            "&coupon=" + WWW.EscapeURL(couponCode);
        var www = new WWW(url);
        yield return www;

        // Hidden once the request completes, whether it succeeded or not.
        DeviceUtils.HideBusyDialog();

        if (www.error == null && www.text != null)
        {
            var couponResponse = JSON.ToObjectSafe<CouponResponse>(www.text);
            if (couponResponse == null) {
                Debug.LogWarning("Invalid JSON: " + www.text);
                yield break;
            }

            // A non-empty error takes precedence, and coinAmount is then ignored.
            if (couponResponse.error != null && couponResponse.error != string.Empty)
            {
	        	if (couponResponse.error == "Account reset successful")
    	    {
        	        // This also wipes the cached server config and its hashes, so defaults apply
        	        // on the next launch until the server responds.
        	        PlayerPrefs.DeleteAll();
            	    DeviceUtils.ShowOKAlertDialog("Reset Account", "Reset successful. Restart Lane Splitter for all changes to take effect.");
	        	}
    	    else
        	    {
                DeviceUtils.ShowOKAlertDialog("Redeem Coupon", couponResponse.error);
            	}
            }
            else
                ProcessGift(couponResponse.coinAmount);
        }
        else
        {
            DeviceUtils.ShowOKAlertDialog("Redeem Coupon", "WWW Error: " + www.error);
        }
    }

    /// <summary>
    /// Only Admob banners are handled; for any other banner network these calls do nothing.
    /// </summary>
    public static void ShowBanner()
    {
        if (config.banner == AdNetwork.Admob)
            Admob.ShowBannerAd();
    }

    public static void HideBanner()
    {
        if (config.banner == AdNetwork.Admob)
            Admob.HideBannerAd();
    }

    /// <summary>
    /// Every gate must pass; the cooldown check comes last and uses realtime, so it keeps counting
    /// while the game is paused.
    /// </summary>
    static bool ShouldShowInterstitial(float cooldownSeconds)
    {
        if (isPlayingGame)
            return false;

        if (showingInterstitial)
            return false;

        if (!AppStore.AdsAreEnabled())
            return false;

        if (DeviceUtils.IsAlertDialogShowing())
            return false;

        // Example: last interstitial at 100 s with a 60 s cooldown blocks requests until realtime
        // reaches 160 s.
        if (Time.realtimeSinceStartup < lastInterstitialTime + cooldownSeconds)
            return false;

        return true;
    }

    /// <summary>
    /// The Kiip action competes in Update like any other network, and momentWasSaved runs only if
    /// Kiip is the network chosen that frame.
    /// </summary>
    public static void SaveKiipMoment(string momentId, Action momentWasSaved)
    {
        if (!config.kiip)	// we shouldn't be referencing kiip within this class, but for now...
            return;

        if (!ShouldShowInterstitial(config.interstitialCooldown))
            return;

        // engage ANY interstitial
        interstitialActions.Add( new InterstitialAction(AdNetwork.Kiip, delegate
            {
                Kiip.saveMoment(momentId);
                if (momentWasSaved != null)
                    momentWasSaved();
            }
        ));
    }

    public static void SaveKiipMoment(string momentId, double val)
    {
        if (!config.kiip)	// we shouldn't be referencing kiip within this class, but for now...
            return;

        if (!ShouldShowInterstitial(config.interstitialCooldown))
            return;

        // engage ANY interstitial
        interstitialActions.Add( new InterstitialAction(AdNetwork.Kiip, delegate
            {
                Kiip.saveMoment(momentId, val);
                // no response function should be provided
            }
        ));
    }

    public static void ViewFreeCoinOffers()
    {
        TapjoyLaneSplitter.ShowOfferWall();
    }

    /// <summary>
    /// Tapjoy placements are named by the enum member's name, the same string MonetizeEvent passes
    /// to ShowPlacement.
    /// </summary>
    public static void CacheMonetizeEvent(MonetizeEventType ev)
    {
        if (config.AdNetworkForEvent(ev) == AdNetwork.Tapjoy)
            TapjoyLaneSplitter.CachePlacement(ev.ToString());
    }

    public static void MonetizeEvent(MonetizeEventType ev)
    {
        MonetizeEvent(ev, config.interstitialCooldown);
    }

    /// <summary>
    /// An action is queued only when the mapped network reports that it is initialized. The Admob
    /// delegate discards ShowInterstitial's result.
    /// </summary>
    public static void MonetizeEvent(MonetizeEventType ev, float cooldown)
    {
        if (!ShouldShowInterstitial(cooldown))
            return;

        Action action = null;
        var adNetwork = config.AdNetworkForEvent(ev);

        switch (adNetwork)
        {
            case AdNetwork.Admob:
                if (Admob.initialized)
                    action = delegate { Admob.ShowInterstitial(); };
                break;

            case AdNetwork.Tapjoy:
                if (TapjoyLaneSplitter.initialized)
                    action = delegate { TapjoyLaneSplitter.ShowPlacement(ev.ToString(), 1f); };
                break;
        }

        if (action != null)
            interstitialActions.Add( new InterstitialAction(adNetwork, action) );
    }

    public static void OnShowInterstitial()
    {
        showingInterstitial = true;
    }

    /// <summary>
    /// Closing restarts the cooldown, so the gap is measured from the end of the last ad.
    /// </summary>
    public static void OnClosedInterstitial()
    {
        showingInterstitial = false;
        ResetInterstitialCooldown();
    }

    public static void ResetInterstitialCooldown()
    {
        lastInterstitialTime = Time.realtimeSinceStartup;
    }

    class InterstitialAction
    {
        public AdNetwork adNetwork;
        public Action action;
        public InterstitialAction(AdNetwork adNetwork, Action action) { this.adNetwork = adNetwork; this.action = action; }
    }


    /// <summary>
    /// A cached value is accepted only if the stored int, XORed with SCH_MAGIC, equals the hash of
    /// the stored JSON. On a mismatch the existing values are kept.
    /// </summary>
    void LoadServerVarsFromPrefs()
    {
        string configJson = PlayerPrefs.GetString(SERVER_CONFIG_PREF);
        int configHash = PlayerPrefs.GetInt(SERVER_CONFIG_HASH_PREF) ^ SCH_MAGIC;

        if (configHash == configJson.GetHashCode())
        {
            var config = JSON.ToObjectSafe<ServerConfig>(configJson);
            if (config == null) {
                Debug.LogWarning("Invalid config json in prefs");
            } else {
                PlayerSession.config = config;
            }
        }

        string trialJson = PlayerPrefs.GetString(SERVER_TRIAL_PREF);
        int trialHash = PlayerPrefs.GetInt(SERVER_TRIAL_HASH_PREF) ^ SCH_MAGIC;
        if (trialHash == trialJson.GetHashCode())
        {
            var trial = JSON.ToObjectSafe<TrialConfig>(trialJson);
            PlayerSession.trial = trial;
        }
    }

    /// <summary>
    /// Writes each JSON string with its hash XORed by SCH_MAGIC, the same formula
    /// LoadServerVarsFromPrefs checks. A null config leaves the current one in place.
    /// </summary>
    void SetServerVars(ServerConfig config, TrialConfig trial)
    {
        if (config != null)
        {
            string configJson = JSON.ToJSONString(config);
            PlayerPrefs.SetString(SERVER_CONFIG_PREF, configJson);
            PlayerPrefs.SetInt(SERVER_CONFIG_HASH_PREF, configJson.GetHashCode() ^ SCH_MAGIC);
            PlayerSession.config = config;
        }

        string trialJson = JSON.ToJSONString(trial);
        PlayerPrefs.SetString(SERVER_TRIAL_PREF, trialJson);
        PlayerPrefs.SetInt(SERVER_TRIAL_HASH_PREF, trialJson.GetHashCode() ^ SCH_MAGIC);
        PlayerSession.trial = trial;

        // Flushes to storage immediately rather than waiting for a normal shutdown.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Refetches only on resume. Example: last request at 100 s and resume at 2000 s gives 2000
    /// &gt; 100 + 1800, so a new session request starts.
    /// </summary>
    void OnApplicationPause(bool didPause)
    {
        // kinda derpy solution to ensure we get any URL redirects if the app has been backgrounded a while
        if (!didPause && (Time.realtimeSinceStartup > lastReadVarsTime + minVarsRefresh))
        {
            StartCoroutine(DoStartSession());
        }
    }
}
